/*
 * Moves a position onto the nearest stored point, the nearest grid point, or the closer of the
 * two, within a tolerance. AddPoint puts every point in a general list, and flagged points also go
 * into priority and wall lists. The snap methods scan these arrays one by one, using a square
 * window of half-width mTolerance as a cheap prefilter before comparing distances. The grid comes
 * from modMain.Draw2D.Grid and is used only while SnapGrid is true. Points stay until Clear, and
 * SetTolerance ties the tolerance to the view scale.
 */
using System;
using System.Drawing;

namespace LORDETRA {
	class CSnap
	{
		
		/// <summary>
		/// Snap1, Snap1Test, SnapFirst, SnapNearest and SnapNearestPoint read this to decide
		/// whether to consult the grid; Snap and SnapWall ignore it.
		/// </summary>
		public bool SnapGrid;
		/// <summary>
		/// Holds every added point, flagged or not. numPts is the count in use, and the array is
		/// null until the first AddPoint.
		/// </summary>
		private PointF[] SnapPoints;
		private int numPts = 0;
		/// <summary>
		/// Half-width of the square search window and the distance limit, in the same units as the
		/// points; it is 70 until SetTolerance runs.
		/// </summary>
		private int mTolerance;
		
		/// <summary>
		/// Holds points added with fPriority. Snap1 tries these first, with a window half again as
		/// wide.
		/// </summary>
		private PointF[] PriorityPoints;
		private int numPriorityPts = 0;
		
		/// <summary>
		/// Holds points added with fWall; only SnapWall scans them.
		/// </summary>
		private PointF[] WallPoints;
		private int numWallPts = 0;

		public CSnap ()
		{
			SnapGrid = true;
			mTolerance = 70;
		}
		
		/// <summary>
		/// Each call grows each affected array by exactly one element, so adding n points copies on
		/// the order of n squared elements in all. A flagged point goes into its extra list and
		/// also into SnapPoints. The ref flags are only read.
		/// </summary>
		public void AddPoint(float X, float Y, ref bool fPriority, ref bool fWall)
		{
			
			if (fPriority) {
				Array.Resize(ref PriorityPoints, numPriorityPts + 1);
				PriorityPoints[numPriorityPts].X = X;
				PriorityPoints[numPriorityPts].Y = Y;
				numPriorityPts += 1;
			}
			if (fWall) {
				Array.Resize(ref WallPoints, numWallPts + 1);
				WallPoints[numWallPts].X = X;
				WallPoints[numWallPts].Y = Y;
				numWallPts += 1;
			}
			
			Array.Resize(ref SnapPoints, numPts + 1);
			SnapPoints[numPts].X = X;
			SnapPoints[numPts].Y = Y;
			numPts += 1;
		}
		
		/// <summary>
		/// Empties the general and priority lists; WallPoints and numWallPts keep their contents.
		/// </summary>
		public void Clear()
		{
			numPts = 0;
			SnapPoints = null;
			
			numPriorityPts = 0;
			PriorityPoints = null;
		}
		
		public void SetTolerance()
		{
			// Sets the tolerance to seven times the view's PixelSize, rounded with ties to even: a
			// pixel size of 2.5 gives 17.5, which is stored as 18.
			mTolerance = (int)Math.Round(7f * modMain.Draw2D.PixelSize());
		}
		
		/// <summary>
		/// Overwrites X and Y and returns true only when a point passes both tests; otherwise the
		/// inputs stay as they were, and the grid is never used.
		/// </summary>
		public bool Snap(ref float X, ref float Y)
		{
			
			double Dist = 999999999;
			PointF Snap = new PointF();
			
			for (int i = 0; i <= numPts - 1; i++) {
				// The square is only a prefilter, and the Dist < mTolerance test below makes the
				// final decision. The non-short-circuit & evaluates all four comparisons.
				if (X > SnapPoints[i].X - mTolerance & X < SnapPoints[i].X + mTolerance & Y > SnapPoints[i].Y - mTolerance & Y < SnapPoints[i].Y + mTolerance) {
					double D = modFunctions.GetLen(X, Y, SnapPoints[i].X, SnapPoints[i].Y);
					// Strict less-than keeps the earliest-added point when two are equally close.
					if (D < Dist) {
						Dist = D;
						Snap = SnapPoints[i];
					}
				}
			}
			
			bool ret = false;
			
			if (Dist < mTolerance) {
				ret = true;
				X = Snap.X;
				Y = Snap.Y;
			}
			return ret;
		}
		
