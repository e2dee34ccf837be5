/*
 * Tests the static text helpers in clsSift, clsCommon and clsJavaScript by calling each one with a
 * fixed input and comparing it with an exact expected string, array or number. The cases cover
 * HTML tag stripping and extraction, link resolution, paging markup, input filters, alert scripts,
 * hashes, lunar dates and week numbers. Each test stands alone, and none relies on shared state.
 * The one exception is the Within5s helper, which lets a filter that never returns fail its test
 * instead of hanging the run.
 */
using System;
using System.Threading.Tasks;
using Xunit;
using MiteTo;

namespace MiteTo.Tests
{
    public class TextTests
    {
        [Fact]
        public void HtmlFilters()
        {
            // siftHtml upper-cases the name of an opening tag but leaves the closing tag as
            // written, and stray "<" and ">" characters outside tags stay in the text.
            Assert.Equal("x<P class=t>1</p>", clsSift.siftHtml("x<p class=t>1</p>"));
            Assert.Equal("abc", clsSift.siftHtml("abc"));
            Assert.Equal("<P>one>two three</p>", clsSift.siftHtml("<p>one>two three</p>"));
            Assert.Equal("1 < 2 <B>ok</b>", clsSift.siftHtml("1 < 2 <b>ok</b>"));
            // siftScript drops the whole script element, its contents included, whatever the tag
            // case, and it keeps other tags such as <i>.
            Assert.Equal("ab<i>c</i>", clsSift.siftScript("a<SCRIPT src=x>alert(1)</script>b<i>c</i>"));
            Assert.Equal("ab", clsSift.siftScript("a<script>alert(1)</script>b"));
            Assert.Equal("xy<b>z", clsSift.siftImg("x<img src=a.gif>y<b>z"));
            Assert.Equal("5 > 3 x", clsSift.siftImg("5 > 3 <img src=a.gif>x"));
            Assert.Equal("5 > 3 x", clsSift.siftHTML("5 > 3 <b>x</b>"));
            Assert.Equal("ab", clsSift.siftObject("a<object data=x><param></Object>b"));
            Assert.Equal("acd", clsSift.siftHTML("a<b>c>d"));
            Assert.Equal("go <b>now</b>", clsSift.siftA("<A href=x>go</A> <b>now</b>"));
            // With an empty end argument, siftPublic deletes each tag that starts with the given
            // prefix and keeps the text between them, even when a span is never closed.
            Assert.Equal("xyz", clsSift.siftPublic("x<span class=a>y<span>z", "<span", ""));
        }

        /// <summary>
        /// Task.Run moves the filter onto the thread pool so Wait can give up after 5000 ms; the
        /// task is not cancelled and can keep running after the assertion fails.
        /// </summary>
        static string Within5s(Func<string> filter)
        {
            Task<string> run = Task.Run(filter);
            Assert.True(run.Wait(5000), "the filter did not return");
            return run.Result;
        }

        [Fact]
        public void HtmlFiltersReturnOnATagWithNoEnd()
        {
            // Each input ends inside an open tag with no ">"; the filter must return and leave the
            // text unchanged rather than loop while it searches for an end.
            Assert.Equal("a<table border=1", Within5s(() => clsSift.siftTable("a<table border=1")));
            Assert.Equal("x<a href=y", Within5s(() => clsSift.siftA("x<a href=y")));
            Assert.Equal("x<span class=a", Within5s(() => clsSift.siftPublic("x<span class=a", "<span", "")));
        }

        [Fact]
        public void SiftTableKeepsTheCaseOfTheText()
        {
            // The table tags are removed in any case, but the cell text keeps its capitals, as
            // "Hello World" shows.
            Assert.Equal("Hello World", clsSift.siftTable("<TABLE border=1><tr><td>Hello World</td></tr></TABLE>"));
            Assert.Equal("A B", clsSift.siftTable("<table><TBODY><TR><TD>A</TD> <td class=x>B</td></TR></tbody></table>"));
        }

        [Fact]
        public void HtmlExtraction()
        {
            // GetPublic returns only the inner text of each match, and the start argument matches
            // a tag that has attributes ("<td a>"); with no match it gives an empty array.
            Assert.Equal(new[] { "1", "2" }, clsSift.GetPublic("<td a>1</td><td>2</td>", "<td", "</td>"));
            Assert.Empty(clsSift.GetPublic("no cells", "<td", "</td>"));
            // The match ignores case ("<b>" finds "<B>"), returns the whole element with its tags,
            // and keeps the source's case.
            Assert.Equal("<B>y</b>", clsSift.GetStrPublic("x<B>y</b>z", "<b>", "</b>"));
            // getAtt returns the value without its quotes and returns null when the attribute is
            // absent.
            Assert.Equal("a.gif", clsSift.getAtt("<img src=\"a.gif\" alt=\"b\">", "src"));
            Assert.Null(clsSift.getAtt("<img>", "src"));
            // removeString cuts the text from the first marker onward and returns the input as it
            // was when the marker is missing.
            Assert.Equal("http://a.com/", clsCommon.removeString("http://a.com/?x=1", "?"));
            Assert.Equal("abc", clsCommon.removeString("abc", "?"));
        }

