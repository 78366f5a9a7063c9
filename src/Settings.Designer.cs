using Bunifu.UI.WinForms;
using Bunifu.UI.WinForms.BunifuButton;

namespace ZalneLin
{
    partial class Settings
    {
        private System.ComponentModel.IContainer components = null;
        private BunifuLabel lblRailworksDir;
        private System.Windows.Forms.TextBox txtRailworksDir;
        private BunifuButton2 btnBrowse;
        private BunifuButton2 btnSave;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblRailworksDir = new BunifuLabel();
            this.txtRailworksDir = new System.Windows.Forms.TextBox();
            this.btnBrowse = new BunifuButton2();
            this.btnSave = new BunifuButton2();
            this.SuspendLayout();
            // 
            // lblRailworksDir
            // 
            this.lblRailworksDir.ForeColor = System.Drawing.Color.FromArgb(162, 164, 170);
            this.lblRailworksDir.Location = new System.Drawing.Point(16, 16);
            this.lblRailworksDir.Name = "lblRailworksDir";
            this.lblRailworksDir.Text = "RailWorks directory";
            // 
            // txtRailworksDir
            // 
            this.txtRailworksDir.BackColor = System.Drawing.Color.FromArgb(30, 30, 30);
            this.txtRailworksDir.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtRailworksDir.ForeColor = System.Drawing.Color.White;
            this.txtRailworksDir.Location = new System.Drawing.Point(16, 40);
            this.txtRailworksDir.Name = "txtRailworksDir";
            this.txtRailworksDir.Size = new System.Drawing.Size(360, 23);
            // 
            // btnBrowse
            // 
            this.btnBrowse.IdleFillColor = System.Drawing.Color.FromArgb(108, 117, 125);
            this.btnBrowse.Location = new System.Drawing.Point(386, 36);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(90, 32);
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnSave
            // 
            this.btnSave.IdleFillColor = System.Drawing.Color.FromArgb(0, 123, 255);
            this.btnSave.Location = new System.Drawing.Point(386, 84);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(90, 32);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // Settings
            // 
            this.BackColor = System.Drawing.Color.FromArgb(20, 20, 20);
            this.ClientSize = new System.Drawing.Size(492, 132);
            this.Controls.Add(this.lblRailworksDir);
            this.Controls.Add(this.txtRailworksDir);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Settings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
