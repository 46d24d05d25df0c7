/*
 * Turns vertex outlines into scene polygons. AddObject extrudes a bottom outline bv and a matching
 * top outline tv into top, bottom and side faces in modMain.Scene. BuildFrame calls it for the
 * stiles and rails of a 40-unit frame, and BuildFacia hands a named face to CFaceDef. bv and tv
 * need the same vertex count, since each is indexed by the other's bounds.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace LORDETRA
{
	[OptionText]
	internal class CFaceBuilder
	{
		internal void BuildFacia(modMain.Point3D[] bv, modMain.Point3D[] tv, string FaceName, short DoorStyleIndex, modUnit.TFinish Finish, bool fHand, bool ShowReflections = false)
		{
			// A trailing * flips the hand: "\X*" is built as "\X" with fHand inverted.
			if (Operators.CompareString(Strings.Right(FaceName, 1), "*", true) == 0)
			{
				FaceName = Strings.Left(FaceName, checked(Strings.Len(FaceName) - 1));
				fHand = !fHand;
			}
			CFaceDef fd = new CFaceDef(FaceName, DoorStyleIndex, Finish);
			fd.BuildFace(bv, tv, fHand, ShowReflections);
		}

		private void SetSlice(ref modMain.Point3D[] bv, ref modMain.Point3D[] tv, int bot, int top)
		{
			// Sets each bottom vertex to height bot and each top vertex to top; tv must be at
			// least as long as bv.
			int uBound = Information.UBound(bv, 1);
			checked
			{
				for (int i = 0; i <= uBound; i++)
				{
					bv[i].Y = (float)bot;
					tv[i].Y = (float)top;
				}
			}
		}

		internal void BuildFrame(modMain.Point3D[] bv, modMain.Point3D[] tv, bool fTop, modUnit.TFinish f)
		{
			float Hypot = modFunctions.Distance2D(bv[0], bv[3]);
			float FrameWidth = 40f;
			modMain.Point3D[] nbv = new modMain.Point3D[4];
			modMain.Point3D[] ntv = new modMain.Point3D[4];
			// dX and dZ form a 40-unit step from bv[0] toward bv[3]. If bv[3] is 500 units along X
			// from bv[0], dX is 40 and dZ is 0.
			float dX = (bv[3].X - bv[0].X) * FrameWidth / Hypot;
			float dZ = (bv[3].Z - bv[0].Z) * FrameWidth / Hypot;
			nbv[0] = bv[0];
			nbv[1] = bv[1];
			nbv[2].X = bv[1].X + dX;
			nbv[2].Z = bv[1].Z + dZ;
			nbv[2].Y = bv[1].Y + FrameWidth;
			nbv[3].X = bv[0].X + dX;
			nbv[3].Z = bv[0].Z + dZ;
			nbv[3].Y = bv[0].Y + FrameWidth;
			ntv[0] = tv[0];
			ntv[1] = tv[1];
			ntv[2] = nbv[2];
			ntv[3] = nbv[3];
			if (fTop)
			{
				ntv[2].Y = tv[0].Y - FrameWidth;
				ntv[3].Y = tv[0].Y - FrameWidth;
			}
			else
			{
				ntv[2].Y = tv[0].Y;
				ntv[3].Y = tv[0].Y;
			}
			// Builds the stile on edge 0–1, then the opposite stile on edge 2–3. With fTop, both
			// stop 40 below the top to leave room for the top rail.
			AddObject(nbv, ntv, f, "\\FrameV");
			nbv[0].X = bv[3].X - dX;
			nbv[0].Z = bv[3].Z - dZ;
			nbv[0].Y = bv[0].Y + FrameWidth;
			nbv[1].X = bv[2].X - dX;
			nbv[1].Z = bv[2].Z - dZ;
			nbv[1].Y = bv[0].Y + FrameWidth;
			nbv[2] = bv[2];
			nbv[3] = bv[3];
			ntv[0] = nbv[0];
			ntv[2] = tv[2];
			ntv[1] = nbv[1];
			ntv[3] = tv[3];
			if (fTop)
			{
				ntv[0].Y = tv[0].Y - FrameWidth;
				ntv[1].Y = tv[0].Y - FrameWidth;
			}
			else
			{
				ntv[0].Y = tv[0].Y;
				ntv[1].Y = tv[0].Y;
			}
			AddObject(nbv, ntv, f, "\\FrameV");
			nbv[0] = bv[0];
			nbv[1] = bv[1];
			nbv[2] = bv[2];
			nbv[3] = bv[3];
			ntv[0].X = tv[0].X + dX;
			ntv[0].Z = tv[0].Z + dZ;
			ntv[1].X = tv[1].X + dX;
			ntv[1].Z = tv[1].Z + dZ;
			ntv[2].X = tv[2].X - dX;
			ntv[2].Z = tv[2].Z - dZ;
			ntv[3].X = tv[3].X - dX;
			ntv[3].Z = tv[3].Z - dZ;
			ntv[0].Y = bv[0].Y + FrameWidth;
			ntv[1].Y = bv[0].Y + FrameWidth;
			ntv[2].Y = bv[0].Y + FrameWidth;
			ntv[3].Y = bv[0].Y + FrameWidth;
			// Bottom rail: the full outline rising to 40 above bv[0].Y, with its top edge inset by
			// dX and dZ at each end.
			AddObject(nbv, ntv, f, "\\FrameH");
			if (fTop)
			{
				ntv[0] = tv[0];
				ntv[1] = tv[1];
				ntv[2] = tv[2];
				ntv[3] = tv[3];
				nbv[0].X = bv[0].X + dX;
				nbv[0].Z = bv[0].Z + dZ;
				nbv[1].X = bv[1].X + dX;
				nbv[1].Z = bv[1].Z + dZ;
				nbv[2].X = bv[2].X - dX;
				nbv[2].Z = bv[2].Z - dZ;
				nbv[3].X = bv[3].X - dX;
				nbv[3].Z = bv[3].Z - dZ;
				nbv[0].Y = tv[0].Y - FrameWidth;
				nbv[1].Y = tv[0].Y - FrameWidth;
				nbv[2].Y = tv[0].Y - FrameWidth;
				nbv[3].Y = tv[0].Y - FrameWidth;
				AddObject(nbv, ntv, f, "\\FrameH");
			}
		}

		internal static void AddObject(modMain.Point3D[] bv, modMain.Point3D[] tv, modUnit.TFinish f, string FrontGraphic)
		{
			// n is the last index, so a four-vertex outline gives n=3 and side faces on edges 0–1,
			// 1–2, 2–3 and 3–0.
			int n = Information.UBound(tv, 1);
			CPolygon face = new CPolygon();
			face.Direction = 1;
			checked
			{
				for (int i = 0; i <= n; i++)
				{
					face.AddPointV(tv[i]);
				}
			}
			face.SetFinish(f, false, false);
			modMain.Scene.AddFace(face, true);
			face = new CPolygon();
			checked
			{
				// The bottom is added in reverse vertex order with Direction -1, so it faces
				// opposite to the top.
				for (int i = n; i >= 0; i--)
				{
					face.AddPointV(bv[i]);
				}
			}
			face.SetFinish(f, false, false);
			face.Direction = -1;
			modMain.Scene.AddFace(face, true);
			checked
			{
				for (int i = 0; i <= n; i++)
				{
					int next;
					if (i == n)
					{
						next = 0;
					}
					else
					{
						next = i + 1;
					}
					face = new CPolygon(bv[i], bv[next], tv[next], tv[i]);
					// Only the side on edge 1–2 gets FrontGraphic and a textured finish. A Rotated
					// value of 2 adds the texture-rotation flag to every side.
					if (i == 1)
					{
						face.Graphic = FrontGraphic;
						face.SetFinish(f, true, false);
						face.Flags = 132;
					}
					else
					{
						face.SetFinish(f, false, false);
					}
					if (f.Rotated == 2)
					{
						face.Flags = (short)((int)face.Flags | modMain.pfROTATE_TEXTURE);
					}
					modMain.Scene.AddFace(face, true);
				}
			}
		}
	}
}
