using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace LORDETRA
{
	/// <summary>
	/// Geometry for rounding polygon corners: positive radius gives an arc centred inside the
	/// corner, negative radius gives an inward notch built from offset points.
	/// </summary>
	internal static class modFillet
	{
		private static float Cross2(PointF v1, PointF v2)
		{
			return (v1.X * v2.Y - v2.X * v1.Y);
		}

		private static float VectorAngle(PointF v1, PointF v2)
		{
			// Returns the angle in radians between the vectors; zero-length input yields 0
			// instead of dividing by zero.
			float denom = (float) Math.Sqrt((v1.X * v1.X + v1.Y * v1.Y) * (v2.X * v2.X + v2.Y * v2.Y));
			if (denom == 0f)
			{
				return 0f;
			}
			else
			{
				float cosangle = (v1.X * v2.X + v1.Y * v2.Y) / denom;
				return (float) Math.Acos(cosangle);
			}
		}
		private static void LineCoef(ref float A, ref float B, ref float C, PointF p1, PointF p2)
		{
			// Coefficients satisfy A*x + B*y + C = 0 for both p1 and p2, e.g. p1=(0,0), p2=(10,0)
			// gives A=0, B=-10, C=0.
			C = p2.X * p1.Y - p1.X * p2.Y;
			A = p2.Y - p1.Y;
			B = p1.X - p2.X;
		}
		private static float LineToPoint(float A, float B, float C, PointF p)
		{
			float den = (float) Math.Sqrt(A * A + B * B);
			if (den == 0f)
			{
				return 0f;
			}
			else
			{
				// Signed distance: the sign tells which side of the line p lies on, which Fillet
				// uses to place the centre.
				return (A * p.X + B * p.Y + C) / den;
			}
		}
		private static void PointPerp(ref float x, ref float y, float A, float B, float C, PointF p)
		{
			float den = A * A + B * B;
			float temp = A * p.Y - B * p.X;
			if (den == 0f)
			{
				x = 0f;
				y = 0f;
			}
			else
			{
				// Foot of the perpendicular from p onto the line; a degenerate line (p1 equal to
				// p2) returns the origin.
				x = (-A * C - B * temp) / den;
				y = (A * temp - B * C) / den;
			}
		}
		private static void Fillet(PointF p1, ref PointF p2, ref PointF p3, PointF p4, float R, ref float xc, ref float yc, ref float pa, ref float aa)
		{

			// Finds center of fillet arc and points of tangency

			//Biggest problem is keeping track of which side of the line the center is on.

			//Select different method for outside vs inside fillet, so fillet center side of line is known


			// get line coefs for first side
			float A = default(float), B = default(float), C = default(float);
			LineCoef(ref A, ref B, ref C, p1, p2);
			// get line coefs for second side
			float A2 = default(float), B2 = default(float), C2 = default(float);
			LineCoef(ref A2, ref B2, ref C2, p3, p4);

			// see if lines have a point of intersection
			if (A * B2 == A2 * B)
			{
				// Parallel sides have no intersection, so xc, yc, pa, aa and the tangent points
				// keep their incoming values.
				return;
			}

			PointF mp = default(PointF);

			// determine if center of fillet is on correct side of each line
			mp.X = (p3.X + p4.X) / 2f;
			mp.Y = (p3.Y + p4.Y) / 2f;
			float dabove = LineToPoint(A, B, C, mp);
			if (dabove == 0f)
			{
				return; //two lines are the same
			}
			mp.X = (p1.X + p2.X) / 2f;
			mp.Y = (p1.Y + p2.Y) / 2f;
			float dabove2 = LineToPoint(A2, B2, C2, mp);
			if (dabove2 == 0f)
			{
				return; //two lines are the same
			}

			// offset lines so fillet will be declared exterior
			float newc = 0f, newc2 = 0f;

			// offset by radius to get line containing center
			if (R > 0)
			{
				float k = R;
				// The sign of k follows the side where the other segment's midpoint lies, so the
				// centre is offset toward the inside of the corner.
				if (dabove <= 0)
				{
					k = -k;
				}
				// Shifting C by R times the line's length moves the line R units along its normal,
				// because LineToPoint divides by that length.
				newc = (float) (C - k * Math.Sqrt(A * A + B * B));
				k = R;
				if (dabove2 <= 0)
				{
					k = -k;
				}
				newc2 = (float) (C2 - k * Math.Sqrt(A2 * A2 + B2 * B2));

				// intersection of two offset lines is center of fillet
				float D = A * B2 - A2 * B;
				// Cramer's rule on the two offset lines; D is nonzero because the parallel case
				// returned earlier.
				xc = (newc2 * B - newc * B2) / D;
				yc = (newc * A2 - newc2 * A) / D;

				// find points of tangency for fillet
				PointF p0 = default(PointF);
				p0.X = xc;
				p0.Y = yc;
				float px = 0f, py = 0f, px2 = 0f, py2 = 0f;
				PointPerp(ref px, ref py, A, B, C, p0);
				PointPerp(ref px2, ref py2, A2, B2, C2, p0);
				// p2 and p3 are replaced by the tangent points; callers read them back through
				// ref.
				p2.X = px;
				p2.Y = py;
				p3.X = px2;
				p3.Y = py2;

				// find angle of arc
				// first get radii from center
				PointF rv1 = default(PointF), rv2 = default(PointF);
				rv1.X = px - xc;
				rv1.Y = py - yc;
				rv2.X = px2 - xc;
				rv2.Y = py2 - yc;
				// angle is arctan of first vector
				pa = (float) Math.Atan2(rv1.Y, rv1.X);
				// use arc cos to get angle
				aa = VectorAngle(rv1, rv2);
				// angle is negative if arc bulges up
				if (Cross2(rv1, rv2) < 0f)
				{
					aa = -aa;
				}
			}
			else
			{
				// For a negative radius the centre is only the corner midpoint; pa and aa come
				// from the directions of the two sides, and p2 and p3 stay at the corner.
				xc = (p2.X + p3.X) / 2f;
				yc = (p2.Y + p3.Y) / 2f;
				pa = (float) Math.Atan2(p4.X - p3.X, (-p4.Y + p3.Y));
				aa = (float) (Math.Atan2(p2.X - p1.X, (-p2.Y + p1.Y)) - pa);
				// points of tangency don't exist

			}

		}


		public static PointF[] FilletPolygon(PointF[] Points, float[] R, ref PointF[] Grips)
		{
			// use reserved First point and Last point if R(First) is corner radius of polygon corner
			PointF[] P = new PointF[1];
			// UBound gives the last index, so N is one less than the point count and the polygon
			// is treated as closed.
			int N = Information.UBound(Points, 1);


			// Corner 0 is handled separately because P must start with a point before AddPoint can
			// compare against P[0] and P[N].
			if (R[0] != 0)
			{
				PointF a = Points[N];
				PointF p2 = Points[0];
				PointF p3 = Points[0];
				PointF b = Points[1];
				float xc = 0f, yc = 0f, pa = 0f, aa = 0f;
				Fillet(a, ref p2, ref p3, b, R[0], ref xc, ref yc, ref pa, ref aa);
				if (R[0] < 0)
				{
					AddInnerPoint(ref P, p2, a, Math.Abs(R[0]));
					// P[0] was only a placeholder; the inner point starts the polygon.
					P = new PointF[] { P[Information.UBound(P, 1)] };
					// grip point is same for inside or outside
				}
				else
				{
					P[0] = p2;
				}
				AddArc(ref P, ref Grips[0], xc, yc, R[0], pa, aa);
				if (R[0] < 0)
				{
					AddInnerPoint(ref P, p3, b, Math.Abs(R[0]));
				}
				else
				{
					AddPoint(ref P, p3);
				}
				// A repeat of p3 is rejected by AddPoint's distance test, so this adds nothing
				// unless the earlier add was dropped. For a negative radius p3 is still the sharp
				// corner, which the notch leaves out.
				if (R[0] > 0)
					AddPoint(ref P, p3);
				// protect against multiple points
			}
			else
			{
				P[0] = Points[0];
				Grips[0] = Points[0];
			}

			for (int i = 1; i <= N; i++)
			{
				int m1 = i - 1;
				int p1;
				if (i == N)
				{
					// The last corner wraps to point 0 as its next neighbour.
					p1 = 0;
				}
				else
				{
					p1 = i + 1;
				}
				float r = R[i];

				{
					if (r != 0)
					{
						PointF a = Points[m1];
						PointF p2 = Points[i];
						PointF p3 = Points[i];
						PointF b = Points[p1];
						float xc = 0f, yc = 0f, pa = 0f, aa = 0f;
						Fillet(a, ref p2, ref p3, b, r, ref xc, ref yc, ref pa, ref aa);
						if (r < 0)
						{
							AddInnerPoint(ref P, p2, a, Math.Abs(r));
						}
						else
						{
							AddPoint(ref P, p2);
						}
						AddArc(ref P, ref Grips[i], xc, yc, r, pa, aa);
						if (r < 0)
						{
							AddInnerPoint(ref P, p3, b, Math.Abs(r));
						}
						else
						{
							AddPoint(ref P, p3);
						}
					}
					else
					{
						AddPoint(ref P, Points[i]);
						Grips[i] = Points[i];
					}
				}
			}

			return P;

		}
		private static void AddArc(ref PointF[] P, ref PointF Grip, float xc, float yc, float r, float startang, float ang)
		{
			// size angle increment depending on radius, smaller for smaller radius
			float ainc = default(float);
			// Below radius 500 the step is 5 degrees; above, 2500/r keeps the arc's chord length
			// near constant, e.g. r=1000 gives 2.5 degrees.
			if (r < 500)
			{
				ainc = 5.0f;
			}
			else
			{
				ainc = 2500f / r;
			}

			// add points by sweeping angle from angincrement towards ang
			float angincrement = default(float);
			if (ang >= 0)
			{
				angincrement = (float) (ainc * Math.PI / 180.0);
			}
			else
			{
				angincrement = (float) (-ainc * Math.PI / 180.0);
			}
			// Only interior points 1..N-1 are added; the tangent endpoints are added by the
			// caller.
			int N = checked((int) Math.Round(Math.Abs(ang / angincrement)));
			for (int i = 1; i <= N - 1; i++)
			{
				PointF np = default(PointF);
				np.X = (float) (xc + r * Math.Cos(startang + i * angincrement));
				np.Y = (float) (yc + r * Math.Sin(startang + i * angincrement));
				AddPoint(ref P, np);
			}

			// grip point is in middle of arc
			Grip.X = (float) (xc + r * Math.Cos(startang + ang / 2f));
			Grip.Y = (float) (yc + r * Math.Sin(startang + ang / 2f));

		}
		private static void AddInnerPoint(ref PointF[] P, PointF OuterP, PointF InnerP, float Radius)
		{
			// find angle through points for offset distance
			double ang = Math.Atan2(OuterP.X - InnerP.X, (-OuterP.Y + InnerP.Y));
			PointF p = default(PointF);
			// Offsets OuterP by Radius perpendicular to the direction from InnerP to OuterP.
			p.X = (float) (OuterP.X - Radius * Math.Sin(ang));
			p.Y = (float) (OuterP.Y + Radius * Math.Cos(ang));
			AddPoint(ref P, p);
		}
		private static void AddPoint(ref PointF[] P, PointF PNew)
		{

			// add new point to array P
			//  don't add if same as last point
			int N = Information.UBound(P, 1);
			// Points closer than 1 unit to the last or first point are dropped, so closing points
			// and repeats are never duplicated.
			if (modFunctions.Distance(P[N], PNew) < 1.0f)
				return;
			//  don't add if it's a closed polygon and it's same as first point
			if (modFunctions.Distance(P[0], PNew) < 1.0f)
				return;

			// increase dimensions and add PNew
			P = (PointF[]) Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array) P, new PointF[checked(N + 1 + 1)]);
			P[N + 1] = PNew;
		}
		public static int FindRadius(PointF[] Points, float[] Radii, int Index, PointF P4)
		{
			PointF[] PTemp = new PointF[3];

			// find three points of arc
			// if point is outside the corner triangle, return 0
			int N = Information.UBound(Points, 1);
			PointF P2 = Points[Index];
			PointF P1 = Points[GetIndex(Index - 1, N)];
			PointF P3 = Points[GetIndex(Index + 1, N)];

			PTemp[0] = P1;
			PTemp[1] = P2;
			PTemp[2] = P3;
			// A drag point outside the triangle of the corner and its two neighbours gives radius
			// 0.
			if (!modFunctions.PtInPolygon(P4.X, P4.Y, PTemp))
				return 0;

			// find angle at current point
			float ang = PointAngle(P1, P2, P3);

			// distance from point to arc line is inter-point distance * sin(half angle) / (1 - sin(half angle))
			float dist = (float) (modFunctions.Distance(P4, P2) * Math.Sin(ang / 2f) / (1.0 - Math.Sin(ang / 2f)));

			// limit size of new radius depending on length of adjacent lines
			float m1 = 0.0f;
			float m2 = 0.0f;
			float r1 = Radii[GetIndex(Index + 1, N)];
			if (r1 == 0)
			{
				m1 = modFunctions.Distance(P2, P3);
			}
			else
			{
				PointF U1 = P3, U2 = P2, U3 = Points[GetIndex(Index + 2, N)];
				// The usable length of a side is reduced by the tangent length already taken by
				// the neighbouring fillet.
				m1 = modFunctions.Distance(P2, P3) - ClipDist(U2, U1, U3, r1);
			}
			r1 = Radii[GetIndex(Index - 1, N)];
			if (r1 == 0)
			{
				m2 = modFunctions.Distance(P2, P1);
			}
			else
			{
				PointF U1 = P1, U2 = P2, U3 = Points[GetIndex(Index - 2, N)];
				m2 = modFunctions.Distance(P2, P1) - ClipDist(U2, U1, U3, r1);
			}
			float[] q = new float[2];
			q[0] = m1;
			q[1] = m2;
			// The tangent length equals r / tan(half angle), so the cap r = side length * tan(half
			// angle) keeps the tangent point on the shorter side.
			float minval = (float) (modFunctions.MinValue(q) * Math.Tan(ang / 2f));
			if (dist > minval)
				dist = minval;

			// round radius to nearest 5, 25 or 50mm
			int pix = checked((int) Math.Round(modMain.Draw2D.PixelSize()));
			int multiple = default(int);
			if (pix >= 0 && pix <= 5)
			{
				multiple = 5;
			}
			else
			{
				if (pix >= 6 && pix <= 25)
				{
					multiple = 25;
				}
				else
				{
					if (pix > 25)
					{
						multiple = 50;
					}
				}
			}
			return RoundTo(dist, multiple);
		}
		private static float ClipDist(PointF p1, PointF p2, PointF p3, float R)
		{
			// find distance given fillet radius.
			if (R == 0f)
			{
				return 0f;
			}
			else
			{
				float angle = PointAngle(p1, p2, p3);
				// Tangent length from the corner along each side for radius R.
				return (float) (R / Math.Tan(angle / 2f));
			}
		}
		private static int RoundTo(float value, int multiple)
		{
			// round to a multiple of 'multiple' (any integer)
			return checked((int) Math.Round(value) - (int) Math.Round(value) % multiple);
		}
		private static int GetIndex(int index, int N)
		{
			// allows negative index values, where -1 is index of last.
			if (index > N)
			{
				// Wraps only one lap: with N=4, index 5 becomes 0 and -2 becomes 3.
				return checked(index - N - 1);
			}
			else if (index < 0)
			{
				return checked(N + index + 1);
			}
			else
			{
				return index;
			}
		}
		private static float PointAngle(PointF P1, PointF P2, PointF P3)
		{
			// returns the angle around P2 between lines P1-P2 and P2-P3
			PointF v1 = default(PointF);
			v1.X = P1.X - P2.X;
			v1.Y = P1.Y - P2.Y;
			PointF v2 = default(PointF);
			v2.X = P3.X - P2.X;
			v2.Y = P3.Y - P2.Y;
			return VectorAngle(v1, v2);
		}
	}
}
