/*
 * Fetches the scenario catalogue from the server for the current product version, checks each
 * entry against a locally cached save file, and fills the owner-drawn list view with one row per
 * scenario. A successful response rebuilds the columns on every call, but the drawing and resize
 * handlers are attached only once, guarded by the shared eventHandlersAttached flag. The filter
 * index is recorded only on success. On a reported failure the server message is shown, and
 * rollbackStatus is called for the two not-found codes. JSON errors are only logged; other
 * exceptions are logged and shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalneLin
{
    public partial class Home : Form
    {
        public void GetScenarioList()
        {
            try
            {
                // The request sends the product version as a query parameter along with the token.
                // An empty or null reply stops here before parsing, so the list keeps its previous
                // contents.
                var response = HttpClass.HttpGet($"list/scenarios?ver={InternalClass.productVersion}", token);
                if (string.IsNullOrEmpty(response))
                {
                    MessageBox.Show("Server response is empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                JObject jsonResponse = JsonConvert.DeserializeObject<JObject>(response);

                // All three must hold: a non-null object, a "success" field that reads as true,
                // and a "data" field that is an array. Anything else, including a missing success
                // field, goes to the error branch.
                if (jsonResponse != null && jsonResponse["success"]?.Value<bool>() == true && jsonResponse["data"] is JArray scenarios)
                {
                    // This is recorded before the rows are rebuilt, so it holds the filter that
                    // last produced a valid list.
                    lastSuccessfulFilterIndex = cboAddonFilter.SelectedIndex;

                    // Initialize ListView
                    AddonsDownloaderList.Items.Clear();
                    // Columns are cleared and re-added on each successful call; without the clear,
                    // each refresh would append another eight headers.
                    AddonsDownloaderList.Columns.Clear();
                    AddonsDownloaderList.View = View.Details;
                    AddonsDownloaderList.FullRowSelect = true;
                    // With OwnerDraw on, the handlers below are responsible for painting the
                    // headers, rows and cells.
                    AddonsDownloaderList.OwnerDraw = true;

                    AddonsDownloaderList.Columns.AddRange(new ColumnHeader[] {
                new ColumnHeader { Text = "ID", Width = 60 },
                new ColumnHeader { Text = "Type", Width = 150 },
                new ColumnHeader { Text = "Name", Width = 200 },
                new ColumnHeader { Text = "Description", Width = 350 },
                new ColumnHeader { Text = "Created By", Width = 150 },
                new ColumnHeader { Text = "Version", Width = 70 },
                new ColumnHeader { Text = "Update", Width = 135 },
                new ColumnHeader { Text = "Status", Width = 135 }
            });
                    // The method can run many times, so handlers are added once per form instance;
                    // attaching them on every call would stack duplicate handlers.
                    if (!eventHandlersAttached)
                    {
                        // Attach drawing handlers
                        AddonsDownloaderList.DrawColumnHeader += (sender, e) =>
                        {
                            using (var bgBrush = new SolidBrush(Color.FromArgb(15, 15, 15)))
                            using (var textBrush = new SolidBrush(Color.FromArgb(162, 164, 170)))
                            {
                                e.Graphics.FillRectangle(bgBrush, e.Bounds);
                                // Header text is drawn in the list's own font, vertically centred
                                // over the dark fill.
                                TextRenderer.DrawText(e.Graphics, e.Header.Text, AddonsDownloaderList.Font,
                                              e.Bounds, Color.FromArgb(162, 164, 170), TextFormatFlags.VerticalCenter);
                            }
                        };

                        AddonsDownloaderList.DrawItem += (sender, e) =>
                        {
                            // Rows and cells fall back to default painting; only the headers are
                            // custom drawn.
                            e.DrawDefault = true;
                        };

                        AddonsDownloaderList.DrawSubItem += (sender, e) =>
                        {
                            e.DrawDefault = true;
                        };

                        AddonsDownloaderList.Resize += (sender, e) =>
                        {
                            // Resizing forces a full repaint so the custom header background
                            // covers the new width.
                            AddonsDownloaderList.Invalidate();
                        };

                        eventHandlersAttached = true;
                    }

                    foreach (var scenario in scenarios)
                    {
                        if (scenario != null)
                        {
                            // A missing id becomes "N/A", and that value also goes into the
                            // encoded cache file name.
                            string id = scenario["id"]?.ToString() ?? "N/A";
                            var item = new ListViewItem(id);

                            // Encode in Base64
                            string base64Name = InternalClass.Base64Encode($"{selectedFilterType}_{id}");

                            // Build the file path for the scenario where the files are stored locally
                            string savePath = System.IO.Path.Combine(Environment.CurrentDirectory, "RWStorage", "DownloadCache", $"{base64Name}.save");

                            // Default status is "Not Installed"
                            string installedStatus = "Not Installed";
                            // The Update column shows "Yes" only when a cached file exists and the
                            // server date is later than that file's last write time.
                            string update = "No";

                            // Check if the file exists locally in the Scenario folders
                            if (File.Exists(savePath))
                            {
                                // Status precedence works like this: a missing cache file leaves
                                // "Not Installed". An existing file gives "Installed", which
                                // becomes "Update!!" if the server is newer, or a format message
                                // if the date is missing or unparsable.
                                try
                                {
                                    // Get the last modified date of the local file
                                    DateTime fileLastUpdated = File.GetLastWriteTime(savePath);

                                    installedStatus = "Installed"; // Default to "Installed" if file is found and no updates are needed

                                    // Fetch the scenario's updated date from the server
                                    string updatedAt = scenario["updated_at"]?.ToString();

                                    // Try parsing the updated time from the server in the format "dd-MM-yyyy hh:mm tt"
                                    if (!string.IsNullOrEmpty(updatedAt) && DateTime.TryParseExact(updatedAt, "dd-MM-yyyy hh:mm tt",
                                        System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None,
                                        out DateTime downloadedUpdatedAt))
                                    {
                                        // Only update the status if the server version is newer
                                        if (fileLastUpdated < downloadedUpdatedAt)
                                        {
                                            // For example, a server time of 02:30 PM parses as
                                            // 14:30, so a file last written at 10:00 on the same
                                            // day is older and the row is flagged.
                                            installedStatus = "Update!!";
                                            update = "Yes";
                                        }
                                    }
                                    else
                                    {
                                        // An empty updated_at also lands here, because the
                                        // emptiness check and the parse share one condition.
                                        installedStatus = "Invalid update date format"; // Invalid date format from server
                                    }
                                }
                                catch (Exception)
                                {
                                    // A failure reading the file time affects only this row; the
                                    // loop goes on with the remaining scenarios.
                                    installedStatus = "Error retrieving date"; // Handle any unexpected errors
                                }
                            }
                            // Add data to the ListView
                            item.SubItems.Add($"{scenario["scenario_type"]?.ToString()} ({scenario["scenario_season"]})");
                            item.SubItems.Add(scenario["scenario_name"]?.ToString() ?? "N/A");
                            item.SubItems.Add(scenario["scenario_description"]?.ToString() ?? "N/A");
                            item.SubItems.Add(scenario["author_name"]?.ToString() ?? "N/A");
                            item.SubItems.Add(scenario["version"]?.ToString() ?? "N/A");
                            // Subitems follow the ID in header order, so their sequence must match
                            // the eight columns defined above.
                            item.SubItems.Add(update);
                            item.SubItems.Add(installedStatus);  // Add the installation and update status

                            // Add the item to the ListView
                            AddonsDownloaderList.Items.Add(item);
                        }
                    }

                    foreach (ColumnHeader column in AddonsDownloaderList.Columns)
                    {
                        // A width of -2 sizes each column to the larger of its header and
                        // contents, overriding the widths set earlier.
                        column.Width = -2; // Auto-size columns based on content
                    }
                }
                else
                {
                    // The message and the dialog title fall back to generic text when the response
                    // is null or lacks those fields.
                    string errorMessage = jsonResponse?["message"]?.ToString() ?? "Unknown error";
                    MessageBox.Show($"{errorMessage}", jsonResponse?["code"]?.ToString() ?? "Unknown Error", MessageBoxButtons.OK);

                    // Only these two codes trigger rollbackStatus; any other failure just shows
                    // the message.
                    if (jsonResponse?["code"]?.ToString() == "NO_PRODUCTS_FOUND" || jsonResponse?["code"]?.ToString() == "NO_SCENARIOS_FOUND")
                    {
                        rollbackStatus();
                    }
                }
            }
            catch (JsonException jsonEx)
            {
                // Parse failures are only logged, so the user sees no dialog and the list keeps
                // its previous rows.
                InternalClass.LogErrors($"JSON Parsing Error at GetModsList: {jsonEx.Message}");
            }
            catch (Exception ex)
            {
                // Any other exception, including one from the HTTP call, is logged and reported in
                // a generic dialog. If it happens mid-loop, the rows added so far stay in the
                // list.
                InternalClass.LogErrors($"An error occurred at GetModsList: {ex.Message}");
                MessageBox.Show("Sorry, we couldn't find the scenarios you were looking for, or something went wrong.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
