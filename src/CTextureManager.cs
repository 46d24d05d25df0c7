/*
 * Resolves scene texture names to asset files, uploads them to OpenGL and binds them by name.
 * GetTextureFile maps a name and TextureType to a file: it tries the shared Bitmaps folder, then a
 * style folder from modMain.Def, then a door replacement from FindAlt. LoadAllTextures walks the
 * scene's faces and models and calls LoadBindTexture. That method skips names already held,
 * generates a GL texture name, records it in two parallel arrays and uploads the image through
 * LoadTexture. BindTexture later looks up that record to bind it, and Cleanup deletes every
 * generated name.
 */
using System;
using System.Collections.Generic;

namespace LORDETRA {
	internal class CTextureManager {
		/// <summary>
		/// ttBUMP and ttINVBUMP read the same .texb file and differ only in LoadTexture, which
		/// inverts the ttINVBUMP copy; ttMASK reads .texo and ttNORMAL reads .tex.
		/// </summary>
		public enum TextureType {
			ttNORMAL = 0,
			ttBUMP = 1,
			ttINVBUMP = 2,
			ttMASK = 4
        }

        /// <summary>
        /// The lookup key of one loaded texture: FindTextureIndex matches on name, type, brick
        /// tiling and folder index.
        /// </summary>
        private struct Texture {
            public string Name;
			public TextureType Type;
			public bool BrickTile;
			public short FolderIndex;
        }

        public bool UseMipMap;
        /// <summary>
        /// Parallel to mTexArray: entry i describes the GL texture name stored in mTexArray[i], and
        /// both arrays grow by one slot per load to hold mTexCount entries.
        /// </summary>
        private Texture[] mTextures;
        private int[] mTexArray;
        private int mTexCount;

		/// <summary>
		/// Returns a relative asset path, or an empty string when sTex is empty or the texture is
		/// missing. Names starting with [APP_PATH] or [USER_PATH] are returned as given if the
		/// asset exists. Other names get an extension from bType and are searched through
		/// FindTextureFile; for example "\oak" with ttNORMAL first tries "\Styles\Bitmaps\oak.tex".
		/// </summary>
		public string GetTextureFile(string sTex, TextureType bType, short DoorStyleIndex = -1, bool fBrickTile = false ) {
            string sExt = "";

			if (string.IsNullOrEmpty(sTex)) {
				return "";
			}

			if (sTex.StartsWith("[APP_PATH]") | sTex.StartsWith("[USER_PATH]")) {
				if (!modMain.AssetExists(sTex)) {
					return "";
				}

                return sTex;
			}

			switch (bType) {
				case TextureType.ttNORMAL:
					sExt = ".tex";
					break;
				case TextureType.ttBUMP:
				case TextureType.ttINVBUMP:
					sExt = ".texb";
					break;
                case TextureType.ttMASK:
                    sExt = ".texo";
                    break;
            }

			// FindTextureFile may reset DoorStyleIndex to -1 when the shared Bitmaps folder has the
			// file. The retry below then searches only that folder.
			string fname = FindTextureFile(sTex, sExt, ref DoorStyleIndex);
			if (fname == "") {
				//Unable to find texture: check if it has a suitable replacement
				string sTr = FindAlt(sTex, ref bType);
				if (sTr != "") {
					//Determine new filename
					sTex = sTr;
					fname = FindTextureFile(sTex, sExt, ref DoorStyleIndex);
				}
			} //else: texture OK

			if (fname == "") {
                // The missing name is reported without its first character, so "\oak" with ".tex"
                // is reported as "oak.tex".
                modMain.ReportFileMissing(Microsoft.VisualBasic.Strings.Right(sTex, sTex.Length - 1) + sExt);
				return "";
			} else {
				return fname;
			}
		}




