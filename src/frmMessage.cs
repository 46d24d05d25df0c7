/*
 * Shows one of four fixed warnings chosen by msgtype, along with a check box that stops the
 * message on later runs. Only the 16-bit and software-rendering warnings show the check box. When
 * the dialog closes with it ticked, the matching display flag in modMain.Def is cleared.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LORDETRA
{
  /// <summary>
  /// A warning about the display or the 3D graphics. The colour-depth and software-mode warnings
  /// can be switched off for later runs.
  /// </summary>
  internal class frmMessage : System.Windows.Forms.Form
  {
    public enum msgtype
    {
      mtGraphics,
      mtOpenGL,
      mt8bit,
      mt16Bit
    }

    private msgtype mType;

    public frmMessage(msgtype type) : base()
    {
      mType = type;
      // The handler reads chkDontShow, which exists only after InitializeComponent. It is safe to
      // attach it first because it runs only when the form closes.
      FormClosed += frmMessage_FormClosed;
      InitializeComponent();

      switch (type)
      {
        case msgtype.mtGraphics:
          lblMessage.Text = "Hardware acceleration uses the graphics card for the 3D view. " +
            "Some graphics cards draw the view incorrectly or not at all; if that happens, " +
            "choose Software in the OpenGL options.";
          // Hidden for this warning and for mt8bit, so the box stays unticked and closing changes
          // nothing.
          chkDontShow.Visible = false;
          break;
        case msgtype.mtOpenGL:
          lblMessage.Text = "The 3D view is drawn in software, which can be slow. " +
            "If your graphics card supports OpenGL, choose Hardware in the OpenGL options " +
            "for a faster walk-through.";
          break;
        case msgtype.mt8bit:
          lblMessage.Text = "Your display is set to fewer than 16-bit colours. " +
            "The plan and the 3D view need at least 16-bit colour; please change your display settings.";
          chkDontShow.Visible = false;
          break;
        case msgtype.mt16Bit:
          lblMessage.Text = "Your display is set to 16-bit colour. " +
            "For the best 3D pictures set it to 24 or 32-bit colour.";
          break;
      }
    }

    private void frmMessage_FormClosed(object sender, FormClosedEventArgs e)
    {
      if (chkDontShow.Checked)
      {
        // mt16Bit clears Show16BitMsg and mtOpenGL clears Show3DMsg, which are the flags Init
        // reads back; other types are ignored here.
        if (mType == msgtype.mt16Bit)
          modMain.Def.Show16BitMsg = false;
        else if (mType == msgtype.mtOpenGL)
          modMain.Def.Show3DMsg = false;
      }
    }

    private Label lblMessage;
    private CheckBox chkDontShow;
    private Button cmdOK;

    private void InitializeComponent()
    {
      this.lblMessage = new System.Windows.Forms.Label();
      this.chkDontShow = new System.Windows.Forms.CheckBox();
      this.cmdOK = new System.Windows.Forms.Button();
      this.SuspendLayout();
      //
      // lblMessage
      //
      this.lblMessage.Location = new System.Drawing.Point(12, 12);
      this.lblMessage.Name = "lblMessage";
      this.lblMessage.Size = new System.Drawing.Size(336, 72);
      //
      // chkDontShow
      //
      this.chkDontShow.Location = new System.Drawing.Point(12, 92);
      this.chkDontShow.Name = "chkDontShow";
      this.chkDontShow.Size = new System.Drawing.Size(240, 20);
      this.chkDontShow.Text = "Don't show this message again";
      //
      // cmdOK
      //
      this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.cmdOK.Location = new System.Drawing.Point(273, 90);
      this.cmdOK.Name = "cmdOK";
      this.cmdOK.Size = new System.Drawing.Size(75, 24);
      this.cmdOK.Text = "OK";
      //
      // frmMessage
      //
      this.AcceptButton = this.cmdOK;
      this.ClientSize = new System.Drawing.Size(360, 126);
      this.Controls.Add(this.lblMessage);
      this.Controls.Add(this.chkDontShow);
      this.Controls.Add(this.cmdOK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmMessage";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = My.MyProject.Application.Info.Title;
      this.ResumeLayout(false);
    }
  }
}
