/*
 * Runs MiteTo.dll inside a real web host and drives it over HTTP. HostFixture copies Job.aspx,
 * web.config and the assembly into a temporary site. It writes an nginx config that hands every
 * request to fastcgi-mono-server4 on a second port, starts both processes and waits until the ip
 * job answers. xUnit shares that one fixture across all HostTests. Each test names a job in the
 * query string and checks the body, headers such as Set-Cookie or Content-Disposition, or files
 * the job wrote under Site.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;
using MiteTo;

namespace MiteTo.Tests
{
    /// <summary>Serves tests/site with MiteTo.dll through fastcgi-mono-server4 behind nginx on 127.0.0.1.</summary>
    public class HostFixture : IDisposable
    {
        /// <summary>
        /// Site is public so tests can place input files in it and inspect what the jobs saved; the
        /// GUID keeps concurrent runs apart.
        /// </summary>
        public readonly string Site = Path.Combine(Path.GetTempPath(), "mitetosite" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        readonly Process fastCgi, nginx;

        public HostFixture()
        {
            // BaseDirectory is the test output folder, which must hold site/Job.aspx,
            // site/web.config and MiteTo.dll. bin is where the web host loads the assembly from,
            // and files is left empty for UpWjlSendsTheFile to fill.
            string output = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(Site, "bin"));
            Directory.CreateDirectory(Path.Combine(Site, "files"));
            foreach (string name in new[] { "Job.aspx", "web.config" }) File.Copy(Path.Combine(output, "site", name), Path.Combine(Site, name));
            File.Copy(Path.Combine(output, "MiteTo.dll"), Path.Combine(Site, "bin", "MiteTo.dll"));
            // WEB is the port the tests call nginx on, and FCGI is the port nginx forwards to the
            // Mono FastCGI server.
            int fastCgiPort = NetTests.FreePort(), webPort = NetTests.FreePort();
            string run = Path.Combine(Site, "nginx");
            Directory.CreateDirectory(run);
            // The config uses the words RUN, SITE, WEB and FCGI as markers that are replaced
            // afterwards. daemon off and master_process off keep nginx as a single child process,
            // so Kill in Dispose stops it. The pid, the error log and every temp path live in RUN
            // inside the site. PATH_INFO is cleared, and SCRIPT_FILENAME is built from the
            // document root, so /Job.aspx maps to the copied page.
            File.WriteAllText(Path.Combine(run, "nginx.conf"), ("daemon off; master_process off; pid RUN/nginx.pid; error_log RUN/error.log; events {} http { access_log off;"
                + " client_body_temp_path RUN/body; fastcgi_temp_path RUN/fastcgi; proxy_temp_path RUN/proxy; uwsgi_temp_path RUN/uwsgi; scgi_temp_path RUN/scgi;"
                + " server { listen 127.0.0.1:WEB; root SITE; location / { fastcgi_pass 127.0.0.1:FCGI; include /etc/nginx/fastcgi_params;"
                + " fastcgi_param PATH_INFO \"\"; fastcgi_param SCRIPT_FILENAME $document_root$fastcgi_script_name; } } }")
                .Replace("RUN", run).Replace("SITE", Site).Replace("WEB", webPort.ToString()).Replace("FCGI", fastCgiPort.ToString()));
            // The FastCGI server hosts the site as the root application on the TCP port that nginx
            // forwards to.
            fastCgi = Start("fastcgi-mono-server4", "--applications=/:" + Site + " --socket=tcp:127.0.0.1:" + fastCgiPort);
            nginx = Start("nginx", "-c " + run + "/nginx.conf");
            Url = "http://127.0.0.1:" + webPort + "/Job.aspx?job=";
            // Startup is polled with up to 120 GETs of the ip job, one second apart, and the first
            // answer returns. A WebException, such as a refused connection or an error status
            // while Mono starts, means sleep and retry. After 120 failures the constructor simply
            // returns, and the tests then fail on their own requests.
            for (int i = 0; i < 120; i++)
            {
                try { Request("ip", null, null, null).Close(); return; } catch (WebException) { Thread.Sleep(1000); }
            }
        }

        /// <summary>
        /// Both output streams are redirected and drained with empty handlers, so the child never
        /// stalls writing to a full pipe.
        /// </summary>
        static Process Start(string file, string args)
        {
            Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        /// <summary>GET, or a multipart POST of the file as the form field "picture".</summary>
        public HttpWebResponse Request(string job, string cookie, string fileName, string contentType, byte[] file = null, string header = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(Url + job);
            // Two minutes per request leaves room for a slow first response from the site.
            request.Timeout = 120000;
            if (cookie != null) request.Headers["Cookie"] = cookie;
            // Headers.Add takes a whole "Name: value" line, which is how
            // StrIPGivesTheVisitorAddress passes its header.
            if (header != null) request.Headers.Add(header);
            if (fileName != null)
            {
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=MiteToPart";
                var body = new MemoryStream();
                byte[] head = Encoding.UTF8.GetBytes("--MiteToPart\r\nContent-Disposition: form-data; name=\"picture\"; filename=\"" + fileName + "\"\r\nContent-Type: " + contentType + "\r\n\r\n");
                byte[] tail = Encoding.UTF8.GetBytes("\r\n--MiteToPart--\r\n");
                body.Write(head, 0, head.Length);
                body.Write(file ?? new byte[0], 0, file == null ? 0 : file.Length);
                body.Write(tail, 0, tail.Length);
                using (Stream s = request.GetRequestStream()) body.WriteTo(s);
            }
            return (HttpWebResponse)request.GetResponse();
        }

        public string Text(string job, string cookie = null, string fileName = null, string contentType = null, byte[] file = null, string header = null)
        {
            using (HttpWebResponse response = Request(job, cookie, fileName, contentType, file, header))
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>What the job wrote before the page's own markup.</summary>
        public string Value(string job, string cookie = null, string fileName = null, string contentType = null, byte[] file = null, string header = null)
        {
            return Text(job, cookie, fileName, contentType, file, header).Split('\n')[0].Trim();
        }

        public void Dispose()
        {
            // InvalidOperationException is caught for a process that has already exited, so the
            // loop goes on and the site folder is still deleted.
            foreach (Process p in new[] { nginx, fastCgi }) { try { p.Kill(); p.WaitForExit(5000); } catch (InvalidOperationException) { } }
            Directory.Delete(Site, true);
        }
    }

    /// <summary>
    /// IClassFixture makes xUnit build one HostFixture for every test in this class and pass it to
    /// each instance.
    /// </summary>
    public class HostTests : IClassFixture<HostFixture>
    {
        readonly HostFixture host;

        public HostTests(HostFixture host) { this.host = host; }

        /// <summary>
        /// Makes a valid green PNG of the given size, so the server receives real image data whose
        /// dimensions can be checked.
        /// </summary>
        static byte[] Png(int width, int height)
        {
            using (var bmp = new Bitmap(width, height))
            using (var s = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.Green);
                bmp.Save(s, System.Drawing.Imaging.ImageFormat.Png);
                return s.ToArray();
            }
        }

        /// <summary>
        /// Takes a path relative to the site and returns the pixel size of the image the server
        /// wrote there; disposing the image releases the file.
        /// </summary>
        Size ImageSize(string relative)
        {
            using (var img = Image.FromFile(Path.Combine(host.Site, relative))) return img.Size;
        }

        /// <summary>
        /// Upload jobs store files under upload/year/month, with the month unpadded as int.ToString
        /// gives. This returns the first file there ending with the suffix that is not a Small_
        /// thumbnail, relative to the site, or null. The +1 skips the separator after the site
        /// path.
        /// </summary>
        string Uploaded(string suffix)
        {
            string folder = Path.Combine(host.Site, "upload", DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString());
            foreach (string f in Directory.GetFiles(folder, "*" + suffix))
                if (!Path.GetFileName(f).StartsWith("Small_")) return f.Substring(host.Site.Length + 1);
            return null;
        }

        /// <summary>
        /// A missing header becomes "" so the DoesNotContain checks can still run.
        /// </summary>
        static string SetCookie(HttpWebResponse response) { return response.Headers["Set-Cookie"] ?? ""; }

        [Fact]
        public void StrIPGivesTheVisitorAddress()
        {
            Assert.Equal("127.0.0.1", host.Value("ip"));
            // With a forwarded-for header the job is expected to report that header's address
            // instead of the connection's.
            Assert.Equal("198.51.100.7", host.Value("ip", header: "X-Forwarded-For: 198.51.100.7"));
        }

        [Fact]
        public void Cookies()
        {
            using (HttpWebResponse r = host.Request("write", null, null, null))
            {
                // The value is URL-encoded UTF-8: the character's three bytes become %e4%b8%ad,
                // the space becomes +, and the pairs are joined with &.
                Assert.Contains("MttShop=a=%e4%b8%ad+x&b=2", SetCookie(r));
                Assert.Contains("expires=", SetCookie(r));
            }
            // The session variant sets the cookie without expires, so it lasts only as long as the
            // browser session.
            using (HttpWebResponse r = host.Request("write-session", null, null, null))
                Assert.DoesNotContain("expires=", SetCookie(r));
            // Without a request cookie, reading key a answers "none" and read-missing answers
            // True.
            Assert.Equal("none", host.Value("read&key=a"));
            Assert.Equal("True", host.Value("read-missing"));
            // The same encoded cookie is decoded back to the original text, with + turned back
            // into a space.
            Assert.Equal("中 x", host.Value("read&key=a", "MttShop=a=%e4%b8%ad+x&b=2"));
            // update replaces a with a new encoded value and keeps b=2. With no incoming cookie it
            // sets nothing.
            using (HttpWebResponse r = host.Request("update", "MttShop=a=1&b=2", null, null))
                Assert.Contains("MttShop=a=%e6%96%b0&b=2", SetCookie(r));
            using (HttpWebResponse r = host.Request("update", null, null, null))
                Assert.DoesNotContain("MttShop", SetCookie(r));
            // insert appends c=3 after the pairs already in the cookie.
            using (HttpWebResponse r = host.Request("insert", "MttShop=a=1", null, null))
                Assert.Contains("MttShop=a=1&c=3", SetCookie(r));
            // delete sends an empty value with an expires attribute, which is how a cookie is
            // removed.
            using (HttpWebResponse r = host.Request("delete", "MttShop=a=1", null, null))
                Assert.Contains("MttShop=; path=/; expires=", SetCookie(r));
        }

        [Fact]
        public void CookieSession()
        {
            string first;
            using (HttpWebResponse r = host.Request("session-add&key=user&value=李", null, null, null))
                first = SetCookie(r);
            Assert.Contains("CkeSession=user=%e6%9d%8e", first);
            // A key that contains = is stored as given, so the cookie holds role=x=admin.
            using (HttpWebResponse r = host.Request("session-add&key=role=x&value=admin", "CkeSession=user=%e6%9d%8e", null, null))
                Assert.Contains("CkeSession=user=%e6%9d%8e&role=x=admin", SetCookie(r));
            // The session job lists each pair as key=value followed by a semicolon, with the
            // values decoded.
            Assert.Equal("user=李;role=admin;", host.Value("session", "CkeSession=user=%e6%9d%8e&role=admin"));
        }

        [Fact]
        public void ScriptsRenderInThePage()
        {
            string page = host.Text("scripts");
            Assert.Contains("alert(\"say \\\"hi\\\"\\n\");", page);
            Assert.Contains("alert('it\\u0027s back');window.history.go(-1);", page);
            Assert.Contains("<script language='javascript' >alert('moved');location.href='next.aspx'</script>", page);
            Assert.Contains("alert('top');top.location.href='top.aspx'", page);
            Assert.Contains("var strSet = window.showModalDialog('pick.aspx','arg','dialogWidth:200px');", page);
            Assert.Contains("<script language='javascript' >var ready = 1;</script>", page);
            Assert.Contains("onclick=\"return confirm(&#39;Sure?&#39;);", page);
        }

        [Fact]
        public void ScriptsGoToTheirOwnRequestsPage()
        {
            // slow-show runs on another thread and is expected to take over a second, so the ip
            // request is served meanwhile. The script alert("mine") must appear only in the slow
            // request's page, so registered scripts do not leak between concurrent requests.
            var slow = System.Threading.Tasks.Task.Run(() => host.Text("slow-show"));
            Thread.Sleep(1000);
            Assert.DoesNotContain("alert(\"mine\");", host.Text("ip"));
            Assert.Contains("alert(\"mine\");", slow.Result);
        }

        [Fact]
        public void UpWjlSendsTheFile()
        {
            byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4 test");
            File.WriteAllBytes(Path.Combine(host.Site, "files", "说明 a.pdf"), pdf);
            File.WriteAllText(Path.Combine(host.Site, "files", "data.zzz"), "zzz");
            // The name's characters and space test the header encoding: lower-case UTF-8 percent
            // escapes and + for the space. download=1 makes it an attachment, and the body bytes
            // must match the file exactly.
            using (HttpWebResponse r = host.Request("file&download=1&name=" + Uri.EscapeDataString("说明 a.pdf"), null, null, null))
            {
                Assert.Equal("attachment; filename=%e8%af%b4%e6%98%8e+a.pdf", r.Headers["Content-Disposition"]);
                Assert.StartsWith("application/pdf", r.ContentType);
                var body = new MemoryStream();
                r.GetResponseStream().CopyTo(body);
                Assert.Equal(pdf, body.ToArray());
            }
            // Without download the disposition is inline, and the unknown extension .zzz falls
            // back to application/octet-stream.
            using (HttpWebResponse r = host.Request("file&name=data.zzz", null, null, null))
            {
                Assert.Equal("inline; filename=data.zzz", r.Headers["Content-Disposition"]);
                Assert.StartsWith("application/octet-stream", r.ContentType);
            }
        }

        [Fact]
        public void ImgTypeTellsNonImages()
        {
            // The job answers False for an accepted image and True otherwise. Both image/x-png and
            // image/png count as images.
            Assert.Equal("False", host.Value("type", fileName: "a.png", contentType: "image/x-png", file: Png(4, 4)));
            Assert.Equal("True", host.Value("type", fileName: "a.txt", contentType: "text/plain", file: new byte[] { 65 }));
            Assert.Equal("False", host.Value("type", fileName: "a.png", contentType: "image/png", file: Png(4, 4)));
        }

        [Fact]
        public void UpdateImgWritesBigImageAndThumbnail()
        {
            // The client path with backslashes and an upper-case extension ends up as a lower-case
            // .png name, and the answer is the thumbnail's path, with Small_ and ten digits before
            // the given name. A 400×300 source gives a 300×225 image and a 60×45 thumbnail; both
            // keep 4:3, at 300/400 = 0.75 and 60/400 = 0.15.
            string small = host.Value("update-img&name=one", fileName: "C:\\pics\\a.PNG", contentType: "image/x-png", file: Png(400, 300));
            Assert.Matches(@"^upload/\d{4}/\d{1,2}/Small_\d{10}one\.png$", small);
            Assert.Equal(new Size(60, 45), ImageSize(small));
            Assert.Equal(new Size(300, 225), ImageSize(Uploaded("one.png")));

            // The sizes variant applies other limits: the same 400×300 source becomes 200×150 with
            // a 100×75 thumbnail. PNG bytes sent as b.jpg are stored under the .jpg name.
            Assert.Equal(new Size(100, 75), ImageSize(host.Value("update-img-sizes&name=two", fileName: "b.jpg", contentType: "image/jpeg", file: Png(400, 300))));
            Assert.Equal(new Size(200, 150), ImageSize(Uploaded("two.jpg")));

            Assert.Equal(new Size(60, 45), ImageSize(host.Value("update-img&name=three", fileName: "c.png", contentType: "image/png", file: Png(400, 300))));
            Assert.Equal(new Size(300, 225), ImageSize(Uploaded("three.png")));
        }

        [Fact]
        public void UpdateImgWithNoFileChosen()
        {
            // An empty file name stands for no file chosen, and the job answers its prompt text
            // instead of saving.
            Assert.Equal("请选择您要上传的图片", host.Value("update-img&name=none", fileName: "", contentType: "application/octet-stream"));
        }

        [Fact]
        public void FileImgSavesTheFile()
        {
            byte[] png = Png(10, 10);
            // The bytes are stored unchanged under upload with the name given in the query string.
            Assert.Equal("ok", host.Value("file-img&name=plain.png", fileName: "plain.png", contentType: "image/x-png", file: png));
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(host.Site, "upload", "plain.png")));
            // The dated job drops the client folder and base name, keeps the extension, and names
            // the file with ten digits under upload/year/month. A text file is refused with "no".
            string dated = host.Value("file-img-dated", fileName: "D:\\x\\photo.gif", contentType: "image/gif", file: png);
            Assert.Matches(@"^upload/\d{4}/\d{1,2}/\d{10}\.gif$", dated);
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(host.Site, dated)));
            Assert.Equal("no", host.Value("file-img-dated", fileName: "notes.txt", contentType: "text/plain", file: new byte[] { 65 }));
        }
    }
}
