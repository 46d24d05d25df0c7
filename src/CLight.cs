using System;
using System.Drawing;

namespace LORDETRA
{
	/// <summary>
	/// A light fitting placed in the room (unit flag 0x10000000).
	/// </summary>
	internal class CLight : CItem
	{
		public override string Code { get { throw new NotImplementedException(); } }
		public override string UserCode { get { throw new NotImplementedException(); } }
		public override bool Selected { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public override int Top { get { throw new NotImplementedException(); } }
		public override short Datum { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public override void Create3D() { throw new NotImplementedException(); }
		public override void Draw(Graphics g) { throw new NotImplementedException(); }
		public override void FileRead(CBinaryReader br) { throw new NotImplementedException(); }
		public override RectangleF BoundingBox() { throw new NotImplementedException(); }
		public override bool InRectangle(RectangleF R) { throw new NotImplementedException(); }
		public override bool OnMe(float X, float Y, bool BBOnly = false) { throw new NotImplementedException(); }
		public override CItem Clone { get { throw new NotImplementedException(); } }
	}
}
