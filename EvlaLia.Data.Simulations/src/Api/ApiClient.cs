using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using EvlaLia.Data.Simulations.Lessons;

namespace EvlaLia.Data.Simulations.Api
{
    /// <summary>
    /// Client of the simulator's web API. Each call is a form-encoded POST to the API address plus
    /// the call's name (for example "Login"), carrying the product, installation, hardware, demo
    /// flag, language and the signed-in login and password beside the call's own values. The answer
    /// is UTF-8 text: with status 200 it is the result, otherwise it is the error text.
    /// Calls run on the thread pool; their callbacks run on the synchronization context of the
    /// calling thread (directly when there is none), so callbacks started from the UI may touch
    /// controls.
    /// </summary>
    public class ApiClient
    {
        #region Members

        /// <summary>
        /// The API address without a scheme, ending in "/". Https picks the scheme.
        /// </summary>
        public readonly string Url;

        private string _login;
        private string _password;

        public string Product;
        public bool   Https;
        public string IID;
        public string HID;
        public bool   Demo;
        public int    Language;
        public WebProxy Proxy;

        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        #endregion // Members

        #region Instance

        /// <param name="url">Address without a scheme, e.g. "host/Simulator/".</param>
        /// <param name="login">The stored login, sent with every call until LoginAsync changes it.</param>
        /// <param name="password">The stored password digest, passed on as given.</param>
        public ApiClient(string url, string login, string password)
        {
            Url = url;
            _login = login;
            _password = password;
        }

        #endregion // Instance

        #region Calls

        /// <summary>
        /// Signs in. done gets "" on success, otherwise the server's error text (which may be a
        /// URL to open) or the connection error. On success later calls use this login.
        /// </summary>
        public void LoginAsync(string login, string password, Action<string> done)
        {
            Call("Login", new[] { Value("login", login), Value("password", password) }, text =>
            {
                _login = login;
                _password = password;
                return text;
            }, text => done(""), done);
        }

        /// <summary>
        /// Sends the session statistics (possibly empty) and signs out. Nothing is reported back.
        /// </summary>
        public void LogoutAsync(string stats)
        {
            Send("Logout", Value("stats", stats));
        }

        /// <summary>
        /// Sends the "key|text" lines that had no translation. Nothing is reported back.
        /// </summary>
        public void AddLanguageKeys(string keys)
        {
            Send("LanguageKeys", Value("keys", keys));
        }

        /// <summary>
        /// Sends a crash report. Nothing is reported back.
        /// </summary>
        public void ReportException(string text)
        {
            Send("Exception", Value("text", text));
        }

        /// <summary>
        /// Lists the languages the server offers: id and display name, one "id|name" line each.
        /// </summary>
        public void LoadLanguages(Action<IEnumerable<KeyValuePair<int, string>>> ok, Action<string> error)
        {
            Call("Languages", new KeyValuePair<string, string>[0], text => Lines(text)
                .Select(x => x.Split(new[] { '|' }, 2))
                .Select(x => new KeyValuePair<int, string>(int.Parse(x[0], CultureInfo.InvariantCulture), x[1]))
                .ToArray(), ok, error);
        }

        /// <summary>
        /// Gets the whole language file of the given id, one "key | value" line each.
        /// </summary>
        public void LoadLanguage(int id, Action<string> ok, Action<string> error)
        {
            Call("Language", new[] { Value("id", id.ToString(CultureInfo.InvariantCulture)) }, text => text, ok, error);
        }

        /// <summary>
        /// Gets the lesson categories with their lessons; the exercises are left to LoadLesson.
        /// The answer has a "C|name|icon|url" line for each category, followed by an "L|id|name"
        /// line for each of its lessons.
        /// </summary>
        public void LoadLessons(Action<IEnumerable<Category>> ok, Action<string> error)
        {
            Call("Lessons", new KeyValuePair<string, string>[0], text =>
            {
                var categories = new List<Category>();
                foreach (var fields in Lines(text).Select(x => x.Split('|')))
                {
                    if (fields[0] == "C")
                        categories.Add(new Category { Name = fields[1], Icon = fields[2], Url = fields[3] });
                    else if (fields[0] == "L")
                        categories.Last().Lessons.Add(new Lesson { ID = fields[1], Name = fields[2], Category = categories.Last() });
                }
                return categories;
            }, ok, error);
        }

