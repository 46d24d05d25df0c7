using System;

namespace LORDETRA {
	
	/// <summary>
	/// One rectangular tiled strip along a wall, stored as four plan points. Its vertical extent
	/// runs from distFromFl to distFromFl + myheight.
	/// </summary>
	internal class CTiling {
		private double myWidth;
		private float myheight;
		private float distFromFl;
		private System.Drawing.PointF[] point = new System.Drawing.PointF[4];

		public void Draw(System.Drawing.Graphics g) {
			modFunctions.VBPolygon(g, point, false, true);
		}

		public void Create3D() {
			CPolygon tfacet = new CPolygon();
			tfacet.AddPoint(point[0].X, distFromFl, point[0].Y);
			tfacet.AddPoint(point[1].X, distFromFl, point[1].Y);
			tfacet.AddPoint(point[1].X, myheight + distFromFl, point[1].Y);
			tfacet.AddPoint(point[0].X, myheight + distFromFl, point[0].Y);
			tfacet.SetFinish(modMain.colType.colTILE, true, false);
			// The saved data sets Flags to 9, which is 8 | 1. Neither bit is 128, so the face uses
			// the plain texture path.
			tfacet.Flags = 9;
			tfacet.FaceType = CPolygon.FaceTypeEnum.ftTILES;
			modMain.Scene.AddFace(tfacet, true);
		}

		/// <summary>
		/// Read order must match the saved layout: double width, single height, single floor
		/// offset, then four X/Z pairs as doubles.
		/// </summary>
		public void FileRead(System.IO.BinaryReader br) {
			myWidth = br.ReadDouble();
			myheight = br.ReadSingle();
			distFromFl = br.ReadSingle();

			for (int i = 0; i <= 3; i++) {
				//'True X and Z positions of points
				point[i].X = (float)br.ReadDouble();
				point[i].Y = (float)br.ReadDouble();
			}

		}


		public void Init(ref double p0x, ref double p0y, ref double p1x, ref double p1y, ref double nAngle, ref double Width, ref float dFromFloor, ref float H) {
			myWidth = Width;
			myheight = H;
			distFromFl = dFromFloor;

			point[0].X = (float)p0x;
			point[0].Y = (float)p0y;
			point[1].X = (float)p1x;
			point[1].Y = (float)p1y;

			//[p0x,p0y] and [p1x,p1y] are beginning points of wall or tile placement
			//we need a y or x for other tile points so we'll use trig

			//angle passed from caller is 90 degrees off.

			double dX;
			// The angle is shifted by -90 degrees to get the wall normal. For example, nAngle 90
			// gives dX = Width and dY = 0, offsetting the far edge along +X.
			dX = System.Math.Cos((nAngle - 90d) * (Math.PI / 180d)) * Width;
			double dY;
			dY = System.Math.Sin((nAngle - 90d) * (Math.PI / 180d)) * Width;

			point[2].X = point[1].X + (float)dX;
			point[2].Y = point[1].Y + (float)dY;
			point[3].X = point[0].X + (float)dX;
			point[3].Y = point[0].Y + (float)dY;
        }

	}
}
