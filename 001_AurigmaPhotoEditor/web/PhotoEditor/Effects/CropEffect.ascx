<%@ Control Language="C#" Inherits="Aurigma.PhotoEditor.Effects.CropEffect" %>
<div id="divApplyButton" runat="server" class="Button">Apply</div>
<div id="divCancelButton" runat="server" class="Button">Cancel</div>
