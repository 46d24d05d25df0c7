/*
 * Builds a cabinet face from a named definition. The constructor collects CItemDef parts: one part
 * for a fixed set of plain names, or else the parts listed under that name in the door style's
 * face text. BuildFace adds a plain filler block where needed, then each part builds itself within
 * the remaining height. The filler height depends on the face's appliance aperture, the
 * inset-frame setting and the room's top drawer height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace LORDETRA
{
	[OptionText]
	public class CFaceDef
	{
		private string mFaceName;

		private modUnit.TFinish mFinish;

		private bool InsetFrame;

		private Collection Items;

		internal CFaceDef(string name, short DoorStyleIndex, modUnit.TFinish Finish)
		{
			string SizeCode = "";
			// A trailing $ carries a two-character size code: "\AB12$" gives SizeCode "12" and
			// name "\AB".
			if (Operators.CompareString(Strings.Right(name, 1), "$", true) == 0)
			{
				SizeCode = Strings.Mid(name, checked(Strings.Len(name) - 2), 2);
				name = Strings.Left(name, checked(Strings.Len(name) - 3));
			}
			this.mFaceName = name;
			this.mFinish = Finish;
			this.InsetFrame = modMain.cMan.InsetFrame(DoorStyleIndex);
			this.Items = new Collection();
			if (Operators.CompareString(this.mFaceName, "\\Decor", true) != 0 && Operators.CompareString(this.mFaceName, "\\DecorR", true) != 0 && Operators.CompareString(this.mFaceName, "\\TGPanel", true) != 0 && Operators.CompareString(this.mFaceName, "\\Filler", true) != 0 && Operators.CompareString(this.mFaceName, "\\Plain", true) != 0 && Operators.CompareString(this.mFaceName, "\\300BWR", true) != 0 && Operators.CompareString(this.mFaceName, "\\Pilaster", true) != 0 && Operators.CompareString(this.mFaceName, "\\PilasterR", true) != 0 && Operators.CompareString(this.mFaceName, "\\Alcove", true) != 0 && Operators.CompareString(this.mFaceName, "\\MantleC", true) != 0 && Operators.CompareString(this.mFaceName, "\\MantleU", true) != 0 && Operators.CompareString(this.mFaceName, "\\MantleT", true) != 0)
			{
				StringReader sr = modMain.Def.SrFaces(DoorStyleIndex);
				checked
				{
					// Scans for a line equal to the name, ignoring case, followed by a part count;
					// each CItemDef reads its own lines from the same reader. If the name is
					// absent, Items stays empty and only a filler can be built.
					while (sr.Peek() != -1)
					{
						if (Operators.CompareString(sr.ReadLine(), this.mFaceName, true) == 0)
						{
							int iCount = Conversions.ToInteger(sr.ReadLine());
							for (int i = 0; i <= iCount - 1; i++)
							{
								this.Items.Add(new CItemDef(sr, SizeCode, this.mFaceName, DoorStyleIndex, Finish, i), null, null, null);
							}
							break;
						}
					}
					sr.Close();
					return;
				}
			}
			this.Items.Add(new CItemDef(this.mFaceName, DoorStyleIndex, Finish), null, null, null);
		}

		internal void BuildFace(modMain.Point3D[] bv, modMain.Point3D[] tv, bool fHand, bool ShowReflections)
		{
			// AddFiller changes Y values inside the caller's arrays, so the parts are then built
			// in the lowered slice.
			this.AddFiller(ref bv, ref tv);
			IEnumerator itemEnumerator = null;
			try
			{
				itemEnumerator = this.Items.GetEnumerator();
				while (itemEnumerator.MoveNext())
				{
					CItemDef Item = (CItemDef)itemEnumerator.Current;
					Item.BuildFace(bv, tv, fHand, ShowReflections);
				}
			}
			finally
			{
				if (itemEnumerator is IDisposable)
				{
					(itemEnumerator as IDisposable).Dispose();
				}
			}
		}

		private void SetSlice(ref modMain.Point3D[] bv, ref modMain.Point3D[] tv, int bot, int top)
		{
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

		private void AddFiller(ref modMain.Point3D[] bv, ref modMain.Point3D[] tv)
		{
			checked
			{
				// H and h0 are the rounded top and bottom heights. The filler takes the top dH
				// units, and the slice then shrinks to h0 .. H − dH.
				int H = (int)Math.Round((double)tv[1].Y);
				int h0 = (int)Math.Round((double)bv[1].Y);
				int dH = (int)Math.Round((double)this.FillerHeight(this.mFaceName, (float)(H - h0)));
				if (dH != 0)
				{
					this.SetSlice(ref bv, ref tv, H - dH, H);
					CFaceBuilder.AddObject(bv, tv, this.mFinish, "\\Plain");
					this.SetSlice(ref bv, ref tv, h0, H - dH);
				}
			}
		}

		private float FillerHeight(string FaceName, float H)
		{
			float result;
			if (this.ApertureHeight(FaceName) == 0f)
			{
				result = 0f;
			}
			else
			{
				float sH;
				if (this.InsetFrame)
				{
					sH = 550f;
				}
				else
				{
					sH = 720f - modMain.Room.TopDrawerHeight;
				}
				float dH = H - this.ApertureHeight(FaceName);
				// Take "\CMakerM" (aperture 450) with no inset frame and a top drawer height of
				// 140, so sH is 580. A span of 1100 gives dH 650 and a filler of 70; a span of
				// 1300 gives dH 850 and a filler of 130; a span of 1000 gives no filler.
				if (dH >= sH + 20f && dH <= 700f)
				{
					result = H - this.ApertureHeight(FaceName) - sH;
				}
				else if (dH >= 740f && dH <= 870f)
				{
					result = H - this.ApertureHeight(FaceName) - 720f;
				}
				else
				{
					result = 0f;
				}
			}
			return result;
		}

		private float ApertureHeight(string FaceName)
		{
			float result;
			// The six listed names return 450 and the two oven names return 600. Every other name
			// returns 0, which means no filler.
			if (Operators.CompareString(FaceName, "\\CMakerM", true) != 0 && Operators.CompareString(FaceName, "\\MWaveM", true) != 0 && Operators.CompareString(FaceName, "\\CMaker2DM", true) != 0 && Operators.CompareString(FaceName, "\\MWave2DM", true) != 0 && Operators.CompareString(FaceName, "\\CMaker3DM", true) != 0 && Operators.CompareString(FaceName, "\\MWave3DM", true) != 0)
			{
				if (Operators.CompareString(FaceName, "\\SOvenM", true) == 0 || Operators.CompareString(FaceName, "\\SOven2DM", true) == 0)
				{
					result = 600f;
				}
				else
				{
					result = 0f;
				}
			}
			else
			{
				result = 450f;
			}
			return result;
		}
	}
}
