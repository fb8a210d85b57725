namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Model
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The answer of the TSE to one function: its result (EXECUTION_OK on success, else the error
    /// name; when the TSE could not be reached, the reason) and its output.
    /// </summary>
    public class TseResponse
    {
        public string result { get; set; }

        public JObject output { get; set; }

        public string GetInternalErrorCode()
        {
            return result;
        }
    }
}
