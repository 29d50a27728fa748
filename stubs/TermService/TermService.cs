// A stand-in for the terminology web service that TaasService calls, which can't be reached
// here. It answers from a small XML data file, data.xml beside it by default:
//     TermService.exe PORT [DATAFILE]    serves http://127.0.0.1:PORT/ until stopped
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace Caldelor.Terminology.Stubs
{
    public class TermServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly XElement _data;

        public TermServer(int port, string dataFile)
        {
            _data = XElement.Load(dataFile);
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml");
            new TermServer(int.Parse(args[0]), dataFile).Start();
            Console.WriteLine("Terminology stand-in listening on http://127.0.0.1:{0}/", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // the listener was closed
                }
                try
                {
                    Answer(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    Send(context.Response, 500, new XElement("error", e.Message));
                }
                context.Response.Close();
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            var key = request.Headers["TaaS-User-Key"];
            var user = _data.Element("users").Elements().FirstOrDefault(u => (string)u.Attribute("key") == key);
            var path = request.Url.AbsolutePath.Trim('/');
            string error = null;
            if (!HasAccount(request.Headers["Authorization"]))
                error = "Unknown username or password";
            else if (key != null && user == null)
                error = "Unknown user key";
            else if (path == "info" && user == null)
                error = "A user key is required";

            response.Headers["TaaS-Authorization-Level"] = user != null ? "user" : "application";
            response.Headers["TaaS-Authorization-Status"] = error == null ? "ok" : "refused";
            if (error != null)
            {
                response.Headers["TaaS-Authorization-Error"] = error;
                Send(response, 401, null);
                return;
            }

            var query = request.QueryString;
            switch (request.HttpMethod + " " + path)
            {
                case "GET domains":
                case "GET languages":
                    Send(response, 200, _data.Element(path));
                    break;
                case "GET collections":
                    var langs = query.GetValues("lang") ?? new string[0];
                    Send(response, 200, new XElement("collections", Search(query, key)
                        .Where(c => langs.All(lang => c.Elements("termEntry").Any(entry => Terms(entry, lang).Any())))
                        .Select(c => Describe(c, key))));
                    break;
                case "POST extraction":
                    string segment;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                        segment = reader.ReadToEnd();
                    Send(response, 200, Extract(query, key, segment));
                    break;
                case "GET info":
                    Send(response, 200, new XElement("info",
                        new XElement("user", user.Elements().Where(e => e.Name != "messages")),
                        user.Element("messages")));
                    break;
                default:
                    Send(response, 404, null);
                    break;
            }
        }

        private bool HasAccount(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic "))
                return false;
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2);
            return pair.Length == 2 && _data.Element("accounts").Elements()
                .Any(a => (string)a.Attribute("username") == pair[0] && (string)a.Attribute("password") == pair[1]);
        }

        private static string Belonging(XElement collection, string key)
        {
            if (key != null && (string)collection.Attribute("owner") == key)
                return "owned";
            return collection.Elements("shared").Any(s => s.Value == key) ? "shared" : "other";
        }

        /// <summary>
        /// The codes of TaasService.GetCollectionTypes: 1 term bank, 2 others' public, 3 the user's own and shared.
        /// </summary>
        private static int TypeCode(XElement collection, string key)
        {
            if ((string)collection.Attribute("type") == "etb")
                return 1;
            return Belonging(collection, key) == "other" ? 2 : 3;
        }

        /// <summary>
        /// The collections the caller may see, narrowed by the domain, collection and type parameters that are given.
        /// </summary>
        private IEnumerable<XElement> Search(NameValueCollection query, string key)
        {
            var types = query.GetValues("type");
            return _data.Element("collections").Elements()
                .Where(c => (string)c.Attribute("type") != "private" || Belonging(c, key) != "other")
                .Where(c => query["domain"] == null || c.Elements("domain").Any(d => d.Value == query["domain"]))
                .Where(c => query["collection"] == null || (string)c.Attribute("id") == query["collection"])
                .Where(c => types == null || types.Contains(TypeCode(c, key).ToString()));
        }

        private static IEnumerable<string> Terms(XElement entry, string lang)
        {
            return entry.Elements("langSet")
                .Where(langSet => (string)langSet.Attribute(XNamespace.Xml + "lang") == lang)
                .SelectMany(langSet => langSet.Descendants("term"))
                .Select(term => term.Value.Trim());
        }

        private static XElement Describe(XElement collection, string key)
        {
            var entries = collection.Elements("termEntry");
            return new XElement("collection",
                new XElement("id", (string)collection.Attribute("id")),
                collection.Element("name"),
                collection.Element("description"),
                new XElement("type", (string)collection.Attribute("type")),
                new XElement("belonging", Belonging(collection, key)),
                new XElement("languages", entries.Descendants("langSet")
                    .Select(langSet => (string)langSet.Attribute(XNamespace.Xml + "lang")).Distinct()
                    .Select(lang => new XElement("language",
                        new XElement("id", lang),
                        new XElement("count", entries.Count(entry => Terms(entry, lang).Any()))))),
                new XElement("domains", collection.Elements("domain")
                    .Select(domain => new XElement("domain", new XElement("id", domain.Value)))));
        }

        /// <summary>
        /// Wraps each whole-word, case-insensitive occurrence of a source term in the segment, longer
        /// terms first and without overlaps, and returns the matched entries as stored.
        /// </summary>
        private XElement Extract(NameValueCollection query, string key, string segment)
        {
            var entries = Search(query, key).SelectMany(c => c.Elements("termEntry")).ToList();
            var idsByTerm = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in entries)
            {
                foreach (var term in Terms(entry, query["sourceLang"]).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    if (!idsByTerm.ContainsKey(term))
                        idsByTerm[term] = new List<string>();
                    idsByTerm[term].Add((string)entry.Attribute("id"));
                }
            }

            var matchedIds = new HashSet<string>();
            var text = segment;
            if (idsByTerm.Count > 0)
            {
                var pattern = @"\b(?:" + string.Join("|", idsByTerm.Keys.OrderByDescending(t => t.Length).Select(Regex.Escape)) + @")\b";
                text = Regex.Replace(segment, pattern, match =>
                {
                    var ids = idsByTerm[match.Value];
                    matchedIds.UnionWith(ids);
                    return "<TENAME ID=\"" + string.Join(",", ids) + "\">" + match.Value + "</TENAME>";
                }, RegexOptions.IgnoreCase);
            }
            var terms = new XElement("martif", new XElement("text", new XElement("body",
                entries.Where(entry => matchedIds.Contains((string)entry.Attribute("id"))))));
            return new XElement("extraction", new XElement("text", text), new XElement("terms", terms.ToString()));
        }

        private static void Send(HttpListenerResponse response, int status, XElement answer)
        {
            response.StatusCode = status;
            if (answer == null)
                return;
            var bytes = Encoding.UTF8.GetBytes(answer.ToString());
            response.ContentType = "application/xml; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
