// Stand-in for the online file cabinet server that DataCabinetOnlineSDK talks to, which can't be had
// here. It serves one folder of this machine over HTTP on 127.0.0.1, with the REST calls, parameters
// and XML answers that DcoAccess uses, doing the real work on the folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace CabinetServer
{
    public class CabinetServer : IDisposable
    {
        const int OK = 0, NOT_FOUND = 40003, PARAM = 40001, OVERLAP = 40005, LOGINAUTH = 40012, SESSION = 49996;
        const string COOKIE = "DCOSESSION";
        const string DATE = "yyyy/MM/dd HH:mm:ss";

        readonly HttpListener listener = new HttpListener();
        readonly string root, tenantID, loginName, password;
        readonly HashSet<string> sessions = new HashSet<string>();
        readonly Thread thread;

        /// <summary>While true every REST call answers 503, as the cabinet does during maintenance.</summary>
        public bool Maintenance { get; set; }

        /// <summary>The capacity reported by the capacity call, in bytes.</summary>
        public ulong Capacity { get; set; } = 1UL << 30;

        public CabinetServer(int port, string folder, string tenantID, string loginName, string password)
        {
            root = Path.GetFullPath(folder);
            this.tenantID = tenantID;
            this.loginName = loginName;
            this.password = password;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                try { context.Response.Close(); } catch (Exception) { }
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            string path = request.Url.AbsolutePath;
            Console.WriteLine(request.HttpMethod + " " + path);
            if (path.EndsWith("/service_info/service.xml"))
            {
                Send(response, new XElement("serviceInfo", new XElement("maintenance", new XElement("schedule"))));
                return;
            }
            if (Maintenance)
            {
                response.StatusCode = 503;
                return;
            }
            string call = path.Substring(path.LastIndexOf('/') + 1);
            NameValueCollection form = ReadForm(request, out Part file);
            Func<string, string> arg = name => form[name] ?? request.QueryString[name];

            if (call == "login")
            {
                if (arg("tenantID") != tenantID || arg("loginName") != loginName || arg("password") != password)
                {
                    Send(response, Answer(LOGINAUTH));
                    return;
                }
                string session = Guid.NewGuid().ToString("N");
                lock (sessions) sessions.Add(session);
                response.SetCookie(new Cookie(COOKIE, session, "/"));
                Send(response, Answer(OK, new XElement("sessionID", session), UserFacts()));
                return;
            }
            Cookie cookie = request.Cookies[COOKIE];
            string current = cookie?.Value ?? arg("sessionID");
            bool known;
            lock (sessions) known = current != null && sessions.Contains(current);
            if (!known)
            {
                Send(response, Answer(SESSION));
                return;
            }
            switch (call)
            {
                case "loginUser":
                    Send(response, Answer(OK, new XElement("userName", loginName), UserFacts()));
                    break;
                case "logout":
                    lock (sessions) sessions.Remove(current);
                    Send(response, Answer(OK));
                    break;
                case "metadata":
                    Send(response, Metadata(arg("path"), arg("order")));
                    break;
                case "Makefolder":
                    Send(response, Answer(MakeFolder(arg("path"), arg("name"))));
                    break;
                case "rename":
                    Send(response, Answer(Rename(arg("path"), arg("name"))));
                    break;
                case "delete":
                    Send(response, Answer(Delete(arg("path"))));
                    break;
                case "move":
                    Send(response, Answer(Move(arg("from"), arg("to"))));
                    break;
                case "capacity":
                    ulong used = (ulong)new DirectoryInfo(root).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
                    Send(response, Answer(OK, new XElement("capacity", Capacity), new XElement("used", used)));
                    break;
                case "DownloadFile":
                case "Downloadthumbnail":
                    string local = Local(arg("path"));
                    if (local == null || !File.Exists(local))
                    {
                        response.StatusCode = 404;
                        return;
                    }
                    byte[] bytes = call == "DownloadFile" ? File.ReadAllBytes(local) : Thumbnail(local, arg("size"));
                    response.ContentType = "application/octet-stream";
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                    break;
                case "UploadFile":
                    Send(response, Answer(Upload(arg("path"), arg("update"), file)));
                    break;
                default:
                    response.StatusCode = 404;
                    break;
            }
        }

        XElement[] UserFacts()
        {
            return new[] { new XElement("isAdministrator", "false"), new XElement("interval", 30), new XElement("maxQueue", 10) };
        }

        static XElement Answer(int code, params object[] result)
        {
            return new XElement("response", new XElement("retCode", code), new XElement("result", result));
        }

        static void Send(HttpListenerResponse response, XElement xml)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(new XDocument(new XDeclaration("1.0", "utf-8", null), xml).ToString());
            response.ContentType = "text/xml; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The local path of a cabinet path ("/" is the served folder); null when it leaves the folder.</summary>
        string Local(string cabinetPath)
        {
            if (cabinetPath == null)
                return null;
            string full = Path.GetFullPath(Path.Combine(root, cabinetPath.Replace('\\', '/').TrimStart('/')));
            return full == root || full.StartsWith(root + Path.DirectorySeparatorChar) ? full : null;
        }

        static bool Exists(string local)
        {
            return File.Exists(local) || Directory.Exists(local);
        }

        XElement Info(FileSystemInfo item)
        {
            bool folder = item is DirectoryInfo;
            return new XElement("info",
                new XElement("name", item.FullName == root ? "/" : item.Name),
                new XElement("isFolder", folder ? "true" : "false"),
                new XElement("registrant", loginName),
                new XElement("registDataTime", item.CreationTime.ToString(DATE, CultureInfo.InvariantCulture)),
                new XElement("updateDateTime", item.LastWriteTime.ToString(DATE, CultureInfo.InvariantCulture)),
                new XElement("inSharedFolder", "false"),
                new XElement("size", folder ? 0 : ((FileInfo)item).Length),
                new XElement("deleteUser", "false"),
                new XElement("readOnly", (item.Attributes & FileAttributes.ReadOnly) != 0 ? "true" : "false"),
                new XElement("printInfo", folder ? "false" : "true"),
                new XElement("netprint", "false"));
        }

        XElement Metadata(string path, string order)
        {
            string local = Local(path);
            if (local == null || !Exists(local))
                return Answer(NOT_FOUND);
            if (File.Exists(local))
                return Answer(OK, Info(new FileInfo(local)));
            var children = new DirectoryInfo(local).GetFileSystemInfos();
            IEnumerable<FileSystemInfo> sorted;
            switch (order)
            {
                case "ND": sorted = children.OrderByDescending(c => c.Name, StringComparer.Ordinal); break;
                case "UU": sorted = children.OrderBy(c => c.LastWriteTime).ThenBy(c => c.Name, StringComparer.Ordinal); break;
                case "UD": sorted = children.OrderByDescending(c => c.LastWriteTime).ThenByDescending(c => c.Name, StringComparer.Ordinal); break;
                case "EU": sorted = children.OrderBy(c => c.Extension, StringComparer.Ordinal).ThenBy(c => c.Name, StringComparer.Ordinal); break;
                case "ED": sorted = children.OrderByDescending(c => c.Extension, StringComparer.Ordinal).ThenByDescending(c => c.Name, StringComparer.Ordinal); break;
                default: sorted = children.OrderBy(c => c.Name, StringComparer.Ordinal); break;
            }
            XElement info = Info(new DirectoryInfo(local));
            info.Add(new XElement("childInfoList", sorted.Select(Info)));
            return Answer(OK, info);
        }

        /// <summary>A new name must be one plain name, not a path.</summary>
        static bool PlainName(string name)
        {
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(new[] { '/', '\\' }) < 0 && name != "." && name != "..";
        }

        int MakeFolder(string parent, string name)
        {
            string local = Local(parent);
            if (!PlainName(name) || local == null)
                return PARAM;
            if (!Directory.Exists(local))
                return NOT_FOUND;
            string target = Path.Combine(local, name);
            if (Exists(target))
                return OVERLAP;
            Directory.CreateDirectory(target);
            return OK;
        }

        int Rename(string path, string name)
        {
            string local = Local(path);
            if (!PlainName(name) || local == null || local == root)
                return PARAM;
            if (!Exists(local))
                return NOT_FOUND;
            return MoveTo(local, Path.Combine(Path.GetDirectoryName(local), name));
        }

        /// <summary>Moves the item at <paramref name="from"/> into the folder <paramref name="to"/>.</summary>
        int Move(string from, string to)
        {
            string source = Local(from), folder = Local(to);
            if (source == null || folder == null || source == root)
                return PARAM;
            if (!Exists(source) || !Directory.Exists(folder))
                return NOT_FOUND;
            if ((folder + Path.DirectorySeparatorChar).StartsWith(source + Path.DirectorySeparatorChar))
                return PARAM;
            return MoveTo(source, Path.Combine(folder, Path.GetFileName(source)));
        }

        static int MoveTo(string source, string target)
        {
            if (Exists(target))
                return OVERLAP;
            if (Directory.Exists(source))
                Directory.Move(source, target);
            else
                File.Move(source, target);
            return OK;
        }

        int Delete(string path)
        {
            string local = Local(path);
            if (local == null || local == root)
                return PARAM;
            if (Directory.Exists(local))
                Directory.Delete(local, true);
            else if (File.Exists(local))
                File.Delete(local);
            else
                return NOT_FOUND;
            return OK;
        }

        int Upload(string folder, string update, Part file)
        {
            string local = Local(folder);
            if (file == null || local == null || !PlainName(Path.GetFileName(file.FileName)))
                return PARAM;
            if (!Directory.Exists(local))
                return NOT_FOUND;
            string target = Path.Combine(local, Path.GetFileName(file.FileName));
            if (Directory.Exists(target) || (File.Exists(target) && !IsTrue(update)))
                return OVERLAP;
            File.WriteAllBytes(target, file.Data);
            return OK;
        }

        static bool IsTrue(string value)
        {
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A JPEG of 40 (S), 120 (M) or 260 (L) pixels square: the image scaled, or blank for other files.</summary>
        static byte[] Thumbnail(string local, string size)
        {
            int side = size == "L" ? 260 : size == "M" ? 120 : 40;
            using (var thumb = new Bitmap(side, side))
            using (var g = Graphics.FromImage(thumb))
            using (var output = new MemoryStream())
            {
                g.Clear(Color.White);
                try
                {
                    using (var image = Image.FromFile(local))
                    {
                        float scale = Math.Min((float)side / image.Width, (float)side / image.Height);
                        float w = image.Width * scale, h = image.Height * scale;
                        g.DrawImage(image, (side - w) / 2, (side - h) / 2, w, h);
                    }
                }
                catch (Exception)
                {
                    // not an image: the blank thumbnail stays
                }
                thumb.Save(output, ImageFormat.Jpeg);
                return output.ToArray();
            }
        }

        class Part
        {
            public string Name, FileName;
            public byte[] Data;
        }

        /// <summary>The form fields of a url-encoded or multipart body; the file part of a multipart body comes out apart.</summary>
        static NameValueCollection ReadForm(HttpListenerRequest request, out Part file)
        {
            file = null;
            var form = new NameValueCollection();
            if (!request.HasEntityBody)
                return form;
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            string type = request.ContentType ?? "";
            if (type.StartsWith("application/x-www-form-urlencoded"))
                return HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
            int b = type.IndexOf("boundary=");
            if (!type.StartsWith("multipart/form-data") || b < 0)
                return form;
            foreach (Part part in SplitMultipart(body, Encoding.ASCII.GetBytes("--" + type.Substring(b + 9).Trim('"'))))
            {
                if (part.FileName != null)
                    file = part;
                else if (part.Name != null)
                    form.Add(part.Name, Encoding.UTF8.GetString(part.Data));
            }
            return form;
        }

        static IEnumerable<Part> SplitMultipart(byte[] body, byte[] boundary)
        {
            int start = IndexOf(body, boundary, 0);
            while (start >= 0)
            {
                int headerStart = start + boundary.Length;
                if (headerStart + 1 < body.Length && body[headerStart] == '-' && body[headerStart + 1] == '-')
                    yield break;
                int next = IndexOf(body, boundary, headerStart);
                if (next < 0)
                    yield break;
                // headers end at the first empty line, whether lines end in CRLF or in a bare LF
                int headerEnd = -1, dataStart = -1;
                for (int i = headerStart; i < next - 1; i++)
                {
                    if (body[i] == '\n' && body[i + 1] == '\n') { headerEnd = i; dataStart = i + 2; break; }
                    if (body[i] == '\n' && body[i + 1] == '\r' && i + 2 < next && body[i + 2] == '\n') { headerEnd = i; dataStart = i + 3; break; }
                }
                if (headerEnd >= 0)
                {
                    int dataEnd = next;
                    if (dataEnd > dataStart && body[dataEnd - 1] == '\n') dataEnd--;
                    if (dataEnd > dataStart && body[dataEnd - 1] == '\r') dataEnd--;
                    string headers = Encoding.UTF8.GetString(body, headerStart, headerEnd - headerStart);
                    yield return new Part
                    {
                        Name = HeaderValue(headers, "name"),
                        FileName = HeaderValue(headers, "filename"),
                        Data = body.Skip(dataStart).Take(dataEnd - dataStart).ToArray()
                    };
                }
                start = next;
            }
        }

        static string HeaderValue(string headers, string key)
        {
            string marker = " " + key + "=\"";
            int i = headers.IndexOf(marker);
            if (i < 0)
                marker = ";" + key + "=\"";
            i = headers.IndexOf(marker);
            if (i < 0)
                return null;
            i += marker.Length;
            return headers.Substring(i, headers.IndexOf('"', i) - i);
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }

    static class Program
    {
        /// <summary>CabinetServer.exe &lt;port&gt; &lt;folder&gt; &lt;tenantID&gt; &lt;loginName&gt; &lt;password&gt; [--maintenance]</summary>
        static int Main(string[] args)
        {
            if (args.Length < 5 || !int.TryParse(args[0], out int port) || !Directory.Exists(args[1]))
            {
                Console.Error.WriteLine("usage: CabinetServer.exe <port> <folder> <tenantID> <loginName> <password> [--maintenance]");
                return 1;
            }
            using (var server = new CabinetServer(port, args[1], args[2], args[3], args[4]) { Maintenance = args.Contains("--maintenance") })
            {
                Console.WriteLine("Serving " + Path.GetFullPath(args[1]) + " at http://127.0.0.1:" + port + "/cabinet/rest/ (Ctrl+C stops)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
