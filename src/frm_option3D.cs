/*
 * A modal dialog for editing the 3D view settings kept in modMain.Def. It covers ambient and
 * directional light levels, walk-through detail, fascia reflections, the initial camera view, the
 * window size, and hardware versus software OpenGL. On Load it enables the view button only when
 * the room has walls and colour depth is above 15, copies the stored settings into the controls,
 * and tints the tab pages and track bars. The view button writes every control back into
 * modMain.Def, then sets OK and closes. Cancel, Escape or the close box leave the settings
 * unchanged and OK false.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using Wsize = LORDETRA.CDefaults.winsize;
using ITW = LORDETRA.CDefaults.InitialViewType;

namespace LORDETRA
{
  [DesignerGenerated()]
  internal class frm_option3D : System.Windows.Forms.Form
  {
    [DebuggerNonUserCode()]
    public frm_option3D() : base()
    {
      // These handlers are attached in the constructor, but Load and Shown only fire later, when
      // the form is first displayed, so the controls built by InitializeComponent already exist by
      // then.
      Load += frm_option3D_Load;
      Shown += frm_option3D_Shown;
      SystemColorsChanged += frm_option3D_SystemColorsChanged;

      // This call is required by the designer.
      InitializeComponent();
    }

    // Form overrides dispose to clean up the component list.
    [DebuggerNonUserCode()]
    protected override void Dispose(bool Disposing)
    {
      if (Disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(Disposing);
    }

    // Required by the Windows Form Designer
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Reset to false in every Load and set true only by cmdView_Click after SaveSettings has run,
    /// so it is true exactly when the settings were written back. The view button is also the
    /// AcceptButton, so Enter takes this path too.
    /// </summary>
    public bool OK;

    // NOTE: The following procedure is required by the Windows Form Designer
    // It can be modified using the Windows Form Designer.  
    // Do not modify it using the code editor.
    [DebuggerStepThrough()]
    private void InitializeComponent()
    {
      this.cmdCancel = new System.Windows.Forms.Button();
      this.cmdView = new System.Windows.Forms.Button();
      this.TabControl1 = new System.Windows.Forms.TabControl();
      this.tabGeneral = new System.Windows.Forms.TabPage();
      this.fraDetail = new System.Windows.Forms.GroupBox();
      this.trkDetail = new System.Windows.Forms.TrackBar();
      this.Label6 = new System.Windows.Forms.Label();
      this.Label7 = new System.Windows.Forms.Label();
      this.fraReflections = new System.Windows.Forms.GroupBox();
      this.chkReflections = new System.Windows.Forms.CheckBox();
      this.fraView = new System.Windows.Forms.GroupBox();
      this.optStored = new System.Windows.Forms.RadioButton();
      this.optBirdseye = new System.Windows.Forms.RadioButton();
      this.optEyeLevel = new System.Windows.Forms.RadioButton();
      this.fraSize = new System.Windows.Forms.GroupBox();
      this.optFullScreen = new System.Windows.Forms.RadioButton();
      this.optSmall = new System.Windows.Forms.RadioButton();
      this.optMedium = new System.Windows.Forms.RadioButton();
      this.tabLight = new System.Windows.Forms.TabPage();
      this.fraDiffuse = new System.Windows.Forms.GroupBox();
      this.trkDiffuse = new System.Windows.Forms.TrackBar();
      this.Label1 = new System.Windows.Forms.Label();
      this.Label8 = new System.Windows.Forms.Label();
      this.fraAmbient = new System.Windows.Forms.GroupBox();
      this.trkAmbient = new System.Windows.Forms.TrackBar();
      this.Label9 = new System.Windows.Forms.Label();
      this.Label10 = new System.Windows.Forms.Label();
      this.tabOpenGL = new System.Windows.Forms.TabPage();
      this.optHardware = new System.Windows.Forms.RadioButton();
      this.optSoftware = new System.Windows.Forms.RadioButton();
      this.lblOpenGL = new System.Windows.Forms.Label();
      this.TabControl1.SuspendLayout();
      this.tabGeneral.SuspendLayout();
      this.fraDetail.SuspendLayout();
      (this.trkDetail as System.ComponentModel.ISupportInitialize).BeginInit();
      this.fraReflections.SuspendLayout();
      this.fraView.SuspendLayout();
      this.fraSize.SuspendLayout();
      this.tabLight.SuspendLayout();
      this.fraDiffuse.SuspendLayout();
      (this.trkDiffuse as System.ComponentModel.ISupportInitialize).BeginInit();
      this.fraAmbient.SuspendLayout();
      (this.trkAmbient as System.ComponentModel.ISupportInitialize).BeginInit();
      this.tabOpenGL.SuspendLayout();
      this.SuspendLayout();
      //
      //cmdCancel
      //
      this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
      this.cmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
      this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cmdCancel.ForeColor = System.Drawing.SystemColors.ControlText;
      this.cmdCancel.Location = new System.Drawing.Point(232, 314);
      this.cmdCancel.Name = "cmdCancel";
      this.cmdCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.cmdCancel.Size = new System.Drawing.Size(89, 25);
      this.cmdCancel.TabIndex = 2;
      this.cmdCancel.Text = "Cancel";
      this.cmdCancel.UseVisualStyleBackColor = true;
      //
      //cmdView
      //
      this.cmdView.BackColor = System.Drawing.SystemColors.Control;
      this.cmdView.Cursor = System.Windows.Forms.Cursors.Default;
      this.cmdView.ForeColor = System.Drawing.SystemColors.ControlText;
      this.cmdView.Location = new System.Drawing.Point(137, 314);
      this.cmdView.Name = "cmdView";
      this.cmdView.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.cmdView.Size = new System.Drawing.Size(89, 25);
      this.cmdView.TabIndex = 1;
      this.cmdView.Text = "View Kitchen";
      this.cmdView.UseVisualStyleBackColor = true;
      //
      //TabControl1
      //
      this.TabControl1.Controls.Add(this.tabGeneral);
      this.TabControl1.Controls.Add(this.tabLight);
      this.TabControl1.Controls.Add(this.tabOpenGL);
      this.TabControl1.Location = new System.Drawing.Point(6, 6);
      this.TabControl1.Name = "TabControl1";
      this.TabControl1.SelectedIndex = 0;
      this.TabControl1.Size = new System.Drawing.Size(315, 302);
      this.TabControl1.TabIndex = 31;
      //
      //tabGeneral
      //
      this.tabGeneral.Controls.Add(this.fraReflections);
      this.tabGeneral.Controls.Add(this.fraDetail);
      this.tabGeneral.Controls.Add(this.fraView);
      this.tabGeneral.Controls.Add(this.fraSize);
      this.tabGeneral.Location = new System.Drawing.Point(4, 22);
      this.tabGeneral.Name = "tabGeneral";
      this.tabGeneral.Padding = new System.Windows.Forms.Padding(3);
      this.tabGeneral.Size = new System.Drawing.Size(307, 268);
      this.tabGeneral.TabIndex = 0;
      this.tabGeneral.Text = "General";
      this.tabGeneral.UseVisualStyleBackColor = true;
      //
      //fraDetail
      //
      this.fraDetail.Controls.Add(this.trkDetail);
      this.fraDetail.Controls.Add(this.Label6);
      this.fraDetail.Controls.Add(this.Label7);
      this.fraDetail.ForeColor = System.Drawing.SystemColors.ControlText;
      this.fraDetail.Location = new System.Drawing.Point(6, 186);
      this.fraDetail.Name = "fraDetail";
      this.fraDetail.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.fraDetail.Size = new System.Drawing.Size(293, 80);
      this.fraDetail.TabIndex = 31;
      this.fraDetail.TabStop = false;
      this.fraDetail.Text = "Detail level during walk-through";
      //
      //trkDetail
      //
      this.trkDetail.LargeChange = 1;
      this.trkDetail.Location = new System.Drawing.Point(48, 28);
      this.trkDetail.Maximum = 5;
      this.trkDetail.Minimum = 1;
      this.trkDetail.Name = "trkDetail";
      this.trkDetail.Size = new System.Drawing.Size(193, 45);
      this.trkDetail.TabIndex = 28;
      this.trkDetail.Value = 1;
      //
      //Label6
      //
      this.Label6.Cursor = System.Windows.Forms.Cursors.Default;
      this.Label6.ForeColor = System.Drawing.SystemColors.ControlText;
      this.Label6.Location = new System.Drawing.Point(247, 32);
      this.Label6.Name = "Label6";
      this.Label6.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.Label6.Size = new System.Drawing.Size(35, 13);
      this.Label6.TabIndex = 27;
      this.Label6.Text = "Max";
      //
      //Label7
      //
      this.Label7.Cursor = System.Windows.Forms.Cursors.Default;
      this.Label7.ForeColor = System.Drawing.SystemColors.ControlText;
      this.Label7.Location = new System.Drawing.Point(20, 32);
      this.Label7.Name = "Label7";
      this.Label7.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.Label7.Size = new System.Drawing.Size(25, 13);
      this.Label7.TabIndex = 26;
      this.Label7.Text = "Min";
      //
      //fraReflections
      //
      this.fraReflections.Controls.Add(this.chkReflections);
      this.fraReflections.ForeColor = System.Drawing.SystemColors.ControlText;
      this.fraReflections.Location = new System.Drawing.Point(6, 124);
      this.fraReflections.Name = "fraReflections";
      this.fraReflections.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.fraReflections.Size = new System.Drawing.Size(293, 52);
      this.fraReflections.TabIndex = 30;
      this.fraReflections.TabStop = false;
      this.fraReflections.Text = "Reflections";
      //
      //chkReflections
      //
      this.chkReflections.AutoSize = true;
      this.chkReflections.Location = new System.Drawing.Point(16, 24);
      this.chkReflections.Text = "Show On Fascias";
      //
      //fraView
      //
      this.fraView.Controls.Add(this.optStored);
      this.fraView.Controls.Add(this.optBirdseye);
      this.fraView.Controls.Add(this.optEyeLevel);
      this.fraView.ForeColor = System.Drawing.SystemColors.ControlText;
      this.fraView.Location = new System.Drawing.Point(159, 6);
      this.fraView.Name = "fraView";
      this.fraView.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.fraView.Size = new System.Drawing.Size(140, 108);
      this.fraView.TabIndex = 30;
      this.fraView.TabStop = false;
      this.fraView.Text = "Initial view";
      //
      //optStored
      //
      this.optStored.AutoSize = true;
      this.optStored.Cursor = System.Windows.Forms.Cursors.Default;
      this.optStored.ForeColor = System.Drawing.SystemColors.ControlText;
      this.optStored.Location = new System.Drawing.Point(16, 80);
      this.optStored.Name = "optStored";
      this.optStored.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.optStored.TabIndex = 3;
      this.optStored.TabStop = true;
      this.optStored.Text = "Stored position";
      this.optStored.UseVisualStyleBackColor = true;
      //
      //optBirdseye
      //
      this.optBirdseye.AutoSize = true;
      this.optBirdseye.Cursor = System.Windows.Forms.Cursors.Default;
      this.optBirdseye.ForeColor = System.Drawing.SystemColors.ControlText;
      this.optBirdseye.Location = new System.Drawing.Point(16, 52);
      this.optBirdseye.Name = "optBirdseye";
      this.optBirdseye.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.optBirdseye.TabIndex = 2;
      this.optBirdseye.TabStop = true;
      this.optBirdseye.Text = "Birds-eye";
      this.optBirdseye.UseVisualStyleBackColor = true;
      //
      //optEyeLevel
      //
      this.optEyeLevel.AutoSize = true;
      this.optEyeLevel.Checked = true;
      this.optEyeLevel.Cursor = System.Windows.Forms.Cursors.Default;
      this.optEyeLevel.ForeColor = System.Drawing.SystemColors.ControlText;
      this.optEyeLevel.Location = new System.Drawing.Point(16, 24);
      this.optEyeLevel.Name = "optEyeLevel";
      this.optEyeLevel.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.optEyeLevel.TabIndex = 1;
      this.optEyeLevel.TabStop = true;
      this.optEyeLevel.Text = "Eye Level";
      this.optEyeLevel.UseVisualStyleBackColor = true;
      //
      //fraSize
      //
      this.fraSize.Controls.Add(this.optFullScreen);
      this.fraSize.Controls.Add(this.optSmall);
      this.fraSize.Controls.Add(this.optMedium);
      this.fraSize.ForeColor = System.Drawing.SystemColors.ControlText;
      this.fraSize.Location = new System.Drawing.Point(6, 6);
      this.fraSize.Name = "fraSize";
      this.fraSize.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.fraSize.Size = new System.Drawing.Size(140, 108);
      this.fraSize.TabIndex = 29;
      this.fraSize.TabStop = false;
      this.fraSize.Text = "Image size";
      //
      //optFullScreen
      //
      this.optFullScreen.AutoSize = true;
      this.optFullScreen.Cursor = System.Windows.Forms.Cursors.Default;
      this.optFullScreen.ForeColor = System.Drawing.SystemColors.ControlText;
      this.optFullScreen.Location = new System.Drawing.Point(16, 80);
      this.optFullScreen.Name = "optFullScreen";
      this.optFullScreen.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.optFullScreen.Size = new System.Drawing.Size(78, 17);
      this.optFullScreen.TabIndex = 6;
      this.optFullScreen.TabStop = true;
      this.optFullScreen.Text = "Full Screen";
      this.optFullScreen.UseVisualStyleBackColor = true;
      //
      //optSmall
      //
      this.optSmall.AutoSize = true;
      this.optSmall.Cursor = System.Windows.Forms.Cursors.Default;
      this.optSmall.ForeColor = System.Drawing.SystemColors.ControlText;
      this.optSmall.Location = new System.Drawing.Point(16, 24);
      this.optSmall.Name = "optSmall";
      this.optSmall.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.optSmall.Size = new System.Drawing.Size(50, 17);
      this.optSmall.TabIndex = 4;
      this.optSmall.TabStop = true;
      this.optSmall.Text = "Small";
      this.optSmall.UseVisualStyleBackColor = true;
      //
      //optMedium
      //
      this.optMedium.AutoSize = true;
      this.optMedium.Checked = true;
      this.optMedium.Cursor = System.Windows.Forms.Cursors.Default;
      this.optMedium.ForeColor = System.Drawing.SystemColors.ControlText;
      this.optMedium.Location = new System.Drawing.Point(16, 52);
      this.optMedium.Name = "optMedium";
      this.optMedium.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.optMedium.Size = new System.Drawing.Size(62, 17);
      this.optMedium.TabIndex = 5;
      this.optMedium.TabStop = true;
      this.optMedium.Text = "Medium";
      this.optMedium.UseVisualStyleBackColor = true;
      //
      //tabLight
      //
      this.tabLight.Controls.Add(this.fraDiffuse);
      this.tabLight.Controls.Add(this.fraAmbient);
      this.tabLight.Location = new System.Drawing.Point(4, 22);
      this.tabLight.Name = "tabLight";
      this.tabLight.Padding = new System.Windows.Forms.Padding(3);
      this.tabLight.Size = new System.Drawing.Size(307, 230);
      this.tabLight.TabIndex = 1;
      this.tabLight.Text = "Lighting Levels";
      this.tabLight.UseVisualStyleBackColor = true;
      //
      //fraDiffuse
      //
      this.fraDiffuse.Controls.Add(this.trkDiffuse);
      this.fraDiffuse.Controls.Add(this.Label1);
      this.fraDiffuse.Controls.Add(this.Label8);
      this.fraDiffuse.ForeColor = System.Drawing.SystemColors.ControlText;
      this.fraDiffuse.Location = new System.Drawing.Point(6, 102);
      this.fraDiffuse.Name = "fraDiffuse";
      this.fraDiffuse.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.fraDiffuse.Size = new System.Drawing.Size(293, 90);
      this.fraDiffuse.TabIndex = 18;
      this.fraDiffuse.TabStop = false;
      this.fraDiffuse.Text = "Directional  (from Window)";
      //
      //trkDiffuse
      //
      this.trkDiffuse.LargeChange = 2;
      this.trkDiffuse.Location = new System.Drawing.Point(48, 28);
      this.trkDiffuse.Name = "trkDiffuse";
      this.trkDiffuse.Size = new System.Drawing.Size(193, 45);
      this.trkDiffuse.TabIndex = 21;
      //
      //Label1
      //
      this.Label1.Cursor = System.Windows.Forms.Cursors.Default;
      this.Label1.ForeColor = System.Drawing.SystemColors.ControlText;
      this.Label1.Location = new System.Drawing.Point(252, 32);
      this.Label1.Name = "Label1";
      this.Label1.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.Label1.Size = new System.Drawing.Size(35, 13);
      this.Label1.TabIndex = 20;
      this.Label1.Text = "Max";
      //
      //Label8
      //
      this.Label8.Cursor = System.Windows.Forms.Cursors.Default;
      this.Label8.ForeColor = System.Drawing.SystemColors.ControlText;
      this.Label8.Location = new System.Drawing.Point(20, 32);
      this.Label8.Name = "Label8";
      this.Label8.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.Label8.Size = new System.Drawing.Size(25, 13);
      this.Label8.TabIndex = 18;
      this.Label8.Text = "Min";
      //
      //fraAmbient
      //
      this.fraAmbient.Controls.Add(this.trkAmbient);
      this.fraAmbient.Controls.Add(this.Label9);
      this.fraAmbient.Controls.Add(this.Label10);
      this.fraAmbient.ForeColor = System.Drawing.SystemColors.ControlText;
      this.fraAmbient.Location = new System.Drawing.Point(6, 6);
      this.fraAmbient.Name = "fraAmbient";
      this.fraAmbient.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.fraAmbient.Size = new System.Drawing.Size(293, 90);
      this.fraAmbient.TabIndex = 17;
      this.fraAmbient.TabStop = false;
      this.fraAmbient.Text = "Ambient";
      //
      //trkAmbient
      //
      this.trkAmbient.LargeChange = 2;
      this.trkAmbient.Location = new System.Drawing.Point(48, 28);
      this.trkAmbient.Name = "trkAmbient";
      this.trkAmbient.Size = new System.Drawing.Size(193, 45);
      this.trkAmbient.TabIndex = 20;
      //
      //Label9
      //
      this.Label9.Cursor = System.Windows.Forms.Cursors.Default;
      this.Label9.ForeColor = System.Drawing.SystemColors.ControlText;
      this.Label9.Location = new System.Drawing.Point(252, 32);
      this.Label9.Name = "Label9";
      this.Label9.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.Label9.Size = new System.Drawing.Size(35, 13);
      this.Label9.TabIndex = 19;
      this.Label9.Text = "Max";
      //
      //Label10
      //
      this.Label10.Cursor = System.Windows.Forms.Cursors.Default;
      this.Label10.ForeColor = System.Drawing.SystemColors.ControlText;
      this.Label10.Location = new System.Drawing.Point(20, 32);
      this.Label10.Name = "Label10";
      this.Label10.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.Label10.Size = new System.Drawing.Size(25, 13);
      this.Label10.TabIndex = 17;
      this.Label10.Text = "Min";
      //
      //tabOpenGL
      //
      this.tabOpenGL.Controls.Add(this.optHardware);
      this.tabOpenGL.Controls.Add(this.optSoftware);
      this.tabOpenGL.Controls.Add(this.lblOpenGL);
      this.tabOpenGL.Location = new System.Drawing.Point(4, 22);
      this.tabOpenGL.Name = "tabOpenGL";
      this.tabOpenGL.Size = new System.Drawing.Size(307, 230);
      this.tabOpenGL.TabIndex = 2;
      this.tabOpenGL.Text = "OpenGL";
      this.tabOpenGL.UseVisualStyleBackColor = true;
      //
      //optHardware
      //
      this.optHardware.Cursor = System.Windows.Forms.Cursors.Default;
      this.optHardware.ForeColor = System.Drawing.SystemColors.ControlText;
      this.optHardware.Location = new System.Drawing.Point(21, 36);
      this.optHardware.Name = "optHardware";
      this.optHardware.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.optHardware.Size = new System.Drawing.Size(257, 17);
      this.optHardware.TabIndex = 25;
      this.optHardware.Text = "Use Hardware Acceleration (if available)";
      this.optHardware.UseVisualStyleBackColor = true;
      //
      //optSoftware
      //
      this.optSoftware.Checked = true;
      this.optSoftware.Cursor = System.Windows.Forms.Cursors.Default;
      this.optSoftware.ForeColor = System.Drawing.SystemColors.ControlText;
      this.optSoftware.Location = new System.Drawing.Point(21, 76);
      this.optSoftware.Name = "optSoftware";
      this.optSoftware.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.optSoftware.Size = new System.Drawing.Size(161, 17);
      this.optSoftware.TabIndex = 26;
      this.optSoftware.TabStop = true;
      this.optSoftware.Text = "Run in Software Mode";
      this.optSoftware.UseVisualStyleBackColor = true;
      //
      //lblOpenGL
      //
      this.lblOpenGL.Cursor = System.Windows.Forms.Cursors.Default;
      this.lblOpenGL.ForeColor = System.Drawing.SystemColors.ControlText;
      this.lblOpenGL.Location = new System.Drawing.Point(21, 116);
      this.lblOpenGL.Name = "lblOpenGL";
      this.lblOpenGL.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.lblOpenGL.Size = new System.Drawing.Size(281, 41);
      this.lblOpenGL.TabIndex = 27;
      this.lblOpenGL.Text = "Use Software Mode if you experience any picture problems in 3-D views.";
      //
      //frm_option3D
      //
      this.AcceptButton = this.cmdView;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.CancelButton = this.cmdCancel;
      this.ClientSize = new System.Drawing.Size(326, 347);
      this.Controls.Add(this.TabControl1);
      this.Controls.Add(this.cmdCancel);
      this.Controls.Add(this.cmdView);
      this.Cursor = System.Windows.Forms.Cursors.Default;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Location = new System.Drawing.Point(187, 117);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frm_option3D";
      this.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "3D options";
      this.TabControl1.ResumeLayout(false);
      this.tabGeneral.ResumeLayout(false);
      this.fraDetail.ResumeLayout(false);
      this.fraDetail.PerformLayout();
      (this.trkDetail as System.ComponentModel.ISupportInitialize).EndInit();
      this.fraReflections.ResumeLayout(false);
      this.fraReflections.PerformLayout();
      this.fraView.ResumeLayout(false);
      this.fraView.PerformLayout();
      this.fraSize.ResumeLayout(false);
      this.fraSize.PerformLayout();
      this.tabLight.ResumeLayout(false);
      this.fraDiffuse.ResumeLayout(false);
      this.fraDiffuse.PerformLayout();
      (this.trkDiffuse as System.ComponentModel.ISupportInitialize).EndInit();
      this.fraAmbient.ResumeLayout(false);
      this.fraAmbient.PerformLayout();
      (this.trkAmbient as System.ComponentModel.ISupportInitialize).EndInit();
      this.tabOpenGL.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    private Button _cmdCancel;

    /// <summary>
    /// The setter moves the Click handler from the old button to the new one. InitializeComponent's
    /// assignment is therefore what connects cmdCancel_Click, and replacing the button never leaves
    /// two handlers attached.
    /// </summary>
    public virtual Button cmdCancel
    {
      get
      {
        return _cmdCancel;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        if (_cmdCancel != null)
        {
          _cmdCancel.Click -= cmdCancel_Click;
        }
        _cmdCancel = value;
        if (_cmdCancel != null)
        {
          _cmdCancel.Click += cmdCancel_Click;
        }
      }
    }

    private Button _cmdView;
    
    /// <summary>
    /// Same rewiring as cmdCancel: whichever button is assigned here gets cmdView_Click, and the
    /// previous one loses it.
    /// </summary>
    public virtual Button cmdView
    {
      get
      {
        return _cmdView;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        if (_cmdView != null)
        {
          _cmdView.Click -= cmdView_Click;
        }
        _cmdView = value;
        if (_cmdView != null)
        {
          _cmdView.Click += cmdView_Click;
        }
      }
    }

    private TabControl _TabControl1;

    internal virtual TabControl TabControl1
    {
      get
      {
        return _TabControl1;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _TabControl1 = value;
      }
    }

    private TabPage _tabGeneral;

    internal virtual TabPage tabGeneral
    {
      get
      {
        return _tabGeneral;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _tabGeneral = value;
      }
    }

    private GroupBox _fraDetail;

    public virtual GroupBox fraDetail
    {
      get
      {
        return _fraDetail;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _fraDetail = value;
      }
    }

    private TrackBar _trkDetail;

    internal virtual TrackBar trkDetail
    {
      get
      {
        return _trkDetail;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _trkDetail = value;
      }
    }

    private Label _Label6;

    public virtual Label Label6
    {
      get
      {
        return _Label6;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _Label6 = value;
      }
    }

    private Label _Label7;

    public virtual Label Label7
    {
      get
      {
        return _Label7;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _Label7 = value;
      }
    }

    private GroupBox _fraView;

    public virtual GroupBox fraView
    {
      get
      {
        return _fraView;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _fraView = value;
      }
    }

    private RadioButton _optStored;

    public virtual RadioButton optStored
    {
      get
      {
        return _optStored;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _optStored = value;
      }
    }

    private RadioButton _optBirdseye;

    public virtual RadioButton optBirdseye
    {
      get
      {
        return _optBirdseye;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _optBirdseye = value;
      }
    }

    private RadioButton _optEyeLevel;

    public virtual RadioButton optEyeLevel
    {
      get
      {
        return _optEyeLevel;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _optEyeLevel = value;
      }
    }

    private GroupBox _fraReflections;

    public virtual GroupBox fraReflections
    {
      get
      {
        return _fraReflections;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _fraReflections = value;
      }
    }

    private CheckBox _chkReflections;

    public virtual CheckBox chkReflections
    {
      get
      {
        return _chkReflections;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _chkReflections = value;
      }
    }

    private GroupBox _fraSize;

    public virtual GroupBox fraSize
    {
      get
      {
        return _fraSize;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _fraSize = value;
      }
    }

    private RadioButton _optFullScreen;

    public virtual RadioButton optFullScreen
    {
      get
      {
        return _optFullScreen;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _optFullScreen = value;
      }
    }

    private RadioButton _optSmall;

    public virtual RadioButton optSmall
    {
      get
      {
        return _optSmall;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _optSmall = value;
      }
    }

    private RadioButton _optMedium;

    public virtual RadioButton optMedium
    {
      get
      {
        return _optMedium;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _optMedium = value;
      }
    }

    private TabPage _tabLight;

    internal virtual TabPage tabLight
    {
      get
      {
        return _tabLight;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _tabLight = value;
      }
    }

    private GroupBox _fraDiffuse;

    public virtual GroupBox fraDiffuse
    {
      get
      {
        return _fraDiffuse;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _fraDiffuse = value;
      }
    }

    private TrackBar _trkDiffuse;

    internal virtual TrackBar trkDiffuse
    {
      get
      {
        return _trkDiffuse;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _trkDiffuse = value;
      }
    }

    private Label _Label1;

    public virtual Label Label1
    {
      get
      {
        return _Label1;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _Label1 = value;
      }
    }

    private Label _Label8;

    public virtual Label Label8
    {
      get
      {
        return _Label8;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _Label8 = value;
      }
    }

    private GroupBox _fraAmbient;

    public virtual GroupBox fraAmbient
    {
      get
      {
        return _fraAmbient;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _fraAmbient = value;
      }
    }

    private TrackBar _trkAmbient;

    internal virtual TrackBar trkAmbient
    {
      get
      {
        return _trkAmbient;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _trkAmbient = value;
      }
    }

    private Label _Label9;

    public virtual Label Label9
    {
      get
      {
        return _Label9;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _Label9 = value;
      }
    }

    private Label _Label10;

    public virtual Label Label10
    {
      get
      {
        return _Label10;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _Label10 = value;
      }
    }

    private TabPage _tabOpenGL;

    internal virtual TabPage tabOpenGL
    {
      get
      {
        return _tabOpenGL;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _tabOpenGL = value;
      }
    }

    private RadioButton _optHardware;

    /// <summary>
    /// Rewires CheckedChanged the same way, so the designer's assignment is what makes
    /// optHardware_CheckedChanged run.
    /// </summary>
    public virtual RadioButton optHardware
    {
      get
      {
        return _optHardware;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        if (_optHardware != null)
        {
          _optHardware.CheckedChanged -= optHardware_CheckedChanged;
        }
        _optHardware = value;
        if (_optHardware != null)
        {
          _optHardware.CheckedChanged += optHardware_CheckedChanged;
        }
      }
    }

    private RadioButton _optSoftware;

    public virtual RadioButton optSoftware
    {
      get
      {
        return _optSoftware;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _optSoftware = value;
      }
    }

    private Label _lblOpenGL;

    public virtual Label lblOpenGL
    {
      get
      {
        return _lblOpenGL;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      set
      {
        _lblOpenGL = value;
      }
    }

    #region " Event handlers "
    /// <summary>
    /// Settings are saved before OK is set and before Close, so the values are read from live
    /// controls and OK is never true without a completed save.
    /// </summary>
    private void cmdView_Click(object Sender, EventArgs e)
    {
      SaveSettings();
      OK = true;
      Close();
    }

    /// <summary>
    /// The button's DialogResult of Cancel already ends a modal ShowDialog; Close also ends the
    /// form when it was shown with Show. Either way OK stays false.
    /// </summary>
    private void cmdCancel_Click(object Sender, EventArgs e)
    {
      Close();
    }

    private void frm_option3D_Load(object Sender, EventArgs e)
    {
      // Both tests must pass, and the non-short-circuit & evaluates both. A room with 4 walls at
      // 16-bit colour enables the button; the same room at 8-bit colour, or any room with 0 walls,
      // disables it.
      cmdView.Enabled = (modMain.Room.Walls.Count > 0) & (modMain.ColorDepth() > 15);
      // Replaces the designer caption "View Kitchen".
      cmdView.Text = "View Bathroom";
      // LoadSettings must run before OK is cleared and before the colours are set. Its radio
      // changes can fire optHardware_CheckedChanged, but that handler stays silent while the
      // stored UseHW is true.
      LoadSettings();
      SetTrackBarColor();
      OK = false;
    }

    private void optHardware_CheckedChanged(object Sender, EventArgs e)
    {
      // Warns only when the user turns hardware on while the saved setting is still software.
      // Loading with UseHW true checks this button too, but the condition fails, so no message
      // appears during Load.
      if (optHardware.Checked & !modMain.Def.UseHW)
      {
        // The using block disposes the message form once ShowDialog returns.
        using (frmMessage frm = new frmMessage(frmMessage.msgtype.mtGraphics))
          frm.ShowDialog();

      }
    }

    private void SaveSettings()
    {
      // Values are stored exactly as the track bars hold them: Detail runs 1 to 5 from the
      // designer, while Ambient and Diffuse keep the TrackBar default range of 0 to 10.
      modMain.Def.Ambient = trkAmbient.Value;
      modMain.Def.Diffuse = trkDiffuse.Value;
      modMain.Def.Detail3D = trkDetail.Value;
      modMain.Def.UseHW = optHardware.Checked;

      modMain.Def.Reflections = chkReflections.Checked;

      // Stored and Birdseye are tested first, so Eye Level is the fallback whenever neither is
      // checked.
      if (optStored.Checked)
        modMain.Def.InitialView = ITW.Stored;
      else if (optBirdseye.Checked)
        modMain.Def.InitialView = ITW.BirdsEye;
      else
        modMain.Def.InitialView = ITW.EyeLevel;

      // Full Screen and Medium are tested first, so Small is the fallback whenever neither is
      // checked.
      if (optFullScreen.Checked)
        modMain.Def.Size3D = Wsize.wsFullScreen;
      else if (optMedium.Checked)
        modMain.Def.Size3D = Wsize.wsMedium;
      else
        modMain.Def.Size3D = Wsize.wsSmall;
    }

    private void LoadSettings()
    {
      // TrackBar.Value throws when given a value outside Minimum..Maximum, and the empty catch
      // swallows it. Because the assignments run in order, a stored Detail3D of 0 leaves trkDetail
      // at its designer value of 1, and a bad Ambient also skips the Diffuse and Detail
      // assignments after it.
      try
      {
        trkAmbient.Value = modMain.Def.Ambient;
        trkDiffuse.Value = modMain.Def.Diffuse;
        trkDetail.Value = modMain.Def.Detail3D;
      }
      catch
      { }

      // Checking one radio button unchecks the other in the same tab page, so exactly one of
      // hardware or software ends up selected.
      if (modMain.Def.UseHW)
        optHardware.Checked = true;
      else
        optSoftware.Checked = true;

      chkReflections.Checked = modMain.Def.Reflections;

      // An InitialView outside these three cases changes nothing, leaving the designer default of
      // Eye Level checked.
      switch (modMain.Def.InitialView)
      {
        case ITW.EyeLevel:
          optEyeLevel.Checked = true;
          break;
        case ITW.BirdsEye:
          optBirdseye.Checked = true;
          break;
        case ITW.Stored:
          optStored.Checked = true;
          break;
      }

      // An unmatched Size3D likewise leaves the designer default of Medium checked.
      switch (modMain.Def.Size3D)
      {
        case Wsize.wsSmall:
          optSmall.Checked = true;
          break;
        case Wsize.wsMedium:
          optMedium.Checked = true;
          break;
        case Wsize.wsFullScreen:
          optFullScreen.Checked = true;
          break;
      }

      // Disable View Stored if no storage found
      if (Interaction.GetSetting(My.MyProject.Application.Info.Title,
              "Settings", "CameraPos", "") == "")
      {
        // GetSetting returns the supplied default when no CameraPos value has been saved. The
        // selection moves to Eye Level before Stored is disabled, so a disabled option never stays
        // chosen and SaveSettings cannot record Stored.
        if (optStored.Checked)
          optEyeLevel.Checked = true;
        optStored.Enabled = false;
      }
    }

    private void SetTrackBarColor()
    {
      // Without visual styles the method returns at once, leaving the default colours.
      if (!System.Windows.Forms.Application.RenderWithVisualStyles)
        return;

      // Pages and track bars get the same colour, read at call time, so the bars blend into the
      // themed tab background.
      Color bkg = SystemColors.ControlLightLight;
      tabGeneral.BackColor = bkg;
      tabLight.BackColor = bkg;
      tabOpenGL.BackColor = bkg;
      trkDetail.BackColor = bkg;
      trkAmbient.BackColor = bkg;
      trkDiffuse.BackColor = bkg;
    }

    private void frm_option3D_Shown(object sender, EventArgs e)
    {
      // Shown fires after the dialog is visible, so this notice appears over it. It shows only
      // while the stored setting is software mode and Show3DMsg is set.
      if (modMain.Def.Show3DMsg & !modMain.Def.UseHW)
      {
        using (frmMessage frm = new frmMessage(frmMessage.msgtype.mtOpenGL))
          frm.ShowDialog();
      }
    }

    private void frm_option3D_SystemColorsChanged(object sender, EventArgs e)
    {
      // Re-applying the colours after a system colour change picks up the new ControlLightLight
      // value, since SetTrackBarColor reads it fresh each time.
      SetTrackBarColor();
    }
    #endregion
  }

}
