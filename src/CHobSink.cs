/*
 * Models a sink or hob placed on a worktop plan, building its 2D outlines from a unit record's
 * width, depth and code and turning them into drawing, hit tests, a 3D sub-model and a splashback.
 * Resize picks the outer outline and sends the code to exactly one of the layout builders, which
 * fill the shared point arrays in local, unrotated coordinates. Rotate then turns all arrays about
 * the local centre and adds to the stored orientation, so every path that calls Resize (Init,
 * Clone, Change, FileRead) must follow it with Rotate to reapply the angle. X and Y are added only
 * when points are read out, drawn or hit-tested, so moving the item never rewrites the arrays.
 */
using System;
using System.Linq;
using System.Drawing;
using Microsoft.VisualBasic;

namespace LORDETRA
{
    [Microsoft.VisualBasic.CompilerServices.OptionText()]
    partial class CHobSink : LORDETRA.CItem
    {
        /// <summary>
        /// Unit record that every layout reads: Width, Depth, OverallDepth, Code, ExtraDim and
        /// Flags.
        /// </summary>
        private modUnit.TUnit mU;
        /// <summary>
        /// Base height handed to the 3D model and splashback; Top reports it plus 10.
        /// </summary>
        private short mDatum;
        /// <summary>
        /// Sum of every angle passed to Rotate; Clone and Change replay it after rebuilding the
        /// unrotated points.
        /// </summary>
        private double unitOrientation;
        /// <summary>
        /// Plan offset of the local origin; GetPoints, DrawPoly and DrawLines add X and Y to every
        /// stored point.
        /// </summary>
        private float X;
        private float Y;
        private int noPolyPoints;
        /// <summary>
        /// Outer outline in local coordinates, used for bounding boxes, snapping, rectangle and
        /// point hit tests and the splashback edge.
        /// </summary>
        private PointF[] Points;
        /// <summary>
        /// Inner surround outline; InnerBoundingBox and GetBoxPoints(false) read it.
        /// </summary>
        private PointF[] sPoints;
        /// <summary>
        /// Meaning depends on the layout: four corners per bowl for square sinks, one centre per
        /// bowl for round sinks, and one centre per ring for hobs.
        /// </summary>
        private PointF[] bPoints;
        /// <summary>
        /// Drainer outline, filled only by layouts that set mfDrainer.
        /// </summary>
        private PointF[] doPoints;
        /// <summary>
        /// Drainer lines stored as consecutive pairs; DrawLines draws 0-1, 2-3 and 4-5.
        /// </summary>
        private PointF[] dlPoints;
        /// <summary>
        /// Three-point reference marker, filled only by GetSinkPointsD and drawn only while
        /// ShowRefPoint holds.
        /// </summary>
        private PointF[] cPoints;
        /// <summary>
        /// Rotation pivot in local coordinates: half the width, and centreY is half the overall
        /// depth, not half of Depth.
        /// </summary>
        private float centreX;
        private float centreY;

        /// <summary>
        /// Set by the sink layouts; gates drainer drawing in DrawSink and is exposed as HasDrainer.
        /// </summary>
        private bool mfDrainer;
        /// <summary>
        /// Side flag; Create3D appends "H" to the face name when set. GetSinkPoints sets it from a
        /// trailing "R" for the 1000 codes but from a trailing "L" for S2BDL/S2BDR, as do the round
        /// layouts.
        /// </summary>
        private bool mfHand;

        /// <summary>
        /// Bowl count set by the sink layouts; GetHobPoints leaves it untouched.
        /// </summary>
        private int nBowls;           //  No of Bowls
        /// <summary>
        /// Always 4, 5 or 6 after GetHobPoints; Draw draws this many rings from bPoints.
        /// </summary>
        private int nHobRings;        //  Hob Hole Count
        /// <summary>
        /// Ring radius in whole units, the smaller of the width-based and depth-based estimates in
        /// GetHobPoints.
        /// </summary>
        private int radHob;           //  Hob Hole Radius

        /// <summary>
        /// EDGES is the X inset and EDGEF the Y inset of the rectangular surround; GAP also
        /// separates bowls from each other and from the drainer.
        /// </summary>
        private const float MM = 1f;
        private const float EDGES = 10f;
        private const float EDGEF = 30f;
        private const float GAP = 50f;     //  Gap between drainer and bowl

        /// <summary>
        /// Picks the blue pen over the black one in every draw routine.
        /// </summary>
        private bool mSelected;

        public CHobSink()
        {
            // Allocated up front with three zero points so ShowRefPoint-driven code can always
            // index cPoints[0], even for layouts that never fill it.
            this.cPoints = new PointF[3];
        }

        /// <summary>
        /// Creates a fresh item: datum from the room's surface height plus sDFL, points built,
        /// centre placed on the plan origin, no rotation, and selected.
        /// </summary>
        public void Init(modUnit.TUnit U)
        {
            // Create Sink/Hob
            this.mU = U;
            this.mDatum = (short)(modMain.Room.surfHeight + modMain.Room.sDFL);
            this.Resize();
            // With X = -centreX, CentreUnitX = centreX + X = 0, so the new item is centred on
            // (0,0).
            this.X = -this.centreX;
            this.Y = -this.centreY;
            this.unitOrientation = 0d;
            this.Selected = true;
        }

        /// <summary>
        /// Used only by Clone. Resize must run before Rotate because it rebuilds the arrays
        /// unrotated; on a new object unitOrientation starts at 0, so Rotate(rot) leaves it equal
        /// to rot.
        /// </summary>
        private void Init(modUnit.TUnit U, float XV, float YV, double rot, short Datum)
        {
            this.mU = U;
            this.Resize();
            this.X = XV;
            this.Y = YV;
            this.mDatum = Datum;
            this.Rotate(rot);
        }

        /// <summary>
        /// Rebuilds the copy from the unit, offset, orientation and datum rather than copying
        /// arrays, so the copy gets its own point arrays; its selection flag starts false.
        /// </summary>
        public override LORDETRA.CItem Clone
        {
            get
            {
                LORDETRA.CHobSink clsN = new LORDETRA.CHobSink();
                clsN.Init(this.mU, this.X, this.Y, this.unitOrientation, this.mDatum);
                return clsN;
            }
        }

        /// <summary>
        /// Swaps in a new unit while keeping the plan centre and the angle. Example: old width 600
        /// gives old centreX 300; new width 1000 gives 500; with X = 100, X becomes 100 + 300 - 500
        /// = -100, so CentreUnitX stays 400.
        /// </summary>
        internal override void Change(modUnit.TUnit U)
        {
            float oldCX = this.centreX, oldCY = this.centreY;
            this.mU = U;
            double oldUO = this.unitOrientation;
            // Zeroed so the later Rotate(oldUO) brings the total back to exactly oldUO instead of
            // doubling it.
            this.unitOrientation = 0d;
            this.Resize();
            // Shift is taken against the unrotated centres, before rotation, which is valid
            // because Rotate turns about the local centre and never moves X or Y.
            this.X = this.X + oldCX - this.centreX;
            this.Y = this.Y + oldCY - this.centreY;
            this.Rotate(oldUO);
            // Marks the design as changed so the unit swap is saved.
            modMain.Def.Dirty = true;
        }

