/*
 * Reads hardware identifiers through WMI: the first disk drive's model, name and signature, the
 * BIOS serial number, and the first network adapter MAC address that is present. Each static
 * method runs its own query against the default scope, copies fields from the first suitable
 * result into a struct and returns it. Errors are swallowed, so callers get partly filled or empty
 * structs and must expect null fields.
 */
using System.Management;

namespace SysBasic
{
    public class SysBasic
    {
        public static DiskData GetHDDDetail()
        {
            // Declared outside the try so the catch block can return whatever fields were filled
            // before an error.
            DiskData data;
            data = new DiskData();

            try
            {
                ManagementScope oMs = new ManagementScope();
                ObjectQuery oQuery = new ObjectQuery("SELECT DeviceID,Model,Signature,Name FROM Win32_DiskDrive");
                using (ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(oMs, oQuery))
                using (ManagementObjectCollection oReturnCollection = oSearcher.Get())
                {
                    foreach (ManagementObject oReturn in oReturnCollection)
                    {
                        // A null Model or Name makes ToString throw, which jumps to the catch with
                        // the earlier fields kept.
                        data.Model = oReturn["Model"].ToString();
                        data.Name = oReturn["Name"].ToString();
                        data.Signature = oReturn["Signature"] != null ? oReturn["Signature"].ToString() : "";
                        // Only the first drive in enumeration order is read; if no drive is
                        // returned, all three fields stay null.
                        break;
                    }
                }
                return data;
            }
            catch
            {
                // Signature is turned into an empty string after a failure, while Model and Name
                // can still be null.
                if (data.Signature == null)
                {
                    data.Signature = "";
                }
                return data;
            }
        }

        
        public static BIOSData GetBiosDetail()
        {
            try
            {
                ManagementScope oMs = new ManagementScope();
                ObjectQuery oQuery = new ObjectQuery("SELECT SerialNumber FROM Win32_BIOS");
                using (ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(oMs, oQuery))
                using (ManagementObjectCollection oReturnCollection = oSearcher.Get())
                {
                    BIOSData data;
                    data = new BIOSData();
                    foreach (ManagementObject oReturn in oReturnCollection)
                    {
                        // A null SerialNumber throws here, and the catch returns an empty struct
                        // instead.
                        data.SerialNumber = oReturn["SerialNumber"].ToString();
                        break;
                    }
                    return data;
                }
            }
            catch
            {
                return new BIOSData();
            }
        }

        public static NetworkAdapterData GetNetworkAdapterDetail()
        {
            try
            {
                ManagementScope oMs = new ManagementScope();
                ObjectQuery oQuery = new ObjectQuery("SELECT MacAddress FROM Win32_NetworkAdapter");
                using (ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(oMs, oQuery))
                using (ManagementObjectCollection oReturnCollection = oSearcher.Get())
                {
                    NetworkAdapterData data;
                    data = new NetworkAdapterData();
                    foreach (ManagementObject oReturn in oReturnCollection)
                    {
                        // Adapters with no MacAddress are skipped; if none has one, MACAddress
                        // stays null.
                        if (oReturn["MacAddress"] != null)
                        {
                            data.MACAddress = oReturn["MacAddress"].ToString();
                            break;
                        }
                    }
                    return data;
                }
            }
            catch
            {
                return new NetworkAdapterData();
            }
        }
    }

    public struct DiskData
    {
        public string Model;

        public string Signature ;

        public string Name;
    }

    public struct BIOSData
    {
        public string SerialNumber;
    }

    public struct NetworkAdapterData
    {
        public string MACAddress;
    }

}
