/*
 * Stand-in for WMI's System.Management under Mono/Linux, where every WMI query throws
 * NotImplementedException. It holds only the members SysBasic calls and answers its three
 * "SELECT <properties> FROM <class>" queries from this machine's own /sys data:
 *   Win32_DiskDrive      one object per /sys/block entry with a device link (real disks, not
 *                        loop/zram), in name order. DeviceID and Name are the Linux device path
 *                        ("/dev/sda"), Model is device/model ("" where the disk reports none, as
 *                        lsblk shows), Signature the MBR disk signature (uint) when the disk can be
 *                        read and holds an MBR partition table, else null as WMI gives for GPT.
 *   Win32_BIOS           one object; SerialNumber is /sys/class/dmi/id/product_serial (the SMBIOS
 *                        system serial WMI reports), null when missing or unreadable.
 *   Win32_NetworkAdapter one object per /sys/class/net entry in ifindex order (as `ip link` lists
 *                        them); MacAddress in WMI's uppercase colon form, null where the adapter
 *                        has none (empty or all zeros, e.g. loopback).
 * The types are internal: they serve SysBasic's own code only.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// The local machine's namespace.
    /// </summary>
    internal class ManagementScope
    {
    }

    /// <summary>
    /// A WQL query text.
    /// </summary>
    internal class ObjectQuery
    {
        internal readonly string QueryString;

        public ObjectQuery(string query)
        {
            QueryString = query;
        }
    }

    /// <summary>
    /// Runs one query against the machine's /sys data.
    /// </summary>
    internal class ManagementObjectSearcher : IDisposable
    {
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.query = query;
        }

        /// <summary>
        /// Returns one object per disk, BIOS or adapter, holding only the selected properties.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match m = Regex.Match(query.QueryString, @"^\s*SELECT\s+(.+?)\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                throw new ArgumentException("Unsupported query: " + query.QueryString);
            }
            string[] names = m.Groups[1].Value.Split(',').Select(n => n.Trim()).ToArray();
            IEnumerable<Dictionary<string, object>> rows;
            switch (m.Groups[2].Value.ToUpperInvariant())
            {
                case "WIN32_DISKDRIVE": rows = Disks(); break;
                case "WIN32_BIOS": rows = new[] { new Dictionary<string, object> { ["SerialNumber"] = ReadSys("/sys/class/dmi/id/product_serial") } }; break;
                case "WIN32_NETWORKADAPTER": rows = Adapters(); break;
                default: throw new ArgumentException("Unsupported class: " + m.Groups[2].Value);
            }
            return new ManagementObjectCollection(rows.Select(row => new ManagementObject(
                names.ToDictionary(n => n, n => row[n], StringComparer.OrdinalIgnoreCase))).ToList());
        }

        private static IEnumerable<Dictionary<string, object>> Disks()
        {
            foreach (string dir in Directory.GetDirectories("/sys/block").OrderBy(d => d, StringComparer.Ordinal))
            {
                if (!Directory.Exists(Path.Combine(dir, "device")))
                {
                    continue;
                }
                string device = "/dev/" + Path.GetFileName(dir);
                yield return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                {
                    ["DeviceID"] = device,
                    ["Name"] = device,
                    ["Model"] = ReadSys(Path.Combine(dir, "device", "model")) ?? "",
                    ["Signature"] = MbrSignature(device)
                };
            }
        }

        private static IEnumerable<Dictionary<string, object>> Adapters()
        {
            foreach (string dir in Directory.GetDirectories("/sys/class/net").OrderBy(d => int.Parse(ReadSys(Path.Combine(d, "ifindex")))))
            {
                string mac = ReadSys(Path.Combine(dir, "address"));
                yield return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                {
                    ["MacAddress"] = string.IsNullOrEmpty(mac) || mac.Trim('0', ':') == "" ? null : mac.ToUpperInvariant()
                };
            }
        }

        /// <summary>
        /// The MBR disk signature (bytes 440-443 of the first sector), or null when the disk
        /// cannot be read or has no MBR partition table (none, or a GPT's protective MBR).
        /// </summary>
        private static object MbrSignature(string device)
        {
            try
            {
                byte[] sector = new byte[512];
                using (FileStream stream = File.OpenRead(device))
                {
                    if (stream.Read(sector, 0, 512) < 512 || sector[510] != 0x55 || sector[511] != 0xAA || sector[450] == 0xEE)
                    {
                        return null;
                    }
                }
                return BitConverter.ToUInt32(sector, 440);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A /sys file's trimmed text, or null when it is missing or unreadable.
        /// </summary>
        private static string ReadSys(string path)
        {
            try
            {
                return File.ReadAllText(path).Trim();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Nothing to release: the stand-in holds no WMI handles.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The objects a query returned.
    /// </summary>
    internal class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        /// <summary>
        /// Nothing to release: the stand-in holds no WMI handles.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One returned object; the indexer gives a selected property's value (null where the
    /// machine has none) and throws for a property the query did not select.
    /// </summary>
    internal class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }
}
