/*
 * Models a window in a wall as a four-corner outline plus a two-point centre line, filled either
 * by Init from two points, an angle and a depth, or by FileRead from a stream. Draw, OnMe and
 * BoundingBox work on the outline, and GetSnapPoints offers its corners for snapping. Create3D
 * raises a vertical face from the first two corners between distFromFl and distFromFl plus the
 * height and adds it to the scene. GetValues reports the stored values back, with the width
 * recomputed from the corners.
 */
using System;
using VB = Microsoft.VisualBasic;
using Microsoft.VisualBasic;
using System.Drawing;

namespace LORDETRA
{
	using System.Xml.Serialization;
	using System;
	using System.Xml.Schema;
	using System.IO;


	internal class CWindow : CWallItem
	{
		
		private double myWidth;
		private float myheight;
		private float distFromFl;
        /// <summary>
        /// Corners: 0 and 1 lie on the wall line, 2 and 3 are 1 and 0 shifted by the width.
        /// </summary>
        private PointF[] point;
        /// <summary>
        /// Centre line between the corner pairs, halfway into the width.
        /// </summary>
        private PointF[] hPoint;
        private bool mSelected;
        private short selectedView;

        public CWindow()
        {

            this.point = new System.Drawing.PointF[4];
            this.hPoint = new System.Drawing.PointF[2];


        }

		public void GetSnapPoints()
		{
			// Only the four outline corners become snap points; the centre line does not.
			for (int cnt = 0; cnt <= 3; ++cnt)
			{
				float sx = point[cnt].X;
				float sy = point[cnt].Y;
				bool Snap1 = false;
				bool Snap2 = false;
				modMain.SnapMan.AddPoint(sx, sy, ref Snap1, ref Snap2);
			}
		}
		
		public void Draw(Graphics g)
		{
			modFunctions.VBPolygon(g, point, mSelected, true);
            // The centre line follows the selection: blue when selected, black otherwise.
            if (mSelected)
            {
                g.DrawLine(modMain.Draw2D.BluePen, hPoint[0].X, hPoint[0].Y, hPoint[1].X, hPoint[1].Y);
            }
            else
            {
                g.DrawLine(modMain.Draw2D.BlackPen, hPoint[0].X, hPoint[0].Y, hPoint[1].X, hPoint[1].Y);
            }
        }
		
        /// <summary>
        /// This method creates a 3d CPolygon shape and adds it to the Scene
        /// </summary>
		public void Create3D()
		{
            CPolygon Face = new CPolygon();
            modMain.Point3D Pt = default(modMain.Point3D);

            Pt.X = point[0].X;
            Pt.Z = point[0].Y;
            // Points go top, bottom at corner 0, then bottom, top at corner 1, so the face outline
            // runs round without crossing.
            Face.AddPoint(Pt.X, (myheight + distFromFl), Pt.Z);
            Face.AddPoint(Pt.X, distFromFl, Pt.Z);

            Pt.X = point[1].X;
            Pt.Z = point[1].Y;

            Face.AddPoint(Pt.X, distFromFl, Pt.Z);
            Face.AddPoint(Pt.X, (myheight + distFromFl), Pt.Z);

			Face.Color = ColorTranslator.ToOle(Color.White);
			// The view number picks the texture name, e.g. selectedView 2 gives "\win2".
			Face.Graphic = "\\win" + selectedView;


			Face.Flags = 16 + 1;
            Face.FaceType = CPolygon.FaceTypeEnum.ftWINDOOR;
            modMain.Scene.AddFace(Face, true);

            Face = null;
		}

        /// <summary>
        /// This method reads data from the file.
        /// </summary>
        public void FileRead(BinaryReader br)
        {
            myWidth = br.ReadDouble();
            myheight = br.ReadSingle();
            distFromFl = br.ReadSingle();

            for (int cnt = 0; cnt <= 3; ++cnt)
            {
                // Corners are stored as Int32, so any fractional part written by Init is lost on a
                // save and reload.
                point[cnt].X = (float)br.ReadInt32();
                point[cnt].Y = (float)br.ReadInt32();
            }

            for (int cnt = 0; cnt <= 1; ++cnt)
            {
                hPoint[cnt].X = (float)br.ReadInt32();
                hPoint[cnt].Y = (float)br.ReadInt32();
            }
            // Older files have no view field; selectedView then keeps its value, 0 for a new
            // window.
            if (modMain.FileFormatVersion >= 9)
            {
                selectedView = br.ReadInt16();
            }
        }
		
