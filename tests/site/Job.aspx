<%@ Page Language="C#" %>
<%@ Import Namespace="MiteTo" %>
<%@ Import Namespace="MiteTo.image" %>
<script runat="server">
    // Test page: calls the MiteTo job named by ?job= as a page of the site would.
    protected void Page_Load(object sender, EventArgs e)
    {
        clsJavaScript.page = this;
        clsCookie cookie = new clsCookie();
        cookie.arrFile = new string[] { "a", "b" };
        cookie.arrValue = new string[] { "中 x", "2" };
        HttpPostedFile picture = Request.Files["picture"];
        switch (Request["job"])
        {
            case "ip": Response.Write(clsCommon.strIP()); break;
            case "write": cookie.writeCookie(); break;
            case "write-session": cookie.writeCookie(true); break;
            case "read": Response.Write(cookie.boolCookie() ? cookie.readCookie(Request["key"]) : "none"); break;
            case "read-missing": Response.Write(cookie.readCookie("a") == null); break;
            case "update": cookie.updateCookie("a", "新"); break;
            case "insert": cookie.insertCookie("c", "3"); break;
            case "delete": cookie.deleteCookie(); break;
            case "session-add": cookie.AddCkeSession(Request["key"], Request["value"]); break;
            case "session": foreach (string key in cookie.CkeSession) Response.Write(key + "=" + cookie.CkeSession[key] + ";"); break;
            case "scripts":
                clsJavaScript.Show("say \"hi\"\n");
                clsJavaScript.ShowGoHistory("it's back");
                clsJavaScript.ShowAndRedirect("moved", "next.aspx");
                clsJavaScript.ShowAndTopRedirect("top", "top.aspx");
                clsJavaScript.ShowModelessDialog("pick.aspx", "arg", "dialogWidth:200px", "a,b");
                clsJavaScript.ResponseScript("var ready = 1;");
                clsJavaScript.ShowConfirm(ok, "Sure?");
                break;
            case "slow-show": System.Threading.Thread.Sleep(3000); clsJavaScript.Show("mine"); break;
            case "file": clsFileOperations.UpWjl(Server.MapPath("~/files/" + Request["name"]), Request["download"] == "1"); break;
            case "type": Response.Write(UpLoadImg.ImgType(picture)); break;
            case "update-img": Response.Write(UpLoadImg.updateImg(picture, Request["name"], new int[] { 60, 50 })); break;
            case "update-img-sizes": Response.Write(UpLoadImg.updateImg(picture, Request["name"], new int[,] { { 100, 80 }, { 200, 150 } })); break;
            case "file-img": Response.Write(UpLoadImg.FileImg(Server.MapPath("~/upload/" + Request["name"]), picture)); break;
            case "file-img-dated": Response.Write(UpLoadImg.FileImg(picture)); break;
        }
    }
</script>
<html>
<body>
<form runat="server">
<asp:ScriptManager runat="server" />
<asp:Button ID="ok" runat="server" Text="OK" />
</form>
</body>
</html>
