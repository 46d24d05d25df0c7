/*
 * A worktop is drawn as a polygon in plan and then turned into 3D faces. Init starts the outline
 * at one point, AddPoint appends corners, and RubberBand reports the area to repaint while the
 * cursor moves. Complete closes the outline and fixes its winding, then builds the filleted
 * outline PF and the grip points PG. PF is used for drawing, hit tests and 3D. In the Fillet
 * command, OnFilletPoint picks a grip and MoveFillet changes that corner's radius. Create3D cuts
 * holes for inset items that lie fully inside PF and emits top, bottom and edge faces between
 * mDatum and mDatum + Thickness.
 */
using System;
using System.Drawing;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using static LORDETRA.modMain;

namespace LORDETRA;

internal class CWorkTop : CItem
{
    /// <summary>
    /// When true, Finish and Thickness read the room and colour-manager defaults instead of mFinish
    /// and mThickness.
    /// </summary>
    private bool mUseDefaults;

    private short mThickness;

    private modUnit.TFinish mFinish;
    /// <summary>
    /// Height of the underside; the top face sits at mDatum + Thickness, which is the Top value.
    /// </summary>
    private short mDatum;

    private bool fComplete;
    /// <summary>
    /// Number of corners in use in Points; Points and FilletRadii are kept at this length.
    /// </summary>
    private int numPoints;
    private PointF[] Points;
    /// <summary>
    /// One radius per corner, parallel to Points; Complete(true) resets every radius to 0.
    /// </summary>
    private float[] FilletRadii;
    /// <summary>
    /// The filleted outline from modFillet.FilletPolygon, rebuilt whenever Points or FilletRadii
    /// change.
    /// </summary>
    private PointF[] PF;
    /// <summary>
    /// Grip points filled through the ref argument of FilletPolygon, one slot per corner; their
    /// index matches the corner index in FilletRadii.
    /// </summary>
    private PointF[] PG;
    private bool mSelected;
    /// <summary>
    /// Corner index chosen by OnFilletPoint; MoveFillet changes the radius at this index, so
    /// OnFilletPoint must succeed first.
    /// </summary>
    private int mFilletPoint;
    /// <summary>
    /// The previous cursor position, so the next RubberBand rectangle also covers the line drawn
    /// last time.
    /// </summary>
    private float xNew;
    private float yNew;
    /// <summary>
    /// Hole outlines rebuilt by AdjustForInsetItems; the array keeps one slot even with no holes,
    /// so cutOutIndex and not its length gives the count.
    /// </summary>
    private PointF[][] cutOutPoints;
    private int cutOutIndex;
    /// <summary>
    /// Angle of the last accepted segment, used by AddPoint to reject a point that runs straight
    /// back along it.
    /// </summary>
    private double ax;

    public CWorkTop()
    {
        mUseDefaults = true;
    }

    public void Init(float startx, float starty)
    {
        fComplete = false;
        numPoints = 1;
        Points = new PointF[1];
        Points[0].X = startx;
        Points[0].Y = starty;
        // The checked cast throws OverflowException if Room.sDFL does not fit in a short.
        mDatum = checked((short)Room.sDFL);
    }

    /// <summary>
    /// Used by Clone: the arrays are copied, so the clone and the original can change corners and
    /// radii independently. Complete(false) keeps the radii and winding and only rebuilds PF and
    /// PG.
    /// </summary>
    private void Init(PointF[] P, float[] FR, short Datum, short Thickness, bool UseDefaults, modUnit.TFinish Finish)
    {
        Points = (PointF[])P.Clone();
        FilletRadii = (float[])FR.Clone();
        numPoints = Information.UBound(Points) + 1;
        mDatum = Datum;
        mThickness = Thickness;
        mUseDefaults = UseDefaults;
        mFinish = Finish;
        Complete(false);
    }

    public override CItem Clone
    {
        get
        {
            CWorkTop cWorkTop = new();
            cWorkTop.Init(Points, FilletRadii, mDatum, mThickness, mUseDefaults, mFinish);
            return cWorkTop;
        }
    }

