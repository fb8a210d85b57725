/*
 * Carries the values for ending one started transaction: client, transaction number, process type
 * and data, and additional data.
 */
namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Inputs.Transaction
{
    /// <summary>
    /// Input of FinishTransaction.
    /// </summary>
    public class FinishTransactionInput
    {
        public string clientId { get; set; }

        public long transactionNumber { get; set; }

        public string processData { get; set; }

        public string processType { get; set; }

        public string additionalData { get; set; }
    }
}
