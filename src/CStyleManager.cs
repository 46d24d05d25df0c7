/*
 * Holds sixteen finishes (colour, texture, spacing and shading flags) plus door, door-handle and
 * drawer-handle settings, and answers look-ups by colType. A value below 999 indexes the Finishes
 * array, but several getters return fixed colours, textures or spacings for particular types. For
 * values of 999 or more, get_Finish assembles a finish from those getters. FileRead fills the
 * state from a stream in one of three layouts chosen by version. ApplyPicture turns a finish into
 * a PictureBox swatch through MakePicture, which loads and tints a texture file.
 */
using Microsoft.VisualBasic;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LORDETRA {
    class CStyleManager
	{
		
		/// <summary>
		/// Door style, door handle and drawer handle indices; FileRead resets any index outside 0
		/// to the matching modMain.Def maximum to 0.
		/// </summary>
		public short DoorStyleIndex;
		public short DoorHandleIndex;
		public short DrawerHandleIndex;
		/// <summary>
		/// A bit set of the sf constants below, read and written through PlainDrawer,
		/// UseFasciaColourBP and UseFasciaColourWC. For example, a plain drawer with the BP fascia
		/// colour stores 1 | 2 = 3.
		/// </summary>
		int Flags;

		private const int sfPLAIN_DRAWER = 1;
		private const int sfFASCIA_COLOUR_BP = 2;
		private const int sfFASCIA_COLOUR_WC = 4;
		/// <summary>
		/// Indexed by a colType's numeric value; the constructor fills all sixteen slots with
		/// white, untextured defaults.
		/// </summary>
		modUnit.TFinish[] Finishes;
		
		public CStyleManager()
		{
			Finishes = new modUnit.TFinish[16];
			LoadInitialDefaults();
		}
		
		private void LoadInitialDefaults()
		{
			for (int i = 0; i <= 15; i++) {
				Finishes[i].Colour = ColorTranslator.ToOle(Color.White);
				Finishes[i].Texture = "";
				Finishes[i].SpacingX = 0;
				Finishes[i].SpacingY = 0;
				Finishes[i].Reflects = 0;
				Finishes[i].Rotated = 0;
				Finishes[i].BrickTile = 0;
			}
			// Slot 7 alone starts with a texture, repeated every 300 units in both directions.
			Finishes[7].Texture = @"\tile_w";
			Finishes[7].SpacingX = 300;
			Finishes[7].SpacingY = 300;
			
			DoorStyleIndex = 0;
			DoorHandleIndex = 0;
			DrawerHandleIndex = 0;
			Flags = 0;
		}
		
		public void FileRead(CBinaryReader br, short Version)
		{
			// Files older than version 8 store eleven finishes. Slots 11 to 13 copy slot 1, and
			// slots 14 and 15 come from get_Finish, which returns the stored slot for values under
			// 999 and a built finish otherwise.
			if (Version < 8) {
				for (int i = 0; i <= 10; i++) {
					Finishes[i] = br.ReadFinish();
				}
				Finishes[11] = Finishes[1];
				Finishes[12] = Finishes[1];
				Finishes[13] = Finishes[1];
				Finishes[14] = get_Finish(modMain.colType.colWHITE);
				Finishes[15] = get_Finish(modMain.colType.colGRAY);
				
				DoorStyleIndex = br.ReadInt16();
				// One is added to the stored door-handle index before the range check, so a stored
				// -1 becomes 0.
				DoorHandleIndex = (short)((int)br.ReadInt16() + 1);
				DrawerHandleIndex = br.ReadInt16();
				// These files store the three flags as separate Int16 values; each setter sets or
				// clears its own bit in Flags.
				PlainDrawer = br.ReadInt16() != 0;
				UseFasciaColourBP = br.ReadInt16() != 0;
				UseFasciaColourWC = br.ReadInt16() != 0;
				
			} else if (Version < 9) {
				for (int i = 0; i <= 13; i++) {
					Finishes[i] = br.ReadFinish();
				}
				Finishes[14] = get_Finish(modMain.colType.colWHITE);
				Finishes[15] = get_Finish(modMain.colType.colGRAY);
				
				// Version 8 stores fourteen finishes and the flags as a single Int32; later
				// versions store all sixteen.
				DoorStyleIndex = br.ReadInt16();
				DoorHandleIndex = br.ReadInt16();
				DrawerHandleIndex = br.ReadInt16();
				Flags = br.ReadInt32();
				
			} else {
				for (int i = 0; i <= 15; i++) {
					Finishes[i] = br.ReadFinish();
				}
				DoorStyleIndex = br.ReadInt16();
				DoorHandleIndex = br.ReadInt16();
				DrawerHandleIndex = br.ReadInt16();
				Flags = br.ReadInt32();
			}
			
			// Out-of-range indices fall back to 0 rather than raising an error.
			if (DoorStyleIndex > modMain.Def.MaxDoorStyleIndex | DoorStyleIndex < 0) {
				DoorStyleIndex = 0;
			}
			if (DoorHandleIndex > modMain.Def.MaxDoorHandleIndex | DoorHandleIndex < 0) {
				DoorHandleIndex = 0;
			}
			if (DrawerHandleIndex > modMain.Def.MaxDrawerHandleIndex | DrawerHandleIndex < 0) {
				DrawerHandleIndex = 0;
			}
		}
		
		/// <summary>
		/// Disposes any existing image before replacing it. An empty texture, or one MakePicture
		/// cannot load, leaves a plain colour swatch instead.
		/// </summary>
		public void ApplyPicture(modMain.colType icol, PictureBox pbox)
		{
			
			if (pbox.Image != null) {
				pbox.Image.Dispose();
				pbox.Image = null;
			}
			if (string.IsNullOrEmpty(Finishes[(int)icol].Texture)) {
				pbox.BackColor = ColorTranslator.FromOle(Finishes[(int)icol].Colour);
			} else {
				pbox.Image = MakePicture(Finishes[(int)icol].Colour, pbox.ClientRectangle.Width, pbox.ClientRectangle.Height, Finishes[(int)icol].Texture);
				if (pbox.Image == null) {
					pbox.BackColor = ColorTranslator.FromOle(Finishes[(int)icol].Colour);
				}
			}
		}
		
		/// <summary>
		/// Works like the other overload, but the colour and texture are passed in rather than read
		/// from Finishes.
		/// </summary>
		public void ApplyPicture(int col, string Texture, PictureBox pbox)
		{
			
			if (pbox.Image != null) {
				pbox.Image.Dispose();
				pbox.Image = null;
			}
			if (string.IsNullOrEmpty(Texture)) {
				pbox.BackColor = ColorTranslator.FromOle(col);
			} else {
				pbox.Image = MakePicture(col, pbox.ClientRectangle.Width, pbox.ClientRectangle.Height, Texture);
				if (pbox.Image == null) {
					pbox.BackColor = ColorTranslator.FromOle(col);
				}
			}
		}
		
		/// <summary>
		/// Returns a bitmap of the box size, or 64 by 64 as below, or null when the name is empty,
		/// the file is absent or its header cannot be read.
		/// </summary>
		private Bitmap MakePicture(int col, int W, int H, string TexFile)
		{
			
			if (string.IsNullOrEmpty(TexFile)) {
				return null;
			}
			
			Bitmap BMP;
			
			// Names with either path prefix are ordinary image files, loaded and resized to the
			// box with no tinting.
			if (TexFile.StartsWith("[APP_PATH]") | TexFile.StartsWith("[USER_PATH]")) {
				if (!modMain.AssetExists(TexFile)) {
					return null;
				}
				BMP = CImage.ResizeImage(new Bitmap(modMain.GetAsset(TexFile)), W, H);
				
			} else {
				
				// The default \tile_w becomes \Styles\Bitmaps\tile_w.tex. This base file must
				// exist even when a size-specific variant is then used.
				string Pfile = @"\Styles\Bitmaps" + TexFile + ".tex";
				
				if (!modMain.AssetExists(Pfile)) {
					return null;
				}
				// A box 32 wide prefers the 32 variant at the box's size; any other width prefers
				// the 64 variant and then renders at 64 by 64, whatever the box size.
				if (W == 32) {
					string File32 = @"\Styles\Bitmaps" + TexFile + "32.tex";
					if (modMain.AssetExists(File32)) {
						Pfile = File32;
					}
				} else {
					string File64 = @"\Styles\Bitmaps" + TexFile + "64.tex";
					if (modMain.AssetExists(File64)) {
						Pfile = File64;
						W = 64;
						H = 64;
					}
				}
				var BR = new System.IO.BinaryReader(modMain.GetAsset(Pfile));
				
				short bpp, w, h;
				byte[] tData;
				try {
					bpp = BR.ReadInt16();
					w = BR.ReadInt16();
					h = BR.ReadInt16();
					// The header gives bytes per pixel, width and height, as CImage reads it; the
					// data length is their product.
					int l = w * bpp * h;
					tData = BR.ReadBytes(l);
				} catch (Exception) {
					return null;
				} finally {
					// Closing the reader also closes the asset stream, on both the success and
					// failure paths.
					BR.Close();
				}
					
				BMP = new Bitmap(W, H);
				
				int R = 0, G = 0, B = 0;
				// A col of -1 means untinted grey; any other value is split into red, green and
				// blue.
				if (col != -1) {
					R = modFunctions.GetRed(col);
					G = modFunctions.GetGreen(col);
					B = modFunctions.GetBlue(col);
				}
				
				for (int x = 0; x <= W - 1; x++) {
					for (int y = 0; y <= H - 1; y++) {
						// A box larger than the texture repeats it; a texel's first byte gives its
						// grey.
						int i = (x % w + y % h * w) * bpp;
						int r, g, b;
						if (col != -1) {
							// Darkens each channel by how far the texel falls short of white,
							// clamped at 0. With red 200 and a texel of 230, r is 200 - 255 + 230
							// = 175; a texel of 255 leaves the colour unchanged.
							r = R - 255 + (int)tData[i];
							g = G - 255 + (int)tData[i];
							b = B - 255 + (int)tData[i];
							if (r < 0) {
								r = 0;
							}
							if (g < 0) {
								g = 0;
							}
							if (b < 0) {
								b = 0;
							}
						} else {
							r = tData[i];
							g = tData[i];
							b = tData[i];
						}
						Color c = Color.FromArgb(r, g, b);
						// Rows are written bottom-up, so the texture's first row appears at the
						// bottom of the bitmap.
						BMP.SetPixel(x, H - y - 1, c);
					}
				}
			}
			
			return BMP;
		}
		
		/// <summary>
		/// IndexerName publishes this indexer under the name SpacingX to other .NET languages; C#
		/// code still calls it as this[coltype].
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SpacingX")]
		public short this[ modMain.colType coltype]{
			get{
				short ret = 0;
				// Values of 999 or more skip the array and give 0. Brick and board then force 450
				// and 300, even when their values index a slot.
				if ((int)coltype < 999) {
					ret = Finishes[(int)coltype].SpacingX;
				}
				if (coltype == modMain.colType.colBRICK) {
					ret = 450;
				}
				if (coltype == modMain.colType.colBOARD) {
					ret = 300;
				}
				return ret;
			}
		}
		
		/// <summary>
		/// Mirrors the SpacingX indexer, with the same brick and board overrides.
		/// </summary>
		public short get_SpacingY(modMain.colType  coltype)
		{
			short ret = 0;
			if ((int)coltype < 999) {
				ret = Finishes[(int)coltype].SpacingY;
			}
			if (coltype == modMain.colType.colBRICK) {
				ret = 450;
			}
			if (coltype == modMain.colType.colBOARD) {
				ret = 300;
			}
			return ret;
		}
		
		/// <summary>
		/// Casts the stored short to reflectType, and gives 0 (rtNONE) for values of 999 or more;
		/// get_Rotated and get_BrickTile follow the same pattern with statusType.
		/// </summary>
		public reflectType get_Reflects(modMain.colType icol)
		{
			reflectType ret = 0;
			if ((int)icol < 999) {
				ret = (reflectType)Finishes[(int)icol].Reflects;
			}
			return ret;
		}
		
		public statusType get_Rotated(modMain.colType icol)
		{
			statusType ret = 0;
			if ((int)icol < 999) {
				ret = (statusType)Finishes[(int)icol].Rotated;
			}
			return ret;
		}
		
		public statusType get_BrickTile(modMain.colType icol)
		{
			statusType ret = 0;
			if ((int)icol < 999) {
				ret = (statusType)Finishes[(int)icol].BrickTile;
			}
			return ret;
		}
		
		/// <summary>
		/// Listed types get fixed colours, ignoring their slots, in the packed layout
		/// ColorTranslator.ToOle also uses. colWALL borrows slot 1, and every other type reads its
		/// own slot.
		/// </summary>
		public int get_Colour(modMain.colType icol)
		{
			int ret = 0;
			switch (icol){
				case modMain.colType.colBRACKET:
				case modMain.colType.colSTEEL:
					ret = Information.RGB(192, 192, 192);
					break;
				case modMain.colType.colWHITE:
				case modMain.colType.colBASEX:
				case modMain.colType.colSOCKETS:
				case modMain.colType.colRADIATOR:
				case modMain.colType.colBED:
				case modMain.colType.colCURTAINS:
					ret = ColorTranslator.ToOle(Color.White);
					break;
				case modMain.colType.colDOORLINER:
					ret = Information.RGB(208, 145, 81);
					break;
				case modMain.colType.colGLASS:
					ret = GlassColour();
					break;
				case modMain.colType.colFASCIABACK:
					ret = Information.RGB(208, 145, 81);
					break;
				case modMain.colType.colWALL:
					ret = Finishes[1].Colour;
					break;
				case modMain.colType.colGRAY:
					ret = ColorTranslator.ToOle(Color.Gray);
					break;
				case modMain.colType.colBLACK:
					ret = ColorTranslator.ToOle(Color.Black);
					break;
				case modMain.colType.colCOOKER:
					ret = Information.RGB(247, 183, 54);
					break;
				case modMain.colType.colSINK:
					ret = ColorTranslator.ToOle(Color.White);
					break;
				case modMain.colType.colBATH:
					ret = ColorTranslator.ToOle(Color.White);
					break;
				case modMain.colType.colBOARD:
				case modMain.colType.colWICKER:
				case modMain.colType.colBEAR:
					ret = Information.RGB(170, 130, 90);
					break;
				case modMain.colType.colBRICK:
					ret = Information.RGB(240, 220, 200);
					break;
				case modMain.colType.colBLOCK:
					ret = Information.RGB(240, 220, 200);
					break;
                default:
                    ret = Finishes[(int)icol].Colour;
                    break;
            }
            return ret;
		}
		
		/// <summary>
		/// Brick and board always return their fixed texture names, whatever their slot holds.
		/// </summary>
		public string get_Texture( modMain.colType icol)
		{
			string ret = "";
			if ((int)icol < 999) {
				ret = Finishes[(int)icol].Texture;
			}
			
			if (icol == modMain.colType.colBRICK) {
				ret = @"\brick";
			}
			if (icol == modMain.colType.colBOARD) {
				ret = @"\bblock";
			}
			return ret;
		}
		
		
		/// <summary>
		/// Replaces a slot outright; the getters still apply their fixed overrides for the listed
		/// colours and for brick and board.
		/// </summary>
		public void SetFinish(modMain.colType icol, modUnit.TFinish Finish)
		{
			Finishes[(int)icol] = Finish;
		}
		
		/// <summary>
		/// Values under 999 return the stored slot. Others are assembled field by field from the
		/// getters, so the fixed colours, textures and spacings fill them.
		/// </summary>
		internal modUnit.TFinish get_Finish(modMain.colType icol)
		{
			modUnit.TFinish F;
			
			if ((int)icol < 999) {
				return Finishes[(int)icol];
			}
			
			F = default(modUnit.TFinish);
			F.Colour = get_Colour(icol);
			F.Texture = get_Texture(icol);
			F.SpacingX = this[icol];
			F.SpacingY = get_SpacingY(icol);
			F.Reflects = (short)get_Reflects(icol);
			F.Rotated = (short)get_Rotated(icol);
			F.BrickTile = (short)get_BrickTile(icol);
			return F;
		}

		private int GlassColour()
        {
            int R = 225;
            int G = 245;
            int B = 245;
            return Information.RGB(R, G, B);
        }
				
		/// <summary>
		/// Door style indices of 10 or more count as inset frames.
		/// </summary>
		public bool InsetFrame(short index)
		{
			return index >= 10;
		}
		
		public bool UseFasciaColourBP{
			get {
				bool UseFasciaColourBP = (Flags & sfFASCIA_COLOUR_BP) > 0;
				return UseFasciaColourBP;
			}
			set {
				if (value) {
					Flags = Flags | sfFASCIA_COLOUR_BP;
				} else {
					Flags = Flags & ~sfFASCIA_COLOUR_BP;
				}
			}
		}
		
		public bool UseFasciaColourWC{
			get {
				bool UseFasciaColourWC = (Flags & sfFASCIA_COLOUR_WC) > 0;
				return UseFasciaColourWC;
			}
			set {
				if (value) {
					Flags = Flags | sfFASCIA_COLOUR_WC;
				} else {
					Flags = Flags & ~sfFASCIA_COLOUR_WC;
				}
			}
		}
		
		public bool PlainDrawer{
			get {
				bool PlainDrawer = (Flags & sfPLAIN_DRAWER) > 0;
				return PlainDrawer;
			}
			set {
				if (value) {
					Flags = Flags | sfPLAIN_DRAWER;
				} else {
					Flags = Flags & ~sfPLAIN_DRAWER;
				}
			}
		}
		
		public enum reflectType
		{
			rtNONE,
			rtOFF,
			rtREFLECTIVE,
			rtMATT
		}
		
		/// <summary>
		/// The values run 0, 1, 2, and rtLIGHT and rtDARK take 2 and 3 from reflectType, so rtLIGHT
		/// compares equal to rtON.
		/// </summary>
		public enum statusType : int
        {
            rtNONE,
            rtOFF,
            rtON,
            // Read from a finish's Reflects byte, whose values follow reflectType.
            rtLIGHT = reflectType.rtREFLECTIVE,
            rtDARK = reflectType.rtMATT
        }
	}
}