        [Fact]
        public void ClsLableGivesOneSlotPerMatch()
        {
            Assert.Equal(new[] { "<b>1</b>", "<b>2</b>" }, clsSift.clsLable("<b>1</b><b>2</b>", "<b>", "</b>"));
        }

        [Fact]
        public void WebFullUrlResolvesEachLinkForm()
        {
            const string page = "http://a.com/x/y/page.html";
            // A relative link resolves against the page's folder, "../" climbs one folder, a
            // leading "/" goes to the host root, and an absolute URL is kept; double, single and
            // absent quotes are all accepted.
            Assert.Equal("http://a.com/x/y/c.html", clsCommon.webFullUrl("href=", page, "<a href=\"c.html\">c</a>"));
            Assert.Equal("http://a.com/x/c.html", clsCommon.webFullUrl("href=", page, "<a href='../c.html'>c</a>"));
            Assert.Equal("http://a.com/x/y/img/a.gif", clsCommon.webFullUrl("src=", page, "<img src=\"img/a.gif\">"));
            Assert.Equal("http://a.com/c.html", clsCommon.webFullUrl("href=", page, "<a href=/c.html>c</a>"));
            Assert.Equal("http://b.com/d.html", clsCommon.webFullUrl("src=", page, "<img src=\"http://b.com/d.html\">"));
        }

        [Fact]
        public void Pager()
        {
            // 300 records at 10 per page give 30 pages. On page 1 the numbered links run to 6, not
            // 7, the last page 30 is still linked, and "previous" has no link.
            var pager = new clsCommon.clsFenYe { Count = 300, PageCount = 10, intNow = 1 };
            string first = pager.ToString();
            Assert.Contains("共 <b>300</b> 记录 &nbsp;&nbsp;&nbsp; <b>1</b>/<b>30</b>", first);
            Assert.Contains("<a href=\"Default.aspx?Id=6\">6</a>", first);
            Assert.DoesNotContain("Id=7\"", first);
            Assert.Contains("<a href=\"Default.aspx?Id=30\">30</a>", first);
            Assert.Contains("上一页</td> <td><a href=\"Default.aspx?Id=2\">下一页</a>", first);

            // On page 15 the window is pages 10 to 20, with page 1 and ".." before it and ".."
            // after. strList is appended to every link, and previous and next point to 14 and 16.
            pager.intNow = 15;
            pager.strList = "&k=v";
            string middle = pager.ToString();
            Assert.Contains("<a href=\"Default.aspx?Id=1&k=v\">1</a></td>\n<td class=\"tdNum\">..</td>\n<td class=\"tdNum\"><a href=\"Default.aspx?Id=10&k=v\">10</a>", middle);
            Assert.Contains("<a href=\"Default.aspx?Id=20&k=v\">20</a></td>\n<td class=\"tdNum\">..</td>", middle);
            Assert.Contains("<a href=\"Default.aspx?Id=14&k=v\">上一页</a>", middle);
            Assert.Contains("<a href=\"Default.aspx?Id=16&k=v\">下一页</a>", middle);

            pager.intNow = 30;
            // With BLType false, links become static file names: page 1 is FileName plus Suffix
            // with no number, other pages add "_n". On the last page, "next" is not linked.
            pager.BLType = false;
            pager.FileName = "List";
            pager.Suffix = ".html";
            string last = pager.ToString();
            Assert.Contains("<a href=\"List.html\">1</a>", last);
            Assert.Contains("<a href=\"List_25.html\">25</a>", last);
            Assert.Contains("<a href=\"List_29.html\">上一页</a></td>\n <td>下一页 ", last);
            Assert.Contains("每页 10 记录", last);
        }

        [Fact]
        public void PagerOfOnePage()
        {
            // With only a count set, 3 records fit on one page, so page 1 is shown as plain text
            // and no anchor is written.
            string one = new clsCommon.clsFenYe { Count = 3, BLType = false }.ToString();
            Assert.Contains("<td class=\"tdNum\">1</td>", one);
            Assert.Contains("上一页</td> <td>下一页", one);
            Assert.DoesNotContain("<a ", one);
        }

        [Fact]
        public void TextFilters()
        {
            Assert.Equal("12", clsCommon.FilterNumber("a1b2"));
            // FilterHTML encodes an apostrophe as %27, turns null into an empty string, and wraps
            // the word select, in any case, in %20 while keeping its case.
            Assert.Equal("it%27s", clsCommon.FilterHTML("it's"));
            Assert.Equal("", clsCommon.FilterHTML(null));
            Assert.Equal("%20select%20 * from t", clsCommon.FilterHTML("select * from t"));
            Assert.Equal("%20SELECT%20 * from t", clsCommon.FilterHTML("SELECT * from t"));
            Assert.Equal("a %20Select%20", clsCommon.FilterHTML("a Select", 20));
            Assert.Equal("a%27b", clsCommon.FilterHTML("a'b select", 5));
            // The length limit applies before encoding: "abc'defgh" cut to 4 is "abc'", which
            // encodes to "abc%27", longer than 4.
            Assert.Equal("abc%27", clsCommon.FilterHTML("abc'defgh", 4));
            // SubString adds ".." only when the text is longer than the limit; shorter text is
            // returned as it is.
            Assert.Equal("abc..", clsCommon.SubString("abcdef", 3));
            Assert.Equal("ab", clsCommon.SubString("ab", 3));
        }