        internal override modUnit.TUnit U
        {
            get
            {
                return this.mU;
            }
        }

        public int NumberOfBowls
        {
            get
            {
                return this.nBowls;
            }
        }

        /// <summary>
        /// Setting the datum also marks the design as changed.
        /// </summary>
        public override short Datum
        {
            get
            {
                return this.mDatum;
            }

            set
            {
                this.mDatum = value;
                modMain.Def.Dirty = true;
            }
        }

        public override bool SquareCorner
        {
            get
            {
                return this.mU.SquareCorner();
            }
        }

        /// <summary>
        /// True only when the trimmed code equals "1000 DCS" in any letter case; it selects both
        /// the hexagonal outline in Resize and GetSinkPointsD.
        /// </summary>
        public bool DiagCornerSink
        {
            get
            {
                bool DiagCornerSinkRet = default;
                string s = this.Code;

                if (s.ToUpper() == "1000 DCS")
                {
                    DiagCornerSinkRet = true;
                }
                return DiagCornerSinkRet;
            }
        }

        /// <summary>
        /// True only for the codes SRB, SRBDL and SRBDR in any case; codes merely containing "RBS"
        /// are handled by BorderRadius and GetBowlPoints but not here.
        /// </summary>
        private bool RoundSink
        {
            get
            {
                bool RoundSinkRet = default;
                string s = this.Code;

                if (s.ToUpper() == "SRB" | s.ToUpper() == "SRBDL" | s.ToUpper() == "SRBDR")
                {
                    RoundSinkRet = true;
                }
                return RoundSinkRet;
            }
        }

        // Sink/Hob

        public float BorderRadius
        {
            // For round codes, or any code containing "RBS", the radius is a fraction of the
            // smaller dimension less a fixed amount: half minus 90, or a quarter minus 55 when the
            // code has DL or DR. All other codes give 60.
            get
            {
                float BorderRadiusRet = default;
                if (this.RoundSink || this.Code.Contains("RBS"))
                {
                    float f = (float)0.5, p = (float)90.0;
                    if (this.Code.Contains("DL") | this.Code.Contains("DR"))
                    {
                        f = (float)0.25;
                        p = (float)55.0;
                    }
                    if (this.Depth > 0 & this.Width > 0)
                    {
                        // Example: width 1000, depth 500 gives 500 × 0.5 - 90 = 160 for SRB and
                        // 500 × 0.25 - 55 = 70 for SRBDL.
                        BorderRadiusRet = Math.Min(this.Depth, this.Width) * f - p;
                    }
                    else
                    {
                        // Reached when either dimension is zero or negative, so the larger one is
                        // used instead.
                        BorderRadiusRet = Math.Max(this.Depth, this.Width) * f - p;
                    }
                }
                else
                {
                    BorderRadiusRet = 60;
                }
                return BorderRadiusRet;
            }
        }

        public override string UserCode
        {
            get
            {
                string UserCodeRet = Microsoft.VisualBasic.Strings.Trim(this.mU.UserCode);
                return UserCodeRet;
            }
        }

        public override string Description
        {
            get
            {
                string DescriptionRet = Microsoft.VisualBasic.Strings.Trim(this.mU.Description);
                return DescriptionRet;
            }
        }

        public override float CentreUnitX
        {
            get
            {
                float CentreUnitXRet = default;
                // Plan position of the rotation pivot; since Rotate turns about this point it does
                // not change when the item is rotated.
                CentreUnitXRet = this.centreX + this.X;
                return CentreUnitXRet;
            }
        }

        // Sink/Hob

        public override float CentreUnitY
        {
            get
            {
                float CentreUnitYRet = default;
                CentreUnitYRet = this.centreY + this.Y;
                return CentreUnitYRet;
            }
        }

        // Sink/Hob

        public override double Angle
        {
            get
            {
                return this.unitOrientation;
            }
        }

        // Sink/Hob

        public override bool Selected
        {
            get
            {
                return this.mSelected;
            }

            set
            {
                this.mSelected = value;
            }
        }

        public override short Width
        {
            get
            {
                return this.mU.Width;
            }
        }

        // Sink/Hob

        public override short Depth
        {
            get
            {
                return this.mU.Depth;
            }
        }

        // Sink/Hob

        public override string Code
        {
            get
            {
                // All code tests in the class go through this trimmed value, so surrounding spaces
                // in the unit code never affect layout choice.
                string CodeRet = Microsoft.VisualBasic.Strings.Trim(this.mU.Code);
                return CodeRet;
            }
        }

        // Sink/Hob

        public PointF[] GetBoxPoints(bool useOuter)
        {
            // Returns a placed copy with X and Y added: the outer outline when useOuter is set,
            // otherwise the surround.
            PointF[] p = new PointF[] { };
            if (useOuter)
            {
                p = this.GetPoints(ref this.Points);
            }
            else
            {
                p = this.GetPoints(ref this.sPoints);
            }
            return p;
        }

        /// <summary>
        /// Round sinks keep only bowl centres in bPoints, so each centre is expanded into four
        /// corners of a square of half-side BorderRadius, ordered (+,-), (+,+), (-,+), (-,-).
        /// Example: centre (500,300), radius 160 gives (660,140), (660,460), (340,460), (340,140).
        /// The square is built along the plan axes around the already rotated centre. Other layouts
        /// return the stored bowl corners or ring centres as placed copies.
        /// </summary>
        public PointF[] GetBowlPoints()
        {
            int i, n;
            if (this.RoundSink || this.Code.Contains("RBS"))
            {
                // Four corners per bowl.
                var bb = new PointF[this.nBowls * 4 - 1 + 1];
                n = this.nBowls - 1;
                for (i = 0; i <= n; i += 1)
                {
                    bb[i * 4].X = this.bPoints[i].X + this.BorderRadius;
                    bb[i * 4].Y = this.bPoints[i].Y - this.BorderRadius;
                    bb[i * 4 + 1].X = this.bPoints[i].X + this.BorderRadius;
                    bb[i * 4 + 1].Y = this.bPoints[i].Y + this.BorderRadius;
                    bb[i * 4 + 2].X = this.bPoints[i].X - this.BorderRadius;
                    bb[i * 4 + 2].Y = this.bPoints[i].Y + this.BorderRadius;
                    bb[i * 4 + 3].X = this.bPoints[i].X - this.BorderRadius;
                    bb[i * 4 + 3].Y = this.bPoints[i].Y - this.BorderRadius;
                }
                return this.GetPoints(ref bb);
            }
            else
            {
                return this.GetPoints(ref this.bPoints);
            }
        }

