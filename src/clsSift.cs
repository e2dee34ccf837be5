using System;
using System.Text.RegularExpressions;

namespace MiteTo
{
    /// <summary>
    /// 通过正则对象进行过滤
    /// </summary>
    public class clsSift
    {
        /// <summary>
        /// 过滤HTML中属性名为脚本的，HTML标签内省略号可以为任意符合标签要求的字符
        /// </summary>
        /// <param name="strString">待过滤的HTML字串</param>
        /// <returns>返回过滤后的HTML字串</returns>
        /// <remarks>
        /// 此方法作用方式为标记替换
        /// </remarks>
        public static string siftHtml(string strString)
        {

            string strContent = strString;
            // Each piece after the first begins with a tag. The first piece is the text before the
            // first '<' and is copied as is.
            string[] strTempArray = strContent.Split('<');//以<为分隔符分隔字符串
            string strReturn = "";
            strReturn += strTempArray[0];
            for (int i = 1; i < strTempArray.Length; i++)
            {
                if (i < strTempArray.Length - 1)
                {
                    string strTemp = strTempArray[i];
                    string[] strArrayTemp = strTemp.Split('>');//以>为分隔符分隔字符串
                    if (strArrayTemp.Length > 1)
                    {
                        for (int j = 0; j < strArrayTemp.Length; j++)
                        {
                            if (j == 0) strReturn += "<";
                            string[] strArrayTemp1 = strArrayTemp[j].Split(' ');//以' '为分隔符分隔字符串（包含属性名称的字符串）
                            if (j < strArrayTemp.Length - 1)
                            {
                                // Only the tag (j == 0) goes through the words; the text between later
                                // '>' characters is copied as is.
                                for (int k = 0; j == 0 && k < strArrayTemp1.Length; k++)
                                {
                                    if (k == 0)
                                    {
                                        if (strArrayTemp1.Length == 1)
                                            strReturn += strArrayTemp1[k].ToUpper();
                                        else strReturn += strArrayTemp1[k].ToUpper() + " ";
                                    }
                                    else
                                    {
                                        if (k < strArrayTemp1.Length - 1)
                                            strReturn = strReturn + strArrayTemp1[k] + " ";
                                        else strReturn += strArrayTemp1[k];

                                    }

                                }
                                if (j == 0) strReturn += ">";
                                if (j > 0)
                                    strReturn = strReturn + strArrayTemp[j] + ">";
                            }
                            else
                            {
                                for (int k = 0; k < strArrayTemp1.Length; k++)
                                {
                                    if (k == 0)
                                    {
                                        if (strArrayTemp1.Length == 1)
                                            strReturn += strArrayTemp1[k];
                                        else
                                            strReturn = strReturn + strArrayTemp1[k] + " ";
                                    }
                                    else
                                    {
                                        if (k < strArrayTemp1.Length - 1)
                                            strReturn = strReturn + strArrayTemp1[k] + " ";
                                        else strReturn += strArrayTemp1[k];

                                    }
                                }
                            }
                        }
                    }
                    else strReturn = strReturn + "<" + strTemp;
                }
                else strReturn = strReturn + "<" + strTempArray[i];

            }
            return strReturn;
        }