    /// <summary>
    /// Returns the box around the last corner, the previous cursor and the new cursor, so both the
    /// old and new rubber lines repaint. Example: corner (0,0), previous (10,5), new (4,8) gives
    /// left 0, right 10, top 0, bottom 8, a 10 by 8 rectangle.
    /// </summary>
    public override RectangleF RubberBand(float X, float Y)
    {
        float[] values = new float[3]
        {
            X,
            xNew,
            Points[numPoints - 1].X
        };
        float left = modFunctions.MinValue(values);
        values = new float[3]
        {
            X,
            xNew,
            Points[numPoints - 1].X
        };
        float right = modFunctions.MaxValue(values);
        values = new float[3]
        {
            Y,
            yNew,
            Points[numPoints - 1].Y
        };
        float top = modFunctions.MinValue(values);
        values = new float[3]
        {
            Y,
            yNew,
            Points[numPoints - 1].Y
        };
        float bottom = modFunctions.MaxValue(values);
        xNew = X;
        yNew = Y;
        return new RectangleF(left, top, right - left, bottom - top);
    }

    private void DrawGripPoints(Graphics g)
    {
        // Grip squares are 6 screen pixels wide, so the size is scaled to drawing units by
        // PixelSize.
        float size = 6f * Draw2D.PixelSize();
        for (int i = 0; i <= Information.UBound(PG); i++)
        {
            float left = PG[i].X - size / 2f;
            float top = PG[i].Y - size / 2f;
            g.FillRectangle(Brushes.Blue, left, top, size, size);
        }
    }

    /// <summary>
    /// Rebuilds cutOutPoints from scratch on each call. Each inset item counts only if all its bowl
    /// points fall inside PF. Each bowl then takes four consecutive points, at bowl*4 to bowl*4+3
    /// of the reversed array. Those four corners are filleted with the item's BorderRadius to make
    /// one hole outline.
    /// </summary>
    private void AdjustForInsetItems()
    {
        bool allInside = false;
        cutOutIndex = 0;
        cutOutPoints = new PointF[1][];
        foreach (CHobSink insetItem in Room.InsetItems)
        {
            allInside = true;
            PointF[] bowlPoints = insetItem.GetBowlPoints();
            // The reversal happens in place on the array the item returned, so the corners are
            // taken in the opposite order from how GetBowlPoints lists them.
            Array.Reverse(bowlPoints);
            foreach (PointF pointF in bowlPoints)
            {
                if (!modFunctions.PtInPolygon(pointF.X, pointF.Y, PF))
                {
                    allInside = false;
                }
            }

            // allInside is set true again for each item before its points are tested, so one item
            // that lies outside does not block the others.
            if (!allInside)
            {
                continue;
            }

            int lastBowl = insetItem.NumberOfBowls - 1;
            int bowl = 0;
            while (bowl <= lastBowl)
            {
                // Grows the array to cutOutIndex + 1 slots while keeping earlier holes; for the
                // first hole the size stays at 1.
                cutOutPoints = (PointF[][])Utils.CopyArray(cutOutPoints, new PointF[cutOutIndex + 1][]);
                PointF[] corners = new PointF[4];
                float[] r = new float[4];
                int corner = 0;
                do
                {
                    corners[corner] = bowlPoints[bowl * 4 + corner];
                    r[corner] = insetItem.BorderRadius;
                    corner++;
                }
                while (corner <= 3);

                PointF[] grips = new PointF[4];
                cutOutPoints[cutOutIndex] = modFillet.FilletPolygon(corners, r, ref grips);
                cutOutIndex++;
                bowl++;
            }
        }
    }

    public int MoveFillet(float X, float Y)
    {
        PointF pointF = new(X, Y);
        // FindRadius returns an int, so radii set by dragging are whole units.
        int radius = modFillet.FindRadius(Points, FilletRadii, mFilletPoint, pointF);
        // The outline is rebuilt and the view regenerated only when the radius actually changes,
        // which avoids a repaint on every mouse move.
        if (FilletRadii[mFilletPoint] != radius)
        {
            FilletRadii[mFilletPoint] = radius;
            PF = modFillet.FilletPolygon(Points, FilletRadii, ref PG);
            Draw2D.Regen(BoundingBox());
        }

        return radius;
    }

    public override bool OnMe(float X, float Y, bool BBOnly = false)
    {
        // The hit test uses the filleted outline, so a click just outside a rounded corner misses
        // the worktop.
        return modFunctions.PtInPolygon(X, Y, PF);
    }

    public bool OnFilletPoint(float X, float Y)
    {
        // The first grip within SnapMan.Tolerance wins when grips overlap.
        for (int i = 0; i <= Information.UBound(PG); i++)
        {
            if (modFunctions.WithinDistance(X, Y, PG[i].X, PG[i].Y, SnapMan.Tolerance))
            {
                mFilletPoint = i;
                return true;
            }
        }

        return false;
    }

