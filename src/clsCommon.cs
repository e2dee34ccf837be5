/*
 * Collects static helpers for an ASP.NET site, plus a nested pager class that renders page-number
 * links as an HTML table string. The helpers form groups that do not call each other. These groups
 * are character and keyword filters over strings, database helpers that build query text and pass
 * it to clsService or clsSqlConn, double MD5 hashing through FormsAuthentication, Chinese
 * lunisolar names and week arithmetic, mail sending through System.Net.Mail, the client address,
 * and SQL literal formatting. The only shared state is the static ChineseLunisolarCalendar and the
 * constant name tables the calendar methods read. The pager keeps its settings in properties that
 * must be set before its ToString is called.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Mail;

namespace MiteTo
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public class clsCommon
    {
        /// <summary>
        /// Pager settings object. A page sets the record total, the current page and the link
        /// style, then calls ToString to get the markup. The setters store values exactly as given,
        /// and ToString does all the computation from them.
        /// </summary>
        public class clsFenYe
        {
            /// <summary>
            /// Records per page. Paging divides by it, so a value of 0 makes ToString throw
            /// DivideByZeroException. The value is also echoed in the footer cell.
            /// </summary>
            protected int _PageCount = 10;
            /// <summary>
            /// 每页显示记录条数
            /// </summary>
            public int PageCount
            {
                get
                {
                    return _PageCount;
                }
                set
                {
                    _PageCount = value;
                }
            }


            /// <summary>
            /// The current page, counted from 1. ToString picks its layout by comparing this value
            /// with 1, with Type + 2 and with the page total. The value is not clamped to that
            /// total.
            /// </summary>
            protected int _intNow = 1;
            /// <summary>
            /// 当前页
            /// </summary>
            public int intNow
            {
                get
                {
                    return _intNow;
                }
                set
                {
                    _intNow = value;
                }
            }


            /// <summary>
            /// Total number of records. Only Paging and the summary cell read it.
            /// </summary>
            protected int _Count = 0;
            /// <summary>
            /// 记录总数
            /// </summary>
            public int Count
            {
                get
                {
                    return _Count;
                }
                set
                {
                    _Count = value;
                }
            }


            /// <summary>
            /// 页数
            /// </summary>
            protected int Paging
            {
                get
                {
                    // Ceiling division done with integers: Count 25 and PageCount 10 give 24 / 10
                    // + 1 = 3. Count 0 gives -1 / 10, which C# truncates to 0, so an empty list
                    // still reports one page.
                    return (Count - 1) / PageCount + 1;
                }
            }


            /// <summary>
            /// Window width: ToString shows this many page links on each side of the current page.
            /// Type + 2 is the threshold that decides whether page 1 and an ellipsis are shown
            /// separately. With the default of 5, a list of up to 7 pages is shown in full on page
            /// 1.
            /// </summary>
            protected int _Type = 5;
            /// <summary>
            /// 类型
            /// </summary>
            public int Type
            {
                get
                {
                    return _Type;
                }
                set
                {
                    _Type = value;
                }
            }

            /// <summary>
            /// Base name of every link, without extension. With BLType it is followed by Suffix and
            /// a query string; otherwise it is followed by '_' and the page number.
            /// </summary>
            protected string _FileName = "Default";
            /// <summary>
            /// 文件名
            /// </summary>
            public string FileName
            {
                get
                {
                    return _FileName;
                }
                set
                {
                    _FileName = value;
                }
            }

            protected string _Suffix = ".aspx";
            /// <summary>
            /// 后缀
            /// </summary>
            public string Suffix
            {
                get
                {
                    return _Suffix;
                }
                set
                {
                    _Suffix = value;
                }
            }

            /// <summary>
            /// Name of the query-string parameter that carries the page number when BLType is true.
            /// </summary>
            protected string _CsName = "Id";
            /// <summary>
            /// CS参数名称
            /// </summary>
            public string CsName
            {
                get
                {
                    return _CsName;
                }
                set
                {
                    _CsName = value;
                }
            }


            /// <summary>
            /// Appended verbatim right after the page number in query-style links, so extra
            /// parameters must start with '&amp;'. The file-name style ignores it.
            /// </summary>
            protected string _strList = "";
            /// <summary>
            /// 附加参数
            /// </summary>
            public string strList
            {
                get
                {
                    return _strList;
                }
                set
                {
                    _strList = value;
                }
            }


            /// <summary>
            /// Chooses the link form. True gives FileName + Suffix + '?' + CsName + '=' + n +
            /// strList. False gives FileName + '_' + n + Suffix, and page 1 is usually linked as
            /// the bare FileName + Suffix.
            /// </summary>
            protected bool _BLType = true;
            /// <summary>
            /// 类型 true是Ccs.aspx?Id=  false是Default_2.aspx形式
            /// </summary>
            public bool BLType
            {
                get
                {
                    return _BLType;
                }
                set
                {
                    _BLType = value;
                }
            }


            /// <summary>
            /// 分页
            /// </summary>
            /// <returns></returns>
            public string ToString()
            {

                // Builds the whole pager as one string: a summary cell, a row of page cells laid
                // out in one of four ways, a previous/next pair, and a per-page footer. Because
                // this method is not marked override, it runs only when called through a
                // clsFenYe-typed reference; object.ToString runs otherwise. Every branch below
                // shares the loop counter.
                int intForType;

                // The LiteralControl serves only as a string holder. Its Text is returned, and the
                // control itself is never added to a page.
                LiteralControl strOut = new LiteralControl();
                strOut.Text = "<table border=\"0\" cellspacing=\"2\" cellpadding=\"0\" class=\"fenYe\">\n";
                strOut.Text += "<tr>\n<td>\n";
                // Summary cell with the total records and current/total pages, for example 共 25 记录
                // 2/3.
                strOut.Text += "共 <b>" + this.Count + "</b> 记录 &nbsp;&nbsp;&nbsp; <b>" + intNow.ToString() + "</b>/<b>" + this.Paging.ToString() + "</b>\n";
                strOut.Text += "</td>\n";



                //如果当前页是第一页
                if (intNow == 1)
                {
                    //如果只有一页
                    if (intNow == this.Paging)
                    {
                        // With only one page, page 1 is plain text with no link.
                        strOut.Text += "<td class=\"tdNum\">1</td>\n";
                    }
                    //如果页数多于显示范围
                    else if (this.Paging > Type + 2)
                    {

                        //返回前面的页数
                        for (intForType = 1; intForType < Type + 2; intForType++)
                        {
                            // On the first page with more than Type + 2 pages, the row is links 1
                            // to Type + 1, an ellipsis and the last page. With Type 5 and 20 pages
                            // that is 1..6 .. 20.
                            if (this.BLType)
                            {
                                strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + intForType.ToString() + this.strList + "\">" + intForType.ToString() + "</a></td>\n";
                            }

                            else
                            {
                                // In the file-name style, page 1 is plain text here because it is
                                // the current page. The query style above links it like any other
                                // page.
                                if (intForType == 1)
                                {
                                    strOut.Text += "<td class=\"tdNum\">1</td>\n";
                                }
                                else
                                {
                                    strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + "_" + intForType.ToString() + this.Suffix + "\">" + intForType.ToString() + "</a></td>\n";
                                }
                            }

                        }

                        // Ellipsis cell separating the leading run from the last-page link.
                        strOut.Text += "<td class=\"tdNum\">..</td>\n";

                        if (this.BLType)
                        {
                            strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + this.Paging.ToString() + this.strList + "\">" + this.Paging.ToString() + "</a></td>\n";
                        }
                        else
                        {
                            strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + "_" + this.Paging.ToString() + this.Suffix + "\">" + this.Paging.ToString() + "</a></td>\n";
                        }
                    }
                    else
                    {

                        // On the first page with 2 to Type + 2 pages, every page is listed. These
                        // cells have no trailing newline, unlike most other branches; this changes
                        // only the markup layout.
                        for (intForType = 1; intForType <= this.Paging; intForType++)
                        {
                            if (this.BLType)
                            {
                                strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + intForType.ToString() + this.strList + "\">" + intForType.ToString() + "</a></td>";
                            }
                            else
                            {
                                if (intForType == 1)
                                {
                                    strOut.Text += "<td class=\"tdNum\">1</td>\n";
                                }
                                else
                                {
                                    strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + "_" + intForType.ToString() + this.Suffix + "\">" + intForType.ToString() + "</a></td>";
                                }

                            }

                        }


                    }

                }
                    //如果不是第一页
                else
                {
                    //如果当前页在显示范围之内
                    if (intNow <= Type + 2)
                    {
                        //如果当前页不是倒数页
                        if (intNow + Type + 1 < this.Paging)
                        {
                            // This branch covers a current page from 2 to Type + 2 with more than
                            // Type + 1 pages beyond it. Links run from 1 up to intNow + Type,
                            // followed by an ellipsis and the last page. With intNow 3, Type 5 and
                            // 20 pages, 3 + 5 + 1 = 9 < 20, so the row is 1..8 .. 20. The current
                            // page is linked like the others.
                            for (intForType = 1; intForType < this.intNow + Type + 1; intForType++)
                            {
                                if (this.BLType)
                                {
                                    strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + intForType.ToString() + this.strList + "\">" + intForType.ToString() + "</a></td>\n";
                                }

                                else
                                {
                                    // Outside the first-page case, page 1 in the file-name style
                                    // links to the bare FileName + Suffix, not to FileName_1.
                                    if (intForType == 1)
                                    {
                                        strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "\">" + intForType.ToString() + "</a></td>\n";
                                    }
                                    else
                                    {
                                        strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + "_" + intForType.ToString() + this.Suffix + "\">" + intForType.ToString() + "</a></td>\n";
                                    }
                                }
                            }

                            strOut.Text += "<td class=\"tdNum\">..</td>\n";


                            if (this.BLType)
                            {
                                strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + this.Paging.ToString() + this.strList + "\">" + this.Paging.ToString() + "</a></td>\n";
                            }
                            else
                            {
                                if (intNow == 1)
                                {
                                    strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "\">" + this.Paging.ToString() + "</a></td>\n";
                                }
                                else
                                {
                                    strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + "_" + this.Paging.ToString() + this.Suffix + "\">" + this.Paging.ToString() + "</a></td>\n";
                                }
                            }
                        }
                            //如果当前页是倒数页
                        else
                        {
                            // Near the end of a short list, all pages 1..Paging are listed with no
                            // ellipsis. For example, intNow 4 with Type 5 and 9 pages lands here
                            // because 4 + 5 + 1 = 10 is not below 9.
                            for (intForType = 1; intForType <= this.Paging; intForType++)
                            {
                                if (this.BLType)
                                {
                                    strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + intForType.ToString() + this.strList + "\">" + intForType.ToString() + "</a></td>";
                                }
                                else
                                {
                                    if (intForType == 1)
                                    {
                                        strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "\">" + intForType.ToString() + "</a></td>";
                                    }
                                    else
                                    {
                                        strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + "_" + intForType.ToString() + this.Suffix + "\">" + intForType.ToString() + "</a></td>";
                                    }
                                }

                            }
                        }

                    }
                        //如果当前页超出显示范围
                    else
                    {

                        //如果当前页不是倒数页
                        if (intNow + Type + 1 < this.Paging)
                        {
                            // This branch covers a current page past Type + 2 with the end still
                            // far away. The row is page 1, an ellipsis, the window intNow - Type
                            // to intNow + Type, another ellipsis and the last page. With intNow
                            // 10, Type 5 and 30 pages it is 1 .. 5..15 .. 30.
                            if (this.BLType)
                            {
                                strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=1" + this.strList + "\">1</a></td>\n";
                            }
                            else
                            {
                                strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "\">1</a></td>\n";
                            }
                            strOut.Text += "<td class=\"tdNum\">..</td>\n";

                            // Here intNow is at least Type + 3, so the window starts at page 3 or
                            // later. It never repeats page 1, and the ellipsis always stands for
                            // at least page 2.
                            for (intForType = intNow - Type; intForType < this.intNow + Type + 1; intForType++)
                            {
                                if (this.BLType)
                                {
                                    strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + intForType.ToString() + this.strList + "\">" + intForType.ToString() + "</a></td>\n";
                                }
                                else
                                {
                                    if (intForType == 1)
                                    {
                                        strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "\">" + intForType.ToString() + "</a></td>\n";
                                    }
                                    else
                                    {
                                        strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + "_" + intForType.ToString() + this.Suffix + "\">" + intForType.ToString() + "</a></td>\n";
                                    }
                                }
                            }

                            strOut.Text += "<td class=\"tdNum\">..</td>\n";


                            if (this.BLType)
                            {
                                strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + this.Paging.ToString() + this.strList + "\">" + this.Paging.ToString() + "</a></td>\n";
                            }
                            else
                            {
                                if (intNow == 1)
                                {
                                    strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "\">" + this.Paging.ToString() + "</a></td>\n";
                                }
                                else
                                {
                                    strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + "_" + this.Paging.ToString() + this.Suffix + "\">" + this.Paging.ToString() + "</a></td>\n";
                                }
                            }
                        }
                            //如果当前页是倒数页
                        else
                        {



                            // This branch covers a current page past Type + 2 that is close to the
                            // end. The row is page 1, an ellipsis, then intNow - Type through the
                            // last page. With intNow 28, Type 5 and 30 pages it is 1 .. 23..30.
                            if (this.BLType)
                            {
                                strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=1" + this.strList + "\">1</a></td>\n";
                            }
                            else
                            {
                                strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "\">1</a></td>\n";
                            }


                            strOut.Text += "<td class=\"tdNum\">..</td>\n";

                            for (intForType = intNow - Type; intForType <= this.Paging; intForType++)
                            {
                                if (this.BLType)
                                {
                                    strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + intForType.ToString() + this.strList + "\">" + intForType.ToString() + "</a></td>\n";
                                }
                                else
                                {
                                    if (intForType == 1)
                                    {
                                        strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + this.Suffix + "\">" + intForType.ToString() + "</a></td>\n";
                                    }
                                    else
                                    {
                                        strOut.Text += "<td class=\"tdNum\"><a href=\"" + this.FileName + "_" + intForType.ToString() + this.Suffix + "\">" + intForType.ToString() + "</a></td>\n";
                                    }
                                }
                            }
                        }

                    }
                }

                // This opening <td> holds the previous control. Each branch closes it and opens
                // the next cell, and the closing tag after the branches ends that second cell.
                strOut.Text += "<td>";

                // On a middle page, previous and next link to intNow - 1 and intNow + 1 in the
                // chosen style. On page 2 in the file-name style, the previous link is FileName_1
                // + Suffix, not the bare name used in the number row.
                if (intNow > 1 && intNow < this.Paging)
                {
                    if (this.BLType)
                    {
                        strOut.Text += "<a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + (intNow - 1).ToString() + this.strList + "\">上一页</a></td> \n";
                        strOut.Text += "<td><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + (intNow + 1).ToString() + this.strList + "\">下一页</a> \n";
                    }
                    else
                    {
                        strOut.Text += "<a href=\"" + this.FileName + "_" + (intNow - 1).ToString()  + this.Suffix + "\">上一页</a></td> \n";
                        strOut.Text += "<td><a href=\"" + this.FileName + "_" + (intNow + 1).ToString() + this.Suffix + "\">下一页</a>\n";
                    }
                }
                //如果只有一页
                else if (intNow == 1 && intNow == this.Paging)
                {
                    // A single page shows both words as plain text.
                    strOut.Text += "上一页</td> <td>下一页";
                }
                    //如果是第一页
                else if (intNow == 1 && intNow < this.Paging)
                {
                    // On the first of several pages, previous is plain text and next links to page
                    // 2.
                    strOut.Text += "上一页</td> ";
                    if (this.BLType)
                    {
                        strOut.Text += "<td><a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + (intNow + 1).ToString() + this.strList + "\">下一页</a> \n";
                    }
                    else
                    {
                        strOut.Text += "<td><a href=\"" + this.FileName + "_" + (intNow + 1).ToString() + this.Suffix + "\">下一页</a>\n";
                    }
                }
                    //如果是最后一页
                else
                {

                    // This covers every other value, including intNow above Paging or below 1:
                    // previous is a link to intNow - 1 and next is plain text.
                    if (this.BLType)
                    {
                        strOut.Text += "<a href=\"" + this.FileName + this.Suffix + "?" + this.CsName + "=" + (intNow - 1).ToString() + this.strList + "\">上一页</a></td> \n";
                    }
                    else
                    {
                        strOut.Text += "<a href=\"" + this.FileName + "_" + (intNow - 1).ToString() + this.Suffix + "\">上一页</a></td>\n";
                    }


                    strOut.Text += " <td>下一页 ";
                }

                strOut.Text += "</td>";
                // Footer cell with records per page; then the row and table are closed.
                strOut.Text += "<td>&nbsp;&nbsp;每页 " + this.PageCount + " 记录</td></tr>\n</table>\n";
                return strOut.Text;
            }


        }

        /// <summary>
        /// 取出字符串中的中文
        /// </summary>
        /// <param name="str"></param>
        public static string FilterChinese(string str)
        {
            // Keeps only characters in the CJK Unified Ideographs range U+4E00 to U+9FA5, testing
            // one character at a time, so 'ab中文1' gives '中文'. Full-width punctuation and
            // characters outside that range are dropped. A null argument throws at str.Length.
            Regex r = new Regex("[\u4e00-\u9fa5]");

            String rtnPrefix = "";
            for (int i = 0; i < str.Length; i++)
            {
                if (r.IsMatch(str.Substring(i, 1)))
                {
                    rtnPrefix += str.Substring(i, 1);
                }
            }
            return rtnPrefix;
        }

        /// <summary>
        /// Keeps only the ASCII digits 0 to 9, in their original order, so 'a1-b23' gives '123'.
        /// Full-width digits are dropped, and null input throws at str.Length.
        /// </summary>
        public static string FilterNumber(string str)
        {
            Regex r = new Regex("[0-9]");

            String rtnPrefix = "";
            for (int i = 0; i < str.Length; i++)
            {
                if (r.IsMatch(str.Substring(i, 1)))
                {
                    rtnPrefix += str.Substring(i, 1);
                }
            }
            return rtnPrefix;
        }


        /// <summary>
        /// 格式化HTML 去除 '
        /// </summary>
        /// <param name="strHTML"></param>
        public static string FilterHTML(string strHTML)
        {
            // Escapes single quotes as %27 and pads each listed keyword with %20 on both sides,
            // keeping its original case: "Select a='x'" becomes "%20Select%20 a=%27x%27". Matching
            // is on substrings, so 'selection' becomes '%20select%20ion' and 'charset' becomes
            // '%20char%20set'. Null input returns an empty string.
            string strSMeta;

            string[] strMeta;

            if (strHTML == null)
            {
                return "";
            }

            string strReturn = strHTML.Replace("'", "%27");
            // A fixed marker sequence is replaced by a percent-encoded text. This replacement
            // appears in the result only on the keyword path, because the path without keywords
            // rebuilds the result from strHTML.
            strReturn = strReturn.Replace("╁@╁", "%e2%95%81%40%e2%95%81 ") ;

            //判断是否有非法字符
            strSMeta = "meta,window,script,iframe,frameset,insert,select,delete,update,master,truncate,char,declare,join";

            //把字符串转换成数组

            strMeta = strSMeta.Split(',');

            int intFlag = 0;

            //如果有非法字符，就在其前后加上空格
            for (int i = 0; i < strMeta.Length; i++)
            {
                // Detection lowercases the text and the replacement ignores case, so 'SCRIPT' and
                // 'script' are both padded. Each pass works on the output of the previous one. The
                // keywords contain no regex metacharacters, so each serves directly as a pattern.
                if (strReturn.ToLower().IndexOf(strMeta[i]) > -1)
                {

                    string strTag = strMeta[i];
                    string strNewTag = "%20$0%20";//$0 keeps the keyword as it was written

                    strReturn = Regex.Replace(strReturn, strTag, strNewTag, RegexOptions.IgnoreCase);
                    intFlag = 1;
                }

            }
            // intFlag records whether any keyword matched. When none did, the result is recomputed
            // from the original input with only the quotes escaped.
            if (intFlag == 1)
            {
                return strReturn;
            }
            else
            {
                return strHTML.Replace("'", "%27");
            }

        }

        /// <summary>
        /// 格式化HTML 去除 '
        /// </summary>
        /// <param name="strHTML"></param>
        public static string FilterHTML(string strHTML,int intCharacter)
        {

            // Same keyword padding as the one-argument overload, with 'value' added to the list
            // and the result cut to intCharacter characters. There is no null check, so a null
            // strHTML throws at the first Replace, and a negative intCharacter makes Substring
            // throw.
            string strSMeta;

            string[] strMeta;

            string strReturn = strHTML.Replace("'", "%27");

            //判断是否有非法字符
            strSMeta = "meta,value,window,script,iframe,frameset,insert,select,delete,update,master,truncate,char,declare,join";

            //把字符串转换成数组

            strMeta = strSMeta.Split(',');

            int intFlag = 0;

            //如果有非法字符，就在其前后加上空格
            for (int i = 0; i < strMeta.Length; i++)
            {
                if (strReturn.ToLower().IndexOf(strMeta[i]) > -1)
                {

                    string strTag = strMeta[i];
                    string strNewTag = "%20$0%20";//$0 keeps the keyword as it was written

                    strReturn = Regex.Replace(strReturn, strTag, strNewTag, RegexOptions.IgnoreCase);
                    intFlag = 1;
                }

            }
            if (intFlag == 1)
            {
                // On the keyword path the cut comes after encoding. The limit therefore counts the
                // added %20 and %27 characters and can split one of them.
                if (strReturn.Length > intCharacter)
                {
                    return strReturn.Substring(0, intCharacter);
                }
                else
                {
                    return strReturn;   
                }
            }
            else
            {
                // On the plain path the cut comes before quote escaping, so each quote in the kept
                // part grows by two characters. With intCharacter 5, "it's ok" becomes "it's " and
                // then "it%27s ", which is 7 characters.
                if (strHTML.Length > intCharacter)
                {
                    return strHTML.Substring(0, intCharacter).Replace("'", "%27");
                }
                else
                {
                    return strHTML.Replace("'", "%27");   
                }
            }


            
        }



        /// <summary>
        /// 返回指定Table中指定列数量
        /// </summary>
        /// <param name="strTableName">Table名称</param>
        /// <param name="tableName">Table</param>
        /// <param name="strWhere">Where</param>
        /// <param name="FileName">指定列名</param>
        /// <returns></returns>
        public static string CountTable(string strTableName, string tableName, string strWhere, string FileName)
        {

            // Counts one column through clsService.GetTable. The call passes strTableName as the
            // result table name, tableName plus one space plus strWhere as the source text, and a
            // COUNT(FileName) select list, then reads that named table from the returned set. The
            // count is returned as a string.
            DataTable dsConts = new DataTable();

            dsConts = clsService.GetTable(strTableName, tableName + " " + strWhere, " COUNT(" + FileName + ") as countNum ").Tables[strTableName];

            string strCount;

            strCount = "";

            if (dsConts != null)
            {
                if (dsConts.Rows.Count > 0)
                {
                    // The first cell is converted to text, and the Int32 parse serves only as a
                    // check. Any value that does not parse becomes '0', including DBNull, which
                    // converts to an empty string. A missing table or no rows also gives '0'.
                    strCount = Convert.ToString(dsConts.Rows[0][0]);

                    try
                    {

                        int intCount;

                        intCount = Convert.ToInt32(strCount);
                    }
                    catch (Exception)
                    {
                        strCount = "0";
                    }

                }
                else
                    strCount = "0";
            }
            else
                strCount = "0";

            return strCount;

        }

        /// <summary>
        /// 取得页面所有Href完整的地址
        /// </summary>
        /// <param name="strAtt">src或Href</param>
        /// <param name="webUrl">当前页面路径</param>
        /// <param name="strString">所有的页面</param>
        public static string webFullUrl(string strAtt, string webUrl,string strString)
        {
            //用/把url分割
            string[] strUrl=webUrl.Split('/');

            //用来返回的页面
            string strWebString;

            // Scans markup for tokens containing strAtt and turns each value into an absolute
            // address based on webUrl. strAtt is compared against a lowercased token and its
            // length is cut from the token front, so it is expected in lowercase and with the '='
            // included, such as 'href='. Each match overwrites the previous one: only the last
            // matching token's address is returned, and no match returns an empty string.
            strWebString = "";

            //去掉所有>标签
            strString = strString.Replace(">", " ");
            
            //用空格分割页面
            string[] strTmp = strString.Split(' ');

            for (int i = 0; i < strTmp.Length; i++)
            {
                //如果元素中包含Href
                if (strTmp[i].ToLower().IndexOf(strAtt) > -1)
                {
                    //取代所有"和'值
                    string strRtn = strTmp[i].Replace("\"", "").Replace("'", "");

                    //把Href或Src去掉取得全部地址
                    strRtn = strRtn.Substring(strAtt.Length, strRtn.Length - strAtt.Length);

                    string strFileName;

                    // strFileName starts empty for each match because the relative branch appends
                    // to it.
                    strFileName = "";
                    //如果返回的值开始是/就连接着当前的域名
                    if (strRtn.Substring(0, 1) == "/")
                    {
                        strWebString = "http://" + strUrl[2] + strRtn;
                    }
                    else if (strRtn.ToLower().IndexOf("http://") > -1)
                    {
                        strWebString = strRtn;
                    }
                    else
                    {
                        //获取开始有多少个../
                        string[] strRePath = System.Text.RegularExpressions.Regex.Split(strRtn, "\\.\\./");

                        //所包含的斜杠个数
                        int intPrex = strUrl.Length - strRePath.Length + 1;

                        for (int intFor = 0; intFor < intPrex; intFor++)
                        {
                            //如果不是最后
                            if (intFor < intPrex - 1)
                            {
                                strFileName = strFileName + strUrl[intFor] + "/";
                            }
                            else
                            {
                                strFileName = strFileName + strRePath[strRePath.Length - 1];
                            }

                        }

                        strWebString = strFileName;





                    }
                    

                }
            }

            return strWebString;

        }

        /// <summary>
        /// 截去固定的字符串
        /// </summary>
        /// <param name="strString">输出的字符串</param>
        /// <param name="strSplit">固定的字符串</param>
        public static string removeString(string strString, string strSplit)
        {
            string retStr = "";
            //返回变量预处理
            retStr = strString;

            // Cuts strString at the first occurrence of strSplit and drops everything from there
            // on, so ('Page.ASPX?id=1', '?') gives 'Page.ASPX'. The search runs on a lowercased
            // copy while strSplit is used as given, so an uppercase ASCII letter in strSplit never
            // matches. An empty strSplit matches at index 0 and yields an empty string.
            int intIndex = retStr.ToLower().IndexOf(strSplit);

            if (intIndex > -1)
            {
                retStr = retStr.Remove(intIndex);
            }
            return retStr;
        }

        /// <summary> 
        ///  加密算法 
        /// </summary> 
        /// <param name="strPassWord"></param> 
        /// <returns></returns> 
        public static string strMd5(string strPassWord)
        {
            // Two-pass MD5. The first pass gives 32 uppercase hex characters, which are sampled at
            // offsets 1, 4, 8, 22 and 27 (two of the samples overlap) into a 16-character string
            // that is hashed again. The same input always gives the same 32-character result.
            // Stored values can only be checked with this exact sampling.
            string incept = ""; //用于接收加密后的数据 
            string temp = ""; //第二次加密用于接收的字符串 
            string result = "";  //返回的字符串；

            //第一次加密
            incept = FormsAuthentication.HashPasswordForStoringInConfigFile(strPassWord, "MD5");
            //截去所需字符串费拼接新的字符串
            temp = incept.Substring(1, 2) + incept.Substring(4, 6) + incept.Substring(8, 2) + incept.Substring(22, 4) + incept.Substring(27, 2);
            //将新的字符串加密传给结果变量
            result = FormsAuthentication.HashPasswordForStoringInConfigFile(temp, "MD5");

            return result;
        }

        /// <summary> 
        ///  加密算法 
        /// </summary> 
        /// <param name="strPassWord"></param> 
        /// <returns></returns> 
        public static string strMd5Admin(string strPassWord)
        {
            // Same two-pass scheme with a different sample: offsets 5, 1, 18, 12 and 27 in that
            // order, again 16 characters. This method and strMd5 therefore produce unrelated
            // values for one password, and a hash stored by one cannot be checked with the other.
            string incept = ""; //用于接收加密后的数据 
            string temp = ""; //第二次加密用于接收的字符串 
            string result = "";  //返回的字符串；

            //第一次加密
            incept = FormsAuthentication.HashPasswordForStoringInConfigFile(strPassWord, "MD5");
            //截去所需字符串费拼接新的字符串
            temp = incept.Substring(5, 2) + incept.Substring(1, 6) + incept.Substring(18, 2) + incept.Substring(12, 4) + incept.Substring(27, 2);
            //将新的字符串加密传给结果变量
            result = FormsAuthentication.HashPasswordForStoringInConfigFile(temp, "MD5");

            return result;
        }

        /// <summary> 
        /// 普通MD5加密算法 
        /// </summary> 
        /// <param name="strPassWord"></param> 
        /// <returns></returns> 
        public static string strMd5(string strPassWord,string putong)
        {
            // Single MD5 pass that returns the 32-character uppercase hex digest of the password
            // directly.
            string incept = ""; //用于接收加密后的数据 
            //第一次加密
            incept = FormsAuthentication.HashPasswordForStoringInConfigFile(strPassWord, "MD5");

            return incept;
        }

        public static string SubString(string content, int length)
        {
            // Cuts content to length characters and appends '..', so a longer input returns length
            // + 2 characters: ('abcdef', 3) gives 'abc..'. Input no longer than length comes back
            // unchanged, and null content throws.
            string text = content;
            if (content.Length > length)
                text = content.Substring(0, length) + "..";

            return text;
        }

        /// <summary>
        /// One shared lunisolar calendar backs GetStemBranch, GetYear, GetMonth, GetDay and the
        /// three-argument strDate, and these methods only read from it.
        /// </summary>
        private static System.Globalization.ChineseLunisolarCalendar calendar = new System.Globalization.ChineseLunisolarCalendar();

        protected static string ChineseTimeNow = "";
        protected static string ForignTimeNow = "";

        /// <summary>
        /// 取得农历年的干支
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetStemBranch(DateTime time)
        {
            // GetSexagenaryYear returns the position from 1 to 60 in the sixty-year cycle.
            // Position - 1 taken modulo 10 and modulo 12 indexes the stem and branch tables.
            // Position 1 gives 甲子; position 21 gives indexes 0 and 8, which is 甲申.
            int s = calendar.GetSexagenaryYear(time);

            string ret = CelestialStem.Substring((s - 1) % 10, 1) + TerrestrialBranch.Substring((s - 1) % 12, 1);

            return ret;
        }

        /// <summary>
        /// Ten stems and twelve branches, in cycle order, indexed by GetStemBranch.
        /// </summary>
        protected const string CelestialStem = "甲乙丙丁戊己庚辛壬癸";
        protected const string TerrestrialBranch = "子丑寅卯辰巳午未申酉戌亥";

        //年的汉字数字
        private static string ChineseNumber = "〇一二三四五六七八九";
        //日的汉字名称
        protected static readonly string[] ChineseDayName = new string[]{"初一", "初二", "初三", "初四", "初五", "初六", "初七", "初八", "初九", "初十", 
			"十一", "十二", "十三", "十四", "十五", "十六", "十七", "十八", "十九", "二十", "廿一", "廿二", "廿三", "廿四", "廿五", "廿六", "廿七", "廿八", "廿九", "三十"};
        //月的汉字名称
        protected static readonly string[] ChineseMonthName = new string[]{"正", "二", "三", "四", "五", "六", "七", "八", "九", "十", "十一", "十二"};

        /// <summary>
        /// 根据农历日期取得阴历的年份：如“二〇〇四”
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetYear(DateTime time)
        {
            // Writes the lunar year number in Chinese numerals. Each pass takes the lowest digit
            // and inserts it at the front, so 1990 yields the digits 0, 9, 9, 1 in turn and the
            // text 一九九〇.
            StringBuilder ret = new StringBuilder();
            int year = calendar.GetYear(time);

            do
            {
                int n = year % 10;
                ret.Insert(0, ChineseNumber[n]);
                year /= 10;
            }
            while (year > 0);

            return ret.ToString();
        }



        /// <summary>
        /// 根据农历日期得到汉字月份名。例：正月，闰一月；
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetMonth(DateTime time)
        {
            // ChineseLunisolarCalendar numbers months 1 to 13 in a leap year, and the leap month
            // takes the number right after the month it repeats. The loop searches for a leap
            // month from 3 up to the current number. If it finds one, the number drops by one to
            // give the ordinary month name, and 闰 is prefixed when the current month is the leap
            // month itself. With the leap month numbered 5, month 5 gives 闰四, month 6 gives 五 and
            // month 4 gives 四.
            int month = calendar.GetMonth(time);
            int year = calendar.GetYear(time);
            int leap = 0;

            for (int i = 3; i <= month; i++)
            {
                if (calendar.IsLeapMonth(year, i))
                {
                    leap = i;
                    break;
                }
            }

            if (leap > 0) month--;

            return (leap == month + 1 ? "闰" : "") + ChineseMonthName[month - 1];
        }

        /// <summary>
        /// 根据农历日期得到汉字日期名
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetDay(DateTime time)
        {
            // The day of the lunar month (1 to 30) minus one indexes the thirty day names, so day
            // 1 gives 初一 and day 30 gives 三十.
            return ChineseDayName[calendar.GetDayOfMonth(time) - 1];
        }


        /// <summary>
        /// 返回日期格式字符串
        /// </summary>
        /// <returns></returns>
        public static string strDate()
        {
            string tmpStr = "";

            // Reads local server time from DateTime.Now and formats it with dashes. The overload
            // below does the same for a given date.
            tmpStr = System.DateTime.Now.ToString("yyyy-MM-dd");

            return tmpStr;
        }

        /// <summary>
        /// 返回日期格式字符串
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string strDate(DateTime date)
        {
            string tmpStr = "";

            tmpStr = date.ToString("yyyy-MM-dd");

            return tmpStr;
        }

        /// <summary>
        /// 返回日期格式字符串
        /// </summary>
        /// <param name="year"></param>
        /// <param name="moeth"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static string strDate(int year, int moeth, int day)
        {
            //年月日不能超过农历日期，否则出错
            string tmpStr = calendar.ToDateTime(year, moeth, day, 12, 2, 1, 0).ToString("yyyy-MM-dd");

            // Converts a lunisolar year, month and day to the Gregorian date. The month follows
            // the calendar's 1 to 13 numbering, so in a leap year every month after the leap one
            // is numbered one above its name. The time-of-day parts are dropped by the format, and
            // values outside the calendar's range throw ArgumentOutOfRangeException.
            return tmpStr;
        }

        /// <summary>
        /// 取得字符串中的所有中文的拼音缩写
        /// </summary>
        /// <param name="strChn"></param>
        /// <param name="iZyLen"></param>
        /// <param name="strFlag"></param>
        /// <returns></returns>
        public static string GetZyCode(string strChn, int iZyLen, string strFlag)
        {
            // Builds an initials code for strChn and returns it uppercased, stopping once iZyLen
            // characters are collected or the input runs out. ASCII letters and digits are copied
            // as they are. Every other character, including inner spaces, is looked up alone in
            // Zy_Spell, using column Zy_First when strFlag is 'BIG5' and Py_First otherwise. A
            // character with no result or no row is dropped.
            string strTemp = "";        //转换为数字的中文笔划
            string strTemp1 = "";       //根据所选取长度和获得的字符串
            string strSQL = "";
            string strCh = "";
            string tblColumn = "";

            strTemp = strChn.Trim();

            // Blank or whitespace-only input returns an empty string, and a null strChn throws at
            // Trim.
            if (strChn.Trim() == "")
            {
                return "";
            }

            string strCode, strCode1;
            // The length test runs before each character, so a looked-up value longer than one
            // character can push the result past iZyLen. With iZyLen 2, 'ab中' stops after 'ab' and
            // returns 'AB'.
            while (strTemp.Length > 0 && strTemp1.Length < iZyLen)
            {
                strCode = " abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                strCode1 = "";
                // The test uses > 0 because index 0 of strCode is a space. A space therefore falls
                // through to the table lookup instead of being copied.
                if (strCode.IndexOf(strTemp.Substring(0, 1)) > 0)
                {
                    strTemp1 = strTemp1 + strTemp.Substring(0, 1);
                    if (strTemp.Length > 1)
                    {
                        strTemp = strTemp.Substring(1, strTemp.Length - 1);
                    }
                    else
                    {
                        strTemp = "";
                    }
                }
                else
                {
                    if (strCode1.IndexOf(strTemp.Substring(0, 1)) > 0)
                    {
                        if (strTemp.Length > 1)
                        {
                            strTemp = strTemp.Substring(1, strTemp.Length - 1);
                        }
                        else
                        {
                            strTemp = "";
                        }
                    }
                    else
                    {
                        if (strFlag == "BIG5")
                        {
                            tblColumn = "Zy_First";
                        }
                        else
                        {
                            tblColumn = "Py_First";
                        }
                        // Apostrophes in the character are doubled before it goes into the
                        // condition text passed to clsService.GetTable. The result is read back
                        // under the table name SpellTn.
                        strCh = strTemp.Substring(0, 1).Replace("'", "''");
                        strSQL = "Select " + tblColumn + " from Zy_Spell where Chn_Name='" + strCh + "'";
                        DataTable objDs;
                        objDs = clsService.GetTable("SpellTn", "Zy_Spell where Chn_Name='" + strCh + "'", tblColumn).Tables["SpellTn"];
                        if (objDs == null) // 说明输入的字符不合法，处理掉改字符
                        {
                            if (strTemp.Length > 1)
                            {
                                strTemp = strTemp.Substring(1, strTemp.Length - 1);
                            }
                            else
                            {
                                strTemp = "";
                            }
                        }
                        else
                        {
                            if (objDs.Rows.Count == 0) //  说明输入的字符不合法，处理掉改字符,下一个字符
                            {
                                if (strTemp.Length > 1)
                                {
                                    strTemp = strTemp.Substring(1, strTemp.Length - 1);
                                }
                                else
                                {
                                    strTemp = "";
                                }
                            }
                            else // 说明输入的字符合法，无重码
                            {
                                // Only the first row is used, and its value is trimmed before it
                                // is appended.
                                strTemp1 += objDs.Rows[0][tblColumn].ToString().Trim();
                                if (strTemp.Length > 1)
                                {
                                    strTemp = strTemp.Substring(1, strTemp.Length - 1);
                                }
                                else
                                {
                                    strTemp = "";
                                }
                            }
                        }
                    }
                }
            }
            return strTemp1.ToUpper();
        }

        /// <summary>
        /// 根据日期返回是当年的第几周
        /// </summary>
        /// <param name="strDate">yyyy-MM-dd日期格式</param>
        /// <returns>返回一个数，当年的第几周</returns>
        /// 
        public static int WeekOfYear(string strDate)
        {
            // Returns the week number with weeks running Monday to Sunday, where week 1 is the
            // possibly partial week containing the first day of the year. The input is parsed by
            // Convert.ToDateTime, so an unparseable string throws FormatException.
            DateTime dtTmp = Convert.ToDateTime(strDate);

            int intWeek;

            //当年第一天
            DateTime dt1 = DateTime.Parse(dtTmp.Year.ToString() + "-01-01");

            int intDayInWeek = Convert.ToInt32(dt1.DayOfWeek);

            //星期日，为EXCEL的1，这个改为7，为C#的0
            if (intDayInWeek == 0)
            {
                intDayInWeek = 7;
            }
            int intYear = Convert.ToInt32(dtTmp.DayOfYear);

            // 8 - intDayInWeek is the length of the first week up to its Sunday, and subtracting
            // it leaves the days after that week. Example: a year starting on a Wednesday has a
            // first week of 5 days. Day 12 leaves 7, an exact multiple, so 7 / 7 + 1 = 2; day 13
            // leaves 8, giving 8 / 7 + 2 = 3, the Monday that starts week 3.
            intYear = intYear - (7 - intDayInWeek + 1);

            if (intYear <= 0)
            {
                intWeek = 1;
            }
            else
            {
                if (intYear % 7 == 0)
                {
                    intWeek = intYear / 7 + 1;
                }
                else
                {
                    intWeek = intYear / 7 + 2;
                }
            }

            return intWeek;



        }

        /// <summary>
        /// 根据传来的周返回起始日期
        /// </summary>
        /// <param name="intWeek">传来第几周</param>
        /// <param name="blDate">FALSE周日是开始；TRUE周一是开始</param>
        /// <returns>返回当年的第几周的周日或周一日期</returns>
        public static string BeginWeekDate(int intWeek,int Year ,bool blDate)
        {
            // Moves (intWeek - 1) * 7 days from the first day of Year. It then steps back to the
            // Monday of that Monday-to-Sunday week when blDate is true, or forward to the Sunday
            // ending it when false. This matches WeekOfYear's numbering: in a year starting on a
            // Wednesday, week 2 reaches day 8, a Wednesday, giving day 6 as the Monday or day 12
            // as the Sunday. Week 1 in such a year returns a Monday from the previous year.
            DateTime dtNow = Convert.ToDateTime(Year.ToString() + "-01-01");

            DateTime dtOut = dtNow.AddDays((intWeek-1) * 7);

            DateTime dtRtn;

            dtRtn = new DateTime();

            //周一
            if (blDate == true)
            {
                
                switch (dtOut.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        dtRtn = dtOut.AddDays(-6);
                        break;
                    case DayOfWeek.Monday:
                        dtRtn = dtOut;
                        break;
                    case DayOfWeek.Tuesday:
                        dtRtn = dtOut.AddDays(-1);
                        break;
                    case DayOfWeek.Wednesday:
                        dtRtn = dtOut.AddDays(-2);
                        break;
                    case DayOfWeek.Thursday:
                        dtRtn = dtOut.AddDays(-3);
                        break;
                    case DayOfWeek.Friday:
                        dtRtn = dtOut.AddDays(-4);
                        break;
                    case DayOfWeek.Saturday:
                        dtRtn = dtOut.AddDays(-5);
                        break;
                    default:
                        break;
                }
            }
            else
            {

                switch (dtOut.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        dtRtn = dtOut;
                        break;
                    case DayOfWeek.Monday:
                        dtRtn = dtOut.AddDays(6);
                        break;
                    case DayOfWeek.Tuesday:
                        dtRtn = dtOut.AddDays(5);
                        break;
                    case DayOfWeek.Wednesday:
                        dtRtn = dtOut.AddDays(4);
                        break;
                    case DayOfWeek.Thursday:
                        dtRtn = dtOut.AddDays(3);
                        break;
                    case DayOfWeek.Friday:
                        dtRtn = dtOut.AddDays(2);
                        break;
                    case DayOfWeek.Saturday:
                        dtRtn = dtOut.AddDays(1);
                        break;
                    default:
                        break;
                }
            }
            
            // The '/' in this format is the culture's date separator, so the text can differ from
            // the fixed dashes strDate uses.
            return dtRtn.ToString("yyyy/MM/dd");
        }

        /// <summary>
        /// 根据日期返回日期在单周的哪一天
        /// </summary>
        /// <param name="strDate"></param>
        /// <returns></returns>
        public static string DayInWeek(string strDate)
        {
            string strWeek;
            strWeek = "";

            // Parses the text and maps its DayOfWeek to a Chinese weekday name, with Sunday as
            // 星期天. An unparseable string throws FormatException.
            DateTime dtTmp=Convert.ToDateTime(strDate);

            switch (dtTmp.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    strWeek = "星期天";
                    break;
                case DayOfWeek.Monday:
                    strWeek = "星期一";
                    break;
                case DayOfWeek.Tuesday:
                    strWeek = "星期二";
                    break;
                case DayOfWeek.Wednesday:
                    strWeek = "星期三";
                    break;
                case DayOfWeek.Thursday:
                    strWeek = "星期四";
                    break;
                case DayOfWeek.Friday:
                    strWeek = "星期五";
                    break;
                case DayOfWeek.Saturday:
                    strWeek = "星期六";
                    break;
                default:
                    break;
            }

            return strWeek;
        }

        /// <summary>
        /// 根据日期返回日期在单周的哪一天
        /// </summary>
        /// <param name="strDate"></param>
        /// <returns></returns>
        public static int DayInWeek(string strDate,bool blInt)
        {
            int intWeek;
            intWeek = 0;

            // Same mapping as numbers, Monday 1 to Sunday 7, which is the numbering WeekOfYear
            // also uses, instead of DayOfWeek's Sunday 0.
            DateTime dtTmp = Convert.ToDateTime(strDate);

            switch (dtTmp.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    intWeek = 7;
                    break;
                case DayOfWeek.Monday:
                    intWeek = 1;
                    break;
                case DayOfWeek.Tuesday:
                    intWeek = 2;
                    break;
                case DayOfWeek.Wednesday:
                    intWeek = 3;
                    break;
                case DayOfWeek.Thursday:
                    intWeek = 4;
                    break;
                case DayOfWeek.Friday:
                    intWeek = 5;
                    break;
                case DayOfWeek.Saturday:
                    intWeek = 6;
                    break;
                default:
                    break;
            }

            return intWeek;
        }

        /// <summary>
        /// 根据传入的数据返回自动生成的编号
        /// </summary>
        /// <param name="strTableName">TABLE名称</param>
        /// <param name="strFieldName">取得自动编号的列名</param>
        /// <param name="strPreFix">前缀</param>
        /// <param name="iLen">编号长度</param>
        /// <param name="strFilter">过滤条件</param>
        /// <returns></returns>
        public static string RtnAutoId(string strTableName, string strFieldName, string strPreFix, int iLen, string strFilter,int intNum)
        {
            // Produces the next code of the form prefix plus zero-padded number. It reads the
            // greatest stored value of strFieldName that starts with strPreFix, optionally limited
            // by strFilter, then adds 1 + intNum to its numeric tail and pads the result to iLen
            // minus the prefix length. The greatest value is chosen by descending text order,
            // which matches numeric order only while all stored codes have the same width.
            DataSet objds = new DataSet();
            string strSql;
            string tmpId = "";
            string strPre = "0";
            int iPreLen = 0;
            int iLast = 0;

            iPreLen = strPreFix.Length;
            iLast = iLen - iPreLen;

            // An empty strFilter leaves out the extra condition; otherwise it is joined with 'and'
            // before the prefix test. The prefix has its apostrophes doubled, while the table,
            // field and filter are inserted as written.
            if (strFilter == "")
            {
                strSql = "select top 1 " + strFieldName + " from " + strTableName
                    + " where " + strFieldName + " like '" + strPreFix.Replace("'", "''") + "%' order by " + strFieldName + " desc";
            }
            else
            {
                strSql = "select top 1 " + strFieldName + " from " + strTableName
                    + " where " + strFilter + " and " + strFieldName + " like '" + strPreFix.Replace("'", "''") + "%' order by " + strFieldName + " desc";
            }

            objds=clsSqlConn.SQLReturnDataSet(strSql,"RtnAutoTn");
            
            tmpId = "0";

            // When a row exists, the tail after the prefix is taken, iLast characters long. With
            // no row the tail stays '0', so the first code gets the number 1 + intNum.
            if (objds.Tables[0].Rows.Count > 0)
            {
                tmpId = objds.Tables[0].Rows[0][strFieldName].ToString();
                tmpId = tmpId.Substring(iPreLen, iLast);
            }

            // Example: prefix 'NO' with iLen 6 gives iLast 4. A stored maximum of 'NO0041' gives
            // the tail '0041', and 41 + 1 + 0 = 42.
            tmpId = Convert.ToString(Convert.ToInt32(tmpId) + 1 + intNum);

            // strPre ends up as iLast + 1 zeros. It is prepended and the text is cut back to its
            // last iLast characters, so '00000' + '42' becomes '0042' and the result is 'NO0042'.
            // A number wider than iLast keeps only its low digits: 10000 becomes '0000'.
            for (int intForInsert = 0; intForInsert < iLast; intForInsert++)
            {
                string strZero = "0";

                strPre = strPre + strZero;

            }

            tmpId = strPre + tmpId;

            tmpId = tmpId.Substring(tmpId.Length - iLast, iLast);
            tmpId = strPreFix + tmpId;
            return tmpId;
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="strFromEmailAddrdss">发件人地址</param>
        /// <param name="strFromEMailUserName">发件人用户名</param>
        /// <param name="strFromEMailUserPsw">发件人密码</param>
        /// <param name="strEMailServerAddress">邮件服务器</param>
        /// <param name="port">端口</param>
        /// <param name="strToEMailAddress">收件人地址</param>
        /// <param name="strSubject">邮件标题</param>
        /// <param name="strBody">邮件内容</param>
        /// <param name="strAppendFilePath">附件路径</param>
        /// <returns></returns>
        public static bool SendEmail(string strFromEmailAddrdss, string strFromEMailUserName, string strFromEMailUserPsw, string strEMailServerAddress, int port, string strToEMailAddress, string strSubject, string strBody, string strAppendFilePath)
        {
            // Sends one HTML mail, with an optional file attachment, over an authenticated SMTP
            // connection to the given host and port. Success returns true; any exception, from
            // address parsing to delivery, returns false without rethrowing. Subject and body use
            // Encoding.Default, the system's ANSI code page.
            System.Net.Mail.MailMessage mmMessage = null;
            try
            {
                System.Net.Mail.Attachment attachment = null;
                System.Net.Mail.MailAddress maFrom = new System.Net.Mail.MailAddress(strFromEmailAddrdss);
                System.Net.Mail.MailAddress maTo = new System.Net.Mail.MailAddress(strToEMailAddress);
                mmMessage = new System.Net.Mail.MailMessage(maFrom, maTo);
                mmMessage.Subject = strSubject;
                mmMessage.Body = strBody;
                mmMessage.IsBodyHtml = true;
                mmMessage.SubjectEncoding = System.Text.Encoding.Default;
                mmMessage.BodyEncoding = System.Text.Encoding.Default;
                // An empty path means no attachment. A null path is not equal to the empty string,
                // so Attachment(null) throws and the method returns false.
                if (strAppendFilePath != "")
                {
                    attachment = new System.Net.Mail.Attachment(strAppendFilePath);
                    mmMessage.Attachments.Add(attachment);
                }
                System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient(strEMailServerAddress, port);
                client.UseDefaultCredentials = false;
                client.Credentials = new System.Net.NetworkCredential(strFromEMailUserName, strFromEMailUserPsw);
                client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                client.Send(mmMessage);
                // After a successful send only the attachment is disposed, which releases its
                // file; the message object is left to garbage collection.
                if (strAppendFilePath != "")
                {
                    attachment.Dispose();
                }
                return true;
            }
            catch (Exception)
            {
                if (mmMessage != null) mmMessage.Dispose();//closes the attachment too
                return false;
            }
        }

        /// <summary>
        /// 根据标记发送判断
        /// </summary>
        /// <param name="strSmtpServer"></param>
        /// <param name="strFrom"></param>
        /// <param name="strFromPass"></param>
        /// <param name="strto"></param>
        /// <param name="strSubject"></param>
        /// <param name="strBody"></param>
        public static void SendSMTPEMail(string strSmtpServer, string strFrom,
        string strFromPass, string strto, string strSubject, string strBody)
        {
            // Sends an HTML mail with a UTF-8 body through strSmtpServer on the SmtpClient's
            // default port. strFrom serves both as the sender address and as the credential user
            // name. There is no try/catch, so address and delivery failures reach the caller,
            // unlike SendEmail.
            System.Net.Mail.SmtpClient sc = new System.Net.Mail.SmtpClient(strSmtpServer);
            //身份验证
            sc.UseDefaultCredentials = false;
            sc.Credentials = new System.Net.NetworkCredential(strFrom,strFromPass);
            sc.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
            System.Net.Mail.MailMessage mm = new System.Net.Mail.MailMessage(strFrom, strto, strSubject, strBody);
            mm.BodyEncoding = System.Text.Encoding.UTF8;
            mm.IsBodyHtml = true;
            sc.Send(mm);
        }

        /// <summary>
        /// 取得当前会员的IP地址
        /// </summary>
        /// <returns></returns>
        public static string strIP()
        {
            // Reads the request through clsJavaScript.page and prefers the X-Forwarded-For header,
            // falling back to REMOTE_ADDR only when that header is absent. The header value is
            // returned as sent, so it can hold several comma-separated addresses.
            string strIP = clsJavaScript.page.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (strIP == null)
            {
                strIP = clsJavaScript.page.Request.ServerVariables["REMOTE_ADDR"];
            }
            return strIP;
        }


        /// <summary>
        /// 根据列类型格式化数据库插入的值
        /// </summary>
        /// <param name="arrValue">值数组</param>
        /// <param name="arrType">类型数组</param>
        /// <returns></returns>
        public static string[] sqlValue(string[] arrValue, string[] arrType)
        {
            // Turns raw values into SQL literal text in place, pairing each position with its type
            // name, and returns the same array. arrValue must be at least as long as arrType, and
            // types not matched below pass through unchanged.
            for (int iCount = 0; iCount < arrType.Length; iCount++)
            {
                string strType = arrType[iCount];

                if (strType.ToLower().IndexOf("system.string") > -1 || strType.ToLower().IndexOf("system.datetime") > -1)
                {
                    // Type names containing System.String or System.DateTime are wrapped in quotes
                    // with inner apostrophes doubled: O'Neil becomes 'O''Neil', and null becomes
                    // ''.
                    arrValue[iCount] = "'" + (arrValue[iCount] ?? "").Replace("'", "''") + "'";
                }

                if (strType.ToLower().IndexOf("system.boolean") > -1 )
                {

                    // Only the exact text 'False' becomes 0. Anything else becomes 1, including
                    // 'false', 'True' and null.
                    if (arrValue[iCount] == "False")
                        arrValue[iCount] = "0";
                    else
                        arrValue[iCount] = "1";
                
                }

            }

            return arrValue;
        }


    }
}
