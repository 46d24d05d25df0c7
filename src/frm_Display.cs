/*
 * Hosts the main window for viewing and working on a design: a plan surface with two scroll bars,
 * a toolbar, menus, a status strip and, in debug mode only, a console panel below the plan. Mouse,
 * paint and scroll events from the plan are passed straight to modMain.Draw2D, which holds the
 * drawing state and gets the scroll bars and the plan control from Load. Toolbar buttons are
 * identified by their Tag strings, so ButtonDown, the menu items and real clicks all end up in
 * ButtonClick. For a toggle button, ButtonClick sets Draw2D.CommandName, releases the other
 * buttons and shows help text, and then runs the Open, ZoomAll or View3D action. Designs are
 * loaded with modMain.LoadFile from a download code, the open dialog, the splash screen or the
 * command line, and each successful load updates msFilename, the caption and the client branding.
 * Init sets the debug flag that Load reads, so it takes effect only if it is called before the
 * form is shown.
 */
#pragma warning disable 0109, 1591

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using LORDETRA.My;
using LORDETRA.My.Resources;

namespace LORDETRA
{
    [DesignerGenerated()]
    internal partial class frm_Display : Form
    {
        /// <summary>
        /// Owns ToolTip1 and ImageList1, which are created with it as their container, and is
        /// disposed in Dispose.
        /// </summary>
        private IContainer components;
        private FolderBrowserDialog _BrowseFolderDialog;

        internal virtual FolderBrowserDialog BrowseFolderDialog
        {
            get { return _BrowseFolderDialog; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _BrowseFolderDialog = value;
            }
        }

        public ToolTip ToolTip1;
        private HScrollBar _scrB;
        private VScrollBar _scrR;
        /// <summary>
        /// Full path of the design currently loaded, and an empty string while no load has
        /// succeeded. SetCaption shows its file name only when it is not empty.
        /// </summary>
        private string msFilename;
        private StatusStrip _StatusStrip;
        private ImageList _ImageList1;
        private PictureBox _picLogo;
        private ToolStripMenuItem _mnuDownloadCode;
        private ToolStripMenuItem _mnuFileExit;
        private ToolStripMenuItem _mnuFile;
        private ToolStripMenuItem _mnuViewZoomAll;
        private ToolStripMenuItem _mnuView3D;
        private ToolStripMenuItem _mnuView;
        private ToolStripMenuItem _mnuHelpAbout;
        private ToolStripMenuItem _mnuHelp;
        private ToolStripMenuItem _mnuDebug;
        private MenuStrip _MainMenu1;
        private TextBox _txtConsole;
        private VRSplitContainer _contentSplit;
        /// <summary>
        /// Backing fields for the toolbar buttons. Only Open, Separator, ZoomAll, Zoom, butSelect
        /// and View3D are added to ToolBar1, and ButtonDown and ButtonEnable search only the bar's
        /// own buttons.
        /// </summary>
        private ToolBarButton _butSelect;
        private ToolBarButton _butHelp;
        private ToolBarButton _ZoomAll;
        private ToolBarButton _Zoom;
        private ToolBarButton _Worktop;
        private ToolBarButton _Cornice;
        private ToolBarButton _Align;
        private ToolBarButton _MoveGrid;
        private ToolBarButton _GridSize;
        private ToolBarButton _Options;
        private ToolBarButton _Costs;
        private ToolBarButton _View3D;
        private ToolBarButton _Open;
        private ToolBarButton _Save;
        private ToolBarButton _butNew;
        private ToolBarButton _Separator;

        internal virtual OpenFileDialog OpenFileDialog
        {
            get { return _OpenFileDialog; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _OpenFileDialog = value;
            }
        }

        private ToolBarButton _SizeGrid;

        internal virtual ToolBarButton SizeGrid
        {
            get { return _SizeGrid; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _SizeGrid = value;
            }
        }

        private ToolBarButton _Cost;

        internal virtual ToolBarButton Cost
        {
            get { return _Cost; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Cost = value;
            }
        }

        /// <summary>
        /// The form's own events are hooked before InitializeComponent runs, and msFilename starts
        /// empty so the first SetCaption shows no bracketed file name.
        /// </summary>
        public frm_Display()
        {
            Load += new EventHandler(frm_Display_Load);
            FormClosing += new FormClosingEventHandler(frm_Display_FormClosing);
            Resize += new EventHandler(frm_Display_Resize);
            FormClosed += new FormClosedEventHandler(frm_Display_FormClosed);
            msFilename = "";

            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        // Form overrides dispose to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool Disposing)
        {
            // Only the components container is disposed here explicitly; base.Dispose disposes the
            // controls in the form's Controls collection.
            if (Disposing)
            {
                if ((components != null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(Disposing);
        }

        /// <summary>
        /// Assigning the bar moves the Scroll handler from the old control to the new one, so the
        /// assignment in InitializeComponent is what connects scrolling to the plan. Assigning null
        /// only detaches. The other event-wiring properties below follow the same pattern.
        /// </summary>
        public virtual HScrollBar scrB
        {
            get { return _scrB; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_scrB != null)
                {
                    _scrB.Scroll -= scrB_Scroll;
                }
                _scrB = value;
                if (_scrB != null)
                {
                    _scrB.Scroll += scrB_Scroll;
                }
            }
        }

        public virtual VScrollBar scrR
        {
            get { return _scrR; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_scrR != null)
                {
                    _scrR.Scroll -= scrR_Scroll;
                }
                _scrR = value;
                if (_scrR != null)
                {
                    _scrR.Scroll += scrR_Scroll;
                }
            }
        }

        public virtual StatusStrip StatusStrip
        {
            get { return _StatusStrip; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The status bar grows with its text, so the layout is redone when it resizes.
                if (_StatusStrip != null)
                {
                    _StatusStrip.Resize -= frm_Display_Resize;
                }
                _StatusStrip = value;
                if (_StatusStrip != null)
                {
                    _StatusStrip.Resize += frm_Display_Resize;
                }
            }
        }

        public virtual ImageList ImageList1
        {
            get { return _ImageList1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ImageList1 = value;
            }
        }

        public virtual PictureBox picLogo
        {
            get { return _picLogo; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _picLogo = value;
            }
        }

        /// <summary>
        /// Click runs DownloadCode. InitializeComponent gives the item the Ctrl+O shortcut, and the
        /// Open toolbar button runs the same method.
        /// </summary>
        public virtual ToolStripMenuItem mnuDownloadCode
        {
            get { return _mnuDownloadCode; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_mnuDownloadCode != null)
                {
                    _mnuDownloadCode.Click -= DownloadCode;
                }
                _mnuDownloadCode = value;
                if (_mnuDownloadCode != null)
                {
                    _mnuDownloadCode.Click += DownloadCode;
                }
            }
        }

        public virtual ToolStripMenuItem mnuFileExit
        {
            get { return _mnuFileExit; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_mnuFileExit != null)
                {
                    _mnuFileExit.Click -= mnuFileExit_Click;
                }
                _mnuFileExit = value;
                if (_mnuFileExit != null)
                {
                    _mnuFileExit.Click += mnuFileExit_Click;
                }
            }
        }

        public virtual ToolStripMenuItem mnuFile
        {
            get { return _mnuFile; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _mnuFile = value;
            }
        }