		/// <summary>
		/// Priority points win outright, then the nearest general point, then the grid. With
		/// SnapGrid on, the result is always true and X, Y are always rewritten.
		/// </summary>
		public bool Snap1(ref float X, ref float Y)
		{
			
			bool ret = SnapPriority(ref X, ref Y);
			if (ret) {
				return ret;
			}
			
			double Dist = 999999999;
			PointF Snap = new PointF();
			for (int i = 0; i <= numPts - 1; i++) {
				if (X > SnapPoints[i].X - mTolerance & X < SnapPoints[i].X + mTolerance & Y > SnapPoints[i].Y - mTolerance & Y < SnapPoints[i].Y + mTolerance) {
					double D = modFunctions.GetLen(X, Y, SnapPoints[i].X, SnapPoints[i].Y);
					if (D < Dist) {
						Dist = D;
						Snap = SnapPoints[i];
					}
				}
			}
			
			if (Dist < mTolerance) {
				ret = true;
				X = Snap.X;
				Y = Snap.Y;
			} else if (SnapGrid) {
				// Grid snapping has no distance limit, so any position is accepted.
				SnapToGrid(ref X, ref Y);
				ret = true;
			}
			
			return ret;
		}
		
		/// <summary>
		/// While the grid is on, the search widens to one grid cell: with 100 by 100 spacing the
		/// window is ±100, and points within about 141.4, the cell diagonal, are accepted before
		/// the grid is tried.
		/// </summary>
		public bool Snap1Test(ref float X, ref float Y)
		{
			float Tol = 0;
			int tX, tY;
			
			// With the grid off, the window and the acceptance distance are the snap tolerance.
			if (SnapGrid) {
				tX = modMain.Draw2D.Grid.SpacingX;
				tY = modMain.Draw2D.Grid.SpacingY;
				Tol = (float)Math.Sqrt(Math.Pow(tX, 2) + Math.Pow(tY, 2));
			} else {
				tX = mTolerance;
				tY = mTolerance;
				Tol = mTolerance;
			}
			
			double Dist = 999999999;
			PointF Snap = new PointF();
			for (int i = 0; i <= numPts - 1; i++) {
				if (X > SnapPoints[i].X - tX & X < SnapPoints[i].X + tX & Y > SnapPoints[i].Y - tY & Y < SnapPoints[i].Y + tY) {
					double D = modFunctions.GetLen(X, Y, SnapPoints[i].X, SnapPoints[i].Y);
					if (D < Dist) {
						Dist = D;
						Snap = SnapPoints[i];
					}
				}
			}
			
			bool ret = false;
			
			if (Dist < Tol) {
				ret = true;
				X = Snap.X;
				Y = Snap.Y;
			} else if (SnapGrid) {
				// No point was accepted, so the grid point competes with the best windowed point
				// by distance. When the window held no point, Dist is still 999999999 and the grid
				// point wins.
				float Sx = X;
				float Sy = Y;
				SnapToGrid(ref Sx, ref Sy);
				double SnapDist = modFunctions.GetLen(X, Y, Sx, Sy);
				
				if (SnapDist < Dist) {
					X = Sx;
					Y = Sy;
				} else {
					X = Snap.X;
					Y = Snap.Y;
				}
				ret = true;
			}
			
			return ret;
		}
		
