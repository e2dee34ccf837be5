/*
 * Exercises clsXml and clsFileOperations against a temporary folder of their own. xUnit builds a
 * new instance for each test, so the constructor creates a fresh folder and Dispose removes it,
 * and no test sees another's files. Each test calls the library and then checks two things: the
 * string the call answers, and the files it leaves on disk. At turns a relative name into a path
 * under that folder.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Xunit;
using MiteTo;

namespace MiteTo.Tests
{
    public class FileTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format has 32 hex digits and no hyphens, so each instance gets its own
        /// folder name.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "mitetotest" + Guid.NewGuid().ToString("N"));

        public FileTests() { Directory.CreateDirectory(root); }

        /// <summary>
        /// The delete is recursive, so nested folders made by the tests go too.
        /// </summary>
        public void Dispose() { Directory.Delete(root, true); }

        /// <summary>
        /// Names with forward slashes such as f1/sub are passed through Path.Combine as given.
        /// </summary>
        string At(string name) { return Path.Combine(root, name); }

        [Fact]
        public void XmlAndDataSetBothWays()
        {
            // Each repeated item element becomes one row of table item, with name and price as
            // columns, so the second item is row 1.
            DataSet ds = clsXml.XMLToDataSet("<shop><item><name>茶</name><price>5</price></item><item><name>饭</name><price>8</price></item></shop>");
            Assert.Equal("饭", ds.Tables["item"].Rows[1]["name"]);
            Assert.Contains("<name>茶</name>", clsXml.DataSetToXML(ds));
            clsXml.ConvertDataSetToXMLFile(ds, At("shop.xml"));
            DataSet back = clsXml.XMLFileToDataSet(At("shop.xml"));
            Assert.Equal(2, back.Tables["item"].Rows.Count);
            // The price read back from the file is the string "8", not a number.
            Assert.Equal("8", back.Tables["item"].Rows[1]["price"]);
            // A missing file is expected to give a DataSet with no tables rather than an
            // exception.
            Assert.Empty(clsXml.XMLFileToDataSet(At("missing.xml")).Tables);
        }

        [Fact]
        public void SavingTwiceLeavesOneDocument()
        {
            DataSet ds = clsXml.XMLToDataSet("<shop><item><name>a</name></item></shop>");
            // Saving twice must replace the file: only one row comes back, so the content was not
            // appended.
            clsXml.ConvertDataSetToXMLFile(ds, At("twice.xml"));
            clsXml.ConvertDataSetToXMLFile(ds, At("twice.xml"));
            Assert.Single(clsXml.XMLFileToDataSet(At("twice.xml")).Tables["item"].Rows);
        }

        [Fact]
        public void TemplateFiles()
        {
            // The template is written in gb2312 and the output is read back in gb2312, so both
            // sides of WriteFileMethod are expected to use that encoding.
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            File.WriteAllText(At("tpl.html"), "<h1>{title}</h1>{body}", gb2312);
            string[] keys = { "{title}", "{body}" }, values = { "标题", "正文" };
            // This overload reads the template from a file and puts each value where its key
            // stood, matched by index. It writes the output to the folder plus the file name, with
            // the folder given with a trailing slash, and answers the file name.
            Assert.Equal("out.html", clsFileOperations.WriteFileMethod(keys, values, At("tpl.html"), root + "/", "out.html"));
            Assert.Equal("<h1>标题</h1>正文", File.ReadAllText(At("out.html"), gb2312));
            // This overload takes the template text itself and a full output path, and answers
            // "OK" in upper case.
            Assert.Equal("OK", clsFileOperations.WriteFileMethod(keys, values, "[{title}]", At("out2.html")));
            Assert.Equal("[标题]", File.ReadAllText(At("out2.html"), gb2312));
            // A missing template gives a message naming that file instead of an exception.
            Assert.Contains("tpl-missing.html", clsFileOperations.WriteFileMethod(keys, values, At("tpl-missing.html"), root + "/", "x.html"));
        }

        [Fact]
        public void FileAndFolderOperations()
        {
            // newsFile writes the text in the named encoding and writeFile returns the file's
            // content. For a missing file, writeFile answers a message beginning with NO.
            Assert.Equal("ok", clsFileOperations.newsFile(At("a.txt"), "中文", "utf-8"));
            Assert.Equal("中文", clsFileOperations.writeFile(At("a.txt"), "utf-8"));
            Assert.StartsWith("NO", clsFileOperations.writeFile(At("none.txt"), "utf-8"));
            Assert.Equal("ok", clsFileOperations.CopyFile(At("a.txt"), At("b.txt")));
            // Copying onto an existing file is refused, and the message embeds the full target
            // path.
            Assert.Equal("文件夹" + At("b.txt") + "已存在!", clsFileOperations.CopyFile(At("a.txt"), At("b.txt")));
            Assert.Equal("ok", clsFileOperations.MoveFile(At("b.txt"), At("c.txt")));
            Assert.False(File.Exists(At("b.txt")));
            Assert.Equal("ok", clsFileOperations.DeleteFile(At("c.txt")));
            // Deleting or moving a file that no longer exists answers the same message rather than
            // throwing.
            Assert.Equal("文件不存在", clsFileOperations.DeleteFile(At("c.txt")));
            Assert.Equal("文件不存在", clsFileOperations.MoveFile(At("c.txt"), At("d.txt")));

            Assert.Equal("ok", clsFileOperations.newFolder(At("f1/sub")));
            Assert.Equal("文件夹已经存在", clsFileOperations.newFolder(At("f1/sub")));
            File.WriteAllText(At("f1/sub/x.txt"), "x");
            // CopyFolder copies the nested sub folder and its file, and the source f1 is gone
            // afterwards, so the call acts as a move.
            Assert.Equal("ok", clsFileOperations.CopyFolder(At("f1"), At("f2")));
            Assert.True(File.Exists(At("f2/sub/x.txt")));
            Assert.False(Directory.Exists(At("f1")));
            Assert.Equal("ok", clsFileOperations.DeleteFolder(At("f2")));
            Assert.Equal("文件夹不存在", clsFileOperations.DeleteFolder(At("f2")));
        }

        [Fact]
        public void FolderListingsAndSearch()
        {
            Directory.CreateDirectory(At("docs/deep"));
            Directory.CreateDirectory(At(".hidden"));
            File.WriteAllText(At("top-report.txt"), "12345");
            File.WriteAllText(At(".secret"), "s");
            File.WriteAllText(At("docs/report.txt"), "r");
            File.WriteAllText(At("docs/notes.txt"), "n");
            File.WriteAllText(At("docs/deep/prep.doc"), "p");
            File.WriteAllText(At(".hidden/report2.txt"), "h");

            // Only the top level is listed. The folders docs and .hidden and the files
            // top-report.txt and .secret make 4 rows; docs/report.txt and deeper files are not
            // listed.
            DataTable all = clsFileOperations.ShowFolder(root);
            Assert.Equal(4, all.Rows.Count);
            DataRow file = all.Select("FileName = 'top-report.txt'")[0];
            // Length is stored as text: the file holds the five characters 12345, giving "5".
            Assert.Equal("5", file["Length"]);
            Assert.Equal(".txt", file["Extension"]);
            Assert.Equal("3000-01-01 00:00:00", all.Select("FileName = 'docs'")[0]["sort"]);

            // With true, names starting with a dot are left out, so docs comes first, then
            // top-report.txt. A folder's sort value then begins with the current year plus 1000.
            DataTable visible = clsFileOperations.ShowFolder(root, true);
            Assert.Equal(new[] { "docs", "top-report.txt" }, new[] { visible.Rows[0]["FileName"], visible.Rows[1]["FileName"] });
            Assert.Equal(2, visible.Rows.Count);
            Assert.StartsWith((DateTime.Now.Year + 1000).ToString(), visible.Rows[0]["sort"].ToString());

            // The search matches part of a file name in the subfolders. top-report.txt in the root
            // contains "rep" yet is absent, and .hidden/report2.txt is skipped, leaving report.txt
            // and prep.doc.
            DataTable found = clsFileOperations.GetFiles(root, "rep");
            Assert.Equal(new[] { "report.txt", "prep.doc" }, new[] { found.Rows[0]["FileName"], found.Rows[1]["FileName"] });
            Assert.Equal(2, found.Rows.Count);
            // An empty pattern matches every file in those subfolders: report.txt, notes.txt and
            // prep.doc, 3 rows.
            Assert.Equal(3, clsFileOperations.GetFiles(root, "").Rows.Count);
        }
    }
}
