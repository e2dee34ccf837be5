/*
 * Wraps common file-system work for a web application: writing files after ordered text
 * replacement, reading, moving, copying and deleting files and folders, listing folder contents as
 * DataTables, and streaming a file to the browser. All methods are static and independent. The
 * string-returning ones report success with a fixed marker or the written name, and failure with
 * the exception message, though errors raised outside their try blocks still reach the caller. The
 * listing methods fill one nine-column, all-string schema by position, with a sort key that ranks
 * folders above files. The download method takes over the current response and ends it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.IO;

namespace MiteTo
{
    /// <summary>
    /// Holds no fields, so calls affect each other only through the file system and, for UpWjl, the
    /// shared response.
    /// </summary>
    public class clsFileOperations
    {
        /// <summary>
        /// Reads the template at mappath_y, applies each rep_h[i] to rep_b[i] replacement, and
        /// writes the result to mappath_x + wenjian. It returns wenjian on success or the exception
        /// message on failure, so a caller can tell success only by comparing the result with the
        /// name it passed. rep_h must have at least as many entries as rep_b, and extra entries are
        /// ignored. A shorter rep_h, or an empty or null search string, throws out of the method
        /// because the replacement loop is not inside a try.
        /// </summary>
        public static string WriteFileMethod(string[] rep_h, string[] rep_b, string mappath_y, string mappath_x, string wenjian)
        {
            // Reading and writing both use this one encoding, so the template must be stored as
            // GB2312 and the output is written as GB2312 too. Characters the encoding cannot
            // represent are replaced by its fallback during the write.
            System.Text.Encoding code = System.Text.Encoding.GetEncoding("gb2312");
            // Declared outside the try blocks so the read catch and both write paths can close the
            // same reader.
            System.IO.StreamReader sr = null;
            System.IO.StreamWriter w = null;
            // Stays empty only if reading fails, and in that case the method has already returned.
            string str = "";
            //读取原文件内容
            try
            {
                // A missing file or directory, or an unreadable path, throws here and is returned
                // as its message below; nothing is written in that case.
                sr = new System.IO.StreamReader(mappath_y, code);
                str = sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                // The constructor is the likely failure point, which leaves sr null, hence the
                // check before closing.
                if (sr != null)
                {
                    sr.Dispose();
                    sr.Close();
                }
                return ex.Message;
            }

            //替换内容
            for (int i = 0; i < rep_b.Length; i++)
            {
                // Replacements run in array order on the running text, so later pairs see the
                // output of earlier ones. With pairs ("a" to "b") then ("b" to "c"), "ab" becomes
                // "bb" and then "cc". Each Replace changes every occurrence, not just the first.
                str = str.Replace(rep_h[i], rep_b[i]);
            }
            //生成文件
            try
            {
                // The output path is plain string concatenation, so mappath_x must end with a
                // directory separator: "out\" + "a.htm" gives "out\a.htm", while "out" + "a.htm"
                // gives "outa.htm". With append set to false, an existing file is overwritten.
                w = new System.IO.StreamWriter(mappath_x + wenjian, false, code);
                w.Write(str);
                w.Flush();
                w.Dispose();
                w.Close();
                // The source reader stays open through the write; it is closed here on success and
                // in the catch on failure.
                sr.Dispose();
                sr.Close();
                // Returning the file name rather than a fixed marker lets the caller use the
                // result directly as the generated name.
                return wenjian;
            }
            catch (Exception ex)
            {
                if (w != null)
                {
                    w.Dispose();
                    w.Close();
                }
                // sr is non-null here because reading had to succeed to reach the write step.
                sr.Dispose();
                sr.Close();
                return ex.Message;
            }
        }

        /// <summary>
        /// Performs the same replacement and write as the first overload, but takes the template
        /// text directly and treats wenjian as the full output path. Success returns "OK" in upper
        /// case, unlike the "ok" from the other helpers, so a caller comparing results must match
        /// the exact case.
        /// </summary>
        public static string WriteFileMethod(string[] rep_h, string[] rep_b, string strFileContent, string wenjian)
        {
            // Only the output is encoded; strFileContent is already a .NET string, so the encoding
            // it originally came from does not matter here.
            System.Text.Encoding code = System.Text.Encoding.GetEncoding("gb2312");
            System.IO.StreamWriter w = null;
            //读取原文件内容
            string str = strFileContent;
            //替换内容
            for (int i = 0; i < rep_b.Length; i++)
            {
                // Uses the same ordered, cumulative replacement as the first overload, with the
                // same requirement that rep_h be at least as long as rep_b. A failure here throws
                // instead of returning a message.
                str = str.Replace(rep_h[i], rep_b[i]);
            }
            //生成文件
            try
            {
                // The directory part of wenjian must already exist; a missing directory throws
                // DirectoryNotFoundException, which is returned as its message.
                w = new System.IO.StreamWriter(wenjian, false, code);
                w.Write(str);
                w.Flush();
                w.Dispose();
                w.Close();
                return "OK";
            }
            catch (Exception ex)
            {
                if (w != null)
                {
                    w.Dispose();
                    w.Close();
                }
                // Failure returns the exception text in place of "OK"; the writer is closed only
                // if its constructor succeeded.
                return ex.Message;
            }
        }
        /// <summary>
        /// 新建文件
        /// </summary>
        /// <param name="Foldername">路径</param>
        /// <param name="content">文件内容</param>
        /// <returns></returns>
        public static string newsFile(string Foldername, string content, string strCode)
        {
            // Looked up outside the try, so an unknown encoding name in strCode throws
            // ArgumentException to the caller instead of being returned as text. Typical names are
            // "utf-8" or "gb2312".
            System.Text.Encoding code = System.Text.Encoding.GetEncoding(strCode);
            System.IO.StreamWriter w = null;
            try
            {
                // An existing file is overwritten, a missing one is created.
                w = new System.IO.StreamWriter(Foldername, false, code);
                // Writes content as given; no replacement is applied, unlike WriteFileMethod.
                w.Write(content);
                w.Flush();
                w.Close();
                // Lower-case "ok" is the success marker shared by newsFile, MoveFile, DeleteFile,
                // CopyFile, newFolder, DeleteFolder and CopyFolder.
                return "ok";
            }
            catch (Exception ex)
            {

                return ex.Message;
            }
        }
        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="Filename">文件所有路径</param>
        /// <param name="newFileName">文件转移路径（指定文件的所有路径）</param>
        /// <returns>ok:成功，ex.Message：错误信息</returns>
        public static string MoveFile(string Filename, string newFileName)
        {

            // File.Exists returns false for a directory path as well as for a missing file, so
            // passing a folder yields the not-found message rather than an exception.
            if (System.IO.File.Exists(Filename))
            {
                try
                {
                    // Throws, and so returns a message, when newFileName already exists or its
                    // directory is missing; an existing target file is never overwritten.
                    System.IO.File.Move(Filename, newFileName);
                    return "ok";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
            else
            {
                // Returns a fixed not-found message, so callers should test for "ok" rather than
                // parse the failure text.
                return "文件不存在";
            }
        }
        /// <summary>
        /// 读取文件内容
        /// </summary>
        /// <param name="Filename">文件所有路径</param>
        /// <returns>文件内容，失败时返回"NO"加错误信息</returns>
        public static string writeFile(string Filename, string strCode)
        {

            // Reads the whole file and returns its text, with strCode choosing the decoding. As in
            // newsFile, an unknown encoding name throws here, outside the try.
            System.Text.Encoding code = System.Text.Encoding.GetEncoding(strCode);
            System.IO.StreamReader sr = null;
            try
            {
                // StreamReader follows a byte-order mark in the file over strCode when one is
                // present, so UTF-8 files with a BOM decode correctly whatever name is passed.
                sr = new System.IO.StreamReader(Filename, code);
                // ReadToEnd loads the entire file into memory at once.
                string ret = sr.ReadToEnd();
                sr.Close();
                return ret;
            }
            catch (Exception ex)
            {
                // On failure, the method returns "NO" followed by the exception message in place
                // of the content; for example, a missing file gives "NO" plus the
                // FileNotFoundException text.
                return "NO" + ex.Message;
            }

        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="Filename">文件所有路径</param>
        /// <returns>ok:成功，ex.Message：错误信息</returns>
        public static string DeleteFile(string Filename)
        {
            // As in MoveFile, a directory path counts as not found here; DeleteFolder handles
            // folders.
            if (System.IO.File.Exists(Filename))
            {
                try
                {
                    // A read-only file makes Delete throw UnauthorizedAccessException, which is
                    // returned as its message.
                    System.IO.File.Delete(Filename);
                    return "ok";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
            else
            {
                return "文件不存在";
            }
        }
        /// <summary>
        /// 复制文件（目标文件已存在则不复制）
        /// </summary>
        /// <param name="FileName">源路径（指定文件的所有路径）</param>
        /// <param name="TargetName">指定文件的新所有路径</param>
        /// <returns>ok:成功，ex.Message：错误信息</returns>
        public static string CopyFile(string FileName, string TargetName)
        {
            // The target-exists check below returns first, so this overwrite flag only takes
            // effect if the target appears between that check and the copy.
            bool isrewrite = true;
            // The source is checked with File.Exists, so a directory path is reported as missing.
            if (!System.IO.File.Exists(FileName))
            {
                return "文件夹" + FileName + "不存在!";
            }
            // An existing target is refused with a message instead of being overwritten.
            if (System.IO.File.Exists(TargetName))
            {
                return "文件夹" + TargetName + "已存在!";
            }
            try
            {
                // The target's directory must already exist; File.Copy does not create it.
                System.IO.File.Copy(FileName, TargetName, isrewrite);
                return "ok";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        /// <summary>
        /// 新建文件夹
        /// </summary>
        /// <param name="Filename">指定文件所有路径</param>
        /// <returns>ok:成功，ex.Message：错误信息</returns>
        public static string newFolder(string Filename)
        {
            // Directory.Exists is false for a path that names an existing file. In that case
            // CreateDirectory throws IOException and its message is returned.
            if (!System.IO.Directory.Exists(Filename))
            {
                try
                {
                    // Creates every missing directory along the path, so "a\b\c" works even when
                    // only "a" exists.
                    System.IO.Directory.CreateDirectory(Filename);
                    return "ok";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
            else
            {
                // An existing folder is reported with this message, not "ok", so callers that only
                // need the folder to exist must accept both results.
                return "文件夹已经存在";
            }
        }
        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="Filename">文件夹所有路径</param>
        /// <returns>ok:成功，ex.Message：错误信息</returns>
        public static string DeleteFolder(string Filename)
        {
            if (System.IO.Directory.Exists(Filename))
            {
                try
                {
                    // Setting recursive to true removes every file and subfolder as well. A
                    // read-only or in-use entry makes the call throw part-way, possibly after
                    // other contents are already gone, and the message is returned.
                    System.IO.Directory.Delete(Filename, true);
                    return "ok";
                }
                catch (Exception ex)
                {

                    return ex.Message;
                }
            }
            else
            {
                // A missing folder is reported here rather than treated as success.
                return "文件夹不存在";

            }
        }
        /// <summary>
        /// 移动文件夹（目标文件夹已存在则不移动）
        /// </summary>
        /// <param name="FileName">源路径（指定文件夹的所有路径）</param>
        /// <param name="TargetName">指定文件夹的新所有路径</param>
        /// <returns>ok:成功，ex.Message：错误信息</returns>
        public static string CopyFolder(string FileName, string TargetName)
        {
            // The source folder must exist.
            if (!System.IO.Directory.Exists(FileName))
            {
                return "文件夹" + FileName + "不存在!";
            }
            // An existing target is refused here; Directory.Move would otherwise throw
            // IOException.
            if (System.IO.Directory.Exists(TargetName))
            {
                return "文件夹" + TargetName + "已存在!";
            }
            try
            {
                // Directory.Move relocates the folder with all its contents, so the source path no
                // longer exists afterwards. Moving to another volume throws IOException, which is
                // returned as its message.
                System.IO.Directory.Move(FileName, TargetName);
                return "ok";
            }
            catch (Exception ex)
            {

                return ex.Message;
            }
        }
        /// <summary>
        /// 获取文件和文件夹列表数据
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns></returns>
        public static DataTable ShowFolder(string path)
        {
            // Nine string columns are filled by index below, so their order here must match dr[0]
            // to dr[8]: name, parent folder name, three timestamps, extension, length in bytes,
            // full path, and sort key. Only the immediate children of path are listed, hidden ones
            // included, with folders added before files.
            DataTable dtb = new DataTable("showFolder");

            dtb.Columns.Add("FileName", System.Type.GetType("System.String"));
            dtb.Columns.Add("ParentName", System.Type.GetType("System.String"));
            dtb.Columns.Add("CreationTime", System.Type.GetType("System.String"));
            dtb.Columns.Add("LastWriteTime", System.Type.GetType("System.String"));
            dtb.Columns.Add("LastAccessTime", System.Type.GetType("System.String"));
            dtb.Columns.Add("Extension", System.Type.GetType("System.String"));
            dtb.Columns.Add("Length", System.Type.GetType("System.String"));
            dtb.Columns.Add("FileFullName", System.Type.GetType("System.String"));
            dtb.Columns.Add("sort", System.Type.GetType("System.String"));
            // A missing path makes GetDirectories throw DirectoryNotFoundException out of the
            // method; unlike the string-returning helpers, nothing is caught here.
            DirectoryInfo di = new DirectoryInfo(path);
            DataRow dr;
            foreach (DirectoryInfo d in di.GetDirectories())
            {
                dr = dtb.NewRow();
                dr[0] = d.Name;
                // Every child's Parent is path itself, so this column holds the listed folder's
                // own name on each folder row.
                dr[1] = d.Parent.Name;
                // The format "yyyy-MM-dd HH:mm:ss" is zero-padded and puts the largest unit first,
                // so these strings sort alphabetically in the same order as the times. The sort
                // column relies on this.
                dr[2] = d.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
                dr[3] = d.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                dr[4] = d.LastAccessTime.ToString("yyyy-MM-dd HH:mm:ss");
                dr[5] = "";
                dr[6] = "0";
                dr[7] = d.FullName;
                // A constant far-future key means a descending sort on column 8 places every
                // folder above every file, since file keys are real write times. Folders all share
                // this one key, so among themselves they are not ordered by date.
                dr[8] = "3000-01-01 00:00:00";
                dtb.Rows.Add(dr);
            }
            // Files go into the table after folders; Length is the byte count as text, for example
            // "1024".
            FileInfo[] files = di.GetFiles();
            foreach (FileInfo f in files)
            {
                dr = dtb.NewRow();
                dr[0] = f.Name;
                // Files leave ParentName empty; only folder rows fill it.
                dr[1] = "";
                dr[2] = f.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
                dr[3] = f.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                dr[4] = f.LastAccessTime.ToString("yyyy-MM-dd HH:mm:ss");
                dr[5] = f.Extension;
                dr[6] = f.Length.ToString();
                dr[7] = f.FullName;
                // A file's sort key is its last write time, so a descending sort shows the newest
                // files first.
                dr[8] = f.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                dtb.Rows.Add(dr);
            }
            return dtb;
        }
        /// <summary>
        /// 获取文件和文件夹列表数据（不显示隐藏的文件和文件夹）
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="YinCang">未使用</param>
        /// <returns>返回数据表</returns> 
        public static DataTable ShowFolder(string path, bool YinCang)
        {
            // Uses the same schema and the same uncaught exceptions as ShowFolder(string), but
            // skips hidden entries and gives folder sort keys their real dates.
            DataTable dtb = new DataTable("showFolder");

            dtb.Columns.Add("FileName", System.Type.GetType("System.String"));
            dtb.Columns.Add("ParentName", System.Type.GetType("System.String"));
            dtb.Columns.Add("CreationTime", System.Type.GetType("System.String"));
            dtb.Columns.Add("LastWriteTime", System.Type.GetType("System.String"));
            dtb.Columns.Add("LastAccessTime", System.Type.GetType("System.String"));
            dtb.Columns.Add("Extension", System.Type.GetType("System.String"));
            dtb.Columns.Add("Length", System.Type.GetType("System.String"));
            dtb.Columns.Add("FileFullName", System.Type.GetType("System.String"));
            dtb.Columns.Add("sort", System.Type.GetType("System.String"));
            DirectoryInfo di = new DirectoryInfo(path);
            DataRow dr;
            foreach (DirectoryInfo d in di.GetDirectories())
            {
                // Attributes.ToString() lists the set flags by name, for example "Hidden, System,
                // Directory", so this test keeps only entries without the Hidden flag. A folder
                // marked System but not Hidden still appears.
                if (d.Attributes.ToString().IndexOf("Hidden") == -1)//处理不显示系统文件夹
                {
                    dr = dtb.NewRow();
                    dr[0] = d.Name;
                    dr[1] = d.Parent.Name;
                    dr[2] = d.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
                    dr[3] = d.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                    dr[4] = d.LastAccessTime.ToString("yyyy-MM-dd HH:mm:ss");
                    dr[5] = "";
                    dr[6] = "0";
                    dr[7] = d.FullName;
                    // Adds 1000 years to the folder's write time, so a folder last written in year
                    // Y gets a key in year Y+1000. That places it above every file key, so a
                    // descending sort still puts folders first while ordering them newest first
                    // among themselves.
                    dr[8] = d.LastWriteTime.AddYears(1000).ToString("yyyy-MM-dd HH:mm:ss");
                    dtb.Rows.Add(dr);
                }

            }
            FileInfo[] files = di.GetFiles();
            foreach (FileInfo f in files)
            {
                // Uses the same name-based Hidden test as for folders.
                if (f.Attributes.ToString().IndexOf("Hidden") == -1)//处理不显示系统文件
                {
                    dr = dtb.NewRow();
                    dr[0] = f.Name;
                    dr[1] = "";
                    dr[2] = f.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
                    dr[3] = f.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                    dr[4] = f.LastAccessTime.ToString("yyyy-MM-dd HH:mm:ss");
                    dr[5] = f.Extension;
                    dr[6] = f.Length.ToString();
                    dr[7] = f.FullName;
                    dr[8] = f.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                    dtb.Rows.Add(dr);
                }
            }
            // Rows appear folders first, then files, in the order the file system enumerates them;
            // ordering by the sort column is left to the caller.
            return dtb;
        }
        /// <summary>
        /// 读取文件名称列表数据（遍历该文件夹的所有子文件夹的文件名称）
        /// </summary>
        /// <param name="path">目录</param>
        /// <param name="strFile">包含文件列表</param>
        /// <returns>返回数据表（数据表及包含目录下的文件）</returns>
        public static DataTable GetFiles(string path, string strFile)
        {
            // Builds the same nine-column schema as ShowFolder and lets searchFiles fill it
            // recursively.
            DataTable dtb = new DataTable("showFolder");

            dtb.Columns.Add("FileName", System.Type.GetType("System.String"));
            dtb.Columns.Add("ParentName", System.Type.GetType("System.String"));
            dtb.Columns.Add("CreationTime", System.Type.GetType("System.String"));
            dtb.Columns.Add("LastWriteTime", System.Type.GetType("System.String"));
            dtb.Columns.Add("LastAccessTime", System.Type.GetType("System.String"));
            dtb.Columns.Add("Extension", System.Type.GetType("System.String"));
            dtb.Columns.Add("Length", System.Type.GetType("System.String"));
            dtb.Columns.Add("FileFullName", System.Type.GetType("System.String"));
            dtb.Columns.Add("sort", System.Type.GetType("System.String"));
            // searchFiles collects only files inside subfolders of path, at any depth; files lying
            // directly in path are not added.
            return searchFiles(path, strFile, dtb);
        }
        /// <summary>
        /// 遍历包含文件夹的所有文件夹搜索文件
        /// </summary>
        /// <param name="path">要搜索的文件根目录</param>
        /// <param name="strFile">搜索包含关键字（为空或null则全部搜索）</param>
        /// <param name="retDtb">返回数据表</param>
        /// <returns>返回所有文件</returns>
        protected static DataTable searchFiles(string path, string strFile, DataTable retDtb)
        {
            // Works recursively: for each non-hidden subfolder, it adds that folder's matching
            // non-hidden files, then descends into it. Every row goes into the one retDtb passed
            // down. The returned table is that same instance, so the recursive call's return value
            // can be ignored.
            DirectoryInfo di = new DirectoryInfo(path);
            foreach (DirectoryInfo d in di.GetDirectories())
            {
                // A hidden folder is skipped along with its whole subtree, so files below it are
                // never searched even if they are not hidden.
                if (d.Attributes.ToString().IndexOf("Hidden") == -1)//不显示系统文件夹
                {
                    // The pattern wraps strFile in asterisks, so "log" matches "a_log.txt". A null
                    // or empty strFile gives "**", which matches every file. Wildcard characters
                    // inside strFile pass straight into the pattern.
                    foreach (FileInfo f in d.GetFiles("*" + strFile + "*"))
                    {
                        // Skips hidden files by the same attribute-name test.
                        if (f.Attributes.ToString().IndexOf("Hidden") == -1)//不显示系统文件
                        {
                            DataRow dr;
                            dr = retDtb.NewRow();
                            // Columns are filled by position as in ShowFolder. ParentName stays
                            // empty on every row, so only FileFullName shows which folder a match
                            // came from.
                            dr[0] = f.Name;
                            dr[1] = "";
                            dr[2] = f.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
                            dr[3] = f.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                            dr[4] = f.LastAccessTime.ToString("yyyy-MM-dd HH:mm:ss");
                            dr[5] = f.Extension;
                            dr[6] = f.Length.ToString();
                            dr[7] = f.FullName;
                            dr[8] = f.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                            retDtb.Rows.Add(dr);
                        }

                    }
                    // Searches depth-first: a folder's own matches are added before those of its
                    // subfolders, with one level of recursion per folder level.
                    searchFiles(d.FullName, strFile, retDtb);
                }

            }
            // Returns the table that was passed in, now holding this level's rows and all deeper
            // ones.
            return retDtb;
        }
        /// <summary>
        /// 输出文件到浏览器
        /// </summary>
        /// <param name="filepath">要读取的文件路径</param>
        /// <param name="bl">false：在网页打开文件，true：下载式打开文件</param>
        public static void UpWjl(string filepath, bool bl)
        {
            // Sends the file at filepath as the whole HTTP response through
            // clsJavaScript.page.Response, then ends the response; bl chooses download or
            // in-browser display.
            System.IO.FileInfo file = new System.IO.FileInfo(filepath);
            // Only the name part, without directories, is offered to the browser.
            string filename = file.Name;
            // Opens the file, for reading only, before any header is touched, so a missing or locked
            // file throws here and the response is left as it was.
            System.IO.FileStream fs = new System.IO.FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            // Buffering, then clearing content and headers, discards anything the page has already
            // written, so the response holds only this file. This must happen before the headers
            // below are added.
            clsJavaScript.page.Response.Buffer = true;
            clsJavaScript.page.Response.ClearContent();
            clsJavaScript.page.Response.ClearHeaders();
            // Applies to text written through the response; BinaryWrite sends the file bytes
            // unchanged.
            clsJavaScript.page.Response.ContentEncoding = System.Text.Encoding.UTF8;
            if (bl == true)
            {
                // "attachment" asks the browser to save the file, and "inline" asks it to display
                // it. The name is URL-encoded as UTF-8 so non-ASCII names survive in the header;
                // HttpUtility.UrlEncode turns spaces into "+".
                clsJavaScript.page.Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(filename, Encoding.UTF8));
            }
            else
            {
                clsJavaScript.page.Response.AddHeader("Content-Disposition", "inline; filename=" + HttpUtility.UrlEncode(filename, Encoding.UTF8));
            }
            // Content-Length comes from the opened stream's length, which tells the browser the
            // exact size to expect.
            clsJavaScript.page.Response.AddHeader("Content-Length", fs.Length.ToString());

            //===============================文件类型===============================
            string[] filenames = filepath.Split('.');
            // The extension is the text after the last dot of the whole path, not just of the file
            // name. For example, "a\b.c\readme" yields "c\readme", which matches no branch and
            // falls back to octet-stream. A path with no dot at all yields the whole path.
            string type = filenames[filenames.Length - 1];

            // Matches are exact and case-sensitive, so "report.PDF" yields "PDF" and is sent as
            // application/octet-stream rather than application/pdf. Each branch only sets
            // ContentType, and the first matching extension wins.
            if (type == "ez")
            {
                clsJavaScript.page.Response.ContentType = "application/andrew-inset";

            }
            else if (type == "hqx")
            {
                clsJavaScript.page.Response.ContentType = "application/mac-binhex40";

            }
            else if (type == "cpt")
            {
                clsJavaScript.page.Response.ContentType = "application/mac-compactpro";

            }
            else if (type == "doc")
            {
                clsJavaScript.page.Response.ContentType = "application/msword";

            }
            else if (type == "docx")
            {
                clsJavaScript.page.Response.ContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";

            }
            else if (type == "dotx")
            {
                clsJavaScript.page.Response.ContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.template";

            }
            else if (type == "xlsx")
            {
                clsJavaScript.page.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

            }
            else if (type == "pptx")
            {
                clsJavaScript.page.Response.ContentType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";

            }
            else if (type == "dms")
            {
                // Several executable and archive extensions map to the generic binary type, the
                // same as the default at the end.
                clsJavaScript.page.Response.ContentType = "application/octet-stream";

            }
            else if (type == "lha")
            {
                clsJavaScript.page.Response.ContentType = "application/octet-stream";

            }
            else if (type == "lzh")
            {
                clsJavaScript.page.Response.ContentType = "application/octet-stream";

            }
            else if (type == "exe")
            {
                clsJavaScript.page.Response.ContentType = "application/octet-stream";

            }
            else if (type == "class")
            {
                clsJavaScript.page.Response.ContentType = "application/octet-stream";

            }
            else if (type == "so")
            {
                clsJavaScript.page.Response.ContentType = "application/octet-stream";

            }
            else if (type == "dll")
            {
                clsJavaScript.page.Response.ContentType = "application/octet-stream";

            }
            else if (type == "oda")
            {
                clsJavaScript.page.Response.ContentType = "application/oda";

            }
            else if (type == "pdf")
            {
                clsJavaScript.page.Response.ContentType = "application/pdf";

            }
            else if (type == "ai")
            {
                clsJavaScript.page.Response.ContentType = "application/postscript";

            }
            else if (type == "eps")
            {
                clsJavaScript.page.Response.ContentType = "application/postscript";

            }
            else if (type == "ps")
            {
                clsJavaScript.page.Response.ContentType = "application/postscript";

            }
            else if (type == "smi")
            {
                clsJavaScript.page.Response.ContentType = "application/smil";

            }
            else if (type == "smil")
            {
                clsJavaScript.page.Response.ContentType = "application/smil";

            }
            else if (type == "mif")
            {
                clsJavaScript.page.Response.ContentType = "application/vnd.mif";

            }
            else if (type == "xls")
            {
                clsJavaScript.page.Response.ContentType = "application/vnd.ms-excel";

            }
            else if (type == "ppt")
            {
                clsJavaScript.page.Response.ContentType = "application/vnd.ms-powerpoint";

            }
            else if (type == "wbxml")
            {
                clsJavaScript.page.Response.ContentType = "application/vnd.wap.wbxml";

            }
            else if (type == "wmlc")
            {
                clsJavaScript.page.Response.ContentType = "application/vnd.wap.wmlc";

            }
            else if (type == "wmlsc")
            {
                clsJavaScript.page.Response.ContentType = "application/vnd.wap.wmlscriptc";

            }
            else if (type == "bcpio")
            {
                clsJavaScript.page.Response.ContentType = "application/x-bcpio";

            }
            else if (type == "vcd")
            {
                clsJavaScript.page.Response.ContentType = "application/x-cdlink";

            }
            else if (type == "pgn")
            {
                clsJavaScript.page.Response.ContentType = "application/x-chess-pgn";

            }
            else if (type == "cpio")
            {
                clsJavaScript.page.Response.ContentType = "application/x-cpio";

            }
            else if (type == "csh")
            {
                clsJavaScript.page.Response.ContentType = "application/x-csh";

            }
            else if (type == "dcr")
            {
                clsJavaScript.page.Response.ContentType = "application/x-director";

            }
            else if (type == "dir")
            {
                clsJavaScript.page.Response.ContentType = "application/x-director";

            }
            else if (type == "dxr")
            {
                clsJavaScript.page.Response.ContentType = "application/x-director";

            }
            else if (type == "dvi")
            {
                clsJavaScript.page.Response.ContentType = "application/x-dvi";

            }
            else if (type == "spl")
            {
                clsJavaScript.page.Response.ContentType = "application/x-futuresplash";

            }
            else if (type == "gtar")
            {
                clsJavaScript.page.Response.ContentType = "application/x-gtar";

            }
            else if (type == "hdf")
            {
                clsJavaScript.page.Response.ContentType = "application/x-hdf";

            }
            else if (type == "js")
            {
                clsJavaScript.page.Response.ContentType = "application/x-javascript";

            }
            else if (type == "skp")
            {
                clsJavaScript.page.Response.ContentType = "application/x-koan";

            }
            else if (type == "skd")
            {
                clsJavaScript.page.Response.ContentType = "application/x-koan";

            }
            else if (type == "skt")
            {
                clsJavaScript.page.Response.ContentType = "application/x-koan";

            }
            else if (type == "skm")
            {
                clsJavaScript.page.Response.ContentType = "application/x-koan";

            }
            else if (type == "latex")
            {
                clsJavaScript.page.Response.ContentType = "application/x-latex";

            }
            else if (type == "nc")
            {
                clsJavaScript.page.Response.ContentType = "application/x-netcdf";

            }
            else if (type == "cdf")
            {
                clsJavaScript.page.Response.ContentType = "application/x-netcdf";

            }
            else if (type == "sh")
            {
                clsJavaScript.page.Response.ContentType = "application/x-sh";

            }
            else if (type == "shar")
            {
                clsJavaScript.page.Response.ContentType = "application/x-shar";

            }
            else if (type == "swf")
            {
                clsJavaScript.page.Response.ContentType = "application/x-shockwave-flash";

            }
            else if (type == "sit")
            {
                clsJavaScript.page.Response.ContentType = "application/x-stuffit";

            }
            else if (type == "sv4cpio")
            {
                clsJavaScript.page.Response.ContentType = "application/x-sv4cpio";

            }
            else if (type == "sv4crc")
            {
                clsJavaScript.page.Response.ContentType = "application/x-sv4crc";

            }
            else if (type == "tar")
            {
                clsJavaScript.page.Response.ContentType = "application/x-tar";

            }
            else if (type == "tcl")
            {
                clsJavaScript.page.Response.ContentType = "application/x-tcl";

            }
            else if (type == "tex")
            {
                clsJavaScript.page.Response.ContentType = "application/x-tex";

            }
            else if (type == "texinfo")
            {
                clsJavaScript.page.Response.ContentType = "application/x-texinfo";

            }
            else if (type == "texi")
            {
                clsJavaScript.page.Response.ContentType = "application/x-texinfo";

            }
            else if (type == "t")
            {
                clsJavaScript.page.Response.ContentType = "application/x-troff";

            }
            else if (type == "tr")
            {
                clsJavaScript.page.Response.ContentType = "application/x-troff";

            }
            else if (type == "roff")
            {
                clsJavaScript.page.Response.ContentType = "application/x-troff";

            }
            else if (type == "man")
            {
                clsJavaScript.page.Response.ContentType = "application/x-troff-man";

            }
            else if (type == "me")
            {
                clsJavaScript.page.Response.ContentType = "application/x-troff-me";

            }
            else if (type == "ms")
            {
                clsJavaScript.page.Response.ContentType = "application/x-troff-ms";

            }
            else if (type == "ustar")
            {
                clsJavaScript.page.Response.ContentType = "application/x-ustar";

            }
            else if (type == "src")
            {
                clsJavaScript.page.Response.ContentType = "application/x-wais-source";

            }
            else if (type == "xhtml")
            {
                clsJavaScript.page.Response.ContentType = "application/xhtml+xml";

            }
            else if (type == "xht")
            {
                clsJavaScript.page.Response.ContentType = "application/xhtml+xml";

            }
            else if (type == "zip")
            {
                clsJavaScript.page.Response.ContentType = "application/zip";

            }
            else if (type == "au")
            {
                clsJavaScript.page.Response.ContentType = "audio/basic";

            }
            else if (type == "snd")
            {
                clsJavaScript.page.Response.ContentType = "audio/basic";

            }
            else if (type == "mid")
            {
                clsJavaScript.page.Response.ContentType = "audio/midi";

            }
            else if (type == "midi")
            {
                clsJavaScript.page.Response.ContentType = "audio/midi";

            }
            else if (type == "kar")
            {
                clsJavaScript.page.Response.ContentType = "audio/midi";

            }
            else if (type == "mpga")
            {
                clsJavaScript.page.Response.ContentType = "audio/mpeg";

            }
            else if (type == "mp2")
            {
                clsJavaScript.page.Response.ContentType = "audio/mpeg";

            }
            else if (type == "mp3")
            {
                clsJavaScript.page.Response.ContentType = "audio/mpeg";

            }
            else if (type == "aif")
            {
                clsJavaScript.page.Response.ContentType = "audio/x-aiff";

            }
            else if (type == "aiff")
            {
                clsJavaScript.page.Response.ContentType = "audio/x-aiff";

            }
            else if (type == "aifc")
            {
                clsJavaScript.page.Response.ContentType = "audio/x-aiff";

            }
            else if (type == "m3u")
            {
                clsJavaScript.page.Response.ContentType = "audio/x-mpegurl";

            }
            else if (type == "ram")
            {
                clsJavaScript.page.Response.ContentType = "audio/x-pn-realaudio";

            }
            else if (type == "rm")
            {
                clsJavaScript.page.Response.ContentType = "audio/x-pn-realaudio";

            }
            else if (type == "rpm")
            {
                clsJavaScript.page.Response.ContentType = "audio/x-pn-realaudio-plugin";

            }
            else if (type == "ra")
            {
                clsJavaScript.page.Response.ContentType = "audio/x-realaudio";

            }
            else if (type == "wav")
            {
                clsJavaScript.page.Response.ContentType = "audio/x-wav";

            }
            else if (type == "pdb")
            {
                clsJavaScript.page.Response.ContentType = "chemical/x-pdb";

            }
            else if (type == "ras")
            {
                clsJavaScript.page.Response.ContentType = "image/x-cmu-raster";

            }
            else if (type == "pnm")
            {
                clsJavaScript.page.Response.ContentType = "image/x-portable-anymap";

            }
            else if (type == "pbm")
            {
                clsJavaScript.page.Response.ContentType = "image/x-portable-bitmap";

            }
            else if (type == "pgm")
            {
                clsJavaScript.page.Response.ContentType = "image/x-portable-graymap";

            }
            else if (type == "ppm")
            {
                clsJavaScript.page.Response.ContentType = "image/x-portable-pixmap";

            }
            else if (type == "rgb")
            {
                clsJavaScript.page.Response.ContentType = "image/x-rgb";

            }
            else if (type == "xbm")
            {
                clsJavaScript.page.Response.ContentType = "image/x-xbitmap";

            }
            else if (type == "xpm")
            {
                clsJavaScript.page.Response.ContentType = "image/x-xpixmap";

            }
            else if (type == "xwd")
            {
                clsJavaScript.page.Response.ContentType = "image/x-xwindowdump";

            }
            else if (type == "igs")
            {
                clsJavaScript.page.Response.ContentType = "model/iges";

            }
            else if (type == "iges")
            {
                clsJavaScript.page.Response.ContentType = "model/iges";

            }
            else if (type == "msh")
            {
                clsJavaScript.page.Response.ContentType = "model/mesh";

            }
            else if (type == "mesh")
            {
                clsJavaScript.page.Response.ContentType = "model/mesh";

            }
            else if (type == "silo")
            {
                clsJavaScript.page.Response.ContentType = "model/mesh";

            }
            else if (type == "wrl")
            {
                clsJavaScript.page.Response.ContentType = "model/vrml";

            }
            else if (type == "vrml")
            {
                clsJavaScript.page.Response.ContentType = "model/vrml";

            }
            else if (type == "css")
            {
                clsJavaScript.page.Response.ContentType = "text/css";

            }
            else if (type == "html")
            {
                clsJavaScript.page.Response.ContentType = "text/html";

            }
            else if (type == "htm")
            {
                clsJavaScript.page.Response.ContentType = "text/html";

            }
            else if (type == "asc")
            {
                clsJavaScript.page.Response.ContentType = "text/plain";

            }
            else if (type == "rtx")
            {
                clsJavaScript.page.Response.ContentType = "text/richtext";

            }
            else if (type == "rtf")
            {
                clsJavaScript.page.Response.ContentType = "text/rtf";

            }
            else if (type == "sgml")
            {
                clsJavaScript.page.Response.ContentType = "text/sgml";

            }
            else if (type == "sgm")
            {
                clsJavaScript.page.Response.ContentType = "text/sgml";

            }
            else if (type == "tsv")
            {
                clsJavaScript.page.Response.ContentType = "text/tab-separated-values";

            }
            else if (type == "wml")
            {
                clsJavaScript.page.Response.ContentType = "text/vnd.wap.wml";

            }
            else if (type == "wmls")
            {
                clsJavaScript.page.Response.ContentType = "text/vnd.wap.wmlscript";

            }
            else if (type == "etx")
            {
                clsJavaScript.page.Response.ContentType = "text/x-setext";

            }
            else if (type == "xsl")
            {
                clsJavaScript.page.Response.ContentType = "text/xml";

            }
            else if (type == "xml")
            {
                clsJavaScript.page.Response.ContentType = "text/xml";

            }
            else if (type == "mpeg")
            {
                clsJavaScript.page.Response.ContentType = "video/mpeg";

            }
            else if (type == "mpg")
            {
                clsJavaScript.page.Response.ContentType = "video/mpeg";

            }
            else if (type == "mpe")
            {
                clsJavaScript.page.Response.ContentType = "video/mpeg";

            }
            else if (type == "qt")
            {
                clsJavaScript.page.Response.ContentType = "video/quicktime";

            }
            else if (type == "mov")
            {
                clsJavaScript.page.Response.ContentType = "video/quicktime";

            }
            else if (type == "mxu")
            {
                clsJavaScript.page.Response.ContentType = "video/vnd.mpegurl";

            }
            else if (type == "avi")
            {
                clsJavaScript.page.Response.ContentType = "video/x-msvideo";

            }
            else if (type == "movie")
            {
                clsJavaScript.page.Response.ContentType = "video/x-sgi-movie";

            }
            else if (type == "ice")
            {
                clsJavaScript.page.Response.ContentType = "x-conference/x-cooltalk";

            }
            else
            {
                // Any extension not listed above, including upper-case forms of listed ones, is
                // sent as generic binary.
                clsJavaScript.page.Response.ContentType = "application/octet-stream";

            }
            //===============================文件类型===============================
            long filelength = fs.Length;
            // The buffer holds the whole file in memory at once, sized from the stream length.
            byte[] filebj = new byte[filelength];
            try
            {
                // Reads the file into the buffer in one call; BinaryWrite then queues the bytes,
                // and Flush sends the headers and body to the client.
                fs.Read(filebj, 0, Convert.ToInt32(filelength));
                clsJavaScript.page.Response.BinaryWrite(filebj);
                clsJavaScript.page.Response.Flush();
            }
            finally
            {
                fs.Close();//also when the browser goes away during Flush
            }
            // Response.End stops the request after the file is sent. In ASP.NET it does so by
            // throwing ThreadAbortException, so code after a call to UpWjl in the caller does not
            // run.
            clsJavaScript.page.Response.End();
        }

    }
}
