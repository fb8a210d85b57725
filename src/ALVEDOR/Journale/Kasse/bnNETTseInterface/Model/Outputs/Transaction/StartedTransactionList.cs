/*
 * Holds the numbers of one client's transactions that were started but not finished; the list
 * starts empty rather than null.
 */
namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Outputs.Transaction
{
    using System.Collections.Generic;

    /// <summary>
    /// Output of GetStartedTransactionList.
    /// </summary>
    public class StartedTransactionList
    {
        public List<long> startedTransactionNumberList { get; set; } = new List<long>();
    }
}
