/*
 * SysBasic's three reads, checked against this machine's own /sys files, lsblk and ip link.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PinFlux.Tests
{
    public class SysBasicTests
    {
        [Fact]
        public void GetHDDDetailReadsFirstDisk()
        {
            // Takes the first /sys/block entry, in ordinal order, that has a device subfolder;
            // entries without one are left out. This is the disk GetHDDDetail is expected to
            // report.
            string dir = Directory.GetDirectories("/sys/block").Where(d => Directory.Exists(d + "/device")).OrderBy(d => d, StringComparer.Ordinal).First();
            string name = "/dev/" + Path.GetFileName(dir);
            // lsblk prints the partition table type and its id. Splitting on whitespace with empty
            // parts dropped gives two fields, or fewer when a value is blank.
            string[] table = Run("lsblk", "-d -n -o PTTYPE,PTUUID " + name).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

            SysBasic.DiskData disk = SysBasic.SysBasic.GetHDDDetail();

            // The model file may be missing, in which case the expected value is empty.
            Assert.Equal(File.Exists(dir + "/device/model") ? File.ReadAllText(dir + "/device/model").Trim() : "", disk.Model);
            Assert.Equal(name, disk.Name);
            // Only an MBR ("dos") table has a signature; without one the null becomes "".
            Assert.Equal(table.Length == 2 && table[0] == "dos" ? Convert.ToUInt32(table[1], 16).ToString() : "", disk.Signature);
        }

        [Fact]
        public void GetBiosDetailReadsSerialNumber()
        {
            // This stays null when the file cannot be read, for example without permission, and
            // the test then expects a null SerialNumber.
            string serial = null;
            try
            {
                serial = File.ReadAllText("/sys/class/dmi/id/product_serial").Trim();
            }
            catch
            {
            }

            Assert.Equal(serial, SysBasic.SysBasic.GetBiosDetail().SerialNumber);
        }

        [Fact]
        public void GetNetworkAdapterDetailSkipsAdaptersWithoutMac()
        {
            // Takes the first address after "link/" that is not made only of zeros and colons,
            // which skips the loopback adapter's all-zero address.
            string mac = Regex.Matches(Run("ip", "-o link"), @"link/\S+ ([0-9a-f:]+)").Cast<Match>()
                .Select(m => m.Groups[1].Value).First(a => a.Trim('0', ':') != "");

            Assert.Equal(mac.ToUpperInvariant(), SysBasic.SysBasic.GetNetworkAdapterDetail().MACAddress);
        }

        private static string Run(string file, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                // All output is read before WaitForExit, so a full output pipe cannot block the
                // child process.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
