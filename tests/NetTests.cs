/*
 * Tests the mail and remote-page helpers against local servers that exist only for the test.
 * FreePort finds an unused loopback port. Smtp runs an aiosmtpd server around a send and returns
 * what it printed. An HttpListener on a background thread serves a gb2312 page to getRemoteHtml.
 * The failure cases use a port that nothing listens on.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using MiteTo;
using MiteTo.Acquisition;

namespace MiteTo.Tests
{
    public class NetTests
    {
        /// <summary>
        /// Port 0 lets the system pick a free port. The listener is stopped at once so the caller
        /// can bind that port.
        /// </summary>
        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Runs Debian's aiosmtpd on 127.0.0.1:port around the action and returns what it printed.</summary>
        static string Smtp(int port, Action send)
        {
            var output = new StringBuilder();
            var psi = new ProcessStartInfo("/usr/bin/python3", "-u -m aiosmtpd -n -l 127.0.0.1:" + port) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process smtp = Process.Start(psi))
            {
                // Output lines arrive on another thread, so appending to the builder is locked.
                smtp.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                smtp.BeginOutputReadLine();
                // Waits up to 100 × 100 ms for the server to accept a connection, sends, and then
                // waits up to 50 × 100 ms for END MESSAGE, the marker printed after a received
                // message.
                for (int i = 0; i < 100; i++)
                {
                    try { new TcpClient("127.0.0.1", port).Close(); break; } catch (SocketException) { Thread.Sleep(100); }
                }
                send();
                for (int i = 0; i < 50 && !output.ToString().Contains("END MESSAGE"); i++) Thread.Sleep(100);
                smtp.Kill();
            }
            return output.ToString();
        }

        [Fact]
        public void SendEmailReachesTheServer()
        {
            int port = FreePort();
            bool sent = false;
            // The lambda keeps the result so the test checks both the answer and what the server
            // received on the given port.
            string printed = Smtp(port, () => sent = clsCommon.SendEmail("shop@a.test", "shop", "pw", "127.0.0.1", port, "buyer@b.test", "Order 42", "<b>paid</b>", ""));
            Assert.True(sent);
            Assert.Contains("Subject: Order 42", printed);
            Assert.Contains("To: buyer@b.test", printed);
        }

        [Fact]
        public void SendEmailAnswersFalseOnABadAddress()
        {
            // A malformed sender address is expected to give false rather than an exception.
            Assert.False(clsCommon.SendEmail("not an address", "u", "p", "127.0.0.1", FreePort(), "buyer@b.test", "s", "b", ""));
        }

        [Fact]
        public void SendSMTPEMailUsesPort25()
        {
            // SendSMTPEMail takes no port, so the server binds 25, a port that needs elevated
            // rights on Unix-like systems.
            string printed = Smtp(25, () => clsCommon.SendSMTPEMail("127.0.0.1", "shop@a.test", "pw", "buyer@b.test", "Welcome", "hello"));
            Assert.Contains("Subject: Welcome", printed);
            Assert.Contains("From: shop@a.test", printed);
        }

        [Fact]
        public void RemotePageAndItsParts()
        {
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // The thread answers exactly three requests, one for GetHtml and one for each getNews
            // call. Join waits for them before the listener stops.
            var serving = new Thread(() =>
            {
                for (int i = 0; i < 3; i++)
                {
                    HttpListenerContext c = listener.GetContext();
                    byte[] page = Encoding.GetEncoding("gb2312").GetBytes("<html><title>新闻</title><div id=body>正文内容</div></html>");
                    c.Response.OutputStream.Write(page, 0, page.Length);
                    c.Response.Close();
                }
            });
            serving.Start();
            string url = "http://127.0.0.1:" + port + "/news.html";
            Assert.Contains("<title>新闻</title>", getRemoteHtml.GetHtml(url, "gb2312"));
            // getNews returns, for each start and end marker pair, the text between them. The
            // start <TITLE> matches <title>, so case is ignored there. A start that is not found
            // gives null in its slot.
            Assert.Equal(new[] { "新闻", "正文内容" }, getRemoteHtml.getNews(url, new[] { "<TITLE>", "<div id=body>" }, new[] { "</title>", "</div>" }, "gb2312"));
            Assert.Equal(new[] { null, "正文内容" }, getRemoteHtml.getNews(url, new[] { "<h1>", "<div id=body>" }, new[] { "</h1>", "</div>" }, "gb2312"));
            serving.Join();
            listener.Stop();
        }

        [Fact]
        public void RemotePageRefusedGivesNull()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/";
            // A refused connection makes GetHtml answer null, and getNews then answers an array of
            // nulls, one per marker pair, here 2.
            Assert.Null(getRemoteHtml.GetHtml(url, "utf-8"));
            Assert.Equal(new string[2], getRemoteHtml.getNews(url, new[] { "<a>", "<b>" }, new[] { "</a>", "</b>" }, "utf-8"));
        }
    }
}
