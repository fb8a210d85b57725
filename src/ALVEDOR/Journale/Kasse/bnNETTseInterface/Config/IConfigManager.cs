namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Config
{
    using System.Collections.Generic;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Config;

    /// <summary>
    /// The TSEs of this PC and installation. The key of an entry is the register it is assigned to:
    /// 0 the single-register default, -1 unassigned, else the register's id.
    /// </summary>
    public interface IConfigManager
    {
        string GetCurrentPcName();

        string GetBnWinSerialNo();

        List<KeyValuePair<int, Zuordnung>> GetZuordnungen();

        KeyValuePair<int, Zuordnung> GetZuordnungByIpAdress(string ipAdresse, string deviceName);

        void AddUnassignedTse(string ipAdresse, string deviceName);

        void AddSerialNoToZuordnungByIp(string ipAdresse, string serialNo, string deviceName);

        void RemoveZuordnungByIpAdress(string ipAdresse, string deviceName);

        bool SetPinsByIpAdress(string ipAdresse, string adminPin, string timeAdminPin, string puk, string deviceName);

        bool ClearPinsByIpAdress(string ipAdresse, string deviceName);

        void UnassignTseByIp(string ipAdresse, string deviceName);

        bool ChangeDeviceNameForTse(string ipAdresse, string oldDeviceName, string newDeviceName);

        bool SetDeviceNameForTseByIpAndKey(int key, string ipAdresse, string deviceName);
    }
}
