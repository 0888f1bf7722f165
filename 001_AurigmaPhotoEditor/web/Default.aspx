<%@ Page Language="C#" %>
<%@ Register TagPrefix="pe" Namespace="Aurigma.PhotoEditor" Assembly="Aurigma.PhotoEditor" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
            ImagePanel1.SourceImageFileName = Server.MapPath("~/Images/Sample.jpg");
    }

    protected void Save_Click(object sender, EventArgs e)
    {
        using (Aurigma.GraphicsMill.Bitmap bitmap = PhotoEditorController1.GetBitmap())
        {
            bitmap.Save(Server.MapPath("~/App_Data/PhotoEditor/Edited.jpg"));
            Info.Text = "Size: " + bitmap.Width + "x" + bitmap.Height + ", Changed: " + PhotoEditorController1.Changed;
        }
        Options.Text = PhotoEditorController1.EditingOptions;
    }

    protected void Restore_Click(object sender, EventArgs e)
    {
        PhotoEditorController1.EditingOptions = Options.Text;
    }
</script>
<html>
<head runat="server"><title>Photo editor</title></head>
<body>
<form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <pe:ControlPanel ID="ControlPanel1" runat="server" ImagePanel="ImagePanel1" />
    <pe:ImagePanel ID="ImagePanel1" runat="server" />
    <pe:StatusPanel ID="StatusPanel1" runat="server" ImagePanel="ImagePanel1" />
    <pe:QualityMeter ID="QualityMeter1" runat="server" />
    <pe:PhotoEditorController ID="PhotoEditorController1" runat="server" ImagePanel="ImagePanel1"
        CommandPanel="CommandPanel1" QualityMeter="QualityMeter1" ShowExitMessage="true" />
    <pe:CommandPanel ID="CommandPanel1" runat="server" Width="300px" Height="420px" />
    <asp:Button ID="Save" runat="server" Text="Save" OnClick="Save_Click" />
    <asp:Button ID="Restore" runat="server" Text="Restore" OnClick="Restore_Click" />
    <asp:Label ID="Info" runat="server" />
    <asp:TextBox ID="Options" runat="server" TextMode="MultiLine" Rows="4" Columns="80" />
</form>
</body>
</html>
