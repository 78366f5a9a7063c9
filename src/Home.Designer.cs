using System.Drawing;
using System.Windows.Forms;
using Bunifu.UI.WinForms;
using Bunifu.UI.WinForms.BunifuButton;

namespace ZalneLin
{
    partial class Home
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.bunifuFormDock1 = new BunifuFormDock(this.components);
            this.pictureBox1 = new PictureBox();
            this.bunifuLabel1 = new BunifuLabel();
            this.btnMinimize = new PictureBox();
            this.btnExitApp = new BunifuButton2();
            this.cboAddonFilter = new BunifuDropdown();
            this.btnReloadList = new BunifuButton2();
            this.btnSetting = new BunifuButton2();
            this.AddonsDownloaderList = new ListView();
            this.bunifuGroupBox1 = new BunifuGroupBox();
            this.imagePreview = new BunifuPictureBox();
            this.loader = new BunifuLoader();
            this.bunifuLabel2 = new BunifuLabel();
            this.namelbl = new BunifuLabel();
            this.bunifuLabel3 = new BunifuLabel();
            this.categorylbl = new BunifuLabel();
            this.bunifuLabel4 = new BunifuLabel();
            this.creatorlbl = new BunifuLabel();
            this.bunifuLabel5 = new BunifuLabel();
            this.versionlbl = new BunifuLabel();
            this.bunifuLabel6 = new BunifuLabel();
            this.sizelbl = new BunifuLabel();
            this.bunifuLabel16 = new BunifuLabel();
            this.releasedonlbl = new BunifuLabel();
            this.bunifuLabel17 = new BunifuLabel();
            this.purchasedonlbl = new BunifuLabel();
            this.bunifuLabel18 = new BunifuLabel();
            this.downloadAtlbl = new BunifuLabel();
            this.bunifuLabel19 = new BunifuLabel();
            this.lastInstalledAtlbl = new BunifuLabel();
            this.btnInstallReInstall = new BunifuButton2();
            this.btnUnInstall = new BunifuButton2();
            this.btnCancel = new BunifuButton2();
            this.progressBar = new BunifuProgressBar();
            this.downloadStatusLbl = new BunifuLabel();
            this.appver = new BunifuLabel();
            this.securityCheckTimer = new Timer(this.components);
            this.bunifuGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bunifuFormDock1
            // 
            this.bunifuFormDock1.ContainerControl = this;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Properties.Resources.evnotor_logo;
            this.pictureBox1.Location = new Point(12, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(28, 28);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            // 
            // bunifuLabel1
            // 
            this.bunifuLabel1.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            this.bunifuLabel1.ForeColor = Color.White;
            this.bunifuLabel1.Location = new Point(48, 12);
            this.bunifuLabel1.Name = "bunifuLabel1";
            this.bunifuLabel1.Text = "JalsaNo Add-on Downloader";
            // 
            // btnMinimize
            // 
            this.btnMinimize.BackColor = Color.FromArgb(40, 40, 40);
            this.btnMinimize.Cursor = Cursors.Hand;
            this.btnMinimize.Image = Properties.Resources.subtract_line;
            this.btnMinimize.Location = new Point(1010, 8);
            this.btnMinimize.Name = "btnMinimize";
            this.btnMinimize.Size = new Size(36, 28);
            this.btnMinimize.SizeMode = PictureBoxSizeMode.CenterImage;
            this.btnMinimize.Click += new System.EventHandler(this.btnMinimize_Click);
            // 
            // btnExitApp
            // 
            this.btnExitApp.IdleFillColor = Color.FromArgb(200, 35, 51);
            this.btnExitApp.Location = new Point(1052, 8);
            this.btnExitApp.Name = "btnExitApp";
            this.btnExitApp.Size = new Size(36, 28);
            this.btnExitApp.Text = "X";
            this.btnExitApp.Click += new System.EventHandler(this.btnExitApp_Click);
            // 
            // cboAddonFilter
            // 
            this.cboAddonFilter.Location = new Point(12, 52);
            this.cboAddonFilter.Name = "cboAddonFilter";
            this.cboAddonFilter.Size = new Size(240, 28);
            this.cboAddonFilter.SelectedIndexChanged += new System.EventHandler(this.cboAddonFilter_SelectedIndexChanged);
            // 
            // btnReloadList
            // 
            this.btnReloadList.Location = new Point(262, 50);
            this.btnReloadList.Name = "btnReloadList";
            this.btnReloadList.Size = new Size(100, 30);
            this.btnReloadList.Text = "Reload";
            this.btnReloadList.Click += new System.EventHandler(this.btnReloadList_Click);
            // 
            // btnSetting
            // 
            this.btnSetting.Location = new Point(988, 50);
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.Size = new Size(100, 30);
            this.btnSetting.Text = "Settings";
            this.btnSetting.Click += new System.EventHandler(this.btnSetting_Click);
            // 
            // AddonsDownloaderList
            // 
            this.AddonsDownloaderList.BackColor = Color.FromArgb(25, 25, 25);
            this.AddonsDownloaderList.ForeColor = Color.FromArgb(220, 220, 220);
            this.AddonsDownloaderList.HideSelection = false;
            this.AddonsDownloaderList.Location = new Point(12, 92);
            this.AddonsDownloaderList.MultiSelect = false;
            this.AddonsDownloaderList.Name = "AddonsDownloaderList";
            this.AddonsDownloaderList.Size = new Size(690, 530);
            this.AddonsDownloaderList.SelectedIndexChanged += new System.EventHandler(this.AddonsDownloaderList_SelectedIndexChanged);
            // 
            // bunifuGroupBox1
            // 
            this.bunifuGroupBox1.Controls.Add(this.loader);
            this.bunifuGroupBox1.Controls.Add(this.imagePreview);
            this.bunifuGroupBox1.Controls.Add(this.bunifuLabel2);
            this.bunifuGroupBox1.Controls.Add(this.namelbl);
            this.bunifuGroupBox1.Controls.Add(this.bunifuLabel3);
            this.bunifuGroupBox1.Controls.Add(this.categorylbl);
            this.bunifuGroupBox1.Controls.Add(this.bunifuLabel4);
            this.bunifuGroupBox1.Controls.Add(this.creatorlbl);
            this.bunifuGroupBox1.Controls.Add(this.bunifuLabel5);
            this.bunifuGroupBox1.Controls.Add(this.versionlbl);
            this.bunifuGroupBox1.Controls.Add(this.bunifuLabel6);
            this.bunifuGroupBox1.Controls.Add(this.sizelbl);
            this.bunifuGroupBox1.Controls.Add(this.bunifuLabel16);
            this.bunifuGroupBox1.Controls.Add(this.releasedonlbl);
            this.bunifuGroupBox1.Controls.Add(this.bunifuLabel17);
            this.bunifuGroupBox1.Controls.Add(this.purchasedonlbl);
            this.bunifuGroupBox1.Controls.Add(this.bunifuLabel18);
            this.bunifuGroupBox1.Controls.Add(this.downloadAtlbl);
            this.bunifuGroupBox1.Controls.Add(this.bunifuLabel19);
            this.bunifuGroupBox1.Controls.Add(this.lastInstalledAtlbl);
            this.bunifuGroupBox1.Controls.Add(this.btnInstallReInstall);
            this.bunifuGroupBox1.Controls.Add(this.btnUnInstall);
            this.bunifuGroupBox1.Controls.Add(this.btnCancel);
            this.bunifuGroupBox1.Controls.Add(this.progressBar);
            this.bunifuGroupBox1.Controls.Add(this.downloadStatusLbl);
            this.bunifuGroupBox1.ForeColor = Color.White;
            this.bunifuGroupBox1.Location = new Point(714, 86);
            this.bunifuGroupBox1.Name = "bunifuGroupBox1";
            this.bunifuGroupBox1.Size = new Size(374, 536);
            this.bunifuGroupBox1.Text = "Details";
            // 
            // imagePreview
            // 
            this.imagePreview.BackColor = Color.FromArgb(30, 30, 30);
            this.imagePreview.Location = new Point(14, 24);
            this.imagePreview.Name = "imagePreview";
            this.imagePreview.Size = new Size(346, 190);
            // 
            // loader
            // 
            this.loader.Location = new Point(167, 99);
            this.loader.Name = "loader";
            this.loader.Size = new Size(40, 40);
            // 
            // bunifuLabel2
            // 
            this.bunifuLabel2.ForeColor = Color.FromArgb(162, 164, 170);
            this.bunifuLabel2.Location = new Point(14, 226);
            this.bunifuLabel2.Name = "bunifuLabel2";
            this.bunifuLabel2.Text = "Name:";
            // 
            // namelbl
            // 
            this.namelbl.ForeColor = Color.White;
            this.namelbl.Location = new Point(140, 226);
            this.namelbl.Name = "namelbl";
            // 
            // bunifuLabel3
            // 
            this.bunifuLabel3.ForeColor = Color.FromArgb(162, 164, 170);
            this.bunifuLabel3.Location = new Point(14, 250);
            this.bunifuLabel3.Name = "bunifuLabel3";
            this.bunifuLabel3.Text = "Category:";
            // 
            // categorylbl
            // 
            this.categorylbl.ForeColor = Color.White;
            this.categorylbl.Location = new Point(140, 250);
            this.categorylbl.Name = "categorylbl";
            // 
            // bunifuLabel4
            // 
            this.bunifuLabel4.ForeColor = Color.FromArgb(162, 164, 170);
            this.bunifuLabel4.Location = new Point(14, 274);
            this.bunifuLabel4.Name = "bunifuLabel4";
            this.bunifuLabel4.Text = "Created By:";
            // 
            // creatorlbl
            // 
            this.creatorlbl.ForeColor = Color.White;
            this.creatorlbl.Location = new Point(140, 274);
            this.creatorlbl.Name = "creatorlbl";
            // 
            // bunifuLabel5
            // 
            this.bunifuLabel5.ForeColor = Color.FromArgb(162, 164, 170);
            this.bunifuLabel5.Location = new Point(14, 298);
            this.bunifuLabel5.Name = "bunifuLabel5";
            this.bunifuLabel5.Text = "Version:";
            // 
            // versionlbl
            // 
            this.versionlbl.ForeColor = Color.White;
            this.versionlbl.Location = new Point(140, 298);
            this.versionlbl.Name = "versionlbl";
            // 
            // bunifuLabel6
            // 
            this.bunifuLabel6.ForeColor = Color.FromArgb(162, 164, 170);
            this.bunifuLabel6.Location = new Point(14, 322);
            this.bunifuLabel6.Name = "bunifuLabel6";
            this.bunifuLabel6.Text = "Size:";
            // 
            // sizelbl
            // 
            this.sizelbl.ForeColor = Color.White;
            this.sizelbl.Location = new Point(140, 322);
            this.sizelbl.Name = "sizelbl";
            // 
            // bunifuLabel16
            // 
            this.bunifuLabel16.ForeColor = Color.FromArgb(162, 164, 170);
            this.bunifuLabel16.Location = new Point(14, 346);
            this.bunifuLabel16.Name = "bunifuLabel16";
            this.bunifuLabel16.Text = "Released On:";
            // 
            // releasedonlbl
            // 
            this.releasedonlbl.ForeColor = Color.White;
            this.releasedonlbl.Location = new Point(140, 346);
            this.releasedonlbl.Name = "releasedonlbl";
            // 
            // bunifuLabel17
            // 
            this.bunifuLabel17.ForeColor = Color.FromArgb(162, 164, 170);
            this.bunifuLabel17.Location = new Point(14, 370);
            this.bunifuLabel17.Name = "bunifuLabel17";
            this.bunifuLabel17.Text = "Purchased On:";
            // 
            // purchasedonlbl
            // 
            this.purchasedonlbl.ForeColor = Color.White;
            this.purchasedonlbl.Location = new Point(140, 370);
            this.purchasedonlbl.Name = "purchasedonlbl";
            // 
            // bunifuLabel18
            // 
            this.bunifuLabel18.ForeColor = Color.FromArgb(162, 164, 170);
            this.bunifuLabel18.Location = new Point(14, 394);
            this.bunifuLabel18.Name = "bunifuLabel18";
            this.bunifuLabel18.Text = "Downloaded At:";
            // 
            // downloadAtlbl
            // 
            this.downloadAtlbl.ForeColor = Color.White;
            this.downloadAtlbl.Location = new Point(140, 394);
            this.downloadAtlbl.Name = "downloadAtlbl";
            // 
            // bunifuLabel19
            // 
            this.bunifuLabel19.ForeColor = Color.FromArgb(162, 164, 170);
            this.bunifuLabel19.Location = new Point(14, 418);
            this.bunifuLabel19.Name = "bunifuLabel19";
            this.bunifuLabel19.Text = "Last Installed At:";
            // 
            // lastInstalledAtlbl
            // 
            this.lastInstalledAtlbl.ForeColor = Color.White;
            this.lastInstalledAtlbl.Location = new Point(140, 418);
            this.lastInstalledAtlbl.Name = "lastInstalledAtlbl";
            // 
            // btnInstallReInstall
            // 
            this.btnInstallReInstall.Location = new Point(14, 446);
            this.btnInstallReInstall.Name = "btnInstallReInstall";
            this.btnInstallReInstall.Size = new Size(168, 36);
            this.btnInstallReInstall.Text = "Install";
            this.btnInstallReInstall.Click += new System.EventHandler(this.btnInstallReInstallUnInstall_Click);
            // 
            // btnUnInstall
            // 
            this.btnUnInstall.IdleFillColor = Color.FromArgb(108, 117, 125);
            this.btnUnInstall.Location = new Point(192, 446);
            this.btnUnInstall.Name = "btnUnInstall";
            this.btnUnInstall.Size = new Size(168, 36);
            this.btnUnInstall.Text = "Uninstall";
            this.btnUnInstall.Click += new System.EventHandler(this.btnUnInstall_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.IdleFillColor = Color.FromArgb(200, 35, 51);
            this.btnCancel.Location = new Point(14, 446);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(346, 36);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new Point(14, 492);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(346, 12);
            // 
            // downloadStatusLbl
            // 
            this.downloadStatusLbl.ForeColor = Color.FromArgb(162, 164, 170);
            this.downloadStatusLbl.Location = new Point(14, 510);
            this.downloadStatusLbl.Name = "downloadStatusLbl";
            // 
            // appver
            // 
            this.appver.ForeColor = Color.FromArgb(162, 164, 170);
            this.appver.Location = new Point(12, 632);
            this.appver.Name = "appver";
            // 
            // Home
            // 
            this.BackColor = Color.FromArgb(20, 20, 20);
            this.ClientSize = new Size(1100, 660);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.bunifuLabel1);
            this.Controls.Add(this.btnMinimize);
            this.Controls.Add(this.btnExitApp);
            this.Controls.Add(this.cboAddonFilter);
            this.Controls.Add(this.btnReloadList);
            this.Controls.Add(this.btnSetting);
            this.Controls.Add(this.AddonsDownloaderList);
            this.Controls.Add(this.bunifuGroupBox1);
            this.Controls.Add(this.appver);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "Home";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "JalsaNo Add-on Downloader";
            this.Load += new System.EventHandler(this.Home_Load);
            this.bunifuGroupBox1.ResumeLayout(false);
            this.bunifuGroupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
