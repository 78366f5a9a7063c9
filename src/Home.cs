/*
 * Drives the main window of a desktop client that lists a user's purchased add-ons and mods from a
 * web service and marks which ones are installed locally. Home_Load runs a fixed startup sequence:
 * it stops if there is no stored token, fetches the user (which fills serverUri for the
 * file-server check), builds the filter dropdown and loads the purchased list. changeFilter stores
 * the chosen category in selectedFilterType and calls the matching loader. Loaders record
 * lastSuccessfulFilterIndex so rollbackStatus can return to the last category that loaded. Each
 * loader rebuilds the ListView and compares a per-item cache file's write time with the server's
 * updated_at.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bunifu.UI.WinForms;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Win32;
using Bunifu.UI.WinForms.BunifuButton;

namespace ZalneLin
{
    public partial class Home : Form
    {

        private readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Read once when the form is constructed. ValidateToken and every request in this form use
        /// this cached value, so a token changed elsewhere later is not seen here.
        /// </summary>
        private string token = InternalClass.ManageAuthToken("get");
        private DateTime lastUpdateTime = DateTime.UtcNow;
        private bool isAddonFilterInitialized = false;
        private bool eventHandlersAttached = false;
        public string userID = string.Empty;
        public string userUUID = string.Empty;
        /// <summary>
        /// Stays empty until GetUser reads config.downloading_server_url, so CheckFileServerOnline
        /// must run after GetUser.
        /// </summary>
        public string serverUri = string.Empty;
        public string CurrentInstallType = string.Empty;
        /// <summary>
        /// Holds the current category as a string. The list loaders prefix it to an item id to
        /// build the cache-file name, so the same id in two categories maps to two different files.
        /// It starts as MyLibrary to match dropdown index 0, which Home_Load loads directly.
        /// </summary>
        private string selectedFilterType = "MyLibrary";
        private HttpClient httpClient;
        private CancellationTokenSource cts;
        private string currentFileID = string.Empty;
        private string currentFileType = string.Empty;
        private string currentFilePassword = string.Empty;

        private volatile bool isDownloading = false;

        /// <summary>
        /// Read once at construction. ValidateRailworksDir only warns when it is empty and does not
        /// stop loading.
        /// </summary>
        public string railworksDir = Settings.ManageRwDir("get");

        private DateTime _lastUiUpdate = DateTime.MinValue;
        private long _lastReportedBytes = 0L;

        /// <summary>
        /// Dropdown index of the last category whose list arrived as a JSON array, or -1 before any
        /// has. rollbackStatus writes it back as SelectedIndex, so it relies on each item's Value
        /// matching its position.
        /// </summary>
        private int lastSuccessfulFilterIndex = -1;
        /// <summary>
        /// Index that changeFilter is trying now. rollbackStatus compares it with the last success
        /// so it never falls back to the same category that just failed.
        /// </summary>
        private int currentAttemptedFilterIndex = -1;

        private IContainer components;
        private BunifuFormDock bunifuFormDock1;
        private PictureBox btnMinimize;
        private BunifuGroupBox bunifuGroupBox1;
        private BunifuButton2 btnInstallReInstall;
        private ListView AddonsDownloaderList;
        private BunifuDropdown cboAddonFilter;
        private BunifuButton2 btnReloadList;
        private BunifuProgressBar progressBar;
        private BunifuLabel bunifuLabel1;
        private BunifuLabel appver;
        private BunifuLabel downloadStatusLbl;
        private PictureBox pictureBox1;
        private BunifuLoader loader;
        private BunifuLabel bunifuLabel2;
        private BunifuLabel bunifuLabel3;
        private BunifuLabel bunifuLabel5;
        private BunifuLabel bunifuLabel4;
        private BunifuLabel namelbl;
        private BunifuLabel bunifuLabel6;
        private BunifuLabel sizelbl;
        private BunifuLabel versionlbl;
        private BunifuLabel creatorlbl;
        private BunifuLabel categorylbl;
        private BunifuLabel downloadAtlbl;
        private BunifuLabel lastInstalledAtlbl;
        private BunifuLabel purchasedonlbl;
        private BunifuLabel releasedonlbl;
        private BunifuLabel bunifuLabel16;
        private BunifuLabel bunifuLabel17;
        private BunifuLabel bunifuLabel18;
        private BunifuLabel bunifuLabel19;
        private BunifuButton2 btnExitApp;
        private BunifuButton2 btnSetting;
        private System.Windows.Forms.Timer securityCheckTimer;
        private BunifuButton2 btnUnInstall;
        private BunifuPictureBox imagePreview;
        private BunifuButton2 btnCancel;

        public Home()
        {
            InitializeComponent();
            // productVersion is also sent as the ver parameter on the user and list requests
            // below.
            appver.Text = "App version: v" + InternalClass.productVersion;
        }

        private void ValidateRailworksDir()
        {
            // Only shows a warning; Home_Load goes on loading lists even when the directory is
            // empty.
            if (string.IsNullOrEmpty(railworksDir))
            {
                MessageBox.Show("Opps! Railworks directory is not set. Please set the Railworks directory in the settings.",
                "Railworks Directory Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void CheckFilesIntegrity()
        {
            // The interval is in milliseconds, so the check fires three seconds after the timer
            // starts.
            securityCheckTimer.Interval = 3000;
            // Removing before adding keeps a single subscription if this method runs again.
            // Removing a handler that is not attached does nothing.
            securityCheckTimer.Tick -= SecurityCheckTimer_Tick;
            securityCheckTimer.Tick += SecurityCheckTimer_Tick;
            securityCheckTimer.Start();
        }

        /// <summary>
        /// The order matters. The token check must come before any request. GetUser must precede
        /// CheckFileServerOnline because it fills serverUri. PopulateAddonFilter must precede
        /// GetProductList so the dropdown already shows the category whose list is loaded.
        /// </summary>
        private void Home_Load(object sender, EventArgs e)
        {
            resetUI();
            InternalClass.SingleAppInstance();
            InternalClass.InitializeAppDirectories();
            ValidateToken();
            // Application.Exit inside ValidateToken does not abort this method, so the token is
            // tested again here to skip all network calls.
            if (string.IsNullOrEmpty(token)) return;
            ValidateRailworksDir();
            InternalClass.CheckForUpdates();
            GetUser();
            PopulateAddonFilter();
            // Loaded directly rather than through changeFilter. selectedFilterType still holds its
            // initial MyLibrary, which matches dropdown index 0.
            GetProductList();
            CheckFileServerOnline();
            CheckFilesIntegrity();
            InternalClass.ManageSecurity(true);
        }

        private void SecurityCheckTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer one-shot: the check runs once, three seconds after
            // CheckFilesIntegrity starts it, and is not repeated.
            securityCheckTimer.Stop();

            try
            {
                InternalClass.CheckValidSecurity();
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees nothing and the form keeps running.
                InternalClass.LogErrors($"Security check error: {ex.Message}");
            }
        }

        private void resetUI()
        {
            // Returns the details panel and download controls to their idle state. changeFilter
            // calls this before every reload so details from an earlier selection do not stay
            // visible.
            LoadImageToPictureBox("default");
            progressBar.Visible = false;
            btnCancel.Visible = false;
            btnCancel.Enabled = false;
            btnInstallReInstall.Visible = false;
            btnUnInstall.Visible = false;
            loader.Visible = false;
            progressBar.Value = 0;
            downloadStatusLbl.Visible = false;
            lastInstalledAtlbl.Text = "Unknown";
            downloadAtlbl.Text = "Unknown";
            purchasedonlbl.Text = "Unknown";
            releasedonlbl.Text = "Unknown";
            sizelbl.Text = "Unknown";
            versionlbl.Text = "Unknown";
            creatorlbl.Text = "Unknown";
            categorylbl.Text = "Unknown";
            namelbl.Text = "Unknown";
            LoadImageToPictureBox("default");
        }

        public void ValidateToken()
        {
            if (string.IsNullOrEmpty(token))
            {
                MessageBox.Show("Your session has expired due to inactivity or logout. Please sign in again to continue.\n\nThank you for using JalsaNo.", "SESSION EXPIRED | JALSANO");
                // Exit closes the windows only once control returns to the message loop. Until
                // then the calling code keeps running, which is why Home_Load rechecks the token.
                Application.Exit();
                return;
            }
        }

        public void CheckFileServerOnline()
        {
            // The result is only reported; loading continues whether or not the server answered.
            // serverUri is empty here if GetUser failed or the config lacked the URL.
            if (!HttpClass.IsFileServerOnline(serverUri))
            {
                MessageBox.Show("Opps! Its seems the file server is offline. Please try again later. Please contact the support team if the issue persists.", "JALSANO");
                return;
            }
        }

        public void GetUser()
        {
            try
            {
                // An empty or null body stops here and leaves userID, userUUID and serverUri at
                // their empty defaults.
                string responseBody = HttpClass.HttpGet($"auth/user?ver={InternalClass.productVersion}", token);
                if (string.IsNullOrEmpty(responseBody))
                {
                    MessageBox.Show("Server response is empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var jsonResponse = JsonConvert.DeserializeObject<JObject>(responseBody);
                // The nullable cast yields null when success is missing, which falls to the else
                // branch. Only an explicit true is accepted.
                if (jsonResponse != null && (bool?)jsonResponse["success"] == true)
                {
                    var data = jsonResponse["data"];
                    if (data == null)
                    {
                        MessageBox.Show("User data is missing in the response.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // Missing ids become N/A, but a missing server URL becomes an empty string, so
                    // CheckFileServerOnline receives an empty value rather than a placeholder.
                    userID = data["user"]?["id"]?.ToString() ?? "N/A";
                    userUUID = data["user"]?["uuid"]?.ToString() ?? "N/A";
                    serverUri = data["config"]?["downloading_server_url"]?.ToString() ?? string.Empty;
                }
                else
                {
                    MessageBox.Show(jsonResponse?["message"]?.ToString() ?? "Unknown error", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (JsonException jsonEx)
            {
                // JSON errors are shown but not logged; any other exception is both logged and
                // shown.
                MessageBox.Show("JSON Parsing Error: " + jsonEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                InternalClass.LogErrors("An error occurred at GetUser: " + ex.Message);
                MessageBox.Show("An error occurred: " + ex.Message, "User Info Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void PopulateAddonFilter()
        {
            // Each Value must equal the item's position. changeFilter parses Value into the switch
            // index, and rollbackStatus writes a stored index back as SelectedIndex.
            List<ListItem> addonTypes = new List<ListItem>
            {
                new ListItem("My Purchased", "0"),
                new ListItem("Mods", "1"),
                new ListItem("Scenario", "2"),
            };

            cboAddonFilter.DataSource = addonTypes;
            cboAddonFilter.DisplayMember = "Text";
            cboAddonFilter.ValueMember = "Value";

            // The flag is set only after this assignment. Any SelectedIndexChanged raised while
            // binding finds it false, so changeFilter returns after resetUI without loading;
            // Home_Load then loads the first list itself.
            cboAddonFilter.SelectedIndex = 0;
            isAddonFilterInitialized = true;
        }

        private void cboAddonFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            changeFilter();
        }

        private void btnReloadList_Click(object sender, EventArgs e)
        {
            changeFilter();
        }

        /// <summary>
        /// Maps a dropdown index to the category string used in cache-file names, and unknown
        /// indexes fall back to MyLibrary. Example: index 1 sets MyMods, so a mod with id 7 is
        /// looked up under the encoded form of MyMods_7.
        /// </summary>
        private void saveSelectionType(int selectedType)
        {
            switch (selectedType)
            {
                case 0:
                    selectedFilterType = "MyLibrary";
                    break;
                case 1:
                    selectedFilterType = "MyMods";
                    break;
                case 2:
                    selectedFilterType = "MyScenarios";
                    break;
                default:
                    selectedFilterType = "MyLibrary";
                    break;
            }
        }

        private void changeFilter()
        {
            // The reset runs before the initialization guard, so the details panel is cleared on
            // every selection change.
            resetUI();

            if (!isAddonFilterInitialized)
                return;

            loader.Visible = true;

            ListItem selectedItem = (ListItem)cboAddonFilter.SelectedItem;
            if (selectedItem == null)
            {
                loader.Visible = false;
                return;
            }

            // This local int shadows the string field of the same name; the field changes only
            // through saveSelectionType. int.Parse sits outside the try below, so its exceptions
            // do not reach rollbackStatus.
            int selectedFilterType = int.Parse(selectedItem.Value);
            // Recorded before loading so rollbackStatus can tell whether the last good category is
            // a different one.
            currentAttemptedFilterIndex = selectedFilterType;

            try
            {
                switch (selectedFilterType)
                {
                    case 0:
                        // saveSelectionType runs before the loader because the loader reads
                        // selectedFilterType to build cache-file names.
                        saveSelectionType(0);
                        GetProductList();
                        break;
                    case 1:
                        saveSelectionType(1);
                        GetModsList();
                        break;
                    case 2:
                        saveSelectionType(2);
                        GetScenarioList();
                        break;
                    default:
                        // Not reachable with the three bound items. If it were reached, the catch
                        // below would treat it like a failed load.
                        throw new InvalidOperationException("Invalid filter index.");
                }
            }
            catch
            {
                // Exceptions that escape the loader land here. GetProductList and GetModsList
                // handle their own errors, so for those two this catch is reached only through the
                // default case.
                rollbackStatus();
            }
            finally
            {
                // Also runs after rollbackStatus and its nested changeFilter call, so the loader
                // is hidden once the whole chain has finished.
                loader.Visible = false;
            }
        }

        private void rollbackStatus()
        {
            // Rolls back only when some category has loaded before and it is not the one that just
            // failed. Example: mods fail with lastSuccessfulFilterIndex 0 and
            // currentAttemptedFilterIndex 1, so the dropdown returns to 0 and products reload. If
            // products fail with both values at 0, the application exits.
            if (lastSuccessfulFilterIndex != -1 && lastSuccessfulFilterIndex != currentAttemptedFilterIndex)
            {
                // The handler is detached so that setting SelectedIndex does not start a second
                // changeFilter; the reload is triggered explicitly below instead.
                cboAddonFilter.SelectedIndexChanged -= cboAddonFilter_SelectedIndexChanged;
                cboAddonFilter.SelectedIndex = lastSuccessfulFilterIndex;
                cboAddonFilter.SelectedIndexChanged += cboAddonFilter_SelectedIndexChanged;

                changeFilter(); // Retry with valid index
            }
            else
            {
                MessageBox.Show("All filters failed. Exiting application.", "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
        }


        public void GetProductList()
        {
            try
            {
                // Used by Home_Load and by changeFilter for dropdown index 0.
                string responseBody = HttpClass.HttpGet($"list/products?ver={InternalClass.productVersion}", token);
                if (string.IsNullOrEmpty(responseBody))
                {
                    MessageBox.Show("Server response is empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var jsonResponse = JsonConvert.DeserializeObject<JObject>(responseBody);

                if (string.IsNullOrEmpty(responseBody))
                {
                    MessageBox.Show("Server response is empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                if (jsonResponse != null && (bool?)jsonResponse["success"] == true)
                {
                    // A data value that is not an array, including a missing one, leaves the list
                    // as it was and reports a format error.
                    if (jsonResponse["data"] is JArray dataArray)
                    {
                        // Recorded as soon as the response shape is accepted, before any rows are
                        // built.
                        lastSuccessfulFilterIndex = 0; // "My Purchased"

                        // Columns are cleared along with items because each category uses its own
                        // column set.
                        AddonsDownloaderList.Items.Clear();
                        AddonsDownloaderList.Columns.Clear();
                        AddonsDownloaderList.View = View.Details;
                        AddonsDownloaderList.FullRowSelect = true;
                        // OwnerDraw makes the ListView raise the draw events below for every
                        // header, row and cell. Without the DrawItem and DrawSubItem handlers,
                        // rows would not be painted.
                        AddonsDownloaderList.OwnerDraw = true;

                        AddonsDownloaderList.Columns.AddRange(new ColumnHeader[]
                        {
                            new ColumnHeader() { Text = "ID", Width = 60 },
                            new ColumnHeader() { Text = "Category", Width = 150 },
                            new ColumnHeader() { Text = "Name", Width = 200 },
                            new ColumnHeader() { Text = "Created By", Width = 150 },
                            new ColumnHeader() { Text = "Type", Width = 350 },
                            new ColumnHeader() { Text = "Version", Width = 70 },
                            new ColumnHeader() { Text = "Update", Width = 135 },
                            new ColumnHeader() { Text = "Status", Width = 135 }
                        });

                        // eventHandlersAttached is shared with GetModsList. Whichever list loads
                        // first attaches the handlers, and later reloads do not add duplicates
                        // that would paint each header more than once.
                        if (!eventHandlersAttached)
                        {
                            // Attach one-time handlers for header/cell customization
                            AddonsDownloaderList.DrawColumnHeader += (sender, e) =>
                            {
                                // Only the header is custom-painted, with a near-black fill and
                                // grey, vertically centred text.
                                using var headerBackBrush = new SolidBrush(Color.FromArgb(15, 15, 15));
                                using var headerForeBrush = new SolidBrush(Color.FromArgb(162, 164, 170));
                                e.Graphics.FillRectangle(headerBackBrush, e.Bounds);
                                TextRenderer.DrawText(e.Graphics, e.Header.Text, AddonsDownloaderList.Font, e.Bounds, Color.FromArgb(162, 164, 170), TextFormatFlags.VerticalCenter);
                            };

                            // DrawDefault hands rows and cells back to standard rendering, so only
                            // the headers look custom.
                            AddonsDownloaderList.DrawItem += (sender, e) => { e.DrawDefault = true; };
                            AddonsDownloaderList.DrawSubItem += (sender, e) => { e.DrawDefault = true; };
                            // Invalidating on resize repaints the custom headers at their new
                            // bounds.
                            AddonsDownloaderList.Resize += (sender, e) => { AddonsDownloaderList.Invalidate(); };

                            eventHandlersAttached = true;
                        }

                        // Populate items
                        foreach (var item in dataArray)
                        {
                            if (item != null)
                            {
                                string id = item["id"]?.ToString() ?? "N/A";
                                ListViewItem listItem = new ListViewItem(id);

                                // The cache-file name combines the current category string and the
                                // item id. For example, MyLibrary with id 42 gives the result of
                                // InternalClass.Base64Encode on MyLibrary_42 plus .save, under
                                // RWStorage/DownloadCache. That folder sits in the process's
                                // working directory.
                                string checkInstallationString = InternalClass.Base64Encode($"{selectedFilterType}_{id}");
                                string filePath = Path.Combine(Environment.CurrentDirectory, "RWStorage", "DownloadCache", checkInstallationString + ".save");

                                string installStatus = "Not Installed";
                                string update = "No";

                                // With no file, the row shows Not Installed and Update No; the
                                // date check runs only for items that have a cache file.
                                if (File.Exists(filePath))
                                {
                                    try
                                    {
                                        // The file's last write time, in local time, serves as the
                                        // install time. It is compared with the parsed updated_at
                                        // as is, with no time-zone conversion.
                                        var fileModified = File.GetLastWriteTime(filePath);

                                        string updatedAtStr = item["updated_at"]?.ToString();
                                        installStatus = "Installed";

                                        // The pattern must match exactly, as in day-month-year, a
                                        // 12-hour time and AM/PM. The service writes AM and PM, so
                                        // they are read with the invariant culture, whatever the
                                        // user's own.
                                        if (!string.IsNullOrEmpty(updatedAtStr) &&
                                            DateTime.TryParseExact(updatedAtStr, "dd-MM-yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime updatedAt))
                                        {
                                            // A strictly older file means an update is due; an
                                            // equal or newer one stays Installed. Example: a file
                                            // written at 10:00 against an updated_at of 02:30 PM
                                            // on the same day shows Update!! and Yes.
                                            if (fileModified < updatedAt)
                                            {
                                                installStatus = "Update!!";
                                                update = "Yes";
                                            }
                                        }
                                        else
                                        {
                                            // A missing, empty or differently formatted updated_at
                                            // (for example one with seconds, or a single-digit
                                            // day) replaces Installed with this text, while Update
                                            // stays No.
                                            installStatus = "Invalid update date format";
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // An exception while reading the file time or the field
                                        // overrides any status set earlier in the try.
                                        installStatus = "Error retrieving date";
                                    }
                                }

                                // Sub-items must follow the column order above: Category, Name,
                                // Created By, Type (filled from pricing_type), Version, Update and
                                // Status, after the id in the first column.
                                listItem.SubItems.Add(item["product_category"]?.ToString() ?? "N/A");
                                listItem.SubItems.Add(item["product_name"]?.ToString() ?? "N/A");
                                listItem.SubItems.Add(item["author_name"]?.ToString() ?? "N/A");
                                listItem.SubItems.Add(item["pricing_type"]?.ToString() ?? "N/A");
                                listItem.SubItems.Add(item["version"]?.ToString() ?? "N/A");
                                listItem.SubItems.Add(update);
                                listItem.SubItems.Add(installStatus);

                                AddonsDownloaderList.Items.Add(listItem);
                            }
                        }

                        foreach (ColumnHeader column in AddonsDownloaderList.Columns)
                        {
                            // -2 is the ListView's autosize-to-header width; in this mode the last
                            // column is stretched to fill the remaining space. It replaces the
                            // starting widths set above.
                            column.Width = -2;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Invalid data format received from the server.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    // The service's code becomes the dialog title. NO_PRODUCTS_FOUND exits the
                    // application, while other codes leave the current list in place.
                    MessageBox.Show(jsonResponse?["message"]?.ToString() ?? "Unknown error", jsonResponse?["code"]?.ToString() ?? "Unknown Error", MessageBoxButtons.OK);
                    if(jsonResponse?["code"]?.ToString() == "NO_PRODUCTS_FOUND")
                    {
                        Application.Exit();
                    }
                }
            }
            catch (JsonException jsonEx)
            {
                // Parse errors are only logged here, with no dialog, unlike in GetModsList.
                InternalClass.LogErrors("JSON Parsing Error at GetProductList: " + jsonEx.Message);
            }
            catch (Exception ex)
            {
                InternalClass.LogErrors("An error occurred at GetProductList: " + ex.Message);
                MessageBox.Show("Sorry, we couldn't find the products you were looking for, or something went wrong.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Mirrors GetProductList for dropdown index 1, with mod columns and fields. Its handling
        /// of not-found codes and parse errors differs, as noted below.
        /// </summary>
        public void GetModsList()
        {
            try
            {
                string responseBody = HttpClass.HttpGet($"list/mods?ver={InternalClass.productVersion}", token);
                if (string.IsNullOrEmpty(responseBody))
                {
                    MessageBox.Show("Server response is empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var jsonResponse = JsonConvert.DeserializeObject<JObject>(responseBody);
                if (jsonResponse != null && (bool?)jsonResponse["success"] == true)
                {
                    if (jsonResponse["data"] is JArray dataArray)
                    {
                        // Marks mods as the fallback category for rollbackStatus.
                        lastSuccessfulFilterIndex = 1;

                        AddonsDownloaderList.Items.Clear();
                        AddonsDownloaderList.Columns.Clear();
                        AddonsDownloaderList.View = View.Details;
                        AddonsDownloaderList.FullRowSelect = true;
                        AddonsDownloaderList.OwnerDraw = true;

                        // Add columns
                        AddonsDownloaderList.Columns.AddRange(new ColumnHeader[]
                        {
                            new ColumnHeader() { Text = "ID", Width = 60 },
                            new ColumnHeader() { Text = "Type", Width = 150 },
                            new ColumnHeader() { Text = "Name", Width = 200 },
                            new ColumnHeader() { Text = "Description", Width = 350 },
                            new ColumnHeader() { Text = "Created By", Width = 150 },
                            new ColumnHeader() { Text = "Version", Width = 70 },
                            new ColumnHeader() { Text = "Update", Width = 135 },
                            new ColumnHeader() { Text = "Status", Width = 135 }
                        });

                        if (!eventHandlersAttached)
                        {
                            // Attach one-time handlers for header/cell customization
                            AddonsDownloaderList.DrawColumnHeader += (sender, e) =>
                            {
                                using var headerBackBrush = new SolidBrush(Color.FromArgb(15, 15, 15));
                                using var headerForeBrush = new SolidBrush(Color.FromArgb(162, 164, 170));
                                e.Graphics.FillRectangle(headerBackBrush, e.Bounds);
                                TextRenderer.DrawText(e.Graphics, e.Header.Text, AddonsDownloaderList.Font, e.Bounds, Color.FromArgb(162, 164, 170), TextFormatFlags.VerticalCenter);
                            };

                            AddonsDownloaderList.DrawItem += (sender, e) => { e.DrawDefault = true; };
                            AddonsDownloaderList.DrawSubItem += (sender, e) => { e.DrawDefault = true; };
                            AddonsDownloaderList.Resize += (sender, e) => { AddonsDownloaderList.Invalidate(); };

                            eventHandlersAttached = true;
                        }

                        // Populate items
                        foreach (var item in dataArray)
                        {
                            if (item != null)
                            {
                                string id = item["id"]?.ToString() ?? "N/A";
                                ListViewItem listItem = new ListViewItem(id);

                                // Uses the same cache-file scheme as the purchased list. When
                                // reached through changeFilter, selectedFilterType is MyMods here,
                                // so a mod and a product with the same id use different cache
                                // files.
                                string checkInstallationString = InternalClass.Base64Encode($"{selectedFilterType}_{id}");
                                string filePath = Path.Combine(Environment.CurrentDirectory, "RWStorage", "DownloadCache", checkInstallationString + ".save");

                                string installStatus = "Not Installed";
                                string update = "No";

                                if (File.Exists(filePath))
                                {
                                    try
                                    {
                                        var fileModified = File.GetLastWriteTime(filePath);
                                        installStatus = "Installed";

                                        string updatedAtStr = item["updated_at"]?.ToString();
                                        // Same exact-pattern, invariant-culture parse as in
                                        // GetProductList. A value that fails it marks the row
                                        // Invalid update date format.
                                        if (!string.IsNullOrEmpty(updatedAtStr) &&
                                            DateTime.TryParseExact(updatedAtStr, "dd-MM-yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime updatedAt))
                                        {
                                            if (fileModified < updatedAt)
                                            {
                                                installStatus = "Update!!";
                                                update = "Yes";
                                            }
                                        }
                                        else
                                        {
                                            installStatus = "Invalid update date format";
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        installStatus = "Error retrieving date";
                                    }
                                }

                                // The order follows the mod columns: Type, Name, Description,
                                // Created By, Version, Update and Status.
                                listItem.SubItems.Add(item["mod_type"]?.ToString() ?? "N/A");
                                listItem.SubItems.Add(item["mod_name"]?.ToString() ?? "N/A");
                                listItem.SubItems.Add(item["description"]?.ToString() ?? "N/A");
                                listItem.SubItems.Add(item["author_name"]?.ToString() ?? "N/A");
                                listItem.SubItems.Add(item["version"]?.ToString() ?? "N/A");
                                listItem.SubItems.Add(update);
                                listItem.SubItems.Add(installStatus);

                                AddonsDownloaderList.Items.Add(listItem);
                            }
                        }

                        foreach (ColumnHeader column in AddonsDownloaderList.Columns)
                        {
                            column.Width = -2;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Invalid data format received from the server.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(jsonResponse?["message"]?.ToString() ?? "Unknown error", jsonResponse?["code"]?.ToString() ?? "Unknown Error", MessageBoxButtons.OK);
                    // Either not-found code hands off to rollbackStatus. It reloads the last
                    // category that loaded if that differs from mods, and otherwise exits the
                    // application.
                    if (jsonResponse?["code"]?.ToString() == "NO_PRODUCTS_FOUND" || jsonResponse?["code"]?.ToString() == "NO_MODS_FOUND")
                    {
                        rollbackStatus();
                    }
                }
            }
            catch (JsonException jsonEx)
            {
                InternalClass.LogErrors("JSON Parsing Error at GetModsList: " + jsonEx.Message);
                // Unlike in GetProductList, parse errors here are both logged and shown to the
                // user.
                MessageBox.Show("JSON Parsing Error: " + jsonEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                InternalClass.LogErrors("An error occurred at GetModsList: " + ex.Message);
                MessageBox.Show("Sorry, we couldn't find the mods you were looking for, or something went wrong.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
