<%@ Page Language="C#" %>
<%@ Import Namespace="MiteTo" %>
<%@ Import Namespace="MiteTo.image" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        clsJavaScript.page = this;
        clsSqlConn.SqlStr = System.Configuration.ConfigurationManager.ConnectionStrings["MiteTo"].ConnectionString;
        clsCommon.clsFenYe pager = new clsCommon.clsFenYe();
        pager.PageCount = 5;
        pager.Count = Convert.ToInt32(clsCommon.CountTable("Total", "Zy_Spell", "", "Chn_Name"));
        pager.intNow = Request.QueryString["Id"] == null ? 1 : Convert.ToInt32(Request.QueryString["Id"]);
        rows.DataSource = clsService.GetTable("Zy_Spell order by Py_First, Chn_Name", pager.intNow, pager.PageCount, new string[] { "Chn_Name", "Py_First", "Zy_First" });
        rows.DataBind();
        fenYe.Text = pager.ToString();
        HttpPostedFile picture = Request.Files["picture"];
        if (IsPostBack && picture != null)
        {
            clsJavaScript.Show(picture.FileName != "" && UpLoadImg.ImgType(picture) ? "请上传图片" : UpLoadImg.updateImg(picture, "pic", new int[] { 100, 80 }));
        }
    }
</script>
<html>
<head><title>MiteTo</title></head>
<body>
<form runat="server" enctype="multipart/form-data">
<asp:ScriptManager runat="server" />
<asp:GridView ID="rows" runat="server" />
<asp:Literal ID="fenYe" runat="server" />
<input type="file" name="picture" />
<asp:Button runat="server" Text="上传" />
</form>
</body>
</html>
