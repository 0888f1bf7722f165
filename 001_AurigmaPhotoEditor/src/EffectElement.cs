using System.Collections;

namespace Aurigma.PhotoEditor
{
    /// <summary>
    /// One Effect entry of the effect list; Params holds its Param children by Name.
    /// </summary>
    public class EffectElement
    {
        public string Id { get; set; }
        public string TabCaption { get; set; }
        public string SelectCaption { get; set; }
        public string ControlLocation { get; set; }
        public int Order { get; set; }
        public string RenderGroup { get; set; }
        public Hashtable Params { get; } = new Hashtable();
    }
}
