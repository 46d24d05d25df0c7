/*
 * Shared static helpers for the drawing and layout code. Most of them are planar geometry on
 * PointF arrays and on the program's 3D points, where X and Z act as the floor plane: rotation,
 * translation, polygon offsetting, hit tests, distances and bounding boxes. A second group draws
 * straight or Bezier polygons onto a Graphics and sizes text and printed pages. The rest are small
 * utilities: MD5 hashing, colour channel splitting, list box tab stops, focus handling and
 * file-system wrappers. The methods keep no state of their own, and the geometry helpers change
 * caller arrays in place through ref parameters.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;


namespace LORDETRA
{
    /// <summary>
    /// Stateless helper module, so every method can be called in any order from anywhere.
    /// </summary>
    static class modFunctions
	{
		/// <summary>
		/// Win32 list box message that sets tab stops, sent by SetTab.
		/// </summary>
		private const short LB_SETTABSTOPS = 402;
		/// <summary>
		/// ANSI SendMessage import, declared with a by-ref int so SetTab can pass the address of
		/// the first element of its tab array.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SendMessageA", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		private static extern int SendMessage(int hWnd, int wMsg, int wParam, ref int lParam);
		/// <summary>
		/// Hashes the UTF-8 bytes of the input with MD5 and returns 32 lowercase hex characters,
		/// two per digest byte.
		/// </summary>
		public static string HashData(string inputData)
		{
			MD5CryptoServiceProvider cryp = new MD5CryptoServiceProvider();
			byte[] result = cryp.ComputeHash(Encoding.UTF8.GetBytes(inputData));
			cryp = null;
			//Call the private function that converts an array of bytes into a string
			return ByteArrayToString(result);
		}

		private static string ByteArrayToString(byte[] inputData)
		{
			//Create a stringbuilder
			StringBuilder sb = new StringBuilder(inputData.Length);

			//Loop through every element in the array
			//and convert to hex
			for (int i = 0; i <= inputData.Length - 1; i++)
			{
				sb.Append(inputData[i].ToString("X2"));
			}

			// X2 gives uppercase hex, so the result is lowercased to give a single casing.
			return sb.ToString().ToLower();
		}
		/// <summary>
		/// Returns the smallest value; UBound is Length - 1 here, and an empty argument list throws
		/// at Values[0].
		/// </summary>
		public static float MinValue(params float[] Values)
		{
			float min = Values[0];
			for (int i = 1; i <= Information.UBound(Values, 1); i++)
			{
				if (Values[i] < min)
				{
					min = Values[i];
				}
			}
			return min;
		}

		/// <summary>
		/// Mirror of MinValue that keeps the largest value instead.
		/// </summary>
		public static float MaxValue(params float[] Values)
		{
			float max = Values[0];
			for (int i = 1; i <= Information.UBound(Values, 1); i++)
			{
				if (Values[i] > max)
				{
					max = Values[i];
				}
			}
			return max;
		}

		/// <summary>
		/// Removes the element at Index by shifting later elements down one and then shrinking the
		/// array by one; for example [A,B,C,D] with Index 1 becomes [A,C,D].
		/// </summary>
		public static void RemovePoint(ref PointF[] P, int Index)
		{
			for (int i = 0; i <= P.Length - 2; i++)
			{
				if (i >= Index)
				{
					P[i] = P[i + 1];
				}
			}
			// UBound - 1 + 1 equals Length - 1, so the resize drops only the last slot, which now
			// holds a duplicate.
			Array.Resize(ref P, Information.UBound(P, 1) - 1 + 1);
		}

		/// <summary>
		/// Moves every vertex along the bisector of its corner so that both adjacent edges move by
		/// Amount, with the first and last vertices treated as neighbours.
		/// </summary>
		public static void ShrinkPolygon(ref PointF[] P, int Amount)
		{
			// Adjusts polygon points to shrink polygon by amount in cm
			PointF Pbefore;
			PointF Pnow;
			PointF Pafter;
			double a, Angle, mod, hyp;
			double xchange, ychange;
			// Results go into a separate array so that each vertex is computed from its original
			// neighbours, not from ones already moved.
			PointF[] newPoly = new PointF[Information.UBound(P, 1) + 1];

			for (int i = 0; i <= Information.UBound(P, 1); i++)
			{
				if (i == 0)
				{
					Pbefore = P[Information.UBound(P, 1)];
				}
				else
				{
					Pbefore = P[i - 1];
				}

				Pnow = P[i];

				if (i == Information.UBound(P, 1))
				{
					Pafter = P[0];
				}
				else
				{
					Pafter = P[i + 1];
				}

				// Half the turn between the incoming edge direction (before to now) and the
				// outgoing one (now to after). If the difference wraps past 2π, a gains π, which
				// reverses both the direction and the sign of cos(a), so the final offset is the
				// same.
				a = (FindAngle(Pafter.X, Pafter.Y, Pnow.X, Pnow.Y) - FindAngle(Pnow.X, Pnow.Y, Pbefore.X, Pbefore.Y)) / 2.0;
				// Direction of the bisector: the incoming direction turned by half the corner,
				// less a right angle, so the offset is perpendicular to the averaged edge
				// direction.
				Angle = a + FindAngle(Pnow.X, Pnow.Y, Pbefore.X, Pbefore.Y) - (Math.PI / 2.0);
				mod = Math.Cos(a);
				// A cosine smaller than 0.0001 in size but not zero is raised to ±0.0001, limiting
				// the offset on very sharp corners to 10000 times Amount.
				if (Math.Abs(mod) < 0.0001)
				{
					mod = Math.Sign(mod) * 0.0001;
				}
				// Distance along the bisector: on a straight run a = 0 and the vertex moves
				// exactly Amount; at a 90° corner a = 45° and it moves Amount × 1.414.
				hyp = Amount / mod;
				xchange = Math.Cos(Angle) * hyp;
				ychange = Math.Sin(Angle) * hyp;

				newPoly[i].Y = Pnow.Y + (float)ychange;
				newPoly[i].X = Pnow.X + (float)xchange;

			}
			for (int i = 0; i <= Information.UBound(P, 1); i++)
				P[i] = newPoly[i];

		}

		/// <summary>
		/// Tests the segment P1-P2 against each consecutive pair of P as an open polyline, with no
		/// closing edge from last to first.
		/// </summary>
		public static bool LineCrossesPolyline(PointF P1, PointF P2, PointF[] P)
		{
			for (int i = 0; i <= P.Length - 2; i++)
			{
				if (Intersect(P1, P2, P[i], P[i + 1]))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Axis-aligned box found by a single pass for the min and max of X and Y, starting from
		/// the first point, so an empty array throws.
		/// </summary>
		public static RectangleF BoundingRectangle(PointF[] P)
		{
			//Returns bounding rectangle for polygon
			float MinX, MinY, MaxX, MaxY;
			RectangleF B;

			MaxX =P[0].X;
			MinX =P[0].X;
			MaxY =P[0].Y;
			MinY =P[0].Y;

			for(int i = 1;i <= Information.UBound(P, 1);i++) {
				if (P[i].X > MaxX)
					MaxX =P[i].X;
				if (P[i].X < MinX)
					MinX =P[i].X;
				if (P[i].Y > MaxY)
					MaxY =P[i].Y;
				if (P[i].Y < MinY)
					MinY =P[i].Y;
			}
			
			B = new RectangleF(MinX,MinY,MaxX - MinX,MaxY - MinY);
			return B;
		}

		/// <summary>
		/// Rotates P about the centre by rot degrees and then shifts it by (X, Y); the order
		/// matters, because the offset itself is not rotated.
		/// </summary>
		public static void Transform2D(ref PointF P, double X, double Y, double rot, double centreX = 0, double centreY = 0)
		{
			double x1, y1, x2, y2;

			rot *= Math.PI / 180.0;

			x1 = (float)(P.X - centreX);
			y1 = P.Y - centreY;

			x2 = x1 * Math.Cos(rot) - y1 * Math.Sin(rot);
			y2 = x1 * Math.Sin(rot) + y1 * Math.Cos(rot);

			P.X = (float)(x2 + centreX + X);
			P.Y = (float)(y2 + centreY + Y);
		}


		/// <summary>
		/// Rotates each point in place by rot degrees about the centre; a null array is left as it
		/// is.
		/// </summary>
		public static void Rotate2D(ref PointF[] P, double rot, double centreX = 0, double centreY = 0)
		{
			double x1, y1, x2, y2;
			int i;
			if (P == null)
				return;

			rot *= Math.PI / 180.0;

			for (i = Information.LBound(P, 1); i <= Information.UBound(P, 1); i++)
			{
				x1 = P[i].X - centreX;
				y1 = P[i].Y - centreY;

				x2 = x1 * Math.Cos(rot) - y1 * Math.Sin(rot);
				y2 = x1 * Math.Sin(rot) + y1 * Math.Cos(rot);

				P[i].X = (float)(x2 + centreX);
				P[i].Y = (float)(y2 + centreY);
			}
		}

		/// <summary>
		/// Single point version that returns at once when rot is zero.
		/// </summary>
		public static void Rotate2D(ref float X, ref float Y, double rot, float XC, float YC)
		{
			double x1, y1, x2, y2;
			if (rot == 0)
				return;

			rot *= Math.PI / 180.0;

			x1 = X - XC;
			y1 = Y - YC;

			x2 = x1 * Math.Cos(rot) - y1 * Math.Sin(rot);
			y2 = x1 * Math.Sin(rot) + y1 * Math.Cos(rot);

			X = (float)(x2 + XC);
			Y = (float)(y2 + YC);
		}

		/// <summary>
		/// Rotates a 3D point in the X-Z plane about (centreX, centreZ); Y is not changed.
		/// </summary>
		public static void Rotate3D(ref modMain.Point3D P, double rot, double centreX = 0, double centreZ = 0)
		{
			double x1, z1, x2, z2;

			rot *= Math.PI / 180.0;

			x1 = P.X - centreX;
			z1 = P.Z - centreZ;

			x2 = x1 * Math.Cos(rot) - z1 * Math.Sin(rot);
			z2 = x1 * Math.Sin(rot) + z1 * Math.Cos(rot);

			P.X = (float)(x2 + centreX);
			P.Z = (float)(z2 + centreZ);
		}


		public static void Translate2D(ref PointF[] P, float X, float Y)
		{
			for (int i = Information.LBound(P, 1); i <= Information.UBound(P, 1); i++)
			{
				P[i].X = P[i].X + X;
				P[i].Y = P[i].Y + Y;
			}
		}

		/// <summary>
		/// The Y argument is added to Z, since these points use X and Z as the plane.
		/// </summary>
		public static void Translate3D(ref modMain.Point3D[] P, float X, float Y)
		{
			for (int i = Information.LBound(P, 1); i <= Information.UBound(P, 1); i++)
			{
				P[i].X = P[i].X + X;
				P[i].Z = P[i].Z + Y;
			}
		}

		/// <summary>
		/// Rotates each point in the X-Z plane about the centre by rot degrees, then shifts X by X
		/// and Z by Y.
		/// </summary>
		public static void Transform3D(ref modMain.Point3D[] P, double X, double Y, double rot, double centreX, double centreY)
		{
			int i;
			double x1, y1, x2, y2;

			rot *= Math.PI / 180.0;

			for (i = Information.LBound(P, 1); i <= Information.UBound(P, 1); i++)
			{

				x1 = P[i].X - centreX;
				y1 = P[i].Z - centreY;

				x2 = x1 * Math.Cos(rot) - y1 * Math.Sin(rot);
				y2 = x1 * Math.Sin(rot) + y1 * Math.Cos(rot);

				P[i].X = (float)(x2 + centreX + X);
				P[i].Z = (float)(y2 + centreY + Y);
			}
		}

		public static void Transform3D(ref modMain.Point3D P, double X, double Y, double rot, double centreX, double centreY)
		{
			double x1, y1, x2, y2;

			rot *= Math.PI / 180.0;

			x1 = P.X - centreX;
			y1 = P.Z - centreY;

			x2 = x1 * Math.Cos(rot) - y1 * Math.Sin(rot);
			y2 = x1 * Math.Sin(rot) + y1 * Math.Cos(rot);

			P.X = (float)(x2 + centreX + X);
			P.Z = (float)(y2 + centreY + Y);
		}

		/// <summary>
		/// Direction from the centre to the point in radians, moved from Atan2's range of -π to π
		/// into 0 up to but not including 2π; for example (0,-1) about the origin gives 3π/2.
		/// </summary>
		public static double FindAngle(double PointX, double PointY, double centreX, double centreY)
		{
			double dX, dY, r;

			dX = PointX - centreX;
			dY = PointY - centreY;
			r = Math.Atan2(dY, dX);

			if (r < 0) r = r + 2.0 * Math.PI;
			return r;
		}

		static double AtnQ(double a, double B)
		{
			double b;
			if (a == 0)
			{ // X1=X2
				if (B >= 0)
				{ // Y1=Y2
					b = 0;
				}
				else
				{
					b = System.Math.PI;
				}
			}
			else if (B == 0)
			{
				if (a > 0)
				{
					b = System.Math.PI / 2.0;
				}
				else
				{
					b = 3.0 * System.Math.PI / 2.0;
				}
			}
			else
			{
				b = System.Math.Atan(a / B);
				if (B > 0)
				{ // X2-X1 >0
					if (a < 0)
					{ // Y2-Y1 <0
						b = b + 2.0 * System.Math.PI;
					}
				}
				else
				{
					b = b + System.Math.PI;
				}
			}
			return b;
		}

		/// <summary>
		/// Plain Euclidean distance; Abs before squaring does not change the result.
		/// </summary>
		public static float GetLen(double X1, double y1, double x2, double y2)
		{
			float r;
			r = (float)System.Math.Sqrt(System.Math.Pow(System.Math.Abs(x2 - X1), 2) + System.Math.Pow(System.Math.Abs(y2 - y1), 2));
			return r;
		}

		/// <summary>
		/// Direction is in degrees; DegreesToRadians is π/180.
		/// </summary>
		public static float xPtInDir(double X, double Direction, double Distance)
		{
			double dir;
			dir = Direction;
			dir *= DegreesToRadians;
			double tmp = Math.Cos(dir) * Distance;
			return (float)(X + tmp);
		}

		/// <summary>
		/// Y counterpart of xPtInDir; Direction 90 and Distance 5 give Y + 5.
		/// </summary>
		public static float yPtInDir(double Y, double Direction, double Distance)
		{
			double dir;
			dir = Direction;
			dir *= DegreesToRadians;

			double tmp = Math.Sin(dir) * Distance;
			return (float)(Y + tmp);
		}

		public const double DegreesToRadians = 0.0174532925199433;

		public static double ArcSin(double X)
		{
			return Math.Asin(X);
		}

		private static double rad(double degrees)
		{
			double r;
			r = degrees * DegreesToRadians;
			return r;
		}

		private static double Deg(double radians)
		{
			double r;
			r = radians * 57.2957795130823;
			return r;
		}

		/// <summary>
		/// Always two decimals with at least one integer digit; 3.456 gives "3.46".
		/// </summary>
		public static string Format2DP(float Amount)
		{
			string r;
			r = Amount.ToString("###0.00");
			return r;
		}

		/// <summary>
		/// True only when the difference is strictly below tol.
		/// </summary>
		public static bool Equal(double a, double b, float tol = 0.001f)
		{
			return (Math.Abs(a - b) < tol);
		}

		/// <summary>
		/// Floors the quotient with Conversion.Int, so the result takes the sign of b; ModDbl(-7,
		/// 3) gives -7 - (-3 × 3) = 2.
		/// </summary>
		public static double ModDbl(double a, int b)
		{
			double r, c;
			c = Conversion.Int(a / (double)b);
			r = a - c * b;
			return r;
		}

		/// <summary>
		/// Square box test, not a circle: both axis differences must be strictly less than
		/// Distance.
		/// </summary>
		public static bool WithinDistance(float X1, float y1, float x2, float y2, float Distance)
		{
			bool r = false;
			if (X1 > x2 - Distance && X1 < x2 + Distance && y1 > y2 - Distance && y1 < y2 + Distance)
			{
				r = true;
			}
			return r;
		}

		public static float Distance(PointF P1, PointF P2)
		{
			float r;
			r = (float)System.Math.Sqrt((P2.X - P1.X) * (P2.X - P1.X) + (P2.Y - P1.Y) * (P2.Y - P1.Y));
			return r;
		}

		public static float Distance3D(modMain.Point3D P1, modMain.Point3D P2)
		{
			float r;
			r = (float)System.Math.Sqrt((P2.X - P1.X) * (P2.X - P1.X) + (P2.Y - P1.Y) * (P2.Y - P1.Y) +
			(P2.Z - P1.Z) * (P2.Z - P1.Z));
			return r;
		}

		/// <summary>
		/// Planar distance between 3D points using X and Z only, ignoring Y.
		/// </summary>
		public static float Distance2D(modMain.Point3D P1, modMain.Point3D P2)
		{
			float r;
			r = (float)System.Math.Sqrt((P2.X - P1.X) * (P2.X - P1.X) + (P2.Z - P1.Z) * (P2.Z - P1.Z));
			return r;
		}

		/// <summary>
		/// Projects the point onto the infinite line through P1 and P2 and returns the
		/// perpendicular distance; pHit gets the foot of the perpendicular, and fWithin tells
		/// whether the foot lies on the segment.
		/// </summary>
		public static float PtToLine(float X, float Y, PointF P1, PointF P2, ref PointF pHit, [Optional, DefaultParameterValue(false)] ref bool fWithin)
		{

			float dist;
			modMain.Point2D L1, L2;
			modMain.Point2D h;

			fWithin = false;
			L1.X = X - P1.X;
			L1.Y = Y - P1.Y;
			L2.X = P2.X - P1.X;
			L2.Y = P2.Y - P1.Y;
			// r1 is the dot product of the point offset with the segment, and r2 is the squared
			// segment length; h = L2 × r1 / r2 is the projection.
			double r1 = (L1.X * L2.X) + (L1.Y * L2.Y);
			double r2 = L2.X * L2.X + L2.Y * L2.Y;

			// When r1 is zero the foot is P1 itself, with h set to zero.
			if (r1 == 0)
			{
				h.X = 0;
				h.Y = 0;
			}
			else
			{
				h.X = L2.X * (r1 / r2);
				h.Y = L2.Y * (r1 / r2);
			}

			dist = (float)System.Math.Sqrt(System.Math.Pow(L1.X - h.X, 2) + System.Math.Pow((L1.Y - h.Y), 2));
			pHit.X = P1.X + (float)h.X;
			pHit.Y = P1.Y + (float)h.Y;

			// The foot lies on the segment when h points the same way as L2 on both axes and is no
			// longer. Example: point (2,2), segment (0,0)-(4,0) gives h = (2,0), distance 2 and
			// fWithin true.
			if (System.Math.Sign(h.X) == System.Math.Sign(L2.X))
			{
				if (System.Math.Sign(h.Y) == System.Math.Sign(L2.Y))
				{
					if (System.Math.Abs(h.X) <= System.Math.Abs(L2.X))
					{
						if (System.Math.Abs(h.Y) <= System.Math.Abs(L2.Y))
						{
							fWithin = true;
						}
					}
				}
			}
			return dist;
		}

		/// <summary>
		/// True if the point is inside the polygon, within Tolerance of any vertex, or within
		/// Tolerance of an edge whose perpendicular foot falls on that edge.
		/// </summary>
		public static bool PtNearPolygon(PointF P, PointF[] Poly, float Tolerance)
		{
			bool fResult = false;
			if ((PtInPolygon(P.X, P.Y, Poly)))
			{
				fResult = true;
			}
			else
			{
				PointF p1 = default, p2 = default, pHitPt = default;
				bool fWithinRange = false;
				for (int i = 0; i <= Information.UBound(Poly, 1); i++)
				{
					if (Distance(P, Poly[i]) < Tolerance)
					{
						fResult = true;
						break;
					}
					else
					{
						p1.X = Poly[i].X;
						p1.Y = Poly[i].Y;
						// The last vertex pairs with the first, so the closing edge is tested as
						// well.
						if (i == Information.UBound(Poly, 1))
						{
							p2.X = Poly[0].X;
							p2.Y = Poly[0].Y;
						}
						else
						{
							p2.X = Poly[i + 1].X;
							p2.Y = Poly[i + 1].Y;
						}
						if (PtToLine(P.X, P.Y, p1, p2, ref pHitPt, ref fWithinRange) < Tolerance && fWithinRange)
						{
							fResult = true;
							break;
						}
					}
				}
			}

			return fResult;

		}


		/// <summary>
		/// Even-odd ray test: a horizontal ray runs from the point to 50 units beyond the rightmost
		/// vertex, and its crossings with every edge, including the closing edge, are counted; an
		/// odd count means inside.
		/// </summary>
		public static bool PtInPolygon(float X, float Y, PointF[] Poly)
		{
			int NumSides = Poly.Length;
			float MaxX = Poly[0].X;
			for (int i = 0; i <= NumSides - 1; i++)
			{
				if (Poly[i].X > MaxX)
				{
					MaxX = Poly[i].X;
				}
			}
			PointF P = default;
			P.X = X;
			P.Y = Y;
			PointF Pr = default;
			Pr.X = MaxX + 50;
			Pr.Y = P.Y;
			int cnt = 0;
			for (int i = 0; i <= NumSides - 2; i++)
			{
				if (Intersect(P, Pr, Poly[i], Poly[i + 1]))
					cnt += 1;
			}

			if (Intersect(P, Pr, Poly[NumSides - 1], Poly[0]))
				cnt += 1;

			if ((cnt % 2) == 0)
			{
				return false;
			}
			else
			{
				return true;
			}

		}


		/// <summary>
		/// Two segments intersect when each one's endpoints lie on opposite sides of the other.
		/// Because CCW never returns zero, a point exactly on the line counts as the -1 side.
		/// </summary>
		private static bool Intersect(PointF P1, PointF P2, PointF P3, PointF P4)
		{
			bool r = (CCW(P1, P2, P3) * CCW(P1, P2, P4) <= 0) && (CCW(P3, P4, P1) * CCW(P3, P4, P2) <= 0);
			return r;
		}

		private static bool CW(PointF P0, PointF P1, PointF P2)
		{
			double dx1, dx2, dy1, dy2;
			bool r;
			dx1 = P1.X - P0.X; dy1 = P1.Y - P0.Y;
			dx2 = P2.X - P0.X; dy2 = P2.Y - P0.Y;
			r = (dx1 * dy2 > dy1 * dx2);
			return r;
		}

		/// <summary>
		/// Sign of the cross product of P0→P1 and P0→P2: 1 when it is positive, otherwise -1.
		/// </summary>
		private static short CCW(PointF P0, PointF P1, PointF P2)
		{
			double dx1, dx2, dy1, dy2;
			short r;
			dx1 = P1.X - P0.X; dy1 = P1.Y - P0.Y;
			dx2 = P2.X - P0.X; dy2 = P2.Y - P0.Y;
			r = System.Convert.ToInt16(dx1 * dy2 > dy1 * dx2 ? 1 : -1);
			return r;
		}

		public static modMain.Point3D SetPoint(float X, float Y, float Z)
		{
			modMain.Point3D r;
			r.X = X; r.Y = Y; r.Z = Z;
			return r;
		}

		/// <summary>
		/// Only the location is applied; the zero width and height are ignored because of
		/// BoundsSpecified.Location.
		/// </summary>
		public static void CornerForm(System.Windows.Forms.Form frm)
		// puts form at top left corner within LORDETRA for easier visibility
		{
			int x;
			int y;

			x = LORDETRA.modMain.FMain.Left + 8;
			y = LORDETRA.modMain.FMain.Top + 8;

			frm.SetBounds(x, y, 0, 0, System.Windows.Forms.BoundsSpecified.Location);
		}

		/// <summary>
		/// Returns application path: the folder the program's domain was started from, which is
		/// the program's own folder also when another process hosts it.
		/// </summary>
		public static string AppPath()
		{
            // Trailing separators are trimmed, so a separator must be added when joining a file
            // name.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
		}

		public static bool FileExists(string fname)
		{
            return My.MyProject.Computer.FileSystem.FileExists(fname);
        }

        public static bool DirectoryExists(string dname)
		{
            return My.MyProject.Computer.FileSystem.DirectoryExists(dname);
        }

        public static string GetTempFile()
		{
            return My.MyProject.Computer.FileSystem.GetTempFileName();
        }

        public static string GetFileName(string strPath)
		{
            return My.MyProject.Computer.FileSystem.GetName(strPath);
        }

        public static string GetPathName(string strPath)
		{
            return My.MyProject.Computer.FileSystem.GetParentPath(strPath);
        }

        /// <summary>
        /// Scales to unit length; a zero-length vector is left unchanged to avoid division by zero.
        /// </summary>
        public static void Normalise(ref LORDETRA.modMain.Point3D P)
		{
			double l;
			l = System.Math.Sqrt(P.X * P.X + P.Y * P.Y + P.Z * P.Z);
			if (l > 0)
			{
				P.X = (float)(P.X / l);
				P.Y = (float)(P.Y / l);
				P.Z = (float)(P.Z / l);
			}
		}

		/// <summary>
		/// Lightness as a percentage, the mean of the largest and smallest channels over 255; pure
		/// red (255,0,0) gives round(100 × 255 / 510) = 50.
		/// </summary>
		public static int Lightness(int c)
		{
			int Red = GetRed(c);
			int Green = GetGreen(c);
			int Blue = GetBlue(c);

			int min = 255;
			int max = 0;

			if (Red < min) { min = Red; }
			if (Green < min) { min = Green; }
			if (Blue < min) { min = Blue; }

			if (Red > max) { max = Red; }
			if (Green > max) { max = Green; }
			if (Blue > max) { max = Blue; }

			int r = (int)System.Math.Round((100.0 * (max + min) / 510.0));

			return r;

		}

		/// <summary>
		/// Weighted sum of channels giving a 0 to 255 grey level; white gives about 255.
		/// </summary>
		public static int RgbToGrayscale(int c)
		{
			int Red = GetRed(c);
			int Green = GetGreen(c);
			int Blue = GetBlue(c);

			int r = (int)System.Math.Round((double)(0.2989f * Red + 0.587f * Green + 0.114f * Blue));

			return r;

		}

		/// <summary>
		/// The int holds red in the low byte, green in the next and blue in the third; for example
		/// 0xFF8040 gives red 64, green 128 and blue 255.
		/// </summary>
		public static int GetRed(int Color)
		{
			int r;
			r = (Color & 255);
			return r;
		}
		public static int GetGreen(int Color)
		{
			int r;
			r = ((Color & 65280) / 256);
			return r;
		}
		public static int GetBlue(int Color)
		{
			int r;
			r = ((Color & 16711680) / 65536);
			return r;
		}
		/// <summary>
		/// With a single tab stop, the list box places stops every tabStop dialog units.
		/// </summary>
		public static void SetTab(ListBox ctl, int tabStop)
		{
			int[] ntabs = new int[1];
			ntabs[0] = tabStop;
			IntPtr hwnd;
			hwnd = ctl.Handle;
			SendMessage(hwnd.ToInt32(), LB_SETTABSTOPS, 1, ref ntabs[0]);

		}

		/// <summary>
		/// Builds one path from a list of point groups. A group with more than one point is drawn
		/// as Bezier curves, framed by the first point of the groups on either side; a single point
		/// that follows another single point becomes a straight line; and a single-point first
		/// group is joined to the last group's first point to close the shape.
		/// </summary>
		public static void VBBeizerPolygon(Graphics g, PointF[][] Poly, bool Highlight = false, bool Fill = true)
		{
			GraphicsPath gp = new GraphicsPath();

			for (int i = 0; i <= Information.UBound(Poly, 1); i++)
			{
				if (Poly[i].Length > 1)
				{

					// need to add start and end of bezier on both sides of polygon
					PointF[] PB = new PointF[Poly[i].Length + 2];
					PB[0] = Poly[i - 1][0];
					PB[Poly[i].Length + 1] = Poly[i + 1][0];
					for (int j = 0; j <= Information.UBound(Poly[i], 1); j++)
						PB[j + 1] = Poly[i][j];
					gp.AddBeziers(PB);
				}
				else if (i > 0)
				{
					if (Poly[i - 1].Length == 1 & Poly[i].Length == 1)
					{
						gp.AddLine(Poly[i - 1][0], Poly[i][0]);
					}
				}
				else
				{ // complete the polygon with a line on the end
					gp.AddLine(Poly[i][0], Poly[Information.UBound(Poly, 1)][0]);

				}
			}
			// The fill is drawn before the outline so the outline stays visible.
			if (Fill)
				g.FillPath(Brushes.White, gp);

			if (Highlight)
				g.DrawPath(modMain.Draw2D.BluePen, gp);
			else
				g.DrawPath(modMain.Draw2D.BlackPen, gp);
			gp.Dispose();

		}


		public static void VBPolygon(Graphics g, PointF[] Poly, bool Highlight = false, bool Fill = true)
		{
			if (Fill)
				g.FillPolygon(Brushes.White, Poly);
			if (Highlight)
				g.DrawPolygon(modMain.Draw2D.BluePen, Poly);
			else
				g.DrawPolygon(modMain.Draw2D.BlackPen, Poly);
		}


		/// <summary>
		/// Index of the nearest coordinate, with -1 as the "none yet" marker; ties keep the
		/// earliest index, and an empty array returns 0.
		/// </summary>
		public static int GetShortestDistance(PointF[] coords, PointF point)
		{
			float shortestDistance = -1F;
			int shortestDistanceIndex = 0;

			for (int i = 0; i <= Information.UBound(coords, 1); i++)
			{
				float distance = Distance(coords[i], point);

				if ((shortestDistance == -1F) | (distance < shortestDistance))
				{
					shortestDistance = distance;
					shortestDistanceIndex = i;
				}
			}

			return shortestDistanceIndex;
		}

		/// <summary>
		/// Each pass moves the last element to the front and recurses pos times; [a,b,c,d] with pos
		/// 1 gives [d,a,b,c]. A zero or negative pos does nothing, and an empty array divides by
		/// zero.
		/// </summary>
		public static void RotateArray(ref PointF[] A, int pos)
		{
			// moves data in array A towards start pos positions (overflows to end)
			pos = pos % (A.Length);
			if (pos <= 0)
				return;
			var newPoint = A[A.Length - 1];
			for (int i = A.Length - 1; i >= 1; i--)
			{
				A[i] = A[i - 1];
			}
			A[0] = newPoint;
			pos = pos - 1;
			if (pos == 0)
				return;

			RotateArray(ref A, pos);

		}

		/// <summary>
		/// Selects all the text of a TextBox and gives it focus unless its name is "txtVAT" or
		/// empty; other selectable controls simply get focus.
		/// </summary>
		public static void Highlight(Control T)
		{
			if (T.CanSelect)
			{
				if (T is TextBox)
				{
					TextBox TB = (TextBox)T;
					TB.Select(0, TB.Text.Length);
					if (TB.Name != "txtVAT" & TB.Name != "")
						TB.Select();

				}
				else
				{
					T.Select();
				}
			}

		}
		/// <summary>
		/// Steps down from 60 points in steps of 5 until Arial text measures narrower than Width;
		/// returns 0 if no size fits.
		/// </summary>
		public static int TestFontSize(Graphics g, string sText, int Width)
		{
			int FontSize = 60;
			while (FontSize > 0)
			{
				Font F = new Font("Arial", FontSize, FontStyle.Regular);
				using (F)
				{
					var Size = g.MeasureString(sText, F);
					float Wid = Size.Width;
					if (Wid < Width)
					{
						break;
					}
					FontSize -= 5;
				}
			}
			return FontSize;

		}

		/// <summary>
		/// In preview the page bounds are used as they are; when printing, the visible clip size is
		/// converted to device pixels and then to hundredths of an inch, so 2480 pixels at 300 dpi
		/// gives about 826.7.
		/// </summary>
		public static RectangleF GetRealPageBounds(System.Drawing.Printing.PrintPageEventArgs e, bool preview)
		{
			if (preview)
			{
				return e.PageBounds;
			}
			else
			{
				RectangleF g = e.Graphics.VisibleClipBounds;
				PointF[] pt = new PointF[] { new PointF(g.Size.Width, g.Size.Height) };
				e.Graphics.TransformPoints(CoordinateSpace.Device, CoordinateSpace.Page, pt);
				float dpix = e.Graphics.DpiX;
				float dpiy = e.Graphics.DpiY;
				RectangleF realSize = new RectangleF(0, 0, (float)(pt[0].X * 100.0f / dpix), (float)(pt[0].Y * 100.0f / dpiy));
				return realSize;
			}

		}

		/// <summary>
		/// Projects 3D points onto the plane using X as x and Z as y, then reuses the 2D overload.
		/// </summary>
		public static RectangleF GetDimensions(modMain.Point3D[] polyPoints)
		{
			PointF[] P = new PointF[Information.UBound(polyPoints, 1) + 1];
			for (int i = 0; i <= Information.UBound(P, 1); i++)
			{
				P[i].X = polyPoints[i].X;
				P[i].Y = polyPoints[i].Z;
			}
			return GetDimensions(P);
		}
		/// <summary>
		/// Same box as BoundingRectangle; the loop starts at 0, which only compares the first point
		/// with itself again.
		/// </summary>
		public static RectangleF GetDimensions(PointF[] polyPoints)
		{
			var first = polyPoints[0];
			float x = first.X;
			float maxx = first.X;
			float maxy = first.Y;
			float y = first.Y;
			for (int i = 0; i <= Information.UBound(polyPoints, 1); i++)
			{
				x = Math.Min(polyPoints[i].X, x);
				maxx = Math.Max(polyPoints[i].X, maxx);
				maxy = Math.Max(polyPoints[i].Y, maxy);
				y = Math.Min(polyPoints[i].Y, y);
			}
			return new RectangleF(x, y, maxx - x, maxy - y);
		}


	}
}
