/*
 * Red-eye removal effect with a client-side part. On the server, Apply parses a serialized list of
 * removal operations and runs one Graphics Mill RedEyeRemoval pass per operation on the bitmap,
 * scaling client coordinates by resizeFactor. As a page control, it registers with the
 * ScriptManager in OnPreRender. Render then emits a client component descriptor carrying the
 * client IDs of its template elements, the controller name, render groups and a warning message,
 * plus a reference to its script file. OnPreRender must run before Render, which uses the
 * ScriptManager it stores.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Collections;
using System.Web.UI.WebControls;
using System.Drawing;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;

namespace Aurigma.PhotoEditor.Effects
{
    [ToolboxData("<{0}:RedEyeEffect runat=server></{0}:RedEyeEffect>")]
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class RedEyeEffect : BaseEffect, IScriptControl
    {
        private ScriptManager _sm;

        private const string _caption = "";
        private const int _threshold = 50;

        /// <summary>
        /// Swaps double quotes for single ones, so say "hi" becomes say 'hi'; no other characters
        /// change.
        /// </summary>
        string ConvertToJavaScriptString(string str)
        {
            str = str.Replace('"', '\'');
            return str;
        }

        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, ArrayList options)
        {
            // Anything other than exactly one option string is ignored. That string holds
            // ';'-separated fragments, each '|'-separated as "Auto|x|y|width|height" or
            // "Manual|x|y|width|height|eyeX|eyeY".
            if (options.Count == 1)
            {
                string opt = options[0].ToString();
                string[] optArray;
                foreach (string fragment in opt.Split(';'))
                {
                    // Fragments run in order, each as its own pass on the same bitmap. A fragment
                    // with an unknown or empty first field, such as the one after a trailing ';',
                    // is skipped. Too few fields raise IndexOutOfRangeException, and non-numeric
                    // ones raise FormatException from the current-culture parse.
                    optArray = fragment.Split('|');
                    if (optArray[0] == "Auto")
                    {
                        using (RedEyeRemoval redEye = new RedEyeRemoval())
                        {
                            redEye.Mode = RedEyeRemovalMode.Auto;
                            float x, y, width, height;
                            x = Convert.ToSingle(optArray[1].ToString());
                            y = Convert.ToSingle(optArray[2].ToString());
                            width = Convert.ToSingle(optArray[3].ToString());
                            height = Convert.ToSingle(optArray[4].ToString());
                            // Client coordinates are scaled to the bitmap: x = 100 with
                            // resizeFactor 2 becomes 200.
                            RectangleF rect = new RectangleF(
                                x * resizeFactor,
                                y * resizeFactor,
                                width * resizeFactor,
                                height * resizeFactor
                            );
                            redEye.FaceRegion = rect;
                            // A trial-period failure is rethrown with a "RedEyeRemoval: " prefix
                            // so the message names the step; other exceptions pass through
                            // unchanged.
                            try
                            {
                                redEye.ApplyTransform(bitmap);
                            }
                            catch (TrialPeriodTimeException tpte)
                            {
                                throw new TrialPeriodTimeException("RedEyeRemoval: " + tpte.Message);
                            }
                        }
                    }
                    if (optArray[0] == "Manual")
                    {
                        using (RedEyeRemoval redEye = new RedEyeRemoval())
                        {
                            redEye.Mode = RedEyeRemovalMode.Manual;
                            float x, y, width, height;
                            float pointX, pointY;
                            x = Convert.ToSingle(optArray[1].ToString());
                            y = Convert.ToSingle(optArray[2].ToString());
                            width = Convert.ToSingle(optArray[3].ToString());
                            height = Convert.ToSingle(optArray[4].ToString());
                            pointX = Convert.ToSingle(optArray[5].ToString());
                            pointY = Convert.ToSingle(optArray[6].ToString());
                            RectangleF rect = new RectangleF(
                                x * resizeFactor,
                                y * resizeFactor,
                                width * resizeFactor,
                                height * resizeFactor
                            );
                            // The eye point is scaled like the face rectangle, so both use the
                            // bitmap's coordinates.
                            PointF eyePoint = new PointF(pointX * resizeFactor, pointY * resizeFactor);
                            redEye.FaceRegion = rect;
                            redEye.EyePoint = eyePoint;
                            try
                            {
                                redEye.ApplyTransform(bitmap);
                            }
                            catch (TrialPeriodTimeException tpte)
                            {
                                throw new TrialPeriodTimeException("RedEyeRemoval: " + tpte.Message);
                            }
                        }
                    }
                }
            }


        }

        // Extender control should implement the IScriptControl to work with Ajax
        #region IScriptControl Members

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!DesignMode)
            {
                // Throws when the page has no ScriptManager; Render later uses the stored instance
                // to emit the descriptors.
                _sm = ScriptManager.GetCurrent(Page);
                if (_sm == null)
                    throw new HttpException("A ScriptManager control must exist on the current page.");
                _sm.RegisterScriptControl(this);
            }
        }

        public override bool Proportional
        {
            get
            {
                return false;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);

            // Outside design mode this relies on _sm having been set in OnPreRender.
            if (!DesignMode)
                _sm.RegisterScriptDescriptors(this);
        }

        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            ScriptComponentDescriptor descriptor = new ScriptComponentDescriptor("PhotoEditor.Effects.RedEyeEffect");

            // Obtaining the unique ID of each template elements
            string divChooseEffectId = FindControl("divChooseEffect").ClientID;
            // Each FindControl lookup here must find its named template element; a missing one
            // yields null, and the ClientID access throws NullReferenceException.
            string divSelectFaceId = FindControl("divSelectFace").ClientID;
            string divChooseRemovalModeId = FindControl("divChooseRemovalMode").ClientID;
            string divManualModeId = FindControl("divManualMode").ClientID;

            // Buttons
            string divRedEyeButtonNextId = FindControl("divRedEyeButtonNext").ClientID;
            string divRedEyeButtonYesId = FindControl("divRedEyeButtonYes").ClientID;
            string divRedEyeButtonNoId = FindControl("divRedEyeButtonNo").ClientID;
            string divRedEyeButtonUndoId = FindControl("divRedEyeButtonUndo").ClientID;
            string divRedEyeButtonRedoId = FindControl("divRedEyeButtonRedo").ClientID;
            string divRedEyeButtonFinishId = FindControl("divRedEyeButtonFinish").ClientID;
            // The "divCancelButton" element is sent to the client as _clearButtonId.
            string btnClearButtonId = FindControl("divCancelButton").ClientID;
            string divRedEyeButtonId = FindControl("divRedEyeButton").ClientID;

            List<string> renderGroupObjects = new List<string>();
            // The "rendergroups" param is split on ';' with empty pieces kept, so "a;b" gives
            // ["a","b"] and "a;" gives ["a",""].
            if (Params["rendergroups"] != null)
            {
                foreach (string i in Params["rendergroups"].ToString().Split(';'))
                    renderGroupObjects.Add(i);
            }
            
            string ManualModeMessage = "Please click eye only inside selected rectangle";
            // A "ManualWarning" caption, when present, replaces the built-in English warning.
            if (Caption("ManualWarning") != null)
                ManualModeMessage = Caption("ManualWarning");

            // Adding popped up client properties
            descriptor.AddProperty("id", ClientID);
            descriptor.AddProperty("_controllerId", PhotoEditorControllerName);
            descriptor.AddProperty("renderGroups", renderGroupObjects);
            descriptor.AddProperty("_redEyeButtonId", divRedEyeButtonId);
            descriptor.AddProperty("_clearButtonId", btnClearButtonId);
            descriptor.AddProperty("_chooseEffectId", divChooseEffectId);
            descriptor.AddProperty("_selectFaceId", divSelectFaceId);
            descriptor.AddProperty("_chooseRemovalModeId", divChooseRemovalModeId);
            descriptor.AddProperty("_manualModeId", divManualModeId);
            descriptor.AddProperty("_buttonNextId", divRedEyeButtonNextId);
            descriptor.AddProperty("_buttonYesId", divRedEyeButtonYesId);
            descriptor.AddProperty("_buttonNoId", divRedEyeButtonNoId);
            descriptor.AddProperty("_buttonUndoId", divRedEyeButtonUndoId);
            descriptor.AddProperty("_buttonRedoId", divRedEyeButtonRedoId);
            descriptor.AddProperty("_buttonFinishId", divRedEyeButtonFinishId);
            descriptor.AddProperty("_manualWarning", ManualModeMessage);



            return new ScriptDescriptor[] { descriptor };

        }

        public IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReference reference = new ScriptReference();
            // The script path is built under Config.PhotoEditorLocation and resolved to a URL
            // relative to this control.
            reference.Path = ResolveClientUrl(Config.PhotoEditorLocation + "Scripts/Effects/RedEyeEffect.js");
            return new ScriptReference[] { reference };
        }
        #endregion
    }
}