        [Fact]
        public void FilterChineseKeepsOnlyTheChinese()
        {
            Assert.Equal("中文", clsCommon.FilterChinese("a中b文1"));
        }

        [Fact]
        public void PageScriptText()
        {
            Assert.Equal("<script language=\"javascript\" type=\"text/javascript\">\nalert(\"a\\nb\")</script>", clsJavaScript.htmlShow("a\nb"));
            Assert.Equal("<script language=\"javascript\" type=\"text/javascript\">\nalert(\"back\");window.history.go(-1);</script>", clsJavaScript.HtmlShowGoHistory("back"));
            Assert.Equal("<script language='javascript' >alert('moved');location.href='b.aspx'</script>", clsJavaScript.HtmlShowAndRedirect("moved", "b.aspx"));
            Assert.Equal("<script language='javascript' >alert('it\\u0027s');location.href='b.aspx'</script>", clsJavaScript.HtmlShowAndRedirect("it's", "b.aspx"));
            Assert.Equal("<script language=\"javascript\" type=\"text/javascript\">\nalert(\"say \\\"hi\\\" \\\\o/\")</script>", clsJavaScript.htmlShow("say \"hi\" \\o/"));
        }

        [Fact]
        public void PasswordHashes()
        {
            // The expected values are upper-case hex. The one-argument and admin forms must each
            // differ from the two-argument form given an empty second argument.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", clsCommon.strMd5("abc", ""));
            Assert.Equal("D660FD4BAC57159C7AD816B8E13B8129", clsCommon.strMd5("abc"));
            Assert.Equal("8A9FC395DC3BF276777C2DE418EC7E45", clsCommon.strMd5Admin("abc"));
        }

        [Fact]
        public void LunarCalendar()
        {
            // 2024-02-10 is the first day of the first lunar month, so the year, month and day
            // names are all checked on a boundary; 2023-03-22 starts the leap second month.
            var newYear = new DateTime(2024, 2, 10);
            Assert.Equal("甲辰", clsCommon.GetStemBranch(newYear));
            Assert.Equal("二〇二四", clsCommon.GetYear(newYear));
            Assert.Equal("正", clsCommon.GetMonth(newYear));
            Assert.Equal("初一", clsCommon.GetDay(newYear));
            Assert.Equal("闰二", clsCommon.GetMonth(new DateTime(2023, 3, 22)));
            Assert.Equal("三", clsCommon.GetMonth(new DateTime(2023, 4, 20)));
            Assert.Equal("廿九", clsCommon.GetDay(new DateTime(2024, 3, 9)));
        }

        [Fact]
        public void StrDateTakesLunarMonthAndDay()
        {
            // The month and day given are lunar, and the result is the Gregorian date: 2024 lunar
            // 8/15 is 2024-09-17.
            Assert.Equal("2024-09-17", clsCommon.strDate(2024, 8, 15));
            Assert.Equal("2024-09-27", clsCommon.strDate(2024, 8, 25));
        }

        [Fact]
        public void DatesAndWeeks()
        {
            Assert.Equal("2024-01-08", clsCommon.strDate(new DateTime(2024, 1, 8, 23, 0, 0)));
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), clsCommon.strDate());
            // Weeks start on Monday and the partial week holding 1 January is week 1, so Sunday
            // 2024-01-07 is week 1 and Monday 2024-01-08 is week 2.
            Assert.Equal(1, clsCommon.WeekOfYear("2024-01-07"));
            Assert.Equal(2, clsCommon.WeekOfYear("2024-01-08"));
            Assert.Equal(3, clsCommon.WeekOfYear("2024-01-15"));
            Assert.Equal(2, clsCommon.WeekOfYear("2023-01-02"));
            // BeginWeekDate gives week 2's Monday when the flag is true and its Sunday when false,
            // using slashes. The numeric DayInWeek counts Sunday as 7.
            Assert.Equal("2024/01/08", clsCommon.BeginWeekDate(2, 2024, true));
            Assert.Equal("2024/01/14", clsCommon.BeginWeekDate(2, 2024, false));
            Assert.Equal("星期天", clsCommon.DayInWeek("2024-01-07"));
            Assert.Equal("星期一", clsCommon.DayInWeek("2024-01-08"));
            Assert.Equal(7, clsCommon.DayInWeek("2024-01-07", true));
            Assert.Equal(3, clsCommon.DayInWeek("2024-01-10", true));
        }
    }
}
