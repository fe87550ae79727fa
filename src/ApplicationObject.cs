/*
 * Creates instances through a static factory; field reads return an empty string for any name,
 * while field writes and updates do nothing.
 */
namespace ObviNo.Connectors45.OroCommerce
{
    internal class ApplicationObject
    {
        public static ApplicationObject Create() {
            return new ApplicationObject();
        }

        public void Update() {
        }

        public string GetFieldValue(string field ) {
            return string.Empty;
        }

        public void SetFieldValue(string field, object value) { }
    }
}
