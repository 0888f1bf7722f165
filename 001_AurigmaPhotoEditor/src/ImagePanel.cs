/*
 * Composite web control that shows the edited photo in a BitmapViewer with a RectangleRubberband
 * over it. Size, color and alignment properties pass straight through to the viewer, while the
 * fitting, caching and source-file settings live in ViewState with defaults. On each non-design
 * PreRender, and on each client call to ApplyEffects, it disposes the viewer's old bitmap and
 * creates a new one. PhotoEditorModel.ApplyEffects then fills the new bitmap from
 * SourceImageFileName using those settings. Render wraps the children in two bordered divs, or
 * shows the expiry message in their place.
 */
using System;
using Aurigma.GraphicsMill.AjaxControls;
using System.Drawing;
using System.ComponentModel;
using System.Security.Permissions;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Transforms;
using System.Drawing.Design;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using Bitmap = Aurigma.GraphicsMill.Bitmap;
using Color = System.Drawing.Color;

namespace Aurigma.PhotoEditor
{
    /// <summary>
    /// As an INamingContainer, this control prefixes its children's client IDs with its own ID, so
    /// several panels on one page do not clash.
    /// </summary>
    [ThemeableAttribute(true)]
    public class ImagePanel : System.Web.UI.Control, System.Web.UI.INamingContainer
    {
        BitmapViewer _bitmapViewer;
        RectangleRubberband _rectangleRubberband;

        /// <summary>
        /// The children are created and added in the constructor so they exist before any property
        /// on this control forwards to the viewer.
        /// </summary>
        public ImagePanel()
        {
            _bitmapViewer = new BitmapViewer();
            _rectangleRubberband = new RectangleRubberband();

            // Fixed IDs give stable client IDs, which other controls read through
            // BitmapViewer.ClientID.
            _bitmapViewer.ID = "BitmapViewer1";
            _rectangleRubberband.ID = "RectangleRubberband1";
            _rectangleRubberband.GripSize = 10;

            Controls.Add(_bitmapViewer);
            Controls.Add(_rectangleRubberband);
        }


        protected override void OnPreRender(EventArgs e)
        {
            // When the page has no theme, a default size of 590x420 and a transparent background
            // are applied. These replace any values set through Width, Height or BackColor, and
            // this step runs even in design mode.
            if (String.IsNullOrEmpty(Page.Theme))
            {
                _bitmapViewer.Width = 590;
                _bitmapViewer.Height = 420;
                _bitmapViewer.BackColor = Color.Transparent;
            }
            
            if (DesignMode) 
                return;

            base.OnPreRender(e);

            // Nothing is loaded when no source file is set or when the model reports expiry.
            if (!String.IsNullOrEmpty(this.SourceImageFileName) && !PhotoEditorModel.Expired)
            {
                // The previous bitmap is disposed before it is replaced, so its memory is released
                // rather than left to finalization.
                if (_bitmapViewer.Bitmap != null) _bitmapViewer.Bitmap.Dispose();
                _bitmapViewer.Bitmap = new Bitmap();
                _bitmapViewer.ZoomMode = ZoomMode.ActualSizeCentered;
                _bitmapViewer.ScrollBarsStyle = ScrollBarsStyle.Automatic;
                _bitmapViewer.BorderStyle = BorderStyle.None;

                // A null effect list is passed here, whereas the remote ApplyEffects passes the
                // list sent from the client.
                PhotoEditorModel.ApplyEffects(Page, _bitmapViewer.Bitmap, SourceImageFileName, null, 
                    FitWidth, FitHeight, CachingEnabled, ResizingEnabled, false);
            }
        }

        [Browsable(false)]
        public BitmapViewer BitmapViewer
        {
            get { return _bitmapViewer; }
        }

        [Browsable(false)]
        public RectangleRubberband RectangleRubberband
        {
            get { return _rectangleRubberband; }
        }

        [Category("Appearance"), Browsable(true)]
        public Unit Width
        {
            get { return _bitmapViewer.Width; }
            set { _bitmapViewer.Width = value; }
        }

        [Category("Appearance"), Browsable(true)]
        public Unit Height
        {
            get { return _bitmapViewer.Height; }
            set { _bitmapViewer.Height = value; }
        }

        [Category("Appearance"), Browsable(true)]
        public Color BackColor
        {
            get { return _bitmapViewer.BackColor; }
            set { _bitmapViewer.BackColor = value; }
        }

        [Category("Appearance"), Browsable(true)]
        public ViewportAlignment ViewportAlignment
        {
            get { return _bitmapViewer.ViewportAlignment; }
            set { _bitmapViewer.ViewportAlignment = value; }
        }

