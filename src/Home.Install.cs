/*
 * Runs the add-on install cycle of the Home form. UrlCreatorAndGetPath asks the server for a
 * package path, DownloadServer and DownloadFileAsync stream that package to a local zip with
 * progress and a cancel button, and ExtractZipFile unpacks it into railworksDir. After extraction,
 * the XML files that came out are tagged with the user key, and the extracted entry names are
 * written to a .save file that btnUnInstall_Click later reads to delete those same files. The zip
 * and .save names are both derived from selectedFilterType and currentFileID, so those fields must
 * keep naming the same item through download, extraction and uninstall. The download and the
 * cancel button share httpClient, cts and isDownloading, and the cleanup methods reset them.
 */
using System.Security.Cryptography;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using Ionic.Zip;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace ZalneLin
{
    public partial class Home : Form
    {
        /// <summary>
        /// Styles the single action button for an action name and writes that name as its text. Any
        /// string other than "Install", "Re-Install" or "Update" gets the gray set, so both
        /// "UnInstall" and a misspelled name end up gray.
        /// </summary>
        private void ChangeButtonStatus(string actionType)
        {
            /* 
                "Install" = Blue
                "Re-Install" = Purple
                "Update" = Green
                "UnInstall" = Gray
            */

            // Define colors based on the actionType
            Color backgroundColor;
            Color hoverColor;

            Color borderColor;
            Color hoverBorderColor;
            Color pressedColor;
            Color pressedBorderColor;

            // The match is exact and case-sensitive, so "install" falls through to the gray
            // default.
            switch (actionType)
            {
                case "Install":
                    backgroundColor = Color.FromArgb(0, 123, 255);  // Base blue color
                    hoverColor = Color.FromArgb(0, 105, 217);       // Darker blue on hover
                    pressedColor = Color.FromArgb(0, 89, 184);      // Even darker on pressed
                    borderColor = Color.FromArgb(0, 86, 179);
                    hoverBorderColor = Color.FromArgb(0, 70, 150);
                    pressedBorderColor = Color.FromArgb(0, 55, 120);
                    break;

                case "Re-Install":
                    backgroundColor = Color.FromArgb(153, 51, 255);  // Base purple color
                    hoverColor = Color.FromArgb(133, 41, 235);      // Darker purple on hover
                    pressedColor = Color.FromArgb(113, 31, 215);    // Even darker on pressed
                    borderColor = Color.FromArgb(100, 31, 200);
                    hoverBorderColor = Color.FromArgb(85, 25, 180);
                    pressedBorderColor = Color.FromArgb(70, 20, 160);
                    break;

                case "Update":
                    backgroundColor = Color.FromArgb(40, 167, 69); // Base green color for update
                    hoverColor = Color.FromArgb(30, 147, 59);      // Darker green on hover
                    pressedColor = Color.FromArgb(20, 127, 49);    // Even darker on pressed
                    borderColor = Color.FromArgb(30, 140, 60);     // Slightly lighter border
                    hoverBorderColor = Color.FromArgb(25, 120, 50);// Darker border on hover
                    pressedBorderColor = Color.FromArgb(20, 100, 40);// Darkest border on press
                    break;

                default:
                    // Fallback to "UNINSTALL" colors
                    backgroundColor = Color.FromArgb(108, 117, 125);
                    hoverColor = Color.FromArgb(88, 97, 105);
                    pressedColor = Color.FromArgb(68, 77, 85);
                    borderColor = Color.FromArgb(80, 85, 90);
                    hoverBorderColor = Color.FromArgb(65, 70, 75);
                    pressedBorderColor = Color.FromArgb(50, 55, 60);
                    break;
            }

            // Set the button colors
            btnInstallReInstall.IdleFillColor = backgroundColor;
            btnInstallReInstall.IdleBorderColor = borderColor;

            // Every state uses white text, so only fill and border differ between idle, hover and
            // pressed.
            btnInstallReInstall.OnIdleState.FillColor = backgroundColor;
            btnInstallReInstall.OnIdleState.BorderColor = borderColor;
            btnInstallReInstall.OnIdleState.ForeColor = Color.White;

            btnInstallReInstall.onHoverState.FillColor = hoverColor;
            btnInstallReInstall.onHoverState.BorderColor = hoverBorderColor;
            btnInstallReInstall.onHoverState.ForeColor = Color.White;

            btnInstallReInstall.OnPressedState.FillColor = pressedColor;
            btnInstallReInstall.OnPressedState.BorderColor = pressedBorderColor;
            btnInstallReInstall.OnPressedState.ForeColor = Color.White;

            // Update button text
            btnInstallReInstall.Text = actionType;
        }


        /// <summary>
        /// Asks the download endpoint for the package path of the selected item and returns it. It
        /// returns an empty string after showing a dialog when a required field is empty, the
        /// request fails or the reply can't be read. Each query value, including client IP, MAC
        /// address and product version, goes through InternalClass.Base64Encode first. The call
        /// blocks on .Result, so the calling thread waits for the whole round trip.
        /// </summary>
        public string UrlCreatorAndGetPath()
        {
            string Encode(string value) => InternalClass.Base64Encode(value);

            // All four values are required; a null or empty one stops here before any request is
            // made, and the caller gets an empty string it must check.
            if (new[] { currentFileID, selectedFilterType, userID, userUUID }.Any(string.IsNullOrEmpty))
            {
                MessageBox.Show("Please select an item to download.", "Download Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return string.Empty;
            }
            string url = $"{serverUri}/downloader.php?" + $"file_id={Encode(currentFileID)}&" + $"file_type={Encode(selectedFilterType)}&" + $"user_id={Encode(userID)}&" + $"user_key={Encode(userUUID)}&" + $"client_ip={Encode(HttpClass.CurrentUserIpAddress)}&" + $"mac_address={Encode(HttpClass.CurrentUserMacAddress)}&" + $"software_version={Encode(InternalClass.productVersion)}";

            try
            {
                // This uses _httpClient, not the httpClient field that DownloadServer recreates
                // for the file transfer.
                var response = _httpClient.GetAsync(url).Result;
                // A non-success status throws here and lands in the catch below, which shows the
                // error and returns empty.
                response.EnsureSuccessStatusCode();

                var json = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                // The "data" field is decoded twice in a row, so the server must double-encode the
                // path. The result is relative, and DownloadServer joins it to serverUri with a
                // slash.
                return InternalClass.Base64Decode(InternalClass.Base64Decode(json["data"]?.ToString())) ?? string.Empty;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error: {ex.Message}", "Request Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the local zip path from the encoding of selectedFilterType + "_" + currentFileID.
        /// For type "Route" and id "42", the name is the encoding of "Route_42" plus ".zip", under
        /// RWStorage\Downloads in the current working directory. btnUnInstall_Click rebuilds this
        /// path by hand, so the two formulas must stay identical.
        /// </summary>
        private string GetPackageLocation()
        {
            string base64Name = InternalClass.Base64Encode(selectedFilterType + "_" + currentFileID);
            return Path.Combine(Environment.CurrentDirectory, "RWStorage", "Downloads", $"{base64Name}.zip");
        }

        /// <summary>
        /// Dispatches on CurrentInstallType rather than on the button text. "Install" and "Update"
        /// both start a fresh download, while "Re-Install" lets the user choose between a new
        /// download and unpacking the zip already on disk.
        /// </summary>
        private void btnInstallReInstallUnInstall_Click(object sender, EventArgs e)
        {
            // Nothing can be installed without a target folder, so this is checked before any
            // dialog or request.
            if (string.IsNullOrEmpty(railworksDir))
            {
                MessageBox.Show("ERROR: RailWorks directory is not set. Please set it in the settings.", "Directory Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            switch (CurrentInstallType)
            {
                case "Install":
                case "Update":
                    DownloadServer();
                    break;

                case "Re-Install":
                    DialogResult dLResult = MessageBox.Show("Do you want to reinstall this add-on, download a new package from the server, or cancel?\n\n" + "Select 'Yes' to download, 'No' to reinstall, or 'Cancel' to abort.", "Re-Install or Download New Package", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                    if (dLResult == DialogResult.Yes)
                    {
                        DownloadServer();
                    }
                    else if (dLResult == DialogResult.No)
                    {
                        // This path reads the zip left by an earlier download at
                        // GetPackageLocation; if it is gone, ExtractZipFile reports that and
                        // resets the UI.
                        ExtractZipFile();
                    }
                    else
                    {
                        MessageBox.Show("Operation cancelled.", "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    break;

                // Any other value, including "UnInstall", lands here; uninstalling runs through
                // btnUnInstall_Click instead.
                default:
                    MessageBox.Show("Invalid action type. Please try again.", "Action Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
            }
        }



        /// <summary>
        /// Prepares and starts a download. It fetches the package path, deletes any old zip at the
        /// target and switches the buttons into download mode. It then creates a fresh HttpClient
        /// with a five-minute timeout and a new CancellationTokenSource, and awaits
        /// DownloadFileAsync. Being async void, it has no caller to receive exceptions, so failures
        /// are shown and cleaned up here.
        /// </summary>
        private async void DownloadServer()
        {
            try
            {
                CheckFileServerOnline();
                InternalClass.InitializeAppDirectories();

                // This call blocks until the server answers; an empty result means it has already
                // shown its own dialog.
                string downloadPath = UrlCreatorAndGetPath();
                string finalUrl = serverUri + '/' + downloadPath;
                string destinationPath = GetPackageLocation();

                // On an empty path the user sees a second dialog here. The method returns before
                // any control is disabled, so no cleanup is needed.
                if (string.IsNullOrEmpty(downloadPath) || string.IsNullOrEmpty(destinationPath))
                {
                    MessageBox.Show("Invalid download parameters.", "Download Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Deleting the old zip up front means that, if the request fails before the new
                // file is opened, no earlier package is left for the Re-Install path to unpack.
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }

                SetControlsEnabled(false);
                btnCancel.Visible = true;
                btnCancel.Enabled = true;

                btnInstallReInstall.Visible = false;
                btnUnInstall.Visible = false;

                // Each download gets its own client and timeout, so the previous client is
                // disposed before being replaced.
                httpClient?.Dispose();
                httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
                // cts must exist before isDownloading is set, because btnCancel_Click checks both
                // before calling Cancel.
                cts = new CancellationTokenSource();

                isDownloading = true;

                await DownloadFileAsync(new Uri(finalUrl), destinationPath, cts.Token);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Download failed: {ex.Message}", "RWERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                CleanupAfterError();
            }
        }

        /// <summary>
        /// Streams the response body to destinationPath in 8 KB chunks, reports progress after each
        /// chunk, and hands over to ExtractZipFile on success. A cancel from btnCancel_Click and
        /// the client's five-minute timeout both surface as TaskCanceledException and take the
        /// cancel path, which deletes the partial file. Other errors go to the error path.
        /// </summary>
        private async Task DownloadFileAsync(Uri uri, string destinationPath, CancellationToken cancellationToken)
        {
            try
            {
                // ResponseHeadersRead returns once the headers arrive, so the body is read as a
                // stream instead of being buffered whole; this is what makes per-chunk progress
                // possible.
                using var response = await httpClient.GetAsync(
                    uri,
                    HttpCompletionOption.ResponseHeadersRead,
                    cancellationToken);

                response.EnsureSuccessStatusCode();

                // Without a Content-Length header the total is -1. UpdateProgress then shows 0%
                // and a 0.0 MB total while the received count still grows.
                long totalBytes = response.Content.Headers.ContentLength ?? -1;
                long receivedBytes = 0;

                using var contentStream = await response.Content.ReadAsStreamAsync();
                // FileMode.Create truncates any existing file, and the final true opens it for
                // asynchronous I/O. FileShare.None keeps other readers out until the stream is
                // closed.
                using var fileStream = new FileStream(
                    destinationPath,
                    FileMode.Create,
                    FileAccess.Write,
                    FileShare.None,
                    8192,
                    true);

                var buffer = new byte[8192];
                int bytesRead;

                // ReadAsync returns 0 only at the end of the body, which ends the loop. The token
                // lets a cancel interrupt a read that is waiting on the network.
                while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                {
                    await fileStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);
                    receivedBytes += bytesRead;
                    UpdateProgress(receivedBytes, totalBytes);
                }

                // The package is closed before extraction opens it again.
                fileStream.Close();

                // The FileStream was opened with FileShare.None, so the Close above is what lets
                // ZipFile.Read open the same file during extraction.
                InvokeOnUIThread(() =>
                {
                    ExtractZipFile();
                });
            }
            catch (TaskCanceledException)
            {
                // The partial zip is deleted and the controls are restored before the message
                // appears.
                InvokeOnUIThread(() =>
                {
                    CleanupAfterCancel();
                    MessageBox.Show("Download cancelled successfully by you or network error.", "Cancelled", MessageBoxButtons.OK);
                });
            }
            catch (Exception ex)
            {
                InvokeOnUIThread(() =>
                {
                    MessageBox.Show($"Download failed: {ex.Message}", "RWERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CleanupAfterError();
                });
            }
            finally
            {
                // Cleared on every outcome, success included, so a later Cancel click does
                // nothing.
                isDownloading = false;
            }
        }

        /// <summary>
        /// Only requests cancellation. The running DownloadFileAsync sees the token, throws, and
        /// does the cleanup itself.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // These checks keep a click from cancelling twice, or from touching a cts that cleanup
            // has already disposed and set to null.
            if (isDownloading && cts != null && !cts.IsCancellationRequested)
            {
                cts.Cancel();
            }
        }

        /// <summary>
        /// Deletes the partial zip for the current item, then runs the common error cleanup. It
        /// rebuilds the path from selectedFilterType and currentFileID, so those must still name
        /// the item being downloaded.
        /// </summary>
        private void CleanupAfterCancel()
        {
            string destinationPath = GetPackageLocation();
            if (File.Exists(destinationPath))
            {
                // A file that can't be deleted is left in place, so the UI is still restored
                // below.
                try
                {
                    File.Delete(destinationPath);
                }
                catch (Exception)
                {
                }
            }

            CleanupAfterError();
        }

        /// <summary>
        /// Releases the download client and token source and returns the form to its idle state.
        /// Both fields are set to null, so btnCancel_Click and the next DownloadServer see no live
        /// download.
        /// </summary>
        private void CleanupAfterError()
        {
            httpClient?.Dispose();
            httpClient = null;

            cts?.Dispose();
            cts = null;

            // The UI half is marshalled because this runs from the download's catch blocks; on the
            // UI thread it runs directly.
            InvokeOnUIThread(() =>
            {
                isDownloading = false;

                SetControlsEnabled(true);
                btnCancel.Visible = false;
                btnCancel.Enabled = false;

                changeFilter();
            });
        }

        /// <summary>
        /// Runs the action synchronously on the form's thread, through Invoke when called from
        /// another thread and directly otherwise, so callers can use it from either side.
        /// </summary>
        private void InvokeOnUIThread(Action action)
        {
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Shows download progress, but skips the update unless at least 256 KB have arrived since
        /// the last shown update or 200 ms have passed. For example, with totalBytes 10,485,760 and
        /// receivedBytes 2,621,440, the bar goes to 25 and the label reads "2.5 MB / 10.0 MB |
        /// 25%".
        /// </summary>
        private void UpdateProgress(long receivedBytes, long totalBytes)
        {
            if (progressBar == null || downloadStatusLbl == null) return;

            // Make the progress bar visible at the start
            progressBar.Visible = true;

            // UI Update Throttling (prevent UI freezing)
            if (receivedBytes - _lastReportedBytes < (1024 * 256) && // 256KB threshold
                (DateTime.Now - _lastUiUpdate).TotalMilliseconds < 200) // 200ms interval
            {
                return;
            }

            // The markers move forward only when an update is actually shown, so the next
            // threshold is measured from the last visible change.
            _lastReportedBytes = receivedBytes;
            _lastUiUpdate = DateTime.Now;

            InvokeOnUIThread(() =>
            {
                // Multiplying before dividing keeps integer precision; the long product stays in
                // range for any realistic file size.
                int progress = totalBytes > 0
                    ? (int)((receivedBytes * 100) / totalBytes)
                    : 0;
                // Keeps the value between 0 and 100 even if more bytes arrive than Content-Length
                // announced.
                progress = Math.Min(Math.Max(progress, 0), 100);

                progressBar.Value = progress;

                downloadStatusLbl.Visible = true;

                double receivedMb = receivedBytes / (1024.0 * 1024.0);
                double totalMb = totalBytes > 0
                    ? totalBytes / (1024.0 * 1024.0)
                    : 0;

                downloadStatusLbl.Text =
                    $"{receivedMb:F1} MB / " +
                    $"{totalMb:F1} MB | " +
                    $"{progress}%";

                downloadStatusLbl.ForeColor = Color.FromArgb(162, 164, 170);
            });
        }

        /// <summary>
        /// Unpacks the downloaded zip into railworksDir with the package password and records each
        /// extracted entry name. It then tags XML files and saves the list for uninstall. It needs
        /// the zip on disk, a non-empty currentFilePassword and railworksDir; if any is missing, it
        /// shows an error and resets the UI without touching the save file. Per-file failures are
        /// logged and skipped.
        /// </summary>
        private void ExtractZipFile()
        {
            List<string> extractedFilesList = new List<string>();

            // The form switches to extraction mode. Cancel is hidden because the extraction loop
            // takes no token and can't be interrupted.
            btnCancel.Visible = false;
            downloadStatusLbl.Text = string.Empty;
            downloadStatusLbl.Visible = true;
            downloadStatusLbl.Text = "Currently Extracting...";

            SetControlsEnabled(false);

            string zipFilePath = GetPackageLocation();
            string extractPath = railworksDir;

            // An empty currentFilePassword is treated the same as a missing file, so a package
            // without a password can't be installed here.
            if (string.IsNullOrEmpty(zipFilePath) || !File.Exists(zipFilePath) || string.IsNullOrEmpty(currentFilePassword) || string.IsNullOrEmpty(extractPath))
            {
                MessageBox.Show("Unable to get the required files please download again to continue", "RWERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                SetControlsEnabled(true);
                resetUI();
                return;
            }

            bool extractionFailed = false;
            try
            {
                // Set the mouse cursor to wait
                Cursor.Current = Cursors.WaitCursor;

                // Open the zip file
                using (var zip = ZipFile.Read(zipFilePath))
                {
                    if (!string.IsNullOrEmpty(currentFilePassword))
                    {
                        zip.Password = currentFilePassword;
                    }

                    // Directory entries are dropped so the count and percentage cover files only;
                    // folders are created on demand below.
                    var fileEntries = zip.Where(e => !e.IsDirectory).ToList();
                    // If the zip holds no files, totalFiles is 0, the loop never runs, no division
                    // happens, and the install still counts as a success.
                    int totalFiles = fileEntries.Count;
                    int extractedFiles = 0;

                    foreach (ZipEntry entry in fileEntries)
                    {
                        // An entry whose path resolves outside the target folder, such as one
                        // starting with "..\", is logged and left out of the list. It is neither
                        // written nor later deleted by uninstall.
                        if (!IsInsideFolder(extractPath, entry.FileName))
                        {
                            InternalClass.LogErrors($"Skipped file outside the RailWorks directory: {entry.FileName}");
                            continue;
                        }

                        // Parent folders are made first; CreateDirectory does nothing when the
                        // folder already exists.
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(extractPath, entry.FileName)));

                        try
                        {
                            // OverwriteSilently replaces any file already at that path without
                            // asking.
                            entry.Extract(extractPath, ExtractExistingFileAction.OverwriteSilently);
                            // Names are stored exactly as they appear in the zip, relative to
                            // railworksDir, which is how uninstall joins them back.
                            extractedFilesList.Add(entry.FileName);

                            extractedFiles++;
                            // After 3 of 8 files, for example, 3 / 8 × 100 = 37.5, which truncates
                            // to 37.
                            int progress = (int)(((double)extractedFiles / totalFiles) * 100);
                            UpdateProgress(entry.FileName, extractedFiles, progress);
                        }
                        catch (System.Exception ex)
                        {
                            InternalClass.LogErrors($"Error extracting file {entry.FileName}: {ex.Message}");
                        }
                    }
                    // Entries that failed, as with a wrong password, are only logged above; when
                    // none came out, the install is reported as failed below.
                    if (totalFiles > 0 && extractedFilesList.Count == 0)
                        throw new ZipException("No file could be extracted.");
                    // Passing 100 makes the label read "Extraction complete!".
                    UpdateProgress("Extraction complete!", totalFiles, 100);
                }
                SaveExtractedFileList(extractedFilesList);
            }
            catch (Exception ex)
            {
                // The flag only suppresses the success message; DownloadComplete still re-enables
                // the controls.
                extractionFailed = true;
                InternalClass.LogErrors("Error in extraction process: " + ex.Message);
                MessageBox.Show("Extraction failed.", "Extraction Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Tagging and saving run even after a failure, so the files that did come out are
                // still tagged and can still be uninstalled; only a success is announced.
                SaveUserIDToXml(extractPath, extractedFilesList);
                SaveExtractedFileList(extractedFilesList);
                DownloadComplete(extractionFailed);
            }
        }

        /// <summary>
        /// Resolves the entry against the base folder and checks that the result still starts with
        /// it. The trailing separator matters: without it, a base of C:\Rail would also accept
        /// C:\RailOld\file. A rooted entry name makes Path.Combine return that name alone, which
        /// then fails the check.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string entryName)
        {
            string basePath = Path.GetFullPath(baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            // The comparison ignores case, as Windows paths do.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Shows extraction progress using only totalProgress; a value of 100 switches the label to
        /// the completion text. Extraction runs on the UI thread, so the Refresh calls and
        /// Application.DoEvents let the bar and label repaint between files. DoEvents also
        /// processes other pending input in the middle of extraction.
        /// </summary>
        private void UpdateProgress(string currentFile, int individualProgress, int totalProgress)
        {
            // From another thread the call re-enters itself on the UI thread and returns, so the
            // body below always runs there.
            if (InvokeRequired)
            {
                Invoke(new Action(() => UpdateProgress(currentFile, individualProgress, totalProgress)));
                return;
            }

            SetControlsEnabled(false);

            progressBar.Value = totalProgress;

            downloadStatusLbl.Visible = true;
            downloadStatusLbl.Enabled = true;

            if (totalProgress == 100)
            {
                downloadStatusLbl.Text = "Extraction complete!";
            }
            else
            {
                downloadStatusLbl.Text = $"Extracting {totalProgress}%";
            }

            progressBar.Enabled = true;
            progressBar.Visible = true;

            downloadStatusLbl.Refresh();
            progressBar.Refresh();
            Application.DoEvents();
        }

        /// <summary>
        /// Tags each extracted .xml file by replacing every occurrence of a fixed marker with
        /// "KEY_" + userUUID + "_OUT"; a userUUID of "abc" gives "KEY_abc_OUT". The extension test
        /// is case-sensitive, so ".XML" files are skipped. A file that fails to read or write is
        /// logged while the rest continue.
        /// </summary>
        private void SaveUserIDToXml(string extractPath, List<string> extractedFilesList)
        {
            if (extractedFilesList == null || extractedFilesList.Count == 0) return;

            foreach (string sigFile in extractedFilesList)
            {
                if (!string.IsNullOrEmpty(sigFile))
                {
                    string filePath = Path.Combine(extractPath, sigFile);

                    if (Path.GetExtension(sigFile) == ".xml" && File.Exists(filePath))
                    {
                        try
                        {
                            string fileContent = File.ReadAllText(filePath);
                            fileContent = fileContent.Replace("20030823_OUT", $"KEY_{userUUID}_OUT");
                            // Written back in place, so a second run on the same file finds no
                            // marker left to replace.
                            File.WriteAllText(filePath, fileContent);
                        }
                        catch (Exception ex)
                        {
                            InternalClass.LogErrors($"Error processing file {filePath}: {ex.Message}");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Saves the extracted entry names as an indented JSON array at
        /// RWStorage\DownloadCache\&lt;encoded name&gt;.save, replacing any earlier list.
        /// btnUnInstall_Click relies on this file to know what to delete. An empty list writes
        /// nothing, so an earlier save file for the same item stays as it was.
        /// </summary>
        private void SaveExtractedFileList(List<string> extractedFilesList)
        {
            if (extractedFilesList == null || extractedFilesList.Count == 0)
                return;

            string base64Name = InternalClass.Base64Encode(selectedFilterType + "_" + currentFileID);
            if (string.IsNullOrEmpty(base64Name))
                return;

            string savePath = Path.Combine(Environment.CurrentDirectory, "RWStorage", "DownloadCache", $"{base64Name}.save");

            try
            {
                if (File.Exists(savePath))
                    File.Delete(savePath);

                string json = JsonConvert.SerializeObject(extractedFilesList, Formatting.Indented);
                File.WriteAllText(savePath, json);
            }
            catch (Exception ex)
            {
                // Failures are only logged; the install itself is not marked as failed.
                InternalClass.LogErrors($"Error saving for {savePath}: {ex.Message}");
                return;
            }
        }

        /// <summary>
        /// Shows the success message only when failed is false. The controls are re-enabled and
        /// changeFilter runs in either case.
        /// </summary>
        private void DownloadComplete(bool failed)
        {
            if (!failed)
                MessageBox.Show("DLC successfully downloaded and installed. Enjoy your new content!", "JALSANO", MessageBoxButtons.OK, MessageBoxIcon.Information);

            SetControlsEnabled(true);
            changeFilter();
        }

        /// <summary>
        /// The checks run in order and the first match wins, so a derived type must be tested
        /// before its base type; ArgumentNullException, for example, comes before
        /// ArgumentException, and the file and path exceptions before IOException.
        /// </summary>
        private void HandleExtractionException(Exception ex)
        {
            string errorMessage;

            if (ex is BadPasswordException)
            {
                errorMessage = "Incorrect password for the package. Please contact Admin.";
            }
            else if (ex is ZipException)
            {
                errorMessage = "Error while extracting the package. The zip file may be corrupted.";
            }
            else if (ex is UnauthorizedAccessException)
            {
                errorMessage = "Access denied. You do not have permission to perform this action.";
            }
            else if (ex is FileNotFoundException)
            {
                errorMessage = "The required file was not found. Please ensure the file exists and try again.";
            }
            else if (ex is DirectoryNotFoundException)
            {
                errorMessage = "The specified directory was not found. Please check the path and try again.";
            }
            else if (ex is PathTooLongException)
            {
                errorMessage = "The file path is too long. Please try moving the file to a different directory.";
            }
            else if (ex is IOException)
            {
                errorMessage = "Error accessing files. Please check your file system permissions or disk space.";
            }
            else if (ex is System.Security.SecurityException)
            {
                errorMessage = "Security error. You do not have the required permissions to access this resource.";
            }
            else if (ex is OutOfMemoryException)
            {
                errorMessage = "The system ran out of memory while processing the package. Please free up memory and try again.";
            }
            else if (ex is NotSupportedException)
            {
                errorMessage = "The requested operation is not supported on this system.";
            }
            else if (ex is InvalidDataException)
            {
                errorMessage = "The extracted data is invalid or corrupted.";
            }
            else if (ex is ArgumentNullException)
            {
                errorMessage = "A required argument was null. Please check your inputs and try again.";
            }
            else if (ex is ArgumentException)
            {
                errorMessage = "An invalid argument was provided. Please check your inputs and try again.";
            }
            else if (ex is FormatException)
            {
                errorMessage = "The file format is incorrect or unsupported.";
            }
            else if (ex is System.Runtime.InteropServices.ExternalException)
            {
                errorMessage = "An external component error occurred during extraction.";
            }
            else if (ex is OperationCanceledException)
            {
                // TaskCanceledException derives from OperationCanceledException, so it lands in
                // this branch too.
                errorMessage = "The extraction operation was canceled by the user or system.";
            }
            else
            {
                errorMessage = $"An unexpected error occurred while installing the product: {ex.Message}";
            }

            // The chosen text is only written to the log, together with the exception message and
            // stack trace; nothing is shown to the user.
            InternalClass.LogErrors($"{errorMessage}\nException: {ex.Message}\nStack Trace: {ex.StackTrace}");
        }


        //image preview
        private async void LoadImageToPictureBox(string imageUrl)
        {
            // "default" means no preview and gets the built-in placeholder, centered. Each call
            // runs on its own, so when calls overlap, whichever download finishes last sets the
            // image.
            if (imageUrl == "default")
            {
                //Set an default image
                imagePreview.Image = Properties.Resources.NO_IMAGE0;
                imagePreview.SizeMode = PictureBoxSizeMode.CenterImage;
                return;
            }

            // Check if the URL is valid
            if (string.IsNullOrWhiteSpace(imageUrl))
            {
                // An empty or malformed URL is only logged; the picture box keeps whatever image
                // it showed before.
                InternalClass.LogErrors("Image URL is empty or invalid.");
                return;
            }

            if (!Uri.IsWellFormedUriString(imageUrl, UriKind.Absolute))
            {
                InternalClass.LogErrors("Invalid image URL format.");
                return;
            }

            // A short-lived client with a 10-second timeout. A timeout or HTTP error throws into
            // the catch below, which shows the placeholder.
            using (System.Net.Http.HttpClient client = new() { Timeout = TimeSpan.FromSeconds(10) })
            {
                try
                {
                    // Asynchronously download the image data
                    var imageBytes = await client.GetByteArrayAsync(imageUrl);

                    // Convert the image bytes to an Image object
                    using (var ms = new System.IO.MemoryStream(imageBytes))
                    {
                        // The box gets a copy: an image read from a stream needs that stream
                        // open for as long as it is drawn.
                        using (var image = Image.FromStream(ms))
                            imagePreview.Image = new Bitmap(image);
                        // Zoom scales the downloaded picture to fit while keeping its proportions,
                        // unlike the centered placeholder.
                        imagePreview.SizeMode = PictureBoxSizeMode.Zoom;
                    }
                }
                catch (Exception ex)
                {
                    // Set an default image
                    imagePreview.Image = Properties.Resources.NO_IMAGE0;
                    imagePreview.SizeMode = PictureBoxSizeMode.CenterImage;

                    InternalClass.LogErrors("Failed to load image: " + ex.Message);
                    return;
                }
            }
        }

        private void ShowMessage(string message, string title, MessageBoxIcon icon)
        {
            MessageBox.Show(message, title, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Shows one fixed, generic error dialog; the details are logged at the call site.
        /// </summary>
        private void ShowServerError()
        {
            MessageBox.Show("An error occurred while processing the request. Please try again later.", "RWERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }



        //Home Page
        private void btnMinimize_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized; 
        }

        /// <summary>
        /// Loads details for the first selected item only. The event also fires when the selection
        /// is cleared, and then the count is 0 and nothing is loaded.
        /// </summary>
        private void AddonsDownloaderList_SelectedIndexChanged(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                if (AddonsDownloaderList.SelectedItems.Count > 0)
                {
                    // Get the selected item's text
                    string selectedItem = AddonsDownloaderList.SelectedItems[0]?.Text;
                    LoadListDetails(selectedFilterType, selectedItem);
                }
            }
            catch (Exception ex)
            {
                InternalClass.LogErrors("An error occurred at AddonsDownloaderList_SelectedIndexChanged: " + ex.Message);
                ShowServerError();
            }
            finally
            {
                // The wait cursor is restored even when loading throws.
                Cursor.Current = Cursors.Default;
            }
        }


        private void btnExitApp_Click(object sender, EventArgs e)
        {
            // ManageSecurity is called first, before Application.Exit starts closing the forms.
            InternalClass.ManageSecurity(false);
            Application.Exit();
        }


        private void btnSetting_Click(object sender, EventArgs e)
        {
            // changeFilter runs before the settings form opens. Show returns at once, leaving both
            // forms open, and the static flag is cleared before it is called.
            changeFilter();
            this.Cursor = Cursors.WaitCursor;
            var settingsForm = new Settings();
            Settings.isFirstTimeLogined = false;
            settingsForm.Show();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Deletes every file named in the item's .save list from railworksDir, then removes the
        /// .save file and the downloaded zip. Missing files are skipped, and a delete error is
        /// logged without stopping the loop. Folders created during extraction are not removed.
        /// Paths use the same formula as GetPackageLocation and SaveExtractedFileList.
        /// </summary>
        private void btnUnInstall_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(railworksDir))
            {
                MessageBox.Show("Railworks directory is not set. Please set the directory in settings.", "Uninstall Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (string.IsNullOrEmpty(currentFileID))
            {
                MessageBox.Show("Please select an item to uninstall.", "Uninstall Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string base64Name = InternalClass.Base64Encode(selectedFilterType + "_" + currentFileID);
            string saveFilePath = Path.Combine(Environment.CurrentDirectory, "RWStorage", "DownloadCache", $"{base64Name}.save");
            string zipFilePath = Path.Combine(Environment.CurrentDirectory, "RWStorage", "Downloads", $"{base64Name}.zip");

            // Without the save list there is no record of what was installed, so nothing is
            // deleted.
            if (!File.Exists(saveFilePath))
            {
                MessageBox.Show("Save file not found. Uninstallation may not be complete.", "Uninstall Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string filesContent = File.ReadAllText(saveFilePath);
            // The list holds entry names relative to railworksDir, as ExtractZipFile stored them.
            var extractedFiles = JsonConvert.DeserializeObject<List<string>>(filesContent);

            if (extractedFiles == null || extractedFiles.Count == 0)
            {
                MessageBox.Show("No files found to uninstall.", "Uninstall Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            foreach (var file in extractedFiles)
            {
                if (!string.IsNullOrEmpty(file))
                {
                    string filePath = Path.Combine(railworksDir, file);

                    if (File.Exists(filePath))
                    {
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch (Exception dex)
                        {
                            InternalClass.LogErrors($"Error deleting file: {filePath}\n{dex.Message}");
                        }
                    }
                }
            }

            try
            {
                if (File.Exists(saveFilePath)) File.Delete(saveFilePath);
                // The zip is removed as well, so a later Re-Install can't unpack it without a new
                // download.
                if (File.Exists(zipFilePath)) File.Delete(zipFilePath);
            }
            catch (Exception ex)
            {
                InternalClass.LogErrors($"Error deleting save or zip file:\n{ex.Message}");
            }

            MessageBox.Show("Add-on uninstalled successfully.", "JALSANO", MessageBoxButtons.OK, MessageBoxIcon.Information);

            changeFilter();
        }



        /// <summary>
        /// Toggles the navigation controls while a download or extraction runs; the callers show or
        /// hide the action and cancel buttons themselves. In the disabled state, the list keeps
        /// Enabled at true and only gets the No cursor.
        /// </summary>
        private void SetControlsEnabled(bool isEnabled)
        {
            if (isEnabled)
            {
                btnExitApp.Enabled = true;
                btnUnInstall.Enabled = true;
                btnSetting.Enabled = true;
                btnReloadList.Enabled = true;
                cboAddonFilter.Enabled = true;
                AddonsDownloaderList.Enabled = true;
                AddonsDownloaderList.Cursor = Cursors.Default;
            }
            else
            {
                btnExitApp.Enabled = false;
                btnUnInstall.Enabled = false;
                btnSetting.Enabled = false;
                btnReloadList.Enabled = false;
                cboAddonFilter.Enabled = false;
                AddonsDownloaderList.Enabled = true;
                AddonsDownloaderList.Cursor = Cursors.No;
            }
        }

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only when called from Dispose(), not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }

}