        /// <summary>
        /// Fills lesson.Exercises (on the callback's thread, before ok runs). The answer has an
        /// "id|ticker|started|ended" line for each exercise, with invariant "yyyy-MM-dd HH:mm:ss" times.
        /// </summary>
        public void LoadLesson(Lesson lesson, Action ok, Action<string> error)
        {
            Call("Lesson", new[] { Value("id", lesson.ID) }, text => Lines(text)
                .Select(x => x.Split('|'))
                .Select(x => new Exercise
                {
                    Lesson = lesson,
                    ID = int.Parse(x[0], CultureInfo.InvariantCulture),
                    Ticker = x[1],
                    Started = DateTime.ParseExact(x[2], DateFormat, CultureInfo.InvariantCulture),
                    Ended = DateTime.ParseExact(x[3], DateFormat, CultureInfo.InvariantCulture),
                }).ToArray(), exercises =>
            {
                lesson.Exercises = exercises;
                ok();
            }, error);
        }

        /// <summary>
        /// Asks for the address of a data-set file named by the data index (path and size).
        /// ok gets an absolute URL of the gzip file; an exception thrown by ok (a refused URL, a
        /// failed start) goes to error.
        /// </summary>
        public void GetDownloadUrl(string path, long size, Action<string> ok, Action<string> error)
        {
            Call("DownloadUrl", new[] { Value("path", path), Value("size", size.ToString(CultureInfo.InvariantCulture)) }, text => text.Trim(), url =>
            {
                try
                {
                    ok(url);
                }
                catch (Exception e)
                {
                    error(e.Message);
                }
            }, error);
        }

        #endregion // Calls

        #region Transport

        private static KeyValuePair<string, string> Value(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }

        private static IEnumerable<string> Lines(string text)
        {
            return text.Split('\n').Select(x => x.TrimEnd('\r')).Where(x => x.Length > 0);
        }

        /// <summary>
        /// Posts in the background and reads the result there; then runs ok with it, or error with
        /// the error text, on the caller's synchronization context. An exception thrown while
        /// reading also goes to error.
        /// </summary>
        private void Call<T>(string action, KeyValuePair<string, string>[] values, Func<string, T> read, Action<T> ok, Action<string> error)
        {
            var context = SynchronizationContext.Current;

            ThreadPool.QueueUserWorkItem(state =>
            {
                T result = default(T);
                string message = null;
                try
                {
                    result = read(Post(action, values));
                }
                catch (Exception e)
                {
                    message = e.Message;
                }

                SendOrPostCallback callback = x =>
                {
                    if (message != null)
                    {
                        error(message);
                        return;
                    }
                    ok(result);
                };

                if (context != null)
                    context.Post(callback, null);
                else
                    callback(null);
            });
        }

        /// <summary>
        /// Posts in the background and ignores the answer and any error.
        /// </summary>
        private void Send(string action, params KeyValuePair<string, string>[] values)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    Post(action, values);
                }
                catch
                {
                    // The caller does not wait for, or check, the answer.
                }
            });
        }

        /// <summary>
        /// Posts the values with the common ones and returns the answer text. A status other than
        /// 200 throws a WebException with the server's error text.
        /// </summary>
        private string Post(string action, IEnumerable<KeyValuePair<string, string>> values)
        {
            var all = new[]
            {
                Value("product", Product),
                Value("iid", IID),
                Value("hid", HID),
                Value("demo", Demo ? "1" : "0"),
                Value("language", Language.ToString(CultureInfo.InvariantCulture)),
                Value("login", _login),
                Value("password", _password),
            }.Where(x => !values.Any(v => v.Key == x.Key)).Concat(values);

            var body = Encoding.UTF8.GetBytes(string.Join("&", all.Select(x => WebUtility.UrlEncode(x.Key) + "=" + WebUtility.UrlEncode(x.Value ?? ""))));

            var request = (HttpWebRequest)WebRequest.Create((Https ? "https://" : "http://") + Url + action);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = body.Length;
            if (Proxy != null)
                request.Proxy = Proxy;

            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                    return Read(response);
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                using (response)
                {
                    var text = Read(response).Trim();
                    throw new WebException(text.Length > 0 ? text : response.StatusDescription);
                }
            }
        }

        private static string Read(WebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        #endregion // Transport
    }
}