    public override bool InRectangle(RectangleF R)
    {
        // The worktop is inside only when every point of the filleted outline lies inside R; one
        // point outside rejects it.
        for (int i = 0; i <= Information.UBound(PF); i++)
        {
            if (!R.Contains(PF[i]))
            {
                return false;
            }
        }

        return true;
    }

    public override RectangleF BoundingBox()
    {
        RectangleF result = modFunctions.BoundingRectangle(Points);
        if (Operators.CompareString(Draw2D.CommandName, "Fillet", false) == 0)
        {
            // During the Fillet command the box is grown by 6 pixels on each side, so regenerating
            // it also repaints the grip squares, which reach 3 pixels past each grip point.
            result.Inflate(6f * Draw2D.PixelSize(), 6f * Draw2D.PixelSize());
        }

        return result;
    }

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

    /// <summary>
    /// Reads the point count, the points as doubles and the datum. Only files with
    /// FileFormatVersion of 8 or more also store radii, a defaults flag, thickness and finish.
    /// Older files keep zero radii and the defaults set by the constructor. Complete(false) then
    /// builds the outline without reordering the loaded points.
    /// </summary>
    public override void FileRead(CBinaryReader br)
    {
        numPoints = br.ReadInt32();
        Points = new PointF[numPoints - 1 + 1];
        int i = 0;
        while (i <= numPoints - 1)
        {
            Points[i].X = (float)br.ReadDouble();
            Points[i].Y = (float)br.ReadDouble();
            i++;
        }

        mDatum = br.ReadInt16();
        FilletRadii = new float[numPoints - 1 + 1];
        if (modMain.FileFormatVersion >= 8)
        {
            int j = 0;
            while (j <= numPoints - 1)
            {
                FilletRadii[j] = br.ReadSingle();
                j++;
            }

            int defaultsFlag = br.ReadInt16();
            // A stored 0 means the defaults are used.
            mUseDefaults = defaultsFlag == 0;
            mThickness = br.ReadInt16();
            mFinish = br.ReadFinish();
        }

        Complete(false);
    }

    public override void Create3D()
    {
        // Holes are recomputed on each build, so moved or deleted inset items are reflected.
        AdjustForInsetItems();
        if (cutOutIndex > 0)
        {
            CreateWorktop(PF, cutOutPoints);
        }
        else
        {
            CreateWorktop(PF);
        }

        int i = 0;
        while (i <= cutOutIndex - 1)
        {
            CreateCutOut(cutOutPoints[i]);
            i++;
        }
    }

    /// <summary>
    /// Builds the vertical wall faces around one hole, from mDatum up to mDatum + Thickness. Plan X
    /// and Y become 3D X and Z, with height on Y.
    /// </summary>
    private void CreateCutOut(PointF[] polyPoints)
    {
        int last = Information.UBound(polyPoints);
        Point3D[] top = new Point3D[last + 1];
        Point3D[] bottom = new Point3D[last + 1];
        int i = 0;
        while (i <= last)
        {
            // Points are taken from last to first, which gives the walls the opposite order from
            // the hole outline.
            bottom[i] = modFunctions.SetPoint(polyPoints[last - i].X, mDatum, polyPoints[last - i].Y);
            top[i] = modFunctions.SetPoint(bottom[i].X, checked((short)(
                Thickness + mDatum)),
                bottom[i].Z);
            i++;
        }

        i = 0;
        while (i <= last)
        {
            int next = i == last ? 0 : i + 1;
            CPolygon item = new(bottom[i], bottom[next], top[next],
                top[i]);
            item.SetFinish(Finish, true, true);
            item.Flags = 36;
            Scene.AddFace(item, true);

            i++;
        }
    }

