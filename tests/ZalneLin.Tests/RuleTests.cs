/*
 * Tests four helpers: Base64 encoding of text, the integrity check that logs missing installed
 * files and unreadable cache records, the path check used during extraction, and the machine
 * report built from management queries. The integrity test builds a fresh temp folder, makes it
 * the current directory, initialises the app folders, passes the folder to Settings.ManageRwDir
 * and then seeds the download cache, so those setup calls must run before the check.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalneLin.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, which matters because one test here
    /// changes the process-wide current directory.
    /// </summary>
    [Collection("ui")]
    public class RuleTests
    {
        [Fact]
        public void Base64_round_trips_utf8_and_decodes_empty_input_to_empty()
        {
            Assert.Equal("TXlNb2RzXzEy", InternalClass.Base64Encode("MyMods_12"));
            // The non-ASCII character checks that multi-byte UTF-8 survives the round trip.
            Assert.Equal("Züge_7", InternalClass.Base64Decode(InternalClass.Base64Encode("Züge_7")));
            Assert.Equal("", InternalClass.Base64Decode(""));
        }

        [Fact]
        public void Integrity_check_logs_each_missing_installed_file_and_unreadable_record()
        {
            // A GUID in "N" format gives each run its own folder with no hyphens.
            string work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zl-" + Guid.NewGuid().ToString("N"))).FullName;
            Environment.CurrentDirectory = work;
            InternalClass.InitializeAppDirectories();
            Settings.ManageRwDir("set", work);
            File.WriteAllText(Path.Combine(work, "present.xml"), "");
            string cache = Path.Combine(work, "RWStorage", "DownloadCache");
            // One record lists a file that exists and one that does not, and the second record is
            // not valid JSON.
            File.WriteAllText(Path.Combine(cache, "a.save"), JsonConvert.SerializeObject(new[] { "present.xml", "Assets/gone.xml" }));
            File.WriteAllText(Path.Combine(cache, "b.save"), "not json");

            InternalClass.CheckValidSecurity();

            string log = File.ReadAllText(Path.Combine(work, "RWStorage", "Logs", "errors.log"));
            Assert.Contains("gone.xml", log);
            Assert.Contains("b.save", log);
            Assert.DoesNotContain("present.xml", log);
        }

        [Fact]
        public void Extraction_accepts_only_entries_inside_the_RailWorks_folder()
        {
            // The private static method is bound through reflection, so CreateDelegate throws if
            // its name or signature changes.
            var isInside = (Func<string, string, bool>)Delegate.CreateDelegate(typeof(Func<string, string, bool>),
                typeof(Home).GetMethod("IsInsideFolder", BindingFlags.NonPublic | BindingFlags.Static));
            string railWorks = Path.Combine(Path.GetTempPath(), "RailWorks");

            Assert.True(isInside(railWorks, "Assets/Zalne/Properties.xml"));
            Assert.False(isInside(railWorks, "../evil.xml"));
            // A sibling folder whose name starts with "RailWorks" must be rejected, which a plain
            // string-prefix test would accept.
            Assert.False(isInside(railWorks, "../RailWorks2/evil.xml"));
        }

        [Fact]
        public void System_report_reads_the_machine_through_its_management_queries()
        {
            // The expected values describe one specific machine, so these assertions hold only
            // where the queries return exactly them.
            JObject report = JObject.Parse(SystemIdentity.GetSystemInfoJson());

            Assert.Contains("Manufacturer: American Megatrends Inc.", (string)report["BiosInfo"]);
            Assert.Contains("Caption: Microsoft Windows 10 Pro", (string)report["OperatingSystemInfo"]);
            Assert.Contains("NumberOfCores: 6", (string)report["CpuInfo"]);
            Assert.Contains("Product: PRIME Z370-A", (string)report["MotherboardInfo"]);
            Assert.Contains("Size: 465.76 GB", (string)report["DiskDriveInfo"]);
            Assert.Contains("Capacity: 8589934592", (string)report["RamInfo"]);
        }
    }
}