		/// <summary>
		/// Takes the first point in insertion order inside the square, not the nearest, with no
		/// distance check, and falls back to the grid when none qualifies.
		/// </summary>
		public bool SnapFirst(ref float X, ref float Y)
		{
			
			bool ret = false;
			for (int i = 0; i <= numPts - 1; i++) {
				if (X > SnapPoints[i].X - mTolerance & X < SnapPoints[i].X + mTolerance & Y > SnapPoints[i].Y - mTolerance & Y < SnapPoints[i].Y + mTolerance) {
					X = SnapPoints[i].X;
					Y = SnapPoints[i].Y;
					ret = true;
					break;
				}
			}
			if (!ret) {
				if (SnapGrid) {
					SnapToGrid(ref X, ref Y);
					ret = true;
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Rounds each axis to the nearest grid line, with halves going up: with origin 0 and
		/// spacing 100, 130 becomes 100, 150 becomes 200 and -150 becomes -100. It always returns
		/// false, and callers ignore the result.
		/// </summary>
		private bool SnapToGrid(ref float X, ref float Y)
		{
			
			CGrid Grid = modMain.Draw2D.Grid;
			X = Grid.OriginX + (float)Math.Floor((X - Grid.OriginX) / Grid.SpacingX + 0.5f) * Grid.SpacingX;
			Y = Grid.OriginY + (float)Math.Floor((Y - Grid.OriginY) / Grid.SpacingY + 0.5f) * Grid.SpacingY;
			Grid = null;
			return false;
		}
		
		/// <summary>
		/// Finds the smallest move that lands any point of P on a snap point or, with SnapGrid, on
		/// its grid point, and writes that move to dx, dy. Grid candidates skip the window, so dx,
		/// dy can be set even when false is returned. They stay untouched when no candidate exists.
		/// </summary>
		internal bool SnapNearest(PointF[] P, ref float dx, ref float dy)
		{
			
			float Nearest = 999999999;
			for (int N = 0; N <= P.Length - 1; N++) {
				float x = P[N].X;
				float y = P[N].Y;
				for (int S = 0; S <= numPts - 1; S++) {
					if (x > SnapPoints[S].X - mTolerance & x < SnapPoints[S].X + mTolerance & y > SnapPoints[S].Y - mTolerance & y < SnapPoints[S].Y + mTolerance) {
						float d = modFunctions.Distance(P[N], SnapPoints[S]);
						if (d < Nearest) {
							Nearest = d;
							dx = SnapPoints[S].X - x;
							dy = SnapPoints[S].Y - y;
						}
					}
				}
				if (SnapGrid) {
					float Gx = x, Gy = y;
					SnapToGrid(ref Gx, ref Gy);
					PointF tP = new PointF();
					tP.X = Gx;
					tP.Y = Gy;
					float d = modFunctions.Distance(P[N], tP);
					if (d < Nearest) {
						Nearest = d;
						dx = Gx - x;
						dy = Gy - y;
					}
				}
			}
			
			bool ret = false;
			
			if (Nearest < mTolerance) {
				ret = true;
			}
			return ret;
		}
		
		/// <summary>
		/// Also reports the target position. It scans the grid only after all snap points, and the
		/// 0.001 margin makes a later candidate win only if it is closer by more than that, so snap
		/// points keep near-ties against grid points.
		/// </summary>
		internal bool SnapNearestPoint(PointF[] P, ref float dx, ref float dy, ref float xSnap, ref float ySnap)
		{
			float Nearest = 999999999;
			for (int N = 0; N <= P.Length - 1; N++) {
				float x = P[N].X;
				float y = P[N].Y;
				for (int S = 0; S <= numPts - 1; S++) {
					if (x > SnapPoints[S].X - mTolerance & x < SnapPoints[S].X + mTolerance & y > SnapPoints[S].Y - mTolerance & y < SnapPoints[S].Y + mTolerance) {
						float d = modFunctions.Distance(P[N], SnapPoints[S]);
						if (d < Nearest - 0.001) {
							Nearest = d;
							dx = SnapPoints[S].X - x;
							dy = SnapPoints[S].Y - y;
							xSnap = SnapPoints[S].X;
							ySnap = SnapPoints[S].Y;
						}
					}
				}
			}
			
			if (SnapGrid) {
				for (int N = 0; N <= P.Length - 1; N++) {
					float x = P[N].X;
					float y = P[N].Y;
					float Gx = x, Gy = y;
					SnapToGrid(ref Gx, ref Gy);
					PointF tP = new PointF();
					tP.X = Gx;
					tP.Y = Gy;
					float d = modFunctions.Distance(P[N], tP);
					if (d < Nearest - 0.001) {
						Nearest = d;
						dx = Gx - x;
						dy = Gy - y;
						xSnap = Gx;
						ySnap = Gy;
					}
				}
			}
			
			bool ret = false;
			
			if (Nearest < mTolerance) {
				ret = true;
			}
			return ret;
		}
		
		public int Tolerance{
			get {
				return mTolerance;
			}
		}

        /// <summary>
        /// Takes the first priority point in insertion order within half-width 1.5 × mTolerance
        /// (105 at the default 70), with no distance comparison.
        /// </summary>
        private bool SnapPriority(ref float X, ref float Y)
        {
            
            bool found = false;
            float Tolerance = mTolerance * 1.5f;
            for (int i = 0; i <= numPriorityPts - 1; i++)
            {
                if (X > PriorityPoints[i].X - Tolerance & X < PriorityPoints[i].X + Tolerance & Y > PriorityPoints[i].Y - Tolerance & Y < PriorityPoints[i].Y + Tolerance)
                {
                    X = PriorityPoints[i].X;
                    Y = PriorityPoints[i].Y;
                    found = true;
                    break;
                }
            }
            
            return found;
        }
		
		/// <summary>
		/// Writes the offset to the first wall point inside the square; dx and dy are unchanged
		/// when none matches.
		/// </summary>
		internal bool SnapWall(float X, float Y, ref float dx, ref float dy)
		{
			
			for (int i = 0; i <= numWallPts - 1; i++) {
				if (X > WallPoints[i].X - mTolerance & X < WallPoints[i].X + mTolerance & Y > WallPoints[i].Y - mTolerance & Y < WallPoints[i].Y + mTolerance) {
					dx = WallPoints[i].X - X;
					dy = WallPoints[i].Y - Y;
					return true;
				}
			}
			
			return false;
		}
	}
}