    /// <summary>
    /// Emits the top face with Direction 1 at mDatum + Thickness and the bottom face with Direction
    /// -1 at mDatum, each holding the given holes. These are followed by one edge face per side.
    /// The bottom face lists its corners in reverse order from the top face.
    /// </summary>
    private void CreateWorktop(PointF[] polyPoints, PointF[][] cutOutPoints = null)
    {
        int last = Information.UBound(polyPoints);
        Point3D[] top = new Point3D[last + 1];
        Point3D[] bottom = new Point3D[last + 1];
        CPolygon cPolygon = new();
        int j;
        for (int i = 0; i <= last; i++)
        {
            bottom[i] = modFunctions.SetPoint(polyPoints[last - i].X, mDatum, polyPoints[last - i].Y);
            top[i] = modFunctions.SetPoint(bottom[i].X, checked((short)(
                Thickness + mDatum)),
                bottom[i].Z);
            cPolygon.AddPointV(top[i]);
        }

        if (cutOutPoints != null)
        {
            for (int i = 0; i <= Information.UBound(cutOutPoints); i++)
            {
                int lastHolePoint = Information.UBound(cutOutPoints[i]);
                Point3D[] holePoints = new Point3D[lastHolePoint + 1];
                j = 0;
                while (j <= lastHolePoint)
                {
                    // Hole points use the top face height top[0].Y so they lie in the face's
                    // plane.
                    holePoints[j] = modFunctions.SetPoint(cutOutPoints[i][j].X, top[0].Y,
                        cutOutPoints[i][j].Y);
                    j++;
                }

                cPolygon.AddCutOut(holePoints);
            }
        }

        cPolygon.SetFinish(Finish, true, false);
        cPolygon.Flags = 516;
        cPolygon.TextureRotation = TextureRotation();
        cPolygon.Shine = 3;
        cPolygon.Direction = 1;
        Scene.AddFace(cPolygon, true);
        cPolygon = null;
        cPolygon = new CPolygon();
        for (int i = last; i >= 0; i += -1)
        {
            cPolygon.AddPointV(bottom[i]);
        }

        if (cutOutPoints != null)
        {
            for (int i = 0; i <= Information.UBound(cutOutPoints); i++)
            {
                int lastHolePoint = Information.UBound(cutOutPoints[i]);
                Point3D[] holePoints = new Point3D[lastHolePoint + 1];
                j = 0;
                while (j <= lastHolePoint)
                {
                    holePoints[j] = modFunctions.SetPoint(cutOutPoints[i][j].X, bottom[0].Y,
                        cutOutPoints[i][j].Y);
                    j++;
                }

                cPolygon.AddCutOut(holePoints);
            }
        }

        cPolygon.SetFinish(Finish, true, false);
        cPolygon.Flags = 4;
        cPolygon.TextureRotation = TextureRotation();
        cPolygon.Shine = 3;
        cPolygon.Direction = -1;
        Scene.AddFace(cPolygon, true);
        cPolygon = null;
        j = 0;
        // Each side face joins edge j to j+1 and wraps from the last point to point 0, closing the
        // band of edge faces.
        while (j <= last)
        {
            int next = j == last ? 0 : j + 1;
            cPolygon = new CPolygon(bottom[j], bottom[next], top[next],
                top[j]);
            cPolygon.SetFinish(Finish, true, true);
            cPolygon.Flags = 36;
            Scene.AddFace(cPolygon, true);
            cPolygon = null;
            j++;
        }
    }

    public override bool AddPoint(float X, float Y)
    {
        // A click on the last corner again is ignored; the && keeps Points from being indexed when
        // there are no corners.
        if (numPoints > 0 && X == Points[numPoints - 1].X & (Y == Points[numPoints - 1].Y))
        {
            return false;
        }

        if (numPoints > 1)
        {
            double angle = modFunctions.FindAngle(X, Y, Points[numPoints - 1].X, Points[numPoints - 1].Y);
            // Rejects a point whose direction from the last corner differs from the previous
            // segment by pi within 0.001 radians. Such a point doubles back along that segment and
            // would give a zero-width spike.
            if (Math.Abs(Math.Abs(angle - ax) - Math.PI) < 0.001)
            {
                return false;
            }
        }

        if (numPoints > 0)
        {
            ax = modFunctions.FindAngle(X, Y, Points[numPoints - 1].X, Points[numPoints - 1].Y);
        }

        Points =
            (PointF[])Utils.CopyArray(Points, new PointF[numPoints + 1]);
        Points[numPoints].X = X;
        Points[numPoints].Y = Y;
        numPoints++;
        xNew = X;
        yNew = Y;
        return true;
    }

