/*
 * Builds a fixed About dialog whose logo, title and version are filled in by the constructor; OK,
 * Enter and Escape all close it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LORDETRA
{
  /// <summary>
  /// Help > About: the program's logo, title and version, closed with OK.
  /// </summary>
  internal class frmAbout : System.Windows.Forms.Form
  {
    public frmAbout() : base()
    {
      InitializeComponent();
      // These are set after InitializeComponent, because the controls exist only once it has run.
      picLogo.Image = modMain.LogoImage();
      lblTitle.Text = My.MyProject.Application.Info.Title;
      lblVersion.Text = "Version " + modMain.VersionName();
    }

    private PictureBox picLogo;
    private Label lblTitle;
    private Label lblVersion;
    private Button cmdOK;

    private void InitializeComponent()
    {
      this.picLogo = new System.Windows.Forms.PictureBox();
      this.lblTitle = new System.Windows.Forms.Label();
      this.lblVersion = new System.Windows.Forms.Label();
      this.cmdOK = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)this.picLogo).BeginInit();
      this.SuspendLayout();
      //
      // picLogo
      //
      this.picLogo.Location = new System.Drawing.Point(12, 12);
      this.picLogo.Name = "picLogo";
      this.picLogo.Size = new System.Drawing.Size(136, 34);
      this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.picLogo.TabStop = false;
      //
      // lblTitle
      //
      this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
      this.lblTitle.Location = new System.Drawing.Point(12, 56);
      this.lblTitle.Name = "lblTitle";
      this.lblTitle.Size = new System.Drawing.Size(276, 24);
      //
      // lblVersion
      //
      this.lblVersion.Location = new System.Drawing.Point(12, 84);
      this.lblVersion.Name = "lblVersion";
      this.lblVersion.Size = new System.Drawing.Size(276, 20);
      //
      // cmdOK
      //
      this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.cmdOK.Location = new System.Drawing.Point(213, 112);
      this.cmdOK.Name = "cmdOK";
      this.cmdOK.Size = new System.Drawing.Size(75, 24);
      this.cmdOK.Text = "OK";
      //
      // frmAbout
      //
      this.AcceptButton = this.cmdOK;
      this.CancelButton = this.cmdOK;
      this.ClientSize = new System.Drawing.Size(300, 148);
      this.Controls.Add(this.picLogo);
      this.Controls.Add(this.lblTitle);
      this.Controls.Add(this.lblVersion);
      this.Controls.Add(this.cmdOK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmAbout";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "About " + My.MyProject.Application.Info.Title;
      ((System.ComponentModel.ISupportInitialize)this.picLogo).EndInit();
      this.ResumeLayout(false);
    }
  }
}
