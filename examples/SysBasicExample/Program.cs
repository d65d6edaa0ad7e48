/*
 * Prints what SysBasic reads about this machine: the first disk, the BIOS serial number and
 * the first network adapter's MAC address.
 */
using System;

namespace SysBasicExample
{
    public static class Program
    {
        public static void Main()
        {
            SysBasic.DiskData disk = SysBasic.SysBasic.GetHDDDetail();
            Console.WriteLine("Disk model:     " + disk.Model);
            Console.WriteLine("Disk name:      " + disk.Name);
            Console.WriteLine("Disk signature: " + disk.Signature);
            Console.WriteLine("BIOS serial:    " + SysBasic.SysBasic.GetBiosDetail().SerialNumber);
            Console.WriteLine("MAC address:    " + SysBasic.SysBasic.GetNetworkAdapterDetail().MACAddress);
        }
    }
}