		/// <summary>
		/// The list is not deduplicated, keeps scene order, and holds an empty string for each
		/// texture that could not be found.
		/// </summary>
		public List<string> GetTextureFileList() {
			/// <summary>
			/// Return List of texture filenames of all textures in the scene
			/// Includes "\noise" when a face is flagged for it
			/// </summary>
			List<string> sTextures = new List<string>();
			bool fNoise = false;


			foreach (CPolygon cur_Polygon in modMain.Scene.Faces) {
                if ((cur_Polygon.Flags & modMain.pfFACE) > 0) {
					// Faces flagged pfFACE need both bump variants of Graphic, which resolve to
					// the same .texb file, plus the normal Texture.
					sTextures.Add(GetTextureFile(cur_Polygon.Graphic, TextureType.ttINVBUMP, cur_Polygon.DoorStyleIndex));
					sTextures.Add(GetTextureFile(cur_Polygon.Graphic, TextureType.ttBUMP, cur_Polygon.DoorStyleIndex));
					sTextures.Add(GetTextureFile(cur_Polygon.Texture, TextureType.ttNORMAL, -1, cur_Polygon.BrickTile));

                    if ((cur_Polygon.Flags & modMain.pfMASK) > 0) {
						sTextures.Add(GetTextureFile(cur_Polygon.Graphic, TextureType.ttMASK, cur_Polygon.DoorStyleIndex));
					}
				} else {
					sTextures.Add(GetTextureFile(cur_Polygon.Graphic, TextureType.ttNORMAL, -1, cur_Polygon.BrickTile));
					sTextures.Add(GetTextureFile(cur_Polygon.Texture, TextureType.ttNORMAL, -1, cur_Polygon.BrickTile));
				}

				// Flag bit 1024 marks a face that needs the shared noise texture, which is added
				// once at the end however many faces carry the flag.
				if ((cur_Polygon.Flags & 1024) > 0) {
					fNoise = true;
				}
			}

			foreach (CModel myModel in modMain.Scene.Models) {
				if (!string.IsNullOrEmpty(myModel.Texture)) {
					sTextures.Add(GetTextureFile(myModel.Texture, TextureType.ttNORMAL));
				}
				// Each model is pointed at this manager so it can bind its own texture later.
				myModel.TextureManager = this;
			}

			if (fNoise) {
				sTextures.Add(GetTextureFile("\\noise", TextureType.ttNORMAL));
			}

			return sTextures;
		}

		/// <summary>
		/// Loads textures in the same order in which GetTextureFileList lists them. iDetail 1 loads
		/// nothing. Below 3, non-face polygons load only Graphic and models load nothing; above 2,
		/// polygon Textures and model textures are loaded as well.
		/// </summary>
		public void LoadAllTextures(int iDetail) {
			if (iDetail == 1) {
				return;
			}

			bool fNoise = false;

			foreach (CPolygon cur_Polygon in modMain.Scene.Faces) {
                if ((cur_Polygon.Flags & modMain.pfFACE) > 0) {
					LoadBindTexture(cur_Polygon.Graphic, TextureType.ttINVBUMP, cur_Polygon.DoorStyleIndex, false);
					LoadBindTexture(cur_Polygon.Graphic, TextureType.ttBUMP, cur_Polygon.DoorStyleIndex);
                    if ((cur_Polygon.Flags & modMain.pfMASK) > 0) {
						LoadBindTexture(cur_Polygon.Graphic, TextureType.ttMASK, cur_Polygon.DoorStyleIndex);
					}
					LoadBindTexture(cur_Polygon.Texture, TextureType.ttNORMAL, -1, cur_Polygon.BrickTile);
				} else {
					LoadBindTexture(cur_Polygon.Graphic, TextureType.ttNORMAL, -1, cur_Polygon.BrickTile);
					if (iDetail > 2) {
						LoadBindTexture(cur_Polygon.Texture, TextureType.ttNORMAL, -1, cur_Polygon.BrickTile);
					}
				}

				if ((cur_Polygon.Flags & 1024) > 0) {
					fNoise = true;
				}
			}

			foreach (CModel myModel in modMain.Scene.Models) {
				if (iDetail > 2) {
					if (!string.IsNullOrEmpty(myModel.Texture)) {
						LoadBindTexture(myModel.Texture, TextureType.ttNORMAL);
					}
					// Models are linked to this manager only at this detail level, whereas
					// GetTextureFileList links them in every case.
					myModel.TextureManager = this;
				}
			}

			if (fNoise) {
				LoadBindTexture("\\noise", TextureType.ttNORMAL);
			}
		}

