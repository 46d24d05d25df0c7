/*
 * Offers three start-up buttons, each of which sets one public flag and closes the dialog; Escape
 * acts as Exit. Download asks for a code and fetches DownloadURL plus the code, a dot and
 * ExportExt through frmProgress. On success it keeps the temp file's path in LoadFile.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace LORDETRA
{
  /// <summary>
  /// Start-up choices when no design is beside the program: open an existing design, download
  /// one by its code, or exit. The caller reads the choice after the dialog closes.
  /// </summary>
  internal class frm_Splash : System.Windows.Forms.Form
  {
    /// <summary>
    /// All three start false, and each button sets just one of them.
    /// </summary>
    public bool ExitProgram;
    public bool LoadExisting;
    public bool LoadDownloaded;
    /// <summary>
    /// The downloaded design, set with LoadDownloaded.
    /// </summary>
    public string LoadFile;

    public frm_Splash() : base()
    {
      InitializeComponent();
      picSplash.Image = modMain.SplashImage();
    }

    private void cmdOpen_Click(object sender, EventArgs e)
    {
      LoadExisting = true;
      Close();
    }

    private void cmdDownload_Click(object sender, EventArgs e)
    {
      string sCode = Interaction.InputBox("Enter your personal code", "Download Using Code");

      // An empty code, which Cancel also gives, leaves the choices open.
      if (sCode != "")
      {
        frmProgress f = new frmProgress(modMain.Def.DownloadURL + sCode + "." + modMain.Def.ExportExt);
        f.ShowDialog();

        // On failure the splash stays open, so the user can try again or choose another button.
        if (f.Success == true)
        {
          LoadFile = f.tempFileName;
          LoadDownloaded = true;
          Close();
        }
        else
        {
          MessageBox.Show("Download Failed!\r\n\r\nPlease check your code is correct and that you have access to the internet.", "Download Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        // Success and tempFileName have already been read by this point, so the progress form can
        // be disposed.
        f.Dispose();
      }
    }

    private void cmdExit_Click(object sender, EventArgs e)
    {
      ExitProgram = true;
      Close();
    }

    private PictureBox picSplash;
    private Button cmdOpen;
    private Button cmdDownload;
    private Button cmdExit;

    private void InitializeComponent()
    {
      this.picSplash = new System.Windows.Forms.PictureBox();
      this.cmdOpen = new System.Windows.Forms.Button();
      this.cmdDownload = new System.Windows.Forms.Button();
      this.cmdExit = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)this.picSplash).BeginInit();
      this.SuspendLayout();
      //
      // picSplash
      //
      this.picSplash.Location = new System.Drawing.Point(0, 0);
      this.picSplash.Name = "picSplash";
      this.picSplash.Size = new System.Drawing.Size(480, 300);
      this.picSplash.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.picSplash.TabStop = false;
      //
      // cmdOpen
      //
      this.cmdOpen.Location = new System.Drawing.Point(12, 312);
      this.cmdOpen.Name = "cmdOpen";
      this.cmdOpen.Size = new System.Drawing.Size(150, 28);
      this.cmdOpen.Text = "&Open Existing Design";
      this.cmdOpen.Click += cmdOpen_Click;
      //
      // cmdDownload
      //
      this.cmdDownload.Location = new System.Drawing.Point(168, 312);
      this.cmdDownload.Name = "cmdDownload";
      this.cmdDownload.Size = new System.Drawing.Size(150, 28);
      this.cmdDownload.Text = "&Download Design...";
      this.cmdDownload.Click += cmdDownload_Click;
      //
      // cmdExit
      //
      this.cmdExit.Location = new System.Drawing.Point(378, 312);
      this.cmdExit.Name = "cmdExit";
      this.cmdExit.Size = new System.Drawing.Size(90, 28);
      this.cmdExit.Text = "E&xit";
      this.cmdExit.Click += cmdExit_Click;
      //
      // frm_Splash
      //
      this.CancelButton = this.cmdExit;
      this.ClientSize = new System.Drawing.Size(480, 352);
      this.ControlBox = false;
      this.Controls.Add(this.picSplash);
      this.Controls.Add(this.cmdOpen);
      this.Controls.Add(this.cmdDownload);
      this.Controls.Add(this.cmdExit);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "frm_Splash";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = My.MyProject.Application.Info.Title;
      ((System.ComponentModel.ISupportInitialize)this.picSplash).EndInit();
      this.ResumeLayout(false);
    }
  }
}