    /// <summary>
    /// With NewItem true, fewer than three corners fails and leaves the item open. A final click on
    /// the first corner is dropped as a duplicate, the winding is set so Area is not positive, and
    /// all radii are zeroed. With NewItem false, points and radii are kept as they are.
    /// </summary>
    public override bool Complete(bool NewItem = true)
    {
        if (NewItem)
        {
            if (numPoints < 3)
            {
                return false;
            }

            int last = numPoints - 1;
            if (Points[last].X == Points[0].X & (Points[last].Y == Points[0].Y))
            {
                numPoints--;
                Points = (PointF[])Utils.CopyArray(
                    Points, new PointF[numPoints - 1 + 1]);
            }

            if (Area() > 0.0)
            {
                // For example, the square (0,0), (1,0), (1,1), (0,1) gives Area -1 and is kept;
                // its reverse order gives +1 and is flipped.
                Array.Reverse(Points);
            }

            FilletRadii = new float[numPoints - 1 + 1];
        }

        PG = new PointF[numPoints - 1 + 1];
        PF = modFillet.FilletPolygon(Points, FilletRadii, ref PG);
        fComplete = true;
        return true;
    }

    private double Area()
    {
        double result = 0.0;
        for (int i = 0; i <= numPoints - 1; i++)
        {
            double x = Points[i].X;
            double y = Points[i].Y;
            double nextX;
            double nextY;
            if (i == numPoints - 1)
            {
                nextX = Points[0].X;
                nextY = Points[0].Y;
            }
            else
            {
                nextX = Points[i + 1].X;
                nextY = Points[i + 1].Y;
            }

            // Trapezoid form of the shoelace sum; the last corner pairs with corner 0 to close the
            // loop, and the sign gives the winding.
            result = result + (x + nextX) * (y - nextY);
        }

        result /= 2.0;
        return result;
    }

    /// <summary>
    /// Only the listed wood textures are rotated; every other finish gets 0. The grain is set from
    /// the longest edge as pi/2 minus that edge's angle. Because of the strict &gt;, the first of
    /// two equal longest edges wins.
    /// </summary>
    private float TextureRotation()
    {
        float longest = 0f;
        float result = 0f;
        string textureFile = Finish.Texture;
        if (Operators.CompareString(textureFile, "\\ash", false) != 0
            && Operators.CompareString(textureFile, "\\oak", false) != 0
            && Operators.CompareString(textureFile, "\\beech", false) != 0
            && Operators.CompareString(textureFile, "\\pine", false) != 0
            && Operators.CompareString(textureFile, "\\rosew", false) != 0
            && Operators.CompareString(textureFile, "\\cherry", false) != 0
            && Operators.CompareString(textureFile, "\\bblock", false) != 0)
        {
            return 0f;
        }

        for (int i = 0; i <= numPoints - 1; i++)
        {
            int index = i == numPoints - 1 ? 0 : i + 1;
            float length = modFunctions.Distance(Points[i], Points[index]);
            if (length > longest)
            {
                longest = length;
                result = (float)(Math.PI / 2.0 -
                                 modFunctions.FindAngle(Points[i].X, Points[i].Y, Points[index].X, Points[index].Y));
            }
        }

        return result;
    }

    /// <summary>
    /// The checked cast throws OverflowException if Thickness + mDatum exceeds the short range.
    /// </summary>
    public override int Top => checked((short)(Thickness + mDatum));

    public override short Datum
    {
        get
        {
            return mDatum;
        }
        set
        {
            mDatum = value;
        }
    }

    public override string Code => "";

    public override string UserCode => "Worktop";

    public override bool Visible => Room.ShowWorktops;

    public modUnit.TFinish Finish
    {
        get
        {
            if (mUseDefaults)
            {
                // With defaults on, the setter still stores mFinish, but that value is seen only
                // once UseDefaults is false.
                return cMan.get_Finish(colType.colWORKTOP);
            }

            return mFinish;
        }
        set
        {
            mFinish = value;
        }
    }

    public short Thickness
    {
        get
        {
            if (mUseDefaults)
            {
                return checked((short)Room.surfHeight);
            }

            return mThickness;
        }
        set
        {
            mThickness = value;
        }
    }

    /// <summary>
    /// Switching this changes what Finish and Thickness return on the next read, while the stored
    /// mFinish and mThickness stay as they were.
    /// </summary>
    public bool UseDefaults
    {
        get
        {
            return mUseDefaults;
        }
        set
        {
            mUseDefaults = value;
        }
    }

    /// <summary>
    /// The filleted outline; a selected worktop also shows its grips in the Fillet command.
    /// </summary>
    public override void Draw(Graphics g)
    {
        modFunctions.VBPolygon(g, PF, mSelected);
        if (mSelected && Operators.CompareString(Draw2D.CommandName, "Fillet", false) == 0)
        {
            DrawGripPoints(g);
        }
    }
}
