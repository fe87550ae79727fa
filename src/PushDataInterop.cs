/*
 * Serves as the entry point for a push transform. The host calls Initialise, which stores the
 * transform definition, iterator, error and update settings, system and audit controller, and then
 * calls Process. Process reads the transaction-type option from the definition, builds the
 * matching import object, passes it the stored state and runs CreateTransactions. Afterwards the
 * object is disposed if it is disposable. The Customer and Order types both map to the sales-order
 * importer, and any other type throws NotImplementedException.
 */
using System;
using Realisable.Utils;
using Realisable.Resources;
using Realisable.Data.Transform;
using Realisable.JobDefinition;
using Realisable.Utils.DTO;

namespace ObviNo.Connectors45.OroCommerce
{
    public class PushDataInterop : ITransformProcess, IDisposable
    {
        #region fields and constructor

        private TransformDefinition _transformDef;
        private TransactionIterator _iterator;
        private bool _testMode;
        private eTransformErrorAction _errAction;
        private eERPUpdateOperation _updateOperation;
        private SystemConnectorDTO _system;
        private ITransformAuditController _auditController;
        #endregion

        #region ITransformConnector Memebers
        public void Initialise(TransformDefinition transformDef, TransactionIterator iterator, bool testMode, eTransformErrorAction errAction, eERPUpdateOperation updateOperation, SystemConnectorDTO system, ITransformAuditController auditController)
        {
            _transformDef = transformDef;
            _iterator = iterator;
            _testMode = testMode;
            _errAction = errAction;
            _updateOperation = updateOperation;
            _system = system;
            _auditController = auditController;

            //Log in
            Logon(system);
        }
        #endregion

        public void Process()
        {
            #region Local Declarations

            IImportProcess importObject = null;

            #endregion

            try
            {
                // The helper wraps the transform id and audit controller, and is passed to the
                // import object for error logging and auditing.
                ImportHelper wrapper = new ImportHelper(_transformDef.TransformId, _auditController);

                importObject = CreateImportObject();

                TraceWriter.Write(string.Format("Import Type: [{0}]", importObject.GetType().Name));

                // Initialise must come before CreateTransactions, because the sales-order importer
                // creates its Client and loads the valid statuses there.
                importObject.Initialise(_transformDef.TransformId, _iterator, _updateOperation, _errAction, wrapper, _system, _auditController);

                importObject.CreateTransactions(); 
            }
            finally
            {
                // Runs even when CreateTransactions throws, so the import object is released
                // before the exception reaches the caller.
                if (importObject != null && importObject is IDisposable) { ((IDisposable)importObject).Dispose(); importObject = null; }
            }
        }

        private IImportProcess CreateImportObject()
        {
            // with this string value we can tell what import object should be created
            TraceWriter.Write("Getting importType");
            // The option string is converted here, before any import object exists, so an unusable
            // value stops the run before any records are touched.
            ImportTypeEnum importType = Converter.ConvertTo<ImportTypeEnum>(_transformDef.Options.GetProperty<string>(GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT));
            TraceWriter.Write(string.Format("importType: {0}", importType.ToString()));

            // now construct and return the appropriate class
            switch (importType)
            {
                // Customer falls through to Order, so both types use the sales-order importer.
                case ImportTypeEnum.Customer:
                case ImportTypeEnum.Order:
                    return new PushDataSalesOrder();
                default:
                    throw new NotImplementedException(string.Format("We do not support Import Type '{0}'", importType));
            }
        }

        /// <summary>
        /// Empty: Initialise calls it, but no connection is made here, and PushDataSalesOrder opens
        /// its own Client.
        /// </summary>
        private void Logon(SystemConnectorDTO system)
        {
        }

        #region IDisposable Memebers

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The standard dispose pattern; no resources are held, so neither path releases anything.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        /// <summary>
        /// The finalizer calls Dispose(false), and Dispose() suppresses it once called.
        /// </summary>
        ~PushDataInterop()
        {
            Dispose(false);
        }
        #endregion
    }
}