        /// <summary>
        /// 过滤页面中的Script代码[字符截取]
        /// </summary>
        /// <param name="strstring">待过滤的HTML字符串</param>
        /// <returns>过滤后返回的HTML字符串</returns>
        public static string siftScript(string strstring)
        {
            string strReturn = "";

            string strContent = strstring;

            // An opening tag is "<script" followed by white space or '>', matched
            // case-insensitively. "a<script src=x></script>b" and "a<script>x</script>b" become "ab".
            string[] strTempArray = System.Text.RegularExpressions.Regex.Split(strContent, "<SCRIPT[\\s>]", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (strTempArray.Length > 1)
            {
                for (int i = 0; i < strTempArray.Length; i++)
                {

                    // Within each piece, text up to the first closing tag is dropped and the rest
                    // is kept. A piece with no closing tag, such as the text before the first
                    // script, is kept whole.
                    string[] strTemp = System.Text.RegularExpressions.Regex.Split(strTempArray[i], "</SCRIPT>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (strTemp.Length > 1)
                    {
                        for (int j = 0; j < strTemp.Length; j++)
                        {
                            if (j != 0)
                                strReturn += strTemp[j];
                        }
                    }
                    else
                        strReturn += strTempArray[i];
                }
                return strReturn;
            }
            else return strContent;




        }

        /// <summary>
        /// 过滤页面中的Table
        /// </summary>
        /// <param name="strstring">待过滤的HTML字符串</param>
        /// <returns>过滤后返回的HTML字符串</returns>
        public static string siftTable(string strstring)
        {
            string strReturn = "";//返回值
            //过滤Table
            string strContent = Regex.Replace(strstring, "</table>", "", RegexOptions.IgnoreCase);
            strReturn = strContent;
            // Each opening tag is cut from '<table' through the next '>', attributes included; a
            // marker with no '>' after it is left. Closing tags were already removed by Replace.
            // The same pattern follows for tbody, tr and td.
            while (strContent.ToLower().IndexOf("<table") > -1)
            {
                int index = strContent.ToLower().IndexOf("<table");
                int count = strContent.ToLower().IndexOf(">", index);
                if (count > 1)
                {
                    strContent = strContent.Remove(index, count + 1 - index);
                }
                strReturn = strContent;
                if (count <= 1) break;//nothing was cut: nothing more to cut
            }
            //过滤TBODY
            strContent = Regex.Replace(strContent, "</tbody>", "", RegexOptions.IgnoreCase);
            while (strContent.ToLower().IndexOf("<tbody") > -1)
            {
                int index = strContent.ToLower().IndexOf("<tbody");
                int count = strContent.ToLower().IndexOf(">", index);
                if (count > 1)
                {
                    strContent = strContent.Remove(index, count + 1 - index);
                }
                strReturn = strContent;
                if (count <= 1) break;//nothing was cut: nothing more to cut
            }
            //过滤里面的tr
            strContent = Regex.Replace(strContent, "</tr>", "", RegexOptions.IgnoreCase);
            while (strContent.ToLower().IndexOf("<tr") > -1)
            {
                int index = strContent.ToLower().IndexOf("<tr");
                int count = strContent.ToLower().IndexOf(">", index);
                if (count > 1)
                {
                    strContent = strContent.Remove(index, count + 1 - index);
                }
                strReturn = strContent;
                if (count <= 1) break;//nothing was cut: nothing more to cut
            }
            //过滤里面的td
            strContent = Regex.Replace(strContent, "</td>", "", RegexOptions.IgnoreCase);
            while (strContent.ToLower().IndexOf("<td") > -1)
            {
                int index = strContent.ToLower().IndexOf("<td");
                int count = strContent.ToLower().IndexOf(">", index);
                if (count > 1)
                {
                    strContent = strContent.Remove(index, count + 1 - index);
                }
                strReturn = strContent;
                if (count <= 1) break;//nothing was cut: nothing more to cut
            }
            return strReturn;
        }

        /// <summary>
        /// 过滤页面中的IMG
        /// </summary>
        /// <param name="strstring">待过滤的HTML字符串</param>
        /// <returns>过滤后返回的HTML字符串</returns>
        public static string siftImg(string strstring)
        {
            string strReturn = "";

            string strContent = strstring;
            string[] strTempArray = System.Text.RegularExpressions.Regex.Split(strContent, "<IMG ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (strTempArray.Length > 1)
            {
                for (int i = 0; i < strTempArray.Length; i++)
                {

                    // After the '<IMG ' split, the first '>' in each piece closes the image tag.
                    // The text after it is kept, and later '>' characters are put back. "x<img
                    // src=a.gif>y<b>z" becomes "xy<b>z".
                    string[] strTemp = System.Text.RegularExpressions.Regex.Split(strTempArray[i], ">", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // The text before the first image tag (i == 0) is kept whole.
                    if (strTemp.Length > 1 && i > 0)
                    {
                        for (int j = 0; j < strTemp.Length; j++)
                        {
                            if (j != 0)
                            {
                                strReturn += strTemp[j];
                                // A '>' is restored only between parts, where the split removed
                                // one.
                                if (j < strTemp.Length - 1)
                                    strReturn += ">";
                            }
                        }
                    }
                    else
                        strReturn += strTempArray[i];
                }
                return strReturn;
            }
            else return strContent;



        }

        /// <summary>
        /// 过滤页面中的Object
        /// </summary>
        /// <param name="strstring">待过滤的HTML字符串</param>
        /// <returns>过滤后返回的HTML字符串</returns>
        public static string siftObject(string strstring)
        {
            string strReturn = "";

            string strContent = strstring;
            // '<Object ' with a trailing space opens the span, and the first '</Object>' in each
            // piece ends it, case-insensitively.
            string[] strTempArray = System.Text.RegularExpressions.Regex.Split(strContent, "<Object ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (strTempArray.Length > 1)
            {
                for (int i = 0; i < strTempArray.Length; i++)
                {

                    string[] strTemp = System.Text.RegularExpressions.Regex.Split(strTempArray[i], "</Object>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (strTemp.Length > 1)
                    {
                        for (int j = 0; j < strTemp.Length; j++)
                        {
                            if (j != 0)
                                strReturn += strTemp[j];
                        }
                    }
                    else
                        strReturn += strTempArray[i];
                }
                return strReturn;
            }
            else return strContent;



        }

        /// <summary>
        ///过滤页面中的Html标记
        /// </summary>
        /// <param name="strstring">待过滤的HTML字符串</param>
        /// <returns>过滤后返回的HTML字符串</returns>
        public static string siftHTML(string strstring)
        {
            string strReturn = "";


            string strContent = strstring;
            string[] strTempArray = System.Text.RegularExpressions.Regex.Split(strContent, "<", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (strTempArray.Length > 1)
            {
                for (int i = 0; i < strTempArray.Length; i++)
                {

                    // Everything from each '<' to the next '>' is dropped, so "a<b>c" becomes
                    // "ac". A '<' with no later '>' is still removed but the text after it is
                    // kept, so "a < b" becomes "a  b". Extra '>' characters after a tag are dropped
                    // too, so "a<b>c>d" becomes "acd"; the text before the first '<' is kept whole.
                    string[] strTemp = System.Text.RegularExpressions.Regex.Split(strTempArray[i], ">", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (strTemp.Length > 1 && i > 0)
                    {
                        for (int j = 0; j < strTemp.Length; j++)
                        {
                            if (j != 0)
                                strReturn += strTemp[j];
                        }
                    }
                    else
                        strReturn += strTempArray[i];
                }
                return strReturn;
            }
            else return strContent;


        }

        /// <summary>
        /// 过滤页面中的A链接
        /// </summary>
        /// <param name="strstring">待过滤的HTML字符串</param>
        /// <returns>过滤后返回的HTML字符串</returns>
        public static string siftA(string strstring)
        {
            // Only "</a>" and "</A>" are removed as closing tags, while opening tags are found
            // case-insensitively through ToLower.
            string strReturn = "";//返回值
            //过滤链接
            string strContent = strstring.Replace("</a>", "").Replace("</A>", "");
            strReturn = strContent;
            // "<a" followed by white space or '>' opens a link, which is removed from '<' through
            // the next '>'; other tags such as <abbr> or <area> stay.
            Match mLink;
            while ((mLink = Regex.Match(strContent, "<a[\\s>]", RegexOptions.IgnoreCase)).Success)
            {
                int intIndex = mLink.Index;
                int count = strContent.ToLower().IndexOf(">", intIndex);
                if (count > 1)
                {
                    strContent = strContent.Remove(intIndex, count + 1 - intIndex);
                }
                strReturn = strContent;
                if (count <= 1) break;//nothing was cut: nothing more to cut
            }
            return strReturn;
        }

        /// <summary>
        /// 对HTML字符串进行过滤
        /// </summary>
        /// <param name="strstring">待过滤的HTML字符串</param>
        /// <param name="strBegin">开始标记</param>
        /// <param name="strEnd">结束标记</param>
        /// <returns></returns>
        /// <remarks>抹去strBegin开始的strEnd为结束的字符串,如果未查到取得strBegin到该strBegin所在标签</remarks>
        /// 
        public static string siftPublic(string strstring, string strBegin, string strEnd)
        {

            string strReturn = "";//返回值
            string strContent = strstring;
            strReturn = strContent;
            // The text is lower-cased before searching, so strBegin and strEnd must be given in
            // lower case to match. Each match is removed through the next strEnd, or through the
            // next '>' when strEnd is empty or not found.
            while (strContent.ToLower().IndexOf(strBegin) > -1)
            {
                int intIndex = strContent.ToLower().IndexOf(strBegin);
                int count = strEnd.Length > 0 ? strContent.ToLower().IndexOf(strEnd, intIndex + strBegin.Length) : -1;
                count = count > -1 ? count + strEnd.Length - 1 : strContent.ToLower().IndexOf(">", intIndex);
                if (count > 1)
                {
                    strContent = strContent.Remove(intIndex, count + 1 - intIndex);
                }
                strReturn = strContent;
                if (count <= 1) break;//nothing was cut: nothing more to cut
            }
            return strReturn;

        }

        /// <summary>
        /// 对某种HTML样式过滤后进行字符串的返回
        /// </summary>
        /// <param name="strstring">待过滤的HTML字符串</param>
        /// <param name="strBegin">开始标记</param>
        /// <param name="strEnd">结束标记</param>
        /// <returns></returns>
        public static string[] GetPublic(string strstring, string strBegin, string strEnd)
        {

            // strBegin is a regular expression and is matched case-sensitively here. "<td
            // a>1</td><td>2</td>" with "<td" and "</td>" gives {"1", "2"}, and no match gives an
            // empty array.
            string[] strReturn = System.Text.RegularExpressions.Regex.Split(strstring, strBegin);//返回值

            string[] aReturn = new string[strReturn.Length - 1];

            for (int i = 1; i < strReturn.Length; i++)
            {
                int intBegin = strReturn[i].ToLower().IndexOf(">");
                // strEnd is searched in lower-cased text, so it must be lower case. A piece with
                // no '>', or no strEnd after it, makes this call or the Substring throw.
                int intEnd = strReturn[i].ToLower().IndexOf(strEnd, intBegin);
                aReturn[i - 1] = strReturn[i].Substring(intBegin + 1, intEnd - intBegin - 1);
            }
            return aReturn;

        }

        public static string GetStrPublic(string strstring, string strBegin, string strEnd)
        {
            string strReturn = strstring;//返回值
            int intBegin = strstring.ToLower().IndexOf(strBegin.ToLower());
            int intEnd = strstring.ToLower().IndexOf(strEnd.ToLower(), intBegin);
            // This returns the first span from strBegin through strEnd inclusive, matched
            // case-insensitively. "x<B>y</b>z" with "<b>" and "</b>" gives "<B>y</b>". It throws
            // when either marker is missing.
            strReturn = strstring.Substring(intBegin, intEnd - intBegin + strEnd.Length);


            return strReturn;
        }

        public static string getAtt(string strstring, string strAtt)
        {
            string strContent1 = "";
            string strContent2 = "";
            try
            {
                // strAtt is a regular expression. When it does not occur, index 1 is out of range
                // and null is returned.
                strContent1 = System.Text.RegularExpressions.Regex.Split(strstring, strAtt)[1];//返回值
            }
            catch
            {
                return null;
            }
            // Every '="' is removed and the result is cut at the next '"', so only double-quoted
            // values are read. "<img src=\"a.gif\">" with "src" gives "a.gif".
            string strContent=strContent1.Replace("=\"", "").Trim();
            char[] a = new Char[1];
            a[0] = '"';
            strContent2 = strContent.Split(a)[0];
            return strContent2;
        }



        /// <summary>
        /// 匹配字符串[将自动生成具有一定标签格式要求的字符串数组]
        /// </summary>
        /// <param name="strstring">待匹配的字符串</param>
        /// <param name="strState">匹配条件开始</param>
        /// <param name="strEnd">结束</param>
        /// <returns></returns>
        /// <remarks>将自动生成具有一定标签格式要求的字符串数组</remarks>
        public static string[] clsLable(string strstring, string strState, string strEnd)
        {

            // The array has one slot per match. "<b>1</b><b>2</b>" with "<b>" and "</b>" gives
            // {"<b>1</b>", "<b>2</b>"}.
            string[] strReturn = new string[System.Text.RegularExpressions.Regex.Split(strstring, strState, System.Text.RegularExpressions.RegexOptions.IgnoreCase).Length - 1];//返回值
            string strContent = strstring;
            for (int i = 0; i < strReturn.Length; i++)
            {
                // The search runs on lower-cased text, so strState and strEnd must be lower case
                // to match. Each found span is removed, so the next pass finds the following one.
                int indexBegin = strContent.ToLower().IndexOf(strState);
                if (indexBegin > -1)
                {
                    int indexEnd = strContent.ToLower().IndexOf(strEnd, indexBegin);
                    if (indexEnd > 1)
                    {
                        strReturn[i] = strContent.Substring(indexBegin, indexEnd + strEnd.Length - indexBegin);
                        strContent = strContent.Remove(indexBegin, indexEnd + strEnd.Length - indexBegin);
                    }
                }
            }
            return strReturn;
        }
    }
}
