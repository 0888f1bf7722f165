/*
 * Builds the photo editor's effect controls into the command panel's tabs, holds the edit
 * parameters the client posts in a hidden field, and turns those parameters into the output
 * bitmap. OnPreRender registers with the ScriptManager, adds the hidden field, requests
 * LoadPostData, then runs AddEffects, which loads one user control per model effect into _effects.
 * LoadPostData stores the posted JSON in _parameters, and Args converts it to a string list for
 * GetBitmap, Changed and EditingOptions. GetScriptDescriptors sends effect IDs, model order, image
 * sizes and _parameters to the client.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using Aurigma.PhotoEditor;
using Aurigma.PhotoEditor.Effects;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.AjaxControls;
using Aurigma.GraphicsMill.Codecs;

namespace Aurigma.PhotoEditor
{
    public class PhotoEditorController : Control, IPostBackDataHandler, IScriptControl
    {
        /// <summary>
        /// Set in OnPreRender and used in Render. It stays null when the model is expired, and
        /// Render skips it in that case.
        /// </summary>
        private ScriptManager _sm = null;
        /// <summary>
        /// Filled by AddEffects in model order. GetScriptDescriptors reads it to send each effect's
        /// client ID and type.
        /// </summary>
        private List<BaseEffect> _effects = new List<BaseEffect>();
        /// <summary>
        /// A JSON array of strings, either as posted or as written through Args. It is null when
        /// the posted form lacks the hidden field.
        /// </summary>
        private string _parameters = "";

        /// <summary>
        /// Ignores postDataKey and reads the hidden field by HiddenFieldParamsName. Returning false
        /// means RaisePostDataChangedEvent is never requested.
        /// </summary>
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            _parameters = postCollection[HiddenFieldParamsName];
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        /// <summary>
        /// Builds nothing unless CommandPanel names a CommandPanel found under Parent. Otherwise
        /// each model effect goes into the tab whose caption equals its TabCaption, and that tab is
        /// created if missing.
        /// </summary>
        private void AddEffects()
        {
            TabControl tabControl = null;
            if (CommandPanel != null && Parent.FindControl(CommandPanel) != null && Parent.FindControl(CommandPanel) is CommandPanel)
                tabControl = ((CommandPanel)Parent.FindControl(CommandPanel)).TabControl;

            if (tabControl != null)
            {
                List<EffectElement> effectList = PhotoEditorModel.GetEffects();

                // Selects the first tab whenever there is at least one effect.
                if (effectList.Count > 0)
                    tabControl.SelectedIndex = 0;

                Aurigma.GraphicsMill.Codecs.ExifDictionary exifDictionary = null;
                // EXIF data is read once from the image panel's source file and shared by every
                // effect control. It stays null when there is no image panel.
                if (ImagePanel != null && Parent.FindControl(ImagePanel) != null)
                {
                    string sourceImageFileName = ((ImagePanel)Parent.FindControl(ImagePanel)).SourceImageFileName;
                    exifDictionary = PhotoEditorModel.GetExifDictionary(sourceImageFileName);
                }

                for (int i = 0; i < effectList.Count; i++)
                {
                    EffectElement element = effectList[i];

                    TabControlElement group = null;
                    // The loop has no break, so when several tabs share the caption the last one
                    // is used.
                    for (int j = 0; j < tabControl.Tabs.Count; j++)
                        if (tabControl.Tabs[j].Caption == element.TabCaption)
                            group = tabControl.Tabs[j];

                    if (group == null)
                    {
                        group = new TabControlElement();
                        group.Caption = element.TabCaption;
                        // A new element is added to both Tabs and Controls; the nested select
                        // elements below are added the same way.
                        tabControl.Tabs.Add(group);
                        tabControl.Controls.Add(group);
                    }

                    TabControl multiEffectGroup = null;

                    // Reuses a nested TabControl that an earlier effect already created in this
                    // tab.
                    foreach (Control control in group.Controls)
                    {
                        if (control is TabControl)
                        {
                            multiEffectGroup = (TabControl)control;
                            break;
                        }
                    }

                    // multiGroup ends false when another effect in the same tab has a different
                    // SelectCaption, and then the tab gets a nested TabControl shown as a select.
                    // For example, a "Color" tab with select captions "Basic" and "Advanced" gets
                    // a nested control with two entries. A tab whose effects all share one
                    // SelectCaption holds its effects directly.
                    bool multiGroup;

                    if (multiEffectGroup == null)
                    {
                        multiGroup = true;

                        foreach (EffectElement otherElement in effectList)
                            if (otherElement != element && otherElement.TabCaption == element.TabCaption && otherElement.SelectCaption != element.SelectCaption)
                                multiGroup = false;

                        if (multiGroup == false)
                        {
                            multiEffectGroup = new TabControl();
                            // The nested control copies the outer control's size and starts on its
                            // first entry.
                            multiEffectGroup.Width = tabControl.Width;
                            multiEffectGroup.Height = tabControl.Height;
                            multiEffectGroup.SelectedIndex = 0;
                            multiEffectGroup.ViewType = TabControl.TabControlViewType.Select;
                            group.Controls.Add(multiEffectGroup);
                        }
                    }

                    TabControlElement MultiEffectGroupElement = null;
                    if (multiEffectGroup != null)
                    {
                        // Finds the entry for this SelectCaption, creating it on first use, so
                        // effects that share a select caption land in the same entry.
                        for (int j = 0; j < multiEffectGroup.Tabs.Count; j++)
                        {
                            if (multiEffectGroup.Tabs[j].Caption == element.SelectCaption)
                            {
                                MultiEffectGroupElement = multiEffectGroup.Tabs[j];
                                break;
                            }
                        }

                        if (MultiEffectGroupElement == null)
                        {
                            MultiEffectGroupElement = new TabControlElement();
                            MultiEffectGroupElement.Caption = element.SelectCaption;
                            multiEffectGroup.Tabs.Add(MultiEffectGroupElement);
                            multiEffectGroup.Controls.Add(MultiEffectGroupElement);
                        }
                    }

                    // The control path is Config.PhotoEditorLocation plus the effect's
                    // ControlLocation. The loaded control must derive from BaseEffect, or the
                    // casts below throw InvalidCastException.
                    Control ctl = Page.LoadControl(Config.PhotoEditorLocation + element.ControlLocation);
                    ((BaseEffect)ctl).PhotoEditorControllerName = ClientID;
                    ((BaseEffect)ctl).ExifDictionary = exifDictionary;
                    ((BaseEffect)ctl).Params = element.Params;

                    if (multiEffectGroup != null)
                        MultiEffectGroupElement.Controls.Add(ctl);
                    else
                        group.Controls.Add(ctl);

                    // _effects keeps model order, the same order in which GetScriptDescriptors
                    // sends each effect's group and render group.
                    _effects.Add((BaseEffect)ctl);
                }
            }
        }

        /// <summary>
        /// Null or empty _parameters read as an empty list. Otherwise the JSON array is
        /// deserialized on every read, so each caller gets a fresh list. Setting the property
        /// serializes the list back into _parameters.
        /// </summary>
        private List<String> Args
        {
            get
            {
                List<String> args = new List<String>();
                if (_parameters != "" && _parameters != null)
                {
                    JavaScriptSerializer oSerializer = new JavaScriptSerializer();
                    args = oSerializer.Deserialize<List<String>>(_parameters);
                }
                return args;
            }
            set
            {
                JavaScriptSerializer oSerializer = new JavaScriptSerializer();
                _parameters = oSerializer.Serialize(value);
            }
        }

        public Bitmap GetBitmap()
        {
            List<String> args = Args;

            // Starts empty, and is returned unloaded when no ImagePanel is found or its
            // SourceImageFileName is null.
            Bitmap bitmap = new Bitmap();
            if (ImagePanel != null && Parent.FindControl(ImagePanel) != null && Parent.FindControl(ImagePanel) is ImagePanel)
            {
                ImagePanel imagePanel = (ImagePanel)Parent.FindControl(ImagePanel);
                // The else binds to the args test. With no edits, the source is loaded and
                // color-converted; otherwise the model applies the posted edits using the panel's
                // FitWidth, FitHeight and ResizingEnabled.
                if (imagePanel.SourceImageFileName != null)
                    if (args.Count != 0)
                        PhotoEditorModel.ApplyEffects(Page, bitmap, imagePanel.SourceImageFileName, args.ToArray(), imagePanel.FitWidth, imagePanel.FitHeight, false, imagePanel.ResizingEnabled, true);
                    else
                    {
                        bitmap.Load(imagePanel.SourceImageFileName);
                        PhotoEditorModel.ConvertColor(bitmap);
                    }
            }
            return bitmap;
        }

        public bool Changed
        {
            get
            {
                List<String> args = Args;
                // Delegates to the model with the posted arguments; an empty or missing post
                // passes an empty array.
                return PhotoEditorModel.GetChanged(Page, args.ToArray());
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (PhotoEditorModel.Expired)
                return;

            if (!DesignMode)
            {
                if (String.IsNullOrEmpty(Page.Theme))
                    PhotoEditorModel.RegisterCssStyle(Page, Config.PhotoEditorLocation + "Styles/PhotoEditor.css");
                _sm = ScriptManager.GetCurrent(Page);
                if (_sm == null)
                    throw new HttpException("A ScriptManager control must exist on the current page.");

                _sm.RegisterScriptControl(this);
            }

            // The hidden field is written empty on every render under HiddenFieldParamsName, and
            // the posted value arrives in LoadPostData.
            Page.ClientScript.RegisterHiddenField(HiddenFieldParamsName, "");
            // The hidden field is named from ClientID rather than UniqueID, so this registration
            // is what gets LoadPostData called on the next postback.
            Page.RegisterRequiresPostBack(this);
            
            // Effect controls are rebuilt during PreRender on each request, so they exist for
            // Render and GetScriptDescriptors.
            AddEffects();
        }
        
        public ZoomMode ZoomMode
        {
            get
            {
                object o = ViewState["ZoomMode"];

                if (o != null)
                    return (ZoomMode)o;
                else
                    return ZoomMode.None;
            }
            set
            {
                ViewState["ZoomMode"] = value;
            }
        }

        public bool ShowExitMessage
        {
            get
            {
                object o = ViewState["ShowExitMessage"];
                return o != null && (bool)o;
            }
            set
            {
                ViewState["ShowExitMessage"] = value;
            }
        }

        /// <summary>
        /// The name and id of the hidden field; for example, ClientID "Controller1" gives
        /// "Controller1_params". LoadPostData reads it by this name, and the client receives it as
        /// _hiddenFieldParamsId.
        /// </summary>
        private string HiddenFieldParamsName
        {
            get
            {
                return ClientID + "_params";
            }
        }

        [TypeConverter(typeof(ImagePanelConverter))]
        public string ImagePanel
        {
            get
            {
                object value = ViewState["ImagePanel"];

                if (value != null)
                    return value as string;
                return null;
            }
            set
            {
                ViewState["ImagePanel"] = value;
            }
        }

        [TypeConverter(typeof(CommandPanelConverter))]
        public string CommandPanel
        {
            get
            {
                object value = ViewState["CommandPanel"];

                if (value != null)
                    return value as string;
                return null;
            }
            set
            {
                ViewState["CommandPanel"] = value;
            }
        }

        [TypeConverter(typeof(QualityMeterConverter))]
        public string QualityMeter
        {
            get
            {
                object value = ViewState["QualityMeter"];

                if (value != null)
                    return value as string;
                return null;
            }
            set
            {
                ViewState["QualityMeter"] = value;
            }
        }
        
        public string EditingOptions
        {
            get
            {
                // Null (the hidden field was not posted) and empty both mean no settings.
                if (String.IsNullOrEmpty(_parameters))
                    return "";

                List<String> args = Args;
                List<String> result = new List<String>();
                List<EffectElement> elements = PhotoEditorModel.GetEffects();
                // The posted layout is two header entries, then for each effect a flag, a value
                // count and that many values. The getter inserts each model effect's Id after its
                // flag, pairing blocks with effects by position.
                int firstElementIndex = 2;
                int currentElementIndex = 0;

                result.Add(args[0]);
                result.Add(args[1]);

                // For example, args [h0,h1,true,2,5,7,false,0] with effects E1 and E2 give
                // [h0,h1,true,E1,2,5,7,false,E2,0].
                while (firstElementIndex < args.Count)
                {
                    result.Add(args[firstElementIndex]);
                    result.Add(elements[currentElementIndex].Id);

                    result.Add(args[firstElementIndex + 1]);
                    int size = Convert.ToInt32(args[firstElementIndex + 1]);

                    for (int i = firstElementIndex + 2; i < firstElementIndex + 2 + size; i++)
                        result.Add(args[i]);

                    // Steps past the flag, the count and the values to reach the next block.
                    firstElementIndex += size + 2;
                    currentElementIndex++;
                }

                JavaScriptSerializer oSerializer = new JavaScriptSerializer();
                return oSerializer.Serialize(result);
            }
            // Reverses the getter: blocks are matched to model effects by Id rather than position,
            // so a saved string survives changes to effect order. Effects with no block get
            // "false","0". The two header entries are copied back first.
            set
            {
                JavaScriptSerializer oSerializer = new JavaScriptSerializer();
                List<EffectElement> elements = PhotoEditorModel.GetEffects();
                // The input must use the getter's layout: the header pair, then a flag, an Id, a
                // count and the values for each effect.
                List<String> value_backup = oSerializer.Deserialize<List<String>>(value);
                List<List<String>> changedEffectParams = new List<List<String>>();

                if (value_backup == null)
                {
                    _parameters = "";
                    return;
                }
                int firstElementIndex = 2;
                int currentElementIndex = 0;

                // Splits each block into its flag, Id and values; for example, [h0,h1,true,E2,1,9]
                // gives one block [true,E2,9].
                while (firstElementIndex < value_backup.Count)
                {
                    changedEffectParams.Add(new List<string>());
                    changedEffectParams[currentElementIndex].Add(value_backup[firstElementIndex]);
                    changedEffectParams[currentElementIndex].Add(value_backup[firstElementIndex + 1]);

                    int size = Convert.ToInt32(value_backup[firstElementIndex + 2]);

                    for (int i = firstElementIndex + 3; i < firstElementIndex + 3 + size; i++)
                        changedEffectParams[currentElementIndex].Add(value_backup[i]);

                    firstElementIndex += size + 3;
                    currentElementIndex++;
                }

                List<String> resultArgs = new List<string>();
                resultArgs.Add(value_backup[0]);
                resultArgs.Add(value_backup[1]);
                for (int i = 0; i < elements.Count; i++)
                {
                    int effectIndex = -1;

                    // There is no break, so when two blocks share an Id the later one is used.
                    for (int k = 0; k < changedEffectParams.Count; k++)
                        if (elements[i].Id == changedEffectParams[k][1])
                            effectIndex = k;

                    // With effects E1 and E2 and the block above, the result is
                    // [h0,h1,false,0,true,1,9]. A block whose Id matches no effect is dropped.
                    if (effectIndex == -1)
                    {
                        resultArgs.Add("false");
                        resultArgs.Add("0");
                    }
                    else
                    {
                        resultArgs.Add(changedEffectParams[effectIndex][0]);
                        // The count excludes the flag and Id entries, leaving only the number of
                        // values.
                        resultArgs.Add(Convert.ToString(changedEffectParams[effectIndex].Count - 2));

                        for (int j = 2; j < changedEffectParams[effectIndex].Count; j++)
                            resultArgs.Add(changedEffectParams[effectIndex][j]);
                    }
                }

                // Stored through Args, which serializes the list into _parameters.
                Args = resultArgs;
            }
        }

        /// <summary>
        /// The design-time placeholder is written without returning, so the code below still runs,
        /// though descriptor registration is skipped in design mode.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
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

                writer.Write("&nbsp;<b>");
                writer.Write(GetType().Name);
                writer.Write("</b>&nbsp;-&nbsp;");
                writer.Write(ID);

                writer.WriteEndTag("div");
            }

            // A hidden or expired controller renders nothing of its own and registers no
            // descriptors, which matches the PreRender path that leaves _sm null.
            if (Visible && !PhotoEditorModel.Expired)
            {
                base.Render(writer);
                if (!DesignMode)
                    _sm.RegisterScriptDescriptors(this);
            }
        }

        #region IScriptControl Members

        /// <summary>
        /// Builds the single PhotoEditor.PhotoEditorController descriptor. Effect IDs and types
        /// come from _effects, and groups and render groups come from the model. It also carries
        /// image sizes, the linked controls' IDs, cultures and the current parameters.
        /// </summary>
        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            ScriptComponentDescriptor descriptor = new ScriptComponentDescriptor("PhotoEditor.PhotoEditorController");
            List<String> effectIds = new List<string>();
            List<String> effectTypes = new List<string>();
            int i;

            for (i = 0; i < _effects.Count; i++)
            {
                effectIds.Add(_effects[i].ClientID);
                // For a user control loaded by path, GetType() is the class compiled from the
                // markup, so BaseType gives the code-behind class name.
                effectTypes.Add(_effects[i].GetType().BaseType.FullName);
            }

            List<EffectElement> elements = PhotoEditorModel.GetEffects();
            List<int> effectGroups = new List<int>();
            List<String> effectRenderGroups = new List<string>();
            for (i = 0; i < elements.Count; i++)
            {
                // Order and RenderGroup are taken from every model effect, even when no tab
                // control was found and _effects is empty.
                effectGroups.Add(elements[i].Order);
                effectRenderGroups.Add(elements[i].RenderGroup);
            }

            // Zero and empty defaults are sent when the image panel, its bitmap or its source file
            // is missing.
            int bitmapWidth = 0;
            int bitmapHeight = 0;
            string bitmapViewerId = "";
            string rectangleRubberbandId = "";
            int sourceBitmapWidth = 0;
            if (ImagePanel != null && Parent.FindControl(ImagePanel) != null)
            {
                ImagePanel ijgConverterImagePanel = (ImagePanel)Parent.FindControl(ImagePanel);
                bitmapViewerId = ijgConverterImagePanel.BitmapViewer.ClientID;
                if (ijgConverterImagePanel.BitmapViewer.Bitmap != null)
                {
                    bitmapWidth = ijgConverterImagePanel.BitmapViewer.Bitmap.Width;
                    bitmapHeight = ijgConverterImagePanel.BitmapViewer.Bitmap.Height;
                }

                if (ijgConverterImagePanel.SourceImageFileName != null && ijgConverterImagePanel.SourceImageFileName != "")
                {
                    // Reads only the first frame of the source file to get its width, which can
                    // differ from the viewer bitmap's width. The reader and the frame are both
                    // disposed right away.
                    using (FormatReader formatReader = (FormatReader)FormatManager.CreateFormatReader(ijgConverterImagePanel.SourceImageFileName))
                    {
                        IFrame frame = formatReader.LoadFrame(0);
                        sourceBitmapWidth = frame.Width;
                        frame.Dispose();
                    }
                }

                rectangleRubberbandId = ijgConverterImagePanel.RectangleRubberband.ClientID;
            }

            string qualityMeterId = "";
            // The quality meter is optional; its ClientID is sent only when it is found.
            if (QualityMeter != null && Parent.FindControl(QualityMeter) != null)
                qualityMeterId = Parent.FindControl(QualityMeter).ClientID;

            string tabControlId = "";
            if (CommandPanel != null && Parent.FindControl(CommandPanel) != null)
                tabControlId = ((CommandPanel)Parent.FindControl(CommandPanel)).TabControl.ClientID;

            // Localized text from the Common section, sent along with the ShowExitMessage flag.
            string exitMessage = PhotoEditorModel.GetLocalizedName("Common", "ExitMessage");

            descriptor.AddProperty("id", ClientID);
            descriptor.AddProperty("effects", effectIds);
            descriptor.AddProperty("groups", effectGroups);
            descriptor.AddProperty("types", effectTypes);
            descriptor.AddProperty("effectRenderGroups", effectRenderGroups);
            descriptor.AddProperty("_bitmapWidth", bitmapWidth);
            descriptor.AddProperty("_bitmapHeight", bitmapHeight);
            descriptor.AddProperty("_sourceBitmapWidth", sourceBitmapWidth);
            descriptor.AddProperty("_culture", System.Globalization.CultureInfo.CurrentCulture.Name);
            descriptor.AddProperty("_uiCulture", System.Globalization.CultureInfo.CurrentUICulture.Name);
            descriptor.AddProperty("_zoomMode", ZoomMode);
            descriptor.AddProperty("_showExitMessage", ShowExitMessage);
            descriptor.AddProperty("_exitMessage", exitMessage);
            descriptor.AddProperty("_qualityMeterId", qualityMeterId);
            descriptor.AddProperty("_tabControlId", tabControlId);
            descriptor.AddProperty("_bitmapViewerId", bitmapViewerId);
            descriptor.AddProperty("_rectangleRubberbandId", rectangleRubberbandId);
            descriptor.AddProperty("_hiddenFieldParamsId", HiddenFieldParamsName);
            // Sends _parameters as it stands: the value posted back, or whatever EditingOptions or
            // Args set during this request.
            descriptor.AddProperty("_editingParams", _parameters);

            return new ScriptDescriptor[] { descriptor };
        }

        /// <summary>
        /// Uses the same script file as ControlPanel, resolved from Config.PhotoEditorLocation.
        /// </summary>
        public IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReference reference = new ScriptReference();
            reference.Path = ResolveClientUrl(Config.PhotoEditorLocation + "Scripts/PhotoEditor.js");

            return new ScriptReference[] { reference };
        }

        #endregion
    }
}
