/*
 * Models a cornice as a polyline centreline in plan and turns it into a 2D outline and a 3D solid.
 * Points are added one at a time while drawing, or loaded all at once from a Point3D array, a
 * file, a test array or a clone. Resize then offsets the centreline by CornWidth on one side and
 * CDEPTH on the other. Hit testing, bounding, drawing and Create3D all read those offset arrays,
 * so Resize must run after any change to Points. Create3D builds two vertex rings, one at the
 * datum level and one CornHeight above it, and AddObjectPlain stitches them into faces added to
 * the Scene.
 */
using System;
using System.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace LORDETRA
{
    class CCornice : CItem
    {
        /// <summary>
        /// Kept equal to the length of Points; every loop bound and the offset arrays are sized
        /// from it.
        /// </summary>
        private int numPoints;
        private System.Drawing.PointF[] Points; // Outline centreline
        /// <summary>
        /// Built by Resize at CornWidth from the centreline; null until Resize first runs, so
        /// OutlinePolygon, OnMe and BoundingBox need a completed or resized cornice.
        /// </summary>
        private System.Drawing.PointF[] outerPoints;
        /// <summary>
        /// Built by Resize at the fixed CDEPTH offset, on the side opposite outerPoints.
        /// </summary>
        private System.Drawing.PointF[] innerPoints;
        private bool fComplete;
        private bool mSelected;
        /// <summary>
        /// Cursor position from the previous RubberBand call, so the next rectangle also covers the
        /// line being erased.
        /// </summary>
        private float xNew;                     // For rubberbanding
        private float yNew;
        private short mDatum;                   // Height above room datum to base of cornice
        private const short CDEPTH = 20; // Cornice depth is 20mm
        public CCornice()
        {
        }                                     // Sets up an empty CCornice object
        /// <summary>
        /// Leaves the cornice incomplete with one point; AddPoint grows it and Complete finishes
        /// it.
        /// </summary>
        public void Init(float startx, float starty) // Called when drawing new cornice.
        {                             // Sets up starting x,y positions
            fComplete = false;
            numPoints = 1;
            Points = new System.Drawing.PointF[1];
            Points[0].X = startx;
            Points[0].Y = starty;
        }
        public void Init(modMain.Point3D[] P)           // Called by UI.ReadText
        {                             // Sets up CCornice object from a Point3D array
            // Plan X comes from X and plan Y from Z; the height Y of the first point, less the
            // room's wUnitDFL, becomes the datum.
            numPoints = Information.UBound(P, 1) + 1;
            Points = new System.Drawing.PointF[numPoints - 1 + 1];
            for (int j = 0; j <= numPoints - 1; j++)
            {
                Points[j].X = P[j].X;
                Points[j].Y = P[j].Z;
            }
            mDatum = (short)Math.Round((P[0].Y - modMain.Room.wUnitDFL));
            // Reverse also calls Resize, which reads Points[1], so the array needs at least two
            // points.
            Reverse();
        }
        public void InitTB(System.Drawing.PointF[] P, float Level)  // Called by TestBed form ONLY
        {
            // Cloned so that later edits to this cornice's points do not write into the caller's
            // array.
            Points = (System.Drawing.PointF[])P.Clone();
            numPoints = Information.UBound(Points, 1) + 1;
            mDatum = (short)Math.Round(Level - modMain.Room.wUnitDFL);
            // Reversing before the offsets are computed puts CornWidth on the other side of the
            // line, because Resize always offsets at angle minus 90 degrees.
            Reverse();
        }
        /// <summary>
        /// Unlike the public loaders this does not reverse, so the clone keeps the same point order
        /// and offset sides; Complete runs Resize and marks it complete.
        /// </summary>
        private void Init(System.Drawing.PointF[] P, short Datum) // Called by Clone only
        {                                         // Sets up CCornice object from supplied array
            Points = (System.Drawing.PointF[])P.Clone();    // and datum
            numPoints = Information.UBound(Points, 1) + 1;
            mDatum = Datum;
            Complete(true);
        }
        /// <summary>
        /// The copy takes the points and datum only; the selection state is not carried over.
        /// </summary>
        public override CItem Clone
        {
            get
            {
                CCornice temp = new CCornice();     // Sets temp to point to a new CCornice object
                temp.Init(Points, mDatum);
                return temp;
            }
        }
        /// <summary>
        /// Walks the inner edge forward and then the outer edge backward to make one closed ring of
        /// 2 × numPoints vertices. With three points, P[0..2] = inner 0..2 and P[3..5] = outer 2,
        /// 1, 0.
        /// </summary>
        private System.Drawing.PointF[] OutlinePolygon()          // Returns the index positions for the polygon
        {                                       // that outlines the cornice
            System.Drawing.PointF[] P = new System.Drawing.PointF[numPoints * 2 - 1 + 1];
            for (int j = 0; j <= numPoints - 1; j++)
            {
                P[j].X = innerPoints[j].X;
                P[j].Y = innerPoints[j].Y;
                P[j + numPoints].X = outerPoints[numPoints - 1 - j].X;
                P[j + numPoints].Y = outerPoints[numPoints - 1 - j].Y;
            }
            return P;
        }
        public override bool OnMe(float X, float Y, bool BBOnly = false)         // For mouseclick selection
        {
            bool fOnMe;
            // When the cornice is under three pixels wide the filled polygon is too thin to click,
            // so the test switches to distance from the two edge lines.
            if (modMain.Room.CornWidth < 3 * modMain.Draw2D.PixelSize())
                fOnMe = OnPerimeter(X, Y);
            else
                fOnMe = modFunctions.PtInPolygon(X, Y, this.OutlinePolygon());
            return fOnMe;
        }
        /// <summary>
        /// Tests only the centreline points, not the offset outline, and returns false as soon as
        /// one point lies outside R.
        /// </summary>
        public override bool InRectangle(System.Drawing.RectangleF R)            // For rubberband selection
        {
            for (int j = 0; j <= Information.UBound(Points, 1); j++)
            {
                if (!R.Contains(Points[j]))
                    return false;
            }
            return true;
        }
        public override System.Drawing.RectangleF BoundingBox()
        {
            return modFunctions.BoundingRectangle(this.OutlinePolygon());
        }
        private bool OnPerimeter(float X, float Y)              // For mouseclick detection in zoomfit
        {                              // when CornWidth is less than 3 screen pixels
            System.Drawing.PointF LP = default(System.Drawing.PointF);
            bool blnOnLine = false;
            bool bntOnPerimeter = false;
            // A click counts if it is within two screen pixels of an edge line and PtToLine also
            // reports it as on that segment.
            float THRESH = 2 * modMain.Draw2D.PixelSize();
            for (int j = 0; j <= numPoints - 2; j++)
            {
                System.Drawing.PointF P1, P2;
                P1 = innerPoints[j];
                P2 = innerPoints[j + 1];
                if (modFunctions.PtToLine(X, Y, P1, P2, ref LP, ref blnOnLine) < THRESH && blnOnLine)
                {
                    bntOnPerimeter = true;
                    break;
                }
                P1 = outerPoints[j];
                P2 = outerPoints[j + 1];
                if (modFunctions.PtToLine(X, Y, P1, P2, ref LP, ref blnOnLine) < THRESH && blnOnLine)
                {
                    bntOnPerimeter = true;
                    break;
                }
            }
            return bntOnPerimeter;
        }
        public override short Datum
        {
            get
            {
                short Datum = mDatum;
                return Datum;
            }
            set
            {
                mDatum = value;
            }
        }
        public override bool Selected
        {
            get
            {
                bool Selected = mSelected;
                return Selected;
            }
            set
            {
                mSelected = value;
            }
        }
        /// <summary>
        /// Sums the centreline segment lengths and divides by 1000. For (0,0), (3000,0),
        /// (3000,4000) it gives 3000 + 4000 = 7000, so 7.0.
        /// </summary>
        public float Length                                     // Used by UI to update disclog
        {
            get
            {
                float tlen = 0;
                for (int j = 0; j <= numPoints - 2; j++)
                {
                    tlen = tlen + modFunctions.Distance(Points[j], Points[j + 1]);
                }
                tlen = tlen / (float)1000; // Convert to m
                return tlen;
            }
        }
        /// <summary>
        /// Returns the box around the last fixed point, the previous cursor and the new cursor, so
        /// one invalidate clears the old line and shows the new one. With the last point (0,0),
        /// previous (10,5) and new (4,12) it gives (0,0,10,12). The new cursor is then kept as the
        /// previous one.
        /// </summary>
        public override System.Drawing.RectangleF RubberBand(float X, float Y)   // Check that drawing new cornice
        {                                               // using X and scene coords, 
            float[] Links = new float[3]; // return rectangle coords for rubber band
            Links[0] = X;
            Links[1] = xNew;
            Links[2] = Points[numPoints - 1].X;
            float xmin = modFunctions.MinValue(Links);
            Links = new float[3];
            Links[0] = X;
            Links[1] = xNew;
            Links[2] = Points[numPoints - 1].X;
            float xmax = modFunctions.MaxValue(Links);
            Links = new float[3];
            Links[0] = Y;
            Links[1] = yNew;
            Links[2] = Points[numPoints - 1].Y;
            float ymin = modFunctions.MinValue(Links);
            Links = new float[3];
            Links[0] = Y;
            Links[1] = yNew;
            Links[2] = Points[numPoints - 1].Y;
            float ymax = modFunctions.MaxValue(Links);
            xNew = X;
            yNew = Y;
            System.Drawing.RectangleF RR = new System.Drawing.RectangleF(xmin, ymin, xmax - xmin, ymax - ymin);
            return RR;
        }
        public override void Create3D()           // Add cornice to Scene
        {
            // Each ring has 2 × numPoints vertices: the first half comes from the reversed
            // centreline or outer points, the second from the inner points in forward order. With
            // three points, tv is centre 2, 1, 0 and then inner 0, 1, 2.
            int numPolys = numPoints - 1;
            modMain.Point3D[] bv = new modMain.Point3D[numPolys * 2 + 1 + 1];
            modMain.Point3D[] tv = new modMain.Point3D[numPolys * 2 + 1 + 1];
            float Level = modMain.Room.wUnitDFL + mDatum;
            for (int i = 0; i <= numPolys; i++)
            {
                // At the lower level the front edge follows the centreline. At the upper level
                // (Level + CornHeight) it follows the outer offset, and the inner edge stays at
                // the same plan position on both rings.
                tv[i] = modFunctions.SetPoint(Points[numPolys - i].X, Level, Points[numPolys - i].Y);
                bv[i] = modFunctions.SetPoint(outerPoints[numPolys - i].X, Level + modMain.Room.CornHeight, outerPoints[numPolys - i].Y);
                tv[2 * numPolys - i + 1] = modFunctions.SetPoint(innerPoints[numPolys - i].X, Level, innerPoints[numPolys - i].Y);
                bv[2 * numPolys - i + 1] = modFunctions.SetPoint(innerPoints[numPolys - i].X, Level + modMain.Room.CornHeight, innerPoints[numPolys - i].Y);
            }
            // The arrays go in as (tv, bv) to parameters declared (bv, tv). Inside AddObjectPlain,
            // tv therefore names the upper ring and bv the ring at Level.
            this.AddObjectPlain(ref tv, ref bv);
        }
        public override void FileRead(CBinaryReader br)         // Read from file 
        {
            // Reads an Int32 count, then X and Y as doubles for each point, then an Int16 datum.
            // The points are not reversed and the cornice is marked complete.
            numPoints = br.ReadInt32();
            Points = new System.Drawing.PointF[numPoints - 1 + 1];
            for (int j = 0; j <= numPoints - 1; j++)
            {
                Points[j].X = (float)br.ReadDouble();
                Points[j].Y = (float)br.ReadDouble();
            }
            mDatum = br.ReadInt16();
            fComplete = true;
            Resize();
        }
        /// <summary>
        /// Needs at least two points, since it reads Points[1]. FindAngle returns radians, which
        /// are turned into degrees before the xPtInDir and yPtInDir calls.
        /// </summary>
        public void Resize()                                // Call when fComplete is true only
        {
            outerPoints = new System.Drawing.PointF[numPoints - 1 + 1];
            innerPoints = new System.Drawing.PointF[numPoints - 1 + 1];
            double A;
            double R;
            A = modFunctions.FindAngle(Points[1].X, Points[1].Y, Points[0].X, Points[0].Y);
            A = (A * 180 / Math.PI);
            // The first point is offset straight out, perpendicular to the first segment.
            outerPoints[0].X = (float)modFunctions.xPtInDir(Points[0].X, A - 90, modMain.Room.CornWidth);
            outerPoints[0].Y = (float)modFunctions.yPtInDir(Points[0].Y, A - 90, modMain.Room.CornWidth);
            innerPoints[0].X = (float)modFunctions.xPtInDir(Points[0].X, A + 90, CDEPTH);
            innerPoints[0].Y = (float)modFunctions.yPtInDir(Points[0].Y, A + 90, CDEPTH);
            if (numPoints == 2)
            {
                outerPoints[1].X = (float)modFunctions.xPtInDir(Points[1].X, A - 90, modMain.Room.CornWidth);
                outerPoints[1].Y = (float)modFunctions.yPtInDir(Points[1].Y, A - 90, modMain.Room.CornWidth);
                innerPoints[1].X = (float)modFunctions.xPtInDir(Points[1].X, A + 90, CDEPTH);
                innerPoints[1].Y = (float)modFunctions.yPtInDir(Points[1].Y, A + 90, CDEPTH);
            }
            else
            {
                double B = 0;                       // double A calc above
                double C;
                int p, n, s;
                int S = 0;
                // For each interior vertex, A is the incoming direction, B the outgoing one and C
                // half the turn between them. The offset runs along the bisector R at a distance
                // of CornWidth / cos(C), which keeps both offset segments parallel to their
                // centreline segments. A straight run (A = B) gives C = 0 and a plain CornWidth
                // offset. A right-angle corner gives C = ±45 and a distance of about 1.414 ×
                // CornWidth.
                for (p = 1; p <= numPoints - 2; p++)
                {
                    n = p - 1;
                    s = p;
                    S = p + 1;
                    A = modFunctions.FindAngle(Points[s].X, Points[s].Y, Points[n].X, Points[n].Y);
                    A = (A * 180 / Math.PI);
                    B = modFunctions.FindAngle(Points[S].X, Points[S].Y, Points[s].X, Points[s].Y);
                    B = (B * 180 / Math.PI);
                    C = (A - B) / 2;
                    R = C + (B - 90);
                    double DD = modMain.Room.CornWidth / Math.Cos((C * Math.PI / 180));
                    double XD = Math.Cos((R * Math.PI / 180)) * DD;
                    double YD = Math.Sin((R * Math.PI / 180)) * DD;
                    outerPoints[s].X = Points[s].X + (float)XD;
                    outerPoints[s].Y = Points[s].Y + (float)YD;
                    C = (A - B) / 2;
                    R = C + (B + 90);
                    DD = CDEPTH / Math.Cos((C * Math.PI / 180));
                    XD = Math.Cos((R * Math.PI / 180)) * DD;
                    YD = Math.Sin((R * Math.PI / 180)) * DD;
                    innerPoints[s].X = Points[s].X + (float)XD;
                    innerPoints[s].Y = Points[s].Y + (float)YD;
                }
                // After the loop S is the last index and B is the direction of the last segment,
                // so the end point is offset perpendicular to it.
                outerPoints[S].X = (float)modFunctions.xPtInDir(Points[S].X, B - 90, modMain.Room.CornWidth);
                outerPoints[S].Y = (float)modFunctions.yPtInDir(Points[S].Y, B - 90, modMain.Room.CornWidth);
                innerPoints[S].X = (float)modFunctions.xPtInDir(Points[S].X, B + 90, CDEPTH);
                innerPoints[S].Y = (float)modFunctions.yPtInDir(Points[S].Y, B + 90, CDEPTH);
            }
        }
        /// <summary>
        /// Direction of the most recently added segment, compared with the next one in AddPoint.
        /// </summary>
        private double au;                   // Angle between last two points clicked
        public override bool AddPoint(float X, float Y)         // Add point to end of line 
        {
            bool AddPoint = false;
            // A click on the last point is rejected, which keeps zero-length segments out of the
            // angle maths in Resize.
            if ((X == Points[numPoints - 1].X) & (Y == Points[numPoints - 1].Y)) 
                return AddPoint;            
            if (numPoints > 1) // More than one point exists
            {
                double A = modFunctions.FindAngle(X, Y, Points[numPoints - 1].X, Points[numPoints - 1].Y);
                // Rejects a point whose direction differs by π (within 0.001 rad) from the
                // previous segment, meaning the line folds straight back. That turn would give C =
                // ±90 and a cos(C) near zero in Resize.
                if (Math.Abs(Math.Abs(A - au) - Math.PI) < 0.001) // Collinear??
                    return AddPoint;
            }
            if (numPoints > 0) // At least one point exists
                au = modFunctions.FindAngle(X, Y, Points[numPoints - 1].X, Points[numPoints - 1].Y);
            // CopyArray keeps the existing points while the array grows by one slot.
            Points = (System.Drawing.PointF[])Utils.CopyArray(Points, new System.Drawing.PointF[numPoints + 1]);
            Points[numPoints].X = X;
            Points[numPoints].Y = Y;
            numPoints = numPoints + 1;
            xNew = X;           // For rubberbanding
            yNew = Y;
            AddPoint = true;
            return AddPoint;
        }
        public override bool Complete(bool NewItem = true)                    // Set state to complete
        {
            // With fewer than two points the cornice stays incomplete and no offsets are built.
            if (numPoints < 2)         // Cannot complete as no enough points exist
                return false;
            Resize();
            fComplete = true;
            return true;
        }
        /// <summary>
        /// Reversing changes which side each offset lies on, so the offsets are rebuilt straight
        /// away.
        /// </summary>
        public override void Reverse()                          // Reverse indexes of Points array
        {                             // Called after completion of cornice
            Array.Reverse(Points);
            Resize();
        }
        private void AddObjectPlain(ref modMain.Point3D[] bv, ref modMain.Point3D[] tv) // Add points to scene arrays - no wall cutouts for window
        {
            int oppoint;
            float l;
            float r;
            int i;
            CPolygon P;
            // CCornice only //
            l = modMain.cMan[modMain.colType.colCORNICE];  // Ave size repeat -horizontal
            r = modMain.cMan.get_SpacingY(modMain.colType.colCORNICE); // Percent -vertical
            // oppoint is the last ring index, 2 × numPoints − 1; index ilistp − 1 and ilistp are
            // the inner-edge vertices opposite ring vertices i and i + 1.
            oppoint = Information.UBound(tv, 1);
            for (i = 0; i <= numPoints - 2; i++)
            {
                int ilistp;
                ilistp = oppoint - i;
                // Front - inside of cornice
                P = new CPolygon(tv[i], tv[i + 1], tv[ilistp - 1], tv[ilistp]);
                P.Direction = 1;
                P.Flags = modMain.InPoly;
                P.TextureRotation = this.TextureRotation(tv[i], tv[i + 1]);
                P.SetFinish(modMain.colType.colCORNICE, true); // Cornice, use spacing
                modMain.Scene.AddFace(P);
            }
            for (i = 0; i <= numPoints - 2; i++)
            {
                int ilistp;
                ilistp = oppoint - i;
                // back
                P = new CPolygon(bv[ilistp], bv[ilistp - 1], bv[i + 1], bv[i]);
                P.Direction = -1;
                P.Flags = modMain.InPoly;
                P.TextureRotation = this.TextureRotation(bv[i], bv[i + 1]);
                P.SetFinish(modMain.colType.colCORNICE, true); // Cornice, use spacing
                modMain.Scene.AddFace(P);
            }
            // Builds vertical faces along ring edges from index numPoints − 1 up to oppoint. The
            // last one wraps to index 0 to close the ring. With three points the edges are (2,3),
            // (3,4), (4,5) and (5,0).
            for (i = numPoints - 1; i <= oppoint; i++)
            {
                int b;
                // cap
                if (i == oppoint)
                    b = 0;
                else
                    b = i + 1;
                P = new CPolygon(bv[i], bv[b], tv[b], tv[i]);
                P.Flags = modMain.InPoly + modMain.PolyDblSided; // Not in a room -double sided
                P.SetFinish(modMain.colType.colCORNICE, true); // Cornice, use spacing
                modMain.Scene.AddFace(P);
            }
            // Covers the remaining ring edges (0,1) up to (numPoints − 2, numPoints − 1) with
            // vertical faces, so all 2 × numPoints edges are closed.
            for (i = 0; i <= numPoints - 2; i++)
            {
                // cap inside
                P = new CPolygon(bv[i], bv[i + 1], tv[i + 1], tv[i]);
                P.Flags = modMain.InPoly + modMain.PolyDblSided;
                P.SetFinish(modMain.colType.colCORNICE, true); // Cornice, use spacing
                modMain.Scene.AddFace(P);
            }
        }
        /// <summary>
        /// Gives π/2 minus the plan angle from P1 to P2, using X and Z as the plan axes.
        /// </summary>
        private float TextureRotation(modMain.Point3D P1, modMain.Point3D P2)
        {
            float tr;
            tr = (float)((Math.PI / 2) - modFunctions.FindAngle(P1.X, P1.Z, P2.X, P2.Z));
            return tr;
        }
        private void DrawCentreLine(System.Drawing.Graphics g)          // Called from Draw
        {
            // A completed cornice under one pixel wide shows no centreline. Black marks a
            // completed, unselected cornice; blue marks one being drawn or selected.
            if (fComplete & modMain.Room.CornWidth < modMain.Draw2D.PixelSize())
                return;
            for (int j = 0; j <= numPoints - 2; j++)
            {
                if (fComplete & !mSelected)
                    g.DrawLine(modMain.Draw2D.BlackPen, Points[j].X, Points[j].Y, Points[j + 1].X, Points[j + 1].Y);
                else
                    g.DrawLine(modMain.Draw2D.BluePen, Points[j].X, Points[j].Y, Points[j + 1].X, Points[j + 1].Y);
            }
        }
        public override int Top
        {
            get
            {
                // Floor datum plus cornice datum plus cornice height; for example 2300 + 100 + 80
                // gives 2480.
                int Top = modMain.Room.wUnitDFL + mDatum + modMain.Room.CornHeight;
                return Top;
            }
        }
        public override string Code
        {
            get
            {
                string Code = "";
                return Code;
            }
        }
        public override string UserCode
        {
            get
            {
                string UserCode = "Cornice";
                return UserCode;
            }
        }

        public override void Draw(System.Drawing.Graphics g)
        {
            // The outline exists once the cornice is complete; the centre line shows always.
            if (fComplete)
                modFunctions.VBPolygon(g, this.OutlinePolygon(), mSelected);
            DrawCentreLine(g);
        }
    }
}
