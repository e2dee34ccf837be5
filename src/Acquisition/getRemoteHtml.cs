/*
 * Downloads a web page with HttpWebRequest, decodes the body with the named code page, and either
 * returns the whole text or cuts fragments out of it. getNews pairs each start pattern with the
 * end pattern at the same index and returns one fragment per pair. GetHtml returns the page as
 * read. Failures inside the request come back as nulls instead of exceptions.
 */
using System;
using System.Text;

namespace MiteTo.Acquisition
{
    public class getRemoteHtml
    {
        public static string[] getNews(string url,string[] strTagsStart,string[] strTagsEnd,string pagecode)
        {
            string htmlsource = "";
            string[] strTags = new string[strTagsStart.Length];
            try
            {
                System.Text.Encoding MyEncoding = System.Text.Encoding.GetEncoding(pagecode);
                System.Net.HttpWebRequest myrq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);//生成HttpWebRequest请求。
                myrq.Timeout = 10000;//请求有效时间10秒
                System.Net.HttpWebResponse MyHttpWebResponse = (System.Net.HttpWebResponse)myrq.GetResponse();//出去response
                using (System.IO.StreamReader MyStreamReader = new System.IO.StreamReader(MyHttpWebResponse.GetResponseStream(), MyEncoding))//得到页面源码流对象
                {
                    htmlsource = MyStreamReader.ReadToEnd();
                }

                // Patterns are regular expressions matched case-insensitively. Each fragment is
                // the text between the first and second start match, cut at the first end match:
                // start "<h1>" and end "</h1>" on "a<h1>T</h1>b" give "T". strTagsEnd needs at
                // least as many entries as strTagsStart. A shorter array throws inside the try,
                // and every value comes back null.
                for (int i = 0; i < strTagsStart.Length; i++)
                {
                    string[] startValues = System.Text.RegularExpressions.Regex.Split(htmlsource, strTagsStart[i], System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // A start tag that is not in the page leaves its value null.
                    if (startValues.Length < 2) continue;
                    string startValue = startValues[1];
                    string endValue = System.Text.RegularExpressions.Regex.Split(startValue, strTagsEnd[i], System.Text.RegularExpressions.RegexOptions.IgnoreCase)[0];
                    strTags[i] = endValue;
                }

            }
            catch (Exception)
            {
                // A page that can't be had gives every value null.
                strTags = new string[strTagsStart.Length];
            }
            return strTags;
        }

        public static string GetHtml(string url, string pagecode)
        {
            string htmlsource = "";
            try
            {
                // An unknown pagecode name throws here, so it also returns null.
                System.Text.Encoding MyEncoding = System.Text.Encoding.GetEncoding(pagecode);
                System.Net.HttpWebRequest myrq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);//生成HttpWebRequest请求。
                myrq.Timeout = 5000;//请求有效时间5秒
                System.Net.HttpWebResponse MyHttpWebResponse = (System.Net.HttpWebResponse)myrq.GetResponse();//出去response
                using (System.IO.StreamReader MyStreamReader = new System.IO.StreamReader(MyHttpWebResponse.GetResponseStream(), MyEncoding))//得到页面源码流对象
                {
                    htmlsource = MyStreamReader.ReadToEnd();
                }

            }
            catch (Exception)
            {
                // null tells a page that can't be had from any page source.
                htmlsource = null;
            }
            return htmlsource;
        }
    }
}
