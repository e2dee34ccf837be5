/*
 * Sends JavaScript alerts, confirms, redirects and dialog calls to the browser for Web Forms
 * pages. The void methods register startup scripts on the page that page returns, so a page should
 * be set for the current request before they are called. Without one they go to the shared
 * fallback page. The Html methods build the same kind of script and return it as a string for the
 * caller to write out. Messages pass through JavaScriptStringEncode, so quotes in them cannot
 * close the script's string literals.
 */
using System;
using System.Text;
using System.Web;
namespace MiteTo
{
    public class clsJavaScript
    {
        /// <summary>
        /// Fallback page for code running with no HttpContext. Being static, it is shared by every
        /// thread in the process.
        /// </summary>
        protected static System.Web.UI.Page _page = new System.Web.UI.Page();

        // Each request keeps the page it sets in its own HttpContext.Items; outside a request the
        // shared page is used.
        public static System.Web.UI.Page page
        {
            get { return (HttpContext.Current == null ? null : HttpContext.Current.Items["MiteTo.page"] as System.Web.UI.Page) ?? _page; }
            set { if (HttpContext.Current != null) HttpContext.Current.Items["MiteTo.page"] = value; else _page = value; }
        }

        public static void Show(string msg)//弹出提示信息
        {
            // The final true lets ScriptManager add the script tags. Startup scripts are
            // identified by type and key, so a second Show on the same page in one request is
            // ignored and only the first alert appears.
            System.Web.UI.ScriptManager.RegisterStartupScript(page, page.GetType(), "Show", "alert(\"" + HttpUtility.JavaScriptStringEncode(msg) + "\");", true);
        }

        public static string htmlShow(string msg)
        {
            string returnString = "<script language=\"javascript\" type=\"text/javascript\">\n";
            returnString = returnString + "alert(\"" + HttpUtility.JavaScriptStringEncode(msg) + "\")";
            returnString += "</script>";
            return returnString;
        }
        public static void ShowConfirm(System.Web.UI.WebControls.WebControl Control, string msg) //显示确认对话框
        {
            // When the user picks Cancel, onclick returns confirm's false result, which cancels
            // the click and any postback it would start.
            Control.Attributes.Add("onclick", "return confirm('" + HttpUtility.JavaScriptStringEncode(msg) + "');");
        }

        public static void ShowGoHistory(string msg)//显示信息并返回到前一个页面
        {
            System.Web.UI.ScriptManager.RegisterStartupScript(page, page.GetType(), "ShowGoHistory", "alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');window.history.go(-1);", true);
        }
        public static string HtmlShowGoHistory(string msg)
        {
            string returnString = "<script language=\"javascript\" type=\"text/javascript\">\n";
            returnString = returnString + "alert(\"" + HttpUtility.JavaScriptStringEncode(msg) + "\");window.history.go(-1);";
            returnString += "</script>";
            return returnString;
        }

        public static void ShowAndRedirect(string msg, string url) //显示信息并跳转到指定页面
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<script language='javascript' >");
            sb.AppendFormat("alert('{0}');", HttpUtility.JavaScriptStringEncode(msg));
            sb.AppendFormat("location.href='{0}'", url);
            sb.Append("</script>");
            // addScriptTags is false because sb already carries its own script tags.
            System.Web.UI.ScriptManager.RegisterStartupScript(page, page.GetType(), "ShowAndRedirect", sb.ToString(), false);
        }
        public static string HtmlShowAndRedirect(string msg, string url) //显示信息并跳转到指定页面
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<script language='javascript' >");
            sb.AppendFormat("alert('{0}');", HttpUtility.JavaScriptStringEncode(msg));
            sb.AppendFormat("location.href='{0}'", url);
            sb.Append("</script>");
            return sb.ToString();
        }
        public static void ShowModelessDialog(string sURL, string vArguments, string sFeatures, string YjId)//打开模式窗口
        {
            StringBuilder sb = new StringBuilder();
            // The dialog's return value is a string of values joined by '&|#'. YjId is a
            // comma-separated list of element ids paired with those values by position: a return
            // of "a&|#b" with YjId "t1,t2" sets t1 to a and t2 to b. Each element gets its value
            // set, or its innerHTML if setting value throws. Any further error is ignored.
            sb.Append("var strSet = window.showModalDialog(");
            sb.AppendFormat("'{0}',", sURL);
            sb.AppendFormat("'{0}',", vArguments);
            sb.AppendFormat("'{0}'", sFeatures);
            sb.Append("); if (strSet != null){");
            sb.Append("var arrSet = strSet.split('&|#');");
            sb.Append("var yjid = '" + YjId + "';");
            sb.Append("var arrId = yjid.split(',');");
            sb.Append("for(i=0;i<arrSet.length;i++)");
            sb.Append("{");
            sb.Append("var yjid2 = document.getElementById(arrId[i]);");
            sb.Append("try");
            sb.Append("{");
            sb.Append("yjid2.value = arrSet[i];");
            sb.Append("}");
            sb.Append("catch(ex)");
            sb.Append("{");
            sb.Append("try");
            sb.Append("{");
            sb.Append("yjid2.innerHTML = arrSet[i];");
            sb.Append("}");
            sb.Append("catch(ex2)");
            sb.Append("{");
            sb.Append("");
            sb.Append("}");
            sb.Append("}");
            sb.Append("}}");
            // Registered under the key updateScript, so only one such dialog script takes effect
            // per page request.
            System.Web.UI.ScriptManager.RegisterStartupScript(page, page.GetType(), "updateScript", sb.ToString(), true);
        }
        public static void ShowAndTopRedirect(string msg, string url)//如果是在<frame></frame>中，显示信息跳转指定页面
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<script language='javascript' >");
            sb.AppendFormat("alert('{0}');", HttpUtility.JavaScriptStringEncode(msg));
            // top is the outermost window, so a page shown inside frames sends the whole frameset
            // to url.
            sb.AppendFormat("top.location.href='{0}'", url);
            sb.Append("</script>");
            System.Web.UI.ScriptManager.RegisterStartupScript(page, page.GetType(), "ShowAndTopRedirect", sb.ToString(), false);
        }
        public static void ResponseScript(string script)
        {
            // script goes inside the tags as given, with no encoding, so it must be complete
            // JavaScript.
            System.Web.UI.ScriptManager.RegisterStartupScript(page, page.GetType(), "ResponseScript", "<script language='javascript' >" + script + "</script>", false);
        }
    }
}
