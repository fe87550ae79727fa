/*
 * Holds products and product units. Their keys bind by property name, and non-nullable fields such
 * as availability_date and featured take default values when absent.
 */
using Newtonsoft.Json;
using System;

namespace ObviNo.Connectors45.OroCommerce.Entities.Products
{
    public class Product
    {
        public int id { get; set; }
        public DateTime availability_date { get; set; }
        public bool featured { get; set; }
        public bool newArrival { get; set; }
        public string productType { get; set; }
        public string sku { get; set; }
        public string status { get; set; }
    }

    public class ProductUnit
    {
        /// <summary>
        /// A string, unlike the integer id of Product, so unit codes are compared as text.
        /// </summary>
        public string id { get; set; }
        public int defaultPrecision { get; set; }
    }
    
}
