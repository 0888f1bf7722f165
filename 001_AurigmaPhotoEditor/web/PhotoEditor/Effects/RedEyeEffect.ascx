<%@ Control Language="C#" Inherits="Aurigma.PhotoEditor.Effects.RedEyeEffect" %>
<div id="divChooseEffect" runat="server">
  <div id="divRedEyeButton" runat="server" class="Button">Remove red eyes</div>
  <div id="divCancelButton" runat="server" class="Button">Clear</div>
</div>
<div id="divSelectFace" runat="server" style="display:none">Select the face, then press Next.
  <div id="divRedEyeButtonNext" runat="server" class="Button">Next</div>
</div>
<div id="divChooseRemovalMode" runat="server" style="display:none">Are the red eyes gone?
  <div id="divRedEyeButtonYes" runat="server" class="Button">Yes</div>
  <div id="divRedEyeButtonNo" runat="server" class="Button">No</div>
</div>
<div id="divManualMode" runat="server" style="display:none">Click each red eye.
  <div id="divRedEyeButtonUndo" runat="server" class="Button">Undo</div>
  <div id="divRedEyeButtonRedo" runat="server" class="Button">Redo</div>
  <div id="divRedEyeButtonFinish" runat="server" class="Button">Finish</div>
</div>
