/*
 * Turns fields of a StorageInfo into yes or no answers about the TSE's state.
 */
namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Helper
{
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Outputs.Information;

    public static class TseHelper
    {
        public static bool IsTseInitialized(StorageInfo storageInfo)
        {
            // Exact, case-sensitive match, so any other state, null included, gives false;
            // StorageInfo and its tseInformation must not be null.
            return storageInfo.tseInformation.tseInitializationState == "INITIALIZED";
        }

        public static bool IsTseDecommisioned(StorageInfo storageInfo)
        {
            return storageInfo.tseInformation.tseInitializationState == "DECOMMISSIONED";
        }

        public static bool TseNeedsSelfTest(StorageInfo storageInfo)
        {
            return !storageInfo.tseInformation.hasPassedSelfTest;
        }
    }
}
