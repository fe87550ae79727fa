/*
 * Reads customers, products and sales orders from an online store and turns them into XML record
 * documents; it also sends customer and order updates back. Construction logs in through RestSharp
 * against the given base URL and keeps the returned token. GetData, PostData, PutData and Get send
 * that token, and all but Get check the reply in HandleRestResponse. Order, product and
 * related-record reads take a second path: GetUrl URL-encodes a configured store API address into
 * a relay address, and JsonGet or JsonPatch exchange JSON:API documents with HttpWebRequest.
 * GetKeyValuePairs, WriteJsonString and JsonWrap build request bodies from transaction fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.IO;

using ObviNo.Connectors45.OroCommerce.Entities;
using ObviNo.Connectors45.OroCommerce.Entities.Customers;
using ObviNo.Connectors45.OroCommerce.Entities.Customers.AttributeMetadata;
using ObviNo.Connectors45.OroCommerce.Entities.Products;
using ObviNo.Connectors45.OroCommerce.Entities.Sales;
using ObviNo.Connectors45.OroCommerce.Entities.Sales.Address;
using ObviNo.Connectors45.OroCommerce.Entities.Sales.Item;
using ObviNo.Connectors45.OroCommerce.Entities.Sales.Payment;
using ObviNo.Connectors45.OroCommerce.Entities.Users;

using Realisable.Data.Transform;
using Realisable.Utils;
using Realisable.Utils.DTO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using RestSharp;

namespace ObviNo.Connectors45.OroCommerce
{
    /// <summary>
    /// Each instance holds one logged-in session, and the constructor does the network login, so
    /// creating a Client costs a round trip and needs the login endpoint reachable.
    /// </summary>
    public class Client
    {
        /// <summary>
        /// Configuration key read by _urlProtocol; when it is present and converts to true, the
        /// relay and store addresses built here use https instead of http.
        /// </summary>
        private const string ORO_SSL_FLAG = @"ORO_SSL";
        private const string AUTH_HEADER = "Authorization";
        private const string AUTH_PREFIX = "Bearer ";
        private const string CONTENT_TYPE_HEADER = "Content-Type";
        private const string CONTENT_TYPE = "application/json";
        private const string CONTENT_LENGTH_HEADER = "Content-Length";
        /// <summary>
        /// The credentials are kept only so Login can build its body through BuildLoginToken.
        /// </summary>
        private string _username;
        private string _password;
        /// <summary>
        /// Token text from Login with its surrounding quotes removed, sent as a Bearer header by
        /// every RestSharp request method.
        /// </summary>
        private string _sessionId;
        /// <summary>
        /// Bound to the URL given at construction; only Login and the token-bearing methods use it,
        /// while JsonGet and JsonPatch build their own requests from GetUrl.
        /// </summary>
        private RestClient _client;
        private List<CustomerAttributeMetadata> _customerAttributes;
        /// <summary>
        /// Fetched on first read and then kept for the life of the Client, so the same instance
        /// does not see later changes to the store's customer attributes.
        /// </summary>
        private List<CustomerAttributeMetadata> CustomerAttributes
        {
            get
            {
                if (_customerAttributes == null)
                {
                    _customerAttributes = GetCustomerAttributes();
                }
                return _customerAttributes;
            }
        }
        /// <summary>
        /// Evaluated again on each access, so a configuration change affects later relay addresses;
        /// _url keeps whatever protocol it was first built with.
        /// </summary>
        private string _urlProtocol
        {
            get
            {
                string protocol = "http";
                if (ConfigurationUtil.HasConfigSetting(ORO_SSL_FLAG))
                {
                    if (Converter.ConvertTo<bool>(ConfigurationUtil.ConfigurationSetting(ORO_SSL_FLAG)))
                    {
                        protocol = "https";
                    }
                }
                return protocol;
            }
        }

        /// <summary>
        /// Ends in url= so that GetUrl can append the encoded store address as that query value.
        /// </summary>
        private string _proxyurl
        {
            get
            {
                // The relay is reached with the same protocol as the store, so the ORO_SSL setting
                // covers the whole way.
                return string.Format("{0}://proxy.example/index.php?url=", _urlProtocol);
            }
        }

        /// <summary>
        /// Built on first access and cached in __url; because the check is for an empty string, the
        /// protocol chosen at that moment stays for the instance's lifetime.
        /// </summary>
        private string _url
        {
            get
            {
                if (string.IsNullOrEmpty(__url))
                {
                    __url = string.Format("{0}://shop.example/admin/api/", _urlProtocol);
                }
                return __url;
            }
        } private string __url = string.Empty;


        #region Constructors
        /// <summary>
        /// Logs in at once; url becomes the RestSharp base address for the token login and the
        /// token-bearing requests.
        /// </summary>
        public Client(string url, string username, string password)
        {
            Init(url, username, password);
        }

        /// <summary>
        /// The connection string is held encrypted and is decrypted here to serve as the base URL;
        /// user and password are passed as held on the DTO.
        /// </summary>
        public Client(SystemConnectorDTO system)
        {
            Init(Encryption.DecryptString(system.ConnectionString), system.UserId, system.Password);
        }
        #endregion

        #region Init
        private void Init(string url, string username, string password)
        {
            // This is a process-wide setting, so it also applies to HttpWebRequest connections
            // made elsewhere in the application, including those made by JsonGet and JsonPatch.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            _client = new RestClient(url);
            _username = username;
            _password = password;
            // Login must come last, since it posts through _client and reads the credentials set
            // just above.
            Login();
        }

        /// <summary>
        /// Posts the credentials as JSON and keeps the response body as the token whatever the
        /// status code.
        /// </summary>
        private void Login()
        {
            var request = new RestRequest(@"/rest/V1/integration/admin/token", Method.POST);
            request.AddHeader(CONTENT_TYPE_HEADER, CONTENT_TYPE);
            // RestSharp uses a RequestBody parameter's name as its content type, which is why
            // CONTENT_TYPE fills the name slot.
            request.AddParameter(CONTENT_TYPE, BuildLoginToken(), ParameterType.RequestBody);

            IRestResponse response = _client.Execute(request);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                ClientError clientError = JsonConvert.DeserializeObject<ClientError>(response.Content);
                if (clientError != null)
                {
                }
            }
            // The token comes back as a JSON string, so all leading and trailing quote characters
            // are trimmed. Example: a body of "abc123" with quotes stores abc123.
            _sessionId = response.Content.TrimStart('"').TrimEnd('"');
        }
        #endregion

        #region XML Readers
        /// <summary>
        /// Builds a Customer records document with one record per customer, passing the store's
        /// customer attribute codes as the field list rather than the Customer type's properties.
        /// </summary>
        public string XmlDocumentCustomers()
        {
            TraceWriter.Write("XmlDocumentCustomers()");
            
            IManXmlDocument xd = new IManXmlDocument();
            XmlElement elementRecords = xd.NewRecordsElement("Customer");
            xd.AppendChild(elementRecords);

            var customers = GetCustomers();

            // With no customers, the attribute metadata is never fetched and the document holds
            // only the empty records element.
            if (customers.Count > 0)
            {
                TraceWriter.Write($"Found [{customers.Count}] Customers.");
                // Reads CustomerAttributes, which costs a metadata request the first time per
                // Client.
                var properties = GetCustomerAttributeCodes();
                foreach (var customer in customers)
                {
                    TraceWriter.Write($"Processing Customer [{customer.ID}]");

                    XmlElement elementRecord = xd.NewRecordElement();
                    xd.AppendFieldValueChildren(elementRecord, customer, properties);
                    elementRecords.AppendChild(elementRecord);
                }
            }

            return xd.OuterXml;
        }

        /// <summary>
        /// Unlike customers, products take their field list from the Product type's properties, and
        /// GetProducts reads only the first page of up to 10 products.
        /// </summary>
        public string XmlDocumentProducts()
        {
            TraceWriter.Write("XmlDocumentProducts()");

            IManXmlDocument xd = new IManXmlDocument();
            XmlElement elementRecords = xd.NewRecordsElement("Product");
            xd.AppendChild(elementRecords);

            var properties = Helper.GetProperties<Product>();
            foreach (var product in GetProducts())
            {
                XmlElement elementRecord = xd.NewRecordElement();
                xd.AppendFieldValueChildren(elementRecord, product, properties);
                elementRecords.AppendChild(elementRecord);
            }

            return xd.OuterXml;
        }

        /// <summary>
        /// Each order becomes one record holding its own fields and both addresses flattened in
        /// under the BillingAddress and ShippingAddress names, plus a nested SalesOrderItem records
        /// element holding the line items.
        /// </summary>
        public string XmlDocumentOrders(ReaderOptions readerOptions)
        {
            TraceWriter.Write($"XmlDocumentOrders() OrderStatus: [{readerOptions.OrderStatus}]");
            TraceWriter.Write($"XmlDocumentOrders() Order ID: [{readerOptions.OrderId}]");

            // All orders are fully fetched with items, customer, addresses and terms before any
            // XML is built, so an exception in any lookup yields no document at all.
            List<SalesOrder> orders = GetOrders(readerOptions);

            IManXmlDocument xd = new IManXmlDocument();
            XmlElement elementRecords = xd.NewRecordsElement("SalesOrder");
            xd.AppendChild(elementRecords);

            // Process Orders
            TraceWriter.Write($"Retrieved {orders.Count} orders");
            if (orders.Count > 0)
            {
                foreach (SalesOrder order in orders)
                {
                    // Sales Orders
                    var salesOrderFields = Helper.GetProperties<SalesOrder>();
                    var salesOrderAddressFields = Helper.GetProperties<SalesOrderAddress>();
                    var salesOrderItemFields = Helper.GetProperties<SalesOrderItem>();

                    TraceWriter.Write($"Processing Order [{order.ID}]");
                    // Sales Order
                    XmlElement salesOrderElement = xd.NewRecordElement();
                    xd.AppendFieldValueChildren(salesOrderElement, order, salesOrderFields);

                    // Billing Address
                    if (order.BillingAddress != null)
                    {
                        xd.AppendFieldValueChildren(salesOrderElement, order.BillingAddress, salesOrderAddressFields, null, @"BillingAddress");
                    }

                    // Shipping Address
                    if (order.ShippingAddress != null)
                    {
                        xd.AppendFieldValueChildren(salesOrderElement, order.ShippingAddress, salesOrderAddressFields, null, @"ShippingAddress");
                    }

                    // The items container is created for every order, even when LineItems is null,
                    // so each order record carries a SalesOrderItem element, possibly empty.
                    XmlElement orderItemsElement = xd.NewRecordsElement("SalesOrderItem");
                    salesOrderElement.AppendChild(orderItemsElement);

                    // Order Items
                    if (order.LineItems != null)
                    {
                        // Sorting by ID fixes the item order in the output whatever order the
                        // array holds.
                        foreach (SalesOrderItem itemInfo in order.LineItems.OrderBy(l => l.ID))
                        {
                            XmlElement salesOrderItemElement = xd.NewRecordElement();
                            xd.AppendFieldValueChildren(salesOrderItemElement, itemInfo, salesOrderItemFields);
                            orderItemsElement.AppendChild(salesOrderItemElement);
                        }
                    }
                    elementRecords.AppendChild(salesOrderElement);
                }
            }

            return xd.OuterXml;
        }

        /// <summary>
        /// Describes the SalesOrder schema rather than data: a MetaData root holding a DataType, a
        /// SalesOrder record type with its own fields and both address field sets, and a nested
        /// SalesOrderItem record type, matching the layout XmlDocumentOrders writes.
        /// </summary>
        public string XmlDocumentSource()
        {
            TraceWriter.Write("XmlDocumentSource()");
            var salesOrderFields = Helper.GetProperties<SalesOrder>();
            var salesOrderAddressFields = Helper.GetProperties<SalesOrderAddress>();
            var salesOrderItemFields = Helper.GetProperties<SalesOrderItem>();
            
            IManXmlDocument xd = new IManXmlDocument();

            // MetaData
            XmlElement elementMetaData = xd.NewElement("MetaData", "", "", "", null);
            xd.AppendChild(elementMetaData);

            // Data Type
            XmlElement elementSalesOrderDataType = xd.NewElement("DataType", "SalesOrder", "", "", null);
            elementMetaData.AppendChild(elementSalesOrderDataType);

            // SalesOrder Type
            XmlElement elementSalesOrderRecordType = xd.NewRecordElement("SalesOrder");
            elementSalesOrderDataType.AppendChild(elementSalesOrderRecordType);

            // The nested items and the address objects are kept out of the order's flat field list
            // because the addresses are added under their own names below and the items get their
            // own record type; both spellings of the items name are listed.
            string[] salesOrderExclusions = new string[] { "lineItems","LineItems", "billingAddress", "shippingAddress" };
            xd.AppendFieldTypeChildren(elementSalesOrderRecordType, salesOrderFields, salesOrderExclusions);
            xd.AppendFieldTypeChildren(elementSalesOrderRecordType, salesOrderAddressFields, null, "BillingAddress");
            xd.AppendFieldTypeChildren(elementSalesOrderRecordType, salesOrderAddressFields, null, "ShippingAddress");

            // SalesOrderItem Type
            XmlElement elementSalesOrderItemRecordType = xd.NewRecordElement("SalesOrderItem");
            elementSalesOrderRecordType.AppendChild(elementSalesOrderItemRecordType);
            xd.AppendFieldTypeChildren(elementSalesOrderItemRecordType, salesOrderItemFields);

            return xd.OuterXml;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns a collection of JsonProperty name to Property name field name
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Hashtable GetJsonPropertyFieldTypes(Type type)
        {
            Hashtable retVal = new Hashtable();
            PropertyInfo[] props = type.GetProperties();
            foreach (PropertyInfo prop in props)
            {
                IEnumerable<JsonPropertyAttribute> attrs = prop.GetCustomAttributes(typeof(JsonPropertyAttribute), false).Cast<JsonPropertyAttribute>();
                if (attrs.Count() == 1)
                {
                    JsonValue jsonValue = new JsonValue()
                    {
                        Value = attrs.Single().PropertyName,
                        Type = prop.PropertyType
                    };
                    retVal.Add(prop.Name, jsonValue);
                }
            }
            return retVal;
        }

        #region Data Request Methods
        /// <summary>
        /// Sends the bearer token and returns the body text without checking the status code,
        /// unlike GetData, which throws on anything but 200.
        /// </summary>
        public string Get(string endpoint)
        {
            var request = new RestRequest(endpoint);
            request.Method = Method.GET;
            request.AddHeader(AUTH_HEADER, AUTH_PREFIX + _sessionId);

            IRestResponse response = _client.Execute(request);
            return response.Content;
        }

        /// <summary>
        /// Processes a data Get request.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="endpoint"></param>
        /// <returns></returns>
        private ClientResponse<T> GetData<T>(string endpoint) where T : new()
        {
            TraceWriter.Write($"GetData({endpoint})");
            var request = new RestRequest(endpoint);
            request.AddHeader(AUTH_HEADER, AUTH_PREFIX + _sessionId);

            // The endpoint is relative to the RestSharp base URL, not the relay address from
            // GetUrl; any status other than 200 makes HandleRestResponse throw.
            var restResponse = RestGet<T>(request);
            return HandleRestResponse<T>(restResponse);
        }

        /// <summary>
        /// Posts JSON with the bearer token; only a 200 reply returns, and any other status throws
        /// in HandleRestResponse.
        /// </summary>
        private ClientResponse<T> PostData<T>(string endpoint, string json) where T : new()
        {
            var request = new RestRequest(endpoint);
            request.AddHeader(CONTENT_TYPE_HEADER, CONTENT_TYPE);
            request.AddHeader(AUTH_HEADER, AUTH_PREFIX + _sessionId);
            request.AddParameter(CONTENT_TYPE, json, ParameterType.RequestBody);

            var restResponse = RestPost<T>(request);
            return HandleRestResponse<T>(restResponse);
        }

        /// <summary>
        /// Handles the Magento API Put request.  
        /// The Put request does not return data, just a 200 response.
        /// If there is an error the error is thrown as an Exception.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="endpoint"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        private ClientResponse<T> PutData<T>(string endpoint, string json) where T : new()
        {
            var request = new RestRequest(endpoint);
            request.Method = Method.PUT;
            request.AddHeader(CONTENT_TYPE_HEADER, CONTENT_TYPE);
            request.AddHeader(AUTH_HEADER, AUTH_PREFIX + _sessionId);
            request.AddParameter(CONTENT_TYPE, json, ParameterType.RequestBody);

            // Executes directly because the method is already set above, which is the only thing
            // RestPut would add.
            IRestResponse<T> restResponse = _client.Execute<T>(request);
            return HandleRestResponse<T>(restResponse);
        }


        /// <summary>
        /// These helpers set the method on the caller's request object itself before executing it.
        /// </summary>
        private IRestResponse<T> RestGet<T>(IRestRequest request) where T : new()
        {
            request.Method = Method.GET;
            return _client.Execute<T>(request);
        }

        private IRestResponse<T> RestPost<T>(IRestRequest request) where T : new()
        {
            request.Method = Method.POST;
            return _client.Execute<T>(request);
        }

        private IRestResponse<T> RestPut<T>(IRestRequest request) where T : new()
        {
            request.Method = Method.PUT;
            return _client.Execute<T>(request);
        }

        /// <summary>
        /// Copies the typed data and raw body into a ClientResponse, then checks the status. On 200
        /// the body is deserialized as T, and a JSON serialization error is logged and rethrown.
        /// Any other status records a ClientError holding the numeric status and body, which then
        /// makes the method throw a generic exception. Example: a 401 reply sets Status "401" and
        /// throws, so only a 200 reaches the return.
        /// </summary>
        private ClientResponse<T> HandleRestResponse<T>(IRestResponse<T> restResponse)
        {
            ClientResponse<T> magentoResponse = new ClientResponse<T>();
            if (restResponse != null)
            {
                magentoResponse.RestResponse = restResponse;

                if (restResponse.Data != null)
                {
                    magentoResponse.Data = restResponse.Data;
                }
                if (!string.IsNullOrEmpty(restResponse.Content))
                {
                    magentoResponse.Content = restResponse.Content;
                }
            }
            if (restResponse.StatusCode == HttpStatusCode.OK)
            {
                try
                {
                    // Here the result serves only as a check that the body parses as T; callers
                    // deserialize Content themselves.
                    DeserializeJsonResponse<T>(magentoResponse.Content);
                }
                catch (JsonSerializationException jse)
                {
                    TraceWriter.WriteException(jse);
                    throw;
                }
            }
            else
            {
                // Casting the enum gives the numeric code, so NotFound becomes "404".
                magentoResponse.ResponseError = new ClientError() { Status = ((int)restResponse.StatusCode).ToString(), Detail = restResponse.Content };
            }
            if (magentoResponse.ResponseError != null)
            {   // There was an error with the request.
                throw new Exception("Unknown response from Magento.");
            }
            return magentoResponse;
        }

        /// <summary>
        /// Deserializes the JSON response content to the requested type.
        /// </summary>
        /// <param name="jsonResponse"></param>
        /// <returns></returns>
        private T DeserializeJsonResponse<T>(string jsonResponse)
        {
            try
            { 
                return JsonConvert.DeserializeObject<T>(jsonResponse);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region CustomerAttributes
        /// <summary>
        /// Each call goes to the store and returns a fresh list; CustomerAttributes holds the
        /// cached copy.
        /// </summary>
        public List<CustomerAttributeMetadata> GetCustomerAttributes()
        {
            string entityType = "customer";
            string endpoint = $"/rest/V1/attributeMetadata/{entityType}";
            ClientResponse<List<CustomerAttributeMetadata>> entityResponse = GetData<List<CustomerAttributeMetadata>>(endpoint);
            return DeserializeJsonResponse<List<CustomerAttributeMetadata>>(entityResponse.Content);
        }

        /// <summary>
        /// Goes through CustomerAttributes, so only the first call per Client makes a request; the
        /// codes keep the order of the metadata response.
        /// </summary>
        public List<string> GetCustomerAttributeCodes()
        {
            List<string> retVal = new List<string>();
            foreach (CustomerAttributeMetadata cAttrib in CustomerAttributes)
            {
                retVal.Add(cAttrib.AttributeCode);
            }
            return retVal;
        }
        #endregion

        #region Workflow Values
        /// <summary>
        /// Turns transaction fields into JSON key/value fragments for a request body. A field is
        /// written only when the transaction has it, it is set, its value is non-empty, and T has a
        /// property of exactly that name with a JsonProperty attribute; the JSON name becomes the
        /// key. Example: with LastName mapped to lastname and set to Smith, the list gains
        /// "lastname":"Smith". Null fields give an empty list.
        /// </summary>
        public static List<string> GetKeyValuePairs<T>(Transaction transaction, IList<string> fields)
        {
            List<string> keyValuePairs = new List<string>();

            Hashtable jsonProperties = GetJsonPropertyFieldTypes(typeof(T));

            if (fields != null)
            {
                foreach (string field in fields)
                {
                    // Field names are matched to C# property names, not JSON names, and the
                    // Hashtable compares keys case-sensitively.
                    if ((transaction.HasField(field)) && (transaction.IsFieldSet(field)) && jsonProperties.ContainsKey(field))
                    {
                        string val = transaction.GetValue<string>(field);
                        if (!string.IsNullOrEmpty(val))
                        {
                            JsonValue jv = (JsonValue)jsonProperties[field];
                            keyValuePairs.Add(WriteJsonString(jv.Value, val, jv.Type));
                        }
                    }
                }
            }

            return keyValuePairs;
        }

        /// <summary>
        /// Formatss a Key/Value pair for a JSON Post
        /// String format: "key":"value"
        /// int format: "key":123
        /// bool format: "key":[true|false]
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string WriteJsonString(string field, string value, Type type)
        {
            // Unwrapping Nullable makes bool? properties take the boolean branch too.
            if ((Nullable.GetUnderlyingType(type) ?? type) == typeof(Boolean))
            {   // bool needs to change from 'True' to 'true' otherwise it will be formatttted like a string
                bool b;
                if (Boolean.TryParse(value, out b))
                {
                    return $"\"{field}\":{b.ToString().ToLowerInvariant()}";
                }
                else
                {
                    throw new ArgumentOutOfRangeException($"Value in field '{field}' cannot be converted to a boolean value.");
                }
            }
            // else it's a [string|integer], written as an escaped JSON string
            return $"\"{field}\":{JsonConvert.ToString(value)}";
        }

        /// <summary>
        /// Joins the fragments into one object. Example: the fragments "a":1 and "b":"x" give {
        /// "a":1, "b":"x" }, and with wrapper w the result becomes { "w": { "a":1, "b":"x" } }. An
        /// empty list gives an object with nothing inside.
        /// </summary>
        public static string JsonWrap(IList<string> keyValuePairs, string wrapper = "")
        {
            string retVal = $"{{ {string.Join(", ", keyValuePairs.ToArray())} }}";
            if (wrapper == "")
            {   // no additional wrapper required just the json kvp's enclosed in {}
                return retVal;
            }
            // If a wrapper needs to be added return this format instead
            // { "wrapper": { "key1": "value1", "key2", "value2" } } 
            return JsonWrap(wrapper, retVal);
        }

        /// <summary>
        /// The wrapper name goes in without escaping, so it must already be a plain JSON key.
        /// </summary>
        private static string JsonWrap(string wrapper, string json)
        {
            return "{ \"" + wrapper + "\": " + json + " }";
        }
        #endregion

        #region Customer
        /// <summary>
        /// Searches customers over the token path with a single store_id greater-or-equal-0 filter,
        /// which SearchCriteria renders as text in the query string; a null result or null items
        /// give an empty list.
        /// </summary>
        public List<Customer> GetCustomers()
        {
            List<Customer> retVal = new List<Customer>();
            
            string endpoint = $@"/rest/V1/customers/search?{new SearchCriteria(new FrameworkFilter() { field="store_id", condition_type="gteq", value="0"})}";
            ClientResponse<OroList<Customer>> wrapper = GetData<OroList<Customer>>(endpoint);
            OroList<Customer> wresp = DeserializeJsonResponse<OroList<Customer>>(wrapper.Content);
            if (wresp != null)
            {
                if (wresp.items != null)
                {
                    foreach (Customer customer in wresp.items )
                    {
                        retVal.Add(customer);
                    }
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// A status other than 200 throws inside GetData rather than returning null.
        /// </summary>
        public Customer GetCustomerById(int id)
        {
            TraceWriter.Write($"GetCustomerById({id})");

            string endpoint = $@"/rest/V1/customers/{id}";
            ClientResponse<Customer> cresp = this.GetData<Customer>(endpoint);
            return DeserializeJsonResponse<Customer>(cresp.Content);
        }

        /// <summary>
        /// Posts the caller's JSON unchanged; a reply other than 200 throws before the body is
        /// deserialized.
        /// </summary>
        public Customer CreateCustomer(string json)
        {
            ClientResponse<Customer> cresp = PostData<Customer>(@"/customers", json);
            return DeserializeJsonResponse<Customer>(cresp.Content);
        }

        /// <summary>
        /// Serializes the whole customer and nests it under a customer key, giving { "customer":
        /// {...} }, then sends it by the customer's ID.
        /// </summary>
        public void UpdateCustomer(Customer customer)
        {
            // Build Json
            string json = JsonWrap("customer", JsonConvert.SerializeObject(customer));

            UpdateCustomer(customer.ID, json);
        }

        /// <summary>
        /// The reply body is not used; success means a 200, and anything else throws in
        /// HandleRestResponse.
        /// </summary>
        public void UpdateCustomer(int id, string json)
        {
            string endpoint = $@"/customers/{id}";
            PutData<Customer>(endpoint, json);
        }
        #endregion

        #region Sales Orders
        /// <summary>
        /// Like UpdateCustomer, this returns nothing and relies on HandleRestResponse throwing on
        /// any status other than 200.
        /// </summary>
        public void UpdateOrder(int id, string json)
        {
            this.PutData<SalesOrder>($@"/orders/{id}", json);

        }

        /// <summary>
        /// Chooses which orders to read. A numeric OrderId fetches only that order; otherwise a
        /// non-empty OrderStatus filters by status; otherwise the open status is used. Example:
        /// OrderId "12" returns a list holding order 12, or an empty list, while OrderId "abc"
        /// falls through to the status rules.
        /// </summary>
        public List<SalesOrder> GetOrders(ReaderOptions readerOptions)
        {
            TraceWriter.Write($"GetOrders() OrderStatus: [{readerOptions.OrderStatus}]");
            TraceWriter.Write($"GetOrders() Order ID: [{readerOptions.OrderId}]");
            if (readerOptions == null)
            {
                throw new ArgumentNullException("ReaderOptions is null.");
            }
            List<SalesOrder> retVal = new List<SalesOrder>();
            
            //---------------------------------------------------------------------------------------------------
            int specificOrderId = 0;
            // TryParse fails on non-numeric text, so such an ID is treated as if no ID was given
            // rather than raising an error.
            if (!string.IsNullOrEmpty(readerOptions.OrderId) && Int32.TryParse(readerOptions.OrderId, out specificOrderId))
            {   
                TraceWriter.Write($"Specific order requested: ID ({readerOptions.OrderId})");
                SalesOrder so = GetOrder(readerOptions.OrderId);
                if (so != null)
                {
                    retVal.Add(so);
                }
                return retVal;
            }

            //---------------------------------------------------------------------------------------------------
            if (!string.IsNullOrEmpty(readerOptions.OrderStatus))
            {
                TraceWriter.Write($"Orders by status: [{readerOptions.OrderStatus}]");
                TraceWriter.Write($"OrderStatus : {readerOptions.OrderStatus}");
                return GetOrdersByStatus(readerOptions);
            }
            //---------------------------------------------------------------------------------------------------
            TraceWriter.Write("Options not set.  Returning all orders");
            // The default is written into the caller's options, so the caller sees OrderStatus as
            // open afterwards.
            readerOptions.OrderStatus = "open";
            return GetOrdersByStatus(readerOptions);
        }

        /// <summary>
        /// The status is lowercased before it goes into the filter. Only the first page of up to 10
        /// orders sorted by id is read, and orders flagged as needing review are left out.
        /// </summary>
        public List<SalesOrder> GetOrdersByStatus(ReaderOptions readerOptions)
        {
            TraceWriter.Write($"GetOrdersByStatus() [{readerOptions.OrderStatus}]");            
            string status = readerOptions.OrderStatus;
            if (string.IsNullOrEmpty(status))
            {
            }
            else
            {
                status = status.ToLower();
            }

            //---------------------------------------------------------------------------------------------------
            string url = GetUrl($"orders?filter[internalStatus]={status}&filter[reviewRequired]=false&page[number]=1&page[size]=10&sort=id");
            TraceWriter.Write($"URL: " + url);
            return GetOrderBatch(url);
        }

        /// <summary>
        /// Same query as GetOrdersByStatus without the status filter, so it is also limited to the
        /// first 10 orders.
        /// </summary>
        public List<SalesOrder> GetAllOrders()
        {
            TraceWriter.Write("GetAllOrders()");
            //---------------------------------------------------------------------------------------------------
            string url = GetUrl("orders?filter[reviewRequired]=false&page[number]=1&page[size]=10&sort=id");
            TraceWriter.Write($"URL: " + url);
            return GetOrderBatch(url);
        }

        /// <summary>
        /// A non-numeric ID returns null without making any request.
        /// </summary>
        public SalesOrder GetOrder(string id)
        {
            TraceWriter.Write($"GetOrder({id})");
            int orderId = 0;
            if (Int32.TryParse(id, out orderId))
            {
                return GetOrder(orderId);
            }
            else
            {
                // id should be an integer; if not we can't proceed
                TraceWriter.Write($"GetOrder({id}) could not parse to int.");
                return null;
            }
        }

        /// <summary>
        /// Besides this request, ParseJsonOrder makes further requests for the order's items,
        /// customer, addresses and payment terms.
        /// </summary>
        public SalesOrder GetOrder(int pID)
        {
            TraceWriter.Write($"GetOrderById({pID})");
            string url = GetUrl($"orders/{pID}");
            string ret = JsonGet(url);

            JObject job = JObject.Parse(ret);
            JToken jtoken = job["data"];
            // An order the store lacks comes back as an errors document, with no data.
            return jtoken == null ? null : ParseJsonOrder(jtoken);
        }

        /// <summary>
        /// Reads one response page only and parses each entry with its related records, so each
        /// order costs at least one more request for its items plus one per related record present.
        /// A body without a data member fails when iterated.
        /// </summary>
        private List<SalesOrder> GetOrderBatch(string url)
        {
            string ret = JsonGet(url);

            JObject job = JObject.Parse(ret);
            List<SalesOrder> retVal = new List<SalesOrder>();
            foreach (JToken jtoken in job["data"])
            {
                SalesOrder so = ParseJsonOrder(jtoken);
                if (so != null)
                {
                    retVal.Add(so);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds an order from a JSON:API resource: attributes fill the fields, id becomes ID, and
        /// the items are fetched separately. Every relationship whose data is not null costs
        /// another lookup. The customer, billingAddress, shippingAddress, paymentTerm and
        /// internalStatus relationships must all be present, because each is indexed directly.
        /// </summary>
        private SalesOrder ParseJsonOrder(JToken jtoken)
        {
            SalesOrder retVal = jtoken["attributes"].ToObject<SalesOrder>();
            retVal.ID = jtoken["id"].ToObject<int>();

            //---------------------------------------------------------------------------------------------------
            retVal.LineItems = GetSalesOrderItems(retVal.ID.Value);

            //---------------------------------------------------------------------------------------------------
            if (!string.IsNullOrEmpty(jtoken["relationships"]["customer"]["data"].ToString()))
            {
                Customer customer = GetCustomer(jtoken["relationships"]["customer"]["data"]["id"].ToObject<int?>());
                if (customer != null)
                {
                    retVal.GISupplyCustno = customer.GISupplyCustno;
                    if (customer.Owner.HasValue)
                    {
                        GetUser(customer.Owner);
                        retVal.Salesperson = "TBD";
                    }
                }
            }
            if (!string.IsNullOrEmpty(jtoken["relationships"]["billingAddress"]["data"].ToString()))
            {
                retVal.BillingAddress = GetOrderAddress(jtoken["relationships"]["billingAddress"]["data"]["id"].ToObject<int?>());
            }
            if (!string.IsNullOrEmpty(jtoken["relationships"]["shippingAddress"]["data"].ToString()))
            {
                retVal.ShippingAddress = GetOrderAddress(jtoken["relationships"]["shippingAddress"]["data"]["id"].ToObject<int?>());
            }
            if (!string.IsNullOrEmpty(jtoken["relationships"]["paymentTerm"]["data"].ToString()))
            {
                retVal.PaymentTerms = GetPaymentTerms(jtoken["relationships"]["paymentTerm"]["data"]["id"].ToObject<int?>());
            }
            if (!string.IsNullOrEmpty(jtoken["relationships"]["internalStatus"]["data"].ToString()))
            {
                // The status comes from the relationship id rather than from an attribute, and
                // PushOrderUpdateStatus compares against this value.
                retVal.OrderStatus = jtoken["relationships"]["internalStatus"]["data"]["id"].ToObject<string>();
            }

            //---------------------------------------------------------------------------------------------------
            return retVal;
        }

        /// <summary>
        /// Reads the first page of up to 10 products sorted by id, and sets each product's id from
        /// the resource id because it is not part of the attributes.
        /// </summary>
        private List<Product> GetProducts()
        {
            string url = GetUrl("products?page[number]=1&page[size]=10&sort=id");
            JObject job = JObject.Parse(JsonGet(url));
            List<Product> retVal = new List<Product>();
            foreach (JToken jtoken in job["data"])
            {
                Product product = jtoken["attributes"].ToObject<Product>();
                product.id = jtoken["id"].ToObject<int>();
                retVal.Add(product);
            }
            return retVal;
        }

        #region retrieve related records
        /// <summary>
        /// A missing ID returns null without a request; the -1 in the trace only marks that case.
        /// </summary>
        private Customer GetCustomer(int? pCustomerId)
        {
            TraceWriter.Write($"Customer Id:{ (pCustomerId.HasValue ? pCustomerId.Value : -1)}");
            Customer retVal = null;
            if (pCustomerId.HasValue)
            {
                string url = GetUrl($"customers/{pCustomerId.Value}");
                string ret = JsonGet(url);
                JObject job = JObject.Parse(ret);
                retVal = job["data"]["attributes"].ToObject<Customer>();
            }
            return retVal;
        }

        /// <summary>
        /// Same pattern as GetCustomer: no ID means null and no request, otherwise one relay GET
        /// whose attributes become the User.
        /// </summary>
        private User GetUser(int? pUserId)
        {
            TraceWriter.Write($"User Id:{ (pUserId.HasValue ? pUserId.Value : -1)}");
            User retVal = null;
            if (pUserId.HasValue)
            {
                string url = GetUrl($"users/{pUserId.Value}");
                string ret = JsonGet(url);
                JObject job = JObject.Parse(ret);
                retVal = job["data"]["attributes"].ToObject<User>();
            }
            return retVal;
        }

        /// <summary>
        /// Country and region come from relationship ids rather than attributes; when the
        /// relationship data is null they keep whatever the attributes gave.
        /// </summary>
        private SalesOrderAddress GetOrderAddress(int? pAddressId)
        {
            TraceWriter.Write($"OrderAddressID:{ (pAddressId.HasValue ? pAddressId.Value : -1)}");
            SalesOrderAddress retVal = null;
            if (pAddressId.HasValue)
            {
                string url = GetUrl($"orderaddresses/{pAddressId.Value}");
                string ret = JsonGet(url);
                JObject job = JObject.Parse(ret);
                retVal = job["data"]["attributes"].ToObject<SalesOrderAddress>();
                // The resource id is kept in its string form.
                retVal.Id = job["data"]["id"].ToObject<string>();
                //--------
                if (!string.IsNullOrEmpty(job["data"]["relationships"]["country"]["data"].ToString()))
                {
                    retVal.Country = job["data"]["relationships"]["country"]["data"]["id"].ToObject<string>();
                }
                if (!string.IsNullOrEmpty(job["data"]["relationships"]["region"]["data"].ToString()))
                {
                    retVal.Region = job["data"]["relationships"]["region"]["data"]["id"].ToObject<string>();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns an empty string, not null, when no ID is given or the attributes deserialize to
        /// null; otherwise it returns the terms' label.
        /// </summary>
        private string GetPaymentTerms(int? pTermsId)
        {
            TraceWriter.Write($"PaymentTermsID:{ (pTermsId.HasValue ? pTermsId.Value : -1)}");
            string retVal = string.Empty;
            if (pTermsId.HasValue)
            {
                string url = GetUrl($"paymentterms/{pTermsId.Value}");
                string ret = JsonGet(url);
                JObject job = JObject.Parse(ret);
                PaymentTerms terms = job["data"]["attributes"].ToObject<PaymentTerms>();
                if (terms != null)
                {
                    retVal = terms.Label;
                }
            }
            return retVal;
        }

        private SalesOrderItem[] GetSalesOrderItems(int salesOrderId)
        {
            TraceWriter.Write($"AddSalesOrderItems(): Sales Order ID [{salesOrderId}]");
            // Line items are fetched in pages of size 10 sorted by id, until a page comes back
            // short of full.
            const int pageSize = 10;
            List<SalesOrderItem> lines = new List<SalesOrderItem>();
            int page = 0;
            do
            {
                page++;
                string url = GetUrl($"orderlineitems?filter[order]={salesOrderId}&page[number]={page}&page[size]={pageSize}&sort=id");
                string ret = JsonGet(url);

                JObject job = JObject.Parse(ret);
                foreach (JToken jtoken in job["data"])
                {
                    SalesOrderItem item = jtoken["attributes"].ToObject<SalesOrderItem>();
                    item.ID = jtoken["id"].ToObject<int>();
                    lines.Add(item);
                }
            } while (lines.Count == page * pageSize);
            return lines.ToArray();
        }
        #endregion

        #region Update Order
        /// <summary>
        /// Sets an order's internal status with a JSON:API PATCH through the relay and then checks
        /// the reply. A data document is parsed and its status compared with the requested one, and
        /// a mismatch is only logged. An errors document becomes a chain of three exceptions, the
        /// outermost naming the order and status, with the first error's title and detail inside.
        /// Any other reply throws a plain exception.
        /// </summary>
        public void PushOrderUpdateStatus(string pID, string pStatus)
        {
            string json = @"{""data"":{""type"":""orders"",""id"":""{0}"",""relationships"":{""internalStatus"":{""data"":{""type"":""orderinternalstatuses"",""id"":""{1}""}}}}}";
            // Replace is used instead of string.Format because the JSON braces would clash with
            // format placeholders; pID and pStatus go in unescaped, so they must be plain
            // identifiers.
            string jsonRequest = json.Replace("{0}", pID).Replace("{1}", pStatus);
            string url = GetUrl($"orders/{pID}");
            string ret = JsonPatch(url, jsonRequest);
            string msg = string.Empty;

            // The reply is told apart by its first characters, which assumes no leading whitespace
            // and a data or errors member first.
            if (ret.StartsWith("{\"dat"))
            {   // This is the response data; Order was updated
                // Parsing the reply also fetches the order's items and related records again.
                SalesOrder r = ParseJsonOrder(JObject.Parse(ret)["data"]);
                if (r.OrderStatus == pStatus)
                {
                    msg = $"Status for Order [{pID}] updated to [{pStatus}].";
                    TraceWriter.Write(msg);
                }
                else
                {
                    msg = $"Order Status change request did not report an error, but the new order status does not match the requested status. Order: [{pID}], Requested Status: [{pStatus}], Current Status: [{r.OrderStatus}]";
                    TraceWriter.Write(msg);
                }
            }
            else
            {
                if (ret.StartsWith("{\"err"))
                {
                    JObject job = JObject.Parse(ret);
                    ClientErrorCollection resp = job.ToObject<ClientErrorCollection>();
                    // Only the first error in the collection is reported.
                    msg = resp.Errors[0].Detail;
                    TraceWriter.Write(msg);
                    Exception aggEx = new Exception(msg);
                    msg = $"{resp.Errors[0].Title}. See InnerException for details.";
                    TraceWriter.Write(msg);
                    Exception ex = new Exception(msg, aggEx);
                    msg = $"Error {resp.Errors[0].Status} requesting order status update for order: [{pID}], status: [{pStatus}]. See InnerException for details.";
                    TraceWriter.Write(msg);
                    Exception orderStatusEx = new Exception(msg, ex);
                    // Throw it!
                    throw orderStatusEx;
                }
                msg = $"Unknown error requesting order status update for order: [{pID}], status: [{pStatus}]";
                TraceWriter.Write(msg);
                // Throw it!
                throw new Exception(msg);
            }
        }
        #endregion

        /// <summary>
        /// A fixed list, not read from the store; the entries are lowercase, matching what
        /// GetOrdersByStatus puts in its filter.
        /// </summary>
        public List<string> GetValidOrderStatuses()
        {
            string method = $"GetValidOrderStatuses()";
            TraceWriter.Write(method);

            return new List<string>()
            {
                "open",
                "processing",
                "shipped",
                "archived",
                "cancelled",
                "closed"
            };
        }
        #endregion
        #region Search Criteria
        /// <summary>
        /// Adds a status equality filter only when a status is set; with null options or an empty
        /// status, no filter is added.
        /// </summary>
        private SearchCriteria BuildSearchCriteria(ReaderOptions readerOptions)
        {
            SearchCriteria retVal = new SearchCriteria();
            if (readerOptions != null)
            {
                if (!string.IsNullOrEmpty(readerOptions.OrderStatus))
                {   // ex. status,eq,canceled 
                    retVal.AddNewFilter(new FrameworkFilter() { field = "status", condition_type = "eq", value = readerOptions.OrderStatus });
                }
            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// JsonConvert.ToString quotes and escapes each value, so quotes or backslashes in the
        /// credentials still give valid JSON; a user name containing a quote has it written as a
        /// backslash and a quote.
        /// </summary>
        private string BuildLoginToken()
        {
            return "{ \"username\": " + JsonConvert.ToString(_username) + ", \"password\": " + JsonConvert.ToString(_password) + " }";
        }

        #region Patch/Get/Post
        /// <summary>
        /// Sends no bearer token, unlike the RestSharp path; it expects a relay address from GetUrl
        /// and reads the body as UTF-8 whatever charset the reply declares.
        /// </summary>
        private string JsonGet(string url)
        {
            var httpReq = (HttpWebRequest)WebRequest.Create(url);
            httpReq.ContentType = @"application/vnd.api+json";
            httpReq.Method = "GET";
            httpReq.Accept = @"application/json";

            var httpResponse = httpReq.GetResponse();
            var responseStream = httpResponse.GetResponseStream();
            var responseStreamReader = new StreamReader(responseStream, Encoding.UTF8);
            string ret = responseStreamReader.ReadToEnd();
            // Closing the response also closes the stream the reader wraps.
            httpResponse.Close();
            return ret;
        }

        /// <summary>
        /// Logs the URL and body before sending and the reply afterwards, so the trace shows the
        /// full exchange.
        /// </summary>
        private string JsonPatch(string url, string json)
        {
            TraceWriter.Write($"url: [{url}]");
            TraceWriter.Write($"json: [{json}]");
            var httpReq = (HttpWebRequest)WebRequest.Create(url);
            httpReq.ContentType = @"application/vnd.api+json";
            httpReq.Method = "PATCH";
            httpReq.Accept = @"application/json";

            // ASCII encoding turns each non-ASCII character into a question mark, so the body must
            // be plain ASCII. ContentLength comes from the byte count, which must match what is
            // written.
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] b = encoding.GetBytes(json);
            httpReq.ContentLength = b.Length;
            // The body must be written and the stream closed before GetResponse, which completes
            // the request.
            var stOut = httpReq.GetRequestStream();
            try
            {
                stOut.Write(b, 0, b.Length);
            }
            catch (Exception)
            {
            }
            finally
            {
                stOut.Close();
            }
            
            var httpResponse = httpReq.GetResponse();
            var responseStream = httpResponse.GetResponseStream();
            var responseStreamReader = new StreamReader(responseStream, Encoding.UTF8);
            string ret = responseStreamReader.ReadToEnd();
            httpResponse.Close();
            TraceWriter.Write($"Response: {ret}");
            return ret;
        }
        #endregion

        /// <summary>
        /// Encodes the whole store address and appends it as the relay's url value, so the store's
        /// own query string travels inside it. Example: for orders?page[number]=1, the characters
        /// :, /, ?, [, ], = and &amp; become %3a, %2f, %3f, %5b, %5d, %3d and %26, so they are not
        /// read as the relay's own parameters.
        /// </summary>
        private string GetUrl(string endpoint)
        {
            string encodedUrl = System.Web.HttpUtility.UrlEncode(string.Format("{0}{1}", _url, endpoint));
            return string.Format("{0}{1}", _proxyurl, encodedUrl);
        }
        #endregion
    }
}
