/*
 * Represents one placed unit of a room plan, such as a cabinet, appliance, panel, mirror or piece
 * of furniture, both as a plan outline and as 3D faces. Resize reads the unit's shape from the
 * plans definition text. It fills Points, a set of local vertices, plus index lists for the
 * outline, carcass, worktop, fascia and cornice. Rotate turns those vertices about the unit
 * centre, while X and Y carry the plan offset; drawing, snapping and hit testing read the turned
 * Points plus that offset. Create3D picks a builder from the unit code, and each builder makes
 * matching bottom and top vertex rings with GetSlice or GetBlock, sets their heights with
 * SetSlice, and passes faces to Scene through AddTop, AddBase, AddSides and CreateFace. Because
 * Resize rebuilds Points unturned, Change and ChangeOverhang clear the angle before calling it and
 * reapply the angle afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using LORDETRA;
using static LORDETRA.modMain;
using static LORDETRA.modUnit;
using static LORDETRA.modFunctions;
using static LORDETRA.modFillet;

namespace LORDETRA
{
    /// <summary>
    /// Geometry fields hold unit-local values already turned about (centreX, centreY); adding X and
    /// Y to them gives plan coordinates, which 3D builders either use directly or reach through
    /// Transform3D.
    /// </summary>
    [OptionText]
    class CUnit : CItem
    {
        // Fields {{{
        protected TUnit mU;
        /// <summary>
        /// Plan offset added to every local point. Init(TUnit) sets X and Y to minus the centre, so
        /// a new unit's centre sits at the plan origin.
        /// </summary>
        protected float X;
        protected float Y;
        /// <summary>
        /// Accumulated turn in degrees. Rotate adds to it and turns Points by the same amount, and
        /// 3D code passes it to Transform3D when placing blocks built in local coordinates.
        /// </summary>
        protected double unitOrientation;
        /// <summary>
        /// Height reference for the 3D builders. Most of them build upward from it, arch and
        /// sloped-ceiling units build downward from it, and wall units take their top from the
        /// room's wall-unit level plus this value.
        /// </summary>
        protected short mDatum;
        /// <summary>
        /// Bit set made of ofHAND, ofWORKTOP and ofLIGHT. It is read and written through HandDoor,
        /// Worktop and DownLight, and FileRead and Clone store it as it is.
        /// </summary>
        protected int mOptionFlags;
        float mOldPrice;

        /// <summary>
        /// Half the width and half the overall depth, set by Resize. Rotate turns points about this
        /// local centre, so X plus centreX stays the plan position of the unit centre at any angle.
        /// </summary>
        protected float centreX;
        protected float centreY;
        /// <summary>
        /// Outline as a list of entries, each an array of indices into Points. An entry of length
        /// one is a corner; a longer entry is a run of bezier control points lying between the
        /// corner entries around it.
        /// </summary>
        int[][] polyPoints;
        /// <summary>
        /// Worktop, cornice, carcass and fascia outlines, read from the plans text in the same
        /// entry format as polyPoints.
        /// </summary>
        int[][] worktopPoints;
        int[][] cornicePoints;
        int[][] carcassPoints;
        int[][] fasciaPoints;
        /// <summary>
        /// Shape vertices in local units, built by Resize from proportional values plus symbolic
        /// offsets, and already turned by unitOrientation.
        /// </summary>
        PointF[] Points;
        /// <summary>
        /// Light position, kept as a one-element array so Rotate2D can turn it together with the
        /// other point sets; GetLightPosition writes LP[0].
        /// </summary>
        protected PointF[] LP = new PointF[1];
        /// <summary>
        /// Radius of the downlight circle drawn in plan. It is at most 50, because GetLightPosition
        /// halves a value capped at 100.
        /// </summary>
        protected float LRad;
        /// <summary>
        /// Count and pairs of Points indices for plain lines drawn inside the outline. Each
        /// POINTAPI holds two indices in X and Y, not coordinates.
        /// </summary>
        int noExtraLines;
        POINTAPI[] extraLines;
        /// <summary>
        /// Number of hinge line sets read from the plans text. Draw shows set 0 for the normal hand
        /// and the last set when HandDoor is on.
        /// </summary>
        int noOfHinges;
        POINTAPI[] hingeLines = new POINTAPI[2];
        /// <summary>
        /// Index into hingeLines at which each hinge's lines begin; the lines of successive hinges
        /// follow one another in hingeLines.
        /// </summary>
        int[] startOfHingeLines = new int[2];
        /// <summary>
        /// Hob ring centres in local units, and their radius, filled by GetHobPoints for hob units;
        /// Draw skips the rings while sPoints is null.
        /// </summary>
        PointF[] sPoints;
        int radHob;
        int nHobRings;
        /// <summary>
        /// Three points of the reference marker shown while a corner post is being dragged;
        /// GetRefPoint builds them and Rotate turns them.
        /// </summary>
        PointF[] cPoints;

        protected bool mSelected;
        /// <summary>
        /// Colour applied to the faces on the PlainObject code path.
        /// </summary>
        protected colType mColourIndex;

        const int MM = 1; // Size of hand grip
        const int SPLAY = 150; // Size of splay at rear corner
        const int FRAME = 50; // Size of door surround
        /// <summary>
        /// Also the depth of the fascia blocks that builders place from z = Depth forward, and the
        /// basis of the DOORTH offsets in GetAdj.
        /// </summary>
        protected const int DOORTH = 20; // Width of door

        const int CABTH = 22; // Thickness of plinth or corbel

        /// <summary>
        /// Equals 44; used wherever a panel has to fit between two 22-thick side panels, as in
        /// Width - CABTH2.
        /// </summary>
        const int CABTH2 = 2 * CABTH; // Thickness of plinth or corbel, left and right

        const int GLASSTH = 12; // Thickness of glass shelf

        // Option flags
        const int ofHAND = 1; // Door hinged on opposite side
        /// <summary>
        /// Each option is tested with &amp;, set with | and cleared with &amp; ~, so the bits
        /// change independently of one another.
        /// </summary>
        const int ofWORKTOP = 2; // Worktop above unit
        const int ofLIGHT = 4; // Downlighter above unit
        // }}}

        public CUnit() : base()
        {
            // These sizes repeat the field initialisers. LP needs one slot before GetLightPosition
            // writes LP[0], and Resize indexes hingeLines and startOfHingeLines as it reads
            // hinges.
            LP = new PointF[1];
            hingeLines = new POINTAPI[2];
            startOfHingeLines = new int[2];
        }
        /// <summary>
        /// This parameterless overload does nothing; setup is done by Init(TUnit), by the copy
        /// overload or by FileRead.
        /// </summary>
        public void Init()
        {
        }

        /// <summary>
        /// Initialisation of unit from parametric information
        /// </summary>
        public new void Init(TUnit U)
        {
            // Resize has to run before the position is set, because centreX and centreY come from
            // it. The unit is then placed with its centre at the plan origin and no turn.
            mU = U;
            Resize();
            X = -centreX;
            Y = -centreY;
            unitOrientation = 0.0;
            Selected = true;
            // Leaves mDatum at its default unless the chimney-hood test or the code table picks a
            // starting height.
            GetInitialDatum();
            // When bit 512 of the unit flags is set, the worktop option follows Def.AutoWorktop;
            // otherwise it stays off.
            if ((mU.Flags & 512) > 0)
                Worktop = Def.AutoWorktop;
        }
        /// <summary>
        /// Initialisation when copying from an existing unit
        /// </summary>
        protected void Init(TUnit U, float XV, float YV, double rot, short Datum, int flags)
        {
            // Copy path: the geometry is rebuilt from the record, and the position and flags are
            // taken as given. Rotate then turns the fresh, unturned Points by rot. On a new CUnit
            // unitOrientation starts at 0, so it ends equal to rot.
            mU = U;
            Resize();
            X = XV;
            Y = YV;
            mOptionFlags = flags;
            mDatum = Datum;
            Rotate(rot);
        }
        public override CItem Clone
        {
            get
            {
                // The copy gets the same record, position, angle, datum and option flags; its
                // selection and old price keep their defaults.
                var U = new CUnit();
                U.Init(mU, X, Y, unitOrientation, mDatum, mOptionFlags);
                return U;
            }
        }
        internal override void Change(TUnit U)
        {
            // Swaps the record while keeping the unit centre in place. For example, changing a 600
            // wide unit to a 1000 wide one moves centreX from 300 to 500, so X drops by 200 and
            // the centre stays where it was.
            float oCX, oCY;
            oCX = centreX;
            oCY = centreY;
            mU = U;
            // The angle is cleared before Resize because Resize rebuilds Points unturned and
            // Rotate adds to unitOrientation. Without clearing it, the angle would be counted
            // twice.
            double a;
            a = unitOrientation;
            unitOrientation = 0.0;
            Resize();
            X = X + oCX - centreX;
            Y = Y + oCY - centreY;
            Rotate(a);
            Def.Dirty = true;
            if ((mU.Flags & 16) > 0) // \LockUnit
                DownLight = false;
        }

        /// <summary>
        /// Shared block helper. Sides are always added; the top and base are added only when asked
        /// for. bv and tv must be matching rings of the same length, and TextureTop affects only
        /// the top face.
        /// </summary>
        public void AddObjectPlain(Point3D[] bv, Point3D[] tv, bool ShowTop, bool ShowBase, bool RotateTexture = false, bool TextureTop = true, colType ColorIndex = colType.colBASE)
        {
            if (ShowTop)
                AddTop(tv, ColorIndex, TextureTop);
            if (ShowBase)
                AddBase(bv, ColorIndex);
            AddSides(bv, tv, ColorIndex, RotateTexture);
        }

        // Add bench-type sink unit including sink, tap and fascia
        void AddBSink()
        {
            // Bench sink: a plinth, then a body from the plinth top to 250 below the unit top,
            // then sink and tap models above it. For a 900 high unit at datum 0 with a 150 plinth,
            // the body runs from 150 to 650 and the sink fills 650 to 900.
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            AddPlinth();
            int Bott = mDatum + Room.PLHeight;
            int Top = mDatum + mU.Height - 250; // Height of door or fascia above base top

            // The \Plain face builds an open frame of a z = 0..22 panel, two end panels and a
            // bottom, with a fascia only over the top 150 (SPLAY) of the body. Other faces get a
            // full carcass with fascias.
            if (Strings.Trim(mU.Face1).ToUpper() == "\\Plain".ToUpper())
            {
                GetBlock(ref bv, ref tv, 0.0f, 0.0f, Bott, mU.Width, CABTH, Top - Bott, 0.0f);
                AddObjectPlain(bv, tv, false, false);
                checked
                {
                    GetBlock(ref bv, ref tv, mU.Width - CABTH, 0.0f, Bott, CABTH, mU.Depth, Top - Bott);
                }
                AddObjectPlain(bv, tv, false, false);
                GetBlock(ref bv, ref tv, 0.0f, 0.0f, Bott, CABTH, mU.Depth, Top - Bott);
                AddObjectPlain(bv, tv, false, false);
                GetBlock(ref bv, ref tv, 0.0f, 0.0f, Bott, mU.Width, mU.Depth, CABTH);
                AddObjectPlain(bv, tv, true, true);
                AddFascias(Top - SPLAY, Top);
            }
            else
            {
                AddCarcass(Bott, Top);
                AddFascias(Bott, Top);
            }
            // The sink position is built in local coordinates, 85 along z from the centre, then
            // turned and offset into plan coordinates; only X and Z of bv[0] are used.
            bv = new Point3D[1];
            bv[0].X = centreX;
            bv[0].Z = centreY + 85.0f;
            Transform3D(ref bv, X, Y, unitOrientation, centreX, centreY);
            CModel Md = new CModel();
            checked
            {
                // The sink model's footprint is the full width by Depth - 30 (Depth - 100 + 70).
                // It is 250 high and seated so that its top meets the unit top.
                Md.CreateAsSubModel(@"\Belfast", mU.Width, (short)unchecked(checked((short)unchecked(mU.Depth - 100)) + 70), 250, bv[0].X, bv[0].Z, (short)unchecked(checked((short)unchecked(mDatum + mU.Height)) - 250), unitOrientation, -1L);
            }
            // The tap sits at mid-width at z = 50, on the worktop surface, which is the unit top
            // plus Room.surfHeight.
            bv[0].X = mU.Width / 2.0f;
            bv[0].Z = 50.0f;
            Transform3D(ref bv, X, Y, unitOrientation, centreX, centreY);
            Md = new CModel();
            Md.CreateAsSubModel(@"\TapB", 100, 100, 100, bv[0].X, bv[0].Z, checked((short)unchecked(checked((short)unchecked(mDatum + mU.Height)) + checked((short)Room.surfHeight))), unitOrientation, -1L);
        }

        // Add bed or divan unit
        void AddBed()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            // DIVAN is a single solid block, while BED gets legs, a headboard and a mattress. Both
            // go through AddObject, so their faces carry the unit's Face1 and Face2 graphics.
            if (Operators.CompareString(Code, "DIVAN", true) == 0)
            {
                GetBlock(ref bv, ref tv, 0.0f, 0.0f, mDatum, mU.Width, mU.Depth, mU.Height);
                AddObject(bv, tv, true);
            }
            else
            {
                // Four legs, each 100 square and 150 tall.
                DrawLegs(100, SPLAY);
                checked
                {
                    // Headboard: 25 deep across the full width, starting 150 above the datum and
                    // rising mU.Height + 150, so its top is at datum + Height + 300.
                    GetBlock(ref bv, ref tv, 0.0f, 0.0f, mDatum + SPLAY, mU.Width, 25.0f, mU.Height + SPLAY);
                }
                AddObjectPlain(bv, tv, true, true);
                checked
                {
                    // Bed base: the rest of the depth, 150 thick, sitting above the legs.
                    GetBlock(ref bv, ref tv, 0.0f, 25.0f, mDatum + SPLAY, mU.Width, mU.Depth - 25, 150.0f);
                }
                AddObjectPlain(bv, tv, false, true);
                // Reuses the base footprint, which is already in plan coordinates, and lifts it
                // into a mattress running from datum + 300 to datum + Height.
                for (int j = 0; j <= 3; j++)
                {
                    bv[j].Y = checked(mDatum + 300);
                    tv[j].Y = checked((short)unchecked(mDatum + mU.Height));
                }
                AddObject(bv, tv, false);
            }
        }

        /// <summary>
        /// Codename of unit
        /// </summary>
        public override string Code
        {
            get
            {
                // Trimmed, so comparisons against fixed codes ignore any padding in the record.
                return Strings.Trim(mU.Code);
            }
        }

        public override string UserCode
        {
            get
            {
                return Strings.Trim(mU.UserCode);
            }
        }

        /// <summary>
        /// Description of unit
        /// </summary>
        public override string Description
        {
            get
            {
                return Strings.Trim(mU.Description);
            }
        }

        /// <summary>
        /// Height of top of unit
        /// </summary>
        public override int Top // Units (not overheads) 
        {
            // Three rules, checked in order. A filler unit in a full-height robe room reaches the
            // room height minus the cornice height. A wall unit other than a chimney hood takes
            // the room's wall-unit level plus its datum, whatever its own height. Anything else is
            // datum plus height.
            get
            {
                if ((mU.Flags & ufFILLER) > 0 && (Room.Flags & rfROBE_FULLHT) > 0) // \MiddleHang
                    return checked((int)Math.Round((double)Room.Height) - Room.CornHeight);
                else if ((mU.Flags & ufWALLU) > 0 & !mU.ChimneyHood()) // \walldatum + \ChimneyHood = raise up
                    return checked(Room.wUnitDFL + mDatum);
                else
                    return checked((short)unchecked(mDatum + mU.Height));
            }
        }


        /// <summary>
        /// Height of bottom Of unit
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Bottom")]
        public int this[bool fCarcass = false]
        {
            // For base units the bottom is the datum, raised by the plinth height when fCarcass is
            // set and the unit stands on legs. Other units work down from Top: the carcass bottom
            // is Top - Height, and the overall bottom also drops by the rail height when a plinth
            // is shown. For example, Top 2100, Height 720 and a 30 rail give 1380 for the carcass
            // and 1350 overall.
            get
            {
                int Bottom;

                if ((mU.Flags & ufBASEU) > 0)
                {
                    Bottom = mDatum;
                    if (fCarcass & mU.LegOption())
                    {
                        Bottom = checked(Bottom + PlinthHeight());
                    }
                }
                else
                {
                    if (fCarcass | !mU.ShowPlinth())
                        Bottom = checked(Top - mU.Height);
                    else
                        Bottom = checked(Top - mU.Height - PlinthHeight());

                    // Flag 16 units pin the bottom to the room's sDFL plus its surface height,
                    // overriding the values worked out above.
                    if ((mU.Flags & 16) > 0) // \LockUnit
                        Bottom = checked((int)Room.sDFL + Room.surfHeight);
                }
                return Bottom;
            }
        }
        internal override TUnit U
        {
            get
            {
                return mU;
            }
        }

        public override short Datum
        {
            get
            {
                return mDatum;
            }
            set
            {
                // Changing the datum only marks the design dirty. No geometry is rebuilt, because
                // the 3D builders read mDatum when they run.
                mDatum = value;
                Def.Dirty = true;
            }
        }

        public override bool FlipHinge
        {
            get
            {
                // Four codes start out flipped, and the rules below then override in order.
                // L-shaped units flip. A single-hinge unit flips unless it is an appliance, so a
                // listed code with one hinge and the appliance flag ends unflipped. Any \tallUnit
                // file flips.
                bool flips = default;
                switch (Code.ToUpper())
                {
                    case "600 F":
                    case "600 F/F":
                    case "700 F/F":
                    case "RF1V":
                        {
                            flips = true;
                            break;
                        }
                }

                if (LShapedUnit)
                { flips = true; }
                else if (noOfHinges == 1)
                {
                    flips = (mU.Flags & ufAPPLIANCE) == 0;
                }

                if (Strings.Trim(mU.File1).ToUpper() == @"\tallUnit".ToUpper())
                {
                    flips = true;
                }
                return flips;
            }
        }

        public override bool CanLight
        {
            get
            {
                // StartsWith is case-sensitive here. A code starting MIRRORF can always be lit;
                // otherwise flag 16 or flag 64 rules lighting out, and the result is whether the
                // unit is a wall unit.
                if (Code.StartsWith("MIRRORF"))
                {
                    return true;
                }
                else
                {
                    if ((mU.Flags & 16) > 0 | (mU.Flags & 64) > 0) // \LockUnit or \BlindCorner
                    {
                        { return false; }
                    }
                }

                return WallUnit;
            }
        }

        public override float CentreUnitX
        {
            get
            {
                // Plan position of the unit centre. It holds at any angle because Rotate turns
                // points about this centre and leaves X and Y unchanged.
                return centreX + X;
            }
        }

        public override float CentreUnitY
        {
            get
            {
                return centreY + Y;
            }
        }

        /// <summary>
        /// Flag to indicate this is a square corner unit
        /// </summary>
        public override bool SquareCorner
        {
            get
            {
                return mU.SquareCorner();
            }
        }

        /// <summary>
        /// Orientation of unit in degrees
        /// </summary>
        public override double Angle
        {
            get
            {
                // In degrees; TextureRotation converts it to radians.
                return unitOrientation;
            }
        }

        /// <summary>
        /// Selected
        /// </summary>
        public override bool Selected
        {
            get
            {
                return mSelected;
            }

            set
            {
                mSelected = value;
            }
        }

        public override bool BaseUnit
        {
            get
            {
                return (mU.Flags & ufBASEU) > 0; /* BaseUnit */
            }
        }

        public override bool WallUnit
        {
            get
            {
                return (mU.Flags & ufWALLU) > 0; /* WallUnit */
            }
        }

        public override bool Costed
        {
            get
            {
                return mU.CostedItem();
            }
        }

        public override bool Scheduled
        {
            get
            {
                // Scheduled and RoomItem always give opposite answers.
                return !mU.RoomItem();
            }
        }

        public override bool RoomItem
        {
            get
            {
                return mU.RoomItem();
            }
        }

        public override bool ChimneyHood
        {
            get
            {
                return mU.ChimneyHood();
            }
        }

        public override int Flags
        {
            get
            {
                return mU.Flags;
            }
        }

        public override float Price
        {
            get
            {
                return mU.Price;
            }

            set
            {
                mU.Price = value;
            }
        }

        public override float OldPrice
        {
            get
            {
                return mOldPrice;
            }

            set
            {
                mOldPrice = value;
            }
        }

        public override short Width
        {
            get
            {
                return mU.Width;
            }
        }

        public override short Depth
        {
            get
            {
                return mU.Depth;
            }
        }

        public override short Height
        {
            get
            {
                return mU.Height;
            }
        }

        public override bool Worktop
        {
            get
            {
                return (mOptionFlags & ofWORKTOP) > 0;
            }

            set
            {
                // Sets or clears only the ofWORKTOP bit, leaving the hand and light bits alone.
                // The worktop faces appear on the next Create3D, and BoundingBox switches to the
                // worktop outline at once.
                if (value)
                {
                    mOptionFlags = mOptionFlags | ofWORKTOP;
                }
                else
                {
                    mOptionFlags = mOptionFlags & ~ofWORKTOP;
                }

                Def.Dirty = true;
            }
        }

        protected bool HandDoor
        {
            get
            {
                return (mOptionFlags & ofHAND) > 0;
            }
        }

        protected bool LShapedUnit
        {
            get
            {
                // Both tests are case-sensitive and need the leading space, so only codes ending "
                // LH" or " RH" count.
                return Code.EndsWith(" LH") | Code.EndsWith(" RH");
            }
        }

        public override bool DownLight
        {
            get
            {
                return (mOptionFlags & ofLIGHT) > 0;
            }

            set
            {
                if (value)
                {
                    mOptionFlags = mOptionFlags | ofLIGHT;
                }
                else
                {
                    mOptionFlags = mOptionFlags & ~ofLIGHT;
                }

                Def.Dirty = true;
            }
        }

        public override bool SnapToWorktopLevel
        {
            get
            {
                // ToUpper makes this test case-insensitive. 500 MW never snaps to worktop level,
                // even if its record carries the flag.
                if (Code.ToUpper() == "500 MW")
                {
                    return false;
                }
                else
                    return (mU.Flags & ufWORKTOP_LEVEL) > 0; /* \SnapWorktop */
            }
        }

        public override void SwapHinge()
        {
            // Toggle the hand
            if ((mOptionFlags & ofHAND) > 0)
            {
                mOptionFlags = mOptionFlags & ~ofHAND;
            }
            else
            {
                mOptionFlags = mOptionFlags | ofHAND;
            }

            // The hand decides which hinge lines Draw shows, whether the appliance model name gets
            // an H suffix, and the door hand passed to FaceBuilder.
            Def.Dirty = true;
        }

        /// <summary>
        /// Determines whether the specified point is on this item, if so snap the point to an edge
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="L1"></param>
        /// <param name="L2"></param>
        internal override bool OnEdge(ref float X, ref float Y, ref PointF L1, ref PointF L2)
        {
            // Snaps to the carcass outline when Def.AlignCarcass is set, otherwise to the outer
            // outline. Only corner entries are used, so a curved run snaps to the straight chord
            // between its corners.
            PointF[] bp;
            if (Def.AlignCarcass)
            {
                bp = GetPoints(carcassPoints);
            }
            else
            {
                bp = GetPoints(polyPoints);
            }
            bool onEdge = false;
            int loopTo = Information.UBound(bp, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                PointF bp1 = bp[i];
                PointF bp2;
                // Edge i runs from corner i to corner i + 1, and the last edge closes back to
                // corner 0.
                if (i == Information.UBound(bp, 1))
                {
                    bp2 = bp[0];
                }
                else
                {
                    bp2 = bp[checked(i + 1)];
                }

                // Inside the loop, this local foot point hides the LP light-position field.
                PointF LP = default;
                bool LOnLine = false;
                // Accepts the first edge whose distance is below SnapMan.Tolerance and whose foot
                // point falls within the segment. X and Y are moved onto that edge and its end
                // points are returned; later edges are not tested.
                if (PtToLine(X, Y, bp1, bp2, ref LP, ref LOnLine) < SnapMan.Tolerance && LOnLine)
                {
                    onEdge = true;
                    X = LP.X;
                    Y = LP.Y;
                    L1 = bp1;
                    L2 = bp2;
                    break;
                }
            }
            return onEdge;
        }

        /// <summary>
        /// Snap points for this unit
        /// </summary>
        public override void GetSnapPoints()
        {
            // Only corner entries become snap points, because FlattenPoints is called without
            // includeBezier.
            if (Def.AlignCarcass)
            {
                AddSnapPoints(FlattenPoints(carcassPoints));
            }
            else
            {
                AddSnapPoints(FlattenPoints(polyPoints));
            }

            // A \baseWC file also offers Points[8] as a priority snap point, so its plan shape
            // must have at least nine points.
            if (Strings.Trim(mU.File1).ToUpper() == @"\baseWC".ToUpper())
            {
                bool fPriority = true;
                bool fFlag = false;
                SnapMan.AddPoint(Points[8].X + X, Points[8].Y + Y, ref fPriority, ref fFlag);
            }
        }

        /// <summary>
        /// Snap points for this unit's worktop
        /// </summary>
        public override void GetWorktopSnapPoints()
        {
            // Worktop and cornice corners are priority snap points for corner-post units.
            AddSnapPoints(FlattenPoints(worktopPoints), mU.CornerPost());
        }

        /// <summary>
        /// Snap points for this unit's cornice
        /// </summary>
        public override void GetCorniceSnapPoints()
        {
            AddSnapPoints(FlattenPoints(cornicePoints), mU.CornerPost());
        }

        /// <summary>
        /// Bounding box
        /// </summary>
        public override RectangleF BoundingBox()
        {
            // GetBorderPoints already adds X and Y and flattens curves, so the box covers the
            // drawn shape. It uses the worktop outline when the worktop is on.
            var BP = default(PointF[]);
            if (Worktop) 
            {
                BP = GetBorderPoints(worktopPoints);
            }
            else
            {
                BP = GetBorderPoints(polyPoints);
            }

            // While a corner post is being dragged, the marker's first point is appended so the
            // box also covers the reference marker that Draw shows.
            if (ShowRefPoint())
            {
                BP = (PointF[])Utils.CopyArray(BP, new PointF[Information.UBound(BP, 1) + 1 + 1]);
                BP[Information.UBound(BP, 1)].X = cPoints[0].X + X;
                BP[Information.UBound(BP, 1)].Y = cPoints[0].Y + Y;
            }

            return BoundingRectangle(BP);
        }

        /// <summary>
        /// Draws the snap points for this unit's worktop
        /// </summary>
        /// <param name="g"></param>
        public override void DrawWorktopSnapPoints(Graphics g)
        {
            int[] bp;
            bp = FlattenPoints(worktopPoints);
            float sz;
            // Each marker square has a side of three times Draw2D.PixelSize() and is centred on
            // its point by subtracting half the side.
            sz = 3.0f * Draw2D.PixelSize();
            foreach (int i in bp)
            {
                float x, y;
                x = Points[i].X + X - sz / 2.0f;
                y = Points[i].Y + Y - sz / 2.0f;
                g.FillRectangle(Brushes.Blue, x, y, sz, sz);
            }
        }

        /// <summary>
        /// Draws the snap points for this unit's cornice
        /// </summary>
        /// <param name="g"></param>
        public override void DrawCorniceSnapPoints(Graphics g)
        {
            int[] bp;
            bp = FlattenPoints(cornicePoints);
            float sz;
            sz = 3.0f * Draw2D.PixelSize();
            foreach (int i in bp)
            {
                float x, y;
                x = Points[i].X + X - sz / 2.0f;
                y = Points[i].Y + Y - sz / 2.0f;
                g.FillRectangle(Brushes.Blue, x, y, sz, sz);
            }
        }

        // Add an open end unit to the 3D scene
        void AddOpenEnd()
        {
            // rBV, rDX and rTP stay at zero or false except for the wine-rack codes, so the
            // separator and bottle loops do nothing for other codes.
            int rBV = default;
            float rDX = default;
            bool rTP = default;
            float rInc = default, rX = default;
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            // Bott is the carcass bottom, which is above the legs for base units. innerHeight is
            // the whole span up to Top that the shelves and side panels fill.
            int Bott = this[true];
            int Top = this.Top;
            int innerHeight = checked(Top - Bott);
            AddPlinth(true);

            string oeCode = Code;
            // Shelf counts: 500 HLWR has two and the tambour and basket units have one. BSC and
            // 500 WBU DL have none but get a top drawer. Wine racks get one shelf per 130 mm, or
            // per 120 mm under 400 mm. Everything else gets one per 300 mm with a minimum of two.
            // For example, an inner height of 720 gives 2 shelves spaced (720 - 22) / 2 = 349 mm
            // apart.
            int Shelves;
            if (Operators.CompareString(oeCode, "500 HLWR", true) == 0)
            {
                Shelves = 2;
            }
            else if (Operators.CompareString(oeCode, "500 TMB", true) == 0 || Operators.CompareString(oeCode, "500 WBU", true) == 0)
            {
                Shelves = 1;
            }
            else if (Operators.CompareString(oeCode, "BSC", true) == 0 || Operators.CompareString(oeCode, "500 WBU DL", true) == 0)
            {
                GetSliceC(ref bv, ref tv);
                SetSlice(ref bv, ref tv, Top - TopDrawerHeight(), Top);
                AddObjectPlain(bv, tv, !Worktop, true, false, false);
                AddFascias(Top - TopDrawerHeight(), Top);
                Shelves = 0;
            }
            else if (Operators.CompareString(oeCode, "150 SWR", true) == 0 || Operators.CompareString(oeCode, "300 SWR", true) == 0 || Operators.CompareString(oeCode, "900 OHWR", true) == 0)
            {
                // Wine-rack case. For example, an innerHeight of 600 gives 600 / 130 = 4 shelves,
                // and 360 gives 360 / 120 = 3.
                Shelves = innerHeight / 130;
                if (innerHeight < 400)
                {
                    Shelves = innerHeight / 120;
                }
                // A 300 wide rack gives 300 / 130 - 1 = 1 separator and rDX = (300 - 22) / 2 =
                // 139, so that separator sits at x = 139 between two bays.
                rBV = checked(mU.Width / 130 - 1); // Number of vertical splits
                rDX = checked(mU.Width - CABTH) / (rBV + 1.0f); // Vertical 'frame' spacing
                rTP = true; // Top down sides into frame
            }
            else
            {
                Shelves = innerHeight / 300;
                if (Shelves < 2)
                    Shelves = 2;
            }

            // rInc stays 0 when Shelves is 0, so the shelf loop below lays a single slab at Bott.
            if (Shelves > 0)
                rInc = (float)(checked(innerHeight - CABTH) / (double)Shelves);

            // Create the shelves
            if (Strings.InStr(Code, "290 OE", CompareMethod.Text) > 0)
            {
                GetSliceC(ref bv, ref tv);
            }
            else
            {
                checked
                {
                    GetBlock(ref bv, ref tv, CABTH, CABTH, 0.0f, mU.Width - CABTH2, mU.Depth - CABTH, CABTH);
                }
            }

            // Shelves + 1 slabs are laid upward from Bott, the last at Bott + innerHeight - 22 so
            // that its top meets Top. Every slab except the last gets a textured top, and a single
            // slab (Shelves 0) is textured as well.
            float rH = Bott;
            for (int i = 0; i <= Shelves; i++)
            {
                checked
                {
                    SetSlice(ref bv, ref tv, (int)Math.Round(rH), (int)Math.Round(rH) + CABTH);
                }
                AddObjectPlain(bv, tv, true, true, false, i < Shelves | Shelves == 0);
                rH = rH + rInc;
            }

            // Create corbel
            if (Strings.InStr(Code, "290 OE", CompareMethod.Text) > 0)
            {
                GetBlock(ref bv, ref tv, 0.0f, 0.0f, Bott, mU.Width, CABTH, innerHeight);
            }
            else
            {
                checked
                {
                    GetBlock(ref bv, ref tv, CABTH, 0.0f, Bott, mU.Width - CABTH2, CABTH, innerHeight);
                }
            }

            AddObjectPlain(bv, tv, true, true, false, false);
            // The side panel at x = Width - 22 is left out for 290 OE R, and the one at x = 0 for
            // 290 OE L.
            if (Operators.CompareString(Code, "290 OE R", true) != 0)
            {
                checked
                {
                    GetBlock(ref bv, ref tv, mU.Width - CABTH, 0.0f, Bott, CABTH, mU.Depth, innerHeight);
                }
                AddObjectPlain(bv, tv, true, true, false, false);
            }

            if (Operators.CompareString(Code, "290 OE L", true) != 0)
            {
                GetBlock(ref bv, ref tv, 0.0f, 0.0f, Bott, CABTH, mU.Depth, innerHeight);
                AddObjectPlain(bv, tv, true, true, false, false);
            }

            // Create the vertical separators
            for (int i = 0; i <= rBV - 1; i++)
            {
                // Each separator is 22 thick and fits between the bottom and top slabs; separators
                // are rDX apart, starting at x = rDX.
                rX = rX + rDX;
                checked
                {
                    GetBlock(ref bv, ref tv, rX, 0.0f, Bott + CABTH, CABTH, mU.Depth, innerHeight - CABTH2);
                }
                AddObjectPlain(bv, tv, false, false, false, true);
            }

            // Each bay on each shelf gap gets one chance of a bottle. Bay centres start at 22 +
            // (rDX - 22) / 2 and step by rDX. VBMath.Rnd decides each place, so the bottle pattern
            // changes on every Create3D.
            if (rTP) // Create the bottles on the shelves between the frames.
            {
                tv = new Point3D[1];
                rH = Bott + CABTH; // Height of current shelf
                for (int i = 0; i <= Shelves - 1; i++)
                {
                    rX = CABTH + (rDX - CABTH) / 2.0f;
                    for (int j = 0; j <= rBV; j++)
                    {
                        if (20.0f * VBMath.Rnd() > 10.0f) // Bottle
                        {
                            // The bottle position is local, at z = Depth + DOORTH, and is turned
                            // into plan coordinates before the model is created.
                            tv[0] = SetPoint(rX, rH, checked(mU.Depth + DOORTH));
                            Transform3D(ref tv, X, Y, unitOrientation, centreX, centreY);
                            CModel md = new CModel();
                            md.CreateAsBottle(tv[0].X, tv[0].Z, checked((short)Math.Round(tv[0].Y)), unitOrientation);
                        }

                        rX = rX + rDX;
                    }

                    rH = rH + rInc;
                }
            }

            // 500 HLWR gets a face carrying the unit's Face1 graphic, from Bott + 22 upward by
            // (innerHeight - 66) / 2. bv[1] and bv[2] are the block's z = Depth edge.
            if (Operators.CompareString(Code, "500 HLWR", true) == 0)
            {
                checked
                {
                    GetBlock(ref bv, ref tv, CABTH, 0.0f, Bott + CABTH, mU.Width - CABTH2, mU.Depth, (innerHeight - 66.0f) / 2.0f);
                }
                CreateFace(bv[1], bv[2], tv[2], tv[1], colType.colBASE, 4, Strings.Trim(mU.Face1));
            }
        }

        int TopDrawerHeight()
        {
            // Returns 210 only for 500 WBU DL with an inset-frame door style; otherwise it returns
            // the room's top-drawer height, rounded.
            if (Operators.CompareString(Code, "500 WBU DL", true) == 0 && cMan.InsetFrame(GetDoorStyleIndex()))
            {
                return 210;
            }
            else
                return checked((int)Math.Round(Room.TopDrawerHeight));
        }

        // Add canopy unit to the 3D scene
        void AddCanopy()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            int Top = this.Top;
            int Bott = this[false];
            // The canopy body fills the outline from bottom to top. A lip then flares 100 forward
            // across the z = Depth edge, rising to a fifth of the height, and a front face plus
            // two end triangles close it up to the top.
            GetSlice(ref bv, ref tv);
            SetSlice(ref bv, ref tv, Bott, Top);
            AddObjectPlain(bv, tv, true, true, false, false);
            // Lip base: the z = Depth edge, with its outer points 100 in from each end and 100
            // further forward. These points are local, so they are transformed once here.
            bv[0] = SetPoint(0.0f, Bott, mU.Depth);
            bv[1] = checked(SetPoint(100.0f, Bott, mU.Depth + 100));
            bv[2] = checked(SetPoint(mU.Width - 100, Bott, mU.Depth + 100));
            bv[3] = SetPoint(mU.Width, Bott, mU.Depth);
            Transform3D(ref bv, X, Y, unitOrientation, centreX, centreY);
            for (int j = 0; j <= 3; j++)
            {
                // bv is already in plan coordinates, so its X and Z are copied straight into tv.
                tv[j] = SetPoint(bv[j].X, Bott + mU.Height / 5.0f, bv[j].Z);
            }
            AddObjectPlain(bv, tv, false, true, false, true);
            for (int j = 0; j <= 3; j++)
            {
                bv[j] = tv[j];
            }

            // Close off
            tv[0] = SetPoint(100.0f, Top, mU.Depth);
            // The close-off points are local and need their own transform. tv[1] and tv[3] repeat
            // tv[0] and tv[2], which makes the end faces triangles.
            tv[2] = checked(SetPoint(mU.Width - 100, Top, mU.Depth));
            tv[1] = tv[0]; tv[3] = tv[2];
            Transform3D(ref tv, X, Y, unitOrientation, centreX, centreY);
            CreateFace(bv[1], bv[2], tv[2], tv[1], colType.colBASE, 4, Strings.Trim(mU.Face1));
            CreateFace(bv[0], bv[1], tv[1], tv[0], colType.colBASE, 4);
            CreateFace(bv[2], bv[3], tv[3], tv[2], colType.colBASE, 4);
        }

        /// <summary>
        /// Adds chimney-style hood
        /// </summary>
        void AddChimney()
        {
            // The first four corner entries of the outline give the footprint. Points plus X and Y
            // are already plan coordinates, so this base slab needs no Transform3D.
            int[] bp = FlattenPoints(polyPoints);
            // Create footprint polygons
            var bv = new Point3D[4];
            var tv = new Point3D[4];
            for (int j = 0; j <= 3; j++)
            {
                tv[j] = SetPoint(X + Points[bp[j]].X, checked(mDatum + FRAME), Y + Points[bp[j]].Y);
                bv[j] = tv[j];
                bv[j].Y = mDatum;
            }
            // Steel base slab running from the datum up FRAME (50).
            AddObjectPlain(bv, tv, false, true, false, true, colType.colSTEEL);
            for (int j = 0; j <= 3; j++)
            {
                bv[j] = tv[j];
            }

            // The funnel narrows to a 200 by 200 square at datum + Height. It is centred on the
            // unit for 600 ICH, and otherwise spans z = 0..200.
            if (Operators.CompareString(Code, "600 ICH", true) == 0)
            {
                tv[0] = checked(SetPoint(centreX - 100.0f, (short)unchecked(mDatum + mU.Height), centreY - 100.0f));
                tv[1] = checked(SetPoint(centreX - 100.0f, (short)unchecked(mDatum + mU.Height), centreY + 100.0f));
                tv[2] = checked(SetPoint(centreX + 100.0f, (short)unchecked(mDatum + mU.Height), centreY + 100.0f));
                tv[3] = checked(SetPoint(centreX + 100.0f, (short)unchecked(mDatum + mU.Height), centreY - 100.0f));
            }
            else
            {
                tv[0] = checked(SetPoint(centreX - 100.0f, (short)unchecked(mDatum + mU.Height), 0.0f));
                tv[1] = checked(SetPoint(centreX - 100.0f, (short)unchecked(mDatum + mU.Height), 200.0f));
                tv[2] = checked(SetPoint(centreX + 100.0f, (short)unchecked(mDatum + mU.Height), 200.0f));
                tv[3] = checked(SetPoint(centreX + 100.0f, (short)unchecked(mDatum + mU.Height), 0.0f));
            }

            Transform3D(ref tv, X, Y, unitOrientation, centreX, centreY);
            AddObjectPlain(bv, tv, false, false, false, true, colType.colSTEEL);
            // The flue rises from the funnel top to the room height, or to ExtraDim - 1 when
            // ExtraDim is set. It is added only when that height lies above the funnel top.
            for (int j = 0; j <= 3; j++)
            {
                bv[j] = tv[j];
                if (mU.ExtraDim == 0)
                {
                    tv[j].Y = Room.Height; /* \Top not specified */
                }
                else
                {
                    tv[j].Y = checked(mU.ExtraDim - 1); /* \Top specified, but is above true ceiling */
                }
            }
            if (tv[0].Y > bv[0].Y)  /* Check not too small! */
            {
                AddObjectPlain(bv, tv, true, false, false, true, colType.colSTEEL);
            }
        }

        public override void Create3D()
        {
            string CSCode = Code;

            // CompareString with true ignores case. Codes are tested before the appliance flag, so
            // a listed code is built by its own method even when the appliance flag is set.
            // Anything unmatched and without that flag becomes a standard unit.
            if (Operators.CompareString(CSCode, "500 TMB", true) == 0)
            {
                AddTambour();
            }
            else if (Operators.CompareString(CSCode, "500 WBU", true) == 0 || Operators.CompareString(CSCode, "500 WBU DL", true) == 0)
            {
                AddBasketUnit();
            }
            else if (Operators.CompareString(CSCode, "900 MC", true) == 0)
            {
                AddMondo();
            }
            else if (Operators.CompareString(CSCode, "DP", true) == 0 || Operators.CompareString(CSCode, "DPP", true) == 0 || Operators.CompareString(CSCode, "DPW", true) == 0 || Operators.CompareString(CSCode, "TG", true) == 0 || Operators.CompareString(CSCode, "TGP", true) == 0 || Operators.CompareString(CSCode, "TGW", true) == 0 || Operators.CompareString(CSCode, "MIRRORFL", true) == 0 || Operators.CompareString(CSCode, "MIRRORFR", true) == 0)
            {
                AddDecorPanel();
            }
            else if (Operators.CompareString(CSCode, "MIRRORFO", true) == 0)
            {
                AddRoundPanel();
            }
            else if (Operators.CompareString(CSCode, "ARCH", true) == 0 || Operators.CompareString(CSCode, "ARCHW", true) == 0)
            {
                AddArch();
            }
            else if (Operators.CompareString(CSCode, "Post", true) == 0 || Operators.CompareString(CSCode, "WALLP", true) == 0 || Operators.CompareString(CSCode, "PilU", true) == 0 || Operators.CompareString(CSCode, "TILEP", true) == 0 || Operators.CompareString(CSCode, "BRICKP", true) == 0)
            {
                AddPost();
            }
            else if (Operators.CompareString(CSCode, "SLOPEC", true) == 0)
            {
                AddSlope();
            }
            else if (Operators.CompareString(CSCode, "CSHELF", true) == 0)
            {
                AddCornerShelf();
            }
            else if (Operators.CompareString(CSCode, "290 OE R", true) == 0 || Operators.CompareString(CSCode, "290 OE L", true) == 0 || Operators.CompareString(CSCode, "500 DU", true) == 0 || Operators.CompareString(CSCode, "300 OE DU", true) == 0 || Operators.CompareString(CSCode, "500 HLWR", true) == 0 || Operators.CompareString(CSCode, "BSC", true) == 0 || Operators.CompareString(CSCode, "150 SWR", true) == 0 || Operators.CompareString(CSCode, "300 SWR", true) == 0 || Operators.CompareString(CSCode, "900 OHWR", true) == 0)
            {
                AddOpenEnd();
            }
            else if (Operators.CompareString(CSCode, "500 TR", true) == 0 || Operators.CompareString(CSCode, "150 TS", true) == 0)
            {
                AddTraySpace();
            }
            else if (Operators.CompareString(CSCode, "600 BS", true) == 0)
            {
                AddBSink();
            }
            else if (Operators.CompareString(CSCode, "BED", true) == 0 || Operators.CompareString(CSCode, "DIVAN", true) == 0)
            {
                AddBed();
            }
            else if (Operators.CompareString(CSCode, "MIRROR", true) == 0 || Operators.CompareString(CSCode, "MIRROR3", true) == 0 || Operators.CompareString(CSCode, "CHEVAL", true) == 0)
            {
                AddMirror();
            }
            else if (Operators.CompareString(CSCode, "Stool", true) == 0)
            {
                AddStool();
            }
            else if (Operators.CompareString(CSCode, "Table", true) == 0 || Operators.CompareString(CSCode, "TableR", true) == 0)
            {
                AddTable();
            }
            else if (Operators.CompareString(CSCode, "DTL", true) == 0 || Operators.CompareString(CSCode, "DTR", true) == 0 || Operators.CompareString(CSCode, "DPDT", true) == 0)
            {
                AddDressingTable();
            }
            else if (Operators.CompareString(CSCode, "800 CE", true) == 0)
            {
                AddCanopy();
            }
            else if (Operators.CompareString(CSCode, "600 ICH", true) == 0 || Operators.CompareString(CSCode, "600 WCH", true) == 0)
            {
                AddChimney();
            }
            else if (Operators.CompareString(CSCode, "BATHTT", true) == 0)
            {
                AddBathTower();
            }
            else if (Operators.CompareString(CSCode, "BATHMH", true) == 0)
            {
                AddBathMidHt();
            }
            else if (Operators.CompareString(CSCode, "BATHDRM", true) == 0)
            {
                AddBathDresser();
            }
            else if (Operators.CompareString(CSCode, "500 BST", true) == 0)
            {
                AddBasinStand();
            }
            else if (Operators.CompareString(CSCode, "GRID WR", true) == 0)
            {
                AddGrid();
            }
            else if (Operators.CompareString(CSCode, "MantleTB", true) == 0 || Operators.CompareString(CSCode, "Mantle2DTB", true) == 0)
            {
                AddMantleTB();
            }
            else if (Operators.CompareString(CSCode, "Mantle2D", true) == 0)
            {
                AddMantle2D();
            }
            else if (Operators.CompareString(CSCode, "Mantle", true) == 0)
            {
                AddMantle();
            }
            else if (Operators.CompareString(CSCode, "TV", true) == 0)
            {
                AddTV();
            }
            else if (Operators.CompareString(CSCode, "Radio", true) == 0)
            {
                AddRadio();
            }
            else if (Operators.CompareString(CSCode, "BathMat", true) == 0)
            {
                AddTexturedObject();
            }
            else if (Operators.CompareString(CSCode, "PlainObject", true) == 0)
            {
                // A plain block over the unit's full size, using mColourIndex.
                Point3D[] bv = new Point3D[1];
                Point3D[] tv = new Point3D[1];
                GetBlock(ref bv, ref tv, 0.0f, 0.0f, mDatum, mU.Width, mU.Depth, mU.Height);
                AddObjectPlain(bv, tv, true, true, false, true, mColourIndex);
            }
            else if ((mU.Flags & ufAPPLIANCE) > 0) // \Electrical
            {
                AddAppliance();
            }
            else
                AddStandardUnit();

            // These extras are added after the body whichever builder ran; AddFrame checks its own
            // codes and returns for any others.
            if (Filler())
                AddFiller();
            if (Operators.CompareString(Code, "600 E", true) == 0)
            {
                AddExtractor();
            }

            if (Worktop)
                AddWorktop();

            if ((mU.Flags & ufMIDWAY) > 0) // \Midway
                AddMidway();

            if (cMan.InsetFrame(GetDoorStyleIndex())) // Add frame around fascia
                AddFrame();
        }


        void AddStandardUnit()
        {
            // Standard unit: a plinth or legs, a carcass over the carcass range, fascias using
            // Def.Reflections, and a corner post for \baseCorner files.
            int bot = this[true];
            int Top = this.Top;
            AddPlinth(mU.CornerPost());
            AddCarcass(bot, Top, true);
            AddFascias(bot, Top, Def.Reflections);
            if (Strings.Trim(mU.File1).ToUpper() == @"\baseCorner".ToUpper())
            {
                AddCornerPost();
            }
        }

        protected int PlinthHeight()
        {
            // Base units stand on the room plinth; other units hang a rail of lRailHeight
            // underneath them.
            if ((mU.Flags & ufBASEU) > 0)
            {
                return Room.PLHeight;
            }
            else
                return Room.lRailHeight;
        }

        // Does this unit require a filler strip at the top
        bool Filler()
        {
            // A filler is needed only for filler-flagged units, and only when the room has any of
            // its three robe filler options set.
            bool needsFiller = false;
            if ((mU.Flags & ufFILLER) > 0)
            {
                // \midairHung
                if ((Room.Flags & rfROBE_FILLU) > 0)
                { needsFiller = true; }
                if ((Room.Flags & rfROBE_FILLW) > 0)
                { needsFiller = true; }
                if ((Room.Flags & rfROBE_FULLHT) > 0)
                { needsFiller = true; }
            }

            return needsFiller;
        }

        public override void FileRead(CBinaryReader br)
        {
            // The read order is the file format: record, X, Y, datum, angle, then option flags.
            mU = br.ReadUnit(-1L);
            X = (float)br.ReadDouble();
            Y = (float)br.ReadDouble();
            // From format 8 onward the stored position is the unit centre, so half the width and
            // half the overall depth are subtracted to get the offset that X and Y hold.
            if (FileFormatVersion >= 8)
            {
                X = X - mU.Width / 2.0f;
                Y = Y - mU.OverallDepth() / 2.0f;
            }
            mDatum = br.ReadInt16();
            var a = br.ReadDouble();
            mOptionFlags = br.ReadInt32();
            // Resize rebuilds Points unturned, so the read angle is applied after it. Rotate adds
            // to unitOrientation, which is zero on a newly constructed unit.
            Resize();
            Rotate(a);
        }

        /// <summary>
        /// Rebuilds all plan geometry from the record: points, outlines, extra lines and hinge
        /// lines, then hob rings, the reference marker and the light position. All of these are
        /// local and unturned, which is why callers apply the angle with Rotate afterwards.
        /// </summary>
        protected virtual void Resize()
        {
            short W, D;
            W = mU.Width;
            D = mU.OverallDepth();
            centreX = W * 0.5f;
            centreY = D * 0.5f;
            var Sr = Def.SrPlans;
            var Separators = new[] { ' ', ',' };
            try
            {
                // Find any entry identifed by codename
                string S;
                {
                    // Skips lines until one equals mU.File1, ignoring case. Reaching the end first
                    // leads to the error thrown below.
                    while (true)
                    {
                        S = ReadLine(Sr);
                        if (S == null) // Unexpected EOF
                        {
                            throw new Exception();
                        }
                        else if (Operators.CompareString(S, mU.File1, true) == 0)
                        {
                            break;
                        }
                    }
                }

                int noOfPoints;
                // Each point line has four fields: the X and Y fractions and two offset symbols.
                // With Width 600, the line "0.5 1 0 DOORTH" gives X = 300 + 0 and Y = D + 20,
                // where D is the overall depth.
                noOfPoints = Conversions.ToInteger(ReadLine(Sr));
                Points = new PointF[(noOfPoints - 1) + 1];
                for (int j = 0; j <= noOfPoints - 1; j++)
                {
                    // The limit of 4 keeps any remaining text in the last field. Doubled
                    // separators produce empty fields, which fail conversion and end in the error
                    // below.
                    var sPoint = ReadLine(Sr).Split(Separators, 4);
                    var fX = Conversions.ToSingle(sPoint[0]);
                    var fY = Conversions.ToSingle(sPoint[1]);
                    var sXAdj = sPoint[2];
                    var sYAdj = sPoint[3];
                    Points[j].X = W * fX + GetAdj(sXAdj);
                    Points[j].Y = D * fY + GetAdj(sYAdj);
                    // For units with a depth change, points 2, 4 and 7 take ExtraDim as their
                    // depth and points 1, 5 and 6 take Depth, each plus its offset, replacing the
                    // proportional value.
                    if (mU.DepthChange()) /* Adjust shape if \NiceBend exists */
                    {
                        if (j == 2 | j == 4 | j == 7) /* Carcass Corners in front */
                        {
                            Points[j].Y = checked(mU.ExtraDim + GetAdj(sYAdj));
                        }
                        else if (j == 1 | j == 5 | j == 6) /* Carcass Corners At Rear */
                        {
                            Points[j].Y = checked(mU.Depth + GetAdj(sYAdj));
                        }
                    }
                }

                // Sections follow in a fixed order: outline, extra lines, hinges, then the
                // carcass, worktop, fascia and cornice outlines. Moving any read breaks every
                // section after it.
                ReadPoints(Sr, ref polyPoints);
                noExtraLines = Conversions.ToInteger(ReadLine(Sr));
                if (noExtraLines > 0)
                {
                    extraLines = new POINTAPI[(noExtraLines - 1) + 1];
                    for (int j = 0; j <= noExtraLines - 1; j++)
                    {
                        var sPoint = ReadLine(Sr).Split(Separators, 2);
                        extraLines[j].X = Conversions.ToInteger(sPoint[0]);
                        extraLines[j].Y = Conversions.ToInteger(sPoint[1]);
                    }
                }

                int hp = 0;
                // Hinge section: a count of hinges, then for each hinge a line count followed by
                // that many index pairs. hp tracks where the next hinge's lines start in
                // hingeLines.
                noOfHinges = Conversions.ToInteger(ReadLine(Sr));
                for (int j = 0; j <= noOfHinges - 1; j++)
                {
                    int hingeLineCount = Conversions.ToInteger(ReadLine(Sr));
                    startOfHingeLines[j] = hp;
                    for (int k = 0; k <= hingeLineCount - 1; k++)
                    {
                        var sPoint = ReadLine(Sr).Split(Separators, 2);
                        hingeLines[checked(hp + k)].X = Conversions.ToInteger(sPoint[0]);
                        hingeLines[checked(hp + k)].Y = Conversions.ToInteger(sPoint[1]);
                    }
                    hp = checked(hp + hingeLineCount);
                }

                ReadPoints(Sr, ref carcassPoints);
                ReadPoints(Sr, ref worktopPoints);
                ReadPoints(Sr, ref fasciaPoints);
                ReadPoints(Sr, ref cornicePoints);
            }
            catch (Exception)
            {
                // Any read or conversion failure, including running off the end, is reported as
                // one message naming the file; the inner exception is not kept.
                throw new Exception("Error while processing Plans.def : file = " + Strings.Trim(mU.File1));
            }
            finally
            {
                // The reader is closed on success and on failure alike.
                Sr.Close();
            }

            // These values depend on the record and are computed in local coordinates, before any
            // rotation.
            if (mU.Hob())
            {
                GetHobPoints();
            }

            if (mU.CornerPost())
            {
                GetRefPoint();
            }

            GetLightPosition();
        }
        /// <summary>
        /// Parse the Plan polygon points
        /// </summary>
        /// <param name="sr">File position must be at start of next item</param>
        /// <param name="Points">Array of points to store the polygon</param>
        void ReadPoints(StringReader sr, ref int[][] Points)
        {
            // Format: a count line, then one line of entries separated by single spaces, each
            // entry a hyphen-joined index list. For example, count 4 with "0 1 2-3 4" gives [0],
            // [1], [2, 3], [4]. A count of 0 reads no list line and yields an empty array.
            int noOfPoints;
            noOfPoints = Conversions.ToInteger(ReadLine(sr));
            Points = new int[(noOfPoints - 1) + 1][];
            if (noOfPoints > 0) // Read all the polygons
            {
                string entry = ReadLine(sr);
                char[] Separators = { ' ' };
                string[] ss = entry.Split(Separators);
                for (int j = 0; j <= noOfPoints - 1; j++)
                {
                    string s = ss[j];
                    Separators = new[] { '-' };
                    string[] stringitems = s.Split(Separators);
                    Points[j] = new int[checked(stringitems.Length - 1) + 1];
                    for (int k = 0; k <= checked(stringitems.Length - 1); k++)
                    {
                        Points[j][k] = Conversions.ToInteger(stringitems[k]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the next line that is neither blank nor starts with an apostrophe, cut off at
        /// its first apostrophe. Running out of lines throws, and Resize turns that into its file
        /// error.
        /// </summary>
        string ReadLine(StringReader sr)
        {
            string line;
            {
                while (true)
                {
                    line = sr.ReadLine();
                    if (line == null) // Unexpected EOF
                    {
                        throw new Exception();
                    }
                    else if (!(line.StartsWith("'") | line.Trim().Equals("")))
                    {
                        break;
                    }
                }
            }

            // Remove inline comments
            if (line.IndexOf("'") != -1)
            {
                // Trimming happens only here, so a line without an inline comment keeps its
                // surrounding spaces.
                line = line.Substring(0, line.IndexOf("'")).Trim();
            }

            return line;
        }

        /// <summary>
        /// Maps an offset symbol to a length, ignoring case. Symbols not listed here, including "0"
        /// and empty text, give 0. Several are fixed sums, for example FRAME+DOORTH = 50 + 20 = 70
        /// and DOORTH-SPLAY = 20 - 150 = -130.
        /// </summary>
        int GetAdj(string strAdj)
        {
            int adj = 0;
            if (Operators.CompareString(strAdj, "DEPTH+DOORTH", true) == 0)
            {
                adj = checked(mU.Depth + DOORTH);
            }
            else if (Operators.CompareString(strAdj, "DEPTH+POST", true) == 0)
            {
                adj = checked(mU.Depth + FRAME);
            }
            else if (Operators.CompareString(strAdj, "-DOORTH", true) == 0)
            {
                adj = -DOORTH;
            }
            else if (Operators.CompareString(strAdj, "DOORTH", true) == 0)
            {
                adj = DOORTH;
            }
            else if (Operators.CompareString(strAdj, "-DEPTH", true) == 0)
            {
                adj = checked((short)unchecked(-mU.Depth));
            }
            else if (Operators.CompareString(strAdj, "DEPTH", true) == 0)
            {
                adj = mU.Depth;
            }
            else if (Operators.CompareString(strAdj, "-DOORSIZE", true) == 0)
            {
                adj = checked((short)unchecked(-mU.ExtraDim));
            }
            else if (Operators.CompareString(strAdj, "DOORSIZE", true) == 0)
            {
                adj = mU.ExtraDim;
            }
            else if (Operators.CompareString(strAdj, "-SPLAY", true) == 0)
            {
                adj = -SPLAY;
            }
            else if (Operators.CompareString(strAdj, "SPLAY", true) == 0)
            {
                adj = SPLAY;
            }
            else if (Operators.CompareString(strAdj, "-FRAME", true) == 0)
            {
                adj = -FRAME;
            }
            else if (Operators.CompareString(strAdj, "FRAME", true) == 0)
            {
                adj = FRAME;
            }
            else if (Operators.CompareString(strAdj, "FRAME+DOORTH", true) == 0)
            {
                adj = 70;
            }
            else if (Operators.CompareString(strAdj, "-FRAME-DOORTH", true) == 0)
            {
                adj = -70;
            }
            else if (Operators.CompareString(strAdj, "WTOP", true) == 0)
            {
                // WTOP symbols use the room's worktop overhang, so outlines built from them change
                // when the overhang changes; ChangeOverhang reruns Resize for that reason.
                adj = Room.WorktopOverhang;
            }
            else if (Operators.CompareString(strAdj, "-WTOP", true) == 0)
            {
                adj = checked(-Room.WorktopOverhang);
            }
            else if (Operators.CompareString(strAdj, "WTOP-DOORTH", true) == 0)
            {
                adj = checked(Room.WorktopOverhang - DOORTH);
            }
            else if (Operators.CompareString(strAdj, "DEPTH+WTOP", true) == 0)
            {
                adj = checked(mU.Depth + Room.WorktopOverhang);
            }
            else if (Operators.CompareString(strAdj, "WTOP-SPLAY", true) == 0)
            {
                adj = checked(Room.WorktopOverhang - SPLAY);
            }
            else if (Operators.CompareString(strAdj, "DOORTH-SPLAY", true) == 0)
            {
                adj = -130;
            }
            else if (Operators.CompareString(strAdj, "BSW", true) == 0)
            {
                adj = 130;
            }
            else if (Operators.CompareString(strAdj, "BST", true) == 0)
            {
                adj = 40;
            }
            else if (Operators.CompareString(strAdj, "-BST", true) == 0)
            {
                adj = -40;
            }
            else if (Operators.CompareString(strAdj, "WTOP+DOORBOW", true) == 0)
            {
                adj = checked(Room.WorktopOverhang + FRAME);
            }

            else if (Operators.CompareString(strAdj, "DOORTH+DOORBOW", true) == 0)
            {
                adj = 70;
            }
            return adj;
        }

        public override void TranslateBy(float dx, float dy)
        {
            // Moves the unit by changing only the offset. Local points stay as they are, and the
            // design is not marked dirty here.
            X = X + dx;
            Y = Y + dy;
        }

        public override bool OnPoint(ref float X, ref float Y)
        {
            PointF[] bp;
            // Snaps to the first corner within SnapMan.Tolerance, choosing the carcass or outer
            // outline the same way OnEdge does; bezier control points are not candidates.
            if (Def.AlignCarcass)
            {
                bp = GetPoints(carcassPoints);
            }
            else
            {
                bp = GetPoints(polyPoints);
            }
            bool onPoint = false;
            int loopTo = Information.UBound(bp, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                if (WithinDistance(X, Y, bp[i].X, bp[i].Y, SnapMan.Tolerance))
                {
                    X = bp[i].X;
                    Y = bp[i].Y;
                    onPoint = true;
                    break;
                }
            }
            return onPoint;
        }

        public override bool InRectangle(RectangleF R)
        {
            PointF[] BP;
            // True only when every flattened outline point lies inside R; the worktop outline is
            // not considered.
            BP = GetBorderPoints(polyPoints);
            int loopTo = Information.UBound(BP, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                if (!R.Contains(BP[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool OnMe(float X, float Y, bool BBOnly = false)
        {
            // Tests against the flattened outline, so curved sides count. BBOnly does not change
            // the test.
            return PtInPolygon(X, Y, GetBorderPoints(polyPoints));
        }

        /// <summary>
        /// Gets a vertical slice for the outline
        /// </summary>
        /// <param name="bv"></param>
        /// <param name="tv"></param>
        void GetSlice(ref Point3D[] bv, ref Point3D[] tv)
        {
            // The outline in plan coordinates becomes X and Z of two matching rings. Heights stay
            // zero until SetSlice, and no Transform3D is needed because the points are already
            // turned and offset.
            PointF[] BP = GetBorderPoints(polyPoints);
            tv = new Point3D[Information.UBound(BP, 1) + 1];
            bv = new Point3D[Information.UBound(BP, 1) + 1];
            int loopTo = Information.UBound(BP, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                bv[i].X = BP[i].X;
                bv[i].Z = BP[i].Y;
                tv[i].X = bv[i].X;
                tv[i].Z = bv[i].Z;
            }
        }

        void GetSliceA(ref Point3D[] bv, ref Point3D[] tv, params int[] iP)
        {
            // Builds a ring from the given Points indices, in the order given, in plan
            // coordinates.
            tv = new Point3D[Information.UBound(iP, 1) + 1];
            bv = new Point3D[Information.UBound(iP, 1) + 1];
            int loopTo = Information.UBound(iP, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                bv[i].X = X + Points[iP[i]].X;
                bv[i].Z = Y + Points[iP[i]].Y;
                tv[i].X = bv[i].X;
                tv[i].Z = bv[i].Z;
            }
        }

        void GetSliceC(ref Point3D[] bv, ref Point3D[] tv)
        {
            PointF[] BP = GetBorderPoints(carcassPoints);
            tv = new Point3D[Information.UBound(BP, 1) + 1];
            bv = new Point3D[Information.UBound(BP, 1) + 1];
            int loopTo = Information.UBound(BP, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                bv[i].X = BP[i].X;
                bv[i].Z = BP[i].Y;
                tv[i].X = bv[i].X;
                tv[i].Z = bv[i].Z;
            }
        }

        void GetSliceP(ref Point3D[] bv, ref Point3D[] tv)
        {
            // Plinth and filler footprints: corner posts and the 900 MC unit use fixed index
            // lists, and other units use the carcass outline.
            if (Operators.CompareString(Strings.Trim(mU.File1), @"\CornerPost", true) == 0) // slightly different wall post points
            {
                GetSliceA(ref bv, ref tv, 7, 8, 1, 0, 5, 6);
            }
            else if (Operators.CompareString(Code, "900 MC", true) == 0) // slightly different Mondo points
            {
                GetSliceA(ref bv, ref tv, 0, 1, 2, 4, 5);
            }
            else
                GetSliceC(ref bv, ref tv);
        }

        void GetSliceW(ref Point3D[] bv, ref Point3D[] tv)
        {
            PointF[] BP = GetBorderPoints(worktopPoints);
            // Round tables fillet all four worktop corners with half the width as the radius, so a
            // square top becomes a circle.
            if (Operators.CompareString(Code, "TableR", true) == 0) // Circular tables!
            {
                float[] radii = { (float)(Width / 2.0), (float)(Width / 2.0), (float)(Width / 2.0), (float)(Width / 2.0) };
                PointF[] ptsOut = new PointF[4];
                BP = FilletPolygon(BP, radii, ref ptsOut);
            }

            tv = new Point3D[Information.UBound(BP, 1) + 1];
            bv = new Point3D[Information.UBound(BP, 1) + 1];
            int loopTo = Information.UBound(BP, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                bv[i].X = BP[i].X;
                bv[i].Z = BP[i].Y;
                tv[i].X = bv[i].X;
                tv[i].Z = bv[i].Z;
            }
        }

        bool GetSliceF(ref Point3D[] bv, ref Point3D[] tv, short index = 0)
        {
            // Fascia outlines are grouped four corners at a time. When index has no group, the
            // method returns false without touching bv and tv, which is how AddFascias detects a
            // second fascia.
            var fascias = SplitPoints(fasciaPoints);
            if (index > Information.UBound(fascias, 1))
            {
                return false;
            }
            PointF[] BP = GetBorderPoints(fascias[index]);
            tv = new Point3D[Information.UBound(BP, 1) + 1];
            bv = new Point3D[Information.UBound(BP, 1) + 1];
            int loopTo = Information.UBound(BP, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                bv[i].X = BP[i].X;
                bv[i].Z = BP[i].Y;
                tv[i].X = bv[i].X;
                tv[i].Z = bv[i].Z;
            }
            return true;
        }


        void SetSlice(ref Point3D[] bv, ref Point3D[] tv, int bot, int top)
        {
            // Puts the bottom ring at height bot and the top ring at height top; bv and tv must
            // have the same length.
            int loopTo = Information.UBound(bv, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                bv[i].Y = bot;
                tv[i].Y = top;
            }
        }

        /// <summary>
        /// Builds a box W by D at local (x1, z1), H tall from height y1, with corners filleted when
        /// R is positive. The corners run (x1, z1), (x1, z1 + D), (x1 + W, z1 + D), (x1 + W, z1),
        /// so bv[1] to bv[2] is the z1 + D side, which several builders use as the front face.
        /// </summary>
        void GetBlock(ref Point3D[] bv, ref Point3D[] tv, float x1, float z1, float y1, float W, float D, float H, float R = 0.0f)
        {
            PointF[] BP = new PointF[4];
            BP[0].X = x1;
            BP[0].Y = z1;
            BP[1].X = x1;
            BP[1].Y = z1 + D;
            BP[2].X = x1 + W;
            BP[2].Y = z1 + D;
            BP[3].X = x1 + W;
            BP[3].Y = z1;
            if (R > 0.0f)
            {
                float[] radii = { R, R, R, R };
                PointF[] ptsOut = new PointF[4];
                BP = FilletPolygon(BP, radii, ref ptsOut);
            }

            bv = new Point3D[Information.UBound(BP, 1) + 1];
            tv = new Point3D[Information.UBound(BP, 1) + 1];
            int loopTo = Information.UBound(BP, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                bv[i] = SetPoint(BP[i].X, y1, BP[i].Y);
            }
            // The bottom ring is transformed into plan coordinates first, and the top ring copies
            // its X and Z, so both rings match after rotation.
            Transform3D(ref bv, X, Y, unitOrientation, centreX, centreY);
            for (int j = 0; j <= loopTo; j++)
            {
                tv[j] = SetPoint(bv[j].X, y1 + H, bv[j].Z);
            }
        }

        void GetHobPoints()
        {
            // The ring count comes from the code. It is 4 by default, 5 for codes containing 5B or
            // 5P, and 6 for 6B or 6P, which is checked later and so wins. 1000 A gives 2 and 1100
            // RC gives 5. Border is the margin between each edge and the outer rings.
            var Border = 75;
            nHobRings = 4;

            if (Strings.InStr(mU.Code, "5B", CompareMethod.Text) > 0 | Strings.InStr(mU.Code, "5P", CompareMethod.Text) > 0)
            {
                nHobRings = 5;
            }

            if (Strings.InStr(mU.Code, "6B", CompareMethod.Text) > 0 | Strings.InStr(mU.Code, "6P", CompareMethod.Text) > 0)
            {
                nHobRings = 6;
            }

            if (Operators.CompareString(mU.Code, "1000 A", true) == 0)
            {
                nHobRings = 2;
            }
            if (Operators.CompareString(mU.Code, "1100 RC", true) == 0)
            {
                nHobRings = 5;
            }
            int rCX, rCY;
            switch (nHobRings - 2)
            {
                case 0:
                    {
                        // 2 Ring Hob
                        radHob = (int)Math.Round((double)MinValue((float)(mU.Width / 4.0), (float)(mU.Depth / 2.0), 175.0f));
                        sPoints = new PointF[2];
                        sPoints[0].X = (float)(mU.Width / 4);
                        sPoints[0].Y = (float)(mU.Depth / 2);
                        sPoints[1].X = (float)(checked(3 * mU.Width) / 4);
                        sPoints[1].Y = (float)(mU.Depth / 2);
                        break;
                    }


                case 1:
                    {
                        // 3 Ring Hob
                        break;
                    }


                case 2:
                    {
                        // 4 Ring Hob
                        rCX = checked(mU.Width - 3 * Border) / 4;
                        rCY = checked(mU.Depth - 3 * Border) / 4;
                        if (rCX > rCY) 
                        {
                            radHob = rCY;
                        }
                        else
                        {
                            radHob = rCX;
                        }

                        sPoints = new PointF[4];
                        break;
                    }


                case 3:
                    {
                        // 5 Ring Hob
                        rCX = checked(mU.Width - 2 * Border) / 6;
                        rCY = checked(mU.Depth - 3 * Border) / 4;
                        if (rCX > rCY)
                        {
                            radHob = rCY;
                        }
                        else
                            radHob = rCX;
                        sPoints = new PointF[5];
                        sPoints[4].X = (float)(mU.Width / 2);
                        sPoints[4].Y = (float)(mU.Depth / 2);
                        break;
                    }


                case 4:
                    {
                        // 6 Ring Hob
                        rCX = checked(mU.Width - 4 * Border) / 6;
                        rCY = checked(mU.Depth - 3 * Border) / 4;
                        if (rCX > rCY)
                        {
                            radHob = rCY;
                        }
                        else
                            radHob = rCX;
                        sPoints = new PointF[6];
                        sPoints[4].X = (float)(mU.Width / 2);
                        sPoints[4].Y = checked(radHob + Border);
                        sPoints[5].X = (float)(mU.Width / 2);
                        sPoints[5].Y = checked(mU.Depth - (radHob + Border));
                        break;
                    }
            }

            // For 4, 5 and 6 rings, the corner rings sit radHob + Border in from each edge.
            if (nHobRings >= 4)
            {
                sPoints[0].X = checked(radHob + Border);
                sPoints[0].Y = checked(radHob + Border);
                sPoints[1].X = checked(mU.Width - (radHob + Border));
                sPoints[1].Y = checked(radHob + Border);
                sPoints[2].X = checked(mU.Width - (radHob + Border));
                sPoints[2].Y = checked(mU.Depth - (radHob + Border));
                sPoints[3].X = checked(radHob + Border);
                sPoints[3].Y = checked(mU.Depth - (radHob + Border));
            }
        }

        // Add a stool
        void AddStool()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            // Four 50-square legs reaching Height - 20, with their tops shown.
            DrawLegs(FRAME, checked((short)unchecked(mU.Height - DOORTH)), true);
            checked
            {
                // A 75 thick block 6 in from each edge, starting 100 below the top. It is followed
                // by a 50 thick block 25 in from each edge at the very top, which AddObject draws
                // with the unit's Face graphics.
                GetBlock(ref bv, ref tv, 6.0f, 6.0f, (short)unchecked(mDatum + mU.Height) - 100, mU.Width - GLASSTH, mU.Depth - GLASSTH, 75.0f);
            }
            AddObjectPlain(bv, tv, true, true, true, true, colType.colBASE);
            checked
            {
                GetBlock(ref bv, ref tv, 25.0f, 25.0f, (short)unchecked(mDatum + mU.Height) - FRAME, mU.Width - FRAME, mU.Depth - FRAME, 50.0f);
            }
            AddObject(bv, tv, false);
        }

        // Add table unit
        void AddTable()
        {
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            // Legs are 75 square and Height - 40 tall, inset a fifth of the width for TableR and
            // 70 otherwise. Then comes a frame 80 in from each edge and 100 deep under the top,
            // and a 40 thick top. For a 1000 wide round table, the legs are inset 200, the frame
            // radius is 420 and the top radius is 500.
            DrawLegs(75, checked((short)unchecked(mU.Height - 40)), false, Conversions.ToShort(Interaction.IIf(Operators.CompareString(Code, "TableR", true) == 0, mU.Width / 5.0, 70)));
            checked
            {
                GetBlock(ref bv, ref tv, 80.0f, 80.0f, (short)unchecked(mDatum + mU.Height) - 140, mU.Width - 160, mU.Depth - 160, 100.0f, Conversions.ToSingle(Interaction.IIf(Operators.CompareString(Code, "TableR", true) == 0, (mU.Width - 160) / 2.0, 0)));
            }

            AddObjectPlain(bv, tv, true, true, true, true, colType.colBASE);
            GetBlock(ref bv, ref tv, 0.0f, 0.0f, checked((short)unchecked(mDatum + mU.Height) - 40), mU.Width, mU.Depth, 40.0f, Conversions.ToSingle(Interaction.IIf(Operators.CompareString(Code, "TableR", true) == 0, mU.Width / 2.0, 0)));
            AddObjectPlain(bv, tv, true, true, true, true, colType.colBASE);
        }

        // Add basin stand unit
        void AddBasinStand()
        {
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            checked
            {
                // Two 75 wide end slabs reaching 75 below the top, and a 75 thick top slab. A
                // glass shelf model 150 narrower than the unit is added at half height.
                GetBlock(ref bv, ref tv, mU.Width - 75, 0.0f, mDatum, 75.0f, mU.Depth, mU.Height - 75);
            }
            AddObjectPlain(bv, tv, !Worktop, true, false, false);
            GetBlock(ref bv, ref tv, 0.0f, 0.0f, mDatum, 75.0f, mU.Depth, checked(mU.Height - 75));
            AddObjectPlain(bv, tv, !Worktop, true, false, false);
            checked
            {
                GetBlock(ref bv, ref tv, 0.0f, 0.0f, (short)unchecked(mDatum + mU.Height) - 75, mU.Width, mU.Depth, 75.0f);
            }
            AddObjectPlain(bv, tv, true, true, true, true);
            CModel Mod = new CModel();
            checked
            {
                Mod.CreateAsSubModel(@"\GlassShelf", (short)(mU.Width - SPLAY), mU.Depth, GLASSTH, CentreUnitX, CentreUnitY, (short)unchecked(mDatum + (short)Math.Round(mU.Height / 2.0)), unitOrientation, -1L);
            }
        }


        // Add grid unit
        void AddGrid()
        {
            colType iCol = colType.colSTEEL;
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            CPolygon pgon = new CPolygon();
            GetBlock(ref bv, ref tv, 0.0f, 0.0f, mDatum, mU.Width, mU.Depth, mU.Height);
            pgon.Direction = 1;
            pgon.Shine = 3;
            // Only the top face is built, carrying the \GridWR graphic. Flag 1 sets neither the 4
            // bit nor the 8 bit, so the finish is applied untextured.
            pgon.Add4Points(tv[1], tv[2], tv[3], tv[0]);
            AddFace(pgon, iCol, 1, @"\GridWR", true);
        }


        // Add mirror  to 3D unit list
        void AddMirror()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            // First do frame
            int panels;
            // MIRROR3 has three framed panels, and other codes have one. Two feet with uprights
            // hold the panels: for one panel the feet sit at each end and the uprights reach half
            // the height, and for three they sit in the gaps beside the centre panel.
            if (Operators.CompareString(Code, "MIRROR3", true) == 0)
            {
                panels = 3;
            }
            else
                panels = 1;

            int rX, rY;
            if (panels == 1)
            {
                rX = 0;
                rY = checked((int)Math.Round(mU.Height / 2.0));
            }
            else
            {
                // For an 1100 wide MIRROR3, 3 × 1000 / 10 - 25 = 275, so the feet are at x = 275
                // and 725 and the 50 wide uprights at 300 and 750.
                rX = checked((int)Math.Round(3 * (mU.Width - 100) / 10.0) - 25);
                rY = checked(mU.Height - 88);
            }

            GetBlock(ref bv, ref tv, rX, 0.0f, mDatum, 100.0f, mU.Depth, 38.0f);

            AddObjectPlain(bv, tv, true, true);
            checked
            {
                GetBlock(ref bv, ref tv, rX + 25, mU.Depth / 2.0f - 50.0f, mDatum + 38, 50.0f, 100.0f, rY);
            }
            AddObjectPlain(bv, tv, true, true);

            // Second set
            rX = checked(mU.Width - rX - 100);
            GetBlock(ref bv, ref tv, rX, 0.0f, mDatum, 100.0f, mU.Depth, 38.0f);
            AddObjectPlain(bv, tv, true, true);
            checked
            {
                GetBlock(ref bv, ref tv, rX + 25, mU.Depth / 2.0f - 50.0f, mDatum + 38, 50.0f, 100.0f, rY);
            }
            AddObjectPlain(bv, tv, true, true);

            // Next frames
            int rF = 38;
            int rH;
            // Panel frames start above rH, which is 100 for CHEVAL and 50 otherwise, and are made
            // of 38-square sections.
            if (Operators.CompareString(Code, "CHEVAL", true) == 0)
            {
                rH = 100;
            }
            else
                rH = FRAME;

            int rDX = default;
            for (int i = 1, loopTo = panels; i <= loopTo; i++)
            {
                switch (i - 1)
                {
                    case 0:
                        {
                            if (panels == 1)
                            {
                                rX = 75;
                                rDX = checked(mU.Width - SPLAY);
                            }
                            else
                            {
                                // Centre panel of a triple mirror: 4/10 of Width - 100 wide,
                                // starting 50 past the first gap. For 1100 wide this gives 400
                                // wide at x = 350, and the side panels are 300 wide at x = 0 and
                                // 800 and 50 shorter.
                                rDX = checked((int)Math.Round(4 * (mU.Width - 100) / 10.0));
                                rX = checked((int)Math.Round(3 * (mU.Width - 100) / 10.0) + FRAME);
                            }

                            rY = checked(mU.Height - rH);
                            break;
                        }
                    case 1:
                        {
                            rX = 0;
                            rDX = checked((int)Math.Round(3 * (mU.Width - 100) / 10.0));
                            rY = checked(mU.Height - rH - FRAME);
                            break;
                        }

                    case 2:
                        {
                            rDX = checked((int)Math.Round(3 * (mU.Width - 100) / 10.0));
                            rX = checked(mU.Width - rDX);
                            rY = checked(mU.Height - rH - FRAME);
                            break;
                        }
                }

                // Get vertical pieces
                checked
                {
                    // Two uprights, a bottom rail and a top rail make each frame, and a 12 thick
                    // glass pane then fills it.
                    GetBlock(ref bv, ref tv, rX, mU.Depth / 2.0f - rF / 2.0f, mDatum + rH + rF, rF, rF, rY - 2 * rF);
                }

                AddObjectPlain(bv, tv, true, true);
                checked
                {
                    GetBlock(ref bv, ref tv, rX + rDX - rF, mU.Depth / 2.0f - rF / 2.0f, mDatum + rH + rF, rF, rF, rY - 2 * rF);
                }

                AddObjectPlain(bv, tv, true, true); // Get horizontal pieces

                GetBlock(ref bv, ref tv, rX, mU.Depth / 2.0f - rF / 2.0f, mDatum + rH, rDX, rF, rF);
                AddObjectPlain(bv, tv, true, true);

                GetBlock(ref bv, ref tv, rX, mU.Depth / 2.0f - rF / 2.0f, mDatum + rY + rH - rF, rDX, rF, rF);
                AddObjectPlain(bv, tv, true, true); // Get reflection is there is one!

                checked
                {
                    GetBlock(ref bv, ref tv, rX + rF, mU.Depth / 2.0f - 6.0f, mDatum + rH + rF, rDX - 2 * rF, 12.0f, rY - 2 * rF);
                }

                // The pane's z1 side gets the carcass finish, and its z1 + D side gets the \mirror
                // graphic with flag 1024.
                CreateFace(bv[3], bv[0], tv[0], tv[3], colType.colBASE, 4);
                CreateFace(bv[1], bv[2], tv[2], tv[1], colType.colWHITE, 1024, @"\mirror");
            }
        }

        /// <summary>
        /// Four D-square legs, H tall from the datum, each set Inset in from its corner; ShowTop
        /// controls whether their tops are drawn.
        /// </summary>
        void DrawLegs(short D, short H, bool ShowTop = false, short Inset = 0)
        {
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            GetBlock(ref bv, ref tv, Inset, Inset, mDatum, D, D, H);
            AddObjectPlain(bv, tv, ShowTop, true, false, true);
            checked
            {
                GetBlock(ref bv, ref tv, (short)unchecked(mU.Width - D) - Inset, Inset, mDatum, D, D, H);
            }
            AddObjectPlain(bv, tv, ShowTop, true, false, true);
            checked
            {
                GetBlock(ref bv, ref tv, (short)unchecked(mU.Width - D) - Inset, (short)unchecked(mU.Depth - D) - Inset, mDatum, D, D, H);
            }
            AddObjectPlain(bv, tv, ShowTop, true, false, true);
            checked
            {
                GetBlock(ref bv, ref tv, Inset, (short)unchecked(mU.Depth - D) - Inset, mDatum, D, D, H);
            }
            AddObjectPlain(bv, tv, ShowTop, true, false, true);
        }

        // Add dressing table unit
        void AddDressingTable()
        {
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            Point3D[] bv2 = new Point3D[1];
            Point3D[] tv2 = new Point3D[1];

            float W;
            // Number of drawer sets
            int Drws = 0;
            bool DrwR = false, DrwL = false;
            string strDTCode = Code;
            // DPDT has two pedestals. DTL gets only the pedestal at x = 0 (DrwR), and DTR only the
            // one at x = Width - W (DrwL).
            if (Operators.CompareString(strDTCode, "DPDT", true) == 0)
            {
                Drws = 2;
                DrwL = true;
                DrwR = true;
            }
            else if (Operators.CompareString(strDTCode, "DTL", true) == 0)
            {
                Drws = 1;
                DrwR = true;
            }
            else if (Operators.CompareString(strDTCode, "DTR", true) == 0)
            {
                Drws = 1;
                DrwL = true;
            }

            // Each pedestal is (Width - 550) / Drws wide, leaving 550 for the knee space; for a
            // 1350 wide DPDT that is 400 each.
            W = (float)(checked(mU.Width - 550) / (double)Drws);
            int H = Room.PLHeight; // Height of plinth
            GetBlock(ref bv, ref tv, 0.0f, 0.0f, mDatum, W, mU.Depth, H);
            GetBlock(ref bv2, ref tv2, mU.Width - W, 0.0f, mDatum, W, mU.Depth, H);
            // Legs go under the carcass corners shrunk by 30: corners 0 and 1 for the DrwR
            // pedestal, and 2 and 3 for the DrwL one. Without legs, a plinth block goes under each
            // pedestal instead.
            if (mU.ShowLegs())
            {
                PointF[] bp = GetPoints(carcassPoints);
                ShrinkPolygon(ref bp, 30);
                if (DrwR)
                {
                    Scene.AddLeg(bp[0].X, mDatum, bp[0].Y);
                    Scene.AddLeg(bp[1].X, mDatum, bp[1].Y);
                }

                if (DrwL)
                {
                    Scene.AddLeg(bp[2].X, mDatum, bp[2].Y);
                    Scene.AddLeg(bp[3].X, mDatum, bp[3].Y);
                }
            }
            else if (mU.ShowPlinth())
            {
                if (DrwR)
                {
                    AddObjectPlain(bv, tv, false, true, true, true, colType.colPLINTH);
                }

                if (DrwL)
                {
                    AddObjectPlain(bv2, tv2, false, true, true, true, colType.colPLINTH);
                }
            }

            H = checked(mU.Height - Room.PLHeight); // Height of drawer front shelves
            // Each pedestal body reuses its plinth footprint, raised to run from the plinth top to
            // the unit top, with a DOORTH-thick drawer front at z = Depth.
            if (DrwR)
            {
                checked
                {
                    SetSlice(ref bv, ref tv, mDatum + Room.PLHeight, (short)unchecked(mDatum + mU.Height));
                }
                AddObjectPlain(bv, tv, !Worktop, true, false, false);
                GetBlock(ref bv, ref tv, 0.0f, mU.Depth, checked(mDatum + Room.PLHeight), W, DOORTH, H);
                FaceBuilder.BuildFacia(bv, tv, GetFace(mU.Face1), GetDoorStyleIndex(), GetFinish(colType.colUDOOR), false, false);
            }

            if (DrwL)
            {
                checked
                {
                    SetSlice(ref bv2, ref tv2, mDatum + Room.PLHeight, (short)unchecked(mDatum + mU.Height));
                }
                AddObjectPlain(bv2, tv2, true, true, false, false);
                GetBlock(ref bv2, ref tv2, mU.Width - W, mU.Depth, checked(mDatum + Room.PLHeight), W, DOORTH, H);
                FaceBuilder.BuildFacia(bv2, tv2, GetFace(mU.Face1), GetDoorStyleIndex(), GetFinish(colType.colUDOOR), false, false);
            }

            // A single pedestal is balanced by a 25 wide end panel at the other end.
            if (Drws == 1) // Centre shelf
            {
                if (DrwR == true)
                {
                    GetBlock(ref bv, ref tv, checked(mU.Width - 25), 0.0f, mDatum, 25.0f, mU.Depth, mU.Height);
                }
                else
                    GetBlock(ref bv, ref tv, 0.0f, 0.0f, mDatum, 25.0f, mU.Depth, mU.Height);

                AddObjectPlain(bv, tv, !Worktop, true, false, false);
            }

            // A 100 high drawer spans the knee space under the top, reaching the other pedestal or
            // the end panel, and stops 25 short of z = Depth.
            H = checked((short)unchecked(mDatum + mU.Height) - 100); // Height of top shelf or drawer
            if (Drws == 2) // Drawer above drawer
            {
                GetBlock(ref bv, ref tv, W, 0.0f, H, mU.Width - W * 2.0f, checked(mU.Depth - 25), 100.0f);
            }
            else if (DrwR)
            {
                GetBlock(ref bv, ref tv, W, 0.0f, H, mU.Width - W - 25.0f, checked(mU.Depth - 25), 100.0f);
            }
            else
                GetBlock(ref bv, ref tv, 25.0f, 0.0f, H, mU.Width - W, checked(mU.Depth - 25), 100.0f);
            AddObjectPlain(bv, tv, !Worktop, true, false, false);
        }

        // Add BasketUnit unit
        void AddBasketUnit()
        {
            // Two baskets sit below the top drawer, or below 80 for a plain 500 WBU. For Height
            // 900, a 150 plinth and baskH 80, cHt = (900 - 150 - 80 - 150) / 2 = 260; the upper
            // basket tops out at 770 and the lower at 770 - 260 - 50 = 460, both measured above
            // the datum.
            int baskH = Operators.CompareString(Code, "500 WBU DL", true) == 0 ? TopDrawerHeight() : 80;
            int cHt = checked(mU.Height - Room.PLHeight - baskH - SPLAY) / 2;
            int cTop = checked((short)unchecked(mDatum + mU.Height) - baskH - FRAME);
            AddOpenEnd();
            AddBasket(cTop, cHt);
            cTop = checked(cTop - cHt - FRAME);
            AddBasket(cTop, cHt);
        }

        void AddTexturedObject()
        {
            var fC = new Point3D[1];
            var fTV = new Point3D[1];
            // The top and base use only the first four carcass points, so the carcass outline
            // needs at least four corners.
            GetSliceC(ref fC, ref fTV);
            SetSlice(ref fC, ref fTV, this[false], Top);

            // Build plane at top of ObjectC
            TFinish CurrFinish = mU.Finish;
            CurrFinish.Texture = mU.Face1;
            CurrFinish.SpacingY = 500;
            CurrFinish.SpacingX = 500;
            CPolygon currPgon = new CPolygon(fTV[0], fTV[1], fTV[2], fTV[3]);
            currPgon.Direction = 1;
            currPgon.Flags = 0x24;
            currPgon.SetFinish(CurrFinish, true, true);
            Scene.AddFace(currPgon, true);
            currPgon = null; // Build plane at base of ObjectC
            currPgon = new CPolygon(fC[0], fC[1], fC[2], fC[3]);
            currPgon.Direction = -1;
            currPgon.Flags = 0x24;
            currPgon.SetFinish(CurrFinish, true, true);
            Scene.AddFace(currPgon, true);
            currPgon = null; // Build planes on sides of ObjectC
            int nPoint = Information.UBound(fTV, 1);
            for (int nCurPoint = 0; nCurPoint <= nPoint; nCurPoint++)
            {
                int lNextPointNo;
                if (nCurPoint == nPoint)
                {
                    lNextPointNo = 0;
                }
                else
                {
                    lNextPointNo = checked(nCurPoint + 1);
                }

                currPgon = new CPolygon(fC[nCurPoint], fC[lNextPointNo], fTV[lNextPointNo], fTV[nCurPoint]);
                currPgon.Flags = 0x24;
                currPgon.SetFinish(CurrFinish, true, true);
                Scene.AddFace(currPgon, true);
                currPgon = null;
            }
        }

        // Add TV unit
        void AddTV()
        {
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            GetSliceC(ref bv, ref tv);
            SetSlice(ref bv, ref tv, this[false], Top);
            AddTop(tv, colType.colBLACK, true, "");
            AddBase(bv, colType.colBLACK, true, "");

            int nPoint = Information.UBound(tv, 1);
            for (int nCurPoint = 0; nCurPoint <= nPoint; nCurPoint++)
            {
                int lNextPointNo;
                if (nCurPoint == nPoint)
                {
                    lNextPointNo = 0;
                }
                else
                {
                    lNextPointNo = checked(nCurPoint + 1);
                }
                // Side 1 shows the Face1 graphic and the closing side shows Face2; the remaining
                // sides are plain black.
                if (nCurPoint == 1)
                {
                    CreateFace(bv[nCurPoint], bv[lNextPointNo], tv[lNextPointNo], tv[nCurPoint], colType.colWHITE, 0, Strings.Trim(mU.Face1));
                }
                else if (nCurPoint == nPoint)
                {
                    CreateFace(bv[nCurPoint], bv[lNextPointNo], tv[lNextPointNo], tv[nCurPoint], colType.colWHITE, 0, Strings.Trim(mU.Face2));
                }
                else
                {
                    CreateFace(bv[nCurPoint], bv[lNextPointNo], tv[lNextPointNo], tv[nCurPoint], colType.colBLACK);
                }
            }
        }

        // Add radio unit
        void AddRadio()
        {
            // Local variables
            Point3D[] fC = new Point3D[1];
            Point3D[] fTV = new Point3D[1];

            GetSliceC(ref fC, ref fTV);
            SetSlice(ref fC, ref fTV, this[false], Top);
            // A fixed beech texture repeated every 375; side 1 instead shows the Face1 graphic on
            // white.
            TFinish CurrFinish = default(TFinish);
            CurrFinish.Colour = Information.RGB(249, 217, 154); // Beech colour
            CurrFinish.Texture = @"\beech";
            CurrFinish.SpacingY = 375;
            CurrFinish.SpacingX = 375;

            // Build plane at top of ObjectC
            CPolygon currPgon = new CPolygon(fTV[0], fTV[1], fTV[2], fTV[3]);
            currPgon.Direction = 1;
            currPgon.Flags = 0x24;
            currPgon.SetFinish(CurrFinish, true, true);
            Scene.AddFace(currPgon, true);
            currPgon = null; // Build plane at base of ObjectC
            currPgon = new CPolygon(fC[0], fC[1], fC[2], fC[3]);
            currPgon.Direction = -1;
            currPgon.Flags = 0x24;
            currPgon.SetFinish(CurrFinish, true, true);
            Scene.AddFace(currPgon, true);
            currPgon = null; // Build planes on sides of ObjectC
            int nPoint = Information.UBound(fTV, 1);
            for (int nCurPoint = 0; nCurPoint <= nPoint; nCurPoint++)
            {
                int lNextPointNo;
                if (nCurPoint == nPoint)
                {
                    lNextPointNo = 0;
                }
                else
                {
                    lNextPointNo = checked(nCurPoint + 1);
                }

                currPgon = new CPolygon(fC[nCurPoint], fC[lNextPointNo], fTV[lNextPointNo], fTV[nCurPoint]);
                if (nCurPoint == 1)
                {
                    currPgon.SetFinish(colType.colWHITE, false, true);
                    currPgon.Graphic = mU.Face1;
                }
                else
                {
                    currPgon.Flags = 0x24;
                    currPgon.SetFinish(CurrFinish, true, true);
                }
                Scene.AddFace(currPgon, true);
                currPgon = null;
            }
        }

        // Add Basket unit
        void AddBasket(int top, int ht)
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            // Baskets lower than FRAME (50) are skipped. Each basket is a body 50 in from the
            // edges plus a 30 thick wicker rim 50 below the basket top.
            if (ht < FRAME)
                return;
            checked
            {
                GetBlock(ref bv, ref tv, 50.0f, 50.0f, top - ht, mU.Width - 100, mU.Depth - 100, ht);
            }
            AddObject(bv, tv, true);
            checked
            {
                GetBlock(ref bv, ref tv, 25.0f, 25.0f, top - FRAME, mU.Width - FRAME, mU.Depth - 25, 30.0f);
            }
            AddObjectPlain(bv, tv, true, true, false, true, colType.colWICKER);
        }

        // Add post unit
        void AddPost()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            GetSlice(ref bv, ref tv);
            SetSlice(ref bv, ref tv, this[false], Top);
            // The post fills its outline from bottom to top, and the code chooses a door-style
            // facia, wall, tile, brick or carcass finish.
            if (Operators.CompareString(Code, "PilU", true) == 0)
            {
                FaceBuilder.BuildFacia(bv, tv, Strings.Trim(mU.Face1), GetDoorStyleIndex(), GetFinish(colType.colUDOOR), false, false);
            }
            else if (Operators.CompareString(Code, "WALLP", true) == 0)
            {
                AddObjectPlain(bv, tv, true, true, false, false, colType.colWALL);
            }
            else if (Operators.CompareString(Code, "TILEP", true) == 0 | Operators.CompareString(Code, "TILERP", true) == 0 | Operators.CompareString(Code, "TILEBP", true) == 0)
            {
                AddObjectPlain(bv, tv, true, true, false, true, colType.colTILE);
            }
            else if (Operators.CompareString(Code, "BRICKP", true) == 0)
            {
                AddObjectPlain(bv, tv, true, true, false, false, colType.colBRICK);
            }
            else
                AddObjectPlain(bv, tv, true, true, false, true, colType.colBASE);
        }

        void AddSlope()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            // Built downward from the datum, which GetInitialDatum sets to the room height.
            // Bottom-ring points 1 and 2 are then lifted to datum - ExtraDim to give a sloped
            // underside. With datum 2400, Height 600 and ExtraDim 200, the bottom runs from 1800
            // up to about 2200.
            GetSlice(ref bv, ref tv);
            SetSlice(ref bv, ref tv, checked((short)unchecked(mDatum - mU.Height)), mDatum);
            bv[1].Y = checked((short)unchecked(mDatum - mU.ExtraDim)) - 0.1f;
            bv[2].Y = checked((short)unchecked(mDatum - mU.ExtraDim)) - 0.1f;
            AddObjectPlain(bv, tv, true, true, false, false, colType.colWALL);
        }

        void AddFiller()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            // Fills from the unit top up to the room height, and adds nothing when the top is
            // above the room. No base face is added, and the texture is rotated for full-height
            // robes.
            if (Top > Room.Height)
                return;
            colType iCol;
            if ((Room.Flags & rfROBE_FILLW) > 0) // \WallMid
            {
                iCol = colType.colWALL;
            }
            else
                iCol = colType.colBASE;
            GetSliceP(ref bv, ref tv);
            SetSlice(ref bv, ref tv, Top, checked((int)Math.Round(Room.Height)));
            AddTop(tv, iCol, false);
            AddSides(bv, tv, iCol, (Room.Flags & rfROBE_FULLHT) > 0);
        }

        // Add arch or wall arch
        void AddArch()
        {
            // Arch or wall arch. Thirteen points trace half the soffit, twelve more mirror them,
            // and twenty-five repeat them in reverse at z = Depth, giving 50 points in all (0 to
            // 49).
            int nP = 49; // Index to end of archway
            Point3D[] bv = new Point3D[nP + 1];
            Point3D[] tv = new Point3D[nP + 1];
            colType iCol;
            if (Operators.CompareString(mU.Code, "ARCHW", true) == 0)
            {
                iCol = colType.colWALL;
            }
            else
                iCol = colType.colRAIL;

            // The opening runs from the corner at datum - Height up to mid-width 25 below the
            // datum, with the rise capped at half the width.
            Point3D rs = SetPoint(0.0f, checked((short)unchecked(mDatum - mU.Height)), 0.0f); // Start of opening
            Point3D re = SetPoint(mU.Width / 2.0f, checked(mDatum - 25), 0.0f); // End of opening equals top
            if (re.Y - rs.Y > mU.Width / 2.0)
                re.Y = rs.Y + mU.Width / 2.0f; // Overheight arch
            // Fits a circle through rs and re whose centre lies directly below re: rAlpha is the
            // chord's angle from vertical, and the radius is rA / (2 cos rAlpha). With Width 1000
            // and the rise capped at 500, rA = 707, rAlpha = 45 degrees, rR = 500 and rBeta = 0,
            // so the soffit is a semicircle.
            float rA = Distance3D(rs, re); // Distance from startpoint to endpoint
            double rAlpha = ArcSin((re.X - rs.X) / rA);
            float rR = rA / (float)(2.0 * Math.Cos(rAlpha));
            float aO = re.X;
            float aP = re.Y - rR;
            double rBeta = 2.0 * rAlpha - Math.PI / 2.0;
            // Steps the angle from rBeta to pi/2 in 12 equal steps; the loop bound is GLASSTH,
            // which is 12. It runs from rs at j = 0 to the crown at j = 12.
            for (int j = 0; j <= GLASSTH; j++) // Get outside surface for first half
            {
                rAlpha = rBeta + j * (Math.PI / 2.0 - rBeta) / 12.0;
                bv[j] = SetPoint((float)(aO - rR * Math.Cos(rAlpha)), (float)(aP + rR * Math.Sin(rAlpha)), 0.0f);
            }

            // Points 13 to 24 mirror points 11 down to 0 across the width.
            for (int j = 13; j <= 24; j++) // Reflect about centre
            {
                bv[j] = bv[checked(24 - j)];
                bv[j].X = mU.Width - bv[j].X;
            }

            // Points 25 to 49 repeat points 24 down to 0 at z = Depth, so point nP - j is the back
            // twin of front point j.
            for (int j = 25; j <= nP; j++) // Create back edge
            {
                bv[j] = bv[checked(nP - j)];
                bv[j].Z = mU.Depth;
            }

            Transform3D(ref bv, X, Y, unitOrientation, centreX, centreY);
            // tv lies straight above each soffit point, at the datum.
            for (int j = 0; j <= nP; j++)
            {
                tv[j] = bv[j];
                tv[j].Y = mDatum;
            }

            // Vertical faces between the soffit and the datum run all round the ring, including
            // the closing edge, and form the front, back and ends.
            for (int j = 0; j <= nP; j++)
            {
                int k;
                if (j == nP)
                {
                    k = 0;
                }
                else
                    k = checked(j + 1);
                CreateFace(tv[j], tv[k], bv[k], bv[j], iCol, 4);
            }

            // Each strip joins front points j and j + 1 with their back twins: tv gives the top
            // surface and bv the soffit.
            for (int j = 0; j <= 23; j++)
            {
                checked
                {
                    CreateFace(tv[j], tv[nP - j], tv[nP - j - 1], tv[j + 1], iCol);
                    CreateFace(bv[j], bv[j + 1], bv[nP - j - 1], bv[nP - j], iCol);
                }
            }
        }

        /// <summary>
        /// Gets the point indices of a polygon, using the middle point of bezier segments when included
        /// </summary>
        int[] FlattenPoints(int[][] points, bool includeBezier = false)
        {
            // A corner entry contributes its only index. With includeBezier, a run contributes its
            // middle index, for example index 1 of a three-index run. When nothing qualifies, the
            // result is the initial one-element array holding 0.
            int count = 0;
            int[] result = new int[1];
            foreach (int[] item in points)
            {
                if (item.Length == 1 | includeBezier)
                {
                    result = (int[])Utils.CopyArray(result, new int[checked(count + 1)]);
                    result[count] = item[item.Length / 2];
                    count = checked(count + 1);
                }
            }
            return result;
        }

        /// <summary>
        /// Splits a polygon list into groups, each holding the given number of corner points
        /// </summary>
        int[][][] SplitPoints(int[][] points, int itemsPerItem = 4)
        {
            // A new group starts before the next entry once itemsPerItem corners have been
            // collected, so a bezier run straight after a group's fourth corner goes into the next
            // group. Eight corner entries give two groups of four, and an empty list gives one
            // group that is null.
            int group = 0;
            int index = 0;
            int corners = 0;
            int[][][] result = new int[1][][];
            foreach (int[] item in points)
            {
                if (corners == itemsPerItem)
                {
                    corners = 0;
                    group = checked(group + 1);
                    index = 0;
                    result = (int[][][])Utils.CopyArray(result, new int[checked(group + 1)][][]);
                }
                result[group] = (int[][])Utils.CopyArray(result[group], new int[checked(index + 1)][]);
                result[group][index] = item;
                index = checked(index + 1);
                if (item.Length == 1)
                    corners = checked(corners + 1);
            }
            return result;
        }

        string GetFace(string FaceName)
        {
            // Applies only to records with bit 1024 set. It adds a suffix for the first matching
            // flag among ufMIRROR, ufMIRRORF, ufGLASS and ufGLASS8, keeping any trailing star at
            // the end; for example "Door*" with ufGLASS becomes "DoorGH$*".
            string face = Strings.Trim(FaceName);
            bool starred = false;
            if ((mU.Flags & 1024) != 0)
            {
                if (Operators.CompareString(Strings.Right(face, 1), "*", true) == 0)
                {
                    starred = true;
                    face = Strings.Left(face, checked(Strings.Len(face) - 1));
                }

                if ((mU.Flags & ufMIRROR) > 0)
                {
                    face = face + "MH$";
                }
                else if ((mU.Flags & ufMIRRORF) > 0)
                {
                    face = face + "MF$";
                }
                else if ((mU.Flags & ufGLASS) > 0)
                {
                    face = face + "GH$";
                }
                else if ((mU.Flags & ufGLASS8) > 0)
                {
                    face = face + "G8$";
                }

                if (starred)
                    face = face + "*";
            }
            return face;
        }

        void AddObject(Point3D[] bv, Point3D[] tv, bool ShowBase)
        {
            // Beds, divans and stools take the appliance colour, with Face2 on top and Face1 on
            // every side. Wicker baskets take fixed wicker graphics, and other codes get the
            // default colour with no graphics.
            colType iCol = default;
            string topGraphic = "";
            string sideGraphic = "";
            string objCode = Code;
            if (Operators.CompareString(objCode, "BED", true) == 0 || Operators.CompareString(objCode, "DIVAN", true) == 0 || Operators.CompareString(objCode, "Stool", true) == 0)
            {
                iCol = colType.colAPP;
                topGraphic = Strings.Trim(mU.Face2);
                sideGraphic = Strings.Trim(mU.Face1);
            }
            else if (Operators.CompareString(objCode, "500 WBU", true) == 0 || Operators.CompareString(objCode, "500 WBU DL", true) == 0)
            {
                iCol = colType.colWICKER;
                topGraphic = @"\wickertop";
                sideGraphic = @"\wicker";
            }

            AddTop(tv, iCol, false, topGraphic);
            if (ShowBase)
                AddBase(bv, iCol, true, "");
            AddSides(bv, tv, iCol, false, false, sideGraphic, true);
        }

        // Add midway panel below unit
        void AddMidway()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            // A band 200 deep directly under the unit bottom on the carcass outline; no top face
            // is added.
            int Bott = this[false];
            GetSliceC(ref bv, ref tv);
            SetSlice(ref bv, ref tv, checked(Bott - 200), Bott);
            AddBase(bv, colType.colBASE, true, "");
            AddSides(bv, tv, colType.colBASE, false, true, @"\midway", false);
        }

        protected TFinish GetFinish(colType iCol)
        {
            // Record finishes replace the colour manager's finish only when the matching override
            // flag is set: steel for chimney hoods, rail for ARCH, the carcass-type colours in
            // general, and FinishF for doors.
            switch (iCol)
            {
                case colType.colSTEEL:
                    if (mU.ChimneyHood() && (mU.Flags & ufOVERRIDE_FINISH) > 0)
                        return mU.Finish;
                    break;
                case colType.colRAIL:
                    if (Operators.CompareString(mU.Code, "ARCH", true) == 0 && (mU.Flags & ufOVERRIDE_FINISH) > 0)
                        return mU.Finish;
                    break;
                case colType.colBASE:
                case colType.colBRICK:
                case colType.colWALL:
                case colType.colTILE:
                case colType.colBOARD:
                case colType.colSOCKETS:
                case colType.colRADIATOR:
                    if ((mU.Flags & ufOVERRIDE_FINISH) > 0)
                        return mU.Finish;
                    break;
                case colType.colUDOOR:
                    if ((mU.Flags & ufOVERRIDE_FASCIA) > 0)
                        return mU.FinishF;
                    break;
            }
            return cMan.get_Finish(iCol);
        }

        protected short GetDoorStyleIndex()
        {
            // Codes containing BF or starting with TG get -1, and both tests are case-sensitive.
            // Otherwise the record's style is used when the fascia override is set, and the colour
            // manager's style when it is not.
            if (Code.Contains("BF") | Code.StartsWith("TG"))
                return -1;
            if ((mU.Flags & ufOVERRIDE_FASCIA) > 0)
                return mU.DoorStyleIndex;
            return cMan.DoorStyleIndex;
        }

        protected void CreateFace(Point3D v1, Point3D v2, Point3D v3, Point3D v4, colType colType, short Flags = 0, string Graphic = "")
        {
            // Flag 4 or flag 8 asks for a textured finish. A finish whose Rotated is 2 adds bit
            // 32, the same bit AddSides sets for a rotated texture. Steel and tile faces get shine
            // 3.
            bool textured = (Flags & 4) > 0 | (Flags & 8) > 0;
            CPolygon pgon = new CPolygon(v1, v2, v3, v4);
            pgon.SetFinish(GetFinish(colType), textured, true);
            TFinish finish = GetFinish(colType);
            if (finish.Rotated == 2)
                Flags = (short)(Flags | 32);
            pgon.Graphic = Graphic;
            pgon.Flags = Flags;
            if (colType == colType.colSTEEL | colType == colType.colTILE)
                pgon.Shine = 3;
            Scene.AddFace(pgon, true);
        }

        protected void AddFace(CPolygon pgon, colType colType, short Flags = 0, string Graphic = "", bool DisableReflection = true)
        {
            // The flags are ORed into whatever the polygon already has, so a flag the caller set
            // beforehand, such as the splashback's 1, survives.
            TFinish finish = GetFinish(colType);
            if (finish.Rotated == 2)
                Flags = (short)(Flags | 32);
            bool textured = (Flags & 4) > 0 | (Flags & 8) > 0;
            pgon.SetFinish(GetFinish(colType), textured, DisableReflection);
            pgon.Graphic = Graphic;
            pgon.Flags = (short)(pgon.Flags | Flags);
            Scene.AddFace(pgon, true);
        }

        void AddTop(Point3D[] tv, colType colType = colType.colBASE, bool TextureTop = true, string Graphic = "")
        {
            // Vertices are added in ring order with Direction 1; AddBase adds them in reverse with
            // Direction -1, so the two faces wind opposite ways.
            CPolygon pgon = new CPolygon();
            pgon.Direction = 1;
            int loopTo = Information.UBound(tv, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                pgon.AddPointV(tv[i]);
            }

            short flags = 0;
            if (TextureTop)
            {
                flags = 4;
                pgon.TextureRotation = TextureRotation(colType);
            }

            // Tile tops use flag 8 in place of 4, so tile texturing applies even when TextureTop
            // is off.
            if (colType == colType.colTILE)
            {
                pgon.Shine = 3;
                pgon.TileTop = true;
                flags = 8;
            }

            // ChoppingB and ShowerBoard tops also carry bit 256.
            if (Operators.CompareString(Code, "ChoppingB", true) == 0 | Operators.CompareString(Code, "ShowerBoard", true) == 0)
                flags = (short)(flags | 256);

            if (Operators.CompareString(Code, "Table", true) == 0)
                pgon.Shine = 3;

            AddFace(pgon, colType, flags, Graphic, true);
        }

        protected void AddBase(Point3D[] bv, colType colType = colType.colBASE, bool TextureBottom = true, string Graphic = "")
        {
            CPolygon pgon = new CPolygon();
            pgon.Direction = -1;
            for (int i = Information.UBound(bv, 1); i >= 0; i--)
            {
                pgon.AddPointV(bv[i]);
            }

            short flags = 0;
            if (TextureBottom)
            {
                flags = 4;
                pgon.TextureRotation = TextureRotation(colType);
            }

            AddFace(pgon, colType, flags, Graphic, true);
        }

        protected void AddSides(Point3D[] bv, Point3D[] tv, colType ColorIndex = colType.colBASE, bool RotateTexture = false, bool TextureSides = true, string Graphic = "", bool GraphicOnAllSides = false)
        {
            // When textured, tile and brick sides use flag 8 and other sides flag 4. Bit 32 is
            // added for a rotated texture or for a finish with Rotated 2.
            short flags = 0;
            if (TextureSides)
            {
                if (ColorIndex == colType.colTILE | ColorIndex == colType.colBRICK)
                    flags = 8;
                else
                    flags = 4;
            }

            TFinish finish = GetFinish(ColorIndex);
            if (RotateTexture | finish.Rotated == 2)
                flags = (short)(flags | 32);

            // Side k joins ring points k and k + 1, with the last side closing back to 0. The
            // graphic goes only on side nPoint - 2 unless GraphicOnAllSides is set; with four
            // points that is side 2, from point 2 to point 3.
            int nPoint = Information.UBound(tv, 1);
            for (int nCurPoint = 0; nCurPoint <= nPoint; nCurPoint++)
            {
                string sideGraphic;
                if (GraphicOnAllSides)
                {
                    sideGraphic = Graphic;
                }
                else if (nCurPoint == checked(nPoint - 2))
                {
                    sideGraphic = Graphic;
                }
                else
                    sideGraphic = "";

                // For tiles, bit 16 is set from side 2 onward and stays set for the remaining
                // sides, because flags is not reset.
                if (ColorIndex == colType.colTILE && nCurPoint >= 2)
                    flags = (short)(flags | 16);

                int lNextPointNo;
                if (nCurPoint == nPoint)
                {
                    lNextPointNo = 0;
                }
                else
                    lNextPointNo = checked(nCurPoint + 1);

                CreateFace(bv[nCurPoint], bv[lNextPointNo], tv[lNextPointNo], tv[nCurPoint], ColorIndex, flags, sideGraphic);
            }
        }

        void AddPlinth(bool ShowTop = false)
        {
            // Legs take priority over a plinth, and units with neither get nothing.
            if (mU.ShowLegs())
            {
                AddLegs();
            }
            else if (mU.ShowPlinth())
            {
                Point3D[] bv = new Point3D[1];
                Point3D[] tv = new Point3D[1];
                int bot, top;
                colType iCol;
                // Base units get a plinth from the datum up PLHeight. Other units get a rail just
                // under the carcass, from Top - Height - lRailHeight up lRailHeight; for Top 2100,
                // Height 720 and a 30 rail, that is 1350 to 1380.
                if ((mU.Flags & ufBASEU) > 0)
                {
                    bot = mDatum;
                    top = checked(mDatum + Room.PLHeight);
                    iCol = colType.colPLINTH;
                }
                else
                {
                    bot = checked(Top - mU.Height - Room.lRailHeight);
                    top = checked(bot + Room.lRailHeight);
                    iCol = colType.colRAIL;
                }

                GetSliceP(ref bv, ref tv);
                SetSlice(ref bv, ref tv, bot, top);
                AddObjectPlain(bv, tv, ShowTop, true, true, true, iCol);
            }
        }

        protected void AddLegs()
        {
            // Units under 150 in width or depth get no legs.
            if (mU.Depth < SPLAY | mU.Width < SPLAY)
                return;
            PointF[] bp = GetPoints(carcassPoints);
            // Each of these tests removes corner 2 of the corners that remain.
            if (mU.BlindCorner())
                RemovePoint(ref bp, 2);
            if (Strings.InStr(Code, "290 OE", CompareMethod.Text) > 0)
                RemovePoint(ref bp, 2);
            // Legs sit 30 inside the carcass corners. Units wider than 600 that are not square
            // corners also get a leg at the centre.
            ShrinkPolygon(ref bp, 30);
            int loopTo = Information.UBound(bp, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                Scene.AddLeg(bp[i].X, mDatum, bp[i].Y);
            }

            if (mU.Width > 600 && !mU.SquareCorner())
                Scene.AddLeg(CentreUnitX, mDatum, CentreUnitY);
        }

        void AddCarcass(int bot, int top, bool TextureTop = false)
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            colType iCol;
            // The colour picks apply in order, so a later match wins: door colour for corner
            // posts, board for ChoppingB and ShowerBoard, and the radiator and socket colours for
            // codes starting with those words.
            if (mU.CornerPost())
            {
                iCol = colType.colUDOOR;
            }
            else
                iCol = colType.colBASE;

            if (Operators.CompareString(mU.Code, "ChoppingB", true) == 0 | Operators.CompareString(mU.Code, "ShowerBoard", true) == 0)
                iCol = colType.colBOARD;
            if (mU.Code.StartsWith("Radiator"))
                iCol = colType.colRADIATOR;
            if (mU.Code.StartsWith("Socket"))
                iCol = colType.colSOCKETS;

            GetSliceC(ref bv, ref tv);
            SetSlice(ref bv, ref tv, bot, top);
            // Only ChoppingB, ShowerBoard and an empty code put Face1 on the top face.
            if (Operators.CompareString(mU.Code, "ChoppingB", true) == 0 | Operators.CompareString(mU.Code, "ShowerBoard", true) == 0 | Operators.CompareString(mU.Code, "", true) == 0)
            {
                AddTop(tv, iCol, TextureTop, Strings.Trim(mU.Face1));
            }
            else
                AddTop(tv, iCol, TextureTop, "");

            AddBase(bv, iCol, true, "");
            // An exact Radiator code shows Face2 on every side. Units without fascias, other than
            // the boards, show Face1 on one side, and the rest have plain sides.
            if (Operators.CompareString(mU.Code, "Radiator", true) == 0)
            {
                AddSides(bv, tv, iCol, false, true, Strings.Trim(mU.Face2), true);
            }
            else if (fasciaPoints.Length == 0 & !(Operators.CompareString(mU.Code, "ChoppingB", true) == 0) & !(Operators.CompareString(mU.Code, "ShowerBoard", true) == 0))
            {
                AddSides(bv, tv, iCol, false, true, Strings.Trim(mU.Face1), false);
            }
            else
                AddSides(bv, tv, iCol, false, true, "", false);
        }

        void AddFascias(int bot, int top, bool ShowReflections = false)
        {
            // Nothing is added when there are no fascia outlines. The first fascia uses Face1, and
            // a second group, when present, uses Face2.
            if (fasciaPoints.Length == 0)
                return;
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            GetSliceF(ref bv, ref tv, 0);
            SetSlice(ref bv, ref tv, bot, top);
            FaceBuilder.BuildFacia(bv, tv, GetFace(mU.Face1), GetDoorStyleIndex(), GetFinish(colType.colUDOOR), HandDoor, ShowReflections);
            if (GetSliceF(ref bv, ref tv, 1))
            {
                SetSlice(ref bv, ref tv, bot, top);
                FaceBuilder.BuildFacia(bv, tv, GetFace(mU.Face2), GetDoorStyleIndex(), GetFinish(colType.colUDOOR), HandDoor, ShowReflections);
            }
        }

        // Add an appliance model
        void AddAppliance()
        {
            string model;
            string appCode = Code;
            // Oven and hob codes take their model from Face2. Other codes use Face1, with an H
            // suffix when the hand is swapped.
            if (Operators.CompareString(appCode, "600 SO", true) == 0 || Operators.CompareString(appCode, "C4B", true) == 0 || Operators.CompareString(appCode, "C5B", true) == 0 || Operators.CompareString(appCode, "C6B", true) == 0 || Operators.CompareString(appCode, "C4P", true) == 0 || Operators.CompareString(appCode, "C5P", true) == 0 || Operators.CompareString(appCode, "C6P", true) == 0)
            {
                model = Strings.Trim(mU.Face2);
            }
            else if (HandDoor)
            {
                model = Strings.Trim(mU.Face1) + "H";
            }
            else
                model = mU.Face1;

            CModel Md = new CModel();
            // The model takes the record's colour only when the finish override flag is set; -1 is
            // passed otherwise.
            if ((mU.Flags & ufOVERRIDE_FINISH) > 0)
            {
                Md.CreateAsSubModel(model, mU.Width, mU.Depth, mU.Height, CentreUnitX, CentreUnitY, mDatum, unitOrientation, mU.Finish.Colour);
            }
            else
                Md.CreateAsSubModel(model, mU.Width, mU.Depth, mU.Height, CentreUnitX, CentreUnitY, mDatum, unitOrientation, -1L);

            if ((mU.Flags & ufSPLASHBACK) > 0)
                AddSplashBack();
        }

        void AddSplashBack()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            // Only hobs get a splashback: a single steel face rising ExtraDim from the unit top,
            // between outline points 0 and 3.
            if (!mU.Hob())
                return;
            GetSlice(ref bv, ref tv);
            short unitTop = checked((short)(mDatum + mU.Height));
            SetSlice(ref bv, ref tv, unitTop, checked((short)(unitTop + mU.ExtraDim)));
            CPolygon pgon = new CPolygon(bv[0], bv[3], tv[3], tv[0]);
            pgon.FaceType = CPolygon.FaceTypeEnum.ftSPLASHBACK;
            pgon.Flags = 1;
            AddFace(pgon, colType.colSTEEL, 0, "", true);
        }

        void AddWorktop()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            GetSliceW(ref bv, ref tv);
            checked
            {
                // The worktop slab runs from the unit top up Room.surfHeight, on the worktop
                // outline.
                SetSlice(ref bv, ref tv, (short)unchecked(mDatum + mU.Height), (short)unchecked(mDatum + mU.Height) + Room.surfHeight);
            }

            CPolygon pgon = new CPolygon();
            pgon.Direction = 1;
            pgon.Shine = 3;
            pgon.TextureRotation = TextureRotation(colType.colWORKTOP);
            int loopTo = Information.UBound(tv, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                pgon.AddPointV(tv[i]);
            }
            // The top face gets flags 516, which is 512 plus texture bit 4, and it is the only
            // face here with reflection left enabled; the underside gets flag 4.
            AddFace(pgon, colType.colWORKTOP, 516, "", false);

            pgon = new CPolygon();
            pgon.Direction = -1;
            pgon.TextureRotation = TextureRotation(colType.colWORKTOP);
            for (int i = Information.UBound(bv, 1); i >= 0; i--)
            {
                pgon.AddPointV(bv[i]);
            }
            AddFace(pgon, colType.colWORKTOP, 4, "", true);

            AddSides(bv, tv, colType.colWORKTOP, true, true, "", false);
        }

        // Add decorative panel
        void AddDecorPanel()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            colType iCol = colType.colUDOOR;
            GetSlice(ref bv, ref tv);
            // DPP and TGP panels start above the plinth, and the others span the unit bottom to
            // its top. MirrorFL uses the carcass finish in place of the door finish.
            if (Operators.CompareString(Code, "DPP", true) == 0 | Operators.CompareString(Code, "TGP", true) == 0)
            {
                checked
                {
                    SetSlice(ref bv, ref tv, mDatum + Room.PLHeight, (short)unchecked(mDatum + mU.Height));
                }
            }
            else
                SetSlice(ref bv, ref tv, this[false], Top);

            if (Operators.CompareString(Code, "MirrorFL", true) == 0)
                iCol = colType.colBASE;

            FaceBuilder.BuildFacia(bv, tv, Strings.Trim(mU.Face1), GetDoorStyleIndex(), GetFinish(iCol), false, false);
        }

        // Add round mirror panel
        void AddRoundPanel()
        {
            // An ellipse of 36 segments in a vertical plane with half-axes Width/2 and Height/2.
            // It runs from the rear at plan Y to the front at Y + Depth, with its centre at half
            // height above the unit bottom.
            int nSeg = 36; // Number of segments around the edge
            Point3D[] bv = new Point3D[nSeg];
            Point3D[] tv = new Point3D[nSeg];
            Point2D[] texPoints = new Point2D[nSeg];
            CPolygon pgon;
            TFinish finish = GetFinish(colType.colBASE);
            Point3D rearCentre = default(Point3D);
            rearCentre.X = (float)(Width / 2.0) + X;
            rearCentre.Y = (float)(Height / 2.0) + this[false];
            rearCentre.Z = Y;
            Point3D frontCentre = rearCentre;
            frontCentre.Z = Y + Depth;
            int last = Information.UBound(bv, 1);
            for (int k = 0; k <= last; k++)
            {
                double angle = 2.0 * Math.PI * k / nSeg;
                bv[k].X = (float)(Math.Cos(angle) * Width / 2.0) + rearCentre.X;
                bv[k].Y = (float)(Math.Sin(angle) * Height / 2.0) + rearCentre.Y;
                bv[k].Z = rearCentre.Z;
                tv[k] = bv[k];
                tv[k].Z = frontCentre.Z;
                // Texture coordinates map the ellipse onto the unit square; for example, angle 0
                // maps to (1, 0.5).
                texPoints[k].X = (float)(Math.Cos(angle) * 0.5 + 0.5);
                texPoints[k].Y = (float)(Math.Sin(angle) * 0.5 + 0.5);
            }

            // The points are built unturned about the unit centre, then turned about CentreUnitX
            // and CentreUnitY with no extra offset.
            Transform3D(ref rearCentre, 0.0, 0.0, unitOrientation, CentreUnitX, CentreUnitY);
            Transform3D(ref frontCentre, 0.0, 0.0, unitOrientation, CentreUnitX, CentreUnitY);
            Transform3D(ref bv, 0.0, 0.0, unitOrientation, CentreUnitX, CentreUnitY);
            Transform3D(ref tv, 0.0, 0.0, unitOrientation, CentreUnitX, CentreUnitY);

            // Edge
            for (int k = 0; k <= last; k++)
            {
                int next = k == last ? 0 : checked(k + 1);
                pgon = new CPolygon(bv[k], bv[next], tv[next], tv[k]);
                pgon.Flags = 4;
                pgon.SetFinish(finish, true, false);
                Scene.AddFace(pgon, true);
                pgon = null;
            }

            // Rear
            for (int k = 0; k <= last; k++)
            {
                int next = k == last ? 0 : checked(k + 1);
                pgon = new CPolygon();
                pgon.Flags = 4;
                pgon.SetFinish(finish, true, false);
                pgon.AddPointV(bv[next]);
                pgon.AddPointV(bv[k]);
                pgon.AddPointV(rearCentre);
                Scene.AddFace(pgon, true);
                pgon = null;
            }

            // Mirror face
            for (int k = 0; k <= last; k++)
            {
                // Each front segment lists the centre twice, so its four vertices line up with
                // four graphic coordinates; coordinates 1 and 2 hold the rim texture points. Each
                // segment is also registered as a shadow plane.
                int next = k == last ? 0 : checked(k + 1);
                pgon = new CPolygon();
                pgon.Graphic = Strings.Trim(mU.Face1);
                pgon.Color = ColorTranslator.ToOle(Color.White);
                pgon.Flags = (short)(pgon.Flags | 1024 | 512);
                Point2D[] coords = new Point2D[4];
                coords[1] = texPoints[k];
                coords[2] = texPoints[next];
                pgon.GraphicCoords = coords;
                pgon.AddPointV(frontCentre);
                pgon.AddPointV(tv[k]);
                pgon.AddPointV(tv[next]);
                pgon.AddPointV(frontCentre);
                pgon.CalcPlaneData();
                Scene.AddFace(pgon, false);
                Scene.AddShadowPlane(pgon);
                pgon = null;
            }
        }

        // Add corner post
        void AddCornerPost()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            // The corner post uses six fixed plan point indices and runs from the carcass bottom
            // to the top, in door colour.
            GetSliceA(ref bv, ref tv, 9, 10, 3, 11, 12, 7);
            SetSlice(ref bv, ref tv, this[true], Top);
            AddObjectPlain(bv, tv, true, true, false, false, colType.colUDOOR);
        }

        // Add extractor below unit
        void AddExtractor()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            checked
            {
                // A block 100 deep under the unit bottom, reaching 75 further in z than the unit.
                GetBlock(ref bv, ref tv, 0.0f, 0.0f, this[false] - 100, mU.Width, mU.Depth + 75, 100.0f);
            }
            AddObjectPlain(bv, tv, true, true, false, true, colType.colOVEN);
        }

        // Add tambour unit
        void AddTambour()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];
            int Top = this.Top;
            int Bott = this[false];
            // Tambour: a top panel, a panel at z = 0..22 and two side panels. A roller face then
            // goes on the z = Depth - 22 side of a 22 deep block set 44 back from z = Depth.
            checked
            {
                GetBlock(ref bv, ref tv, CABTH, CABTH, Top - CABTH, mU.Width - CABTH2, mU.Depth - CABTH, CABTH);
            }
            AddObjectPlain(bv, tv, true, true, false, false);
            checked
            {
                GetBlock(ref bv, ref tv, CABTH, 0.0f, Bott, mU.Width - CABTH2, CABTH, Top - Bott);
            }
            AddObjectPlain(bv, tv, true, true, false, false);
            GetBlock(ref bv, ref tv, 0.0f, 0.0f, Bott, CABTH, mU.Depth, checked(Top - Bott));
            AddObjectPlain(bv, tv, true, true, false, false);
            checked
            {
                GetBlock(ref bv, ref tv, mU.Width - CABTH, 0.0f, Bott, CABTH, mU.Depth, Top - Bott);
            }
            AddObjectPlain(bv, tv, true, true, false, false);
            checked
            {
                GetBlock(ref bv, ref tv, CABTH, mU.Depth - CABTH2, Bott, mU.Width - CABTH2, CABTH, Top - Bott - CABTH);
            }
            CPolygon pgon = new CPolygon(bv[1], bv[2], tv[2], tv[1]);
            pgon.Graphic = @"\Roller";
            pgon.SetFinish(colType.colSTEEL, true, false);
            pgon.Flags = 128;
            Scene.AddFace(pgon, true);
        }

        protected float TextureRotation(colType iCol)
        {
            TFinish finish = GetFinish(iCol);
            string texture = finish.Texture;
            // Listed wood textures are turned by (90 - angle) degrees, converted to radians, so an
            // angle of 0 gives pi/2 and 90 gives 0. Other textures are not turned.
            if (Operators.CompareString(texture, @"\ash", true) == 0 || Operators.CompareString(texture, @"\oak", true) == 0 || Operators.CompareString(texture, @"\beech", true) == 0 || Operators.CompareString(texture, @"\pine", true) == 0 || Operators.CompareString(texture, @"\rosew", true) == 0 || Operators.CompareString(texture, @"\cherry", true) == 0 || Operators.CompareString(texture, @"\bblock", true) == 0)
            {
                return (float)((90.0 - unitOrientation) * Math.PI / 180.0);
            }
            return 0.0f;
        }

        public override void ChangeOverhang()
        {
            // Worktop outlines use WTOP offsets baked into Points, so a new overhang needs a
            // Resize; the angle is cleared and reapplied as in Change.
            if (Worktop)
            {
                double a = unitOrientation;
                unitOrientation = 0.0;
                Resize();
                Rotate(a);
            }
        }

        protected void GetLightPosition()
        {
            // The default is the centre, with a radius of half of min(100, Depth, Width); for 600
            // by 560 that gives (300, 280) and 50. The first matching special case below moves it.
            LP[0].X = mU.Width / 2.0f;
            LP[0].Y = mU.Depth / 2.0f;
            LRad = Math.Min(100, (int)Math.Min(mU.Depth, mU.Width)) / 2.0f;
            if (SquareCorner)
            {
                LP[0].X = mU.Depth / 2.0f;
            }
            else if (mU.DepthChange())
            {
                LP[0].Y = checked((short)(mU.ExtraDim + mU.Depth)) / 4.0f;
                LRad = Math.Min(100.0f, Math.Min(checked((short)(mU.Depth + mU.ExtraDim)) / 2.0f, (float)mU.Width)) / 2.0f;
            }
            else if (mU.BlindCorner())
            {
                // Blind corners whose code has an L anywhere, ignoring case, put the light at x =
                // Width - ExtraDim/2; other blind corners put it at x = ExtraDim/2.
                if (Strings.InStr(Code, "L", CompareMethod.Text) > 0)
                {
                    LP[0].X = mU.Width - mU.ExtraDim / 2.0f;
                }
                else
                    LP[0].X = mU.ExtraDim / 2.0f;
            }
            else if (mU.ChimneyHood())
            {
                LP[0].Y = mU.Depth / 3.0f;
                LRad = Math.Min(100.0f, Math.Min(mU.Depth / 1.5f, (float)mU.Width)) / 2.0f;
            }
        }

        public override void CreateLighting()
        {
            if (DownLight)
            {
                // The light height is the room's wall-unit level plus the datum minus the height;
                // chimney hoods use the datum instead. LP is already turned, so adding X and Y
                // gives the plan position.
                float lightHeight = checked(Room.wUnitDFL + mDatum - mU.Height);
                if (mU.ChimneyHood())
                    lightHeight = mDatum;
                Scene.AddLight(LP[0].X + X, lightHeight, LP[0].Y + Y, cMan.get_Colour(colType.colDOWNLIGHT), default(CLightSource.LightTypeEnum));
            }
        }

        // Add corner shelf unit
        void AddCornerShelf()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            AddPlinth();
            int Bott = this[true];
            int innerHeight = checked(Top - Bott);
            // rInc is the number of gaps, at least 2, giving rInc + 1 shelves. For example, a
            // innerHeight of 720 gives 2 gaps of (720 - 22) / 2 = 349.
            int rInc = innerHeight / 300;
            if (rInc < 2)
                rInc = 2;

            // Create the corbel
            GetSliceA(ref bv, ref tv, 0, 1, 2, 5, 6, 7, 8, 9, 3, 4);
            SetSlice(ref bv, ref tv, Bott, checked(Bott + innerHeight));
            AddObjectPlain(bv, tv, true, true, false, false);

            // Create the shelves
            GetSliceA(ref bv, ref tv, 7, 6, 5, 9, 8);
            for (int i = 0, loopTo = rInc; i <= loopTo; i++)
            {
                // Shelf i starts at Bott + (innerHeight - 22) × i / rInc, so the last shelf's top
                // meets Top; only that last shelf has an untextured top.
                float rH = Bott + (float)(checked((innerHeight - CABTH) * i) / (double)rInc);
                checked
                {
                    SetSlice(ref bv, ref tv, (int)Math.Round(rH), (int)Math.Round(rH + CABTH));
                }
                AddObjectPlain(bv, tv, true, true, false, i < rInc);
            }
        }

        void GetRefPoint()
        {
            // Marker points in local units: a corner at (-ExtraDim, -ExtraDim) and two points 50
            // along each axis from it.
            cPoints = new PointF[3];
            cPoints[0].X = checked((short)unchecked(-mU.ExtraDim));
            cPoints[0].Y = checked((short)unchecked(-mU.ExtraDim));
            cPoints[1].X = cPoints[0].X + 50.0f;
            cPoints[1].Y = cPoints[0].Y;
            cPoints[2].X = cPoints[0].X;
            cPoints[2].Y = cPoints[0].Y + 50.0f;
        }

        bool ShowRefPoint()
        {
            // The marker is shown only while this corner-post unit is the current selection and is
            // being dragged.
            if (mU.CornerPost() && Selection.Dragging && Selection.CurrentItem == this)
                return true;
            else
                return false;
        }

        void DrawRefPoint(Graphics g)
        {
            PointF[] bp = new PointF[3];
            bp[0].X = cPoints[0].X + X;
            bp[0].Y = cPoints[0].Y + Y;
            bp[1].X = cPoints[1].X + X;
            bp[1].Y = cPoints[1].Y + Y;
            bp[2].X = cPoints[2].X + X;
            bp[2].Y = cPoints[2].Y + Y;
            g.DrawPolygon(Pens.Blue, bp);
        }

        /// <summary>
        /// Gets the corner points of a polygon, skipping bezier segments
        /// </summary>
        /// <param name="iP"></param>
        PointF[] GetPoints(int[][] iP, float dx = 0.0f, float dy = 0.0f, int OmitPt =  -1)
        {
            // Takes corner entries only, each offset by X + dx and Y + dy; bezier runs are
            // skipped.
            int limit = Information.UBound(iP, 1);
            int pC = 0;
            var p = new PointF[1];
            for (int i = 0; i <= limit; i++)
            {
                if (iP[i].Length == 1)  /* Don't include bezier curve segment points */
                {
                    p = (PointF[])Utils.CopyArray(p, new PointF[(pC + 1)]);
                    p[pC].X = Points[iP[i][0]].X + X + dx;
                    p[pC].Y = Points[iP[i][0]].Y + Y + dy;
                    pC = checked(pC + 1);
                }
            }
            return p;
        }

        PointF[] GetBorderPoints(int[][] iP, float dx = 0.0f, float dy = 0.0f, int OmitPt =  -1)
        {
            // Corners are copied as they are, and each bezier run is expanded into line points.
            // The control list is the previous entry's first index, then the run, then the next
            // entry's first index, so a run needs a corner on each side and a length of 2, 5, 8
            // and so on to give whole cubic segments. For [3], [4, 5], [6], the curve runs from P3
            // to P6 through P4 and P5.
            int limit = Information.UBound(iP, 1);
            int en = 0;
            int pC = 0;
            var p = new PointF[1];
            for (int i = 0; i <= limit; i++)
            {
                en = Information.UBound(iP[i], 1);
                if (en > 0)
                {
                    var TPath = new GraphicsPath();
                    var pt = new PointF[(en + 2) + 1];
                    pt[0] = Points[iP[checked(i - 1)][0]];
                    pt[en + 2] = Points[iP[checked(i + 1)][0]];
                    for (var j = 0; j <= en; j++)
                    {
                        pt[j + 1] = Points[iP[i][j]];
                    }
                    TPath.AddBeziers(pt);
                    TPath.Flatten();
                    // The first flattened point repeats the previous corner and the last one is
                    // the next corner, and both are added by their own entries, so only the inner
                    // points are kept here.
                    for (int j = 1, loopTo1 = checked(Information.UBound(TPath.PathPoints, 1) - 1); j <= loopTo1; j++) // Don't use first point as added by the bezier.
                    {
                        p = (PointF[])Utils.CopyArray(p, new PointF[(pC + 1)]);
                        p[pC].X = TPath.PathPoints[j].X + X + dx;
                        p[pC].Y = TPath.PathPoints[j].Y + Y + dy;
                        pC = checked(pC + 1);
                    }
                }
                else
                {
                    p = (PointF[])Utils.CopyArray(p, new PointF[(pC + 1)]);
                    p[pC].X = Points[iP[i][0]].X + X + dx;
                    p[pC].Y = Points[iP[i][0]].Y + Y + dy;
                    pC = checked(pC + 1);
                }
            }
            return p;
        }


        /// <summary>
        /// Used by wizard to draw outline of a worktop
        /// </summary>
        PointF[][] GetBeizerPoints(int[][] iP, float dx = 0.0f, float dy = 0.0f, int OmitPt =  -1)
        {
            // Every entry, corner or run, becomes its own point array in plan coordinates, which
            // is the form VBBeizerPolygon takes in Draw.
            int limit = Information.UBound(iP, 1);
            int en = 0;
            var p = new PointF[checked(limit + 1)][];
            for (int i = 0; i <= limit; i++)
            {
                en = Information.UBound(iP[i], 1);
                var pt = new PointF[checked(en + 1)];
                p[i] = pt;
                for (int j = 0; j <= en; j++)
                {
                    p[i][j].X = Points[iP[i][j]].X + X + dx;
                    p[i][j].Y = Points[iP[i][j]].Y + Y + dy;
                }
            }
            return p;
        }

        void AddSnapPoints(int[] iP, bool fPriority = false)
        {
            // fPriority is passed by reference, so any change AddPoint makes to it carries over to
            // the next point.
            int loopTo = Information.UBound(iP, 1);
            for (int i = 0; i <= loopTo; i++)
            {
                bool fFlag = false;
                SnapMan.AddPoint(Points[iP[i]].X + X, Points[iP[i]].Y + Y, ref fPriority, ref fFlag);
            }
        }

        // Add bath tower unit
        void AddBathTower()
        {
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            // adjHT is the split height minus the plinth. For Bott 0, Top 2100, a 150 plinth and
            // sDFL 900, adjHT is 750: the upper cupboard spans 1350 to 2100, the lower one 150 to
            // 900, and the open part between them holds a glass shelf at 1119.
            int Plinth = PlinthHeight();
            int adjHT = checked(Room.sDFL - Plinth); // Split height adjusted for plinth
            int Bott = this[false];
            int Top = this.Top;
            AddPlinth();
            AddCarcass(checked(Top - adjHT), Top);
            checked
            {
                AddCarcass(Bott + Plinth, Bott + Plinth + adjHT, true);
            }
            GetSliceF(ref bv, ref tv);
            SetSlice(ref bv, ref tv, checked(Top - adjHT), Top);
            FaceBuilder.BuildFacia(bv, tv, GetFace(mU.Face2), GetDoorStyleIndex(), GetFinish(colType.colUDOOR), HandDoor, false);
            checked
            {
                SetSlice(ref bv, ref tv, Bott + Plinth, Bott + Plinth + adjHT);
            }
            FaceBuilder.BuildFacia(bv, tv, GetFace(mU.Face1), GetDoorStyleIndex(), GetFinish(colType.colUDOOR), HandDoor, false);
            GetSliceC(ref bv, ref tv);
            float gHt;
            gHt = checked(Bott + (Top - Bott + Plinth - GLASSTH) / 2.0f);
            checked
            {
                GetBlock(ref bv, ref tv, 22.0f, 22.0f, gHt, mU.Width - CABTH2, mU.Depth - CABTH, 12.0f);
            }
            AddObjectPlain(bv, tv, true, true, false, true);
            // The open section's back and sides start at the top of the lower cupboard and are 450
            // high in the example, so they meet the upper cupboard.
            Bott = checked(Bott + Plinth + adjHT);
            gHt = checked(Top - (2 * adjHT) - Plinth);
            checked
            {
                GetBlock(ref bv, ref tv, 22.0f, 0.0f, Bott, mU.Width - CABTH2, CABTH, gHt);
            }
            AddObjectPlain(bv, tv, false, false, false, true);
            checked
            {
                GetBlock(ref bv, ref tv, mU.Width - CABTH, 0.0f, Bott, CABTH, mU.Depth, gHt);
            }
            AddObjectPlain(bv, tv, false, false, false, true);
            checked
            {
                GetBlock(ref bv, ref tv, 0.0f, 0.0f, Bott, CABTH, mU.Depth, gHt);
            }
            AddObjectPlain(bv, tv, false, false, false, true);
        }

        // Add bath mid-height unit
        void AddBathMidHt()
        {
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            // The carcass runs from the plinth top to the top. The lower door covers adjHT with
            // Face1, and the upper door covers the rest with Face2.
            int Plinth = PlinthHeight();
            int adjHT = checked(Room.sDFL - Plinth); // Split height adjusted for plinth
            int Bott = this[false];
            int Top = this.Top;
            AddPlinth();
            AddCarcass(checked(Bott + Plinth), Top);
            GetSliceF(ref bv, ref tv);
            checked
            {
                SetSlice(ref bv, ref tv, Bott + Plinth, Bott + Plinth + adjHT);
            }
            FaceBuilder.BuildFacia(bv, tv, GetFace(mU.Face1), GetDoorStyleIndex(), GetFinish(colType.colUDOOR), HandDoor, false);
            SetSlice(ref bv, ref tv, checked(Bott + Plinth + adjHT), Top);
            FaceBuilder.BuildFacia(bv, tv, GetFace(mU.Face2), GetDoorStyleIndex(), GetFinish(colType.colUDOOR), HandDoor, false);
        }

        // Add bath dresser unit
        void AddBathDresser()
        {
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            // No plinth here: a cupboard takes the top avgD of the height, and the open section
            // below holds a glass shelf midway, a 22 thick base, a back and sides. For Top 900,
            // Height 900, sDFL 900 and PLHeight 150, the cupboard spans 150 to 900 and the shelf
            // sits at 69.
            int avgD = checked(Room.sDFL - Room.PLHeight); // Average of the split
            int Top = this.Top;
            int Bott = checked(Top - mU.Height);
            AddCarcass(checked(Top - avgD), Top);
            AddFascias(checked(Top - avgD), Top);
            float gHt;
            gHt = checked(Bott + (Top - avgD - Bott - GLASSTH) / 2.0f);
            checked
            {
                GetBlock(ref bv, ref tv, 22.0f, 22.0f, gHt, mU.Width - CABTH2, mU.Depth - CABTH, 12.0f);
            }
            AddObjectPlain(bv, tv, true, true, false, true);
            checked
            {
                GetBlock(ref bv, ref tv, 22.0f, 22.0f, Bott, mU.Width - CABTH2, mU.Depth - CABTH, 22.0f);
            }
            AddObjectPlain(bv, tv, true, true, false, true);
            gHt = checked(Top - avgD - Bott);
            checked
            {
                GetBlock(ref bv, ref tv, 22.0f, 0.0f, Bott, mU.Width - CABTH2, CABTH, gHt);
            }
            AddObjectPlain(bv, tv, false, false, false, true);
            checked
            {
                GetBlock(ref bv, ref tv, mU.Width - CABTH, 0.0f, Bott, CABTH, mU.Depth, gHt);
            }
            AddObjectPlain(bv, tv, false, false, false, true);
            checked
            {
                GetBlock(ref bv, ref tv, 0.0f, 0.0f, Bott, CABTH, mU.Depth, gHt);
            }

            AddObjectPlain(bv, tv, false, false, false, true);
        }

        void GetInitialDatum()
        {
            // Chimney hoods start at 1600, which the code table below can still override; codes
            // that are not listed keep the current datum.
            if (ChimneyHood) /* ExtraHeight = Min Clearance */
            {
                mDatum = 1600; /* Not the chimney top, which is ExtraDim */
            }

            string strDatumCode = Code;
            if (Operators.CompareString(strDatumCode, "500 MW", true) == 0 || Operators.CompareString(strDatumCode, "Mantle", true) == 0 || Operators.CompareString(strDatumCode, "Mantle2D", true) == 0 || Operators.CompareString(strDatumCode, "MantleTB", true) == 0 || Operators.CompareString(strDatumCode, "Mantle2DTB", true) == 0)
            {
                // Worktop-level items sit on the worktop surface. ARCH sets the datum to its own
                // height, so it builds down to the floor; ARCHW and SLOPEC hang from the room
                // height; VD ends at the sDFL line.
                mDatum = checked((short)(Room.sDFL + Room.surfHeight));
            }
            else if (Operators.CompareString(strDatumCode, "ARCH", true) == 0)
            {
                mDatum = mU.Height;
            }
            else if (Operators.CompareString(strDatumCode, "ARCHW", true) == 0)
            {
                mDatum = checked((short)Math.Round(Room.Height));
            }
            else if (Operators.CompareString(strDatumCode, "SLOPEC", true) == 0)
            {
                mDatum = checked((short)Math.Round(Room.Height));
            }
            else if (Operators.CompareString(strDatumCode, "VD", true) == 0)
            {
                mDatum = checked((short)(Room.sDFL - mU.Height));
            }
            else if (Operators.CompareString(strDatumCode, "MirrorFL", true) == 0 || Operators.CompareString(strDatumCode, "MirrorFO", true) == 0)
            {
                mDatum = -25; // Lifted to match wall
            }
            else if (Operators.CompareString(strDatumCode, "SocketS", true) == 0 || Operators.CompareString(strDatumCode, "SocketD", true) == 0)
            {
                mDatum = 1100;
            }
            else if (Operators.CompareString(strDatumCode, "Radiator", true) == 0 || Operators.CompareString(strDatumCode, "RadiatorS", true) == 0)
            {
                mDatum = 100;
            }
            else if (Operators.CompareString(strDatumCode, "TV", true) == 0)
            {
                mDatum = 1200;
            }
        }

        // Add Mondo unit
        void AddMondo()
        {
            int Bott = this[true];
            int Top = this.Top;
            AddPlinth(true);
            AddCarcass(Bott, Top);
            CModel Mod;
            Mod = new CModel();
            checked
            {
                // The model's footprint is Width by Width, placed one unit above the carcass
                // bottom.
                Mod.CreateAsSubModel(@"\Mondo", mU.Width, mU.Width, (short)(Top - Bott), CentreUnitX, CentreUnitY, (short)(Bott + 1), unitOrientation, -1L);
            }
        }

        // Add Tray Space unit
        void AddTraySpace()
        {
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            int Bott = this[true];
            AddPlinth();
            // A bottom shelf on the carcass outline and a full-width panel at z = 0..22. 150 TS
            // stops there, while other codes add a tray rack at the panel's bv[2] corner, 100
            // below the unit top.
            GetSliceC(ref bv, ref tv);
            SetSlice(ref bv, ref tv, Bott, checked(Bott + CABTH));
            AddObjectPlain(bv, tv, true, true);
            GetBlock(ref bv, ref tv, 0.0f, 0.0f, Bott, mU.Width, CABTH, checked(Top - Bott));
            AddObjectPlain(bv, tv, true, false);
            if (Operators.CompareString(Code, "150 TS", true) == 0) // No tray rack
            {
                return;
            }
            CModel Mod;
            Mod = new CModel();
            Mod.CreateAsSubModel(@"\TRack", SPLAY, mU.Depth, SPLAY, bv[2].X, bv[2].Z, checked((short)((short)(mDatum + mU.Height) - 100)), unitOrientation, -1L);
        }

        void AddFrame()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            bool btmImage = true;
            int Bott, Top;
            // Only three codes get a frame. For 500 WBU DL it stops below the top drawer and has
            // no bottom image. The frame follows the first fascia outline, or a door-thick block
            // at z = Depth over the unit above the plinth when there is no fascia outline.
            if (Operators.CompareString(Code, "500 WBU DL", true) == 0)
            {
                Bott = this[true];
                Top = checked(this.Top - TopDrawerHeight());
                btmImage = false;
            }
            else if (Operators.CompareString(Code, "500 DU", true) == 0 || Operators.CompareString(Code, "500 WBU", true) == 0)
            {
                Bott = this[true];
                Top = this.Top;
            }
            else
                return;
            if (fasciaPoints.Length > 0) 
            {
                GetSliceF(ref bv, ref tv);
                SetSlice(ref bv, ref tv, Bott, Top);
            }
            else
            {
                checked
                {
                    GetBlock(ref bv, ref tv, 0.0f, mU.Depth, mDatum + PlinthHeight(), mU.Width, DOORTH, mU.Height - PlinthHeight());
                }
            }

            FaceBuilder.BuildFrame(bv, tv, btmImage, GetFinish(colType.colUDOOR));
        }

        //X, Z, Y, W, D, H

        // Add Mantle unit
        void AddMantle()
        {
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            // Two ExtraDim-wide uprights with the \MantleU facia, the hand argument being true on
            // the one at x = 0, and a 235 high lintel between them. On top sits a 16 thick shelf
            // overhanging 25 at each side and 150 forward, with a cornice on the shelf top and
            // corbels under it.
            GetBlock(ref bv, ref tv, 0.0f, 0.0f, mDatum, mU.ExtraDim, mU.Depth, mU.Height);
            FaceBuilder.BuildFacia(bv, tv, @"\MantleU", GetDoorStyleIndex(), GetFinish(colType.colUDOOR), true, false);

            checked
            {
                GetBlock(ref bv, ref tv, (short)unchecked(mU.Width - mU.ExtraDim), 0.0f, mDatum, mU.ExtraDim, mU.Depth, mU.Height);
            }
            FaceBuilder.BuildFacia(bv, tv, @"\MantleU", GetDoorStyleIndex(), GetFinish(colType.colUDOOR), false, false);
            checked
            {
                GetBlock(ref bv, ref tv, mU.ExtraDim, 0.0f, (short)unchecked(mDatum + mU.Height) - 235, mU.Width - 2 * mU.ExtraDim, mU.Depth, 235.0f);
            }
            FaceBuilder.BuildFacia(bv, tv, @"\MantleC", GetDoorStyleIndex(), GetFinish(colType.colUDOOR), false, false);
            checked
            {
                GetBlock(ref bv, ref tv, -25.0f, 0.0f, (short)unchecked(mDatum + mU.Height), mU.Width + FRAME, mU.Depth + SPLAY, 16.0f);
            }
            AddObjectPlain(bv, tv, true, true, true, false);

            CCornice corn = new CCornice();
            corn.Init(tv);
            corn.Create3D();
            checked
            {
                AddCorbel(mU.ExtraDim / 2.0f - 40.0f, mU.Depth + DOORTH, (short)unchecked(mDatum + mU.Height) - SPLAY, 80.0f, 100.0f, 150.0f);
            }
            checked
            {
                AddCorbel(mU.Width - mU.ExtraDim / 2.0f - 40.0f, mU.Depth + DOORTH, (short)unchecked(mDatum + mU.Height) - SPLAY, 80.0f, 100.0f, 150.0f);
            }
        }

        void AddMantle2D()
        {
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            CCornice corn = new CCornice();
            var mHeight = (float)mU.Height;
            // Like AddMantle, except that each part is a box with a separate DOORTH-thick facia in
            // front of it.
            GetBlock(ref bv, ref tv, 0.0f, 0.0f, mDatum, mU.ExtraDim, mU.Depth, mHeight);
            AddTop(tv, colType.colBASE, false);
            AddBase(bv, colType.colBASE);
            AddSides(bv, tv, colType.colBASE);
            GetBlock(ref bv, ref tv, 0.0f, mU.Depth, mDatum, mU.ExtraDim, DOORTH, mHeight);
            FaceBuilder.BuildFacia(bv, tv, @"\UprightM", GetDoorStyleIndex(), GetFinish(colType.colUDOOR), true, false);
            GetBlock(ref bv, ref tv, checked((short)unchecked(mU.Width - mU.ExtraDim)), 0.0f, mDatum, mU.ExtraDim, mU.Depth, mHeight);
            AddTop(tv, colType.colBASE, false);
            AddBase(bv, colType.colBASE);
            AddSides(bv, tv, colType.colBASE);
            GetBlock(ref bv, ref tv, checked((short)unchecked(mU.Width - mU.ExtraDim)), mU.Depth, mDatum, mU.ExtraDim, DOORTH, mHeight);
            FaceBuilder.BuildFacia(bv, tv, @"\UprightM", GetDoorStyleIndex(), GetFinish(colType.colUDOOR), false, false);
            GetBlock(ref bv, ref tv, mU.ExtraDim, 0.0f, mDatum + mHeight - 235.0f, checked(mU.Width - 2 * mU.ExtraDim), mU.Depth, 235.0f);
            AddTop(tv, colType.colBASE, false);
            AddBase(bv, colType.colBASE);
            AddSides(bv, tv, colType.colBASE);
            GetBlock(ref bv, ref tv, mU.ExtraDim, mU.Depth, mDatum + mHeight - 235.0f, checked(mU.Width - 2 * mU.ExtraDim), DOORTH, 235.0f);
            FaceBuilder.BuildFacia(bv, tv, @"\MantleC", GetDoorStyleIndex(), GetFinish(colType.colUDOOR), false, false);
            checked
            {
                GetBlock(ref bv, ref tv, -25.0f, 0.0f, mDatum + mHeight, mU.Width + FRAME, mU.Depth + SPLAY, 16.0f);
            }
            AddObjectPlain(bv, tv, true, true, true, false);
            corn.Init(tv);
            corn.Create3D();
            AddCorbel(mU.ExtraDim / 2.0f - 40.0f, checked(mU.Depth + DOORTH), mDatum + mHeight - 150.0f, 80.0f, 100.0f, 150.0f);
            AddCorbel(mU.Width - mU.ExtraDim / 2.0f - 40.0f, checked(mU.Depth + DOORTH), mDatum + mHeight - 150.0f, 80.0f, 100.0f, 150.0f);
        }

        void AddMantleTB()
        {
            // Local variables
            Point3D[] bv = new Point3D[1];
            Point3D[] tv = new Point3D[1];

            CCornice corn = new CCornice();
            // The top surround is Height - 920 high. For Height 2000 it is 1080, starting at datum
            // + 920, and the uprights fill the height up to there.
            float rH = mU.Height - 720.0f - 200.0f; // Height of surround
            float rZ = checked((short)unchecked(mDatum + mU.Height)) - rH; // Height of Mantle Start
            string rS;
            if (Operators.CompareString(mU.Code, "MantleTB", true) == 0)
            {
                rS = @"\MantleU";
            }
            else
                rS = @"\UprightM";
            GetBlock(ref bv, ref tv, 0.0f, 0.0f, mDatum, mU.ExtraDim, mU.Depth, mU.Height - rH);
            AddTop(tv, colType.colBASE, false);
            AddBase(bv, colType.colBASE);
            AddSides(bv, tv, colType.colBASE);
            GetBlock(ref bv, ref tv, 0.0f, mU.Depth, mDatum, mU.ExtraDim, DOORTH, mU.Height - rH);
            FaceBuilder.BuildFacia(bv, tv, rS, GetDoorStyleIndex(), GetFinish(colType.colUDOOR), true, false);
            GetBlock(ref bv, ref tv, checked((short)unchecked(mU.Width - mU.ExtraDim)), 0.0f, mDatum, mU.ExtraDim, mU.Depth, mU.Height - rH);
            AddTop(tv, colType.colBASE, false);
            AddBase(bv, colType.colBASE);
            AddSides(bv, tv, colType.colBASE);
            GetBlock(ref bv, ref tv, checked((short)unchecked(mU.Width - mU.ExtraDim)), mU.Depth, mDatum, mU.ExtraDim, DOORTH, mU.Height - rH);
            FaceBuilder.BuildFacia(bv, tv, rS, GetDoorStyleIndex(), GetFinish(colType.colUDOOR), false, false);
            GetBlock(ref bv, ref tv, 0.0f, 0.0f, rZ, mU.Width, mU.Depth, rH);
            AddTop(tv, colType.colBASE, false);
            AddBase(bv, colType.colBASE);
            AddSides(bv, tv, colType.colBASE);
            GetBlock(ref bv, ref tv, 0.0f, mU.Depth, rZ, mU.Width, DOORTH, rH);
            FaceBuilder.BuildFacia(bv, tv, @"\MantleT", GetDoorStyleIndex(), GetFinish(colType.colUDOOR), false, false);
            // The cornice follows the corner points of the cornice outline at the unit top, and
            // the arch sits under the surround.
            corn.InitTB(GetPoints(cornicePoints), checked((short)unchecked(mDatum + mU.Height)));
            corn.Create3D();
            AddArchM(rZ);
            checked
            {
                // A 16 thick shelf under the surround, 50 in from each end and 130 deep from z =
                // Depth + DOORTH, with corbels beneath it.
                GetBlock(ref bv, ref tv, 50.0f, mU.Depth + DOORTH, rZ - 16.0f, mU.Width - 100, 130.0f, 16.0f);
            }
            AddObjectPlain(bv, tv, true, true, true, false);
            checked
            {
                AddCorbel(mU.ExtraDim / 2.0f - 40.0f, mU.Depth + DOORTH, rZ - 166.0f, 80.0f, 100.0f, 150.0f);
            }
            checked
            {
                AddCorbel(mU.Width - mU.ExtraDim / 2.0f - 40.0f, mU.Depth + DOORTH, rZ - 166.0f, 80.0f, 100.0f, 150.0f);
            }
        }

        void AddArchM(float T)
        {
            // Local variables
            colType iCol = colType.colUDOOR;

            int nP = 51; // Index to End of Archway
            Point3D[] bv = new Point3D[(nP + 1)];
            Point3D[] tv = new Point3D[(nP + 1)];

            // Like AddArch, but on the front face: the opening starts FRAME beyond the upright and
            // rises 100 to mid-width, with the rise capped at half the width. bv[0] is the
            // upright's inner edge at the start of the opening.
            Point3D rs = SetPoint(checked(mU.ExtraDim + FRAME), T - 150.0f, mU.Depth); // Start of opening
            Point3D re = SetPoint(mU.Width / 2.0f, T - 50.0f, mU.Depth); // End of opening equals top
            if (re.Y - rs.Y > mU.Width / 2.0)
            {
                re.Y = rs.Y + mU.Width / 2.0f;
            } // Overheight arch
            float rA = Distance3D(rs, re); // Distance from startpoint to endpoint
            double rAlpha = ArcSin((re.X - rs.X) / rA); // Angle of equilateral arch between base and the horizontal
            float rR = (float)(rA / (2.0 * Math.Cos(rAlpha)));
            float aO = re.X;
            float aP = re.Y - rR;
            double rBeta = 2.0 * rAlpha - Math.PI / 2.0; // This will run from rBeta to Pi/2 in the iterative calculations
            bv[0] = SetPoint(mU.ExtraDim, rs.Y, rs.Z);
            for (int j = 1; j <= 13; j++) // Get outside surface for first half
            {
                rAlpha = rBeta + ((j - 1) * ((Math.PI / 2.0) - rBeta) / 12.0); // Angle at this point
                bv[j] = SetPoint((float)(aO - (rR * Math.Cos(rAlpha))), (float)(aP + (rR * Math.Sin(rAlpha))), mU.Depth);
            }

            // Mirror copies across the width, ending with bv[0].
            for (int j = 14; j <= 25; j++) // Reflect about centre
            {
                bv[j] = SetPoint(mU.Width - bv[25 - j].X, bv[25 - j].Y, bv[25 - j].Z);
            }

            // The inside edge lies at z = Depth + DOORTH, in reverse order, so point nP - j pairs
            // with point j.
            for (int j = 26; j <= nP; j++) // Create inside edge
            {
                bv[j] = bv[checked(nP - j)];
                bv[j].Z = checked(mU.Depth + DOORTH);
            }

            Transform3D(ref bv, X, Y, unitOrientation, centreX, centreY);
            // tv rises to T, the bottom of the surround, above each arch point.
            for (int j = 0; j <= nP; j++)
            {
                tv[j] = bv[j];
                tv[j].Y = T;
            }

            for (int j = 0, loopTo1 = nP; j <= loopTo1; j++)
            {
                int k;
                if (j == nP)
                {
                    k = 0;
                }
                else
                    k = checked(j + 1);
                CreateFace(tv[j], tv[k], bv[k], bv[j], iCol, 4);
            }

            for (int j = 0; j <= 24; j++)
            {
                checked
                {
                    CreateFace(tv[j], tv[nP - j], tv[nP - j - 1], tv[j + 1], iCol);
                }
                checked
                {
                    CreateFace(bv[j], bv[j + 1], bv[nP - j - 1], bv[nP - j], iCol);
                }
            }
        }


        /// <summary>
        /// Tapered bracket W wide and H tall, 25 deep at the bottom and 100 at the top, starting
        /// from local (x1, y1, z1); both rings are transformed into plan coordinates.
        /// </summary>
        void AddCorbel(float x1, float z1, float y1, float W, float D, float H)
        {
            Point3D[] bv = new Point3D[4];
            Point3D[] tv = new Point3D[4];
            bv[0] = SetPoint(x1, y1, z1);
            bv[1] = SetPoint(x1, y1, z1 + 25.0f);
            bv[2] = SetPoint(x1 + W, y1, z1 + 25.0f);
            bv[3] = SetPoint(x1 + W, y1, z1);

            tv[0] = SetPoint(x1, y1 + H, z1);
            tv[1] = SetPoint(x1, y1 + H, z1 + 100.0f);
            tv[2] = SetPoint(x1 + W, y1 + H, z1 + 100.0f);
            tv[3] = SetPoint(x1 + W, y1 + H, z1);

            Transform3D(ref bv, X, Y, unitOrientation, centreX, centreY);
            Transform3D(ref tv, X, Y, unitOrientation, centreX, centreY);
            AddObjectPlain(bv, tv, false, true, false, true, colType.colUDOOR);
        }

        /// <summary>
        /// Plan view: the worktop (when on and shown), the outline with its bezier runs, the extra
        /// lines, the hinge lines of the hand in use, hob rings, the downlight and the reference
        /// marker of a corner post being dragged.
        /// </summary>
        public override void Draw(Graphics g)
        {
            // A blue pen when selected, black otherwise.
            Pen pen = mSelected ? Draw2D.BluePen : Draw2D.BlackPen;
            if (Worktop && Room.ShowWorktops)
                VBBeizerPolygon(g, GetBeizerPoints(worktopPoints), mSelected);
            VBBeizerPolygon(g, GetBeizerPoints(polyPoints), mSelected);
            for (int j = 0; j <= noExtraLines - 1; j++)
                g.DrawLine(pen, Points[extraLines[j].X].X + X, Points[extraLines[j].X].Y + Y, Points[extraLines[j].Y].X + X, Points[extraLines[j].Y].Y + Y);
            // Hinge 0 is drawn for the normal hand and the last hinge for the swapped one; the
            // last hinge's lines run to the end of hingeLines.
            if (noOfHinges > 0)
            {
                // With one hinge, both hands use set 0. With two, set 0's lines end where set 1's
                // begin.
                int h = HandDoor ? noOfHinges - 1 : 0;
                int last = h + 1 < noOfHinges ? startOfHingeLines[h + 1] : hingeLines.Length;
                for (int j = startOfHingeLines[h]; j <= last - 1; j++)
                    g.DrawLine(pen, Points[hingeLines[j].X].X + X, Points[hingeLines[j].X].Y + Y, Points[hingeLines[j].Y].X + X, Points[hingeLines[j].Y].Y + Y);
            }
            if (sPoints != null)
            {
                foreach (PointF p in sPoints)
                    g.DrawEllipse(pen, p.X + X - radHob, p.Y + Y - radHob, 2 * radHob, 2 * radHob);
            }
            if (DownLight)
                g.DrawEllipse(pen, LP[0].X + X - LRad, LP[0].Y + Y - LRad, 2 * LRad, 2 * LRad);
            if (ShowRefPoint())
                DrawRefPoint(g);
        }

        /// <summary>
        /// Turns the unit by rotation degrees about its centre, adding to its orientation. The
        /// plan points, hob rings, reference marker and light position are turned with it.
        /// </summary>
        public override void Rotate(double rotation)
        {
            // X and Y stay unchanged, so the unit turns about its own centre.
            unitOrientation = unitOrientation + rotation;
            Rotate2D(ref Points, rotation, centreX, centreY);
            Rotate2D(ref sPoints, rotation, centreX, centreY);
            Rotate2D(ref cPoints, rotation, centreX, centreY);
            Rotate2D(ref LP, rotation, centreX, centreY);
        }
    }
}
