/*
 * Models a unit with a curved quarter-ellipse front, both in plan and in 3D. Resize builds its
 * outlines from the plan entry's width, depth and extra sizes, and mirrors them for a right hand
 * code. Rotate then turns every outline together, and the plan drawing, hit tests and snap
 * routines read them shifted by the unit's X and Y. Create3D rebuilds the curve at door-face and
 * carcass depth and adds carcass walls, top and base, the door facia or strip, handles, legs and
 * worktop to the shared scene.
 */
using System;
using System.Drawing;

using Information = Microsoft.VisualBasic.Information;
using Interaction = Microsoft.VisualBasic.Interaction;
using Conversions = Microsoft.VisualBasic.CompilerServices.Conversions;
using Point3D = LORDETRA.modMain.Point3D;
using colType = LORDETRA.modMain.colType;

namespace LORDETRA
{
	[Microsoft.VisualBasic.CompilerServices.OptionText]
	internal class CUnitQ : CUnit
	{
		/// <summary>
		/// Points and CarcassPoints begin as four zero points; PF, PD and PW are assigned only in
		/// Resize, so the snap, hit and draw methods need Resize to have run.
		/// </summary>
		public CUnitQ() : base()
		{
			Points = new PointF[4];
			CarcassPoints = new PointF[4];
		}


		/// <summary>
		/// The copy is built by passing the same plan entry, position, orientation, datum and
		/// option flags to Init, rather than by copying point arrays.
		/// </summary>
		public override CItem Clone {
			get {
				CUnitQ NewUnit = new CUnitQ();
				NewUnit.Init(this.mU, this.X, this.Y, this.unitOrientation, this.mDatum, this.mOptionFlags);
				return NewUnit;
			}
		}

		/// <summary>
		/// Mirrors points across the line at half the unit width (x becomes Width - x), then
		/// reverses their order, since a mirror image runs the other way round. With Width 600 the
		/// carcass box (0,0),(0,D),(600,D),(600,0) comes back as the same four points in the same
		/// order.
		/// </summary>
		private void Transpose(PointF[] P)
		{
			int i;
			int loopTo = Information.UBound(P, 1);
			for (i = 0; i <= loopTo; i++)
				P[i].X = mU.Width - P[i].X;

			// Need to swap P3 and P0 and P2 and P1
			Array.Reverse(P);
		}

		/// <summary>
		/// Draws the hinge line from the midpoint of one carcass edge to a carcass corner, picked
		/// by hand and HandDoor. The points are relative, so X and Y are added before drawing, in
		/// blue when selected.
		/// </summary>
		private void DrawHinge(Graphics g)
		{
			PointF PT1;
			PointF PT2;
			if (RHUnit)
			{
				// flipped 0 -> 3 and 1 -> 2 as hinge is on other side
				if (HandDoor)
				{
					// hinged corner: 0
					PT1 = MidPt(this.CarcassPoints[3], this.CarcassPoints[0]);
					PT2 = this.CarcassPoints[1];
				}
				else
				{
					// hinged corner: 1
					PT1 = MidPt(this.CarcassPoints[0], this.CarcassPoints[1]);
					PT2 = this.CarcassPoints[3];
				}
			}
			else if (HandDoor)
			{
				// hinged corner: 3
				PT1 = MidPt(this.CarcassPoints[3], this.CarcassPoints[0]);
				PT2 = this.CarcassPoints[2];
			}
			else
			{
				// hinged corner: 2
				PT1 = MidPt(this.CarcassPoints[2], this.CarcassPoints[3]);
				PT2 = this.CarcassPoints[0];
			}
			PointF N = PT1 + new System.Drawing.SizeF(X, Y); PT1 = N;
			N = PT2 + new System.Drawing.SizeF(X, Y); PT2 = N;

			if (mSelected)
				g.DrawLine(modMain.Draw2D.BluePen, PT1, PT2);
			else
				g.DrawLine(modMain.Draw2D.BlackPen, PT1, PT2);

		}

		private PointF MidPt(PointF P1, PointF P2)
		{
			return new PointF((P1.X + P2.X) / 2, (P1.Y + P2.Y) / 2);
		}


		/// <summary>
		/// Offers the align corners to the snap manager; a positive ExtraDim drops one corner and a
		/// positive ExtraDim2 another, the index chosen by hand.
		/// </summary>
		public override void GetSnapPoints()
		{
			PointF[] A;
			int i;
			CSnap S;
			float snapX, snapY;
			bool f1, f2;

			A = GetAlignPoints();
			// always remove right hand corner
			if (mU.ExtraDim > 0)
				modFunctions.RemovePoint(ref A, RHUnit ? 2 : 1);
			if (mU.ExtraDim2 > 0)
				modFunctions.RemovePoint(ref A, RHUnit ? 0 : 3);

			int loopTo = Information.UBound(A, 1);
			for (i = 0; i <= loopTo; i++)
			{
				// f1 and f2 are reset before each call because AddPoint takes them by reference.
				S = modMain.SnapMan;
				snapX = A[i].X;
				snapY = A[i].Y;
				f1 = false;
				f2 = false;
				S.AddPoint(snapX, snapY, ref f1, ref f2);
			}
		}

