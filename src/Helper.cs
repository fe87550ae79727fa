/*
 * Reflection and string utilities used when turning objects into XML fields. GetProperties lists
 * the property names of a type, GetValue reads one named property from an instance, and
 * WordifyString splits camel-case names into words. IManXmlDocument passes field names to GetValue
 * to fill Field value attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using ObviNo.Connectors45.OroCommerce.Entities;

namespace ObviNo.Connectors45.OroCommerce
{
    internal static class Helper
    {
        /// <summary>
        /// Returns the public property names of T sorted alphabetically. With both flags false
        /// every property is kept; onlyPrimitives drops any type other than primitives, decimal and
        /// string, and imanIgnore drops properties marked with IManIgnoreAttribute. Example: Id
        /// (int), Name (string) and Address (a class) with onlyPrimitives true yield Id, Name.
        /// </summary>
        public static List<string> GetProperties<T>(bool onlyPrimitives = false, bool imanIgnore = true)
        {
            // Get class properties
            var properties = typeof(T).GetProperties();

            // Include/exclude custom properties
            if (onlyPrimitives || imanIgnore)
            {
                var propList = new List<PropertyInfo>();
                foreach (var p in properties)
                {
                    // Exclude complex properties (or custom class types)
                    if (onlyPrimitives && !IsPrimitive(p.PropertyType)) continue;

                    // Exclude properties with IManIgnore attribute
                    if (imanIgnore && p.GetCustomAttribute<IManIgnoreAttribute>() != null) continue;

                    propList.Add(p);
                }
                properties = propList.ToArray();
            }

            return properties.OrderBy(p => p.Name)
                .Select(p => p.Name)
                .ToList();
        }

        /// <summary>
        /// Returns null when the property does not exist or holds null. A string array becomes one
        /// bracketed, comma-separated string, e.g. {"a","b"} gives "[a, b]". Every other value,
        /// string or not, is returned unchanged.
        /// </summary>
        public static object GetValue(object obj, string attribute)
        {
            object value = null;

            var pi = obj.GetType().GetProperty(attribute);
            if (pi != null)
            {
                var val = pi.GetValue(obj, null);
                if (val != null)
                {
                    if (pi.PropertyType.Name == "String[]")
                    {
                        var strings = val as string[];
                        if (strings != null)
                        {
                            value = $"[{string.Join(", ", strings)}]";
                        }
                    }
                    else if (pi.PropertyType.Name == "String")
                    {
                        value = val;
                    }
                    else
                    {
                        value = val;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Inserts a space wherever a lowercase letter is followed by an uppercase one, so
        /// "SalesOrderItem" becomes "Sales Order Item". Runs of capitals are not split: "XMLData"
        /// stays "XMLData".
        /// </summary>
        public static string WordifyString(string text)
        {
            var sb = new StringBuilder();
            // Starts as the null character, which is not lowercase, so no space is added before
            // the first character.
            char previousValue = new char();
            foreach (char c in text)
            {
                if (Char.IsLower(previousValue) && Char.IsUpper(c))
                {
                    sb.Append(' ');
                }
                sb.Append(c);
                previousValue = c;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Type.IsPrimitive covers the built-in numeric, bool and char types but not decimal or
        /// string, so those two are added explicitly. DateTime and enums still count as
        /// non-primitive.
        /// </summary>
        private static bool IsPrimitive(Type t)
        {
            return t.IsPrimitive || t == typeof(decimal) || t == typeof(string);
        }
    }
}
