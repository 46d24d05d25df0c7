/*
 * Acts as the controller for a 2D plan view of the room held in modMain.Room. It keeps a
 * world-to-screen transform, where screen = (world + shift) * mMag, and scroll bars whose values
 * are in world units. It turns mouse events into selection, rubber-band box selection, dragging
 * and zooming according to the current command and edit mode. Draw paints through that transform,
 * and the Regen overloads convert world rectangles back to pixels so they repaint only what
 * changed. Init must supply the scroll bars and picture box before scrolling or zooming, because
 * Draw and Regen return early without them.
 */
using Microsoft.VisualBasic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace LORDETRA {
class drawClass2D
{

    public CGrid Grid;
    public enum EditModeType
    {
        Normal,
        Lights
    }

    private HScrollBar rHScroll;
    private VScrollBar rVScroll;
    private PictureBox rDisplay;
    /// <summary>
    /// Counts zoom steps relative to the ZoomAll fit. Zoom only doubles or halves it, so it stays
    /// between 0.5 and 16.
    /// </summary>
    private float ZoomF;
    private bool fDraw;
    private bool fDrag;
    private bool fBox;
    private bool fFillet;
    private bool mfSelect;
    private bool mfDeSelect;

    private EditModeType fEditMode = EditModeType.Normal;

    private string mCommand = "Select";
    private bool fAddNew;
    private string LastCommand = "";
    /// <summary>
    /// Together with mMag this defines the view: a world point (x, y) appears at pixel ((x +
    /// mxShift) * mMag, (y + myShift) * mMag), and mouse input is inverted with X / mMag - mxShift.
    /// </summary>
    private float mxShift;
    private float myShift;
    private float mMag;
    /// <summary>
    /// Corners of the rubber-band box in world units. The first pair is fixed at the press and the
    /// second follows the mouse, so either may be the larger one.
    /// </summary>
    private float x1Box;
    private float y1Box;
    private float x2Box;
    private float y2Box;

    private float xGrid;
    private float yGrid;
    private float xMark;
    private float yMark;
    private CItem DrawItem;
    /// <summary>
    /// Scroll values already applied to the shifts. ScrollH and ScrollV use them to apply only the
    /// change since the last call.
    /// </summary>
    private int LastScrollValueV;
    private int LastScrollValueH;
    /// <summary>
    /// When this is set, Draw shows this room instead of modMain.Room.
    /// </summary>
    private CRoom mSavedRoom;
    private string mstrWarn = "Grid is too fine to draw at this scale.\r\nZoom in to view the grid.";
    private Pen mBlackPen;
    private Pen mPrintPen;
    private Pen mBluePen;

    /// <summary>
    /// The magnification and shifts set here only hold until ZoomAll or Zoom recompute them from
    /// the room and the display size.
    /// </summary>
    public drawClass2D()
    {
        mMag = 0.25f;
        ZoomF = 1;
        mxShift = 2500;
        myShift = 1250;
        Grid = new CGrid();
        mBlackPen = new Pen(Color.Black);
        mPrintPen = new Pen(Color.Black, 10);
        mBluePen = new Pen(Color.Blue);
    }

    public void Init(HScrollBar hs, VScrollBar vs, PictureBox pic)
    {
        rVScroll = vs;
        rHScroll = hs;
        rDisplay = pic;
    }

    /// <summary>
    /// Changing the mode ends the current command as if switching to LastCommand, then repaints
    /// everything.
    /// </summary>
    public EditModeType EditMode
    {
    get {
        return fEditMode;
    }
    set {
        fEditMode = value;
        KillCommand(LastCommand);
        Regen();
    }
    }



    /// <summary>
    /// While printing, this returns the shared 10-wide print pen instead of the thin screen pen.
    /// BluePen does the same, so printed blue lines come out black.
    /// </summary>
    public Pen BlackPen
    {
        get
        {
            Pen returnValue;
            if (modMain.Printing) {
                returnValue = mPrintPen;
            }
            else {
                returnValue = mBlackPen;
            }
            return returnValue;
        }
    }


    public Pen BluePen
    {
        get
        {
            Pen returnValue;
            returnValue = ((modMain.Printing) ? mPrintPen : mBluePen);
            return returnValue;
        }
    }



    public string CommandName
    {
    get {
        return mCommand;
    }
    set
    {
        // This runs while mCommand still holds the old command, so KillCommand sees the command
        // being left. Setting "Select" while already in Select therefore clears the selection too.
        KillCommand(value);
        LastCommand = mCommand;
        mCommand = value;
        switch (mCommand) {
            case "Select":
            case "Fillet":
                    LoadCursor("Select.cur");
                    break;
            case "Zoom":
                    LoadCursor("Magnify.cur");
                    break;
            case "Worktop":
                    LoadCursor("Pencil.cur");
                    break;
                case "Cornice":
                    LoadCursor("Pencil.cur");
                    break;
                case "MoveGrid":
                    LoadCursor("Select.cur");
                    // MoveGrid needs snap points ready before the first mouse action. Other
                    // commands load them when a drag begins.
                    GetSnapPoints();
                    break;
                case "Align":
                    LoadCursor("Box.cur");
                    break;
            }

            Regen();
        }
    }

    /// <summary>
    /// Leaving Select for anything except Fillet drops the selection, so a fillet can still act on
    /// the selected items.
    /// </summary>
    private void KillCommand(string NewCommand)
    {
        string oldCommand = mCommand;
        if (oldCommand == "Select" && NewCommand != "Fillet") {
            KillSelection();
        }
        return;
    }


    public void Draw(Graphics g)
    {
        if (rDisplay == null) {
            return;
        }
        if (mMag == 0) {
            return;
        }
        // Each call prepends its transform, so points are translated by the shift first and then
        // scaled, which matches ScreenRect and the mouse conversion.
        g.ScaleTransform(mMag, mMag);
        g.TranslateTransform(mxShift, myShift);
        CRoom holdRoom = null;
        // Swaps the saved room in only for the duration of this paint and puts the live room back
        // at the end.
        if (mSavedRoom != null) {
            holdRoom = modMain.Room;
            modMain.Room = mSavedRoom;
        }


        modMain.Room.Draw(g);
        // In Lights mode, a mostly opaque black layer covers what the room has drawn so far.
        // DrawAfter then paints on top of it.
        if (fEditMode == EditModeType.Lights) {
            using (SolidBrush dim = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(200, 0, 0, 0)))
                g.FillRectangle(dim, g.ClipBounds);
        }

        modMain.Room.DrawAfter(g, fEditMode == EditModeType.Lights);
        // The rubber band is drawn in world units under the same transform, as a translucent blue
        // fill with a blue outline.
        if (fBox) {
            SolidBrush boxBrush = new SolidBrush(System.Drawing.Color.FromArgb(32, 0, 0, 255));
            RectangleF rectf = GetBoxRectF();
            g.FillRectangle(boxBrush, rectf);
            g.DrawRectangle(System.Drawing.Pens.Blue, rectf.X, rectf.Y, rectf.Width, rectf.Height);
            boxBrush.Dispose();
        }

        if (holdRoom != null) {
            modMain.Room = holdRoom;
        }
    }
    private short mLastSpacingX;
    private short mLastSpacingY;
    private bool mGridWarned = false;

    /// <summary>
    /// Shows the grid warning once per spacing. Changing either spacing re-arms it, and the
    /// MoveGrid button is enabled only while the grid is visible and not too small.
    /// </summary>
    public void WarnGridSize()
    {
        Application.DoEvents();
        CGrid g = Grid;
        if (g.SpacingX != mLastSpacingX | g.SpacingY != mLastSpacingY) {
            mGridWarned = false;
        }
        if (g.TooSmall) {
            if (!mGridWarned) {
                Interaction.MsgBox(mstrWarn, MsgBoxStyle.Information);
            }
            mGridWarned = true;
        }

        mLastSpacingX = g.SpacingX;
        mLastSpacingY = g.SpacingY;
        modMain.FMain.ButtonEnable("MoveGrid", g.Visible & !g.TooSmall);
        g = null;
    }

    /// <summary>
    /// Fills the snap manager for the current command. In Select, a selected cornice or worktop
    /// snaps only to points of its own kind.
    /// </summary>
    private void GetSnapPoints()
    {
        modMain.SnapMan.Clear();
        switch (mCommand) {
            case "Worktop":
                modMain.Room.GetWorktopSnapPoints();
                break;
            case "Cornice":
                modMain.Room.GetCorniceSnapPoints();
                break;
            case "Select":
                if (modMain.Selection.CurrentItem is CCornice) {
                    modMain.Room.GetCorniceSnapPoints();
                }
                else if (modMain.Selection.CurrentItem is CWorkTop) {
                    modMain.Room.GetWorktopSnapPoints();
                }
                else {
                    modMain.Room.GetSnapPoints();
                }
                break;
            default:
                modMain.Room.GetSnapPoints();
                break;
        }
    }

    /// <summary>
    /// Besides clearing the selection, this resets the drawing, drag, add and fillet flags.
    /// </summary>
    public void KillSelection()
    {
        modMain.Selection.ClearSelection(true);
        if (mCommand == "Select") {
            LoadCursor("Select.cur");
        }
        fDraw = false;
        fDrag = false;
        fAddNew = false;
        fFillet = false;
    }

    public void ScrollH()
    {
        // Scrolling from 100 to 110 lowers mxShift by 10, so the view moves 10 world units to the
        // right.
        mxShift = mxShift + LastScrollValueH - rHScroll.Value;
        LastScrollValueH = rHScroll.Value;
        Regen();
    }

    public void ScrollV()
    {
        myShift = myShift + LastScrollValueV - rVScroll.Value;
        LastScrollValueV = rVScroll.Value;
        Regen();
    }

    /// <summary>
    /// Afterwards Grid is null and the pens are disposed, so no further drawing may use this
    /// object.
    /// </summary>
    public void CleanUp()
    {
        Grid.Save();
        Grid = null;
        mBlackPen.Dispose();
        mPrintPen.Dispose();
        mBluePen.Dispose();
    }

    /// <summary>
    /// Fits the room and its items, with a tenth more on each side, to the display. The scroll
    /// bars then span that area in world units, their values at the centre of the view, as Zoom
    /// sets them; ZoomF counts zoom steps from this fit.
    /// </summary>
    public void ZoomAll()
    {
        RectangleF r = modMain.Room.BoundingBox;
        if (rDisplay == null || r.Width <= 0 || r.Height <= 0) {
            return;
        }
        r.Inflate(r.Width / 10, r.Height / 10);
        Rectangle c = rDisplay.ClientRectangle;
        // For example, a 1000 x 500 room inflates to 1200 x 600. On a 600 x 400 client this gives
        // min(0.5, 0.667) = 0.5.
        mMag = System.Math.Min(c.Width / r.Width, c.Height / r.Height);
        ZoomF = 1;
        int X = modVR.RoundToInt(r.X + r.Width / 2);
        int Y = modVR.RoundToInt(r.Y + r.Height / 2);
        rHScroll.Minimum = modVR.RoundToInt(r.Left);
        rHScroll.Maximum = modVR.RoundToInt(r.Right) + rHScroll.LargeChange;
        rVScroll.Minimum = modVR.RoundToInt(r.Top);
        rVScroll.Maximum = modVR.RoundToInt(r.Bottom) + rVScroll.LargeChange;
        rHScroll.Value = X;
        rVScroll.Value = Y;
        LastScrollValueH = X;
        LastScrollValueV = Y;
        // This places the world centre X at pixel c.Width / 2: (X + 600 - X) * 0.5 = 300 for a
        // 600-pixel width at mMag 0.5.
        mxShift = c.Width / (2 * mMag) - X;
        myShift = c.Height / (2 * mMag) - Y;
        modMain.SnapMan.SetTolerance();
        Regen();
    }

    /// <summary>
    /// Re-centres the view on world point (X, Y), then doubles or halves the magnification within
    /// the ZoomF limits. At a limit, the view is only re-centred.
    /// </summary>
    private void Zoom(bool ZoomIn, float X, float Y)
    {
        // Clamping keeps the point within the scroll range, so assigning the scroll bar values
        // cannot fall outside Minimum and Maximum.
        if (X < rHScroll.Minimum) {
            X = rHScroll.Minimum;
        }
        if (X > rHScroll.Maximum) {
            X = rHScroll.Maximum;
        }
        if (Y < rVScroll.Minimum) {
            Y = rVScroll.Minimum;
        }
        if (Y > rVScroll.Maximum) {
            Y = rVScroll.Maximum;
        }
        rHScroll.Value = modVR.RoundToInt(X);
        rVScroll.Value = modVR.RoundToInt(Y);
        LastScrollValueH = modVR.RoundToInt(X);
        LastScrollValueV = modVR.RoundToInt(Y);

        mxShift = rDisplay.ClientRectangle.Width / (2 * mMag) - X;
        myShift = rDisplay.ClientRectangle.Height / (2 * mMag) - Y;


        // The shift is computed for the new magnification. With a width of 800 and mMag 1, the
        // shift is 200 - X, and at mMag 2 the point lands at (X + 200 - X) * 2 = 400, the centre.
        if (ZoomIn) {
            if (ZoomF < 16) {
                mxShift = rDisplay.ClientRectangle.Width / (4 * mMag) - X;
                myShift = rDisplay.ClientRectangle.Height / (4 * mMag) - Y;
                ZoomF = ZoomF * 2;
                mMag = 2 * mMag;
            }
        }
        else {
            // Zooming out uses W / mMag because the magnification is about to halve: (W / m) * (m
            // / 2) = W / 2.
            if (ZoomF > .5) {
                mxShift = rDisplay.ClientRectangle.Width / mMag - X;
                myShift = rDisplay.ClientRectangle.Height / mMag - Y;
                ZoomF = ZoomF / 2;
                mMag = .5F * mMag;
            }
        }
        modMain.SnapMan.SetTolerance();
        Regen();
        WarnGridSize();

    }

    public void Regen()
    {
        if (rDisplay == null) {
            return;
        }
        rDisplay.Invalidate();
    }


    public void Regen(RectangleF RectF)
    {
        if (rDisplay == null) {
            return;
        }
        // In Lights mode, every partial repaint request becomes a full repaint.
        if (fEditMode == EditModeType.Lights) {
            rDisplay.Invalidate();
        }
        else {
            rDisplay.Invalidate(ScreenRect(RectF, 2));
        }
    }

    public void Regen(RectangleF Rect1, RectangleF Rect2)
    {
        if (rDisplay == null) {
            return;
        }
        if (fEditMode == EditModeType.Lights) {
            rDisplay.Invalidate();
        }
        else if (Rect1.Width == 0) {
            rDisplay.Invalidate(ScreenRect(Rect2, 2));
        }
        else if (Rect2.Width == 0) {
            rDisplay.Invalidate(ScreenRect(Rect1, 2));
        }
        else {
            Region regPaint = new Region(ScreenRect(Rect1, 2));
            regPaint.Union(ScreenRect(Rect2, 2));
            rDisplay.Invalidate(regPaint);
            regPaint.Dispose();
        }
    }

    public void MouseDown(MouseButtons but, Keys key, float X, float Y)
    {
        // Converts pixel coordinates to world units before any hit test or zoom.
        X = X / mMag - mxShift;
        Y = Y / mMag - myShift;
        switch (mCommand) {
            case "Select":
                // Adding to the selection requires exactly Control with no other modifier and the
                // left button.
                bool fAdd = ((key == Keys.Control) & (but == MouseButtons.Left));
                bool fReSelect = (modMain.Selection.Count > 0);
                bool fWasWall = modMain.Selection.ActiveWallItem;
                // This local value only decides whether to start a drag. The field is set through
                // this.fDrag below.
                bool fDrag = false;
                RectangleF rectfOldSelection = modMain.Selection.BoundingBox;



                bool fWasSelected =false;
                // On a hit, Control-clicking an already selected item marks it for removal on
                // MouseUp, and Control-clicking an unselected one marks it for addition. Only a
                // plain click on an unselected item forces a repaint of the old and new selection
                // bounds.
                if (modMain.Selection.SelectItem(X, Y, fAdd, ref fWasSelected, fEditMode == EditModeType.Normal)) {
                    fDrag = (! modMain.Selection.ActiveWallItem);
                    mfDeSelect = fAdd & fWasSelected;
                    mfSelect = fAdd & !fWasSelected;
                    fReSelect = ((fAdd == false) & (fWasSelected == false));
                }
                else if (but == MouseButtons.Left) {
                    // A left press on empty space starts a zero-size rubber band at the press
                    // point.
                    fBox = true;
                    x1Box = X;
                    y1Box = Y;
                    x2Box = X;
                    y2Box = Y;
                    fReSelect = fAdd == false;
                }

                if (fReSelect) {
                    Regen(rectfOldSelection, modMain.Selection.BoundingBox);
                }
                else if (fWasWall & !modMain.Selection.ActiveWallItem) {
                    Regen(rectfOldSelection);
                }

                // Dragging starts only for left-button hits on items other than wall items. It
                // loads the snap points for the selected item's kind.
                if (fDrag & but == MouseButtons.Left) {
                    LoadCursor("NSEW.cur");
                    GetSnapPoints();
                    this.fDrag = true;
                }
                break;
            case "Zoom":
                Zoom((but == MouseButtons.Left), X, Y);
                break;
        }
    }

    public void MouseMove(MouseButtons but, Keys key, float X, float Y)
    {
        X = X / mMag - mxShift;
        Y = Y / mMag - myShift;
        switch (mCommand) {
            case "Select":
                if (fAddNew)
                    break;
                // Each move repaints the union of the previous box and the new box, so the old
                // outline is erased.
                if (fBox) {
                    RectangleF rectf = GetBoxRectF();
                    x2Box = X;
                    y2Box = Y;
                    Regen(rectf, GetBoxRectF());
                }
                else if (but == MouseButtons.None) {
                    SetToolTipCursor(X, Y);
                }
                break;
        }

    }

    public void MouseUp(MouseButtons but, Keys key, float X, float Y)
    {
        // A pending fillet is cancelled and its tooltip cleared on any button release, whatever
        // the command.
        if (fFillet) {
            fFillet = false;
            modMain.FMain.ToolTip1.SetToolTip(rDisplay, "");
        }

        switch (mCommand) {
            case "Select":
                X = X / mMag - mxShift;
                Y = Y / mMag - myShift;
                // When a drag is in progress, this release does nothing beyond resetting the flags
                // below.
                if (modMain.Selection.Dragging) {

                }
                else if (mfDeSelect & modMain.Selection.Active) {
                    RectangleF rectf = modMain.Selection.CurrentItem.BoundingBox();
                    modMain.Selection.DeSelectCurrentItem();
                    Regen(rectf);
                }
                else if (mfSelect & modMain.Selection.Active) {
                    Regen(modMain.Selection.CurrentItem.BoundingBox());
                }
                else if (fBox) {
                    x2Box = X;
                    y2Box = Y;
                    // A box with zero width or zero height, such as a click without movement,
                    // selects nothing. Control adds to the existing selection.
                    if (x2Box != x1Box & y2Box != y1Box) {
                        modMain.Selection.SelectRectangle(GetBoxRectF(), key == Keys.Control, fEditMode == EditModeType.Normal);
                        Regen();
                    }
                }
                else if (but == MouseButtons.Right) {
                }
                mfDeSelect = false;
                mfSelect = false;
                this.fDrag = false;
                fBox = false;
                break;
        }
    }

    private string LastCursor = "";
    /// <summary>
    /// Caches the last cursor name so the form is asked to change the cursor only when it differs.
    /// </summary>
    private void LoadCursor(string sCursor)
    {
        if ((LastCursor != sCursor)) {
            modMain.FMain.SetCursor(sCursor);
            LastCursor = sCursor;
        }
    }


    /// <summary>
    /// Returns world units per pixel; at mMag 0.25 this is 4.
    /// </summary>
    public float PixelSize()
    {
        return 1 / mMag;
    }

    /// <summary>
    /// Normalises the two box corners into a rectangle with non-negative width and height,
    /// whichever way the mouse was dragged.
    /// </summary>
    private RectangleF GetBoxRectF()
    {
        float x;
        float x_;
        float y;
        float y_;

        if (x2Box > x1Box) {
            x = x1Box;
            x_ = x2Box;
        }
        else {
            x = x2Box;
            x_ = x1Box;
        }
        if (y2Box > y1Box) {
            y = y1Box;
            y_ = y2Box;
        }
        else {
            y = y2Box;
            y_ = y1Box;
        }
        RectangleF rectf = new RectangleF(x, y, x_ - x, y_ - y);
        return rectf;
    }


    /// <summary>
    /// Returns a square of side twice the snap tolerance, centred on xGrid and yGrid.
    /// </summary>
    private RectangleF GetGridRectF()
    {
        float t = modMain.SnapMan.Tolerance;
        RectangleF rectf = new RectangleF(xGrid - t, yGrid - t, 2 * t, 2 * t);
        return rectf;
    }

    /// <summary>
    /// Maps a world rectangle to pixels using the same transform as Draw, rounding each component
    /// separately, then grows it by Inflate pixels on every side.
    /// </summary>
    private Rectangle ScreenRect(RectangleF rectf, int Inflate = 0)
    {
        Rectangle rect = new Rectangle(modVR.RoundToInt((rectf.X + mxShift) * mMag), modVR.RoundToInt((rectf.Y + myShift) * mMag), modVR.RoundToInt(rectf.Width * mMag), modVR.RoundToInt(rectf.Height * mMag));
        if (Inflate > 0)
            rect.Inflate(Inflate, Inflate);
        return rect;
    }


    /// <summary>
    /// On hover, shows the uppermost item's UserCode as a tooltip and uses the move cursor when
    /// that item is already selected.
    /// </summary>
    private void SetToolTipCursor(float X, float Y)
    {

        string OldName = modMain.FMain.ToolTip1.GetToolTip(rDisplay);
        CItem SelItem = modMain.Room.FindUppermostItem(X, Y);
        string NewName;
        if (SelItem == null) {
            LoadCursor("Select.cur");
            NewName = "";
        }
        else {
            if (SelItem.Selected) {
                LoadCursor("NSEW.cur");
            }
            else {
                LoadCursor("Select.cur");
            }
            NewName = SelItem.UserCode;
        }


        if (NewName != OldName) {
            // When switching directly from one non-empty tooltip to another, the tooltip is first
            // set to empty.
            if ((OldName != "") & (NewName != "")) {
                modMain.FMain.ToolTip1.SetToolTip(rDisplay, "");
            }
            modMain.FMain.ToolTip1.SetToolTip(rDisplay, NewName);
        }
    }




    public void DrawText(Graphics g, string sText, float X, float Y, float rot, float fontsize, StringAlignment align, StringAlignment linealign)
    {
        // Font sizes below 10 draw nothing.
        if (fontsize < 10) {
            return;
        }
        Font font = new Font("Arial", fontsize, FontStyle.Regular);
        StringFormat strF = new StringFormat();
        strF.Alignment = align;
        strF.LineAlignment = linealign;
        if (rot == 0) {
            g.DrawString(sText, font, System.Drawing.Brushes.Black, X, Y, strF);
        }
        else {
            // For rotated text, the transform moves to the anchor point and rotates by rot
            // degrees, so the text is drawn at the origin. The saved state is then restored,
            // leaving the caller's transform unchanged.
            GraphicsState grSTate = g.Save();
            g.TranslateTransform(X, Y);
            g.RotateTransform(rot);
            g.DrawString(sText, font, System.Drawing.Brushes.Black, 0, 0, strF);
            g.Restore(grSTate);
        }

        strF.Dispose();
        font.Dispose();
    }

    /// <summary>
    /// Freezes the displayed room until RestoreRoom. RestoreRoom writes the saved room back into
    /// modMain.Room and clears it, so it should follow a matching SaveRoom.
    /// </summary>
    public void SaveRoom()
    {
        mSavedRoom = modMain.Room;
    }

    public void RestoreRoom()
    {

        modMain.Room = mSavedRoom;
        mSavedRoom = null;
    }
}
}
