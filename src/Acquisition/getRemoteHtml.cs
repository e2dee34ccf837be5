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
                System.IO.StreamReader MyStreamReader = new System.IO.StreamReader(MyHttpWebResponse.GetResponseStream(), MyEncoding);//得到页面源码流对象
                htmlsource = MyStreamReader.ReadToEnd();

                for (int i = 0; i < strTagsStart.Length; i++)
                {
                    string startValue = System.Text.RegularExpressions.Regex.Split(htmlsource, strTagsStart[i], System.Text.RegularExpressions.RegexOptions.IgnoreCase)[1];
                    string endValue = System.Text.RegularExpressions.Regex.Split(startValue, strTagsEnd[i], System.Text.RegularExpressions.RegexOptions.IgnoreCase)[0];
                    strTags[i] = endValue;
                }

                MyStreamReader.Close();
                MyStreamReader.Dispose();

            }
            catch (Exception er)
            {
                strTags[0] = er.Message;
            }
            return strTags;
        }

        public static string GetHtml(string url, string pagecode)
        {
            string htmlsource = "";
            try
            {
                System.Text.Encoding MyEncoding = System.Text.Encoding.GetEncoding(pagecode);
                System.Net.HttpWebRequest myrq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);//生成HttpWebRequest请求。
                myrq.Timeout = 5000;//请求有效时间5秒
                System.Net.HttpWebResponse MyHttpWebResponse = (System.Net.HttpWebResponse)myrq.GetResponse();//出去response
                System.IO.StreamReader MyStreamReader = new System.IO.StreamReader(MyHttpWebResponse.GetResponseStream(), MyEncoding);//得到页面源码流对象
                htmlsource = MyStreamReader.ReadToEnd();


                MyStreamReader.Close();
                MyStreamReader.Dispose();

            }
            catch (Exception er)
            {
                htmlsource= er.Message;
            }
            return htmlsource;
        }
    }
}
