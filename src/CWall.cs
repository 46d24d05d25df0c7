using System;
using VB = Microsoft.VisualBasic;
using Microsoft.VisualBasic;
using System.Drawing;
using System.Collections.Generic;

namespace LORDETRA
{
	using System.Xml.Serialization;
	using System;
	using System.Xml.Schema;
    
    using System.IO;
    using Microsoft.VisualBasic;
    using System.Drawing;
    using System.Windows.Forms;
    using static Microsoft.VisualBasic.Conversion;


	/// <summary>
	/// A wall in the room plan, held as two inside and two outside corner points plus height,
	/// width, length and angle, and owning the doors, windows and tiling placed on it.
	/// </summary>
	internal class CWall
	{
		
		private System.Drawing.PointF[] insidePoints;
		private System.Drawing.PointF[] outsidePoints;
        private List<PointF> orderedPoints;
		private float myheight;
		private double myWidth;
		private double myLength;
		private double myAngle;
		
		//Colelctions
		private List<CDoor> colDoors;
		private List<CWindow> colWindows;
		private List<CTiling> colTiles;


        public CWall()
        {
            this.insidePoints = new System.Drawing.PointF[2];
            this.outsidePoints = new System.Drawing.PointF[2];
            this.orderedPoints = new List<PointF>();

            this.colDoors = new List<CDoor>();
            this.colWindows = new List<CWindow>();
            this.colTiles = new List<CTiling>();
        }

