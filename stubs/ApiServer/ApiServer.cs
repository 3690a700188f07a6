// Local stand-in for the maker's servers: the simulator web API, the data index, the data-set files
// and the changelog, served on 127.0.0.1 from the files of a data folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace EvlaLia.Stubs
{
    /// <summary>
    /// Answers the calls of EvlaLia's ApiClient (form-encoded POSTs named by the last path segment;
    /// plain text back, any status other than 200 carrying the error text) and serves by GET the
    /// data index "EvlaLia.Index.gz", the data-set files under "Files/" and "changelog.txt".
    /// Data folder: Users.txt ("login password" lines, the password as the client sends it),
    /// Languages.txt ("id|name"), Languages/&lt;id&gt;.txt, Lessons.txt, changelog.txt and
    /// Files/&lt;SetType&gt;/&lt;SetName&gt;/... . Lines starting with '#' are notes and are never
    /// served. Logout statistics, crash reports and language keys are appended to files in the run
    /// folder as received.
    /// </summary>
    public class ApiServer : IDisposable
    {
        public readonly string DataFolder;
        public readonly string RunFolder;

        private readonly HttpListener Listener = new HttpListener();
        private readonly object WriteLock = new object();
        private byte[] Index;

        public ApiServer(string dataFolder, string runFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            RunFolder = Directory.CreateDirectory(runFolder).FullName;
        }

        /// <summary>
        /// Builds the data index from the files held and starts listening on 127.0.0.1:port.
        /// </summary>
        public void Start(int port)
        {
            Index = BuildIndex();
            Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            Listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            Listener.Close();
        }

        private void Listen()
        {
            while (Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(x => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            int status = 200;
            byte[] body;
            try
            {
                body = context.Request.HttpMethod == "POST" ? Encoding.UTF8.GetBytes(Call(context.Request)) : Get(context.Request);
            }
            catch (ApiError e)
            {
                status = e.Status;
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            catch (Exception e)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(e.Message);
            }

            try
            {
                response.StatusCode = status;
                response.ContentType = context.Request.HttpMethod == "GET" && status == 200 ? "application/octet-stream" : "text/plain; charset=utf-8";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client has gone.
            }
        }

        private byte[] Get(HttpListenerRequest request)
        {
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');

            if (path == "EvlaLia.Index.gz")
                return Index;
            if (path == "changelog.txt")
                return Encoding.UTF8.GetBytes(ReadText("changelog.txt"));
            if (path.StartsWith("Files/"))
                return File.ReadAllBytes(DataFile(path));

            throw new ApiError(404, "Not found: " + path);
        }

        private string Call(HttpListenerRequest request)
        {
            NameValueCollection form;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                form = ParseForm(reader.ReadToEnd());

            switch (request.Url.Segments.Last())
            {
                case "Login":
                    if (!IsSignedIn(form))
                        throw new ApiError(403, "Wrong login or password.");
                    return "";

                case "Logout":
                    Append("Logouts.txt", form, form["stats"]);
                    return "";

                case "LanguageKeys":
                    Append("LanguageKeys.txt", form, form["keys"]);
                    return "";

                case "Exception":
                    Append("Exceptions.txt", form, form["text"]);
                    return "";

                case "Languages":
                    return ReadText("Languages.txt");

                case "Language":
                    int id;
                    if (!int.TryParse(form["id"], NumberStyles.Integer, CultureInfo.InvariantCulture, out id) || !File.Exists(DataFile("Languages/" + id + ".txt")))
                        throw new ApiError(404, "No such language.");
                    return ReadText("Languages/" + id + ".txt");

                case "Lessons":
                    return Join(Lines("Lessons.txt").Where(x => x.StartsWith("C|") || x.StartsWith("L|")));

                case "Lesson":
                    // "E|<lesson>|<exercise fields>" lines of the lesson, without the first two fields.
                    var prefix = "E|" + form["id"] + "|";
                    if (!Lines("Lessons.txt").Any(x => x.StartsWith("L|" + form["id"] + "|")))
                        throw new ApiError(404, "No such lesson.");
                    return Join(Lines("Lessons.txt").Where(x => x.StartsWith(prefix)).Select(x => x.Substring(prefix.Length)));

                case "DownloadUrl":
                    if (!IsSignedIn(form))
                        throw new ApiError(403, "Please sign in to download data.");
                    var file = "Files/" + form["path"];
                    if (!File.Exists(DataFile(file)))
                        throw new ApiError(404, "No such file: " + form["path"]);
                    return "http://" + request.Url.Authority + "/" + string.Join("/", file.Split('/').Select(Uri.EscapeDataString));

                default:
                    throw new ApiError(404, "Unknown call: " + request.Url.AbsolutePath);
            }
        }

        private static NameValueCollection ParseForm(string text)
        {
            var form = new NameValueCollection();
            foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(new[] { '=' }, 2)))
                form[WebUtility.UrlDecode(pair[0])] = pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : "";
            return form;
        }

        /// <summary>
        /// The login and password must match a line of Users.txt.
        /// </summary>
        private bool IsSignedIn(NameValueCollection form)
        {
            return !string.IsNullOrEmpty(form["login"]) && Lines("Users.txt")
                .Select(x => x.Split(new[] { ' ' }, 2))
                .Any(x => x.Length == 2 && x[0] == form["login"] && x[1].Trim() == form["password"]);
        }

        /// <summary>
        /// Appends the text as received under a line naming the time and the sender.
        /// </summary>
        private void Append(string name, NameValueCollection form, string text)
        {
            var header = string.Format(CultureInfo.InvariantCulture, "--- {0:yyyy-MM-dd HH:mm:ss} login={1} iid={2} hid={3} product={4} demo={5} language={6}\n",
                DateTime.Now, form["login"], form["iid"], form["hid"], form["product"], form["demo"], form["language"]);
            lock (WriteLock)
                File.AppendAllText(Path.Combine(RunFolder, name), header + text + "\n", new UTF8Encoding(false));
        }

        /// <summary>
        /// The full path of a file of the data folder; a path leaving it is refused.
        /// </summary>
        private string DataFile(string path)
        {
            var full = Path.GetFullPath(Path.Combine(DataFolder, path));
            if (!full.StartsWith(DataFolder + Path.DirectorySeparatorChar))
                throw new ApiError(404, "Not found: " + path);
            return full;
        }

        private string[] Lines(string name)
        {
            return File.ReadAllLines(DataFile(name), Encoding.UTF8).Where(x => x.Trim().Length > 0 && !x.StartsWith("#")).ToArray();
        }

        private string ReadText(string name)
        {
            return Join(File.ReadAllLines(DataFile(name), Encoding.UTF8).Where(x => !x.StartsWith("#")));
        }

        private static string Join(IEnumerable<string> lines)
        {
            return string.Join("\n", lines) + "\n";
        }

        /// <summary>
        /// Gzip text, one "&lt;SetType&gt;/&lt;SetName&gt;/&lt;path&gt; &lt;size&gt;" line for each file under Files.
        /// </summary>
        private byte[] BuildIndex()
        {
            var files = Path.Combine(DataFolder, "Files");
            var lines = Directory.Exists(files)
                ? Directory.GetFiles(files, "*", SearchOption.AllDirectories)
                    .Select(x => x.Substring(files.Length + 1).Replace(Path.DirectorySeparatorChar, '/') + " " + new FileInfo(x).Length)
                    .OrderBy(x => x, StringComparer.Ordinal)
                : Enumerable.Empty<string>();

            using (var memory = new MemoryStream())
            {
                using (var gzip = new GZipStream(memory, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(Join(lines));
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return memory.ToArray();
            }
        }

        /// <summary>
        /// A refused call: the status and the error text sent back.
        /// </summary>
        private class ApiError : Exception
        {
            public readonly int Status;

            public ApiError(int status, string message) : base(message)
            {
                Status = status;
            }
        }
    }
}
