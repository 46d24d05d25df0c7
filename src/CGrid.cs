/*
 * Keeps a drawing grid's visibility, spacing and origin, seeding spacing from modMain.Def and
 * writing it back there on Save.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LORDETRA
{
	class CGrid
	{
		public bool Visible;
		public Int16 SpacingX;
		public Int16 SpacingY;
		public int OriginX;
		public int OriginY;
		public bool TooSmall;

		public CGrid()
		{
			Visible = true;
			SpacingX = modMain.Def.GridX;
			SpacingY = modMain.Def.GridY;
			OriginX = 0;
			OriginY = 0;
			TooSmall = false;
		}

		bool WarnGridSize()
		{
			// Spacing divided by PixelSize must reach 4 on each axis; for example, spacing 10 at
			// pixel size 4 gives 2.5, so TooSmall is set.
			if (SpacingX / (float)modMain.Draw2D.PixelSize() < 4.0f | SpacingY / (float)modMain.Draw2D.PixelSize() < 4.0f) {
				TooSmall = true;
				return true;
			} else {
				TooSmall = false;
				return false;
			}
		}

		public void Move(float X, float Y)
		{
			// checked makes a rounded value outside Int32 range throw OverflowException instead of
			// wrapping.
			OriginX = checked((int)Math.Round(X));
			OriginY = checked((int)Math.Round(Y));
		}

		public void Draw(Graphics g, float L, float T, float W, float H)
		{
		}

		public void Save()
		{
			modMain.Def.GridX = SpacingX;
			modMain.Def.GridY = SpacingY;
		}
	}
}