		/// <summary>
		/// Worktop corners are stored relative to the unit, so they are offset by X and Y before
		/// being offered for snapping.
		/// </summary>
		public override void GetWorktopSnapPoints()
		{
			int i;
			float snapX, snapY;
			CSnap S;
			bool f1, f2;

			int loopTo = Information.UBound(PW, 1);
			for (i = 0; i <= loopTo; i++)
			{
				S = modMain.SnapMan;
				snapX = PW[i].X + X;
				snapY = PW[i].Y + Y;
				f1 = false;
				f2 = false;
				S.AddPoint(snapX, snapY, ref f1, ref f2);
			}
		}

		/// <summary>
		/// Each point gets a filled square three pixels wide centred on it. PixelSize turns that
		/// into drawing units, so with a pixel size of 2 the square is 6 wide and starts 3 left of
		/// and above the point. The locals X and Y shadow the fields, hence this.X.
		/// </summary>
		public override void DrawWorktopSnapPoints(Graphics g)
		{
			int i;
			float X, Y;
			float S;

			S = 3 * modMain.Draw2D.PixelSize();
			int loopTo = Information.UBound(PW, 1);
			for (i = 0; i <= loopTo; i++)
			{
				X = PW[i].X + this.X - S / 2;
				Y = PW[i].Y + this.Y - S / 2;
				g.FillRectangle(Brushes.Blue, X, Y, S, S);
			}
		}

		/// <summary>
		/// Works like the worktop snaps, but over the door-face outline PF.
		/// </summary>
		public override void GetCorniceSnapPoints()
		{
			int i;
			float snapX, snapY;
			CSnap S;
			bool f1, f2;

			int loopTo = Information.UBound(PF, 1);
			for (i = 0; i <= loopTo; i++)
			{
				S = modMain.SnapMan;
				snapX = PF[i].X + X;
				snapY = PF[i].Y + Y;
				f1 = false;
				f2 = false;
				S.AddPoint(snapX, snapY, ref f1, ref f2);
			}
		}

		public override void DrawCorniceSnapPoints(Graphics g)
		{
			int i;
			float X, Y;
			float S;

			S = 3 * modMain.Draw2D.PixelSize();
			int loopTo = Information.UBound(PF, 1);
			for (i = 0; i <= loopTo; i++)
			{
				X = PF[i].X + this.X - S / 2;
				Y = PF[i].Y + this.Y - S / 2;
				g.FillRectangle(Brushes.Blue, X, Y, S, S);
			}
		}


		/// <summary>
		/// Tests the hit against the door-face outline; BBOnly has no effect here.
		/// </summary>
		public override bool OnMe(float X, float Y, bool BBOnly = false)
		{
			return modFunctions.PtInPolygon(X, Y, GetPoints(PF));
		}

