/*
 * Defines the numbered import kinds and the contract for an import process. Initialise takes every
 * input, and CreateTransactions takes none, so it must work from what Initialise stored.
 */
using Realisable.Data.Transform;
using Realisable.Resources;
using Realisable.Utils.DTO;

namespace ObviNo.Connectors45.OroCommerce
{
    public enum ImportTypeEnum
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no member.
        /// </summary>
        Order = 1,
        Customer = 2
    }

    interface IImportProcess
    {
        void Initialise(string transformId, TransactionIterator iterator, eERPUpdateOperation updateOperation, eTransformErrorAction errorAction, ImportHelper wrapper, SystemConnectorDTO system, ITransformAuditController auditController);
        void CreateTransactions();
    }
}