        /// <summary>
        /// The value is stored in ViewState so that settings made in markup or code survive
        /// postbacks. It is 640 when never set.
        /// </summary>
        [Category("Behavior"), Browsable(true), DefaultSettingValue("640")]
        public int FitWidth
        {
            get
            {
                object value = ViewState["FitWidth"];
                if (value != null)
                {
                    return (int)value;
                }
                return 640;
            }
            set
            {
                ViewState["FitWidth"] = value;
            }
        }

        /// <summary>
        /// This follows the same pattern as FitWidth, with 480 as the fallback.
        /// </summary>
        [Category("Behavior"), Browsable(true), DefaultSettingValue("480")]
        public int FitHeight
        {
            get
            {
                object value = ViewState["FitHeight"];
                if (value != null)
                {
                    return (int)value;
                }
                return 480;
            }
            set
            {
                ViewState["FitHeight"] = value;
            }
        }

        /// <summary>
        /// The ViewState key is EnableFitting, not the property name, so any code reading ViewState
        /// directly must use that key. An unset value means true.
        /// </summary>
        [Category("Behavior"), Browsable(true), DefaultSettingValue("true")]
        public bool ResizingEnabled
        {
            get
            {
                object value = ViewState["EnableFitting"];
                return value == null ? true : Convert.ToBoolean(value);
            }
            set
            {
                ViewState["EnableFitting"] = value;
            }
        }

        /// <summary>
        /// The ViewState key is EnableCaching, and an unset value means true.
        /// </summary>
        [Category("Behavior"), Browsable(true), DefaultSettingValue("true")]
        public bool CachingEnabled
        {
            get
            {
                object value = ViewState["EnableCaching"];
                return value == null ? true : Convert.ToBoolean(value);
            }
            set
            {
                ViewState["EnableCaching"] = value;
            }
        }

        /// <summary>
        /// Returns null when unset; the as cast also yields null if something other than a string
        /// was stored.
        /// </summary>
        [Browsable(true)]
        public string SourceImageFileName
        {
            get
            {
                object value = ViewState["SourceImageFileName"];
                if (value != null)
                {
                    return value as string;
                }
                return null;
            }
            set
            {
                ViewState["SourceImageFileName"] = value;
            }
        }

        /// <summary>
        /// Called from the client through remote scripting with the effect list. It returns an
        /// empty string on success and the exception message on any failure, so errors reach the
        /// client as text instead of as a thrown exception.
        /// </summary>
        [RemoteScriptingMethod]
        public string ApplyEffects(string[] list)
        {
            string result = "";
            try
            {
                if (_bitmapViewer.Bitmap != null) _bitmapViewer.Bitmap.Dispose();
                BitmapViewer.Bitmap = new Bitmap();

                PhotoEditorModel.ApplyEffects(Page, BitmapViewer.Bitmap, SourceImageFileName, list, FitWidth, FitHeight, CachingEnabled, ResizingEnabled, false);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }

            return result;
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // In design mode the control renders a plain box naming its type and ID instead of the
            // viewer.
            if (DesignMode)
            {
                writer.WriteBeginTag("div");
                writer.Write(" style=\"");
                writer.WriteStyleAttribute("background-color", "#FFFFFF");
                writer.WriteStyleAttribute("color", "#444444");
                writer.WriteStyleAttribute("font", "messagebox");
                writer.WriteStyleAttribute("border", "1px solid #CCCCCC");
                writer.WriteStyleAttribute("padding", "4px 4px 4px 4px");
                writer.Write("\"");
                writer.Write('>');
                writer.Write(@"&nbsp;<b>");
                writer.Write(this.GetType().Name);
                writer.Write(@"</b>&nbsp;-&nbsp;");
                writer.Write(this.ID);
                writer.WriteEndTag("div");

                return;
            }

            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "ImagePanelBorder1");
            writer.Write('>');

            writer.WriteBeginTag("div");
            writer.WriteAttribute("class", "ImagePanelBorder2");
            writer.Write('>');

            // When the model has expired, an error box sized with the viewer's Unit values, such
            // as 590px, takes the place of the children. Both wrapper divs are closed in either
            // case.
            if (PhotoEditorModel.Expired)
            {
                writer.WriteBeginTag("div");
                writer.WriteAttribute("class", "ErrorMessage");
                writer.Write("style=\"");
                writer.WriteStyleAttribute("width", BitmapViewer.Width.ToString());
                writer.WriteStyleAttribute("height", (BitmapViewer.Height).ToString());
                writer.Write("\"");
                writer.Write('>');
                writer.Write("ImagePanel: " + PhotoEditorModel.ExpiredMessage);
                writer.WriteEndTag("div");
            }
            else
            {
                base.Render(writer);
            }
            writer.WriteEndTag("div");
            writer.WriteEndTag("div");
        }

    }
}
