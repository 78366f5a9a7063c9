using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalneLin.Tests
{
    [Collection("ui")]
    public class JobTests
    {
        /// <summary>
        /// The program's key under HKEY_CURRENT_USER. Tests read and restore values there.
        /// </summary>
        private const string key = @"HKEY_CURRENT_USER\" + InternalClass.RegistryKeyPath;

        private static string[] Ids(Session s) => s.List.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        [Fact]
        public void Start_lists_only_the_purchased_products_and_prepares_storage()
        {
            Session.Run(s =>
            {
                // The data file lists products 101 and 102 in this order, and neither is installed
                // at start.
                Assert.Equal(new[] { "101", "102" }, Ids(s));
                Assert.Equal("Not Installed", s.Status("101"));
                Assert.Empty(s.Messages);
                Assert.True(Directory.Exists(Path.Combine(s.WorkDir, "RWStorage", "DownloadCache")));
            });
        }

        [Fact]
        public void Filter_shows_mods_and_scenarios_with_their_own_columns_and_reload_keeps_them()
        {
            Session.Run(s =>
            {
                // Index 1 shows mods and index 2 shows scenarios, whose ids are 2xx and 3xx.
                s.Filter(1);
                Assert.Equal(new[] { "201", "202" }, Ids(s));
                Assert.Equal("Description", s.List.Columns[3].Text);

                s.Filter(2);
                // Reload keeps the scenario filter rather than going back to products.
                s.Click("btnReloadList");
                Assert.Equal(new[] { "301", "302" }, Ids(s));
                Assert.Equal("Freight (Winter)", s.List.Items[0].SubItems[1].Text);
            });
        }

        [Fact]
        public void Empty_list_shows_the_service_message_and_rolls_back_to_scenarios()
        {
            Session.Run(s =>
            {
                s.Filter(2);
                // The empty mods list lasts only through this Filter call. The file is restored
                // when the call returns.
                using (Service.Edit(data => data["mods"] = new JArray()))
                    s.Filter(1);

                s.WaitForMessage("No mods were found");
                // The filter falls back to the index that last listed items.
                Assert.Equal(2, s.Field<ComboBox>("cboAddonFilter").SelectedIndex);
                Assert.Equal(new[] { "301", "302" }, Ids(s));
            });
        }

        // The service writes its dates with AM and PM; this culture names them otherwise.
        private static void KoreanCulture(Session s) => Thread.CurrentThread.CurrentCulture = new CultureInfo("ko-KR");

        [Fact]
        public void Install_extracts_with_the_password_tags_the_xml_and_records_the_files()
        {
            Session.Run(s =>
            {
                s.Install("101");

                string xml = File.ReadAllText(Path.Combine(s.RailWorks, "Assets", "ZalneWorks", "Class66", "Properties.xml"));
                // The user's uuid must replace the value packaged in the tag.
                Assert.Contains($"KEY_{Service.Uuid}_OUT", xml);
                Assert.DoesNotContain("20030823_OUT", xml);
                // The record is a JSON array of paths relative to the RailWorks folder. Package
                // 101 holds three files.
                var recorded = JsonConvert.DeserializeObject<string[]>(File.ReadAllText(s.Record("MyLibrary", "101")));
                Assert.Equal(3, recorded.Length);
                Assert.All(recorded, f => Assert.True(File.Exists(Path.Combine(s.RailWorks, f))));
                Assert.Equal("Installed", s.Status("101"));
            }, beforeStart: KoreanCulture);
        }

        [Fact]
        public void Failed_extraction_is_reported_as_failed_and_not_as_installed()
        {
            Session.Run(s =>
            {
                // A password that no longer opens the package: every entry fails.
                s.Select("102");
                // Changes the second product's password until the scope ends.
                using (Service.Edit(data => data["products"][1]["password"] = "changed"))
                {
                    s.Click("btnInstallReInstall");
                    s.WaitForMessage("Extraction failed.");
                    // Waits for the controls to return, so the job has ended before the password
                    // is restored.
                    Session.WaitFor(() => s.Button("btnExitApp").Enabled, "the controls");
                }
                Assert.DoesNotContain(s.Messages, m => m.Contains("successfully downloaded"));
                Assert.Equal("Not Installed", s.Status("102"));

                // A cached package that is no zip: opening it throws.
                s.Install("101");
                File.WriteAllText(s.Zip("MyLibrary", "101"), "not a zip");
                s.Select("101");
                // No reuses the cached package instead of downloading it again.
                s.Answers.Enqueue(DialogResult.No);
                int seen = s.Messages.Count;
                s.Click("btnInstallReInstall");
                // Messages[seen] is the re-install question and seen + 1 is the failure. Exactly
                // two messages means no success message followed.
                Session.WaitFor(() => s.Messages.Count > seen + 1 && s.Button("btnExitApp").Enabled, "the re-install");
                Assert.Contains("Extraction failed.", s.Messages[seen + 1]);
                Assert.Equal(seen + 2, s.Messages.Count);
            });
        }

        [Fact]
        public void ReInstall_No_extracts_the_cached_package_again_without_downloading()
        {
            Session.Run(s =>
            {
                s.Install("102");
                string file = Path.Combine(s.RailWorks, "Content", "Routes", "ValleyLine", "ReadMe.txt");
                File.Delete(file);
                // An unchanged package time shows the package was not downloaded again.
                DateTime packageTime = File.GetLastWriteTimeUtc(s.Zip("MyLibrary", "102"));

                s.Select("102");
                Assert.Equal("Re-Install", s.Button("btnInstallReInstall").Text);
                Assert.True(s.Button("btnUnInstall").Visible);
                s.Answers.Enqueue(DialogResult.No);
                int seen = s.Messages.Count;
                s.Click("btnInstallReInstall");

                s.WaitForMessage("successfully downloaded");
                Assert.Contains("Re-Install", s.Messages[seen]);
                Assert.True(File.Exists(file));
                Assert.Equal(packageTime, File.GetLastWriteTimeUtc(s.Zip("MyLibrary", "102")));
            });
        }

        [Fact]
        public void Update_is_offered_when_the_service_is_newer_than_the_install()
        {
            Session.Run(s =>
            {
                s.Filter(1);
                s.Install("201");
                // Backdating the record makes the service's date newer than the install.
                File.SetLastWriteTime(s.Record("MyMods", "201"), new DateTime(2026, 1, 1));
                s.Click("btnReloadList");
                Assert.Equal("Update!!", s.Status("201"));

                s.Select("201");
                Assert.Equal("Update", s.Button("btnInstallReInstall").Text);
                s.WaitForMessage("An update is available");
                int seen = s.Messages.Count;
                s.Click("btnInstallReInstall");
                Session.WaitFor(() => s.Messages.Skip(seen).Any(m => m.Contains("successfully downloaded")), "the update");
                // The update rewrites the record, so its time moves past the backdated one.
                Assert.True(File.GetLastWriteTime(s.Record("MyMods", "201")) > new DateTime(2026, 1, 1));
                Assert.Equal("Installed", s.Status("201"));
            }, beforeStart: KoreanCulture);
        }

        [Fact]
        public void Cancel_during_download_removes_the_partial_package_and_returns_the_controls()
        {
            Session.Run(s =>
            {
                s.Select("102");
                Assert.Equal("Install", s.Button("btnInstallReInstall").Text);
                s.Click("btnInstallReInstall");
                s.Click("btnCancel");

                s.WaitForMessage("Download cancelled");
                Assert.False(File.Exists(s.Zip("MyLibrary", "102")));
                Assert.True(s.Button("btnExitApp").Enabled);
                Assert.False(s.Button("btnCancel").Visible);
            });
        }

        [Fact]
        public void Uninstall_deletes_the_listed_files_the_record_and_the_package()
        {
            Session.Run(s =>
            {
                s.Filter(2);
                s.Install("302");
                s.Select("302");
                s.Click("btnUnInstall");

                s.WaitForMessage("uninstalled successfully");
                Assert.Empty(Directory.GetFiles(s.RailWorks, "*", SearchOption.AllDirectories));
                Assert.False(File.Exists(s.Record("MyScenarios", "302")));
                Assert.False(File.Exists(s.Zip("MyScenarios", "302")));
                Assert.Equal("Not Installed", s.Status("302"));
            });
        }

        [Fact]
        public void Folder_saved_in_Settings_is_where_the_next_install_goes()
        {
            Session.Run(s =>
            {
                s.Click("btnSetting");
                Settings settings = Application.OpenForms.OfType<Settings>().Single();
                Control folder = settings.Controls["txtRailworksDir"];
                // An empty folder is refused with a message, and the window stays open.
                folder.Text = "";
                ((Button)settings.Controls["btnSave"]).PerformClick();
                s.WaitForMessage("Please choose the RailWorks directory");

                string chosen = Path.Combine(s.WorkDir, "Chosen");
                folder.Text = chosen;
                ((Button)settings.Controls["btnSave"]).PerformClick();
                // A folder that does not exist yet is accepted, and saving it closes the window.
                Assert.True(settings.IsDisposed);

                s.Install("101");
                Assert.True(File.Exists(Path.Combine(chosen, "Assets", "ZalneWorks", "Class66", "Properties.xml")));
                // Service.Dispose puts the machine's own folder back after the run.
                Assert.Equal(chosen, Settings.ManageRwDir("get"));
            });
        }

        /// <summary>Runs a session after changing the stored session token, and puts the token back.</summary>
        private static void RunWithToken(Action changeToken, Action<Session> test)
        {
            // Saved before the session changes it and written back in finally, so later tests keep
            // a working token.
            object token = Registry.GetValue(key, "AuthToken", null);
            try
            {
                Session.Run(test, beforeStart: s => changeToken());
            }
            finally
            {
                Registry.SetValue(key, "AuthToken", token);
            }
        }

        [Fact]
        public void Start_without_a_session_stops_after_the_session_message()
        {
            // With no token the program shows one message and closes Home.
            RunWithToken(() => Registry.CurrentUser.OpenSubKey(InternalClass.RegistryKeyPath, true).DeleteValue("AuthToken"), s =>
            {
                s.WaitForMessage("Your session has expired");
                Assert.Single(s.Messages);
                Assert.True(s.Home.IsDisposed);
            });
        }

        private static string Xdotool(string arguments)
        {
            using var xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            return xdotool.StandardOutput.ReadToEnd().Trim();
        }

        [Fact]
        public void Second_copy_is_refused_with_a_message_and_ends_when_it_is_closed()
        {
            Session.Run(s =>
            {
                // The copy runs in the RailWorks folder, so a RWStorage folder there would show
                // that it went past the refusal.
                using var copy = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(Service.Dir, "ZalneLin.exe")}\"") { UseShellExecute = false, WorkingDirectory = s.RailWorks });
                try
                {
                    string box = "";
                    // xdotool prints matching window ids one per line. Empty output means the box
                    // is not shown yet.
                    Session.WaitFor(() => (box = Xdotool("search --name ^JALSANO$")) != "", "the copy's message");
                    Xdotool($"key --window {box.Split('\n')[0]} Return");

                    Assert.True(copy.WaitForExit(30000));
                    Assert.False(Directory.Exists(Path.Combine(s.RailWorks, "RWStorage")));
                    Assert.True(s.Home.Visible);
                }
                finally
                {
                    // A copy that has not exited is killed so it cannot outlive the test.
                    if (!copy.HasExited) copy.Kill();
                }
            });
        }

        [Fact]
        public void Start_tells_of_a_newer_program_version()
        {
            // The edit spans the whole session because the version is checked at start.
            using (Service.Edit(data => data["app"]["latest_version"] = "9.1.0"))
                Session.Run(s => Assert.Contains(s.Messages, m => m.StartsWith("Update Available: A new version (9.1.0)")));
        }

        [Fact]
        public void Exit_turns_protection_off()
        {
            Session.Run(s =>
            {
                // The value is 1 while Home runs and 0 after Exit. GetValue returns a DWORD as an
                // int.
                Assert.Equal(1, Registry.GetValue(key, "SecurityEnabled", null));
                s.Click("btnExitApp");
                Assert.Equal(0, Registry.GetValue(key, "SecurityEnabled", null));
                Assert.True(s.Home.IsDisposed);
            });
        }

        [Fact]
        public void Wrong_token_ends_in_the_services_message_not_a_crash()
        {
            // An unknown token gets the service's own message and an empty list.
            RunWithToken(() => Registry.SetValue(key, "AuthToken", "expired-token"), s =>
            {
                s.WaitForMessage("Your session is invalid or has expired");
                Assert.Empty(s.List.Items);
            });
        }
    }
}
