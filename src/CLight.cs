using System;
using System.Drawing;

namespace LORDETRA
{
	/// <summary>
	/// A light fitting placed in the room (unit flag 0x10000000). Its record is a unit record
	/// followed by the centre, datum, rotation and option flags, as for the other items. In the
	/// plan it is a circled cross, drawn after the room so that it stays bright in lights mode.
	/// </summary>
	internal class CLight : CItem
	{
		private modUnit.TUnit mU;
		private float X; // centre
		private float Y;
		private short mDatum;
		private bool mSelected;

		public override string Code { get { return mU.Code; } }
		public override string UserCode { get { return mU.UserCode; } }
		public override string Description { get { return mU.Description; } }
		public override bool Selected { get { return mSelected; } set { mSelected = value; } }
		public override int Top { get { return mDatum + mU.Height; } }
		public override short Datum { get { return mDatum; } set { mDatum = value; } }
		public override bool Visible { get { return modMain.Room.ShowLights; } }
		public override bool DrawAfter { get { return true; } }
		internal override modUnit.TUnit U { get { return mU; } }

		// A light adds no faces: its light goes into the scene through CreateLighting.
		public override void Create3D() { }

		public override void CreateLighting()
		{
			modMain.Scene.AddLight(X, mDatum, Y, modMain.cMan.get_Colour(modMain.colType.colSPOTLIGHT), CLightSource.LightTypeEnum.ltSPOT);
		}

		public override void Draw(Graphics g)
		{
			RectangleF r = BoundingBox();
			Pen pen = mSelected ? modMain.Draw2D.BluePen : modMain.Draw2D.BlackPen;
			g.FillEllipse(Brushes.White, r);
			g.DrawEllipse(pen, r);
			// The cross runs at 45 degrees through the centre and ends on the circle.
			float dx = r.Width * 0.35355f;
			float dy = r.Height * 0.35355f;
			g.DrawLine(pen, X - dx, Y - dy, X + dx, Y + dy);
			g.DrawLine(pen, X - dx, Y + dy, X + dx, Y - dy);
		}

		public override void FileRead(CBinaryReader br)
		{
			mU = br.ReadUnit();
			X = (float)br.ReadDouble();
			Y = (float)br.ReadDouble();
			// Before format 8 the stored position is the top-left corner.
			if (modMain.FileFormatVersion < 8) {
				X += mU.Width / 2.0f;
				Y += mU.Depth / 2.0f;
			}
			mDatum = br.ReadInt16();
			br.ReadDouble(); // rotation: a round fitting looks the same at any angle
			br.ReadInt32(); // option flags
		}

		public override RectangleF BoundingBox()
		{
			return new RectangleF(X - mU.Width / 2.0f, Y - mU.Depth / 2.0f, mU.Width, mU.Depth);
		}

		public override bool InRectangle(RectangleF R) { return R.Contains(BoundingBox()); }
		public override bool OnMe(float X, float Y, bool BBOnly = false) { return BoundingBox().Contains(X, Y); }
		public override CItem Clone { get { return (CItem)MemberwiseClone(); } }
	}
}
