/*
 * Reads and writes one multi-value cookie on the current ASP.NET request and response, named by
 * CkeName. Values are URL-encoded on every write and URL-decoded on every read. Callers set
 * CkeName and domain first, and for writeCookie also fill arrFile and arrValue as parallel arrays
 * of keys and values. AddCkeSession and CkeSession fix the name to "CkeSession": the first call
 * writes a cookie with no expiry, and later calls add keys to the cookie the browser sent back.
 */
using System;
using System.Web;
using System.Collections.Specialized;

namespace MiteTo
{
    public class clsCookie
    {
        #region   参数
        protected string _CkeName = "MttShop";
        /// <summary>
        /// Lifetime in days, added to the current time by writeCookie(); with 1, a cookie written
        /// now expires a day later.
        /// </summary>
        protected int _expires = 1;
        protected string _domain;
        protected string[] _arrFile;
        protected string[] _arrValue;
        #endregion

        #region   属性
        public string CkeName
        {
            get { return _CkeName; }
            set { _CkeName = value; }
        }
        public int expires
        {
            get { return _expires; }
            set { _expires = value; }
        }
        public string domain
        {
            get { return _domain; }
            set { _domain = value; }
        }
        public string[] arrFile
        {
            get { return _arrFile; }
            set { _arrFile = value; }
        }
        public string[] arrValue
        {
            get { return _arrValue; }
            set { _arrValue = value; }
        }

        public void AddCkeSession(string key, string Value)
        {
            // Overwrites CkeName, so later calls on this instance also target "CkeSession".
            CkeName = "CkeSession";
            // Checks the incoming request, so a cookie written earlier in the same request is not
            // seen here.
            if (boolCookie())
            {
                insertCookie(key, Value);
            }
            else
            {
                arrFile = new string[1] { key };
                arrValue = new string[1] { Value };
                // No Expires is set, so the browser keeps this cookie only for its session.
                writeCookie(true);
            }
        }
        public NameValueCollection CkeSession
        {
            get
            {
                // Reads "CkeSession" directly, whatever CkeName holds; with no such cookie the
                // result is an empty collection.
                HttpCookie ck = HttpContext.Current.Request.Cookies["CkeSession"];
                NameValueCollection ckeValues = new NameValueCollection();
                if (ck != null)
                {
                    for (int i = 0; i < ck.Values.Count; i++)
                    {
                        string strValue = System.Web.HttpUtility.UrlDecode(ck.Values[i]);
                        // Null decoded values become empty strings, so every key in the result
                        // maps to a non-null value.
                        if (strValue == null) { strValue = ""; }
                        ckeValues[ck.Values.Keys[i]] = strValue;
                    }
                }
                return ckeValues;
            }
        }
        #endregion

        /// <summary>
        /// 写入多个Cookie（写之前必须先赋值Cookie的多个文件，即，变量arrFile[]=new string[3]{a1,a2,a3},arrvalue[]=new string[3]{a11,a22,a33}）
        /// </summary>

        #region   写多个Cookie
        public void writeCookie()
        {
            HttpCookie ck = new HttpCookie(CkeName);
            ck.Domain = domain;
            ck.Expires = DateTime.Now.AddDays(expires);
            // Pairs are matched by index: arrValue[i] is stored under arrFile[i], so arrValue
            // needs at least as many items as arrFile.
            for (int i = 0; i < arrFile.Length; i++)
            {
                ck.Values[arrFile[i]] = System.Web.HttpUtility.UrlEncode(arrValue[i]);
            }
            HttpContext.Current.Response.Cookies.Add(ck);
        }

        /// <summary>
        /// Same as writeCookie() but sets no Expires, giving a browser-session cookie; the bool
        /// argument is not read.
        /// </summary>
        public void writeCookie(bool Boolcolse)
        {
            #region
            HttpCookie ck = new HttpCookie(CkeName);
            ck.Domain = domain;
            for (int i = 0; i < arrFile.Length; i++)
            {
                ck.Values[arrFile[i]] = System.Web.HttpUtility.UrlEncode(arrValue[i]);
            }
            HttpContext.Current.Response.Cookies.Add(ck);
            #endregion
        }
        #endregion

        /// <summary>
        /// 更新Cookie的某个文件值
        /// </summary>
        #region  修改某一个键值
        public void updateCookie(string strName, string strValue)
        {
            // Acts only when the browser sent this cookie, and otherwise writes nothing; the whole
            // incoming cookie is sent back with the one key replaced.
            HttpCookie Update = HttpContext.Current.Request.Cookies[CkeName];
            if (Update != null)
            {
                Update.Values[strName] = System.Web.HttpUtility.UrlEncode(strValue);
                Update.Domain = domain;
                HttpContext.Current.Response.AppendCookie(Update);
            }
        }
        #endregion

        #region 插入一个键值
        public void insertCookie(string strName, string strValue)
        {
            HttpCookie Insert = HttpContext.Current.Request.Cookies[CkeName];
            if (Insert != null)
            {
                // Set replaces any value already under strName or adds the key, so repeated
                // inserts leave one entry per key.
                Insert.Values.Set(strName, System.Web.HttpUtility.UrlEncode(strValue));
                Insert.Domain = domain;
                HttpContext.Current.Response.AppendCookie(Insert);
            }

        }
        #endregion

        /// <summary>
        /// 读取某个Cookie的键值
        /// </summary>
        #region  读取某个Cookie的键值
        public string readCookie(string strName)
        {
            // A missing key also gives null, since UrlDecode passes null through.
            HttpCookie getck = HttpContext.Current.Request.Cookies[CkeName];
            // If no cookie of this name came in, the value is null.
            string strreturn = getck == null ? null : System.Web.HttpUtility.UrlDecode(getck.Values[strName]);
            return strreturn;
        }
        #endregion

        /// <summary>
        /// 判断Cookie是否存在
        /// </summary>
        #region  判断某个Cookie是否存在
        public Boolean boolCookie()
        {
            HttpCookie bool_val = HttpContext.Current.Request.Cookies[CkeName];
            if (bool_val != null)
                return true;
            else
                return false;

        }
        #endregion

        /// <summary>
        /// 删除某个Cookie
        /// </summary>	
        #region 删除某个Cookie
        public void deleteCookie()
        {
            HttpCookie ck = new HttpCookie(CkeName);
            ck.Domain = domain;
            // Sends an empty cookie of the same name that expires now, so the browser discards its
            // copy; the domain must match the one used when writing.
            ck.Expires = DateTime.Now;
            HttpContext.Current.Response.Cookies.Add(ck);
        }
        #endregion
    }
}
