<%@ Page Language="C#" MasterPageFile="~/mainmaster.master" %>
<%@ Register TagPrefix="gm" Namespace="Stubs" Assembly="GMDatePicker" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="BraraVik" %>
<script runat="server">
    public class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public string Dept { get; set; }
        public string Active { get; set; }
        public DateTime Birthday { get; set; }
        public byte[] Photo { get; set; }
        public string PhotoSavePath { get; set; }
        public string Doc { get; set; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
            return;
        var depts = new Dictionary<string, string> { { "S", "Sales" }, { "IT", "IT" } };
        WebHelper.BindDDL(ddlDept, depts, "Key", "Value");
        var model = new Person { Name = "Ann", Age = 30, Dept = "S", Active = "1", Birthday = new DateTime(1996, 5, 17) };
        foreach (Control c in WebHelper.GetControlsInMaster(this))
            if (c is WebControl && !(c is Button))
                WebHelper.SetControlValue(model, c, "yyyy-MM-dd");
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        var model = new Person();
        try
        {
            foreach (Control c in WebHelper.GetControlsInMaster(this))
                if (c is WebControl && !(c is Button))
                    WebHelper.SetModelValue(model, c, ((WebControl)c).ToolTip, c == txtDoc ? "File|SaveName|upload/{0}" : null);
            litResult.Text = Server.HtmlEncode(string.Format(
                "Saved: Name={0}; Age={1}; Dept={2}; Active={3}; Birthday={4:yyyy-MM-dd}; Photo={5} bytes; PhotoSavePath={6}; Doc={7}",
                model.Name, model.Age, model.Dept, model.Active, model.Birthday,
                model.Photo == null ? 0 : model.Photo.Length, model.PhotoSavePath, model.Doc));
        }
        catch (Exception ex)
        {
            litResult.Text = Server.HtmlEncode(ex.Message);
        }
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>Name <asp:TextBox ID="txtName" runat="server" ToolTip="Name:" /></p>
    <p>Age <asp:TextBox ID="txtAge" runat="server" ToolTip="Age:" /></p>
    <p>Dept <asp:DropDownList ID="ddlDept" runat="server" ToolTip="Dept:" /></p>
    <p>Active <asp:CheckBox ID="chkActive" runat="server" ToolTip="Active:" /></p>
    <p>Birthday <gm:GMDatePicker ID="txtBirthday" runat="server" ToolTip="Birthday:" /></p>
    <p>Photo (kept in the model) <asp:FileUpload ID="txtPhoto" runat="server" ToolTip="Photo:" /></p>
    <p>Document (saved under upload/) <asp:FileUpload ID="txtDoc" runat="server" ToolTip="Document:" /></p>
    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    <p id="result"><asp:Literal ID="litResult" runat="server" /></p>
    <p id="root">Root: <%= Server.HtmlEncode(WebHelper.GetWebApplicationRoot()) %></p>
</asp:Content>
