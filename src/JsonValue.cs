using System;

namespace ObviNo.Connectors45.OroCommerce
{
    /// <summary>
    /// Holds a raw JSON string together with a Type describing its value.
    /// </summary>
    public class JsonValue
    {
        /// <summary>
        /// Gets or sets the JSON string.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the value Type.
        /// </summary>
        public Type Type { get; set; }
    }
}