        public virtual ToolStripMenuItem mnuViewZoomAll
        {
            get { return _mnuViewZoomAll; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_mnuViewZoomAll != null)
                {
                    _mnuViewZoomAll.Click -= mnuViewZoomAll_Click;
                }
                _mnuViewZoomAll = value;
                if (_mnuViewZoomAll != null)
                {
                    _mnuViewZoomAll.Click += mnuViewZoomAll_Click;
                }
            }
        }

        public virtual ToolStripMenuItem mnuView3D
        {
            get { return _mnuView3D; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_mnuView3D != null)
                {
                    _mnuView3D.Click -= mnuView3D_Click;
                }
                _mnuView3D = value;
                if (_mnuView3D != null)
                {
                    _mnuView3D.Click += mnuView3D_Click;
                }
            }
        }

        public virtual ToolStripMenuItem mnuView
        {
            get { return _mnuView; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _mnuView = value;
            }
        }

        public virtual ToolStripMenuItem mnuHelpAbout
        {
            get { return _mnuHelpAbout; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_mnuHelpAbout != null)
                {
                    _mnuHelpAbout.Click -= mnuHelpAbout_Click;
                }
                _mnuHelpAbout = value;
                if (_mnuHelpAbout != null)
                {
                    _mnuHelpAbout.Click += mnuHelpAbout_Click;
                }
            }
        }

        public virtual ToolStripMenuItem mnuHelp
        {
            get { return _mnuHelp; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _mnuHelp = value;
            }
        }

        public virtual ToolStripMenuItem mnuDebug
        {
            get { return _mnuDebug; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _mnuDebug = value;
            }
        }

        public virtual MenuStrip MainMenu1
        {
            get { return _MainMenu1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _MainMenu1 = value;
            }
        }

        /// <summary>
        /// Double-clicking the console clears it, and LogMessage keeps appending to it.
        /// </summary>
        public virtual TextBox txtConsole
        {
            get { return _txtConsole; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_txtConsole != null)
                {
                    _txtConsole.DoubleClick -= txtConsole_DoubleClick;
                }
                _txtConsole = value;
                if (_txtConsole != null)
                {
                    _txtConsole.DoubleClick += txtConsole_DoubleClick;
                }
            }
        }

        /// <summary>
        /// Both a splitter move and a resize of the container lay out the plan panel again through
        /// contentSplit_Resize.
        /// </summary>
        public virtual VRSplitContainer contentSplit
        {
            get { return _contentSplit; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_contentSplit != null)
                {
                    _contentSplit.SplitterMoved -= contentSplit_SplitterMoved;
                    _contentSplit.Resize -= contentSplit_Resize;
                }
                _contentSplit = value;
                if (_contentSplit != null)
                {
                    _contentSplit.SplitterMoved += contentSplit_SplitterMoved;
                    _contentSplit.Resize += contentSplit_Resize;
                }
            }
        }
        // Required by the Windows Form Designer

        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_Display));
            ToolTip1 = new System.Windows.Forms.ToolTip(components);
            contentSplit = new VRSplitContainer();
            txtConsole = new System.Windows.Forms.TextBox();
            ImageList1 = new System.Windows.Forms.ImageList(components);
            scrB = new System.Windows.Forms.HScrollBar();
            scrR = new System.Windows.Forms.VScrollBar();
            StatusStrip = new System.Windows.Forms.StatusStrip();
            ToolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            picLogo = new System.Windows.Forms.PictureBox();
            MainMenu1 = new System.Windows.Forms.MenuStrip();
            mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            mnuDownloadCode = new System.Windows.Forms.ToolStripMenuItem();
            mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            mnuView = new System.Windows.Forms.ToolStripMenuItem();
            mnuViewZoomAll = new System.Windows.Forms.ToolStripMenuItem();
            mnuView3D = new System.Windows.Forms.ToolStripMenuItem();
            mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            mnuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            mnuDebug = new System.Windows.Forms.ToolStripMenuItem();
            OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            display = new System.Windows.Forms.PictureBox();
            ToolBar1 = new System.Windows.Forms.ToolBar();
            butNew = new System.Windows.Forms.ToolBarButton();
            Open = new System.Windows.Forms.ToolBarButton();
            Save = new System.Windows.Forms.ToolBarButton();
            butHelp = new System.Windows.Forms.ToolBarButton();
            Separator = new System.Windows.Forms.ToolBarButton();
            ZoomAll = new System.Windows.Forms.ToolBarButton();
            Zoom = new System.Windows.Forms.ToolBarButton();
            butSelect = new System.Windows.Forms.ToolBarButton();
            Worktop = new System.Windows.Forms.ToolBarButton();
            Cornice = new System.Windows.Forms.ToolBarButton();
            Align = new System.Windows.Forms.ToolBarButton();
            MoveGrid = new System.Windows.Forms.ToolBarButton();
            GridSize = new System.Windows.Forms.ToolBarButton();
            Options = new System.Windows.Forms.ToolBarButton();
            Costs = new System.Windows.Forms.ToolBarButton();
            View3D = new System.Windows.Forms.ToolBarButton();
            BrowseFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
            contentSplit.SuspendLayout();
            StatusStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picLogo).BeginInit();
            MainMenu1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)display).BeginInit();
            SuspendLayout();
            //
            // ToolTip1
            //
            ToolTip1.AutoPopDelay = 5000;
            ToolTip1.InitialDelay = 500;
            ToolTip1.ReshowDelay = 100;
            //
            // contentSplit
            //
            contentSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
            contentSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            contentSplit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            contentSplit.Panel2Collapsed = true;
            contentSplit.Panel2MinSize = 100;
            //
            // txtConsole
            //
            txtConsole.ReadOnly = true;
            txtConsole.Multiline = true;
            txtConsole.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            txtConsole.Dock = System.Windows.Forms.DockStyle.Fill;
            txtConsole.BackColor = System.Drawing.SystemColors.Window;
            txtConsole.Visible = false;
            contentSplit.Panel2.Controls.Add(txtConsole);
            //
            // ImageList1
            //
            ImageList1.ImageStream = (ImageListStreamer)resources.GetObject("ImageList1.ImageStream");
            ImageList1.TransparentColor = System.Drawing.Color.FromArgb(212, 208, 200);
            ImageList1.Images.SetKeyName(0, "");
            ImageList1.Images.SetKeyName(1, "");
            ImageList1.Images.SetKeyName(2, "");
            ImageList1.Images.SetKeyName(3, "");
            ImageList1.Images.SetKeyName(4, "");
            ImageList1.Images.SetKeyName(5, "");
            ImageList1.Images.SetKeyName(6, "");
            ImageList1.Images.SetKeyName(7, "");
            ImageList1.Images.SetKeyName(8, "");
            ImageList1.Images.SetKeyName(9, "");
            ImageList1.Images.SetKeyName(10, "");
            ImageList1.Images.SetKeyName(11, "");
            ImageList1.Images.SetKeyName(12, "New32.bmp");
            ImageList1.Images.SetKeyName(13, "Open32a.bmp");
            ImageList1.Images.SetKeyName(14, "Save32.bmp");
            //
            // scrB
            //
            scrB.Cursor = System.Windows.Forms.Cursors.Default;
            scrB.LargeChange = 500;
            scrB.Maximum = 589;
            scrB.Name = "scrB";
            scrB.RightToLeft = System.Windows.Forms.RightToLeft.No;
            scrB.SmallChange = 250;
            scrB.TabIndex = 2;
            scrB.TabStop = true;
            scrB.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            contentSplit.Panel1.Controls.Add(scrB);
            //
            // scrR
            //
            scrR.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            scrR.Cursor = System.Windows.Forms.Cursors.Default;
            scrR.LargeChange = 500;
            scrR.Location = new System.Drawing.Point(606, 72);
            scrR.Maximum = 589;
            scrR.Name = "scrR";
            scrR.Size = new System.Drawing.Size(17, 176);
            scrR.SmallChange = 250;
            scrR.TabIndex = 3;
            scrR.TabStop = true;
            contentSplit.Panel1.Controls.Add(scrR);
            //
            // StatusStrip
            //
            StatusStrip.Font = new System.Drawing.Font("Arial", 8.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { ToolStripStatusLabel1 });
            StatusStrip.Location = new System.Drawing.Point(0, 398);
            StatusStrip.Name = "StatusStrip";
            StatusStrip.Padding = new System.Windows.Forms.Padding(1, 0, 10, 0);
            StatusStrip.Size = new System.Drawing.Size(632, 22);
            //
            // ToolStripStatusLabel1
            //
            ToolStripStatusLabel1.Name = "ToolStripStatusLabel1";
            ToolStripStatusLabel1.Size = new System.Drawing.Size(112, 17);
            ToolStripStatusLabel1.Text = "ToolStripStatusLabel1";
            //
            // picLogo
            //
            picLogo.Cursor = System.Windows.Forms.Cursors.Default;
            picLogo.Margin = new System.Windows.Forms.Padding(2);
            picLogo.Name = "picLogo";
            picLogo.Size = new System.Drawing.Size(136, 34);
            picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            picLogo.TabStop = false;
            //
            // MainMenu1
            //
            MainMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { mnuFile, mnuView, mnuHelp, mnuDebug });
            MainMenu1.Location = new System.Drawing.Point(0, 0);
            MainMenu1.Name = "MainMenu1";
            MainMenu1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
            MainMenu1.Size = new System.Drawing.Size(632, 24);
            MainMenu1.TabIndex = 4;
            //
            // mnuFile
            //
            mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { mnuDownloadCode, new System.Windows.Forms.ToolStripSeparator(), mnuFileExit });
            mnuFile.Name = "mnuFile";
            mnuFile.Size = new System.Drawing.Size(35, 20);
            mnuFile.Text = "&File";
            //
            // mnuDownloadCode
            //
            mnuDownloadCode.Image = (System.Drawing.Image)resources.GetObject("mnuFileOpen.Image");
            mnuDownloadCode.ImageTransparentColor = System.Drawing.Color.Magenta;
            mnuDownloadCode.Name = "mnuDownloadCode";
            mnuDownloadCode.ShortcutKeys = (System.Windows.Forms.Keys)(System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control);
            mnuDownloadCode.Size = new System.Drawing.Size(167, 22);
            mnuDownloadCode.Text = "&Download Code...";
            //
            // mnuFileExit
            //
            mnuFileExit.Name = "mnuFileExit";
            mnuFileExit.Size = new System.Drawing.Size(167, 22);
            mnuFileExit.Text = "E&xit";
            //
            // mnuView
            //
            mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { mnuViewZoomAll, mnuView3D });
            mnuView.Name = "mnuView";
            mnuView.Size = new System.Drawing.Size(41, 20);
            mnuView.Text = "&View";
            //
            // mnuViewZoomAll
            //
            mnuViewZoomAll.Name = "mnuViewZoomAll";
            mnuViewZoomAll.Size = new System.Drawing.Size(124, 22);
            mnuViewZoomAll.Text = "Zoom &All";
            //
            // mnuView3D
            //
            mnuView3D.Name = "mnuView3D";
            mnuView3D.Size = new System.Drawing.Size(124, 22);
            mnuView3D.Text = "&3D View...";
            //
            // mnuHelp
            //
            mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { mnuHelpAbout });
            mnuHelp.Name = "mnuHelp";
            mnuHelp.Size = new System.Drawing.Size(40, 20);
            mnuHelp.Text = "&Help";
            //
            // mnuHelpAbout
            //
            mnuHelpAbout.Name = "mnuHelpAbout";
            mnuHelpAbout.Size = new System.Drawing.Size(118, 22);
            mnuHelpAbout.Text = "&About";
            //
            // mnuDebug
            //
            mnuDebug.Text = "&Debug";
            //
            // display
            //
            display.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            display.Margin = new System.Windows.Forms.Padding(2);
            display.Name = "display";
            display.TabStop = false;
            contentSplit.Panel1.Controls.Add(display);
            //
            // ToolBar1
            //
            ToolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            ToolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] { Open, Separator, ZoomAll, Zoom, butSelect, Separator, View3D });
            ToolBar1.DropDownArrows = true;
            ToolBar1.ImageList = ImageList1;
            ToolBar1.Location = new System.Drawing.Point(0, 24);
            ToolBar1.Margin = new System.Windows.Forms.Padding(2);
            ToolBar1.Name = "ToolBar1";
            ToolBar1.ShowToolTips = true;
            ToolBar1.Size = new System.Drawing.Size(632, 44);
            ToolBar1.TabIndex = 5;
            ToolBar1.Wrappable = false;
            //
            // butNew
            //
            butNew.ImageKey = "New32.bmp";
            butNew.Name = "butNew";
            butNew.Tag = "New";
            butNew.ToolTipText = "New";
            //
            // Open
            //
            Open.ImageIndex = 13;
            Open.Name = "Open";
            Open.Tag = "Open";
            Open.ToolTipText = "Open";
            //
            // Save
            //
            Save.ImageIndex = 14;
            Save.Name = "Save";
            Save.Tag = "Save";
            Save.ToolTipText = "Save";
            //
            // butHelp
            //
            butHelp.ImageIndex = 9;
            butHelp.Name = "butHelp";
            butHelp.Tag = "Help";
            butHelp.ToolTipText = "Help";
            //
            // Separator
            //
            Separator.Name = "Separator";
            Separator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            //
            // ZoomAll
            //
            ZoomAll.ImageIndex = 0;
            ZoomAll.Name = "ZoomAll";
            ZoomAll.Tag = "ZoomAll";
            ZoomAll.ToolTipText = "Zoom All";
            //
            // Zoom
            //
            Zoom.ImageIndex = 1;
            Zoom.Name = "Zoom";
            Zoom.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            Zoom.Tag = "Zoom";
            Zoom.ToolTipText = "Zoom In / Out";
            //
            // butSelect
            //
            butSelect.ImageIndex = 2;
            butSelect.Name = "butSelect";
            butSelect.Pushed = true;
            butSelect.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            butSelect.Tag = "Select";
            butSelect.ToolTipText = "Select";
            //
            // Worktop
            //
            Worktop.ImageIndex = 3;
            Worktop.Name = "Worktop";
            Worktop.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            Worktop.Tag = "Worktop";
            Worktop.ToolTipText = "Draw Worktop";
            //
            // Cornice
            //
            Cornice.ImageIndex = 4;
            Cornice.Name = "Cornice";
            Cornice.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            Cornice.Tag = "Cornice";
            Cornice.ToolTipText = "Draw Cornice";
            //
            // Align
            //
            Align.ImageIndex = 5;
            Align.Name = "Align";
            Align.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            Align.Tag = "Align";
            Align.ToolTipText = "Align";
            //
            // MoveGrid
            //
            MoveGrid.ImageIndex = 6;
            MoveGrid.Name = "MoveGrid";
            MoveGrid.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            MoveGrid.Tag = "MoveGrid";
            MoveGrid.ToolTipText = "Move Grid";
            //
            // GridSize
            //
            GridSize.ImageIndex = 7;
            GridSize.Name = "GridSize";
            GridSize.Tag = "SizeGrid";
            GridSize.ToolTipText = "Set Grid Size";
            //
            // Options
            //
            Options.ImageIndex = 8;
            Options.Name = "Options";
            Options.Tag = "Options";
            Options.ToolTipText = "Options";
            //
            // Costs
            //
            Costs.ImageIndex = 10;
            Costs.Name = "Costs";
            Costs.Tag = "Cost";
            Costs.ToolTipText = "Costing Schedule";
            //
            // View3D
            //
            View3D.ImageIndex = 11;
            View3D.Name = "View3D";
            View3D.Tag = "View3D";
            View3D.ToolTipText = "3D View";
            //
            // frm_Display
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Control;
            ClientSize = new System.Drawing.Size(632, 420);
            Controls.Add(ToolBar1);
            Controls.Add(StatusStrip);
            Controls.Add(MainMenu1);
            Controls.Add(picLogo);
            Controls.Add(contentSplit);
            Cursor = System.Windows.Forms.Cursors.Default;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Location = new System.Drawing.Point(140, 226);
            Margin = new System.Windows.Forms.Padding(2);
            MinimumSize = new System.Drawing.Size(640, 360);
            Name = "frm_Display";
            RightToLeft = System.Windows.Forms.RightToLeft.No;
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Text = "VR Kitchen";
            WindowState = System.Windows.Forms.FormWindowState.Maximized;
            StatusStrip.ResumeLayout(false);
            StatusStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)picLogo).EndInit();
            MainMenu1.ResumeLayout(false);
            MainMenu1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)display).EndInit();
            contentSplit.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        private OpenFileDialog _OpenFileDialog;
        private PictureBox _display;

        /// <summary>
        /// Every mouse and paint event on the plan surface goes to a handler that forwards it to
        /// modMain.Draw2D.
        /// </summary>
        internal virtual PictureBox display
        {
            get { return _display; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_display != null)
                {
                    _display.MouseUp -= display_MouseUp;
                    _display.MouseMove -= display_MouseMove;
                    _display.MouseDown -= display_MouseDown;
                    _display.Paint -= display_Paint;
                }
                _display = value;
                if (_display != null)
                {
                    _display.MouseUp += display_MouseUp;
                    _display.MouseMove += display_MouseMove;
                    _display.MouseDown += display_MouseDown;
                    _display.Paint += display_Paint;
                }
            }
        }

        private ToolBar _ToolBar1;

        /// <summary>
        /// Real toolbar clicks pass through ToolBar1_ButtonClick, which guards toggle buttons
        /// before it calls ButtonClick.
        /// </summary>
        internal virtual ToolBar ToolBar1
        {
            get { return _ToolBar1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_ToolBar1 != null)
                {
                    _ToolBar1.ButtonClick -= ToolBar1_ButtonClick;
                }
                _ToolBar1 = value;
                if (_ToolBar1 != null)
                {
                    _ToolBar1.ButtonClick += ToolBar1_ButtonClick;
                }
            }
        }

        /// <summary>
        /// Created only by SetupClientBrandng when modMain.Def.ClientBranding is set. While it
        /// stays null, UpdateClientBranding does nothing.
        /// </summary>
        private ClientBrandingControl clientBranding;
        private bool mInitialized;
        private CUnitList currentList;
        private ToolBarButton _butZoomAll;

        internal virtual ToolBarButton butZoomAll
        {
            get { return _butZoomAll; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butZoomAll = value;
            }
        }

        private ToolBarButton _butZoom;

        internal virtual ToolBarButton butZoom
        {
            get { return _butZoom; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butZoom = value;
            }
        }

        private ToolBarButton _butWorktop;

        internal virtual ToolBarButton butWorktop
        {
            get { return _butWorktop; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butWorktop = value;
            }
        }

        private ToolBarButton _butCornice;

        internal virtual ToolBarButton butCornice
        {
            get { return _butCornice; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butCornice = value;
            }
        }

        private ToolBarButton _butAlign;

        internal virtual ToolBarButton butAlign
        {
            get { return _butAlign; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butAlign = value;
            }
        }

        private ToolBarButton _butMoveGrid;

        internal virtual ToolBarButton butMoveGrid
        {
            get { return _butMoveGrid; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butMoveGrid = value;
            }
        }

        private ToolBarButton _butGridSize;

        internal virtual ToolBarButton butGridSize
        {
            get { return _butGridSize; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butGridSize = value;
            }
        }

        private ToolBarButton _butOptions;

        internal virtual ToolBarButton butOptions
        {
            get { return _butOptions; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butOptions = value;
            }
        }

        private ToolBarButton _Help_;

        internal virtual ToolBarButton Help_
        {
            get { return _Help_; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Help_ = value;
            }
        }

        private ToolBarButton _butCosts;

        internal virtual ToolBarButton butCosts
        {
            get { return _butCosts; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butCosts = value;
            }
        }

        private ToolBarButton _butView3D;

        internal virtual ToolBarButton butView3D
        {
            get { return _butView3D; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butView3D = value;
            }
        }

        private ToolStripStatusLabel _ToolStripStatusLabel1;

        internal virtual ToolStripStatusLabel ToolStripStatusLabel1
        {
            get { return _ToolStripStatusLabel1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ToolStripStatusLabel1 = value;
            }
        }

        private CheckBox _chkShowDims;

        public virtual CheckBox chkShowDims
        {
            get { return _chkShowDims; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _chkShowDims = value;
            }
        }

        private ToolStripMenuItem _mnuFileBackup;

        internal virtual ToolStripMenuItem mnuFileBackup
        {
            get { return _mnuFileBackup; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _mnuFileBackup = value;
            }
        }

        private ToolStripMenuItem _mnuFileRestore;

        internal virtual ToolStripMenuItem mnuFileRestore
        {
            get { return _mnuFileRestore; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _mnuFileRestore = value;
            }
        }

        internal virtual ToolBarButton butSelect
        {
            get { return _butSelect; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butSelect = value;
            }
        }

        internal virtual ToolBarButton butHelp
        {
            get { return _butHelp; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butHelp = value;
            }
        }

        internal virtual ToolBarButton ZoomAll
        {
            get { return _ZoomAll; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ZoomAll = value;
            }
        }

        internal virtual ToolBarButton Zoom
        {
            get { return _Zoom; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Zoom = value;
            }
        }

        internal virtual ToolBarButton Worktop
        {
            get { return _Worktop; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Worktop = value;
            }
        }

        internal virtual ToolBarButton Cornice
        {
            get { return _Cornice; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Cornice = value;
            }
        }

        internal virtual ToolBarButton Align
        {
            get { return _Align; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Align = value;
            }
        }

        internal virtual ToolBarButton MoveGrid
        {
            get { return _MoveGrid; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _MoveGrid = value;
            }
        }

        internal virtual ToolBarButton GridSize
        {
            get { return _GridSize; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _GridSize = value;
            }
        }

        internal virtual ToolBarButton Options
        {
            get { return _Options; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Options = value;
            }
        }

        internal virtual ToolBarButton Costs
        {
            get { return _Costs; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Costs = value;
            }
        }

        internal virtual ToolBarButton View3D
        {
            get { return _View3D; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _View3D = value;
            }
        }

        internal virtual ToolBarButton Open
        {
            get { return _Open; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Open = value;
            }
        }

        internal virtual ToolBarButton Save
        {
            get { return _Save; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Save = value;
            }
        }

        internal virtual ToolBarButton butNew
        {
            get { return _butNew; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _butNew = value;
            }
        }

        internal virtual ToolBarButton Separator
        {
            get { return _Separator; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Separator = value;
            }
        }

        /// <summary>
        /// Stores the debug flag that Load uses to build or hide the debug menu. It then redraws
        /// the currency icon in ImageList1 slot 10, which the Costs button uses.
        /// </summary>
        public void Init(bool debugMode)
        {
            mfDebugMode = debugMode;
            DisplayCurrencySymbol();
        }

        public bool DebugMode
        {
            get { return mfDebugMode; }
        }

        private bool mfDebugMode;

        /// <summary>
        /// F1 is caught at form level on key-down, whichever control has focus, and opens
        /// modMain.Def.HelpFile. Returning true stops the key from reaching that control. Other
        /// keys and messages go to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            const int WM_KEYDOWN = 0x100;

            if ((msg.Msg == WM_KEYDOWN))
            {
                if ((keyData == Keys.F1))
                {
                    // WM_KEYDOWN (0x100) is the standard Windows key-down message. Checking it
                    // keeps F1 from also firing on the matching key-up.
                    System.Windows.Forms.Help.ShowHelp(this, modMain.Def.HelpFile);
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Maps a command tag to status-bar guidance. A tag with no case, such as "Select", which
        /// Load passes, leaves sMessage empty, so the status text is cleared.
        /// </summary>
        public void HelpText(string sCommand)
        {
            string sMessage = "";

            switch (sCommand)
            {
                case "Zoom":
                    sMessage = "Left-click to zoom in, Right-click to zoom out.";
                    break;
                case "Worktop":
                    sMessage = "Draw the outline of the worktop, right-click after the last point.";
                    break;
                case "Cornice":
                    sMessage = "Draw the inner edge of the cornice (in a clockwise direction), right-click after the last point.";
                    break;
                case "View3D":
                    sMessage = "Click on camera position followed by target.";
                    break;
                case "MoveGrid":
                    sMessage = "Click on a point which you want the grid to pass through.";
                    break;
                case "Align":
                    sMessage = "Click on a corner or edge of the unit you want to align.";
                    break;
                case "Target":
                    sMessage = "Click on a corner or edge of the target";
                    break;
                case "Add":
                    sMessage = "Move the unit to the required position, hold the Shift key down if you don't want the unit to rotate to the nearest wall, drop by clicking the mouse.";
                    break;
                case "Fillet":
                    sMessage = "Drag a corner of the worktop to create a radius.";
                    break;
            }

            // Items[0] is ToolStripStatusLabel1, the only item InitializeComponent puts on the
            // strip.
            this.StatusStrip.Items[0].Text = sMessage;
        }

        /// <summary>
        /// Goes through ButtonDown, so Select is pushed, Draw2D.CommandName becomes "Select", every
        /// other toggle is released and the status text is cleared.
        /// </summary>
        private void ResetControls()
        {
            ButtonDown("Select");
        }

        /// <summary>
        /// Asks for a code and downloads the matching design. The sender and arguments are not
        /// used, so ButtonClick can call it with nulls.
        /// </summary>
        private void DownloadCode(object sender, EventArgs e)
        {
            string sCode;

            sCode = Interaction.InputBox("Enter your personal code", "Download Using Code");

            // InputBox returns an empty string when the user cancels or enters nothing, and in
            // that case nothing else happens.
            if ((sCode != ""))
            {
                // The URL is DownloadURL, then the code, then a dot and the export extension. For
                // example, code ab12 with extension kdx becomes DownloadURL followed by ab12.kdx.
                // frmProgress is shown modally, and its Success and tempFileName are read after it
                // closes.
                frmProgress f = new frmProgress(modMain.Def.DownloadURL + sCode + "." + (new CDefaults()).ExportExt);
                f.ShowDialog();

                // After a successful download the temporary file becomes msFilename, so the
                // caption shows the temporary file's name. If the download works but LoadFile
                // fails, no message is shown here.
                if ((f.Success == true))
                {
                    if ((modMain.LoadFile(f.tempFileName)))
                    {
                        ResetControls();
                        msFilename = f.tempFileName;
                        SetCaption();
                        UpdateClientBranding();
                    }
                }
                else
                {
                    MessageBox.Show("Download Failed!\r\n\r\nPlease check your code is correct and that you have access to the internet.", "Download Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Reached whether the download failed or succeeded, so the progress form is always
                // released once the code is not empty.
                f.Dispose();
            }
        }

        /// <summary>
        /// Puts the client's name, info and logo, along with the customer name of the current room,
        /// on a panel inside the plan area.
        /// </summary>
        private void SetupClientBrandng()
        {
            if (modMain.Def.ClientBranding != null)
            {
                clientBranding = new ClientBrandingControl();

                clientBranding.Left = 20;
                clientBranding.Top = 20;
                // It is added as a child of display, so it sits 20 pixels in from the plan's
                // top-left corner and is drawn over the plan.
                display.Controls.Add(clientBranding);
                clientBranding.ClientName = modMain.Def.ClientName;
                clientBranding.ClientInfo = modMain.Def.ClientInfo;
                clientBranding.ClientLogo = modMain.Def.ClientLogo;
                clientBranding.CustName = modMain.Room.CustomerName;
                clientBranding.UpdateLayout();
            }
        }

        /// <summary>
        /// Only the customer name changes between designs, so it alone is refreshed after a load.
        /// </summary>
        private void UpdateClientBranding()
        {
            if ((clientBranding != null))
            {
                clientBranding.CustName = modMain.Room.CustomerName;
                clientBranding.UpdateLayout();
            }
        }

        /// <summary>
        /// Builds "title version" and adds " [name]" once a file is loaded. For example, title T,
        /// version 2.1 and a loaded C:\d\k.kdx give "T 2.1 [k.kdx]" if GetFileName returns the name
        /// part.
        /// </summary>
        private void SetCaption()
        {
            string sCaption;

            sCaption = (LORDETRA.My.MyProject.Application.Info.Title + " " + modMain.VersionName());

            if (Strings.Len(msFilename) > 0)
            {
                sCaption = sCaption + " [" + modFunctions.GetFileName(msFilename) + "]";
            }

            this.Text = sCaption;
        }

        public void SetCursor(string sCursor)
        {
            // The cursor is read from an embedded resource whose name is "VR." followed by the
            // argument. For example, "Zoom.cur" reads the resource "VR.Zoom.cur". The cursor it
            // replaces is released, unless the display had none of its own and showed its parent's.
            Cursor old = display.Cursor;
            using (Stream s = GetType().Assembly.GetManifestResourceStream("VR." + sCursor))
                display.Cursor = new Cursor(s);
            if (old != display.Parent.Cursor)
                old.Dispose();
        }

        /// <summary>
        /// Draws the configured currency text, centred, on a new 32 by 32 bitmap that becomes the
        /// Costs button icon.
        /// </summary>
        public void DisplayCurrencySymbol()
        {
            Bitmap bmp = new Bitmap(32, 32);
            using (Graphics gfx = Graphics.FromImage(bmp))
            {
                gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                // draw currency symbol
                float fontSize = 16;

                // The font height in pixels depends on the symbol's length: one character uses 36,
                // two characters use 20, and anything else, including an empty string, stays at
                // 16. For example, "£" is drawn at 36 and "Fr" at 20.
                if ((modMain.Def.Currency.Length == 1))
                {
                    fontSize = 36;
                }

                if ((modMain.Def.Currency.Length == 2))
                {
                    fontSize = 20;
                }


                // The rectangle starts one pixel down, which moves the centred text down one
                // pixel.
                Rectangle r = new Rectangle(0, 1, bmp.Width, bmp.Height);
                using (System.Drawing.Font f = new Font("Times New Roman", fontSize, GraphicsUnit.Pixel))
                using (StringFormat sf = new StringFormat())
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;

                    gfx.DrawString(modMain.Def.Currency, f, System.Drawing.Brushes.Black, r, sf);
                }
            }

            // Replaces image 10, which Costs.ImageIndex points to. The list from the resource
            // stream has more than 11 images, as the key names set up to index 14 show.
            this.ImageList1.Images[10] = bmp;
        }

        /// <summary>
        /// The button, the current modifier keys (Shift changes how Add places a unit, per
        /// HelpText) and the position in display client pixels go to Draw2D unchanged.
        /// </summary>
        private void display_MouseDown(object sender, MouseEventArgs e)
        {
            modMain.Draw2D.MouseDown(e.Button, Control.ModifierKeys, e.X, e.Y);
        }

        private void display_MouseMove(object Sender, MouseEventArgs e)
        {
            modMain.Draw2D.MouseMove(e.Button, Control.ModifierKeys, e.X, e.Y);
        }

        private void display_MouseUp(object Sender, MouseEventArgs e)
        {
            modMain.Draw2D.MouseUp(e.Button, Control.ModifierKeys, e.X, e.Y);
        }

        /// <summary>
        /// Called only from Load in debug mode. It sends Console output to the console text box,
        /// adds three items to the Debug menu and shows the console panel.
        /// </summary>
        private void SetupDebugTools()
        {
            // After this, anything written through Console in the running program appears in
            // txtConsole.
            Console.SetOut(new TextBoxStreamWriter(txtConsole));
            ToolStripMenuItem mnuDebugExecute = new ToolStripMenuItem();
            mnuDebugExecute.Text = "Execute Command";
            mnuDebug.DropDownItems.Add(mnuDebugExecute);
            mnuDebugExecute.Click += mnuDebugExecute_Click;

            mnuDebug.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem mnuDebugFileVersion = new ToolStripMenuItem();
            mnuDebugFileVersion.Text = "File Version";
            mnuDebug.DropDownItems.Add(mnuDebugFileVersion);
            mnuDebugFileVersion.Click += mnuDebugFileVersion_Click;

            ToolStripMenuItem mnuDebugSoftwareInfo = new ToolStripMenuItem();
            mnuDebugSoftwareInfo.Text = "Software Info";
            mnuDebug.DropDownItems.Add(mnuDebugSoftwareInfo);
            mnuDebugSoftwareInfo.Click += mnuDebugSoftwareInfo_Click;

            // show debug console
            txtConsole.Visible = true;
            contentSplit.Panel2Collapsed = false;
        }

        private void txtConsole_DoubleClick(object sender, EventArgs e)
        {
            txtConsole.Clear();
        }

        /// <summary>
        /// The prompt and its outcome are written with LogMessage. This menu item exists only in
        /// debug mode, so the messages always reach the console.
        /// </summary>
        private void mnuDebugExecute_Click(object sender, EventArgs e)
        {
            string command = "";

            if ((InputBox.GetValue("Execute Command", "Please enter command to execute:", ref command) == DialogResult.OK))
            {
                LogMessage("Executed command... " + command);

                LogMessage("ERROR: Unknown command");
            }
        }

        /// <summary>
        /// Reports the file-level values modMain holds for the design, such as the format version
        /// and the application version that saved it.
        /// </summary>
        private void mnuDebugFileVersion_Click(object sender, EventArgs e)
        {
            string sMessage = "";

            sMessage = sMessage + "Stored using File Version " + modMain.FileFormatVersion.ToString() + "\r\n";
            sMessage = sMessage + "Produced using " + My.MyProject.Application.Info.Title + " v" + modMain.FileAppVersion.ToString() + "." + modMain.FileAppMinorVersion.ToString() + "\r\n";
            sMessage = sMessage + "File Modified: " + modMain.Def.Dirty.ToString() + "\r\n";
            // A non-null modMain.ArchiveAssets is what marks the design as an archive rather than
            // a project.
            if (modMain.ArchiveAssets != null)
            {
                sMessage = sMessage + "File Type: Archive";
            }
            else
            {
                sMessage = sMessage + "File Type: Project";
            }

            MessageBox.Show(sMessage, "File Version", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void mnuDebugSoftwareInfo_Click(object sender, EventArgs e)
        {
            string sMessage = "";

            // display diagnostic info
            sMessage = sMessage + "Application Path: " + modFunctions.AppPath() + "\r\n";
            sMessage = sMessage + "File Extension: " + modMain.Def.FileExt + "\r\n";
            sMessage = sMessage + "Export Extension: " + modMain.Def.ExportExt;

            MessageBox.Show(sMessage, "Software Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Sets up the window, lays it out, gives Draw2D its controls and then picks a design to
        /// load. With no default design file and no command line, the splash screen decides.
        /// </summary>
        private void frm_Display_Load(object Sender, EventArgs e)
        {
            string sFilename;

            mInitialized = true;

            if ((mfDebugMode == true))
            {
                SetupDebugTools();
            }
            else
            {
                // hide debug menu
                mnuDebug.Visible = false;
            }

            SetCaption();
            picLogo.Image = modMain.LogoImage();
            SetupClientBrandng();
            // Index 0 is the top of the z-order, so the logo is drawn over the toolbar it
            // overlaps.
            this.Controls.SetChildIndex(picLogo, 0);

            // leave off visual effects otherwise icons won't appear as 32-bit
            ToolStripManager.VisualStylesEnabled = false;

            HelpText("Select");
            // Shows the form now, so the layout below and Draw2D.Init use real sizes and the form
            // is already visible when the splash dialog opens over it.
            Show();
            // The form's font scaling scales the laid-out panels once more after the last Resize,
            // so the layout is redone here.
            frm_Display_Resize(this, EventArgs.Empty);
            // Draw2D is given the scroll bars and the plan only after the layout pass, so it
            // starts with the plan's final size.
            modMain.Draw2D.Init(scrB, scrR, display);
            Refresh();

            // The default design is "Design." plus the export extension, in the application
            // folder.
            sFilename = (modFunctions.AppPath() + "\\Design." + modMain.Def.ExportExt);

            // The splash screen appears only when both checks hold: there is no default design and
            // no command-line argument.
            if ((File.Exists(sFilename) == false) & (Operators.CompareString(Interaction.Command(), "", false) == 0))
            {
                using (frm_Splash f = new frm_Splash())
                {
                    f.ShowDialog();
                    Application.DoEvents();

                    if ((f.ExitProgram == true))
                    {
                        // Close is posted to run once Application.Run has shown the form (a form
                        // closed inside Load is disposed before Run shows it). The rest of this
                        // handler has nothing more to run on that path.
                        BeginInvoke(new MethodInvoker(Close));
                    }
                    else if ((f.LoadExisting == true))
                    {
                        // Opens the file dialog in normal (non-merge) mode, which loads the chosen
                        // file.
                        DialogFileOpen(false);
                    }
                    else if ((f.LoadDownloaded == true))
                    {
                        // load query
                        sFilename = f.LoadFile;
                        // The splash screen supplies the path of a file it has already fetched,
                        // and a successful load is handled the same way as in DownloadCode.
                        if ((modMain.LoadFile(sFilename)))
                        {
                            ResetControls();
                            msFilename = sFilename;
                            SetCaption();
                            UpdateClientBranding();
                        }
                    }
                }
            }
            else
            {
                // load existing
                // check for command line argument
                if ((Operators.CompareString(Interaction.Command(), "", false) != 0))
                {
                    // A command-line path replaces the default design path.
                    GetCommandLine(ref sFilename);
                }
                LogMessage("Attempting to load design..." + sFilename);
                // The existence check comes first and && short-circuits, so LoadFile is never
                // called for a missing file. If either step fails, the form stays empty with no
                // message.
                if (((modFunctions.FileExists(sFilename) == true) && (modMain.LoadFile(sFilename) == true)))
                {
                    msFilename = sFilename;
                    SetCaption();
                    UpdateClientBranding();
                }
            }
        }

        private void frm_Display_FormClosing(object Sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Outside debug mode this does nothing. The console is hidden then, and its panel stays
        /// collapsed.
        /// </summary>
        public void LogMessage(string message)
        {
            if ((mfDebugMode == true))
            {
                txtConsole.AppendText(message + "\r\n");
            }
        }

        private Microsoft.VisualBasic.MsgBoxResult WarningMsg()
        {
            Microsoft.VisualBasic.MsgBoxResult answer;
            string sMessage;

            sMessage = "The design has been modified.\r\n" + "Do you want to save the changes?";

            answer = Interaction.MsgBox(sMessage, MsgBoxStyle.OkCancel | MsgBoxStyle.AbortRetryIgnore | MsgBoxStyle.Critical | MsgBoxStyle.Question);
            return answer;
        }

        /// <summary>
        /// The split container fills the space between the toolbar and the status bar, and the
        /// logo sits at the right end of the toolbar.
        /// </summary>
        private void frm_Display_Resize(object Sender, EventArgs e)
        {
            // A minimized form reports a zero client size, which would give the split container a
            // negative or zero height. The layout is left as it was until the window is restored.
            if (WindowState == FormWindowState.Minimized)
            {
                return;
            }
            // Keeps 4 pixels of right margin and centres the logo vertically on the toolbar. With
            // a 632-pixel width, a 136 by 34 logo and a toolbar at 24 that is 44 high, the logo
            // lands at (492, 29).
            picLogo.Location = new Point(ClientSize.Width - picLogo.Width - 4, ToolBar1.Top + (ToolBar1.Height - picLogo.Height) / 2);
            // With the toolbar ending at 68 and the status strip starting at 398, the container
            // gets (0, 68) and a size of 632 by 330.
            contentSplit.SetBounds(0, ToolBar1.Bottom, ClientSize.Width, StatusStrip.Top - ToolBar1.Bottom);
        }

        /// <summary>
        /// The plan fills the upper panel beside its scroll bars; the console fills the lower one.
        /// </summary>
        private void contentSplit_Resize(object Sender, EventArgs e)
        {
            // The scroll bars keep their own thickness and take the bottom and right edges of the
            // upper panel. The plan gets the rest.
            Size panel = contentSplit.Panel1.ClientSize;
            int h = scrB.Height;
            int w = scrR.Width;
            // For a 632 by 330 panel with 17-pixel bars, the plan is 615 by 313, the horizontal
            // bar is at y 313 and the vertical bar is at x 615. Math.Max keeps each size at 1 or
            // more when the panel is smaller than the bars.
            display.SetBounds(0, 0, Math.Max(panel.Width - w, 1), Math.Max(panel.Height - h, 1));
            scrB.SetBounds(0, panel.Height - h, Math.Max(panel.Width - w, 1), h);
            scrR.SetBounds(panel.Width - w, 0, w, Math.Max(panel.Height - h, 1));
            // Tells Draw2D to rebuild its view for the new plan size after the layout is done.
            modMain.Draw2D.Regen();
        }

        /// <summary>
        /// Moving the splitter changes the upper panel's size without resizing the container
        /// itself, so the same layout is run by hand.
        /// </summary>
        private void contentSplit_SplitterMoved(object Sender, SplitterEventArgs e)
        {
            contentSplit_Resize(RuntimeHelpers.GetObjectValue(Sender), e);
        }

        private void frm_Display_FormClosed(object Sender, FormClosedEventArgs eventArgs)
        {
            // units stored in CUnitLists
            // these need to be disposed
            modMain.Draw2D.CleanUp();
        }

        /// <summary>
        /// Shows the open dialog with the export filter and the last-used folder, and loads the
        /// chosen file when fMerge is false. If the user cancels, nothing changes.
        /// </summary>
        private void DialogFileOpen(bool fMerge)
        {
            var sFilename = "";

            if ((fMerge == true))
            {
                OpenFileDialog.Title = "Merge File";
            }

            OpenFileDialog.Filter = modMain.Def.ExportFilter;
            OpenFileDialog.InitialDirectory = modMain.Def.FileDirectory;
            // Clears any name left in the dialog, so a previous choice is not offered again.
            OpenFileDialog.FileName = "";

            if ((OpenFileDialog.ShowDialog() == DialogResult.OK))
            {
                sFilename = OpenFileDialog.FileName;

                if ((fMerge == false))
                {
                    if ((modMain.LoadFile(sFilename) == true))
                    {
                        ResetControls();
                        msFilename = sFilename;
                        // Remembers the folder of a successfully loaded file, so the next dialog
                        // starts there.
                        modMain.Def.FileDirectory = modFunctions.GetPathName(sFilename);
                        SetCaption();
                        UpdateClientBranding();
                    }
                }
            }
        }

        private void mnuHelpAbout_Click(object Sender, EventArgs e)
        {
            using (var f = new frmAbout())
            {
                f.ShowDialog();
            }
        }

        private void mnuFileExit_Click(object Sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Presses the View3D toolbar button through ButtonDown. It is not a toggle, so the only
        /// effect is the 3D dialog in ButtonClick.
        /// </summary>
        private void mnuView3D_Click(object Sender, EventArgs e)
        {
            ButtonDown("View3D");
        }

        private void mnuViewZoomAll_Click(object Sender, EventArgs e)
        {
            ButtonDown("ZoomAll");
        }

        /// <summary>
        /// Reads the raw command line and takes the first argument as a file name. Any text from
        /// the first slash onward is dropped, the rest is trimmed, and one surrounding quote at
        /// each end is removed.
        /// </summary>
        private void GetCommandLine(ref string Filename)
        {
            // get command line args
            string sCmd;
            int iPos;

            sCmd = Interaction.Command();

            // InStr is 1-based, so Left takes the characters before the slash. For "a b.kdx"
            // followed by " /x", the slash is at 11 and Left keeps the first 10 characters, the
            // quoted name plus a space, which Trim then removes.
            iPos = Strings.InStr(sCmd, "/", Microsoft.VisualBasic.CompareMethod.Binary);
            if (iPos > 0)
            {
                Filename = Strings.Trim(Strings.Left(sCmd, iPos - 1));
            }
            else
            {
                Filename = Strings.Trim(sCmd);
            }

            // The leading and trailing quotes are checked separately, so a name quoted only on one
            // side still loses that quote. An empty name passes both checks unchanged.
            if ((Operators.CompareString(Strings.Left(Filename, 1), "\"", false) == 0))
            {
                Filename = Strings.Right(Filename, Filename.Length - 1);
            }

            if ((Operators.CompareString(Strings.Right(Filename, 1), "\"", false) == 0))
            {
                Filename = Strings.Left(Filename, Filename.Length - 1);
            }
        }



        /// <summary>
        /// Acts as if the button with this Tag had been clicked. The tag comparison is binary, so
        /// it is case-sensitive, and only the first match is used. A toggle is pushed first, so
        /// ButtonClick sees it pushed. A tag that is not on ToolBar1 does nothing.
        /// </summary>
        public void ButtonDown(string ButtonKey)
        {
            foreach (ToolBarButton Button in ToolBar1.Buttons)
            {
                // Passing false to CompareString selects binary comparison, so "select" would not
                // match "Select".
                if ((Operators.CompareString(Conversions.ToString(Button.Tag), ButtonKey, false) == 0))
                {
                    if ((Button.Style == ToolBarButtonStyle.ToggleButton))
                    {
                        Button.Pushed = true;
                    }
                    ButtonClick(Button);
                    break;
                }
            }
        }

        /// <summary>
        /// Enables or disables the first button on ToolBar1 whose Tag matches exactly. Tags of
        /// buttons that are not on the bar are silently ignored.
        /// </summary>
        public void ButtonEnable(string ButtonKey, bool Enabled)
        {
            foreach (ToolBarButton Button in ToolBar1.Buttons)
            {
                if ((Operators.CompareString(Conversions.ToString(Button.Tag), ButtonKey, false) == 0))
                {
                    Button.Enabled = Enabled;
                    break;
                }
            }
        }

        /// <summary>
        /// The plan moves only when a scroll finishes (EndScroll), not while the thumb is dragged.
        /// The other listed event types do nothing.
        /// </summary>
        private void scrB_Scroll(object Sender, ScrollEventArgs eventArgs)
        {
            switch (eventArgs.Type)
            {
                case ScrollEventType.ThumbTrack:
                    break;
                case ScrollEventType.First:
                    break;
                case ScrollEventType.Last:
                    break;
                case ScrollEventType.EndScroll:
                    // Draw2D got this scroll bar in Init and is only told here that a horizontal
                    // scroll has ended.
                    modMain.Draw2D.ScrollH();
                    break;
            }
        }

        private void scrR_Scroll(object Sender, ScrollEventArgs eventArgs)
        {
            switch (eventArgs.Type)
            {
                case ScrollEventType.ThumbTrack:
                    break;
                case ScrollEventType.First:
                    break;
                case ScrollEventType.Last:
                    break;
                case ScrollEventType.EndScroll:
                    modMain.Draw2D.ScrollV();
                    break;
            }
        }

        /// <summary>
        /// Keeps one drawing mode always selected. Clicking the pushed toggle would release it, so
        /// it is pushed again and the click is ignored. For example, clicking Select while Select
        /// is active changes nothing.
        /// </summary>
        private void ToolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // if toggle and not pushed, add back button then return
            if (e.Button.Style == ToolBarButtonStyle.ToggleButton)
            {
                // By the time ButtonClick is raised, the toolbar has already flipped the toggle.
                // Seeing false here means the button had been pushed before the click.
                if (e.Button.Pushed == false)
                {
                    e.Button.Pushed = true;
                    return;
                }
            }

            ButtonClick(e.Button);
        }

        /// <summary>
        /// Runs in three steps: the focus step for the dialog-style tags, the mode switch for
        /// toggles, then the action for Open, ZoomAll or View3D.
        /// </summary>
        private void ButtonClick(ToolBarButton Button)
        {
            string sTag = Conversions.ToString(Button.Tag);

            switch (sTag)
            {
                case "View3D":
                case "Options":
                case "Cost":
                case "SizeGrid":
                case "Align":
                    MoveFocus();
                    break;
            }

            ToolBarButton oButton;

            // The tag becomes Draw2D's command, so each toggle's Tag must be a command name Draw2D
            // knows. For example, Zoom sets "Zoom" and shows the zoom-in and zoom-out hint.
            // Releasing every other button makes the toggles act as a single choice.
            if ((Button.Style == ToolBarButtonStyle.ToggleButton))
            {
                // set the selected command
                modMain.Draw2D.CommandName = sTag;

                // remove pushed state on other buttons
                foreach (ToolBarButton tmpLoopVar_oButton in ToolBar1.Buttons)
                {
                    oButton = tmpLoopVar_oButton;
                    if ((oButton != Button))
                    {
                        if ((oButton.Pushed == true))
                        {
                            oButton.Pushed = false;
                        }
                    }
                }

                // status bar help text
                HelpText(sTag);
            }

            // Tags without a case here, such as Select or Zoom, only change the mode above.
            switch (sTag)
            {
                case "Open":
                    // Starts the same download prompt as the File menu item.
                    DownloadCode(null, null);
                    break;
                case "ZoomAll":
                    // The wait cursor is set on the form only while Draw2D fits the whole design
                    // into view.
                    Cursor = Cursors.WaitCursor;
                    modMain.Draw2D.ZoomAll();
                    Cursor = Cursors.Default;
                    break;
                case "View3D":
                    using (var f = new frm_option3D())
                    {
                        f.ShowDialog();

                        // The 3D window opens only if the options dialog ends with OK. Both forms
                        // are modal and are disposed when they close.
                        if ((f.OK == true))
                        {
                            using (var f2 = new frm_Display3D())
                            {
                                f2.ShowDialog();
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Sets high-quality smoothing on the Graphics object for this paint, then lets Draw2D draw
        /// the whole plan onto it.
        /// </summary>
        private void display_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            modMain.Draw2D.Draw(e.Graphics);
        }

        /// <summary>
        /// Returns the root name of the first ready removable drive. Failing that, it returns the
        /// first ready drive of any type, or "" if none is ready. For example, with C: fixed and E:
        /// removable, both ready, it returns E:\.
        /// </summary>
        private string GetDriveName()
        {
            DriveInfo[] drives = DriveInfo.GetDrives();
            string sDrive = "";

            foreach (var drive in drives)
            {
                if (drive.IsReady)
                {
                    if (Operators.CompareString(sDrive, "", false) == 0)
                    {
                        sDrive = drive.Name;
                    }

                    // The first ready drive is remembered before this check, so a fallback exists
                    // even when the first removable drive comes later in the list.
                    if (drive.DriveType == DriveType.Removable)
                    {
                        return drive.Name;
                    }
                }
            }

            return sDrive;
        }

        private void MoveFocus()
        {
        }
    }
}
