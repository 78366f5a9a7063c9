using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalneLin
{
    public static class InternalClass
    {
        // The program's own key under HKEY_CURRENT_USER; sign-in stores the session token here.
        public const string RegistryKeyPath = @"Software\ZalneLin";

        public static readonly string productVersion = typeof(InternalClass).Assembly.GetName().Version.ToString(3);

        private static string StorageDir => Path.Combine(Environment.CurrentDirectory, "RWStorage");

        public static string ManageAuthToken(string action)
        {
            using var key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath);
            return key.GetValue("AuthToken") as string ?? string.Empty;
        }

        public static void ManageSecurity(bool enabled)
        {
            using var key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath);
            key.SetValue("SecurityEnabled", enabled ? 1 : 0, RegistryValueKind.DWord);
        }

        // Held open while the process runs; the OS drops its lock when the process ends or is killed.
        private static FileStream instanceLock;

        /// <summary>
        /// Locks the first byte of a file in the temp folder for the life of the process. A named
        /// Mutex is not seen by another process under Mono, but a byte-range lock is, so a second
        /// copy fails to take it and ends. Later windows of the same process keep the held lock.
        /// </summary>
        public static void SingleAppInstance()
        {
            if (instanceLock != null)
                return;
            var stream = new FileStream(Path.Combine(Path.GetTempPath(), "ZalneLin.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                stream.Lock(0, 1);
                instanceLock = stream;
            }
            catch (IOException)
            {
                MessageBox.Show("The downloader is already running.", "JALSANO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Environment.Exit(0);
            }
        }

        public static void InitializeAppDirectories()
        {
            Directory.CreateDirectory(Path.Combine(StorageDir, "Downloads"));
            Directory.CreateDirectory(Path.Combine(StorageDir, "DownloadCache"));
            Directory.CreateDirectory(Path.Combine(StorageDir, "Logs"));
        }

        public static void LogErrors(string message)
        {
            try
            {
                File.AppendAllText(Path.Combine(StorageDir, "Logs", "errors.log"), $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}{Environment.NewLine}");
            }
            catch (Exception)
            {
            }
        }

        public static string Base64Encode(string plainText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
        }

        public static string Base64Decode(string base64Text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64Text));
        }

        public static void CheckForUpdates()
        {
            try
            {
                var response = JObject.Parse(HttpClass.HttpGet("app/version?ver=" + productVersion, ManageAuthToken("get")));
                string latestVersion = response["data"]?["latest_version"]?.ToString();
                if ((bool?)response["success"] == true && new Version(latestVersion) > new Version(productVersion))
                {
                    MessageBox.Show($"A new version ({latestVersion}) is available. Download it from:\n{response["data"]["download_url"]}", "Update Available", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                LogErrors("An error occurred at CheckForUpdates: " + ex.Message);
            }
        }

        /// <summary>
        /// Every file that an install record lists must still be in the RailWorks folder.
        /// </summary>
        public static void CheckValidSecurity()
        {
            string railworksDir = Settings.ManageRwDir("get");
            foreach (string record in Directory.GetFiles(Path.Combine(StorageDir, "DownloadCache"), "*.save"))
            {
                List<string> files;
                try
                {
                    files = JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(record)) ?? new List<string>();
                }
                catch (Exception ex)
                {
                    LogErrors($"Unreadable install record {record}: {ex.Message}");
                    continue;
                }

                foreach (string file in files)
                {
                    if (!File.Exists(Path.Combine(railworksDir, file)))
                    {
                        LogErrors($"Installed file is missing: {Path.Combine(railworksDir, file)}");
                    }
                }
            }
        }
    }
}