        /// <summary>
        /// Box of the placed outer outline; while a diagonal corner sink is being dragged the
        /// reference apex cPoints[0] is appended so the box also covers the marker.
        /// </summary>
        public override System.Drawing.RectangleF BoundingBox()
        {
            System.Drawing.RectangleF BoundingBoxRet = default;
            PointF[] P = this.GetPoints(ref this.Points);
            if (this.ShowRefPoint())
            {
                // Grows the copy by one element, keeping the existing points, to make room for the
                // apex.
                P = (PointF[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(P, new PointF[Microsoft.VisualBasic.Information.UBound(P) + 1 + 1]);
                P[Microsoft.VisualBasic.Information.UBound(P)].X = this.cPoints[0].X + this.X;
                P[Microsoft.VisualBasic.Information.UBound(P)].Y = this.cPoints[0].Y + this.Y;
            }
            BoundingBoxRet = modFunctions.BoundingRectangle(P);
            return BoundingBoxRet;
        }

        /// <summary>
        /// Create3D passes this box to the room to read the worktop height under an inset unit.
        /// </summary>
        public RectangleF InnerBoundingBox()
        {
            PointF[] P = this.GetPoints(ref this.sPoints);
            return modFunctions.BoundingRectangle(P);
        }

        /// <summary>
        /// Draws the outer outline, then the reference triangle when ShowRefPoint holds.
        /// </summary>
        private void DrawOuter(System.Drawing.Graphics g)
        {
            this.DrawPoly(g, this.Points, -1, -1);
            if (this.ShowRefPoint())
            {
                this.DrawPoly(g, this.cPoints, -1, -1);
            }
        }


        /// <summary>
        /// Only for a diagonal corner sink that is the current item of a selection drag.
        /// </summary>
        private bool ShowRefPoint()
        {
            // Sink/Hob
            if (this.DiagCornerSink & (modMain.Selection.Dragging & modMain.Selection.CurrentItem == this))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a new array of the same length holding each point plus X + dx and Y + dy; the
        /// stored array is only read, so stored points stay in local coordinates.
        /// </summary>
        private PointF[] GetPoints(ref PointF[] iP, float dx = 0f, float dy = 0f)
        {
            int i, n = Information.UBound(iP);
            PointF[] P = new PointF[n + 1];
            n = Information.UBound(iP);
            for (i = 0; i <= n; i += 1)
            {
                P[i].X = iP[i].X + this.X + dx;
                P[i].Y = iP[i].Y + this.Y + dy;
            }
            return P;
        }

        /// <summary>
        /// Builds the top as a sub-model named after the unit's second face, with "H" appended for
        /// a handed unit, sized by width and depth and placed at the plan centre with the current
        /// angle.
        /// </summary>
        public override void Create3D()
        {
            short Datum;
            string TopFace;
            LORDETRA.CModel clsN;
            TopFace = Microsoft.VisualBasic.Strings.Trim(this.mU.Face2);
            if (this.mfHand)
            {
                TopFace = TopFace + "H";
            }
            Datum = this.mDatum;
            // For an inset unit the base is lowered by the worktop height found under the inner
            // surround.
            if ((this.mU.Flags & modUnit.ufINSET) > 0)
            {
                Datum = (short)(Datum - modMain.Room.GetWorktopHeight(this.InnerBoundingBox()));
            }
            // A finish override passes the unit's finish colour; otherwise -1 is passed in its
            // place.
            if ((this.mU.Flags & modUnit.ufOVERRIDE_FINISH) > 0)
            {
                clsN = new LORDETRA.CModel();
                clsN.CreateAsSubModel(TopFace, this.mU.Width, this.mU.Depth, 160, this.CentreUnitX, this.CentreUnitY, Datum, this.unitOrientation, this.mU.Finish.Colour);
            }
            else
            {
                clsN = new LORDETRA.CModel();
                clsN.CreateAsSubModel(TopFace, this.mU.Width, this.mU.Depth, 160, this.CentreUnitX, this.CentreUnitY, Datum, this.unitOrientation, -1L);
            }
            // The splashback is added only when the unit carries the splashback flag, and
            // AddSplashBack itself returns early for anything but a hob.
            if ((this.mU.Flags & modUnit.ufSPLASHBACK) > 0)
            {
                this.AddSplashBack();
            }
        }

        /// <summary>
        /// Builds a vertical steel face standing on the outline edge from Points[0] to Points[3],
        /// which for the plain outline is the back edge, rising from mDatum by the unit's ExtraDim.
        /// It uses mDatum, not the inset-adjusted base from Create3D.
        /// </summary>
        private void AddSplashBack()
        {
            // Sink/Hob
            // Add Splashback using EXTRA HEIGHT to indicate Back-Up height required
            if (!this.mU.Hob())
            {
                return;
            }
            modMain.Point3D A, B, C, D;
            LORDETRA.CPolygon pgon;
            // SetPoint takes plan X, then height, then plan Y as its third argument; the points
            // are already rotated, so the face follows the item's angle.
            A = modFunctions.SetPoint(this.Points[0].X + this.X, this.mDatum, this.Points[0].Y + this.Y);
            B = modFunctions.SetPoint(this.Points[3].X + this.X, this.mDatum, this.Points[3].Y + this.Y);
            C = modFunctions.SetPoint(this.Points[0].X + this.X, (short)(this.mDatum + this.mU.ExtraDim), this.Points[0].Y + this.Y);
            D = modFunctions.SetPoint(this.Points[3].X + this.X, (short)(this.mDatum + this.mU.ExtraDim), this.Points[3].Y + this.Y);
            // Order A, B, D, C walks bottom-left, bottom-right, top-right, top-left, closing the
            // quad without crossing.
            pgon = new LORDETRA.CPolygon(A, B, D, C);
            pgon.FaceType = LORDETRA.CPolygon.FaceTypeEnum.ftSPLASHBACK;
            pgon.Flags = 1;
            pgon.SetFinish(modMain.colType.colSTEEL, false, false);
            modMain.Scene.AddFace(pgon, true);
        }

        /// <summary>
        /// Dark faces (lightness below 6) are forced to white in OLE colour form; lighter ones keep
        /// their colour and get "C" appended to their graphic name.
        /// </summary>
        private void CheckLightness(ref CPolygon pgon)
        {
            if (modFunctions.Lightness(pgon.Color) < 6)
            {
                pgon.Color = ColorTranslator.ToOle(Color.White);
            }
            else
            {
                pgon.Graphic += "C";
            }
        }

        /// <summary>
        /// Reads in a fixed order: unit, X and Y as doubles, datum as a 16-bit value, angle as a
        /// double, then one 32-bit value that is read only to keep the stream aligned.
        /// </summary>
        public override void FileRead(CBinaryReader br)
        {
            this.mU = br.ReadUnit(-1L);
            this.X = (float)br.ReadDouble();
            this.Y = (float)br.ReadDouble();
            // From format version 8 the stored position is treated as the centre, so half the
            // width and half the overall depth are taken off to get back the local-origin offset.
            if (modMain.FileFormatVersion >= 8)
            {
                this.X -= this.mU.Width / 2f;
                this.Y -= this.mU.OverallDepth() / 2f;
            }
            this.mDatum = br.ReadInt16();
            double angle = br.ReadDouble();
            br.ReadInt32();
            // Resize rebuilds unrotated points, then Rotate applies the saved angle on top of the
            // zero orientation of a fresh object.
            this.Resize();
            this.Rotate(angle);
        }

        /// <summary>
        /// Rectangular sink layout: each recognised code sets bowl and drainer widths and X
        /// positions, then shared code builds bowl rectangles, the surround and, if there is one,
        /// the drainer. For an unknown code the widths and positions stay 0, one bowl is built, and
        /// mfDrainer and mfHand keep earlier values.
        /// </summary>
        private void GetSinkPoints()
        {
            string code;
            float depD;
            float bowlW = 0f, drainW = 0f, bowlX = 0f, drainX = 0f, bowl2W = 0f, bowl2X = 0f;
            code = Microsoft.VisualBasic.Strings.Trim(this.mU.Code);
            // depD is the height of the second bowl; SBL/SBR shorten it further by GAP.
            depD = this.mU.Depth - 160f;
            this.nBowls = 1;
            string upperCode = code.ToUpper();
            if (upperCode == "1000 SL" || upperCode == "1000 SR")
            {
                this.mfHand = Microsoft.VisualBasic.Strings.Right(code, 1).ToUpper() == "R";
                this.nBowls = 1;
                this.mfDrainer = true;
                // Example width 1000: bowlW = (1000 - 170) / 2 = 415. Left hand puts the bowl at
                // 60 and the drainer at 60 + 415 + 50 = 525; right hand puts the bowl at 1000 -
                // 475 = 525 and the drainer at 60.
                bowlW = (this.mU.Width - 20f - 150f) / 2f;
                drainW = bowlW;
                if (this.mfHand)
                {
                    bowlX = this.mU.Width - (bowlW + EDGES + GAP);
                    drainX = 60;
                }
                else
                {
                    bowlX = 60;
                    drainX = bowlX + bowlW + GAP;
                }
            }
            else if (upperCode == "1000 SBL" || upperCode == "1000 SBR")
            {
                this.mfHand = Microsoft.VisualBasic.Strings.Right(code, 1).ToUpper() == "R";
                this.nBowls = 2;
                this.mfDrainer = true;
                bowl2W = 150f;
                // Example width 1000: bowlW = (1000 - 370) / 2 = 315. Right hand gives drainer 60,
                // small bowl at 60 + 315 + 50 = 425, main bowl at 425 + 150 + 50 = 625, ending at
                // 940.
                bowlW = (this.mU.Width - 20f - 200f - bowl2W) / 2f;
                drainW = bowlW;
                depD -= GAP;
                if (this.mfHand)
                {
                    drainX = 60;
                    bowl2X = drainX + drainW + GAP;
                    bowlX = bowl2X + bowl2W + GAP;
                }
                else
                {
                    bowlX = 60;
                    bowl2X = bowlX + bowlW + GAP;
                    drainX = bowl2X + bowl2W + GAP;
                }
            }
            else if (upperCode == "S1B")
            {
                // Single bowl spanning the width less 120, starting at 60.
                bowlW = this.mU.Width - 20f - 100f;
                bowlX = 60;
                this.nBowls = 1;
                this.mfDrainer = false;
            }
            else if (upperCode == "S2B")
            {
                bowlW = (this.mU.Width - 20f - 150f) / 2f;
                bowl2W = bowlW;
                bowlX = 60;
                bowl2X = bowlX + bowlW + GAP;
                this.nBowls = 2;
                this.mfDrainer = false;
            }
            else if (upperCode == "S2BDL" || upperCode == "S2BDR")
            {
                this.mfHand = Microsoft.VisualBasic.Strings.Right(code, 1).ToUpper() == "L";
                this.nBowls = 2;
                this.mfDrainer = true;
                // Example width 1000: bowlW = 390 / 1.5 = 260, drainW = 1000 - (520 + 220) = 260.
                // With a trailing L: drainer 60, second bowl 370, first bowl 680, ending at 940.
                bowlW = (this.mU.Width / 2f - 110f) / 1.5f;
                bowl2W = bowlW;
                drainW = this.mU.Width - (2f * bowlW + 20f + 200f);
                if (this.mfHand)
                {
                    drainX = 60;
                    bowl2X = drainX + drainW + GAP;
                    bowlX = bowl2X + bowl2W + GAP;
                }
                else
                {
                    bowlX = 60;
                    bowl2X = bowlX + bowlW + GAP;
                    drainX = bowl2X + bowl2W + GAP;
                }
            }

            // Create bowl points
            this.bPoints = new PointF[this.nBowls * 4 - 1 + 1];
            // First bowl runs from y 80 to Depth - 80.
            this.bPoints[0].X = bowlX;
            this.bPoints[0].Y = 80;
            this.bPoints[1].X = bowlX + bowlW;
            this.bPoints[1].Y = 80;
            this.bPoints[2].X = bowlX + bowlW;
            this.bPoints[2].Y = this.mU.Depth - 80;
            this.bPoints[3].X = bowlX;
            this.bPoints[3].Y = this.mU.Depth - 80;
            if (this.nBowls > 1)
            {
                this.bPoints[4].X = bowl2X;
                // The second bowl's bottom always sits at Depth - 80. Example depth 600: depD 440
                // gives top 80, same as bowl one; for SBL/SBR depD 390 gives top 130, a shorter
                // bowl.
                this.bPoints[4].Y = this.mU.Depth - (depD + EDGEF + GAP);
                this.bPoints[5].X = bowl2X + bowl2W;
                this.bPoints[5].Y = this.bPoints[4].Y;
                this.bPoints[6].X = bowl2X + bowl2W;
                this.bPoints[6].Y = this.bPoints[4].Y + depD;
                this.bPoints[7].X = bowl2X;
                this.bPoints[7].Y = this.bPoints[6].Y;
            }

            // Create surround points
            this.sPoints = new PointF[4];
            // Rectangular surround inset EDGES on the sides and EDGEF front and back.
            this.sPoints[0].X = EDGES;
            this.sPoints[0].Y = EDGEF;
            this.sPoints[1].X = this.mU.Width - EDGES;
            this.sPoints[1].Y = EDGEF;
            this.sPoints[2].X = this.mU.Width - EDGES;
            this.sPoints[2].Y = this.mU.Depth - EDGEF;
            this.sPoints[3].X = EDGES;
            this.sPoints[3].Y = this.mU.Depth - EDGEF;

            // Create metal drainer points

            if (!this.mfDrainer)
            {
                // Without a drainer, doPoints and dlPoints are not rebuilt here.
                return;
            }

            this.doPoints = new PointF[4];
            this.doPoints[0].X = drainX;
            this.doPoints[0].Y = 80;
            this.doPoints[1].X = drainX + drainW;
            this.doPoints[1].Y = 80;
            this.doPoints[2].X = drainX + drainW;
            this.doPoints[2].Y = this.mU.Depth - 80;
            this.doPoints[3].X = drainX;
            this.doPoints[3].Y = this.mU.Depth - 80;

            // Create drainer line points
            this.dlPoints = new PointF[6];
            // d is a quarter of the drainer's height, giving three cross lines. Example depth 600:
            // d = 110, lines at y 190, 300 and 410.
            float d = modFunctions.Distance(this.doPoints[1], this.doPoints[2]) / 4f;
            this.dlPoints[0].X = drainX;
            this.dlPoints[0].Y = 80 + d;
            this.dlPoints[1].X = drainX + drainW;
            this.dlPoints[1].Y = 80 + d;
            this.dlPoints[2].X = drainX;
            this.dlPoints[2].Y = 80 + 2 * d;
            this.dlPoints[3].X = drainX + drainW;
            this.dlPoints[3].Y = 80 + 2 * d;
            this.dlPoints[4].X = drainX;
            this.dlPoints[4].Y = 80 + 3 * d;
            this.dlPoints[5].X = drainX + drainW;
            this.dlPoints[5].Y = 80 + 3 * d;
        }

        /// <summary>
        /// Round sink layout: bowl centres, the rectangular surround and, for the drainer codes,
        /// three drainer lines; mfDrainer is cleared even then, and DrawRoundSink draws the lines
        /// anyway.
        /// </summary>
        private void GetSinkPointsR()
        {
            string code;
            float xDR;
            code = Microsoft.VisualBasic.Strings.Trim(this.mU.Code);
            this.mfDrainer = false;
            // A trailing L puts the drainer lines at x 75, otherwise at Width - 435.
            this.mfHand = Microsoft.VisualBasic.Strings.Right(code, 1).ToUpper() == "L";
            if (this.mfHand)
            {
                xDR = 75;
            }
            else
            {
                xDR = this.mU.Width - EDGEF - 225f - 180f;
            }

            // Create bowl points
            string upperCode = code.ToUpper();
            if (upperCode == "SRBDL" || upperCode == "SRBDR")
            {
                this.nBowls = 2;
                this.dlPoints = new PointF[6];
                this.dlPoints[0].X = xDR + 25;
                this.dlPoints[0].Y = this.mU.Depth / 2f - 180f + 90f;
                this.dlPoints[1].X = xDR + 360 - 25;
                this.dlPoints[1].Y = this.dlPoints[0].Y;
                this.dlPoints[2].X = xDR;
                this.dlPoints[2].Y = this.dlPoints[0].Y + 90;
                this.dlPoints[3].X = xDR + 360;
                this.dlPoints[3].Y = this.dlPoints[2].Y;
                this.dlPoints[4].X = xDR + 25;
                this.dlPoints[4].Y = this.dlPoints[3].Y + 90;
                this.dlPoints[5].X = xDR + 360 - 25;
                this.dlPoints[5].Y = this.dlPoints[4].Y;
            }
            else if (upperCode == "SRB")
            {
                this.nBowls = 1;
            }

            // One element per bowl, since round bowls are stored as centres.
            this.bPoints = new PointF[this.nBowls - 1 + 1];
            if (this.nBowls == 1)
            {
                this.bPoints[0].X = this.mU.Width / 2f;
                this.bPoints[0].Y = this.mU.Depth / 2f;
            }
            else
            {
                // Two bowls sit at 255 from each side, i.e. 225 plus EDGEF.
                this.bPoints[0].X = 255;
                this.bPoints[0].Y = this.mU.Depth / 2f;
                this.bPoints[1].X = this.mU.Width - 225 - EDGEF;
                this.bPoints[1].Y = this.mU.Depth / 2f;
            }

            // Create surround points
            this.sPoints = new PointF[4];
            this.sPoints[0].X = EDGES;
            this.sPoints[0].Y = EDGEF;
            this.sPoints[1].X = this.mU.Width - EDGES;
            this.sPoints[1].Y = EDGEF;
            this.sPoints[2].X = this.mU.Width - EDGES;
            this.sPoints[2].Y = this.mU.Depth - EDGEF;
            this.sPoints[3].X = EDGES;
            this.sPoints[3].Y = this.mU.Depth - EDGEF;
        }

        /// <summary>
        /// L-shaped corner sink: two bowls mirror each other across the diagonal, with a chamfered
        /// drainer in the corner. Example width 1000, depth 600: xDR = 440, xDL = 400, first bowl
        /// (80,940) (80,540) (520,540) (520,940), second bowl (940,80) (940,520) (540,520)
        /// (540,80).
        /// </summary>
        private void GetSinkPointsL()
        {
            float xDL;
            this.nBowls = 2;
            this.mfHand = false;
            this.mfDrainer = true;
            float xBL, xBR, xDR;
            xBL = 80;
            xBR = 60;
            xDR = this.mU.Depth - 160f;
            xDL = this.mU.Width - this.mU.Depth;
            this.bPoints = new PointF[8];
            this.bPoints[0].X = xBL;
            this.bPoints[0].Y = this.mU.Width - xBR;
            this.bPoints[1].X = xBL;
            this.bPoints[1].Y = this.mU.Width - (xBR + xDL);
            this.bPoints[2].X = xBL + xDR;
            this.bPoints[2].Y = this.mU.Width - (xBR + xDL);
            this.bPoints[3].X = xBL + xDR;
            this.bPoints[3].Y = this.mU.Width - xBR;
            this.bPoints[4].X = this.mU.Width - xBR;
            this.bPoints[4].Y = xBL;
            this.bPoints[5].X = this.mU.Width - xBR;
            this.bPoints[5].Y = xBL + xDR;
            this.bPoints[6].X = this.mU.Width - (xBR + xDL);
            this.bPoints[6].Y = xBL + xDR;
            this.bPoints[7].X = this.bPoints[6].X;
            this.bPoints[7].Y = xBL;
            // Seven-point surround with a chamfer running from (30,180) to (180,30) at the inner
            // corner.
            this.sPoints = new PointF[7];
            this.sPoints[0].X = this.mU.Width - EDGES;
            this.sPoints[0].Y = EDGEF;
            this.sPoints[1].X = this.mU.Width - EDGES;
            this.sPoints[1].Y = this.mU.Depth - EDGEF;
            this.sPoints[2].X = this.mU.Depth - EDGEF;
            this.sPoints[2].Y = this.mU.Depth - EDGEF;
            this.sPoints[3].X = this.mU.Depth - EDGEF;
            this.sPoints[3].Y = this.mU.Width - EDGES;
            this.sPoints[4].X = EDGEF;
            this.sPoints[4].Y = this.mU.Width - EDGES;
            this.sPoints[5].X = EDGEF;
            this.sPoints[5].Y = 180;
            this.sPoints[6].X = 180;
            this.sPoints[6].Y = EDGEF;
            this.doPoints = new PointF[5];
            // Same example: outer = 1000 - 510 = 490, giving drainer corners (80,490), (80,230),
            // (230,80), (490,80), (490,490).
            float outer = this.mU.Width - (xBR + xDL + GAP);
            this.doPoints[0].X = xBL;
            this.doPoints[0].Y = outer;
            this.doPoints[1].X = xBL;
            this.doPoints[1].Y = xBL + 150f;
            this.doPoints[2].X = xBL + 150f;
            this.doPoints[2].Y = xBL;
            this.doPoints[3].X = outer;
            this.doPoints[3].Y = xBL;
            this.doPoints[4].X = outer;
            this.doPoints[4].Y = outer;
            this.dlPoints = new PointF[6];
            // Each line starts on the drainer's edge and runs at 45 degrees: (80,230) to
            // (340,490), (230,80) to (490,340), and from the chamfer midpoint (155,155) to
            // (490,490) in the example.
            this.dlPoints[0] = this.doPoints[1];
            this.dlPoints[1] = this.doPoints[0];
            this.dlPoints[1].X += modFunctions.Distance(doPoints[0], doPoints[1]);
            this.dlPoints[2] = this.doPoints[2];
            this.dlPoints[3] = this.doPoints[3];
            this.dlPoints[3].Y += modFunctions.Distance(doPoints[2], doPoints[3]);
            this.dlPoints[4].X = this.doPoints[1].X + (this.doPoints[2].X - this.doPoints[1].X) / 2f;
            this.dlPoints[4].Y  = this.doPoints[1].Y + (this.doPoints[2].Y - this.doPoints[1].Y) / 2f;
            this.dlPoints[5]  = this.doPoints[4];
        }

        /// <summary>
        /// Diagonal corner sink: builds a hexagonal surround and a main bowl centred on x = 0, then
        /// shifts both by half the width; drainer and cPoints are built directly in local
        /// coordinates. Example width 1000, depth 600: dep 540, D 490, E 310, XU 130, surround
        /// (630,570) (370,570) (10,210) (190,30) (810,30) (990,210).
        /// </summary>
        private void GetSinkPointsD()
        {

            // Create sh points
            this.nBowls = 2;
            this.mfHand = false;
            this.mfDrainer = true;
            float dep, D, E, XU, XC;
            dep = this.mU.Depth - 60f;
            D = this.mU.Width / 2f - EDGES;
            E = D - dep / 3f;
            XU = D - 2f * dep / 3f;
            this.sPoints = new PointF[6];
            this.sPoints[0].X = XU;
            this.sPoints[0].Y = EDGEF + dep;
            this.sPoints[1].X = -XU;
            this.sPoints[1].Y = EDGEF + dep;
            this.sPoints[2].X = -D;
            this.sPoints[2].Y = EDGEF + dep / 3f;
            this.sPoints[3].X = -E;
            this.sPoints[3].Y = EDGEF;
            this.sPoints[4].X = E;
            this.sPoints[4].Y = EDGEF;
            this.sPoints[5].X = D;
            this.sPoints[5].Y = EDGEF + dep / 3f;
            modFunctions.Translate2D(ref this.sPoints, this.mU.Width / 2f, 0f);

            // Create bowl points

            this.bPoints = new PointF[8];
            // Main bowl spans x -130..130 and y 80..520 before the shift; the second bowl is a
            // four-sided shape with one sloped side, x 180..330 in the example.
            XC = XU;
            this.bPoints[0].X = -XC;
            this.bPoints[0].Y = EDGEF + dep - GAP;
            this.bPoints[1].X = -XC;
            this.bPoints[1].Y = 80;
            this.bPoints[2].X = XC;
            this.bPoints[2].Y = 80;
            this.bPoints[3].X = XC;
            this.bPoints[3].Y = EDGEF + dep - GAP;
            this.bPoints[4].X = XC + GAP;
            this.bPoints[4].Y = EDGEF + dep - 100f;
            this.bPoints[5].X = XC + GAP;
            this.bPoints[5].Y = 130f;
            this.bPoints[6].X = XC + GAP + 150f;
            this.bPoints[6].Y = 130f;
            this.bPoints[7].X = XC + GAP + 150f;
            this.bPoints[7].Y = EDGEF + dep - 100f - 150f;

            modFunctions.Translate2D(ref this.bPoints, this.mU.Width / 2f, 0f);

            // Create drainer points

            this.doPoints = new PointF[4];
            // Example: dist 320, tilt 260, shelfD 130 give drainer (320,470), (60,210), (190,80),
            // (320,80); both sloped sides run at 45 degrees because tilt equals twice shelfD by
            // construction.
            float dist = this.mU.Width / 2f - XU - GAP;
            float tilt = 2f * dep / 3f - 100f;
            float shelfD = dep / 3f - GAP;
            this.doPoints[0].X = dist;
            this.doPoints[0].Y = EDGEF + dep - 100f;
            this.doPoints[1].X = dist - tilt;
            this.doPoints[1].Y = EDGEF + dep / 3f;
            this.doPoints[2].X = dist - tilt + shelfD;
            this.doPoints[2].Y = 80;
            this.doPoints[3].X = dist;
            this.doPoints[3].Y = 80;

            // Create drainer line points

            this.dlPoints = new PointF[6];
            // L is a quarter of the drainer's right edge; each line's left end is set back so it
            // lands on a sloped side. Example: L 97.5, lines from (92.5,177.5), (125,275),
            // (222.5,372.5) to x 320.
            float L = modFunctions.Distance(doPoints[0], doPoints[3]) / 4f;
            float A = modFunctions.Distance(doPoints[2], doPoints[3]) + L;
            this.dlPoints[0].X = dist - A;
            this.dlPoints[0].Y = 80 + L;
            this.dlPoints[1].X = dist;
            this.dlPoints[1].Y = 80 + L;
            A = 2f * L;
            this.dlPoints[2].X = dist - A;
            this.dlPoints[2].Y = 80 + 2 * L;
            this.dlPoints[3].X = dist;
            this.dlPoints[3].Y = 80 + 2 * L;
            A = L;
            this.dlPoints[4].X = dist - A;
            this.dlPoints[4].Y = 80 + 3 * L;
            this.dlPoints[5].X = dist;
            this.dlPoints[5].Y = 80 + 3 * L;
            // Reference triangle: apex at mid-width, ExtraDim in from the depth, base corners 50
            // further back and 50 either side.
            this.cPoints[0].X = this.mU.Width / 2f;
            this.cPoints[0].Y = (float)(this.mU.Depth - this.mU.ExtraDim);
            this.cPoints[1].X = this.cPoints[0].X - GAP;
            this.cPoints[1].Y = this.cPoints[0].Y + GAP;
            this.cPoints[2].X = this.cPoints[0].X + GAP;
            this.cPoints[2].Y = this.cPoints[0].Y + GAP;
        }

        // Sink/Hob
        private void GetHobPoints()
        {
            // Create Hob Points
            this.nHobRings = 4;
            // Text comparison ignores case; 6B/6P is checked last, so it wins over 5B/5P if both
            // appear.
            if (Microsoft.VisualBasic.Strings.InStr(this.mU.Code, "5B", CompareMethod.Text) > 0 | Microsoft.VisualBasic.Strings.InStr(this.mU.Code, "5P", CompareMethod.Text) > 0)
            {
                this.nHobRings = 5;
            }
            if (Microsoft.VisualBasic.Strings.InStr(this.mU.Code, "6B", CompareMethod.Text) > 0 | Microsoft.VisualBasic.Strings.InStr(this.mU.Code, "6P", CompareMethod.Text) > 0)
            {
                this.nHobRings = 6;
            }
            switch (this.nHobRings)
            {
                case 4:
                    {
                        int X, Y;
                        // Radius is the smaller of two rounded estimates; Math.Round rounds halves
                        // to even. Example 600 by 600: X = round(103.75) = 104, Y = round(87.5) =
                        // 88, so radHob = 88.
                        X = (int)Math.Round((this.mU.Width - 185) / 4.0);
                        Y = (int)Math.Round((this.mU.Depth - 250) / 4.0);
                        if (X > Y)
                        {
                            this.radHob = Y;
                        }
                        else
                        {
                            this.radHob = X;
                        }
                        this.bPoints = new PointF[4];
                        break;
                    }

                case 5:
                    {
                        int X, Y;
                        X = (int)Math.Round((this.mU.Width - 135) / 6.0);
                        Y = (int)Math.Round((this.mU.Depth - 250) / 4.0);
                        if (X > Y)
                        {
                            this.radHob = Y;
                        }
                        else
                        {
                            this.radHob = X;
                        }
                        this.bPoints = new PointF[5];
                        // Fifth ring at the centre; Width / 2 is integer division before
                        // conversion.
                        this.bPoints[4].X = (int)(this.mU.Width / 2);
                        this.bPoints[4].Y = (int)(this.mU.Depth / 2);
                        break;
                    }

                case 6:
                    {
                        int X, Y;
                        X = (int)Math.Round((this.mU.Width - 235) / 6.0);
                        Y = (int)Math.Round((this.mU.Depth - 250) / 4.0);
                        if (X > Y)
                        {
                            this.radHob = Y;
                        }
                        else
                        {
                            this.radHob = X;
                        }
                        this.bPoints = new PointF[6];
                        this.bPoints[4].X = (int)(this.mU.Width / 2);
                        // Sixth layout adds a middle column of two rings level with the front and
                        // back pairs.
                        this.bPoints[4].Y = this.radHob + 100;
                        this.bPoints[5].X = (int)(this.mU.Width / 2);
                        this.bPoints[5].Y = this.mU.Depth - (this.radHob + 100);
                        break;
                    }
            }
            // Four corner rings, inset radHob + 67.5 from the sides and radHob + 100 from front
            // and back. Example 600 by 600 with radius 88: (155.5,188), (444.5,188), (444.5,412),
            // (155.5,412).
            this.bPoints[0].X = this.radHob + 67.5F;
            this.bPoints[0].Y = this.radHob + 100;
            this.bPoints[1].X = this.mU.Width - (this.radHob + 67.5F);
            this.bPoints[1].Y = this.radHob + 100;
            this.bPoints[2].X = this.mU.Width - (this.radHob + 67.5F);
            this.bPoints[2].Y = this.mU.Depth - (this.radHob + 100);
            this.bPoints[3].X = this.radHob + 67.5F;
            this.bPoints[3].Y = this.mU.Depth - (this.radHob + 100);
            this.sPoints = new PointF[4];
            this.sPoints[0].X = EDGES;
            this.sPoints[0].Y = EDGEF;
            this.sPoints[1].X = this.mU.Width - EDGES;
            this.sPoints[1].Y = EDGEF;
            this.sPoints[2].X = this.mU.Width - EDGES;
            this.sPoints[2].Y = this.mU.Depth - EDGEF;
            this.sPoints[3].X = EDGES;
            this.sPoints[3].Y = this.mU.Depth - EDGEF;
        }

        /// <summary>
        /// Each round bowl is two circles of diameter 450 and 360 around its centre, followed by
        /// any drainer lines.
        /// </summary>
        private void DrawRoundSink(System.Drawing.Graphics g)
        {
            // Sink/Hob
            System.Drawing.Pen gPen;
            if (this.mSelected)
            {
                gPen = modMain.Draw2D.BluePen;
            }
            else
            {
                gPen = modMain.Draw2D.BlackPen;
            }

            int i, n;
            n = this.nBowls - 1;
            for (i = 0; i <= n; i += 1)
            {
                // The white fill is skipped when printing and while this item is selected during a
                // drag.
                if (!(modMain.Printing | (this.mSelected & modMain.Selection.Dragging)))
                {
                    g.FillEllipse(Brushes.White, this.bPoints[i].X + this.X - 225, this.bPoints[i].Y + this.Y - 225, 450, 450);
                }
                g.DrawEllipse(gPen, this.bPoints[i].X + this.X - 225, this.bPoints[i].Y + this.Y - 225, 450, 450);
                g.DrawEllipse(gPen, this.bPoints[i].X + this.X - 180, this.bPoints[i].Y + this.Y - 180, 360, 360);
            }
            this.DrawLines(g, ref this.dlPoints);
        }

        /// <summary>
        /// Draws a closed polygon through numPts points starting at ordpt; -1 for either means the
        /// whole array. Example ordpt 4, numPts 4: edges 4-5, 5-6, 6-7, then the closing edge 7-4.
        /// </summary>
        private void DrawPoly(System.Drawing.Graphics g, System.Drawing.PointF[] P, int ordpt = -1, int numPts = -1)
        {
            System.Drawing.SizeF off = new SizeF(this.X, this.Y);
            System.Drawing.Pen gPen;
            if (this.mSelected)
            {
                gPen = modMain.Draw2D.BluePen;
            }
            else
            {
                gPen = modMain.Draw2D.BlackPen;
            }
            if (ordpt == -1)
            {
                ordpt = Information.LBound(P, 1);
            }
            if (numPts == -1)
            {
                numPts = Information.UBound(P, 1) + 1;
            }
            int i, n = ordpt + numPts - 2;
            for (i = ordpt; i <= n; i += 1)
            {
                g.DrawLine(gPen, P[i] + off, P[i+1] + off);
            }
            g.DrawLine(gPen, P[ordpt + numPts - 1] + off, P[ordpt] + off);
        }

        /// <summary>
        /// Draws separate segments from consecutive pairs; a null array draws nothing and an odd
        /// last point is left out.
        /// </summary>
        private void DrawLines(System.Drawing.Graphics g, ref System.Drawing.PointF[] P)
        {
            if (P is null)
            {
                return;
            }
            var off = new SizeF(this.X, this.Y);
            int i, n = Information.LBound(P);
            for (i = n; i < P.Length - 1; i += 2)
            {
                if (this.Selected)
                {
                    g.DrawLine(modMain.Draw2D.BluePen, P[i] + off, P[i + 1] + off);
                }
                else
                {
                    g.DrawLine(modMain.Draw2D.BlackPen, P[i] + off, P[i + 1] + off);
                }
            }
        }

        /// <summary>
        /// First bowl always, second bowl only with exactly two bowls, then drainer outline and
        /// lines only when mfDrainer is set.
        /// </summary>
        private void DrawSink(System.Drawing.Graphics g)
        {
            this.DrawPoly(g, this.bPoints, 0, 4);
            if (this.nBowls == 2)
            {
                this.DrawPoly(g, this.bPoints, 4, 4);
            }
            if (!this.mfDrainer)
            {
                return;
            }
            this.DrawPoly(g, this.doPoints);
            this.DrawLines(g, ref this.dlPoints);
        }

        /// <summary>
        /// Snaps to the first placed outline corner within the snap tolerance, overwriting X and Y
        /// through the references; with no corner in range they are left unchanged and false is
        /// returned.
        /// </summary>
        public override bool OnPoint(ref float X, ref float Y)
        {
            bool OnPointRet = default;
            // Sink/Hob
            PointF[] P = this.GetPoints(ref this.Points);
            int i, n = Information.UBound(P);
            for (i = 0; i <= n; i += 1)
            {
                if (modFunctions.WithinDistance(X, Y, P[i].X, P[i].Y, modMain.SnapMan.Tolerance))
                {
                    X = P[i].X;
                    Y = P[i].Y;
                    OnPointRet = true;
                    break;
                }
            }
            return OnPointRet;
        }

        public override bool SnapToWorktopLevel
        {
            get
            {
                return true;
            }
        }

        public bool HasDrainer
        {
            get
            {
                return this.mfDrainer;
            }
        }

        /// <summary>
        /// True only when every placed outline corner lies inside R; the first corner outside
        /// returns false.
        /// </summary>
        public override bool InRectangle(System.Drawing.RectangleF R)
        {
            bool InRectangleRet = default(bool);
            PointF[] P = this.GetPoints(ref this.Points);
            int i, n = Information.UBound(P);
            for (i = 0; i <= n; i += 1)
            {
                if (!R.Contains(P[i]))
                {
                    return InRectangleRet;
                }
            }
            return true;
        }

        public override bool OnMe(float X, float Y, bool BBOnly = false)
        {
            // Tests against the placed outer outline.
            bool b  = modFunctions.PtInPolygon(X, Y, this.GetPoints(ref this.Points));
            return b;
        }

        public override int Top
        {
            get
            {
                int TopRet = default;
                TopRet = this.mDatum + 10;
                return TopRet;
            }
        }

        /// <summary>
        /// Rebuilds every array for the current unit, unrotated; callers that keep an angle must
        /// call Rotate afterwards. Outline choice checks the diagonal sink first, while layout
        /// choice checks the hob first.
        /// </summary>
        private void Resize()
        {
            float W = this.mU.Width, D = this.mU.Depth;
            // The plain outline (the last branch) runs back-left, front-left, front-right,
            // back-right, so its points 0 and 3 are the back edge. The diagonal corner sink follows
            // its surround's shape, and the L corner sink is built on a square of side Width with
            // arms Depth wide.
            if (this.DiagCornerSink)
            {
                this.Points = new PointF[] { new PointF(W - 2f * D / 3f, D), new PointF(2f * D / 3f, D), new PointF(0f, D / 3f), new PointF(D / 3f, 0f), new PointF(W - D / 3f, 0f), new PointF(W, D / 3f) };
            }
            else if (this.mU.UType() == modUnit.UnitTypes.utFixedSink && !this.RoundSink)
            {
                this.Points = new PointF[] { new PointF(W, 0f), new PointF(W, D), new PointF(D, D), new PointF(D, W), new PointF(0f, W), new PointF(0f, 150f), new PointF(150f, 0f) };
            }
            else
            {
                this.Points = new PointF[] { new PointF(0f, 0f), new PointF(0f, D), new PointF(W, D), new PointF(W, 0f) };
            }
            if (this.mU.Hob())
            {
                this.GetHobPoints();
            }
            else if (this.DiagCornerSink)
            {
                this.GetSinkPointsD();
            }
            else if (this.RoundSink)
            {
                this.GetSinkPointsR();
            }
            else if (this.mU.UType() == modUnit.UnitTypes.utFixedSink)
            {
                this.GetSinkPointsL();
            }
            else
            {
                this.GetSinkPoints();
            }
            // Pivot uses OverallDepth, which can differ from the Depth used by the layouts.
            this.centreX = W / 2f;
            this.centreY = this.mU.OverallDepth() / 2f;
        }

        /// <summary>
        /// The outer outline is always drawn; the inside is hob rings, round bowls or square bowls
        /// and drainer.
        /// </summary>
        public override void Draw(Graphics g)
        {
            this.DrawOuter(g);
            if (this.mU.Hob())
            {
                System.Drawing.Pen gPen = this.mSelected ? modMain.Draw2D.BluePen : modMain.Draw2D.BlackPen;
                // One circle of radius radHob per ring centre.
                for (int i = 0; i <= this.nHobRings - 1; i++)
                {
                    g.DrawEllipse(gPen, this.bPoints[i].X + this.X - this.radHob, this.bPoints[i].Y + this.Y - this.radHob, 2 * this.radHob, 2 * this.radHob);
                }
            }
            else if (this.RoundSink)
            {
                this.DrawRoundSink(g);
            }
            else
            {
                this.DrawSink(g);
            }
        }

        /// <summary>
        /// Turns the hob or sink by rotation degrees about its centre, adding to its orientation.
        /// </summary>
        public override void Rotate(double rotation)
        {
            // Points are turned about the local centre, so CentreUnitX and CentreUnitY stay fixed.
            this.unitOrientation += rotation;
            foreach (PointF[] P in new PointF[][] { this.Points, this.sPoints, this.bPoints, this.doPoints, this.dlPoints, this.cPoints })
            {
                // A foreach variable cannot be passed by ref, so each array goes through the local
                // T.
                PointF[] T = P;
                modFunctions.Rotate2D(ref T, rotation, this.centreX, this.centreY);
            }
        }
    }
}
