/*
 * Holds the device status that GetStorageInfo returns, nested under tseInformation: serial number
 * and versions, initialization state, the self-test, time and unlock flags, certificate expiry,
 * and the counts of started transactions, remaining signatures and registered clients. The
 * property names are the same as the keys of the TseHost stub's GetStorageInfo output.
 */
namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Outputs.Information
{
    using System;

    /// <summary>
    /// Output of GetStorageInfo.
    /// </summary>
    public class StorageInfo
    {
        public TseInformation tseInformation { get; set; }
    }

    public class TseInformation
    {
        public string serialNumber { get; set; }

        /// <summary>
        /// UNINITIALIZED, INITIALIZED or DECOMMISSIONED.
        /// </summary>
        public string tseInitializationState { get; set; }

        public bool hasPassedSelfTest { get; set; }

        public bool hasValidTime { get; set; }

        public bool isTSEUnlocked { get; set; }

        public long startedTransactions { get; set; }

        public long remainingSignatures { get; set; }

        public long registeredClients { get; set; }

        public DateTime certificateExpirationDate { get; set; }

        public string softwareVersion { get; set; }

        public string hardwareVersion { get; set; }
    }
}
