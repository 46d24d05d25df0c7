/*
 * Shows a fixed modal dialog with a prompt and one text box, where Enter presses OK and Escape
 * presses Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LORDETRA
{
  /// <summary>
  /// A small modal dialog that asks for one line of text. GetValue shows it with value as the
  /// starting text and hands back the text typed.
  /// </summary>
  internal class InputBox : System.Windows.Forms.Form
  {
    private InputBox() : base()
    {
      InitializeComponent();
    }

    public static DialogResult GetValue(string title, string prompt, ref string value)
    {
      using (InputBox f = new InputBox())
      {
        f.Text = title;
        f.lblPrompt.Text = prompt;
        f.txtValue.Text = value;
        DialogResult result = f.ShowDialog();
        // The text is copied back whichever button closed the dialog, so only the returned result
        // tells OK from Cancel.
        value = f.txtValue.Text;
        return result;
      }
    }

    private Label lblPrompt;
    private TextBox txtValue;
    private Button cmdOK;
    private Button cmdCancel;

    private void InitializeComponent()
    {
      this.lblPrompt = new System.Windows.Forms.Label();
      this.txtValue = new System.Windows.Forms.TextBox();
      this.cmdOK = new System.Windows.Forms.Button();
      this.cmdCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      //
      // lblPrompt
      //
      this.lblPrompt.Location = new System.Drawing.Point(12, 12);
      this.lblPrompt.Name = "lblPrompt";
      this.lblPrompt.Size = new System.Drawing.Size(336, 20);
      //
      // txtValue
      //
      this.txtValue.Location = new System.Drawing.Point(12, 36);
      this.txtValue.Name = "txtValue";
      this.txtValue.Size = new System.Drawing.Size(336, 20);
      //
      // cmdOK
      //
      this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.cmdOK.Location = new System.Drawing.Point(192, 68);
      this.cmdOK.Name = "cmdOK";
      this.cmdOK.Size = new System.Drawing.Size(75, 24);
      this.cmdOK.Text = "OK";
      //
      // cmdCancel
      //
      this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cmdCancel.Location = new System.Drawing.Point(273, 68);
      this.cmdCancel.Name = "cmdCancel";
      this.cmdCancel.Size = new System.Drawing.Size(75, 24);
      this.cmdCancel.Text = "Cancel";
      //
      // InputBox
      //
      this.AcceptButton = this.cmdOK;
      this.CancelButton = this.cmdCancel;
      this.ClientSize = new System.Drawing.Size(360, 104);
      this.Controls.Add(this.lblPrompt);
      this.Controls.Add(this.txtValue);
      this.Controls.Add(this.cmdOK);
      this.Controls.Add(this.cmdCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "InputBox";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
