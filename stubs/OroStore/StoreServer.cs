// Stand-in for the OroCommerce store: a small HTTP server over one JSON data file, loaded fresh at
// each start. Every answer is computed from that data, and changes are kept in memory.
// - Relay: GET|PATCH /index.php?url=<encoded address>; the part after /admin/api/ is a JSON:API path.
//   It answers 200 with a compact {"data":...} or {"errors":[...]} document.
// - REST at the connection string's address: the sign-in token, then, for a bearer of a token, the
//   customers search, a customer by id, the customer attribute metadata, POST /customers,
//   PUT /customers/{id} and PUT /orders/{id}.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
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
        private readonly HashSet<string> _tokens = new HashSet<string>();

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
                    : Rest(request.HttpMethod, request.Url, request.Headers["Authorization"], body, out status);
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
                // Only filter, sort and page parameters are read here; include and fields[...] are
                // ignored, so no related resources or sparse fieldsets come back, unlike the
                // JSON:API that OroCommerce serves.
                var query = HttpUtility.ParseQueryString(pathAndQuery.Length > 1 ? pathAndQuery[1] : string.Empty);
                return new JObject { ["data"] = new JArray(Query(type, query).Select(r => Document(type, r))) };
            }
            JObject record = Find(type, path[1]);
            if (record == null)
            {
                return Error("404", "not found exception", $"The {type} record with id [{path[1]}] does not exist.");
            }
            // Any method other than GET and PATCH on a single record, DELETE among them, just
            // returns the record unchanged, where JSON:API would delete it. A POST to a collection
            // reaches path[1] and ends as a 500 answer rather than creating a record.
            if (method == "PATCH")
            {
                // The type and id inside the body's data are not compared with the address,
                // whereas JSON:API answers a mismatch with 409 Conflict.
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
            // Only sort=id, ascending, is honoured. A leading minus, another field or a list of
            // fields leaves the records in file order, whereas JSON:API sorts by each named field.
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

        #region REST
        private JToken Rest(string method, Uri url, string authorization, string body, out int status)
        {
            status = 200;
            string route = $"{method} {url.AbsolutePath}";
            string[] path = url.AbsolutePath.Trim('/').Split('/');
            if (route == "POST /rest/V1/integration/admin/token")
            {
                JObject login = JObject.Parse(body);
                JToken user = _data["integrationUser"];
                if ((string)login["username"] == (string)user["username"] && (string)login["password"] == (string)user["password"])
                {
                    string token = Guid.NewGuid().ToString("N");
                    _tokens.Add(token);
                    return token;
                }
                return Error("401", "Unauthorized", "The account sign-in was incorrect.", out status);
            }
            if (authorization == null || !authorization.StartsWith("Bearer ") || !_tokens.Contains(authorization.Substring(7)))
            {
                return Error("401", "Unauthorized", "The consumer isn't authorized to access this resource.", out status);
            }
            if (route == "GET /rest/V1/customers/search")
            {
                var items = Search(Records("customers").Cast<JObject>().Select(RestForm), HttpUtility.ParseQueryString(url.Query)).ToList();
                return new JObject { ["items"] = new JArray(items), ["total_count"] = items.Count };
            }
            if (route == "GET /rest/V1/attributeMetadata/customer")
            {
                return _data["customerAttributeMetadata"];
            }
            if (route == "POST /customers")
            {
                JObject attributes = Unwrap(body);
                attributes.Remove("id");
                var record = new JObject { ["id"] = (Records("customers").Max(r => (int)r["id"]) + 1).ToString(), ["attributes"] = attributes };
                Records("customers").Add(record);
                return RestForm(record);
            }
            bool byId = (method == "GET" && path.Length == 4 && route.StartsWith("GET /rest/V1/customers/"))
                || (method == "PUT" && path.Length == 2 && (path[0] == "customers" || path[0] == "orders"));
            JObject found = byId ? Find(path[path.Length - 2], path[path.Length - 1]) : null;
            if (found == null)
            {
                return Error("404", "Not Found", $"No record for {route}.", out status);
            }
            if (method == "PUT")
            {
                JObject changes = Unwrap(body);
                changes.Remove("id");
                Merge(found, "attributes", changes);
            }
            return RestForm(found);
        }

        /// <summary>
        /// searchCriteria[filter_groups][g][filters][f][field|condition_type|value]: every group must
        /// hold a filter that the item meets.
        /// </summary>
        private static IEnumerable<JObject> Search(IEnumerable<JObject> items, NameValueCollection query)
        {
            var pattern = new Regex(@"^searchCriteria\[filter_groups\]\[(\d+)\]\[filters\]\[(\d+)\]\[(\w+)\]$");
            var groups = query.AllKeys.Select(k => pattern.Match(k)).Where(m => m.Success)
                .GroupBy(m => m.Groups[1].Value)
                .Select(g => g.GroupBy(m => m.Groups[2].Value)
                    .Select(f => f.ToDictionary(m => m.Groups[3].Value, m => query[m.Value])).ToList())
                .ToList();
            return items.Where(item => groups.All(filters => filters.Any(f => Meets(item, f["field"], f["condition_type"], f["value"]))));
        }

        private static bool Meets(JObject item, string field, string condition, string value)
        {
            string actual = (string)item[field];
            if (actual == null) return false;
            int order = decimal.TryParse(actual, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal a)
                && decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal b)
                ? a.CompareTo(b)
                : string.Compare(actual, value, StringComparison.OrdinalIgnoreCase);
            switch (condition ?? "eq")
            {
                case "eq": return order == 0;
                case "neq": return order != 0;
                case "gt": return order > 0;
                case "gteq": return order >= 0;
                case "lt": return order < 0;
                case "lteq": return order <= 0;
                default: throw new ArgumentException($"Unknown condition_type '{condition}'.");
            }
        }

        /// <summary>A record as REST shows it: its attributes, with its id as a number.</summary>
        private static JObject RestForm(JObject record)
        {
            var item = new JObject { ["id"] = (int)record["id"] };
            item.Merge(record["attributes"]);
            return item;
        }

        /// <summary>A body as JsonWrap shapes it, { "wrapper": { ... } }, gives the inner object.</summary>
        private static JObject Unwrap(string body)
        {
            JObject json = JObject.Parse(body);
            return json.Count == 1 && json.First is JProperty wrapper && wrapper.Value is JObject inner ? inner : json;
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
            return new JObject { ["errors"] = new JArray(Error(status, title, detail, out _)) };
        }

        private static JObject Error(string status, string title, string detail, out int httpStatus)
        {
            httpStatus = int.Parse(status);
            return new JObject { ["status"] = status, ["title"] = title, ["detail"] = detail };
        }
    }
}
