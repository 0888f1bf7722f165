<%@ Control Language="C#" Inherits="Aurigma.PhotoEditor.Effects.ColorCorrectionEffect" %>
<%-- Mono maps no server control to type="range", so the text inputs become sliders here. --%>
<% txtBrightnessSlider.Attributes["type"] = txtContrastSlider.Attributes["type"] = txtSaturationSlider.Attributes["type"] = "range"; %>
<div><img id="imgBrightness" runat="server" alt="" /> Brightness<br /><input type="text" id="txtBrightnessSlider" runat="server" min="-100" max="100" value="0" /><input type="hidden" id="inputBrightness" runat="server" /></div>
<div><img id="imgContrast" runat="server" alt="" /> Contrast<br /><input type="text" id="txtContrastSlider" runat="server" min="-100" max="100" value="0" /><input type="hidden" id="inputContrast" runat="server" /></div>
<div><img id="imgSaturation" runat="server" alt="" /> Saturation<br /><input type="text" id="txtSaturationSlider" runat="server" min="-100" max="100" value="0" /><input type="hidden" id="inputSaturation" runat="server" /></div>
<div id="divNoCorrection" runat="server" class="Button">Reset</div>
