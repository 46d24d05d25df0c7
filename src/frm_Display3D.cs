using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace LORDETRA
{
  /// <summary>
  /// The room in 3D, drawn by COpenGL into picView at the size chosen in the options. The arrow
  /// keys walk and turn, with Ctrl they pan and tilt, Page Up and Page Down rise and sink, and
  /// Escape closes. The menu enhances the view, saves the picture or stores the position for the
  /// "Stored position" choice.
  /// </summary>
  internal class frm_Display3D : System.Windows.Forms.Form
  {
    private const float STEP = 100f;
    private const float TURN = 5f;

    private COpenGL gl;
    /// <summary>
    /// Set while the enhanced picture is on screen, until a key moves the view. A repaint draws
    /// nothing while it is set, so the picture stays only as long as nothing covers the window.
    /// </summary>
    private bool mfEnhanced;

    public frm_Display3D() : base()
    {
      Shown += frm_Display3D_Shown;
      FormClosing += frm_Display3D_FormClosing;
      InitializeComponent();

      switch (modMain.Def.Size3D)
      {
        case CDefaults.winsize.wsSmall:
          ClientSize = new Size(640, 480 + mnuMain.Height);
          break;
        case CDefaults.winsize.wsMedium:
          ClientSize = new Size(800, 600 + mnuMain.Height);
          break;
        case CDefaults.winsize.wsFullScreen:
          FormBorderStyle = FormBorderStyle.None;
          StartPosition = FormStartPosition.Manual;
          Bounds = Screen.PrimaryScreen.Bounds;
          break;
      }
    }

    /// <summary>
    /// COpenGL has no resize path, so it starts once the window is up at its final size. The
    /// pivot is the middle of the room; eye level looks across it from beyond the near wall, birds-eye
    /// down on it from outside.
    /// </summary>
    private void frm_Display3D_Shown(object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      RectangleF R = modMain.Room.BoundingBox;
      modMain.Point3D CP;
      CP.X = R.X + R.Width / 2;
      CP.Z = R.Y + R.Height / 2;
      CViewInfo view = new CViewInfo();
      float wb;
      if (modMain.Def.InitialView == CDefaults.InitialViewType.BirdsEye)
      {
        CP.Y = 0;
        wb = (float)(1.2 * Math.Sqrt(R.Width * R.Width + R.Height * R.Height));
        view.AngleV = 40;
        view.AngleH = 30;
      }
      else
      {
        CP.Y = 1500;
        wb = R.Height;
        view.AngleV = 10;
      }
      modMain.Room.UpdateLightPos();
      COpenGL view3D = new COpenGL();
      view3D.Init(picView, CP, wb, view);
      gl = view3D;
      string stored = Interaction.GetSetting(My.MyProject.Application.Info.Title, "Settings", "CameraPos", "");
      if (modMain.Def.InitialView == CDefaults.InitialViewType.Stored && stored != "")
      {
        using (var ms = new MemoryStream(Convert.FromBase64String(stored)))
          gl.SetViewPosition((CViewInfo)new BinaryFormatter().Deserialize(ms));
      }
      Cursor.Current = Cursors.Default;
    }

    private void frm_Display3D_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (gl != null)
        gl.CleanUp();
      gl = null;
    }

    private void picView_Paint(object sender, PaintEventArgs e)
    {
      if (gl != null && !mfEnhanced)
        gl.Refresh();
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      const int WM_KEYDOWN = 0x100;

      if (msg.Msg == WM_KEYDOWN && gl != null)
      {
        mfEnhanced = false;
        switch (keyData)
        {
          case Keys.Up:
            gl.WalkForward(STEP);
            return true;
          case Keys.Down:
            gl.WalkForward(-STEP);
            return true;
          case Keys.Left:
            gl.RotateH(-TURN);
            return true;
          case Keys.Right:
            gl.RotateH(TURN);
            return true;
          case Keys.Control | Keys.Left:
            gl.PanRight(STEP);
            return true;
          case Keys.Control | Keys.Right:
            gl.PanRight(-STEP);
            return true;
          case Keys.Control | Keys.Up:
            gl.RotateV(-TURN);
            return true;
          case Keys.Control | Keys.Down:
            gl.RotateV(TURN);
            return true;
          case Keys.PageUp:
            gl.PanUp(-STEP);
            return true;
          case Keys.PageDown:
            gl.PanUp(STEP);
            return true;
          case Keys.Escape:
            Close();
            return true;
        }
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    private void mnuEnhance_Click(object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      gl.EnhanceView();
      mfEnhanced = true;
      Cursor.Current = Cursors.Default;
    }

    private void mnuSave_Click(object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      gl.SaveBitmap();
      Cursor.Current = Cursors.Default;
    }

    private void mnuStore_Click(object sender, EventArgs e)
    {
      using (var ms = new MemoryStream())
      {
        new BinaryFormatter().Serialize(ms, gl.GetViewPosition());
        Interaction.SaveSetting(My.MyProject.Application.Info.Title, "Settings", "CameraPos", Convert.ToBase64String(ms.ToArray()));
      }
    }

    /// <summary>
    /// Mono paints a plain PictureBox double-buffered over the GL picture, so the view is drawn
    /// on an opaque one that paints nothing itself.
    /// </summary>
    private class GLPictureBox : PictureBox
    {
      public GLPictureBox() : base()
      {
        SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        DoubleBuffered = false;
      }
    }

    private MenuStrip mnuMain;
    private ToolStripMenuItem mnuEnhance;
    private ToolStripMenuItem mnuSave;
    private ToolStripMenuItem mnuStore;
    private PictureBox picView;

    private void InitializeComponent()
    {
      this.mnuMain = new System.Windows.Forms.MenuStrip();
      this.mnuEnhance = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuSave = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuStore = new System.Windows.Forms.ToolStripMenuItem();
      this.picView = new GLPictureBox();
      this.mnuMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)this.picView).BeginInit();
      this.SuspendLayout();
      //
      // mnuMain
      //
      this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.mnuEnhance, this.mnuSave, this.mnuStore });
      this.mnuMain.Name = "mnuMain";
      //
      // mnuEnhance
      //
      this.mnuEnhance.Name = "mnuEnhance";
      this.mnuEnhance.Text = "&Enhance";
      this.mnuEnhance.Click += mnuEnhance_Click;
      //
      // mnuSave
      //
      this.mnuSave.Name = "mnuSave";
      this.mnuSave.Text = "&Save Picture";
      this.mnuSave.Click += mnuSave_Click;
      //
      // mnuStore
      //
      this.mnuStore.Name = "mnuStore";
      this.mnuStore.Text = "S&tore Position";
      this.mnuStore.Click += mnuStore_Click;
      //
      // picView
      //
      this.picView.BackColor = System.Drawing.Color.Black;
      this.picView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.picView.Name = "picView";
      this.picView.TabStop = false;
      this.picView.Paint += picView_Paint;
      //
      // frm_Display3D
      //
      this.Controls.Add(this.picView);
      this.Controls.Add(this.mnuMain);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MainMenuStrip = this.mnuMain;
      this.MaximizeBox = false;
      this.Name = "frm_Display3D";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = My.MyProject.Application.Info.Title + " 3D View";
      this.mnuMain.ResumeLayout(false);
      this.mnuMain.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)this.picView).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