        /// <summary>
        /// Orders the four corners by their angle around the centroid, so they run
        /// counter-clockwise in a Y-up frame from the point nearest -pi. The result is appended to
        /// orderedPoints, so calling this twice leaves eight entries.
        /// </summary>
        private void CalculatePointOrder()
        {
            PointF[] pts = { insidePoints[0], insidePoints[1], outsidePoints[0], outsidePoints[1] };
            var meanX = (insidePoints[0].X + insidePoints[1].X + outsidePoints[0].X + outsidePoints[1].X) / 4;
            var meanY = (insidePoints[0].Y + insidePoints[1].Y + outsidePoints[0].Y + outsidePoints[1].Y) / 4;
            double[] angles = { 0, 0, 0, 0, 0 };
            Dictionary<PointF, double> angleLookup = new Dictionary<PointF, double>();

            for (int i = 0; i <= 3; i++)
            {
                angles[i] = Math.Atan2(pts[i].Y - meanY, pts[i].X - meanX);

                // Dictionary.Add throws if two corners share the same coordinates, so a wall with
                // coincident corners cannot be ordered here.
                angleLookup.Add(pts[i], angles[i]);    
            }

            List<KeyValuePair<PointF, Double>> sortedAngles = new List<KeyValuePair<PointF, Double>>();
            while (angleLookup.Count > 0)
            {
                // Atan2 never exceeds pi, so any start value above it makes the first entry win
                // the comparison.
                double smallestAngle = 9.99999999999e+11; // Reset angle, "integerMax" for doubles
                KeyValuePair<PointF, Double> closest = new KeyValuePair<PointF, double>();
                foreach (KeyValuePair<PointF, double> kvp in angleLookup)
                {
                    if (kvp.Value < smallestAngle)
                    {
                        closest = kvp;
                        smallestAngle = kvp.Value;
                    }
                }
                sortedAngles.Add(closest);
                // Removing each smallest entry after it is found is a selection sort. This is fine
                // for four points, and the loop ends because one key leaves on every pass.
                angleLookup.Remove(closest.Key);    
            }

            foreach (KeyValuePair<PointF, double> point in sortedAngles)
            {
                this.orderedPoints.Add(point.Key);
            }
        }

        
        /// <summary>
        /// Returns false when any outside corner lies more than 10000 units from its matching
        /// inside corner along X or Y. For example, insidePoints[0] at (0,0) with outsidePoints[0]
        /// at (0,20000) gives false.
        /// </summary>
        private bool DrawOuter()
		{
			// determines if wall is to be drawn with inner and outer sections
			if (Math.Abs(this.outsidePoints[0].X - this.insidePoints[0].X) > 10000f)
			{
				return false;
			}
			if (Math.Abs(this.outsidePoints[0].Y - this.insidePoints[0].Y) > 10000f)
			{
				return false;
			}
			if (Math.Abs(this.outsidePoints[1].X - this.insidePoints[1].X) > 10000f)
			{
				return false;
			}
			if (Math.Abs(this.outsidePoints[1].Y - this.insidePoints[1].Y) > 10000f)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// The wall body is its outline filled grey; a wall whose outside corners lie too far off
		/// (DrawOuter false) shows only its inside line.
		/// </summary>
		public void Draw(Graphics g)
		{
			if (DrawOuter())
			{
				PointF[] Pts = {outsidePoints[0], outsidePoints[1], insidePoints[1], insidePoints[0]};
				// An own brush: after Mono's file dialog the shared Brushes.Gray paints the wrong colour.
				using (Brush b = new SolidBrush(Color.Gray))
				{
					g.FillPolygon(b, Pts);
				}
				g.DrawPolygon(modMain.Draw2D.BlackPen, Pts);
			}
			else
			{
				g.DrawLine(modMain.Draw2D.BlackPen, insidePoints[0], insidePoints[1]);
			}
		}

		public void GetSnapPoints()
		{
			bool Snap1 = false;
			bool Snap2 = true;
			// The two flags are passed in opposite orders for the two corners, so the start and
			// the end of the inside edge reach the snap manager with swapped values.
			modMain.SnapMan.AddPoint(insidePoints[0].X, insidePoints[0].Y, ref Snap1, ref Snap2);
			Snap2 = false;
			Snap1 = true;
			modMain.SnapMan.AddPoint((this.insidePoints[1].X), (this.insidePoints[1].Y), ref Snap2, ref Snap1);


            foreach (CDoor D in colDoors)
            {
                D.GetSnapPoints();

            }
            foreach (CWindow W in colWindows)
				W.GetSnapPoints();
		}
		
        /// <summary>
        /// This method checks if a point is close to a wall
        /// </summary>
		internal bool OnEdge(ref float X, ref float Y, ref PointF L1, ref PointF L2, int Tolerance = 0)
		{
			double dist = 0;
			if (Tolerance == 0)
			{
				Tolerance = modMain.SnapMan.Tolerance;
			}
			PointF P3 = insidePoints[0];
			PointF P4 = insidePoints[1];
			PointF ip = new PointF();
			bool seg = false;
			// PtToLine gives the distance to the inside edge, the foot point in ip, and in seg
			// whether that foot falls within the segment. Points beyond either end are rejected
			// even when they are close to the extended line.
			dist = modFunctions.PtToLine(X, Y, P3, P4, ref ip, ref seg);
			bool answer = false;
			if ((dist < Tolerance) & seg)
			{
				answer = true;
				// On a hit, the caller's point is moved onto the edge, and the edge endpoints are
				// returned in L1 and L2.
				X = ip.X;
				Y = ip.Y;
				L1 = P3;
				L2 = P4;
			}
			return answer;
		}

        /// <summary>
        /// This method creates a 3d CPolygon shape and adds it to the Scene
        /// </summary>
        public void Create3D()
        {
            CPolygon Face = new CPolygon();
            // The plan's Y becomes the 3D Z, and 3D Y is the height. The face is built from the
            // inside edge only, from floor level 0 up to myheight.
            Face.AddPoint((insidePoints[0].X), 0f, (insidePoints[0].Y));
            Face.AddPoint((insidePoints[1].X), 0f, (insidePoints[1].Y));
            Face.AddPoint((insidePoints[1].X), myheight, (insidePoints[1].Y));
            Face.AddPoint((insidePoints[0].X), myheight, (insidePoints[0].Y));
            Face.SetFinish(modMain.colType.colWALL, true, false);
            Face.Flags = 2 + 4 + 512;
            Face.FaceType = CPolygon.FaceTypeEnum.ftROOM;
            modMain.Scene.AddFace(Face, true);
        }

		//Read from the file
		public void FileRead(BinaryReader br)
		{
			int cnt = 0;
			// Per corner, the file stores inside X, inside Y, outside X, outside Y, each as a
			// double narrowed to float. This order must match the writer exactly.
			for (cnt = 0; cnt <= 1; ++cnt)
			{
                insidePoints[cnt].X = (float)br.ReadDouble();
                insidePoints[cnt].Y = (float)br.ReadDouble();
                outsidePoints[cnt].X = (float)br.ReadDouble();
                outsidePoints[cnt].Y = (float)br.ReadDouble();
			}
			myheight = br.ReadSingle();
			myWidth = br.ReadDouble();
			myLength = br.ReadDouble();
			myAngle = br.ReadDouble();
			
			//doors
			int nCount = br.ReadInt32();
			// Each count is followed by that many records. A count of zero or a negative count
			// reads nothing more for that list.
			for (cnt = 1; cnt <= nCount; ++cnt)
			{
				CDoor D = new CDoor();
                D.FileRead(br);
                colDoors.Add(D);
                // Items are appended to the existing lists, so reading twice into the same wall
                // duplicates its doors, windows and tiles.
                D = null;
			}
			
			//windows
			nCount = br.ReadInt32();
            for (cnt = 1; cnt <= nCount; ++cnt)
            {
                CWindow w = new CWindow();
                w.FileRead(br);
                colWindows.Add(w);
                w = null;
            }
			
			//tiles
			nCount = br.ReadInt32();
            for (cnt = 1; cnt <= nCount; ++cnt)
            {
                CTiling T = new CTiling();
                T.FileRead(br);
                colTiles.Add(T);
                T = null;
            }
		}
		
		
        /// <summary>
        /// This method checks if a point is within the tolerance of  a corner of the wall
        /// </summary>
        public bool OnPoint(ref float X, ref float Y)
		{
			for (int cnt = 0; cnt <= 1; ++cnt)
			{
				float pX = insidePoints[cnt].X;
				float pY = insidePoints[cnt].Y;
                if (modFunctions.WithinDistance(X, Y, pX, pY, modMain.SnapMan.Tolerance))
                {
                    X = pX;
                    Y = pY;
                    return true;
                }
			}
			return false;
		}

        /// <summary>
        /// This method checks if a point is within the wall.
        /// </summary>
		public bool OnMe(float X, float Y)
		{
			// Outside then inside corners, with the inside pair reversed, so the four points go
			// round the wall outline instead of crossing it.
			PointF[] Pts = {outsidePoints[0],
							outsidePoints[1],
							insidePoints[1],
							insidePoints[0]};
			bool result = modFunctions.PtInPolygon(X, Y, Pts);
			return result;
		}
		
        /// <summary>
        /// This method changes the inside points
        /// </summary>
        public void setInsidePoints(int index, double inpX, double inpY)
        {
            // index must be 0 or 1, or the array index throws.
            insidePoints[index].X = (float)inpX;
            insidePoints[index].Y = (float)inpY;
        }

        /// <summary>
        /// This method changes the outside points
        /// </summary>
        public void setOutsidePoints(int index, double inpX, double inpY)
        {
            outsidePoints[index].X = (float)inpX;
            outsidePoints[index].Y = (float)inpY;
        }

        /// <summary>
        /// This method initializes the Walls
        /// </summary>
        /// <param name="wAngle">Angle of the wall to start with</param>
        /// <param name="Height">Height of the wall to start with</param>
        /// <param name="Width">Width of the wall to start with</param>
        /// <param name="Length">Length of the wall to start with</param>
        public void Init(double wAngle, float Height, double Width, double Length)
        {
            this.myAngle = wAngle;
            this.myheight = Height;
            this.myWidth = Width;
            this.myLength = Length;
        }

        /// <summary>
        /// This collection controls the Index values of InsidePoints in the wall
        /// </summary>
		[System.Runtime.CompilerServices.IndexerName("insidePointX")]
		public float this[int index]
		{
			get
			{
				return insidePoints[index].X;
			}
		}
		public float get_insidePointY(int index)
		{
			return insidePoints[index].Y;
		}
		
		public float get_outsidePointX(int index)
		{
			return outsidePoints[index].X;
		}
		
		public float get_outsidePointY(int index)
		{
			return outsidePoints[index].Y;
		}

        /// <summary>
        /// This sets and read the height of the wall
        /// </summary>
		public float Height
		{
			get
			{
				return myheight;
			}
			set
			{
				myheight = value;
			}
		}

        /// <summary>
        /// This sets and read the width of the wall
        /// </summary>
		public double Width
		{
			get
			{
				return myWidth;
			}
			set
			{
				myWidth = value;
			}
		}

        /// <summary>
        /// This sets and read the length of the wall
        /// </summary>
		public double Length
		{
			get
			{
				return myLength;
			}
			set
			{
				myLength = value;
			}
		}

        /// <summary>
        /// This returns the angle of the wall ( read-only )
        /// </summary>
		public double angle
		{
			get
			{
				return myAngle;
			}
		}

        /// <summary>
        /// This method returns the first point of wall
        /// </summary>
		internal PointF P0
		{
			get
			{
				return insidePoints[0];
			}
		}

        /// <summary>
        /// This collection returns a collection of the doors
        /// </summary>
		public List<CDoor> Doors
		{
			get
			{
				return colDoors;
			}
		}

        /// <summary>
        /// This collection returns a collection of the tiles
        /// </summary>
		public List<CTiling> Tiles
		{
			get
			{
				return colTiles;
			}
		}

        /// <summary>
        /// This collection returns a collection of the windows
        /// </summary>
		public List<CWindow> Windows
		{
			get
			{
				return colWindows;
			}
		}


        /// <summary>
        /// Projects Distance from the first inside point along Direction, given in degrees. For
        /// example, direction 90 and distance 100 from X=10 gives 10 + cos(90°)·100 ≈ 10.
        /// </summary>
        private double nxPtInDir(double Direction, double Distance)
        {
            double ans;
            Direction = Direction * modFunctions.DegreesToRadians;
            ans = Math.Cos(Direction) * Distance;
            ans = this[0] + ans;
            return ans;
        }

        private double nyPtInDir(double Direction, double Distance)
        {
            double ans;
            Direction = Direction * modFunctions.DegreesToRadians;
            ans = Math.Sin(Direction) * Distance;
            ans = this.get_insidePointY(0) + ans;
            return ans;
        }

    }

}
