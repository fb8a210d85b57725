/*
 * Holds the client IDs a TSE reports as registered; the list starts empty rather than null.
 */
namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Outputs.Configuration
{
    using System.Collections.Generic;

    /// <summary>
    /// Output of GetRegisteredClientList.
    /// </summary>
    public class RegisteredClientList
    {
        public List<string> registeredClientIdList { get; set; } = new List<string>();
    }
}