        /// <summary>
        /// Loads each texture once: a later call with a matching key returns at the
        /// FindTextureIndex check, which relies on glGenTextures never handing out the name 0. If
        /// no file resolves, nothing is recorded, so the file search runs again on every call.
        /// </summary>
        public void LoadBindTexture(string sTex, TextureType bType, Int16 DoorStyleIndex = -1, bool fBrickTile = false) {
			if (string.IsNullOrEmpty(sTex)) {
				return;
			}
			if (FindTextureIndex(sTex, bType, DoorStyleIndex, fBrickTile) > 0) {
				return;
			}

			modMain.LogMessage("Loading texture... " + sTex);

			// DoorStyleIndex is passed by value here, so a reset inside GetTextureFile does not
			// change the FolderIndex recorded below.
			string fname = GetTextureFile(sTex, bType, DoorStyleIndex, fBrickTile);
			if (fname != "") {
				bool fUse4;
				bool fUseMipMap;

				//Skip load if texture is not present

				if (sTex.StartsWith("[APP_PATH]") | sTex.StartsWith("[USER_PATH]")) {
					fUseMipMap = bType == TextureType.ttBUMP | bType == TextureType.ttINVBUMP;
					fUse4 = false;

				} else {
					// The listed built-in names follow the UseMipMap setting, while all other
					// built-in names are mipmapped only for bump types; both cases pass true as
					// the CImage flag.
					switch (sTex.ToLowerInvariant()) {
                        case "\\parquet":
                        case "\\planks":
                        case "\\oak":
                        case "\\pine":
                        case "\\hessian":
                        case "\\stripe":
                        case "\\stucco":
                        case "\\tile":
                        case "\\tile_m1":
                        case "\\tile_m2":
                        case "\\tile_m3":
                        case "\\tile_m4":
                        case "\\tile_g":
                        case "\\tile_r":
                        case "\\octagonal":
                        case "\\2tile":
                        case "\\tileab":
                        case "\\tile_w":
                        case "\\2tile_w":
                        case "\\sink":
                        case "\\sink2":
                        case "\\sink1b":
                        case "\\sink2b":
                        case "\\sink2bd":
                        case "\\sinkh":
                        case "\\sink2h":
                        case "\\sink2bdh": {
							fUse4 = true;
							fUseMipMap = UseMipMap;
							break;
						}
						default: {
							fUse4 = true;
							fUseMipMap = bType == TextureType.ttBUMP | bType == TextureType.ttINVBUMP;
							break;
						}
					}
				}

				//Add new texture to textures list
				mTextures = (Texture[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(mTextures, new Texture[mTexCount + 1]);
				mTexArray = (int[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(mTexArray, new int[mTexCount + 1]);

				mTextures[mTexCount].Name = sTex;
				mTextures[mTexCount].Type = bType;
				mTextures[mTexCount].FolderIndex = DoorStyleIndex;
				mTextures[mTexCount].BrickTile = fBrickTile;


				// The new name is bound before LoadTexture runs, because its glTexParameteri and
				// upload calls act on whatever texture is currently bound to GL_TEXTURE_2D.
				Tao.OpenGl.Gl.glGenTextures(1, out mTexArray[mTexCount]);
				Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, mTexArray[mTexCount]);

				// The count rises before the image upload, so the record exists even if loading
				// the image then fails.
				mTexCount = mTexCount + 1;

				LoadTexture(fname, bType, fUseMipMap, fUse4, fBrickTile);
			}
		

        }

		/// <summary>
		/// Builds the image, adjusts its pixels by type and uploads it to the texture currently
		/// bound; fInBuilt is handed straight to the CImage constructor.
		/// </summary>
		private void LoadTexture(string texpath, TextureType bType, bool fMipMap, bool fInBuilt, bool fBrickTile) {
			CImage TexData = new CImage(texpath, fInBuilt);

			// Brick tiling applies only to normal textures. Inverse bump maps are inverted and
			// then halved in brightness, and plain bump maps are only halved.
			if (bType == TextureType.ttNORMAL & fBrickTile) {
                TexData.BrickTile();
            } else if (bType == TextureType.ttINVBUMP) {
                TexData.Invert();
                TexData.HalfBrightness();
            } else if (bType == TextureType.ttBUMP) {
                TexData.HalfBrightness();
			}

			// Only non-bump textures get repeat wrapping set here, so bump textures keep the wrap
			// mode GL already holds for them.
			if (!(bType == TextureType.ttBUMP | bType == TextureType.ttINVBUMP)) {
				Tao.OpenGl.Gl.glTexParameteri(Tao.OpenGl.Gl.GL_TEXTURE_2D, Tao.OpenGl.Gl.GL_TEXTURE_WRAP_S, Tao.OpenGl.Gl.GL_REPEAT);
				Tao.OpenGl.Gl.glTexParameteri(Tao.OpenGl.Gl.GL_TEXTURE_2D, Tao.OpenGl.Gl.GL_TEXTURE_WRAP_T, Tao.OpenGl.Gl.GL_REPEAT);
			}

			// The mipmapped path uses GLU to build every level from the one image, while the other
			// path uploads a single level with linear filtering.
			if (fMipMap) {
				Tao.OpenGl.Gl.glTexParameteri(Tao.OpenGl.Gl.GL_TEXTURE_2D, Tao.OpenGl.Gl.GL_TEXTURE_MAG_FILTER, Tao.OpenGl.Gl.GL_LINEAR);
				//utilize mipmaps as textures are scaled down in size
				Tao.OpenGl.Gl.glTexParameteri(Tao.OpenGl.Gl.GL_TEXTURE_2D, Tao.OpenGl.Gl.GL_TEXTURE_MIN_FILTER, Tao.OpenGl.Gl.GL_LINEAR_MIPMAP_LINEAR);
				// The upload format follows BytesPerPixel, as in the unmipmapped branch below.
				int format = TexData.BytesPerPixel == 1 ? Tao.OpenGl.Gl.GL_LUMINANCE : TexData.BytesPerPixel == 2 ? Tao.OpenGl.Gl.GL_LUMINANCE_ALPHA : TexData.BytesPerPixel == 3 ? Tao.OpenGl.Gl.GL_RGB : Tao.OpenGl.Gl.GL_RGBA;
				Tao.OpenGl.Glu.gluBuild2DMipmaps(Tao.OpenGl.Gl.GL_TEXTURE_2D, format, (int)TexData.Width, (int)TexData.Height, format, Tao.OpenGl.Gl.GL_UNSIGNED_BYTE, TexData.BitmapData);
			} else {
				Tao.OpenGl.Gl.glTexParameteri(Tao.OpenGl.Gl.GL_TEXTURE_2D, Tao.OpenGl.Gl.GL_TEXTURE_MAG_FILTER, Tao.OpenGl.Gl.GL_LINEAR);
				Tao.OpenGl.Gl.glTexParameteri(Tao.OpenGl.Gl.GL_TEXTURE_2D, Tao.OpenGl.Gl.GL_TEXTURE_MIN_FILTER, Tao.OpenGl.Gl.GL_LINEAR);

				// The internal format is the component count 1 to 4 that matches BytesPerPixel;
				// any value other than 1, 2 or 3 is uploaded as four-byte RGBA.
				if (TexData.BytesPerPixel == 1) {
					Tao.OpenGl.Gl.glTexImage2D(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0, 1, (int)TexData.Width, (int)TexData.Height, 0, Tao.OpenGl.Gl.GL_LUMINANCE, Tao.OpenGl.Gl.GL_UNSIGNED_BYTE, TexData.BitmapData);
				} else if (TexData.BytesPerPixel == 2) {
					Tao.OpenGl.Gl.glTexImage2D(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0, 2, (int)TexData.Width, (int)TexData.Height, 0, Tao.OpenGl.Gl.GL_LUMINANCE_ALPHA, Tao.OpenGl.Gl.GL_UNSIGNED_BYTE, TexData.BitmapData);
				} else if (TexData.BytesPerPixel == 3) {
					Tao.OpenGl.Gl.glTexImage2D(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0, 3, (int)TexData.Width, (int)TexData.Height, 0, Tao.OpenGl.Gl.GL_RGB, Tao.OpenGl.Gl.GL_UNSIGNED_BYTE, TexData.BitmapData);
				} else {
					Tao.OpenGl.Gl.glTexImage2D(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0, 4, (int)TexData.Width, (int)TexData.Height, 0, Tao.OpenGl.Gl.GL_RGBA, Tao.OpenGl.Gl.GL_UNSIGNED_BYTE, TexData.BitmapData);
				}
			}
		}

		/// <summary>
		/// Binds the loaded texture that matches the key, falling back to the FindAlt replacement
		/// name. If neither is loaded, no bind call is made and the previous binding stays in
		/// effect. It never loads anything itself, so LoadBindTexture must run first.
		/// </summary>
		public void BindTexture(string sTex, TextureType bType = TextureType.ttNORMAL, Int16 DoorStyleIndex = -1, bool fBrickTile = false) {
			int iIndex = FindTextureIndex(sTex, bType, DoorStyleIndex, fBrickTile);
			if (iIndex == 0) {
				//Texture not found
				sTex = FindAlt(sTex, ref bType);
				iIndex = FindTextureIndex(sTex, bType, DoorStyleIndex, fBrickTile);
			}

			if (iIndex > 0) {
				Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, iIndex);
			}
		}

		/// <summary>
		/// An unpack alignment of 1 lets rows of any byte width upload without padding; for
		/// example, a three-byte-per-pixel image 5 pixels wide has 15-byte rows.
		/// </summary>
		public CTextureManager() {
			//pixel unpacking alignment
            Tao.OpenGl.Gl.glPixelStorei(Tao.OpenGl.Gl.GL_UNPACK_ALIGNMENT, 1);
		}

		/// <summary>
		/// Deletes every GL texture name generated so far in one call; the records in mTextures and
		/// the count are left as they are.
		/// </summary>
		public void Cleanup() {
			if (mTexCount > 0) {
				Tao.OpenGl.Gl.glDeleteTextures(mTexCount, mTexArray);
			}
		}

		/// <summary>
		/// Tries "\Styles\Bitmaps" + sTex + sExt first and, if that asset exists, sets FolderIndex
		/// to -1 for the caller. Otherwise a non-negative FolderIndex selects a style folder name
		/// from modMain.Def, and a negative one ends the search with an empty string.
		/// </summary>
		private string FindTextureFile(string sTex, string sExt, ref short FolderIndex) {
			string f;

			f = "\\Styles\\Bitmaps" + sTex + sExt;
			if (modMain.AssetExists(f)) {
				FolderIndex = -1;
				return f;
			}


			if (FolderIndex < 0) {
				return string.Empty;
			}

			f = "\\Styles\\" + modMain.Def[FolderIndex] + sTex + sExt;
			if (modMain.AssetExists(f)) {
				return f;
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns the GL texture name of the first record that matches the key, or 0 if none does.
		/// Names compare case-insensitively, and a record stored with folder index -1 matches any
		/// requested folder index.
		/// </summary>
		private int FindTextureIndex(string sTex, TextureType bType, short FolderIndex, bool fBrickTile=false) {

			int textureId = 0;

			for (int i = 0; i <= mTexCount - 1; i++) {
				if (string.Compare(mTextures[i].Name ?? string.Empty, sTex ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) == 0 & mTextures[i].Type == bType & mTextures[i].BrickTile==fBrickTile && mTextures[i].FolderIndex == -1 | mTextures[i].FolderIndex == FolderIndex) {
					textureId = mTexArray[i];
					break;
				}
			}

			return textureId;
		}

		/// <summary>
		/// Maps a few door texture names, compared case-insensitively, to a replacement name; mask
		/// textures and all other names get an empty string, meaning no replacement.
		/// </summary>
		private string FindAlt(string sTex, ref TextureType bType) {
			if (bType == TextureType.ttMASK) {
				return string.Empty;
			}

			switch ((sTex ?? string.Empty).ToLowerInvariant()) {
				case "\\sdoorg":
				case "\\sdoorm": {
					return "\\SDoor";
				}
				case "\\rdoorg":
				case "\\rdoorm":
				case "\\rdoormf": {
					return "\\RDoor";
				}
				case "\\doorm":
				case "\\doormu": {
					return "\\Door72N";
				}
				case "\\doormw": {
					return "\\Door72";
				}
				default: {
					return string.Empty;
				}
			}
		}
	}
}
