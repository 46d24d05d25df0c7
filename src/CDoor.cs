/*
 * Models a wall door as a four-corner footprint in point and a leaf line in hPoint. Init sets both
 * from the opening's endpoints, and FileRead restores them from a file; one of the two must run
 * before the other methods. Draw renders the plan view, Create3D adds the door face, optional
 * glazing and a handle to modMain.Scene, and GetSnapPoints registers the corners with the snap
 * manager. DoorSide picks the hinge corner and swing direction. doorType 3 gets no swing or
 * handle, and types 1 and 2 add glazing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace LORDETRA
{
	internal class CDoor : CWallItem
	{
		/// <summary>
		/// Corners 0 and 1 lie on the opening line; corners 2 and 3 are corners 1 and 0 offset
		/// across the wall width.
		/// </summary>
		private PointF[] point;
		/// <summary>
		/// Init sets one end to a footprint corner, the hinge, and the other to the leaf tip.
		/// </summary>
		private PointF[] hPoint;
		private int DoorSide;
		private bool mSelected;
		private float Height;
		private short doorType;
		/// <summary>
		/// Fraction of the door width between the handle and the end of the door opposite the
		/// hinge.
		/// </summary>
		private const float HANDLE_POS = 0.08f;
		private const int IMAGE_HEIGHT = 256;

		public CDoor()
		{
			this.point = new PointF[4];
			this.hPoint = new PointF[2];
		}

		public void GetSnapPoints()
		{
			int i = 0;
			do
			{
				CSnap snap = modMain.SnapMan;
				float x = this.point[i].X;
				float y = this.point[i].Y;
				bool snapX = false;
				bool snapY = false;
				snap.AddPoint(x, y, ref snapX, ref snapY);
				i = checked(i + 1);
			}
			while (i <= 3);
		}

		public void Create3D()
		{
			modMain.Point3D FPoint = default(modMain.Point3D);
			CPolygon face = new CPolygon();
			FPoint.X = this.point[0].X;
			FPoint.Z = this.point[0].Y;
			face.AddPoint(FPoint.X, this.Height, FPoint.Z);
			face.AddPoint(FPoint.X, 0f, FPoint.Z);
			FPoint.X = this.point[1].X;
			FPoint.Z = this.point[1].Y;
			face.AddPoint(FPoint.X, 0f, FPoint.Z);
			face.AddPoint(FPoint.X, this.Height, FPoint.Z);
			if (this.doorType != 3)
			{
				face.SetFinish(modMain.colType.colDOOR, true, false);
				// When the finish comes out reflective, reflection is switched off and the glossy
				// door texture is used instead.
				if (face.Reflects)
				{
					face.Reflects = false;
					face.Graphic = "\\door-gloss";
				}
				else
				{
					face.Graphic = "\\door";
				}
			}
			else
			{
				face.SetFinish(modMain.colType.colWHITE, true, false);
				face.Graphic = "\\door-patio";
			}
			face.Flags = 529;
			face.Shine = 1;
			face.FaceType = CPolygon.FaceTypeEnum.ftWINDOOR;
			modMain.Scene.AddFace(face, true);
			face = null;
			double W = (double)modFunctions.Distance(this.point[0], this.point[1]);
			double nAngle = modFunctions.FindAngle(this.point[1].X, this.point[1].Y, this.point[0].X, this.point[0].Y);
			// Glazing is inset 32/256 of the width from point[0] and 27/256 from point[1] along
			// nAngle; with W=800 that is 100 and 84.375 units.
			float leftX = (float)(this.point[0].X + Math.Cos(nAngle) * W * 32.0 / 256.0);
			float leftZ = (float)(this.point[0].Y + Math.Sin(nAngle) * W * 32.0 / 256.0);
			float rightX = (float)(this.point[1].X - Math.Cos(nAngle) * W * 27.0 / 256.0);
			float rightZ = (float)(this.point[1].Y - Math.Sin(nAngle) * W * 27.0 / 256.0);
			if (this.doorType == 1 | this.doorType == 2)
			{
				face = new CPolygon();
				// Top glazing spans 144/256 to 233/256 of Height, so at Height 2048 it runs from
				// 1152 to 1864.
				face.AddPoint(leftX, this.Height * 233f / 256f, leftZ);
				face.AddPoint(leftX, this.Height * 144f / 256f, leftZ);
				face.AddPoint(rightX, this.Height * 144f / 256f, rightZ);
				face.AddPoint(rightX, this.Height * 233f / 256f, rightZ);
				face.SetFinish(modMain.colType.colWHITE, true, false);
				face.Graphic = "\\glazing_top";
				face.Flags = 17;
				face.FaceType = CPolygon.FaceTypeEnum.ftLIGHT;
				modMain.Scene.AddFace(face, true);
				face = null;
			}
			if (this.doorType == 1)
			{
				face = new CPolygon();
				face.AddPoint(leftX, this.Height * 125f / 256f, leftZ);
				face.AddPoint(leftX, this.Height * 36f / 256f, leftZ);
				face.AddPoint(rightX, this.Height * 36f / 256f, rightZ);
				face.AddPoint(rightX, this.Height * 125f / 256f, rightZ);
				face.SetFinish(modMain.colType.colWHITE, true, false);
				face.Graphic = "\\glazing_bottom";
				face.Flags = 17;
				face.FaceType = CPolygon.FaceTypeEnum.ftLIGHT;
				modMain.Scene.AddFace(face, true);
				face = null;
			}
			if (this.doorType != 3)
			{
				// Sides 0 and 2 hinge at the point[1] end, so the handle sits 8% of the width in
				// from point[0]; sides 1 and 3 are the reverse. It is placed 60 above half height
				// and turned by nAngle converted to degrees.
				switch (this.DoorSide)
				{
				case 0:
				case 2:
					modMain.Scene.AddHandle((float)(this.point[0].X + Math.Cos(nAngle) * W * (double)HANDLE_POS), this.Height / 2f + 60f, (float)(this.point[0].Y + Math.Sin(nAngle) * W * (double)HANDLE_POS), (float)(nAngle * 180.0 / Math.PI), 0f, false, false, true);
					break;
				case 1:
				case 3:
					modMain.Scene.AddHandle((float)(this.point[1].X - Math.Cos(nAngle) * W * (double)HANDLE_POS), this.Height / 2f + 60f, (float)(this.point[1].Y - Math.Sin(nAngle) * W * (double)HANDLE_POS), (float)(nAngle * 180.0 / Math.PI), 0f, false, false, true);
					break;
				}
			}
		}

		public void FileRead(BinaryReader br)
		{
			// Fields must be read in this order. Files older than format 9 hold no doorType, so
			// the field keeps its previous value. Points are stored as doubles and narrowed to
			// float.
			this.DoorSide = br.ReadInt32();
			if (modMain.FileFormatVersion >= 9)
			{
				this.doorType = br.ReadInt16();
			}
			this.Height = br.ReadSingle();
			int i = 0;
			checked
			{
				do
				{
					this.point[i].X = (float)br.ReadDouble();
					this.point[i].Y = (float)br.ReadDouble();
					i++;
				}
				while (i <= 3);
				i = 0;
				do
				{
					this.hPoint[i].X = (float)br.ReadDouble();
					this.hPoint[i].Y = (float)br.ReadDouble();
					i++;
				}
				while (i <= 1);
			}
		}

		public void Init(double p0x, double p0y, double p1x, double p1y, double nAngle, double Width, double dLength, int Doors, float H, short doorType)
		{
			this.Height = H;
			this.DoorSide = Doors;
			this.doorType = doorType;
			this.point[0].X = (float)p0x;
			this.point[0].Y = (float)p0y;
			this.point[1].X = (float)p1x;
			this.point[1].Y = (float)p1y;
			// 0.017453292519943278 converts degrees to radians. This offset has length Width at
			// nAngle − 90° and carries corners 0 and 1 across to the far face.
			double dX = Math.Cos((nAngle - 90.0) * 0.017453292519943278) * Width;
			double dY = Math.Sin((nAngle - 90.0) * 0.017453292519943278) * Width;
			this.point[2].X = this.point[1].X + (float)dX;
			this.point[2].Y = this.point[1].Y + (float)dY;
			this.point[3].X = this.point[0].X + (float)dX;
			this.point[3].Y = this.point[0].Y + (float)dY;
			// Each case sets a leaf of length dLength, at 22.5° to the wall, from a hinge corner.
			// Sides 0 and 1 hinge at point[1] and point[0] and swing away from the far face; sides
			// 2 and 3 hinge at point[2] and point[3] and swing beyond it. With nAngle 0, side 0
			// and dLength 800, the tip lies about (−739, 306) from point[1].
			switch (this.DoorSide)
			{
			case 0:
				dX = Math.Cos((nAngle + 157.5) * 0.017453292519943278) * dLength;
				dY = Math.Sin((nAngle + 157.5) * 0.017453292519943278) * dLength;
				this.hPoint[0].X = this.point[1].X;
				this.hPoint[0].Y = this.point[1].Y;
				this.hPoint[1].X = this.point[1].X + (float)dX;
				this.hPoint[1].Y = this.point[1].Y + (float)dY;
				break;
			case 1:
				dX = Math.Cos((nAngle + 22.5) * 0.017453292519943278) * dLength;
				dY = Math.Sin((nAngle + 22.5) * 0.017453292519943278) * dLength;
				this.hPoint[0].X = this.point[0].X + (float)dX;
				this.hPoint[0].Y = this.point[0].Y + (float)dY;
				this.hPoint[1].X = this.point[0].X;
				this.hPoint[1].Y = this.point[0].Y;
				break;
			case 2:
				dX = Math.Cos((nAngle - 157.5) * 0.017453292519943278) * dLength;
				dY = Math.Sin((nAngle - 157.5) * 0.017453292519943278) * dLength;
				this.hPoint[0].X = this.point[2].X + (float)dX;
				this.hPoint[0].Y = this.point[2].Y + (float)dY;
				this.hPoint[1].X = this.point[2].X;
				this.hPoint[1].Y = this.point[2].Y;
				break;
			case 3:
				dX = Math.Cos((nAngle - 22.5) * 0.017453292519943278) * dLength;
				dY = Math.Sin((nAngle - 22.5) * 0.017453292519943278) * dLength;
				this.hPoint[0].X = this.point[3].X;
				this.hPoint[0].Y = this.point[3].Y;
				this.hPoint[1].X = this.point[3].X + (float)dX;
				this.hPoint[1].Y = this.point[3].Y + (float)dY;
				break;
			}
		}

		public void Draw(Graphics g, [Optional][DefaultParameterValue(0)] ref int Color)
		{
			Pen pen;
			if (this.mSelected)
			{
				pen = modMain.Draw2D.BluePen;
			}
			else
			{
				pen = modMain.Draw2D.BlackPen;
			}
			// Swinging doors get the footprint outline and the leaf, then a line from the free
			// corner to the leaf tip closes the swing.
			if (this.doorType != 3)
			{
				modFunctions.VBPolygon(g, this.point, this.mSelected, true);
				g.DrawLine(pen, this.hPoint[0].X, this.hPoint[0].Y, this.hPoint[1].X, this.hPoint[1].Y);
				switch (this.DoorSide)
				{
				case 0:
					g.DrawLine(pen, this.point[0].X, this.point[0].Y, this.hPoint[1].X, this.hPoint[1].Y);
					break;
				case 1:
					g.DrawLine(pen, this.point[1].X, this.point[1].Y, this.hPoint[0].X, this.hPoint[0].Y);
					break;
				case 2:
					g.DrawLine(pen, this.point[3].X, this.point[3].Y, this.hPoint[0].X, this.hPoint[0].Y);
					break;
				case 3:
					g.DrawLine(pen, this.point[2].X, this.point[2].Y, this.hPoint[1].X, this.hPoint[1].Y);
					break;
				}
			}
			else
			{
				// Builds a six-vertex polygon through corner 1, the midpoints of edges 0–1 and
				// 2–3, corner 3, and the midpoints of edges 0–3 and 1–2. The two end edges are
				// then drawn on top.
				PointF[] P = new PointF[6];
				P[0] = this.point[1];
				P[1].X = this.point[1].X + (this.point[0].X - this.point[1].X) / 2f;
				P[1].Y = (this.point[1].Y + this.point[0].Y) / 2f;
				P[2].X = this.point[2].X + (this.point[3].X - this.point[2].X) / 2f;
				P[2].Y = (this.point[2].Y + this.point[3].Y) / 2f;
				P[3] = this.point[3];
				P[4].X = (this.point[0].X + this.point[3].X) / 2f;
				P[4].Y = this.point[0].Y + (this.point[3].Y - this.point[0].Y) / 2f;
				P[5].X = (this.point[1].X + this.point[2].X) / 2f;
				P[5].Y = this.point[1].Y + (this.point[2].Y - this.point[1].Y) / 2f;
				modFunctions.VBPolygon(g, P, this.mSelected, true);
				g.DrawLine(pen, this.point[1].X, this.point[1].Y, this.point[2].X, this.point[2].Y);
				g.DrawLine(pen, this.point[0].X, this.point[0].Y, this.point[3].X, this.point[3].Y);
			}
		}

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

		/// <summary>
		/// Hit testing uses the footprint only, so a click inside the swing area does not select
		/// the door.
		/// </summary>
		public override bool OnMe(float X, float Y)
		{
			return modFunctions.PtInPolygon(X, Y, this.point);
		}

		public override RectangleF BoundingBox()
		{
			PointF[] P = new PointF[5];
			int i = 0;
			checked
			{
				do
				{
					P[i] = this.point[i];
					i++;
				}
				while (i <= 3);
				// The leaf tip lies outside the footprint, so it is added as a fifth point. Any
				// other DoorSide leaves P[4] at the origin, which then counts in the box.
				switch (this.DoorSide)
				{
				case 0:
				case 3:
					P[4] = this.hPoint[1];
					break;
				case 1:
				case 2:
					P[4] = this.hPoint[0];
					break;
				}
				return modFunctions.BoundingRectangle(P);
			}
		}

		public void GetValues(ref float p0x, ref float p0y, ref double W, ref float H, ref int DSide, ref short doorType)
		{
			H = this.Height;
			p0x = this.point[0].X;
			p0y = this.point[0].Y;
			float x = this.point[1].X;
			float y = this.point[1].Y;
			// The width is recomputed from the corners: point[0] at (0,0) and point[1] at
			// (600,800) give 1000. The wall-width offset is not returned.
			W = Math.Sqrt((double)((x - p0x) * (x - p0x) + (y - p0y) * (y - p0y)));
			DSide = this.DoorSide;
			doorType = this.doorType;
		}
	}
}
