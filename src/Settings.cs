using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ZalneLin
{
    public partial class Settings : Form
    {
        public static bool isFirstTimeLogined = true;

        public Settings()
        {
            InitializeComponent();
            txtRailworksDir.Text = ManageRwDir("get");
        }

        /// <summary>
        /// "get" returns the stored RailWorks folder, or an empty string when none is stored;
        /// "set" stores the given folder. It lives in the same registry key as the session token.
        /// </summary>
        public static string ManageRwDir(string action, string railworksDir = "")
        {
            using var key = Registry.CurrentUser.CreateSubKey(InternalClass.RegistryKeyPath);
            if (action == "set")
            {
                key.SetValue("RailWorksDir", railworksDir);
            }
            return key.GetValue("RailWorksDir") as string ?? string.Empty;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using var dialog = new FolderBrowserDialog { SelectedPath = txtRailworksDir.Text };
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                txtRailworksDir.Text = dialog.SelectedPath;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtRailworksDir.Text))
            {
                MessageBox.Show("Please choose the RailWorks directory first.", "Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string railworksDir = ManageRwDir("set", txtRailworksDir.Text.Trim());
            // Home reads the folder once at start, so the open window is given the new one.
            foreach (Home home in Application.OpenForms.OfType<Home>())
            {
                home.railworksDir = railworksDir;
            }
            Close();
        }
    }
}