		/// <summary>
		/// Walks the closed align outline, with the last edge joining the final corner back to the
		/// first. On the first edge that is within the snap tolerance and for which PtToLine also
		/// sets f, X and Y move to the point P it returns and the edge ends are handed back.
		/// Otherwise the inputs stay unchanged and false is returned.
		/// </summary>
		internal override bool OnEdge(ref float X, ref float Y, ref PointF L1, ref PointF L2)
		{
			PointF[] A;
			int i;
			PointF P1, P2, P = default(PointF);
			bool f = false;

			A = GetAlignPoints();

			int loopTo = Information.UBound(A, 1);
			for (i = 0; i <= loopTo; i++)
			{
				P1 = A[i];
				if (i == Information.UBound(A, 1)) // Is this the last point
					P2 = A[0];
				else
					P2 = A[i + 1];
				// check X,Y lies on the line connecting these points
				if (modFunctions.PtToLine(X, Y, P1, P2, ref P, ref f) < modMain.SnapMan.Tolerance & f)
				{
					X = P.X;
					Y = P.Y;
					L1 = P1;
					L2 = P2;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Snaps X and Y to the first align corner within the snap tolerance, and leaves them
		/// unchanged when there is none.
		/// </summary>
		public override bool OnPoint(ref float X, ref float Y)
		{
			PointF[] A;
			int i;

			A = GetAlignPoints();

			int loopTo = Information.UBound(A, 1);
			for (i = 0; i <= loopTo; i++)
			{
				if (modFunctions.WithinDistance(X, Y, A[i].X, A[i].Y, modMain.SnapMan.Tolerance))
				{
					X = A[i].X;
					Y = A[i].Y;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With a worktop the box covers the worktop outline; otherwise it covers the outline box
		/// including the doors.
		/// </summary>
		public override RectangleF BoundingBox()
		{
			if (Worktop)
				return modFunctions.BoundingRectangle(GetPoints(PW));
			else
				return modFunctions.BoundingRectangle(GetPoints(Points));
		}

		/// <summary>
		/// True only when every door-face outline point lies inside R; an empty outline passes.
		/// </summary>
		public override bool InRectangle(RectangleF R)
		{
			int i;
			PointF[] T;

			T = GetPoints(PF);
			int loopTo = Information.UBound(T, 1);
			for (i = 0; i <= loopTo; i++)
			{
				if (!R.Contains(T[i]))
					return false;
			}
			return true;
		}


		/// <summary>
		/// Returns a new array of the points moved by X + dx and Y + dy, leaving the stored
		/// relative points unchanged.
		/// </summary>
		private PointF[] GetPoints(PointF[] P, float dx = 0f, float dy = 0f) // optional dx, dy
		{
			int i, Ub;
			PointF[] T;

			Ub = Information.UBound(P, 1);
			T = new PointF[Ub + 1];
			for (i = 0; i <= Ub; i++)
			{
				T[i].X = P[i].X + X + dx;
				T[i].Y = P[i].Y + Y + dy;
			}
			return T;
		}

		/// <summary>
		/// The Def.AlignCarcass setting chooses whether snapping and edge tests use the carcass or
		/// the outline that includes the doors.
		/// </summary>
		private PointF[] GetAlignPoints(float dx = 0, float dy = 0)
		{
			if (modMain.Def.AlignCarcass)
				return GetPoints(CarcassPoints, dx, dy);
			else
				return GetPoints(Points, dx, dy);
		}

		/// <summary>
		/// GetCurve runs twice with 36 segments: the door-face curve (fTop) for the facia and
		/// handles, and the carcass curve for the inner edge of the facia. ExtraDim3 equal to 1
		/// makes both curves straight. Door style 2 gets only a strip in the handle finish and no
		/// handles; other styles get doors and one or two handles, by code.
		/// </summary>
		public override void Create3D()
		{
			PointF[] SideTop, SideBot;
			Point3D[] STop, SBot;
			float[] SegStart;
			float[] SegStart2;

			// These one-element arrays are replaced by GetCurve, which allocates its own.
			SideTop = new PointF[1];
			SideBot = new PointF[1];
			SegStart = new float[1];
			SegStart2 = new float[1];
			STop = new Point3D[1];
			SBot = new Point3D[1];

			GetCurve(ref SideTop, ref STop, ref SegStart, 36, mU.ExtraDim3 == 1, true);
			GetCurve(ref SideBot, ref SBot, ref SegStart2, 36, mU.ExtraDim3 == 1, false);

			AddCarcassFaces();
			AddTopAndBase();

			if (GetDoorStyleIndex() == 2)
				AddFacia(SideTop, STop, SideBot, SegStart, true, modMain.Def.Reflections); // single strip
			else
			{
				AddFacia(SideTop, STop, SideBot, SegStart, false, modMain.Def.Reflections);

				if (TwoDoor)
					Add2Handles(SideTop, SegStart);
				else
					Add1Handle(SideTop, SegStart);
			}

			if (mU.ShowLegs())
				AddLegs();

			if (Worktop)
				AddWorktop();
		}

		/// <summary>
		/// Builds the vertical carcass walls round the PD outline, one per edge, including the edge
		/// that closes the loop. A base unit spans from plinth height above the datum to Height
		/// above it. A wall unit hangs Height below the wUnitDFL line plus datum.
		/// </summary>
		private void AddCarcassFaces()
		{
			colType S = colType.colBASE;
			Point3D[] T = new Point3D[Information.UBound(PD, 1) + 1];
			Point3D[] B = new Point3D[Information.UBound(PD, 1) + 1];
			float tbTop, tbBottom;
			int i, j, k;

			if (BaseUnit)
			{
				tbBottom = modMain.Room.PLHeight + mDatum;
				// The cast to short drops any fraction of Height + datum, so 720.6 becomes 720.
				tbTop = (short)unchecked(mU.Height + mDatum);
				if (mU.ShowPlinth()) S = colType.colPLINTH;
			}
			else
			{
				tbTop = modMain.Room.wUnitDFL + mDatum;
				tbBottom = tbTop - mU.Height;
				if (mU.ShowPlinth()) S = colType.colRAIL;
			}

			int loopTo = Information.UBound(PD, 1);
			for (i = 0; i <= loopTo; i++)
			{
				T[i] = modFunctions.SetPoint(PD[i].X + X, tbBottom, PD[i].Y + Y);
				B[i] = modFunctions.SetPoint(PD[i].X + X, tbTop, PD[i].Y + Y);
			}

			// Need to swap B and T
			Array.Reverse(T); Array.Reverse(B);

			int loopTo1 = Information.UBound(PD, 1);
			for (j = 0; j <= loopTo1; j++)
			{
				if (j == Information.UBound(PD, 1))
					k = 0;
				else
					k = j + 1;
				CreateFace(T[j], B[j], B[k], T[k], colType.colBASE, 4);
			}

			// Padding panels
			if (mU.ShowPlinth())
			{
				// Plinth or rail panels reuse the arrays. For a base unit they run from the datum
				// up to the carcass bottom; for a wall unit they run from PlinthHeight below the
				// bottom up to it. Each pass sets only the k end, because the j end was set on the
				// previous pass or, for index 0, before the loop.
				T[0].Y = Conversions.ToSingle(Interaction.IIf(BaseUnit, mDatum, tbBottom - PlinthHeight()));
				B[0].Y = tbBottom;
				int loopTo2 = Information.UBound(PD, 1);
				for (j = 0; j <= loopTo2; j++)
				{
					if (j == Information.UBound(PD, 1))
						k = 0;
					else
						k = j + 1;

					T[k].Y = T[0].Y;
					B[k].Y = B[0].Y;
					CreateFace(T[j], B[j], B[k], T[k], S, 36);
				}
			}
		}

		/// <summary>
		/// Closes the carcass with one polygon at the top and one at the bottom over PD. The top is
		/// left out when a worktop covers it. The bottom drops to the datum for a base unit with a
		/// plinth, closing the plinth underneath. For a wall unit with a plinth it drops a further
		/// lRailHeight below the carcass.
		/// </summary>
		private void AddTopAndBase()
		{
			colType S = colType.colBASE;
			Point3D[] T = new Point3D[Information.UBound(PD, 1) + 1];
			Point3D[] B = new Point3D[Information.UBound(PD, 1) + 1];
			float tbHeight;
			float plHeight;
			int i;
			int j, k;
			CPolygon P;

			if (BaseUnit)
			{
				tbHeight = (short)unchecked(mU.Height + mDatum);
				if (mU.ShowPlinth())
				{
					plHeight = mDatum;
					S = colType.colPLINTH;
				}
				else
					plHeight = modMain.Room.PLHeight + mDatum;
			}
			else
			{
				tbHeight = modMain.Room.wUnitDFL + mDatum;
				if (mU.ShowPlinth())
				{
					plHeight = tbHeight - mU.Height - modMain.Room.lRailHeight;
					S = colType.colRAIL;
				}
				else
					plHeight = tbHeight - mU.Height;
			}

			int loopTo = Information.UBound(PD, 1);
			for (i = 0; i <= loopTo; i++)
			{
				T[i] = modFunctions.SetPoint(PD[i].X + X, plHeight, PD[i].Y + Y);
				B[i] = modFunctions.SetPoint(PD[i].X + X, tbHeight, PD[i].Y + Y);
			}

			// Need to swap B and T
			Array.Reverse(T);

			// Only T was reversed, so the bottom runs the opposite way round to the top, matching
			// its Direction of -1.
			if (Worktop == false)
			{
				P = new CPolygon();
				P.Direction = 1;
				int loopTo1 = Information.UBound(B, 1);
				for (j = 0; j <= loopTo1; j++)
					P.AddPointV(B[j]);
				AddFace(P, colType.colBASE, 4);
				P = null;
			}

			P = new CPolygon();
			P.Direction = -1;
			int loopTo2 = Information.UBound(T, 1);
			for (k = 0; k <= loopTo2; k++)
				P.AddPointV(T[k]);
			AddFace(P, S, 4);
			P = null;
		}

		/// <summary>
		/// Adds the door surface along the door-face curve P, with normals N for shading. Caps join
		/// P to the inner curve PI at top and bottom, and end panels close each end. fStrip makes a
		/// strip 40 high in the handle finish, at the top of a base unit or the bottom of a wall
		/// unit. A non-strip door of style 2 gives up those 40 instead.
		/// </summary>
		private void AddFacia(PointF[] P, Point3D[] N, PointF[] PI, float[] SegStart, bool fStrip = false, bool ShowReflections = false)
		{
			Point3D[] T = new Point3D[Information.UBound(P, 1) + 1];
			Point3D[] B = new Point3D[Information.UBound(P, 1) + 1];
			string D = "\\Door72";
			Point3D[] L = (Point3D[])N.Clone();
			modUnit.TFinish F;
			if (fStrip)
				F = GetFinish(colType.colUHANDLE);
			else
				F = GetFinish(colType.colUDOOR);
			float tbBottom, tbTop;
			int i;
			int i1, i2;
			float s1, s2;
			CPolygon P1;

			if (BaseUnit)
			{
				tbBottom = modMain.Room.PLHeight + mDatum;
				tbTop = (short)unchecked(mU.Height + mDatum);
				if (fStrip)
				{
					// Subtract tbDepth
					tbBottom = tbTop - 40;
					D = "\\StripT";
				}
				else if (GetDoorStyleIndex() == 2)
				{
					// Subtract tbDepth
					tbTop = tbTop - 40;
				}
			}
			else
			{
				tbTop = modMain.Room.wUnitDFL + mDatum;
				tbBottom = tbTop - mU.Height;
				if (fStrip)
				{
					// Add tbDepth
					tbTop = tbBottom + 40;
					D = "\\StripB";
				}
				else if (GetDoorStyleIndex() == 2)
				{
					// Add tbDepth
					tbBottom = tbBottom + 40;
				}
			}

			int loopTo = Information.UBound(P, 1);
			for (i = 0; i <= loopTo; i++)
			{
				T[i] = modFunctions.SetPoint(P[i].X + X, tbBottom, P[i].Y + Y);
				B[i] = modFunctions.SetPoint(P[i].X + X, tbTop, P[i].Y + Y);
			}

			// Builds one quad per segment between neighbouring curve points, so 36 segments give
			// 36 quads. s1 and s2 are the segment's ends as shares of the curve length, passed to
			// SetSegment.
			int loopTo1 = Information.UBound(P, 1) - 1;
			for (i1 = 0; i1 <= loopTo1; i1++)
			{
				// With two doors, texture positions are rescaled per door at the midpoint segment
				// i2, as Add2Handles does. For example, with SegStart[i2] = 0.5, a value of 0.25
				// becomes 0.25 / 0.5 = 0.5 and 0.75 becomes (0.75 - 0.5) / 0.5 = 0.5.
				if (TwoDoor)
				{
					// i2 is the middle point index, where one door meets the other; with 36
					// segments it is 18.
					i2 = Conversions.ToInteger(Math.Round(Math.Floor(Conversions.ToDouble(Information.UBound(P, 1)) / 2d)));
					if (i1 < i2)
					{
						s1 = SegStart[i1] / SegStart[i2];
						s2 = SegStart[i1 + 1] / SegStart[i2];
					}
					else
					{
						s1 = (SegStart[i1] - SegStart[i2]) / (1f - SegStart[i2]);
						s2 = (SegStart[i1 + 1] - SegStart[i2]) / (1f - SegStart[i2]);
					}
				}
				else
				{
					s1 = SegStart[i1];
					s2 = SegStart[i1 + 1];
				}
				P1 = new CPolygon(T[i1], T[i1 + 1], B[i1 + 1], B[i1]);
				// Each normal is paired with its own corner, so each vertical edge carries its
				// point's normal.
				P1.Add4Normals(L[i1], L[i1 + 1], L[i1 + 1], L[i1]);
				P1.SetFinish(F, true, !ShowReflections);
				P1.SetSegment(s1, s2);
				P1.Graphic = D;
				P1.DoorStyleIndex = GetDoorStyleIndex();
				P1.Flags = Conversions.ToShort(P1.Flags | 4096+128);
				if (F.Rotated == 2) P1.Flags = Conversions.ToShort(P1.Flags | 32);
				modMain.Scene.AddFace(P1);
			}


			// Out of tbTop - add handle bits
			T = new Point3D[4];
			B = new Point3D[4];
			int loopTo2 = Information.UBound(P, 1) - 1;
			for (i = 0; i <= loopTo2; i++)
			{
				B[0] = modFunctions.SetPoint(P[i].X + X, tbTop, P[i].Y + Y);
				B[1] = modFunctions.SetPoint(P[i + 1].X + X, tbTop, P[i + 1].Y + Y);
				B[2] = modFunctions.SetPoint(PI[i + 1].X + X, tbTop, PI[i + 1].Y + Y);
				B[3] = modFunctions.SetPoint(PI[i].X + X, tbTop, PI[i].Y + Y);
				P1 = new CPolygon(B[0], B[1], B[2], B[3]);
				P1.SetFinish(F, true, true);
				P1.Direction = 1;
				P1.Flags = Conversions.ToShort(P1.Flags | 4);
				if (F.Rotated == 2) P1.Flags = Conversions.ToShort(P1.Flags | 32);
				modMain.Scene.AddFace(P1);
				T[0] = modFunctions.SetPoint(P[i].X + X, tbBottom, P[i].Y + Y);
				T[1] = modFunctions.SetPoint(P[i + 1].X + X, tbBottom, P[i + 1].Y + Y);
				T[2] = modFunctions.SetPoint(PI[i + 1].X + X, tbBottom, PI[i + 1].Y + Y);
				T[3] = modFunctions.SetPoint(PI[i].X + X, tbBottom, PI[i].Y + Y);

				P1 = new CPolygon(T[0], T[3], T[2], T[1]);
				P1.SetFinish(F, true, true);
				P1.Direction = -1;
				P1.Flags = Conversions.ToShort(P1.Flags | 4);
				if (F.Rotated == 2) P1.Flags = Conversions.ToShort(P1.Flags | 32);
				modMain.Scene.AddFace(P1);

				// sides
				if (i == 0)
				{
					P1 = new CPolygon(T[0], B[0], B[3], T[3]);
					P1.SetFinish(F, true, true);
					P1.Flags = Conversions.ToShort(P1.Flags | 4);
					if (F.Rotated == 2) P1.Flags = Conversions.ToShort(P1.Flags | 32);
					modMain.Scene.AddFace(P1);
				}
				if (i == Information.UBound(P, 1) - 1)
				{
					P1 = new CPolygon(B[1], T[1], T[2], B[2]);
					P1.SetFinish(F, true, true);
					P1.Flags = Conversions.ToShort(P1.Flags | 4);
					if (F.Rotated == 2) P1.Flags = Conversions.ToShort(P1.Flags | 32);
					modMain.Scene.AddFace(P1);
				}
			}
		}

		/// <summary>
		/// Builds the worktop slab over the PW outline. It starts at the top of the unit (datum
		/// plus Height, truncated to short) and rises by surfHeight. It has an upper face, a lower
		/// face listed in reverse order, and sides from AddSides.
		/// </summary>
		private void AddWorktop()
		{
			int Ub;
			Point3D[] T, B;
			int i;
			CPolygon P;

			Ub = Information.UBound(PW, 1);
			T = new Point3D[Ub + 1];
			B = new Point3D[Ub + 1];
			for (i = 0; i <= Ub; i++)
			{
				T[i].X = X + PW[i].X;
				T[i].Z = Y + PW[i].Y;
				T[i].Y = (short)unchecked(mDatum + mU.Height);
				B[i].X = T[i].X;
				B[i].Z = T[i].Z;
				B[i].Y = (short)unchecked(mDatum + mU.Height) + modMain.Room.surfHeight;
			}

			P = new CPolygon();
			P.Direction = 1;
			P.Shine = 3;
			P.TextureRotation = TextureRotation(colType.colWORKTOP);
			for (i = 0; i <= Ub; i++)
				P.AddPointV(B[i]);
			AddFace(P, colType.colWORKTOP, 4+512, "", false);
			P = null;

			P = new CPolygon();
			P.Direction = -1;
			P.TextureRotation = TextureRotation(colType.colWORKTOP);
			for (i = Information.UBound(T, 1); i >= 0; i -= 1)
				P.AddPointV(T[i]);
			AddFace(P, colType.colWORKTOP, 4);
			P = null;

			AddSides(T, B, colType.colWORKTOP, true, true);
		}

		/// <summary>
		/// Places one handle at share Sx of the door length: 0.16 for an inset frame, 0.07
		/// otherwise, or 1 - Sx when hand and HandDoor agree. The segment whose SegStart range
		/// strictly contains Sx is found, and the point is interpolated along it. With SS[i] 0.05
		/// and SS[i + 1] 0.10, Sx 0.07 lies 40% along the segment. A value exactly on a segment
		/// boundary matches no segment, and no handle is added.
		/// </summary>
		private void Add1Handle(PointF[] P, float[] SS)
		{
			float tbHandle, Sx;
			int i;
			Point3D N;
			float A;

			tbHandle = HandleHeight();
			Sx = Conversions.ToSingle(Interaction.IIf(modMain.cMan.InsetFrame(this.GetDoorStyleIndex()), 0.16f, 0.07f));
			if (RHUnit && HandDoor || !RHUnit && !HandDoor) Sx = 1 - Sx;
			int loopTo = Information.UBound(P, 1) - 1;
			for (i = 0; i <= loopTo; i++)
			{
				if (Sx > SS[i] && Sx < SS[i + 1])
				{
					N.X = P[i].X + (P[i + 1].X - P[i].X) * (Sx - SS[i]) / (SS[i + 1] - SS[i]);
					N.Z = P[i].Y + (P[i + 1].Y - P[i].Y) * (Sx - SS[i]) / (SS[i + 1] - SS[i]);
					N.Y = tbHandle;
					// FindAngle's radian result for the segment direction is turned into degrees
					// for the handle.
					A = (float)(180 * modFunctions.FindAngle(P[i + 1].X, P[i + 1].Y, P[i].X, P[i].Y) / 3.14159265358979);
					modFunctions.Transform3D(ref N, X, Y, 0, centreX, centreY);
					modMain.Scene.AddHandle(N.X, N.Y, N.Z, A);
					break;
				}
			}

		}

		/// <summary>
		/// Places a handle on each door of a pair, rescaling shares per door about the middle point
		/// M as AddFacia does. The first door puts its handle at 1 - Sx of its own length and the
		/// second at Sx, so with 0.07 both sit near where the doors meet.
		/// </summary>
		private void Add2Handles(PointF[] P, float[] SegStart)
		{
			float tbHandle;
			float Sx;
			int M;
			int i;
			Point3D N;
			float L;
			float Sx1, Sx2;
			float s1, s2;

			tbHandle = HandleHeight();
			Sx = Conversions.ToSingle(Interaction.IIf(modMain.cMan.InsetFrame(this.GetDoorStyleIndex()), 0.16f, 0.07f));

			Sx1 = 1 - Sx;
			M = Conversions.ToInteger(Math.Round(Math.Floor(Conversions.ToDouble(Information.UBound(P, 1)) / 2)));
			int loopTo = Information.UBound(P, 1) - 1;
			for (i = 0; i <= loopTo; i++)
			{
				// Sx2 stays 0 unless this segment holds the handle, so each door gets at most one
				// handle.
				Sx2 = 0;
				if (i < M)
				{
					s1 = SegStart[i] / SegStart[M];
					s2 = SegStart[i + 1] / SegStart[M];
					if (Sx1 > s1 && Sx1 < s2)
						Sx2 = Sx1;
				}
				else
				{
					s1 = (SegStart[i] - SegStart[M]) / (1 - SegStart[M]);
					s2 = (SegStart[i + 1] - SegStart[M]) / (1 - SegStart[M]);
					if (Sx > s1 && Sx < s2)
						Sx2 = Sx;
				}
				if (Sx2 > 0)
				{
					N.X = P[i].X + (P[i + 1].X - P[i].X) * (Sx2 - s1) / (s2 - s1);
					N.Z = P[i].Y + (P[i + 1].Y - P[i].Y) * (Sx2 - s1) / (s2 - s1);
					N.Y = tbHandle;
					L = (float)(180 * modFunctions.FindAngle(P[i + 1].X, P[i + 1].Y, P[i].X, P[i].Y) / 3.14159265358979);
					modFunctions.Transform3D(ref N, X, Y, 0, centreX, centreY);
					modMain.Scene.AddHandle(N.X, N.Y, N.Z, L);
				}
			}
		}


		/// <summary>
		/// The fraction depends on whether DoorHandleIndex is above 1 and on inset frames;
		/// DoorHandleIndex also indexes SASHIndex, so it must lie from 0 to 6. A base unit measures
		/// down from its top over the height above the plinth: datum 0, Height 720, PLHeight 150
		/// and 0.07 give 720 - 570 × 0.07 = 680.1, less SASHIndex. A wall unit measures up, putting
		/// the handle 0.07 × Height above its bottom, plus SASHIndex.
		/// </summary>
		private float HandleHeight()
		{
			float[] SASHIndex = new float[] { 0f, 0f, 75f, 75f, 112f, 112, 0f };
			int SiA;
			float tbHandle;

			SiA = modMain.cMan.DoorHandleIndex;
			if (SiA > 1)
				tbHandle = Conversions.ToSingle(Interaction.IIf(modMain.cMan.InsetFrame(this.GetDoorStyleIndex()), 0.14f, 0.11f));
			else
				tbHandle = Conversions.ToSingle(Interaction.IIf(modMain.cMan.InsetFrame(this.GetDoorStyleIndex()), 0.11f, 0.07f));

			if (BaseUnit)
				tbHandle = (short)unchecked(mDatum + mU.Height) - (mU.Height - modMain.Room.PLHeight) * tbHandle - SASHIndex[SiA];
			else
				tbHandle = mDatum + modMain.Room.wUnitDFL - mU.Height * (1 - tbHandle) + SASHIndex[SiA];

			return tbHandle;
		}

		/// <summary>
		/// The unit is right hand when Code ends in R; this drives the mirroring of outlines, hinge
		/// and snap corners.
		/// </summary>
		private bool RHUnit {
			get { return Code.EndsWith("R"); }
		}


		/// <summary>
		/// The unit has two doors when Code contains Q2 anywhere, compared without regard to case.
		/// </summary>
		private bool TwoDoor {
			get { return Microsoft.VisualBasic.Strings.InStr(Code, "Q2", Microsoft.VisualBasic.CompareMethod.Text) > 0; }
		}

		public override bool FlipHinge => !TwoDoor;

		/// <summary>
		/// All five outlines are relative to the unit position and are turned together by Rotate;
		/// readers add X and Y.
		/// </summary>
		private PointF[] Points;
		private PointF[] CarcassPoints; // points to draw carcass
		private PointF[] PF; // points for facia (adjusted for worktops
		private PointF[] PD; // points at worktop height, used for drawing
		private PointF[] PW; // worktop points

		/// <summary>
		/// Builds the quadrant's outlines from the plan entry's sizes. A left hand unit has its
		/// curved front round the front-left corner, from (Width, Depth) to the left side
		/// ExtraDim (or Width) back from the front; a right hand unit is its mirror image.
		/// </summary>
		protected override void Resize()
		{
			base.Resize();
			float W = mU.Width, D = mU.Depth;
			// The outline box includes the doors; the carcass lies behind them.
			Points = new PointF[] { new PointF(-DOORTH, 0), new PointF(-DOORTH, D + DOORTH), new PointF(W, D + DOORTH), new PointF(W, 0) };
			CarcassPoints = new PointF[] { new PointF(0, 0), new PointF(0, D), new PointF(W, D), new PointF(W, 0) };
			if (RHUnit)
			{
				Transpose(Points);
				Transpose(CarcassPoints);
			}
			// The carcass curve, not the door face, is the base from which each outline is pushed
			// out along its normals: PD by 0, PF by the door thickness and PW by the worktop
			// overhang.
			PointF[] C = null;
			Point3D[] N = null;
			float[] S = null;
			GetCurve(ref C, ref N, ref S, 36, mU.ExtraDim3 == 1, false);
			PD = Outline(0);
			PF = Outline(DOORTH);
			PW = Outline(modMain.Room.WorktopOverhang);

			// The carcass curve moved out by d, closed along the wall
			PointF[] Outline(float d)
			{
				var L = new System.Collections.Generic.List<PointF>();
				for (int i = 0; i <= C.Length - 1; i++)
					L.Add(new PointF(C[i].X + N[i].X * d, C[i].Y + N[i].Z * d));
				// Ends more than 1 unit off the wall line y = 0 are closed back to it at the same
				// x. An unturned left hand unit with Width 600, Depth 560 and ExtraDim 300 has R
				// 300, so at d = 0 the curve runs from (600, 560) to (0, 260), and (0, 0) and then
				// (600, 0) are appended. With R equal to Depth, the side end is already on the
				// wall and gains no point.
				if (Math.Abs(L[L.Count - 1].Y) > 1)
					L.Add(new PointF(L[L.Count - 1].X, 0));
				if (Math.Abs(L[0].Y) > 1)
					L.Add(new PointF(L[0].X, 0));
				return L.ToArray();
			}
		}

		public override void Rotate(double rotation)
		{
			base.Rotate(rotation);
			// Every stored outline must be turned here along with the base state, or it would
			// drift out of line with the others.
			modFunctions.Rotate2D(ref Points, rotation, centreX, centreY);
			modFunctions.Rotate2D(ref CarcassPoints, rotation, centreX, centreY);
			modFunctions.Rotate2D(ref PF, rotation, centreX, centreY);
			modFunctions.Rotate2D(ref PD, rotation, centreX, centreY);
			modFunctions.Rotate2D(ref PW, rotation, centreX, centreY);
		}

		/// <summary>
		/// Plan view: the worktop (when on and shown), the outline at the door faces, the carcass
		/// behind them, the hinge line and the downlight.
		/// </summary>
		public override void Draw(Graphics g)
		{
			if (Worktop && modMain.Room.ShowWorktops)
				modFunctions.VBPolygon(g, GetPoints(PW), mSelected);
			modFunctions.VBPolygon(g, GetPoints(PF), mSelected);
			modFunctions.VBPolygon(g, GetPoints(PD), mSelected, false);
			DrawHinge(g);
			// The downlight is a circle of radius LRad about the first light point, offset by the
			// unit position.
			if (DownLight)
				g.DrawEllipse(mSelected ? modMain.Draw2D.BluePen : modMain.Draw2D.BlackPen, LP[0].X + X - LRad, LP[0].Y + Y - LRad, 2 * LRad, 2 * LRad);
		}

		/// <summary>
		/// The curved front as segments + 1 points, from its front end to its side end (mirrored
		/// for a right hand unit), with outward normals and each point's share of the length
		/// along it, turned by the unit's orientation. fTop gives the face of the doors, otherwise
		/// the carcass behind them; fFlat gives a straight front between the same ends.
		/// </summary>
		private void GetCurve(ref PointF[] side, ref Point3D[] normals, ref float[] segStart, int segments, bool fFlat, bool fTop)
		{
			float W = mU.Width, D = mU.Depth;
			// R is the side depth of the curve: ExtraDim when set, else Width, capped at Depth.
			// With Width 600, Depth 560 and no ExtraDim, R is 560.
			float R = Math.Min(mU.ExtraDim > 0 ? mU.ExtraDim : W, D);
			float off = fTop ? DOORTH : 0;
			int i;
			side = new PointF[segments + 1];
			normals = new Point3D[segments + 1];
			segStart = new float[segments + 1];
			for (i = 0; i <= segments; i++)
			{
				// A quarter ellipse about (W, D - R), from 90 to 180 degrees
				double a = Math.PI / 2 * (1 + (double)i / segments);
				// The normal of an ellipse with radii W and R is proportional to (cos a / W, sin a
				// / R). For a straight front, (-R, W) is perpendicular to the chord from (W, D) to
				// (0, D - R).
				double nx = fFlat ? -R : Math.Cos(a) / W;
				double ny = fFlat ? W : Math.Sin(a) / R;
				double n = Math.Sqrt(nx * nx + ny * ny);
				normals[i] = modFunctions.SetPoint((float)(nx / n), 0, (float)(ny / n));
				if (fFlat)
					side[i] = new PointF(W - W * i / segments, D - R * i / segments);
				else
					side[i] = new PointF(W + W * (float)Math.Cos(a), D - R + R * (float)Math.Sin(a));
				// fTop pushes each point out by the door thickness along its unit normal.
				side[i].X += off * normals[i].X;
				side[i].Y += off * normals[i].Z;
			}
			// A right hand curve mirrors the points, reverses the normals to keep them paired with
			// the reversed points, and negates their X to mirror them too.
			if (RHUnit)
			{
				Transpose(side);
				Array.Reverse(normals);
				for (i = 0; i <= segments; i++)
					normals[i].X = -normals[i].X;
			}
			// segStart becomes the running length divided by the total, from 0 at index 0 to 1 at
			// the end; two equal segments give 0, 0.5, 1.
			for (i = 1; i <= segments; i++)
				segStart[i] = segStart[i - 1] + modFunctions.Distance(side[i - 1], side[i]);
			for (i = 1; i <= segments; i++)
				segStart[i] = segStart[i] / segStart[segments];
			// Points turn about the unit centre; normals turn only in direction.
			modFunctions.Rotate2D(ref side, unitOrientation, centreX, centreY);
			for (i = 0; i <= segments; i++)
				modFunctions.Rotate3D(ref normals[i], unitOrientation);
		}
	}
}