        /// <summary>
        /// This method initializes a window
        /// </summary>
        /// <param name="p0x">Initial point P0X</param>
        /// <param name="p0y">Initial point P0Y</param>
        /// <param name="p1x">Initial point P1X</param>
        /// <param name="p1y">Initial point P1Y</param>
        /// <param name="nAngle">Initial angle of direction</param>
        /// <param name="Width">Initial Width</param>
        public void Init(double p0x, double p0y, double p1x, double p1y, double nAngle, double Width, float dFromFloor, float H, short selectedView)
        {
            myWidth = Width;
            myheight = H;
            distFromFl = dFromFloor;
            this.selectedView = selectedView;
            point[0].X = (float)p0x;
            point[0].Y = (float)p0y;
            point[1].X = (float)p1x;
            point[1].Y = (float)p1y;

            // Offsets point perpendicular to the wall, at nAngle - 90 degrees. Example: nAngle 90,
            // Width 10 gives lx 10, ly 0, so corner 2 is corner 1 moved by (10, 0).
            double lx = Math.Cos((nAngle - 90) * modFunctions.DegreesToRadians) * Width;
            double ly = Math.Sin((nAngle - 90) * modFunctions.DegreesToRadians) * Width;
            point[2].X = point[1].X + (float)lx;
            point[2].Y = point[1].Y + (float)ly;
            point[3].X = point[0].X + (float)lx;
            point[3].Y = point[0].Y + (float)ly;

            // Same direction at half the width, placing the centre line midway; with the example
            // above it is shifted by (5, 0).
            lx = Math.Cos((nAngle - 90) * modFunctions.DegreesToRadians) * (Width / 2);
            ly = Math.Sin((nAngle - 90) * modFunctions.DegreesToRadians) * (Width / 2);
            hPoint[0].X = point[0].X + (float)lx;
            hPoint[0].Y = point[0].Y + (float)ly;
            hPoint[1].X = point[1].X + (float)lx;
            hPoint[1].Y = point[1].Y + (float)ly;
        }

        /// <summary>
        /// This method determines th Light position
        /// </summary>
        internal modMain.Point3D LightPos
        {
            get
            {
                modMain.Point3D Pos;
                // Light sits at the midpoint of corners 0 and 1, nudged 5 in X and Z, and 50 below
                // the window top. Example: corners (0,0) and (100,0), height 120, distFromFl 80
                // give (55, 150, 5).
                Pos.X = point[0].X + (point[1].X - point[0].X) / 2.0f + 5.0f;
                Pos.Y = myheight + distFromFl - 50.0f;
                Pos.Z = point[0].Y + (point[1].Y - point[0].Y) / 2.0f + 5.0f;
                return Pos;
            }
        }
		
		 /// <summary>
        /// This method sets and reads the Selected value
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

		public override bool OnMe(float X, float Y)
		{
            bool result = modFunctions.PtInPolygon(X, Y, point);
            return result;

		}

        public override RectangleF BoundingBox()
        {
            return modFunctions.BoundingRectangle(point);
        }

        /// <summary>
        /// This method retuns the values
        /// </summary>
        /// <param name="p0x">P0X will be returned</param>
        /// <param name="p0y">P0Y will be returned</param>
        /// <param name="W">Width will be returned</param>
        /// <param name="dFL">dFL will be returned</param>
        /// <param name="H">Height will be returned</param>
        /// <param name="selectedView">Selected ViewDirection the window is facing</param>
        public void GetValues(ref float p0x, ref float p0y, ref double W, ref float dFL, ref float H, ref int selectedView)
        {
            H = myheight;
            dFL = distFromFl;
            p0x = point[0].X;
            p0y = point[0].Y;
            float ix = point[1].X;
            float iy = point[1].Y;
            // W is the length from corner 0 to corner 1, not the Width passed to Init, which set
            // the offset of corners 2 and 3.
            W = Math.Sqrt((ix - p0x) * (ix - p0x) + (iy - p0y) * (iy - p0y));
            selectedView = this.selectedView;
        }
	}

}
