/*
 * Central string constants for the connectors: display names, icon and metadata file names for the
 * pull and push connectors, entity identifiers paired with readable descriptions, and the keys
 * under which transform options are stored. PullDataInterop switches on SALES_ORDER to decide
 * which document to fetch.
 */
namespace ObviNo.Connectors45.OroCommerce
{
    internal class Constants
    {
        /// <summary>
        ///     Static constants
        /// </summary>
        public const string PULL_CONNECTOR_NAME = "OroCommerce Reader";
        public const string PULL_CONNECTOR_ICON = "OroLogoPull.bmp";
        public const string PULL_META_DOCUMENT = "PullMetaConnectorSource.xml";

        public const string PUSH_CONNECTOR_NAME = "OroCommerce Connector";
        public const string PUSH_CONNECTOR_ICON = "OroLogoPush.bmp";
        public const string PUSH_META_DOCUMENT = "PushMetaDocument.xml";

        public const string CUSTOMER = "Customer";
        public const string CUSTOMER_DESC = "Customer";

        public const string SALES_ORDER = "SalesOrder";
        public const string SALES_ORDER_DESC = "Sales Order";

        public const string SALES_ORDER_ITEM = "SalesOrderItem";
        public const string SALES_ORDER_ITEM_DESC = "Sales Order Item";

        public const string SALES_ORDER_PAYMENT = "SalesOrderPayment";
        public const string SALES_ORDER_PAYMENT_DESC = "Sales Order Payment";
     
        /// <summary>
        /// The option keys are generic property names and are not numbered in the order they are
        /// listed: the store ID list uses Option5 and custom detail fields use Option6.
        /// PullDataInterop reads Option1 and Option2 as literals equal to the first two keys.
        /// </summary>
        public const string OPTION_ORDER_STATUS = "Option1";
        public const string OPTION_STARTING_INCREMENT_ID = "Option2";
        public const string OPTION_RECORD_COUNT = "Option3";
        public const string OPTION_CUSTOM_HEADER_FIELDS = "Option4";
        public const string OPTION_CUSTOM_DETAIL_FIELDS = "Option6";

        public const string OPTION_STORE_ID_LIST = "Option5";
    }
}
