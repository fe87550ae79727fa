// Stand-in for the OroCommerce store: a small HTTP server over one JSON data file, loaded fresh at
// each start. Every answer is computed from that data, and changes are kept in memory.
// - Relay: GET|PATCH /index.php?url=<encoded address>; the part after /admin/api/ is a JSON:API path.
//   It answers 200 with a compact {"data":...} or {"errors":[...]} document.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OroStore
{
    public class StoreServer : IDisposable
    {
        private const string API_PATH = "/admin/api/";
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;

        public StoreServer(string dataPath)
        {
            _data = JObject.Parse(File.ReadAllText(dataPath));
        }

        public void Start(int port)
        {
            // The * prefix takes requests whose Host is another name, as a relay's are.
            _listener.Prefixes.Add($"http://*:{port}/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            int status = 200;
            JToken answer;
            try
            {
                answer = request.Url.AbsolutePath == "/index.php"
                    ? Relay(request.HttpMethod, HttpUtility.ParseQueryString(request.Url.Query)["url"], body)
                    : Error("404", "Not Found", $"No route for {request.HttpMethod} {request.Url.AbsolutePath}.", out status);
            }
            catch (Exception ex)
            {
                answer = Error("500", "Internal Server Error", ex.Message, out status);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        #region Relay (JSON:API)
        private JToken Relay(string method, string url, string body)
        {
            string api = url.Substring(url.IndexOf(API_PATH, StringComparison.Ordinal) + API_PATH.Length);
            string[] pathAndQuery = api.Split(new[] { '?' }, 2);
            string[] path = pathAndQuery[0].Split('/');
            string type = path[0];
            if (Records(type) == null)
            {
                return Error("404", "resource not found", $"The resource type '{type}' is not known.");
            }
            if (path.Length == 1 && method == "GET")
            {
                var query = HttpUtility.ParseQueryString(pathAndQuery.Length > 1 ? pathAndQuery[1] : string.Empty);
                return new JObject { ["data"] = new JArray(Query(type, query).Select(r => Document(type, r))) };
            }
            JObject record = Find(type, path[1]);
            if (record == null)
            {
                return Error("404", "not found exception", $"The {type} record with id [{path[1]}] does not exist.");
            }
            if (method == "PATCH")
            {
                JToken error = Patch(record, (JObject)JObject.Parse(body)["data"]);
                if (error != null) return error;
            }
            return new JObject { ["data"] = Document(type, record) };
        }

        /// <summary>filter[name]=value matches an attribute or a to-one relationship's id.</summary>
        private IEnumerable<JObject> Query(string type, NameValueCollection query)
        {
            IEnumerable<JObject> result = Records(type).Cast<JObject>();
            foreach (string key in query.AllKeys.Where(k => k.StartsWith("filter[")))
            {
                string name = key.Substring(7, key.Length - 8);
                string value = query[key];
                result = result.Where(r => Matches(r, name, value));
            }
            if (query["sort"] == "id")
            {
                result = result.OrderBy(r => (int)r["id"]);
            }
            int size = int.Parse(query["page[size]"] ?? "10");
            int number = int.Parse(query["page[number]"] ?? "1");
            return result.Skip((number - 1) * size).Take(size).ToList();
        }

        private static bool Matches(JObject record, string name, string value)
        {
            JToken attribute = record["attributes"]?[name];
            if (attribute != null)
            {
                return string.Equals((string)attribute, value, StringComparison.OrdinalIgnoreCase);
            }
            JToken related = record["relationships"]?[name]?["data"];
            return related is JObject && (string)related["id"] == value;
        }

        /// <summary>Merges attributes and relationships; refuses a relationship to a missing record.</summary>
        private JToken Patch(JObject record, JObject changes)
        {
            foreach (JProperty relationship in (changes["relationships"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                if (relationship.Value["data"] is JObject target && Find((string)target["type"], (string)target["id"]) == null)
                {
                    return Error("400", "form constraint", $"The {relationship.Name} [{target["id"]}] does not exist.");
                }
            }
            Merge(record, "attributes", changes["attributes"] as JObject);
            Merge(record, "relationships", changes["relationships"] as JObject);
            return null;
        }

        private static JObject Document(string type, JObject record)
        {
            return new JObject
            {
                ["type"] = type,
                ["id"] = record["id"],
                ["attributes"] = record["attributes"] ?? new JObject(),
                ["relationships"] = record["relationships"] ?? new JObject()
            };
        }
        #endregion

        private JArray Records(string type)
        {
            return _data[type] as JArray;
        }

        private JObject Find(string type, string id)
        {
            return Records(type)?.Cast<JObject>().FirstOrDefault(r => (string)r["id"] == id);
        }

        private static void Merge(JObject record, string member, JObject changes)
        {
            if (changes == null) return;
            if (!(record[member] is JObject target))
            {
                record[member] = target = new JObject();
            }
            foreach (JProperty change in changes.Properties())
            {
                target[change.Name] = change.Value;
            }
        }

        private static JObject Error(string status, string title, string detail)
        {
            return new JObject { ["errors"] = new JArray(new JObject { ["status"] = status, ["title"] = title, ["detail"] = detail }) };
        }

        private static JObject Error(string status, string title, string detail, out int httpStatus)
        {
            httpStatus = int.Parse(status);
            return new JObject { ["status"] = status, ["title"] = title, ["detail"] = detail };
        }
    }
}
