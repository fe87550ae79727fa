/*
 * Holds a request's outcome: text content, typed data of type T, the RestSharp response and an
 * optional error.
 */
using RestSharp;

namespace ObviNo.Connectors45.OroCommerce
{
    public class ClientResponse<T>
    {
        public string Content { get; set; }

        public T Data { get; set; }

        public IRestResponse RestResponse { get; set; }

        public ClientError ResponseError { get; set; }
    }
}
