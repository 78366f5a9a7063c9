/*
 * Loads one catalogue item's details from the server and shows them on the home form, along with
 * the install state of its local copy. The HTTP call, JSON mapping and file checks run on a worker
 * task and fill an ItemDetailsResult. A continuation on the UI thread then reads that result to
 * fill labels and the thumbnail and to pick Install, Update or Re-Install. The worker also writes
 * currentFileID and currentFilePassword on the form before the continuation runs.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZalneLin
{
    public partial class Home
    {
        /// <summary>
        /// Returns at once and finishes later. It must be called on the UI thread, because the
        /// continuation is scheduled on the synchronization context that is current at the call.
        /// </summary>
        private void LoadListDetails(string selectedFilter, string selectedText)
        {
            try
            {
                loader.Visible = true;

                // The continuation is never created on this path, so the loader has to be hidden
                // here or it stays visible.
                if (string.IsNullOrWhiteSpace(selectedFilter) || string.IsNullOrWhiteSpace(selectedText))
                {
                    ShowMessage("Invalid selection. Please try again.", "Selection Error", MessageBoxIcon.Warning);
                    loader.Visible = false;
                    return;
                }

                // Nothing inside the worker touches controls. Every outcome, including errors, is
                // returned through the result object so the UI decision happens in one place.
                Task.Run(() =>
                {
                    var result = new ItemDetailsResult();
                    try
                    {
                        // The filter, the item text and the product version go into the query
                        // string unchanged, and the shared token goes with the request.
                        string httpResponse = HttpClass.HttpGet($"details/show?action={selectedFilter}&id={selectedText}&ver={InternalClass.productVersion}", token);

                        if (string.IsNullOrWhiteSpace(httpResponse))
                        {
                            result.Success = false;
                            result.ErrorMessage = "No details found for the selected item.";
                            return result;
                        }

                        // Parsed as dynamic, so a key that is absent comes back as null rather
                        // than throwing. That lets the ?. chains below fall back to defaults.
                        dynamic response = JsonConvert.DeserializeObject(httpResponse);

                        // A null response and an explicit success == false both end here. Only the
                        // top-level "message" key is read for the error text.
                        if (response == null || response.success == false)
                        {
                            result.Success = false;
                            result.ErrorMessage = response?.message?.ToString() ?? "Unable to load details.";
                            return result;
                        }

                        // All item fields live under "data". A successful reply without it is
                        // reported as malformed rather than shown with every field set to its
                        // default.
                        var fileInfo = response.data;
                        if (fileInfo == null)
                        {
                            result.Success = false;
                            result.ErrorMessage = "Details data is missing or malformed.";
                            return result;
                        }

                        // Text fields fall back to "Unknown" or "No description" when blank. The
                        // purchase and download timestamps fall back to "Not Yet!", and the ID
                        // falls back to an empty string. A missing file_info or timestamps object
                        // falls back the same way as a missing leaf.
                        result.ID = fileInfo.id?.ToString() ?? string.Empty;
                        result.Title = string.IsNullOrWhiteSpace(fileInfo.title?.ToString()) ? "Unknown" : fileInfo.title.ToString();
                        result.Type = string.IsNullOrWhiteSpace(fileInfo.type?.ToString()) ? "Unknown" : fileInfo.type.ToString();
                        result.Description = string.IsNullOrWhiteSpace(fileInfo.description?.ToString()) ? "No description" : fileInfo.description.ToString();
                        result.Thumbnail = string.IsNullOrWhiteSpace(fileInfo.thumbnail?.ToString()) ? "Unknown" : fileInfo.thumbnail.ToString();
                        result.Publisher = string.IsNullOrWhiteSpace(fileInfo.publisher?.ToString()) ? "Unknown" : fileInfo.publisher.ToString();
                        result.PriceLabel = string.IsNullOrWhiteSpace(fileInfo.price_label?.ToString()) ? "Unknown" : fileInfo.price_label.ToString();
                        result.LatestVersion = string.IsNullOrWhiteSpace(fileInfo.file_info?.version?.ToString()) ? "Unknown" : fileInfo.file_info.version.ToString();
                        result.LatestSize = string.IsNullOrWhiteSpace(fileInfo.file_info?.size?.ToString()) ? "Unknown" : fileInfo.file_info.size.ToString();
                        // These form fields are overwritten on every successful load, even if the
                        // UI later shows an error. They hold the epasskey value after Base64
                        // decoding.
                        currentFileID = result.ID;
                        currentFilePassword = InternalClass.Base64Decode(string.IsNullOrWhiteSpace(fileInfo.file_info?.epasskey?.ToString()) ? "" : fileInfo.file_info.epasskey.ToString());
                        result.CreatedAtRaw = string.IsNullOrWhiteSpace(fileInfo.timestamps?.created_at?.ToString()) ? "Unknown" : fileInfo.timestamps.created_at.ToString();
                        result.UpdatedAtRaw = string.IsNullOrWhiteSpace(fileInfo.timestamps?.updated_at?.ToString()) ? "Unknown" : fileInfo.timestamps.updated_at.ToString();
                        result.LastDownloadedAtRaw = string.IsNullOrWhiteSpace(fileInfo.timestamps?.last_downloaded_at?.ToString()) ? "Not Yet!" : fileInfo.timestamps.last_downloaded_at.ToString();
                        result.PurchasedAtRaw = string.IsNullOrWhiteSpace(fileInfo.timestamps?.purchased_at?.ToString()) ? "Not Yet!" : fileInfo.timestamps.purchased_at.ToString();

                        // Build paths & comparisons on worker thread
                        string base64Name = InternalClass.Base64Encode(selectedFilter + "_" + result.ID);
                        // Both local files are named from the Base64 of filter plus "_" plus ID,
                        // for example "MyMods_42", and sit under the current working directory.
                        // The .zip in Downloads is the package, and the .save in DownloadCache
                        // marks an install.
                        result.ZipPath = Path.Combine(Environment.CurrentDirectory, "RWStorage", "Downloads", base64Name + ".zip");
                        result.SavePath = Path.Combine(Environment.CurrentDirectory, "RWStorage", "DownloadCache", base64Name + ".save");

                        DateTime updatedAtDateTime;
                        // The parse uses the current culture. An unparsable value such as
                        // "Unknown" becomes MinValue, which can never be later than the local
                        // time, so no update is reported.
                        bool parsed = DateTime.TryParse(result.UpdatedAtRaw, out updatedAtDateTime);
                        DateTime savedAtDateTime = parsed ? updatedAtDateTime : DateTime.MinValue;

                        // LastWriteTime check (local)
                        result.LocalFileTime = File.Exists(result.SavePath) ? File.GetLastWriteTime(result.SavePath) : DateTime.MinValue;

                        // An update is flagged when the server's updated_at is later than the
                        // .save file's last write time. For example, a server update two days
                        // after the last write gives true. A missing .save also gives true here,
                        // but the UI checks for the missing file first and shows Install instead.
                        result.IsUpdateAvailable = savedAtDateTime > result.LocalFileTime;
                        result.Success = true;
                    }
                    catch (Exception ex)
                    {
                        // The full exception goes only to the log; the user sees a generic
                        // message.
                        InternalClass.LogErrors("An error occurred in LoadListDetails task: " + ex.Message + "\n" + ex.StackTrace);
                        result.Success = false;
                        result.ErrorMessage = "An error occurred while loading details.";
                    }

                    return result;
                }).ContinueWith(task =>
                {
                    // The loader is hidden first, so every branch below leaves it cleared.
                    loader.Visible = false;

                    // The worker catches its own exceptions, so this fires only if something
                    // escapes that catch.
                    if (task.Exception != null)
                    {
                        InternalClass.LogErrors("An error occurred in LoadListDetails: " + task.Exception.Message);
                        ShowServerError();
                        return;
                    }

                    ItemDetailsResult result = task.Result;
                    if (!result.Success)
                    {
                        ShowMessage(result.ErrorMessage, "Details Error", MessageBoxIcon.Warning);
                        return;
                    }

                    // Apply values to UI
                    namelbl.Text = result.Title;

                    // The switch reads the selectedFilterType field, not the selectedFilter
                    // parameter. MyLibrary and the default produce the same "price (type)" label.
                    switch (selectedFilterType)
                    {
                        case "MyLibrary":
                            categorylbl.Text = result.PriceLabel + " (" + result.Type + ")";
                            break;
                        case "MyMods":
                        case "MyScenarios":
                            categorylbl.Text = result.Type;
                            break;
                        default:
                            categorylbl.Text = result.PriceLabel + " (" + result.Type + ")";
                            break;
                    }

                    creatorlbl.Text = result.Publisher;
                    versionlbl.Text = result.LatestVersion;
                    sizelbl.Text = result.LatestSize;
                    releasedonlbl.Text = result.CreatedAtRaw;
                    purchasedonlbl.Text = result.PurchasedAtRaw;
                    downloadAtlbl.Text = result.LastDownloadedAtRaw;

                    LoadImageToPictureBox(result.Thumbnail);

                    // Missing cache or package => Install, else Update/Re-Install as computed
                    if (!System.IO.File.Exists(result.SavePath))
                    {
                        // With no .save file the item counts as not installed, so uninstall is
                        // hidden and disabled.
                        CurrentInstallType = "Install";
                        lastInstalledAtlbl.Text = "Not Yet!";
                        btnInstallReInstall.Visible = true;
                        btnInstallReInstall.Enabled = true;
                        btnUnInstall.Visible = false;
                        btnUnInstall.Enabled = false;

                        ChangeButtonStatus("Install");
                        return;
                    }

                    // If the .save file exists but its package is gone, the item is reset to
                    // Install and the user is warned.
                    if (!System.IO.File.Exists(result.ZipPath))
                    {
                        CurrentInstallType = "Install";
                        lastInstalledAtlbl.Text = "Not Yet!";
                        btnInstallReInstall.Visible = true;
                        btnInstallReInstall.Enabled = true;
                        btnUnInstall.Visible = false;
                        btnUnInstall.Enabled = false;

                        ChangeButtonStatus("Install");
                        MessageBox.Show(
                            "It seems the item is installed but the package file is missing. Please install the item again to avoid any issues.",
                            "File Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning
                        );
                        return;
                    }

                    if (result.IsUpdateAvailable)
                    {
                        CurrentInstallType = "Update";
                        // The install time shown is the .save file's last write time, formatted as
                        // day-month-year with a 12-hour clock and AM/PM.
                        lastInstalledAtlbl.Text = System.IO.File.GetLastWriteTime(result.SavePath).ToString("dd-MM-yyyy hh:mm tt");
                        btnInstallReInstall.Visible = true;
                        btnInstallReInstall.Enabled = true;
                        btnUnInstall.Visible = false;
                        btnUnInstall.Enabled = false;

                        ChangeButtonStatus("Update");
                        ShowMessage("An update is available. Click Update to download the latest version.", "Update Available", MessageBoxIcon.Information);
                    }
                    else
                    {
                        // Re-Install is the only state that offers uninstall, because the package
                        // is present and current.
                        CurrentInstallType = "Re-Install";
                        lastInstalledAtlbl.Text = System.IO.File.GetLastWriteTime(result.SavePath).ToString("dd-MM-yyyy hh:mm tt");
                        btnInstallReInstall.Visible = true;
                        btnInstallReInstall.Enabled = true;
                        btnUnInstall.Visible = true;
                        btnUnInstall.Enabled = true;

                        ChangeButtonStatus("Re-Install");
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                // Only failures during setup land here. For example,
                // FromCurrentSynchronizationContext throws when the calling thread has no
                // synchronization context.
                InternalClass.LogErrors("An error occurred in LoadListDetails (outer): " + ex.Message + "\n" + ex.StackTrace);
                ShowServerError();
                loader.Visible = false;
            }
        }
    }
}
