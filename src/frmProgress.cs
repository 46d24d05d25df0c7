/*
 * Downloads one URL into the temp folder inside a modal dialog. The constructor parses the URL,
 * Shown starts an asynchronous WebClient download, progress events move the bar, and the
 * completion event records Success and closes the form. There is no control box, so the dialog
 * ends only when the download completes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace LORDETRA
{
  /// <summary>
  /// Downloads a URL to a temporary file while showing its progress, then closes. The caller
  /// reads Success and tempFileName after ShowDialog.
  /// </summary>
  internal class frmProgress : System.Windows.Forms.Form
  {
    public bool Success;
    public string tempFileName;

    private Uri mURL;
    private WebClient mClient;

    public frmProgress(string url) : base()
    {
      // A malformed URL throws here, before the dialog is shown.
      mURL = new Uri(url);
      Shown += frmProgress_Shown;
      InitializeComponent();
      lblURL.Text = url;
    }

    private void frmProgress_Shown(object sender, EventArgs e)
    {
      // The file keeps the URL's name, so it ends in the export extension that LoadFile looks for.
      tempFileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(mURL.LocalPath));
      mClient = new WebClient();
      mClient.DownloadProgressChanged += mClient_DownloadProgressChanged;
      mClient.DownloadFileCompleted += mClient_DownloadFileCompleted;
      mClient.DownloadFileAsync(mURL, tempFileName);
    }

    private void mClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
      // WebClient raises its events on the thread that started the download, so the bar can be set
      // directly.
      prgDownload.Value = e.ProgressPercentage;
    }

    private void mClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
      Success = e.Error == null && !e.Cancelled;
      mClient.Dispose();
      Close();
    }

    private Label lblURL;
    private ProgressBar prgDownload;

    private void InitializeComponent()
    {
      this.lblURL = new System.Windows.Forms.Label();
      this.prgDownload = new System.Windows.Forms.ProgressBar();
      this.SuspendLayout();
      //
      // lblURL
      //
      this.lblURL.Location = new System.Drawing.Point(12, 12);
      this.lblURL.Name = "lblURL";
      this.lblURL.Size = new System.Drawing.Size(336, 20);
      //
      // prgDownload
      //
      this.prgDownload.Location = new System.Drawing.Point(12, 38);
      this.prgDownload.Name = "prgDownload";
      this.prgDownload.Size = new System.Drawing.Size(336, 20);
      //
      // frmProgress
      //
      this.ClientSize = new System.Drawing.Size(360, 70);
      this.ControlBox = false;
      this.Controls.Add(this.lblURL);
      this.Controls.Add(this.prgDownload);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "frmProgress";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Downloading...";
      this.ResumeLayout(false);
    }
  }
}
