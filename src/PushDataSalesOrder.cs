/*
 * Pushes order status changes to the remote system. Initialise stores the run state, creates a
 * Client and loads the list of valid order statuses from it once. CreateTransactions reads each
 * transaction from the iterator, requires the first one to be a SalesOrder record, audits it as
 * processed and passes it to CreateEntry. CreateEntry checks that Id is an integer and that the
 * lowercased OrderStatus is one of the valid statuses, then asks the client to update that order's
 * status. Any failure in CreateEntry is logged and handled according to the transform's error
 * action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Realisable.Utils;
using Realisable.Utils.DTO;
using Realisable.JobDefinition;
using Realisable.Data.Transform;
using Realisable.Resources;

namespace ObviNo.Connectors45.OroCommerce
{
    class PushDataSalesOrder : IImportProcess
    {
        #region Local memebers
        const string ENTITY = "SalesOrder";
        const string ENTITY_DESC = "Sales Order";
        const string ENTITY_DETAIL = "SalesOrderItem";
        const string ENTITY_DETAIL_DESC = "Sales Order Item";
        string _transformId;
        TransactionIterator _iterator;
        eERPUpdateOperation _updateOp;
        eTransformErrorAction _errAction;
        ImportHelper _wrapper;
        SystemConnectorDTO _systemConnector;
        ITransformAuditController _auditController;
        Client _client;
        /// <summary>
        /// Filled from the client in Initialise. Each transaction's status is lowercased before it
        /// is compared with these entries, so only lowercase entries can ever match.
        /// </summary>
        List<string> _validStatus = new List<string>();

        #endregion
        #region IImportProcess Memebers

        public void Initialise(string transformId, TransactionIterator iterator, eERPUpdateOperation updateOperation, eTransformErrorAction errorAction, ImportHelper helper, SystemConnectorDTO systemConnector, ITransformAuditController auditController)
        {
            _transformId = transformId;
            _iterator = iterator;
            _updateOp = updateOperation;
            _errAction = errorAction;
            _wrapper = helper;
            _systemConnector = systemConnector;
            _auditController = auditController;

            _client = new Client(systemConnector);
            _validStatus = _client.GetValidOrderStatuses();
        }

        public void CreateTransactions()
        {
            // An empty iterator does nothing at all, not even the master-record check.
            if (!_iterator.EOF)
            {
                int count = 0;
                while (_iterator.Read())
                {
                    Transaction tran = _iterator.Item();
                    if (count == 0) // The first time a transaction should be a Master record.
                    {
                        // This throw sits outside CreateEntry, so the error action is not
                        // consulted and the whole run stops. Only the first row is checked; later
                        // rows are processed whatever their TransactionId.
                        if (tran.TransactionId != ENTITY)
                            throw new Exception(string.Format("Invalid Data Structure. The {0} Import does not contain a [{1}] record.", ENTITY_DESC, ENTITY));
                    }
                    // record for profiling reasons
                    _wrapper.AuditController.OnProcess(_transformId, tran);
                    // create entry
                    CreateEntry(tran);
                    count++;
                }
            }
        }
        #endregion
        #region Local methods

        void CreateEntry(Transaction transaction)
        {
            // Created before the try block so that the CREATE error path can call Update on it.
            ApplicationObject salesOrder = ApplicationObject.Create();

            try
            {
                // Both fields must exist and be set. Otherwise the else branch throws, which sends
                // the record through the error handling below.
                if (TransactionHasStatusUpdateFields(transaction))
                {
                    string orderId = transaction.GetValue("Id").ToString();
                    string orderStatus = transaction.GetValue("OrderStatus").ToString();

                    if (string.IsNullOrEmpty(orderId)) throw new Exception("'Id' cannot be blank.");

                    int test;
                    // For example, "1042" passes, while "1042a" and "10.5" fail. The parsed number
                    // is discarded, and the original string is the one sent.
                    if (!int.TryParse(orderId, out test)) throw new Exception("Cannot parse 'Id' field to integer.");

                    if (string.IsNullOrEmpty(orderStatus)) throw new Exception("'OrderStatus' cannot be blank.");
                    // Lowercased so that "Open" and "OPEN" both match a lowercase entry in
                    // _validStatus.
                    orderStatus = orderStatus.ToLower();


                    if (!_validStatus.Contains(orderStatus)) throw new Exception("Invalid status specified.");

                    // Reached only after every check passes, and the status sent is the lowercased
                    // one.
                    _client.PushOrderUpdateStatus(orderId, orderStatus);

                    // A successful record is audited here as an update and then, after the if
                    // block, also as an insert.
                    _auditController.OnUpdate(_transformId, transaction);
                }
                else
                {
                    throw new Exception("'Id' and 'OrderStatus' must both be set.");
                }


                // add a record for tracing
                _wrapper.AuditController.OnInsert(_transformId, transaction);
            }
            catch (Exception ex)
            {
                string errInfo = string.Format("Error while processing {0} record.", ENTITY_DESC);
                // Determine what to do with the info
                switch (_errAction)
                {
                    // CANCEL logs and rethrows, so the loop in CreateTransactions stops and the
                    // error reaches the caller of Process. An error action that matches no case
                    // here drops the exception without logging it.
                    case eTransformErrorAction.CANCEL:
                        _wrapper.LogError(transaction, ex, string.Format("{0}  The entry will be discarded.", errInfo));
                        throw;
                    // CREATE logs the error, calls Update on the object created at the start and
                    // records an insert; the loop then continues with the next transaction.
                    case eTransformErrorAction.CREATE:
                        _wrapper.LogError(transaction, ex, string.Format("{0}  The entry will attempt to re-save.", errInfo));
                        salesOrder.Update();
                        _wrapper.AuditController.OnInsert(_transformId, transaction);
                        break;
                    // DISCARD only logs the error, and the loop moves on.
                    case eTransformErrorAction.DISCARD:
                        _wrapper.LogError(transaction, ex, string.Format("{0}  The entry will be discarded.", errInfo));
                        // nothing needs to be done, as we are discarding it.
                        break;
                }
            }
            finally
            {
                // Runs after success and after handled errors: when the current item is not a
                // SalesOrder record, MoveParent is called before control returns to the read loop.
                if (_iterator.Item().TransactionId != ENTITY)
                    _iterator.MoveParent();
            }
        }
        /// <summary>
        /// Audits a detail transaction as processed and then as inserted. On an error it logs, then
        /// rethrows for CANCEL and DISCARD and carries on for CREATE.
        /// </summary>
        void CreateDetailEntry(ApplicationObject salesInvoice, Transaction transaction)
        {
            // create record
            ApplicationObject appObj = ApplicationObject.Create();
            // profile
            _wrapper.AuditController.OnProcess(_transformId, transaction);

            try
            {
                // track the record.
                _wrapper.AuditController.OnInsert(_transformId, transaction);

            }
            catch (Exception ex)
            {
                // catch any errors, and then determine error handling
                string errInfo = string.Format("Error while processing {0} record.", ENTITY_DETAIL_DESC);
                _wrapper.LogError(transaction, ex, string.Format("{0}  The detail record will be discarded.", errInfo));

                switch (_errAction)
                {
                    case eTransformErrorAction.CANCEL:
                    case eTransformErrorAction.DISCARD:
                        throw;
                    case eTransformErrorAction.CREATE:
                        break;
                }
            }
        }

        /// <summary>
        /// Traces the transaction's raw XML, which is written only when the trace setting is on. Id
        /// and OrderStatus must each be both present and set.
        /// </summary>
        private bool TransactionHasStatusUpdateFields(Transaction transaction)
        {
            TraceWriter.Write(transaction.Data.InnerXml);
            return transaction.HasField("Id") && transaction.IsFieldSet("Id") && transaction.HasField("OrderStatus") && transaction.IsFieldSet("OrderStatus");
        }

        #endregion
    }
}
