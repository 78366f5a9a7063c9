/*
 * Collects machine details through WMI queries, network APIs and one HTTP call.
 * GenerateUniqueSystemIdentifier joins selected processor, baseboard, system-drive and
 * remote-session values into one identifier string. The Get...Info methods each query one WMI
 * class and return "Label: value" lines, and GetSystemInfoJson runs eight of them in turn and
 * serializes the results with the current directory into indented JSON. The two address helpers
 * and GetMacAddress read network interfaces or a public service. No state is kept between calls,
 * so every method queries afresh and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Forms;

namespace ZalneLin
{
    /// <summary>
    /// Every member is static and the class has no fields, so it is used as a set of independent
    /// helpers rather than instantiated for state.
    /// </summary>
    public class SystemIdentity
    {
        // Generate unique System Identifier from various Hardware IDs
        public static string GenerateUniqueSystemIdentifier()
        {          
            // Each group is keyed by fixed names that are read back below. A key stays null until
            // the matching query has returned a row.
            var ids = new Dictionary<string, Dictionary<string, string>>
            {
                ["CPU"] = new Dictionary<string, string> { ["ProcessorId"] = null, ["SystemName"] = null },
                ["MOTHERBOARD"] = new Dictionary<string, string> { ["Manufacturer"] = null, ["Product"] = null, ["SerialNumber"] = null },
                ["DRIVE"] = new Dictionary<string, string> { ["Model"] = null, ["SerialNumber"] = null, ["Size"] = null },
                ["RDP"] = new Dictionary<string, string>()
            };

            // Get CPU Info
            var cpuInfo = new ManagementObjectSearcher("select * from Win32_Processor");
            // Each returned row overwrites the previous values, so with several processor rows the
            // last one wins; if no row returns, both keys stay null and are later concatenated as
            // nothing.
            foreach (ManagementObject managementObject in cpuInfo.Get())
            {
                // The null-conditional chain keeps null when the property is missing instead of
                // throwing, and spaces are stripped so "BFEB FBFF" becomes "BFEBFBFF".
                ids["CPU"]["ProcessorId"] = managementObject["ProcessorId"]?.ToString()?.Replace(" ", "");
                // SystemName comes from the environment rather than the WMI row, so it is the same
                // on every iteration.
                ids["CPU"]["SystemName"] = Environment.MachineName.Replace(" ", "");
            }

            // Get MotherBoard Info
            var boardInfo = new ManagementObjectSearcher("select * from Win32_BaseBoard");
            foreach (ManagementObject managementObject in boardInfo.Get())
            {
                ids["MOTHERBOARD"]["Manufacturer"] = managementObject["Manufacturer"]?.ToString()?.Replace(" ", "");
                ids["MOTHERBOARD"]["Product"] = managementObject["Product"]?.ToString()?.Replace(" ", "");
                // Underscores are stripped as well as spaces, e.g. "AB_12 34" becomes "AB1234".
                ids["MOTHERBOARD"]["SerialNumber"] = managementObject["SerialNumber"]?.ToString()?.Replace(" ", "")?.Replace("_", "");
            }

            // Get Drive Info
            string drive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)).Substring(0, 1);
            // The drive variable holds only the first character of the system folder's root, e.g.
            // "C:\Windows\System32" gives "C:\" and then "C", which is matched against logical
            // disk IDs below.
            var diskInfo = new ManagementObjectSearcher("select * from Win32_DiskDrive");
            foreach (ManagementObject managementObject in diskInfo.Get())
            {
                string deviceId = (string)managementObject["DeviceID"];
                // Walks from a physical disk to its partitions through the association class; the
                // disk's DeviceID is placed inside quotes in the query text.
                var partitionDiskDriveInfo = new ManagementObjectSearcher($"ASSOCIATORS OF {{Win32_DiskDrive.DeviceID='{deviceId}'}} WHERE AssocClass=Win32_DiskDriveToDiskPartition");

                foreach (ManagementObject moDisk in partitionDiskDriveInfo.Get())
                {
                    string partitionDeviceId = (string)moDisk["DeviceID"];
                    // Second hop: from each partition to the logical disks such as "C:" that live
                    // on it.
                    var logicalDiskDriveInfo = new ManagementObjectSearcher($"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{partitionDeviceId}'}} WHERE AssocClass=Win32_LogicalDiskToPartition");

                    foreach (ManagementBaseObject mo in logicalDiskDriveInfo.Get())
                    {
                        string logicalDeviceId = (string)mo["DeviceID"];

                        // With drive "C", a logical DeviceID of "C:" matches; the null check keeps
                        // a missing DeviceID from throwing.
                        if (logicalDeviceId?.StartsWith(drive) == true) // Run only for the drive holding the system folder
                        {
                            // Model, serial and size are read from the outer physical-disk row,
                            // not from the logical disk, so the values describe the whole disk
                            // holding the system drive.
                            ids["DRIVE"]["Model"] = managementObject["Model"]?.ToString()?.Replace(" ", "");
                            ids["DRIVE"]["SerialNumber"] = managementObject["SerialNumber"]?.ToString()?.Replace(" ", "")?.Replace("_", "");
                            ids["DRIVE"]["Size"] = managementObject["Size"]?.ToString()?.Replace(" ", "");
                            // The break leaves only the logical-disk loop; the partition and disk
                            // loops keep running, so a later disk that also matched would
                            // overwrite these values.
                            break;
                        }
                    }
                }
            }

            // Get RDP Info
            var isTerminalServerSession = SystemInformation.TerminalServerSession;
            // ClientName and SessionId are added only inside a remote session, and the read below
            // uses the same condition, so indexing the otherwise empty RDP dictionary cannot throw
            // KeyNotFoundException.
            if (isTerminalServerSession)
            {
                // If CLIENTNAME is not set, clientName is null and contributes nothing to the
                // identifier.
                var clientName = Environment.GetEnvironmentVariable("CLIENTNAME")?.Replace(" ", "");
                var sessionId = Process.GetCurrentProcess().SessionId;

                ids["RDP"]["ClientName"] = clientName;
                ids["RDP"]["SessionId"] = sessionId.ToString();
            }

            // Create Unique Device Identifier Characteristics
            long diskSpace = 0;
            // id starts empty so that the concatenations below always have a non-null base.
            string id = string.Empty;

            // When no system-drive size was found, diskSpace stays 0 and the processor values are
            // left out of the identifier entirely, so the result then starts with the baseboard
            // values.
            if (ids["DRIVE"]["Size"] != null)
            {
                // The size is a byte count string such as "512105932800", converted so it is later
                // appended in plain decimal digits.
                diskSpace = Convert.ToInt64(ids["DRIVE"]["Size"]);
                id = ids["CPU"]["ProcessorId"] + ids["CPU"]["SystemName"];
            }

            // Null values concatenate as empty text with no separator, e.g. "ASUS" + "PRIME" +
            // null yields "ASUSPRIME".
            id = id + ids["MOTHERBOARD"]["Manufacturer"] + ids["MOTHERBOARD"]["Product"] + ids["MOTHERBOARD"]["SerialNumber"];

            if (isTerminalServerSession)
            {
                // The session id is appended as digits, e.g. client "LAPTOP" and session 2 add
                // "LAPTOP2".
                id = id + ids["RDP"]["ClientName"] + ids["RDP"]["SessionId"];
            }

            // diskSpace is always appended, so a missing size adds a trailing "0".
            id = id + ids["DRIVE"]["Model"] + ids["DRIVE"]["SerialNumber"] + diskSpace;

            // Return the Generated HDID
            return id;
        }

        // Get Global External Public IP Address
        public static string GetPublicIPAddress()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // The URL comes from the PublicIpServiceUrl app setting, falling back to
                    // api.ipify.org; .Result blocks the calling thread until the response body
                    // arrives and returns it unchanged.
                    return client.GetStringAsync(System.Configuration.ConfigurationManager.AppSettings["PublicIpServiceUrl"] ?? "https://api.ipify.org").Result;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a network error or a non-success status from
                // GetStringAsync, is written to the console and turned into an empty string.
                Console.WriteLine("Error retrieving public IP: " + ex.Message);
                return string.Empty;
            }
        }

        // Get System Internal IP Address
        public static string GetSystemIPAddress()
        {
            // Unlike the public-address helper, this one returns null, not an empty string, when
            // nothing is found or an error occurs.
            string ipAddress = null;
            try
            {
                foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Interfaces are tried in the order the OS enumerates them, and the first up
                    // interface with an IPv4 address decides the result, which may be the loopback
                    // interface if it comes first.
                    if (networkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        foreach (var ip in networkInterface.GetIPProperties().UnicastAddresses)
                        {
                            // IPv6 unicast addresses are skipped; only InterNetwork (IPv4)
                            // addresses count.
                            if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                ipAddress = ip.Address.ToString();
                                return ipAddress;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error retrieving system IP: " + ex.Message);
            }
            return ipAddress;
        }

        // Get BIOS Info
        public static string GetBiosInfo()
        {
            // Each BIOS row adds six lines; a null property is formatted as an empty value after
            // its label.
            StringBuilder biosInfo = new StringBuilder();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS"))
            {
                foreach (ManagementObject bios in searcher.Get())
                {
                    biosInfo.AppendLine(string.Format("Name: {0}", bios["Name"]));
                    biosInfo.AppendLine(string.Format("Manufacturer: {0}", bios["Manufacturer"]));
                    biosInfo.AppendLine(string.Format("ReleaseDate: {0}", bios["ReleaseDate"]));
                    biosInfo.AppendLine(string.Format("Serial Number: {0}", bios["SerialNumber"]));
                    biosInfo.AppendLine(string.Format("SMBIOSBIOSVersion: {0}", bios["SMBIOSBIOSVersion"]));
                    biosInfo.AppendLine(string.Format("Version: {0}", bios["Version"]));
                }
            }
            return biosInfo.ToString();
        }

        // Get Operating System Info
        public static string GetOperatingSystemInfo()
        {
            StringBuilder osInfo = new StringBuilder();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
            {
                foreach (ManagementObject os in searcher.Get())
                {
                    // User and machine names are written once per operating-system row, inside the
                    // loop, not once per call.
                    osInfo.AppendLine("UserName: " + Environment.UserName);
                    osInfo.AppendLine("MachineName: " + Environment.MachineName);
                    osInfo.AppendLine(string.Format("Caption: {0}", os["Caption"]));
                    osInfo.AppendLine(string.Format("Version: {0}", os["Version"]));
                    osInfo.AppendLine(string.Format("OS Architecture: {0}", os["OSArchitecture"]));
                    osInfo.AppendLine(string.Format("Windows Directory: {0}", os["WindowsDirectory"]));
                    osInfo.AppendLine(string.Format("Serial Number: {0}", os["SerialNumber"]));
                    osInfo.AppendLine(string.Format("Build Number: {0}", os["BuildNumber"]));
                }
            }
            return osInfo.ToString();
        }

        // Get Mac Address
        public static string GetMacAddress()
        {
            string macAddress = string.Empty;
            // The first up interface in enumeration order is taken even if it has no hardware
            // address, as with loopback, in which case the result is empty.
            var firstUpNetworkInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(nic => nic.OperationalStatus == OperationalStatus.Up);
            if (firstUpNetworkInterface != null)
            {
                // PhysicalAddress.ToString gives hex digits without separators, e.g.
                // "00155D012345".
                macAddress = firstUpNetworkInterface.GetPhysicalAddress().ToString();
            }
            // Returns an empty string when no interface is up.
            return macAddress;
        }

        // Get CPU Info
        public static string GetCpuInfo()
        {
            StringBuilder cpuInfo = new StringBuilder();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor"))
            {
                // One block of nine lines is appended per processor row, with no blank line
                // between rows.
                foreach (ManagementObject cpu in searcher.Get())
                {
                    cpuInfo.AppendLine(string.Format("Caption: {0}", cpu["Caption"]));
                    cpuInfo.AppendLine(string.Format("Family: {0}", cpu["Family"]));
                    cpuInfo.AppendLine(string.Format("Name: {0}", cpu["Name"]));
                    cpuInfo.AppendLine(string.Format("NumberOfCores: {0}", cpu["NumberOfCores"]));
                    cpuInfo.AppendLine(string.Format("NumberOfEnabledCore: {0}", cpu["NumberOfEnabledCore"]));
                    cpuInfo.AppendLine(string.Format("NumberOfLogicalProcessors: {0}", cpu["NumberOfLogicalProcessors"]));
                    cpuInfo.AppendLine(string.Format("Processor ID: {0}", cpu["ProcessorId"]));
                    cpuInfo.AppendLine(string.Format("Serial Number: {0}", cpu["SerialNumber"]));
                    cpuInfo.AppendLine(string.Format("Socket Designation: {0}", cpu["SocketDesignation"]));
                }
            }
            return cpuInfo.ToString();
        }

        // Get GPU Info
        public static string GetGpuInfo()
        {
            StringBuilder gpuInfo = new StringBuilder();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController"))
            {
                foreach (ManagementObject gpu in searcher.Get())
                {
                    // The line labelled Name shows the Description property.
                    gpuInfo.AppendLine(string.Format("Name: {0}", gpu["Description"]));
                    gpuInfo.AppendLine(string.Format("Driver Date: {0}", gpu["DriverDate"]));
                    gpuInfo.AppendLine(string.Format("Driver Version: {0}", gpu["DriverVersion"]));
                    gpuInfo.AppendLine(string.Format("Max Refresh Rate: {0}", gpu["MaxRefreshRate"]));
                    gpuInfo.AppendLine(string.Format("Video Mode: {0}", gpu["VideoModeDescription"]));
                }
            }
            return gpuInfo.ToString();
        }

        // Get Motherboard Info
        public static string GetMotherboardInfo()
        {
            StringBuilder mbInfo = new StringBuilder();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard"))
            {
                foreach (ManagementObject mb in searcher.Get())
                {
                    // As with the GPU, the Name label is filled from Description.
                    mbInfo.AppendLine(string.Format("Name: {0}", mb["Description"]));
                    mbInfo.AppendLine(string.Format("Manufacturer: {0}", mb["Manufacturer"]));
                    mbInfo.AppendLine(string.Format("Product: {0}", mb["Product"]));
                    mbInfo.AppendLine(string.Format("Serial Number: {0}", mb["SerialNumber"]));
                    mbInfo.AppendLine(string.Format("Version: {0}", mb["Version"]));
                }
            }
            return mbInfo.ToString();
        }

        // Get Monitor Info
        public static string GetMonitorInfo()
        {
            StringBuilder monitorInfo = new StringBuilder();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DesktopMonitor"))
            {
                // One three-line block is appended per desktop monitor row; with no rows the
                // method returns an empty string.
                foreach (ManagementObject monitor in searcher.Get())
                {
                    monitorInfo.AppendLine(string.Format("Name: {0}", monitor["Name"]));
                    monitorInfo.AppendLine(string.Format("Manufacturer: {0}", monitor["MonitorManufacturer"]));
                    monitorInfo.AppendLine(string.Format("Monitor Type: {0}", monitor["MonitorType"]));
                }
            }
            return monitorInfo.ToString();
        }

        // Get Disk Drive Info
        public static string GetDiskDriveInfo()
        {
            StringBuilder diskInfo = new StringBuilder();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive"))
            {
                foreach (ManagementObject diskDrive in searcher.Get())
                {
                    // The Name label again shows Description.
                    diskInfo.AppendLine(string.Format("Name: {0}", diskDrive["Description"]));
                    diskInfo.AppendLine(string.Format("Firmware Revision: {0}", diskDrive["FirmwareRevision"]));
                    diskInfo.AppendLine(string.Format("Interface Type: {0}", diskDrive["InterfaceType"]));
                    diskInfo.AppendLine(string.Format("Manufacturer: {0}", diskDrive["Manufacturer"]));
                    diskInfo.AppendLine(string.Format("Model: {0}", diskDrive["Model"]));
                    diskInfo.AppendLine(string.Format("Partitions: {0}", diskDrive["Partitions"]));
                    diskInfo.AppendLine(string.Format("Serial Number: {0}", diskDrive["SerialNumber"]));
                    if (diskDrive["Size"] != null)
                    {
                        // 1073741824 is 2^30, so bytes become GiB rounded to two places, e.g.
                        // 512105932800 bytes gives 476.94.
                        double sizeInGb = Math.Round(Convert.ToDouble(diskDrive["Size"]) / 1073741824, 2);
                        diskInfo.AppendLine($"Size: {sizeInGb} GB");
                    }
                    else
                    {
                        diskInfo.AppendLine("Size: Unknown");
                    }
                    // Index is the disk's position as the system numbers it, shown as the drive
                    // order.
                    diskInfo.AppendLine(string.Format("Drive Order: {0}", diskDrive["Index"]));
                    // The blank line separates one drive's block from the next.
                    diskInfo.AppendLine();
                }
            }
            return diskInfo.ToString();
        }

        // Get Ram Info
        public static string GetRamInfo()
        {
            StringBuilder ramInfo = new StringBuilder();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory"))
            {
                foreach (ManagementObject ram in searcher.Get())
                {
                    // Capacity is printed as the raw byte value, unlike the disk size above, which
                    // is converted to GB.
                    ramInfo.AppendLine(string.Format("Capacity: {0}", ram["Capacity"]));
                    ramInfo.AppendLine(string.Format("Clock Speed: {0}", ram["Speed"]));
                    ramInfo.AppendLine(string.Format("Manufacturer: {0}", ram["Manufacturer"]));
                    ramInfo.AppendLine(string.Format("Part Number: {0}", ram["PartNumber"]));
                    ramInfo.AppendLine(string.Format("Serial Number: {0}", ram["SerialNumber"]));
                    ramInfo.AppendLine(string.Format("Device Locator: {0}", ram["DeviceLocator"]));
                    ramInfo.AppendLine(string.Format("Interleave Position: {0}", ram["InterleavePosition"]));
                    // The blank line separates memory modules.
                    ramInfo.AppendLine();
                }
            }
            return ramInfo.ToString();
        }

        /// <summary>
        /// Runs the eight text getters one after another, so total time is the sum of their WMI
        /// queries; the identifier, address and MAC helpers are not included.
        /// </summary>
        public static string GetSystemInfoJson()
        {
            // Each property is a multi-line string, so its line breaks appear as escaped newline
            // sequences inside the JSON values.
            var systemInfo = new
            {
                BiosInfo = GetBiosInfo(),
                OperatingSystemInfo = GetOperatingSystemInfo(),
                CpuInfo = GetCpuInfo(),
                GpuInfo = GetGpuInfo(),
                MotherboardInfo = GetMotherboardInfo(),
                MonitorInfo = GetMonitorInfo(),
                DiskDriveInfo = GetDiskDriveInfo(),
                RamInfo = GetRamInfo(),
                CurrentDirectory = Environment.CurrentDirectory
            };

            // Serialize system information to JSON with formatting
            return Newtonsoft.Json.JsonConvert.SerializeObject(systemInfo, Newtonsoft.Json.Formatting.Indented);
        }
    }
}
