using System;
using System.Drawing;
using System.IO;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;

namespace LORDETRA
{
	[global::Microsoft.VisualBasic.CompilerServices.OptionText]
	public class CItemDef
	{
		private string Graphic;

		private string mFaceName;

		private modUnit.TFinish mFinish;

		private short mDoorStyleIndex;

		private string L;

		private string T;

		private string W;

		private string H;

		private int NumHandles;

		private CItemDef.HandleDef[] HandlesA;

		private int Flags;

		private bool mfNarrow;

		private bool mfTall;

		private bool mfShort;

		/// <summary>
		/// Vertical handle offset indexed by handle type (0 to 6). Added to the handle Y for
		/// bottom-aligned handles and subtracted for top-aligned ones, so type 4 moves 112 and type
		/// 5 moves 130.
		/// </summary>
		private float[] VADJ = new float[] { 0f, 0f, 75f, 75f, 112f, 130f, 0f };

		private const int tfVERTICALSTRIP = 1;

		private const int tfOUTER3DOOR = 2;

		private const int numHANDLETYPES = 5;

		/// <summary>
		/// Reads, in order, a graphic line, a "L,T,W,H" line, a handle count line, then one "flag L
		/// T Az" line per handle. A flag of 1 marks a drawer handle. A missing line or field
		/// throws, because the split results are indexed directly.
		/// </summary>
		internal CItemDef(StringReader sr, string Suffix, string FaceName, short DoorStyleIndex, modUnit.TFinish Finish, int index)
		{
			this.Graphic = sr.ReadLine();
			this.mFinish = Finish;
			this.mDoorStyleIndex = DoorStyleIndex;
			this.mFaceName = FaceName;
			string[] array = Strings.Split(sr.ReadLine(), ",", 4, CompareMethod.Text);
			this.L = array[0];
			this.T = array[1];
			this.W = array[2];
			this.H = array[3];
			this.NumHandles = Conversions.ToInteger(sr.ReadLine());
			// The array is sized NumHandles - 1 + 1, i.e. NumHandles. A count of 0 gives an empty
			// array and skips the loop.
			this.HandlesA = new CItemDef.HandleDef[this.NumHandles - 1 + 1];
			int num = 0;
			int num2 = this.NumHandles - 1;
			for (int i = num; i <= num2; i++)
			{
				array = Strings.Split(sr.ReadLine(), " ", 4, CompareMethod.Text);
				bool drawerHandle = Conversions.ToInteger(array[0]) == 1;
				this.HandlesA[i].DrawerHandle = drawerHandle;
				this.HandlesA[i].L = array[1];
				this.HandlesA[i].T = array[2];
				this.HandlesA[i].Az = Conversions.ToSingle(array[3]);
			}
		}

		/// <summary>
		/// Builds a full-size item with no handles: L=0 and T=0 start at the origin, and W=1 and
		/// H=1 span the whole unit. BuildItem therefore always takes the BuildOtherItem path.
		/// </summary>
		internal CItemDef(string G1, short DoorStyleIndex, modUnit.TFinish Finish)
		{
			this.Graphic = G1;
			this.mFinish = Finish;
			this.mDoorStyleIndex = DoorStyleIndex;
			this.L = "0";
			this.T = "0";
			this.W = "1";
			this.H = "1";
			this.NumHandles = 0;
		}

		/// <summary>
		/// Maps the unit outline (bv at the bottom, tv at the top, same point count) onto this
		/// item's sub-rectangle. Index 0 and the last index are the back corners, and 1..n-1 are
		/// the front run. L and W are fractions along the run, and T and H come from GetDim as
		/// distances down from the top.
		/// </summary>
		internal void BuildFace(modMain.Point3D[] bv, modMain.Point3D[] tv, bool fHand, bool ShowReflections)
		{
			int num = Information.UBound(bv, 1);
			modMain.Point3D[] array = new modMain.Point3D[num + 1];
			modMain.Point3D[] array2 = new modMain.Point3D[num + 1];
			int num2 = num - 1;
			for (int i = 1; i <= num2; i++)
			{
				if (i == 1)
				{
					// The first front point moves L of the way along the run. With L=0.5 on a run
					// from X=0 to X=600, X becomes 300.
					array[1].X = bv[1].X + (float)Conversion.Val(this.L) * (bv[num - 1].X - bv[1].X);
					array[1].Z = bv[1].Z + (float)Conversion.Val(this.L) * (bv[num - 1].Z - bv[1].Z);
				}
				else
				{
					// Each later point is offset from the shifted start by W times its own
					// distance from bv[1]. It is not offset from its own original position, so W
					// scales the item's width.
					array[i].X = array[1].X + (float)Conversion.Val(this.W) * (bv[i].X - bv[1].X);
					array[i].Z = array[1].Z + (float)Conversion.Val(this.W) * (bv[i].Z - bv[1].Z);
				}
				// The top edge sits T below the unit top, and the bottom edge sits H below that
				// new top edge. The item's height is therefore H, not H minus T.
				array2[i].Y = tv[i].Y - this.GetDim(tv[i].Y - bv[i].Y, this.T);
				array[i].Y = array2[i].Y - this.GetDim(tv[i].Y - bv[i].Y, this.H);
				array2[i].X = array[i].X;
				array2[i].Z = array[i].Z;
			}
			// The back corners are interpolated between bv[0] and bv[num] rather than along the
			// front run, so the item keeps the unit's depth.
			array[0].X = bv[0].X + (float)Conversion.Val(this.L) * (bv[num].X - bv[0].X);
			array[0].Y = array[1].Y;
			array[0].Z = bv[0].Z + (float)Conversion.Val(this.L) * (bv[num].Z - bv[0].Z);
			array[num].X = array[0].X + (float)Conversion.Val(this.W) * (bv[num].X - bv[0].X);
			array[num].Y = array[1].Y;
			array[num].Z = array[0].Z + (float)Conversion.Val(this.W) * (bv[num].Z - bv[0].Z);
			// The back corners are copied from the bottom first and then given the top Y of their
			// neighbouring front points. This keeps the sides vertical.
			array2[num] = array[num];
			array2[num].Y = array2[num - 1].Y;
			array2[0] = array[0];
			array2[0].Y = array2[1].Y;
			this.BuildItem(array, array2, fHand, ShowReflections);
		}

		private void BuildItem(modMain.Point3D[] bv, modMain.Point3D[] tv, bool fHand, bool ShowReflections)
		{
			// Skips items of zero or negative height, for example when T plus H exceeds the unit
			// height.
			if ((double)bv[0].Y >= (double)tv[0].Y)
			{
				return;
			}
			if (this.NumHandles > 0)
			{
				this.BuildHandleItem(bv, tv, fHand, ShowReflections);
				return;
			}
			this.BuildOtherItem(bv, tv, ShowReflections);
		}

		private void BuildHandleItem(modMain.Point3D[] bv, modMain.Point3D[] tv, bool fHand, bool ShowReflections)
		{
			this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, this.Graphic), false, true, ShowReflections);
			// The WC drawer and the aluminium door fronts get their own handle calls below,
			// whatever the handle index.
			bool flag = Operators.CompareString(this.Graphic, "\\DrawerWC", true) == 0;
			bool flag2 = Operators.CompareString(this.Graphic, "\\alDoor", true) == 0 || Operators.CompareString(this.Graphic, "\\alBDoor", true) == 0;
			int num = Information.UBound(bv, 1) - 1;
			// Index of the front edge segment that handles are placed on: the middle segment of
			// the front run, num2 to num2+1.
			int num2 = (int)Math.Round(Math.Floor((double)Information.UBound(bv, 1) / 2.0));
			int num3 = 0;
			int num4 = this.NumHandles - 1;
			for (int i = num3; i <= num4; i++)
			{
				int num5 = i;
				int num6 = Conversions.ToInteger(Interaction.IIf(this.HandlesA[num5].DrawerHandle, modMain.cMan.DrawerHandleIndex, modMain.cMan.DoorHandleIndex));
				// Handle type 5 falls back to type 4 when it would not fit. That happens for a
				// vertical handle (Az 90) on a front narrower than 400, or a horizontal one (Az 0)
				// on a front shorter than 400.
				if (num6 == 5 && (double)this.HandlesA[num5].Az == 90.0 && (double)modFunctions.Distance2D(bv[num], bv[1]) < 400.0)
				{
					num6 = 4;
				}
				if (num6 == 5 && (double)this.HandlesA[num5].Az == 0.0 && Math.Abs(tv[0].Y - bv[0].Y) < 400f)
				{
					num6 = 4;
				}
				// Resolves the handle's L/T codes into fractions L1/T1 and an alignment. The
				// result depends on mfNarrow, mfTall and mfShort, which were set by the GetGraphic
				// call above.
				this.GetPos(ref this.HandlesA[i], num6);
				float num7 = this.HandlesA[num5].L1;
				if (fHand)
				{
					// Mirrors the horizontal position for opposite-handed units. For example, 0.08
					// becomes 0.92.
					num7 = 1f - num7;
				}
				modMain.Point3D point3D = default(modMain.Point3D);
				point3D.X = bv[num2].X + (bv[num2 + 1].X - bv[num2].X) * num7;
				point3D.Z = bv[num2].Z + (bv[num2 + 1].Z - bv[num2].Z) * num7;
				// T1 is a fraction measured down from the top edge. T1=0.25 on a 720-high front
				// puts the handle 180 below the top.
				point3D.Y = tv[1].Y - this.HandlesA[num5].T1 * (tv[num].Y - bv[1].Y);
				if (this.HandlesA[num5].Align == CItemDef.HAlign.Bottom)
				{
					point3D.Y += this.VADJ[num6];
				}
				if (this.HandlesA[num5].Align == CItemDef.HAlign.Top)
				{
					point3D.Y -= this.VADJ[num6];
				}
				// Converts the FindAngle result from radians to degrees (57.2958 per radian) to
				// get the front's facing.
				float az = (float)(57.29577951308238 * modFunctions.FindAngle(bv[num].X, bv[num].Z, bv[1].X, bv[1].Z));
				if (flag)
				{
					modMain.Scene.AddWCHandle(point3D.X, point3D.Y, point3D.Z, az);
				}
				else if (flag2)
				{
					modMain.Scene.AddHandle(point3D.X, point3D.Y, point3D.Z, az, 0f, false, true, false);
				}
				else if (num6 == 4)
				{
					modMain.Scene.AddHandle(point3D.X, point3D.Y, point3D.Z, az, this.HandlesA[num5].Az, this.HandlesA[num5].DrawerHandle, true, true);
				}
				else
				{
					modMain.Scene.AddHandle(point3D.X, point3D.Y, point3D.Z, az, this.HandlesA[num5].Az, this.HandlesA[num5].DrawerHandle, false, false);
				}
			}
		}

		/// <summary>
		/// Splits the front into a 40-unit handle strip and the door panel below or above it. When
		/// T1 is under 0.6 the handle sits near the top, so the strip goes at the top. Otherwise
		/// the strip goes at the bottom.
		/// </summary>
		private void BuildStripItem(modMain.Point3D[] bv, modMain.Point3D[] tv, bool ShowReflections)
		{
			int num = (int)Math.Round((double)tv[0].Y);
			int num2 = (int)Math.Round((double)bv[0].Y);
			this.GetPos(ref this.HandlesA[0], 0);
			if ((double)this.HandlesA[0].T1 < 0.6)
			{
				// SetSlice overwrites the Y of the caller's arrays in place. Each slice is drawn
				// before the next SetSlice changes them.
				this.SetSlice(ref bv, ref tv, num - 40, num);
				this.AddObject(bv, tv, modMain.colType.colUHANDLE, "\\StripT", false, false, false);
				this.SetSlice(ref bv, ref tv, num2, num - 40);
				this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, this.Graphic), false, false, ShowReflections);
				return;
			}
			this.SetSlice(ref bv, ref tv, num2, num2 + 40);
			this.AddObject(bv, tv, modMain.colType.colUHANDLE, "\\StripB", false, false, false);
			this.SetSlice(ref bv, ref tv, num2 + 40, num);
			this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, this.Graphic), false, false, ShowReflections);
		}

		private void BuildOtherItem(modMain.Point3D[] bv, modMain.Point3D[] tv, bool ShowReflections)
		{
			string graphic = this.Graphic;
			if (Operators.CompareString(graphic, "\\Plain", true) == 0)
			{
				// Plain panels shorter than 300 rotate their texture.
				this.AddObject(bv, tv, modMain.colType.colUDOOR, this.Graphic, (double)modFunctions.Distance3D(bv[0], tv[0]) < 300.0, false, ShowReflections);
				return;
			}
			if (Operators.CompareString(graphic, "\\Decor", true) == 0)
			{
				this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, "\\Door"), false, false, ShowReflections);
				return;
			}
			if (Operators.CompareString(graphic, "\\TGPanel", true) == 0)
			{
				this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, "\\tgDoor"), false, false, ShowReflections);
				return;
			}
			if (Operators.CompareString(graphic, "\\DecorR", true) == 0)
			{
				// For \DecorR, ShowReflections is passed as the RotateTexture argument, and
				// ShowReflections itself is passed as false.
				this.AddObject(bv, tv, modMain.colType.colUDOOR, "\\RDoor", ShowReflections, false, false);
				return;
			}
			// Appliance fronts are replaced by a 3D model sized to the item, not drawn as a
			// textured face.
			if (Operators.CompareString(graphic, "\\SOven", true) == 0 || Operators.CompareString(graphic, "\\DOven", true) == 0 || Operators.CompareString(graphic, "\\MWave", true) == 0 || Operators.CompareString(graphic, "\\CMaker", true) == 0 || Operators.CompareString(graphic, "\\BDishW", true) == 0)
			{
				this.AddModel(bv, tv, this.Graphic);
				return;
			}
			this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, this.Graphic), false, false, ShowReflections);
		}

		private bool AddRobeHandle(modMain.Point3D[] bv, modMain.Point3D[] tv, bool fHand)
		{
			bool flag2 = false;
			float num;
			// Only the first 6 characters are compared, so every graphic starting with \RDoor or
			// \SDoor matches.
			string a = Strings.Left(this.Graphic, 6);
			// Room flag 64 switches to a centred vertical handle (position 0.5, angle 90) at a
			// different height.
			bool flag3 = (modMain.Room.Flags & 64) > 0;
			string b = a;
			float num2;
			if (Operators.CompareString(b, "\\RDoor", true) == 0)
			{
				flag2 = true;
				if (flag3)
				{
					num2 = 0.645f;
				}
				else
				{
					num2 = 0.5f;
				}
			}
			else
			{
				if (Operators.CompareString(b, "\\SDoor", true) != 0)
				{
					// Returns false, and adds nothing, when the graphic is not a robe door.
					return flag2;
				}
				flag2 = true;
				if (flag3)
				{
					num2 = 0.967f;
				}
				else
				{
					num2 = 0.75f;
				}
			}
			float num3;
			if (flag3)
			{
				num3 = 0.5f;
				num = 90f;
			}
			else
			{
				if (Operators.CompareString(this.HandlesA[0].L, "L", true) == 0)
				{
					num3 = 0.08f;
				}
				else
				{
					num3 = 0.92f;
				}
				if (fHand)
				{
					num3 = 1f - num3;
				}
				num = 0f;
			}
			modMain.Point3D point3D = default(modMain.Point3D);
			point3D.X = bv[1].X + (bv[2].X - bv[1].X) * num3;
			point3D.Z = bv[1].Z + (bv[2].Z - bv[1].Z) * num3;
			point3D.Y = tv[1].Y - num2 * (tv[2].Y - bv[1].Y);
			float az = (float)(57.29577951308238 * modFunctions.FindAngle(bv[2].X, bv[2].Z, bv[1].X, bv[1].Z));
			modMain.Scene.AddHandle(point3D.X, point3D.Y, point3D.Z, az, num, false, false, false);
			return flag2;
		}

		private bool AddBridgingUnitHandle(modMain.Point3D[] bv, modMain.Point3D[] tv, bool fHand)
		{
			bool flag = false;
			// Only fronts whose first handle has T code "B" get a handle here. For the rest, false
			// is returned and nothing is added.
			if (Operators.CompareString(this.HandlesA[0].T, "B", true) != 0)
			{
				return flag;
			}
			flag = true;
			float num;
			if (Operators.CompareString(this.HandlesA[0].L, "L", true) == 0)
			{
				num = 0.08f;
			}
			else
			{
				num = 0.92f;
			}
			if (fHand)
			{
				num = 1f - num;
			}
			float num2;
			float num3;
			int num4 = 0;
			// Room flag 256 takes priority over flag 128. When neither is set, the height comes
			// from the handle table through GetPos.
			if ((modMain.Room.Flags & 256) > 0)
			{
				num2 = 0.5f;
				num3 = 0f;
			}
			else if ((modMain.Room.Flags & 128) > 0)
			{
				num2 = 0.92f;
				num = 0.5f;
				num3 = 90f;
			}
			else
			{
				num4 = Conversions.ToInteger(Interaction.IIf(this.HandlesA[0].DrawerHandle, modMain.cMan.DrawerHandleIndex, modMain.cMan.DoorHandleIndex));
				this.GetPos(ref this.HandlesA[0], num4);
				num2 = this.HandlesA[0].T1;
				num3 = 0f;
			}
			modMain.Point3D point3D = default(modMain.Point3D);
			point3D.X = bv[1].X + (bv[2].X - bv[1].X) * num;
			point3D.Z = bv[1].Z + (bv[2].Z - bv[1].Z) * num;
			point3D.Y = tv[1].Y - num2 * (tv[2].Y - bv[1].Y);
			if (this.HandlesA[0].Align == CItemDef.HAlign.Bottom)
			{
				// num4 stays 0 unless the table path ran. VADJ[0] is 0, so the flag cases get no
				// offset.
				point3D.Y += this.VADJ[num4];
			}
			if (this.HandlesA[0].Align == CItemDef.HAlign.Top)
			{
				point3D.Y -= this.VADJ[num4];
			}
			float az = (float)(57.29577951308238 * modFunctions.FindAngle(bv[2].X, bv[2].Z, bv[1].X, bv[1].Z));
			modMain.Scene.AddHandle(point3D.X, point3D.Y, point3D.Z, az, num3, false, false, false);
			return flag;
		}

		private void AddModel(modMain.Point3D[] bv, modMain.Point3D[] tv, string ModelName)
		{
			// The dimensions are rounded to short, so values above 32767 would overflow the cast.
			short Width = (short)Math.Round((double)modFunctions.Distance2D(bv[1], bv[2]));
			short Depth = (short)Math.Round((double)modFunctions.Distance2D(bv[0], bv[1]));
			short Height = (short)Math.Round((double)(tv[0].Y - bv[0].Y));
			float MidX = bv[0].X + (bv[2].X - bv[0].X) * 0.5f;
			float MidZ = bv[0].Z + (bv[2].Z - bv[0].Z) * 0.5f;
			short BottomY = (short)Math.Round((double)bv[0].Y);
			// Radians are converted to degrees with a literal pi.
			double Orientation = 180.0 * modFunctions.FindAngle(bv[2].X, bv[2].Z, bv[1].X, bv[1].Z) / 3.14159265358979;
			CModel cModel = new CModel();
			cModel.CreateAsSubModel(ModelName, Width, Depth, Height, MidX, MidZ, BottomY, Orientation, -1L);
		}

		/// <summary>
		/// Chooses a size-specific graphic from the item's height (num, back corner bottom to top)
		/// and its front width (num2). It also sets mfNarrow and mfTall, which later steer GetPos's
		/// column choice. These flags are never cleared here.
		/// </summary>
		private string GetGraphic(modMain.Point3D[] bv, modMain.Point3D[] tv, string Graphic)
		{
			string text = Graphic;
			int num = (int)Math.Round((double)modFunctions.Distance3D(bv[0], tv[0]));
			int num2 = (int)Math.Round((double)modFunctions.Distance3D(bv[1], bv[Information.UBound(bv, 1) - 1]));
			string graphic = Graphic;
			if (Operators.CompareString(graphic, "\\gDoor", true) == 0)
			{
				text = "\\gDoorN";
				this.mfNarrow = true;
				return text;
			}
			if (Operators.CompareString(graphic, "\\Door", true) == 0)
			{
				// Heights of 900 and above use the tall door graphic and the tall handle column.
				if (num < 900)
				{
					text = "\\Door72N";
				}
				else
				{
					text = "\\Door144N";
					this.mfTall = true;
				}
				this.mfNarrow = true;
				return text;
			}
			if (Operators.CompareString(graphic, "\\DoorW", true) == 0)
			{
				text = "\\Door72";
				return text;
			}
			if (Operators.CompareString(graphic, "\\DoorM", true) == 0)
			{
				// A mirror door wider than it is tall uses the wide variant.
				if (num2 > num)
				{
					text = "\\DoorMW";
				}
				return text;
			}
			if (Operators.CompareString(graphic, "\\Drawer", true) == 0)
			{
				// Drawers under 200 high use the 17 variant, and taller ones use the 20 variant.
				if (num < 200)
				{
					text = "\\Drawer17N";
				}
				else
				{
					text = "\\Drawer20N";
				}
				return text;
			}
			if (Operators.CompareString(graphic, "\\DrawerW", true) == 0 || Operators.CompareString(graphic, "\\DrawerWC", true) == 0)
			{
				if (num < 200)
				{
					text = "\\Drawer17";
				}
				else
				{
					text = "\\Drawer20";
				}
				return text;
			}
			if (Operators.CompareString(graphic, "\\DrawerV", true) == 0)
			{
				if (num < 200)
				{
					text = "\\Drawer17V";
				}
				else
				{
					text = "\\Drawer20V";
				}
				return text;
			}
			return text;
		}

		/// <summary>
		/// Emits the top cap, the bottom cap and one quad per outline edge. Only the front-run
		/// edges (0 &lt; j &lt; num-1) receive the front graphic. The back and side edges get the
		/// plain finish.
		/// </summary>
		internal void AddObject(modMain.Point3D[] bv, modMain.Point3D[] tv, modMain.colType iCol, string FrontGraphic, bool RotateTexture = false, bool ShowHandleShadows = false, bool ShowReflections = false)
		{
			int num = Information.UBound(tv, 1);
			string frontGraphic = FrontGraphic;
			// Some graphics force a material colour whatever iCol was passed in. Only colUDOOR
			// uses the item's own finish.
			if (Operators.CompareString(frontGraphic, "\\gDoorU", true) == 0)
			{
				iCol = modMain.colType.colGLASS;
			}
			else if (Operators.CompareString(frontGraphic, "\\DoorMU", true) == 0)
			{
				iCol = modMain.colType.colSTEEL;
			}
			else if (Operators.CompareString(frontGraphic, "\\alDoor", true) == 0 || Operators.CompareString(frontGraphic, "\\alDoor36", true) == 0 || Operators.CompareString(frontGraphic, "\\alBDoor", true) == 0 || Operators.CompareString(frontGraphic, "\\alBDoor36", true) == 0)
			{
				iCol = modMain.colType.colSTEEL;
			}
			modUnit.TFinish finish;
			if (iCol == modMain.colType.colUDOOR)
			{
				finish = this.mFinish;
			}
			else
			{
				finish = modMain.cMan.get_Finish(iCol);
			}
			float[] array = new float[1];
			// For multi-segment fronts (more than 4 points), computes each front point's
			// cumulative share of the run length. These shares let one graphic span all segments.
			// For example, segments of 300 and 100 give breakpoints 0, 0.75 and 1.
			if (num > 3)
			{
				float num2 = default(float);
				int num3 = num - 2;
				for (int i = 1; i <= num3; i++)
				{
					num2 += modFunctions.Distance2D(bv[i], bv[i + 1]);
				}
				array = new float[num - 1 + 1];
				array[1] = 0f;
				int num4 = 1;
				int num5 = num - 2;
				for (int j = num4; j <= num5; j++)
				{
					array[j + 1] = array[j] + modFunctions.Distance2D(bv[j], bv[j + 1]) / num2;
				}
				array[num - 1] = 1f;
			}
			CPolygon cPolygon = new CPolygon();
			cPolygon.Direction = 1;
			cPolygon.SetFinish(finish, true, true);
			cPolygon.Flags |= 4;
			if (finish.Rotated == 2 || RotateTexture)
			{
				cPolygon.Flags |= 32;
			}
			int num6 = 0;
			int num7 = num;
			for (int j = num6; j <= num7; j++)
			{
				cPolygon.AddPointV(tv[j]);
			}
			modMain.Scene.AddFace(cPolygon, true);
			cPolygon = null;
			cPolygon = new CPolygon();
			// The bottom cap is added in reverse point order with Direction -1, so it faces the
			// opposite way to the top.
			cPolygon.Direction = -1;
			cPolygon.SetFinish(finish, true, true);
			cPolygon.Flags |= 4;
			if (finish.Rotated == 2 || RotateTexture)
			{
				cPolygon.Flags |= 32;
			}
			for (int j = num; j >= 0; j += -1)
			{
				cPolygon.AddPointV(bv[j]);
			}
			modMain.Scene.AddFace(cPolygon, true);
			cPolygon = null;
			int num8 = 0;
			int num9 = num;
			for (int j = num8; j <= num9; j++)
			{
				int num10 = 0;
				if (j != num)
				{
					// The last edge wraps back to point 0 to close the outline.
					num10 = j + 1;
				}
				cPolygon = new CPolygon(bv[j], bv[num10], tv[num10], tv[j]);
				bool flag = j > 0 && j < num - 1;
				if (flag)
				{
					cPolygon.Graphic = FrontGraphic;
					if (num > 3)
					{
						cPolygon.SetSegment(array[j], array[num10]);
					}
					string frontGraphic2 = FrontGraphic;
					if (Operators.CompareString(frontGraphic2, "", true) == 0)
					{
						cPolygon.SetFinish(finish, true, !ShowReflections);
						cPolygon.Flags |= 8;
					}
					else if (Operators.CompareString(frontGraphic2, "\\gDoorU", true) == 0)
					{
						cPolygon.SetFinish(finish, false, !ShowReflections);
						cPolygon.Flags |= 2048;
					}
					else if (Operators.CompareString(frontGraphic2, "\\gDoor", true) == 0 || Operators.CompareString(frontGraphic2, "\\gBDoor", true) == 0 || Operators.CompareString(frontGraphic2, "\\gDoorN", true) == 0 || Operators.CompareString(frontGraphic2, "\\gBDoorN", true) == 0 || Operators.CompareString(frontGraphic2, "\\gDoor36", true) == 0 || Operators.CompareString(frontGraphic2, "\\gBDoor36", true) == 0 || Operators.CompareString(frontGraphic2, "\\gDoorT", true) == 0 || Operators.CompareString(frontGraphic2, "\\gDoor2", true) == 0 || Operators.CompareString(frontGraphic2, "\\gDoor2N", true) == 0 || Operators.CompareString(frontGraphic2, "\\Dresser1D", true) == 0 || Operators.CompareString(frontGraphic2, "\\Dresser2D", true) == 0 || Operators.CompareString(frontGraphic2, "\\alDoor", true) == 0 || Operators.CompareString(frontGraphic2, "\\alDoor36", true) == 0 || Operators.CompareString(frontGraphic2, "\\alBDoor", true) == 0 || Operators.CompareString(frontGraphic2, "\\alBDoor36", true) == 0 || Operators.CompareString(frontGraphic2, "\\RDoorG", true) == 0 || Operators.CompareString(frontGraphic2, "\\RDoorG8", true) == 0 || Operators.CompareString(frontGraphic2, "\\SDoorG", true) == 0 || Operators.CompareString(frontGraphic2, "\\SDoorG8", true) == 0)
					{
						cPolygon.SetFinish(finish, true, !ShowReflections);
						cPolygon.Flags |= 8;
						cPolygon.Flags |= 128;
						cPolygon.Flags |= 64;
						cPolygon.Flags |= 2048;
					}
					else if (Operators.CompareString(frontGraphic2, "\\Alcove", true) == 0 || Operators.CompareString(frontGraphic2, "\\300BWR", true) == 0)
					{
						cPolygon.SetFinish(finish, true, !ShowReflections);
						cPolygon.Flags |= 8;
						cPolygon.Flags |= 128;
						cPolygon.Flags |= 64;
					}
					else if (Operators.CompareString(frontGraphic2, "\\RDoorM", true) == 0 || Operators.CompareString(frontGraphic2, "\\SDoorM", true) == 0 || Operators.CompareString(frontGraphic2, "\\RDoorMF", true) == 0 || Operators.CompareString(frontGraphic2, "\\DoorM", true) == 0 || Operators.CompareString(frontGraphic2, "\\DoorMU", true) == 0 || Operators.CompareString(frontGraphic2, "\\DoorMW", true) == 0)
					{
						cPolygon.SetFinish(finish, true, !ShowReflections);
						cPolygon.Flags |= 8;
						cPolygon.Flags |= 128;
						cPolygon.Flags |= 64;
						cPolygon.Flags |= 1024;
					}
					else if (Operators.CompareString(frontGraphic2, "\\Mirror", true) == 0)
					{
						cPolygon.Color = ColorTranslator.ToOle(Color.White);
						cPolygon.Flags |= 1024;
						cPolygon.Flags |= 512;
					}
					else
					{
						cPolygon.SetFinish(finish, true, !ShowReflections);
						cPolygon.Flags |= 4;
						cPolygon.Flags |= 128;
					}
				}
				else
				{
					cPolygon.Flags |= 4;
					cPolygon.SetFinish(finish, true, true);
				}
				if (finish.Rotated == 2 || RotateTexture)
				{
					cPolygon.Flags |= 32;
				}
				// Only faces flagged with 128 pick up the door style index.
				if ((cPolygon.Flags & 128) > 0)
				{
					cPolygon.DoorStyleIndex = this.mDoorStyleIndex;
				}
				modMain.Scene.AddFace(cPolygon, true);
				if (flag && ShowHandleShadows)
				{
					modMain.Scene.AddShadowPlane(cPolygon);
				}
				cPolygon = null;
			}
		}

		/// <summary>
		/// Converts a height code into a distance for a front of height H. TD is a quarter of H
		/// when H is over 650, and a third otherwise. BD is 720 - TD. Codes starting "1-" measure
		/// the remainder. For example, with H=900, TD=225, BD=495, and "1-BD" gives 405. Unknown
		/// codes are read as a fraction of H.
		/// </summary>
		private float GetDim(float H, string sT)
		{
			float num;
			if ((double)H > 650.0)
			{
				num = H / 4f;
			}
			else
			{
				num = H / 3f;
			}
			float num2 = 720f - num;
			string text = sT;
			float num3;
			if (Operators.CompareString(text, "DR", true) == 0)
			{
				num3 = 720f;
			}
			else if (Operators.CompareString(text, "1-DR", true) == 0)
			{
				num3 = H - 720f;
			}
			else if (Operators.CompareString(text, "BD", true) == 0)
			{
				num3 = num2;
			}
			else if (Operators.CompareString(text, "1-BD", true) == 0)
			{
				num3 = H - num2;
			}
			else if (Operators.CompareString(text, "TD", true) == 0)
			{
				num3 = num;
			}
			else if (Operators.CompareString(text, "2TD", true) == 0)
			{
				num3 = 2f * num;
			}
			else if (Operators.CompareString(text, "1-2TD", true) == 0)
			{
				num3 = H - 2f * num;
			}
			else if (Operators.CompareString(text, "1-TD", true) == 0)
			{
				num3 = H - num;
			}
			else if (Operators.CompareString(text, "(1-TD)/2", true) == 0)
			{
				num3 = (H - num) / 2f;
			}
			else if (Operators.CompareString(text, "TD+(1-TD)/2", true) == 0)
			{
				num3 = num + (H - num) / 2f;
			}
			else if (Operators.CompareString(text, "LD", true) == 0)
			{
				num3 = 1245f;
			}
			else if (Operators.CompareString(text, "1-LD", true) == 0)
			{
				num3 = H - 1245f;
			}
			else if (Operators.CompareString(text, "MP", true) == 0)
			{
				num3 = 235f;
			}
			else if (Operators.CompareString(text, "1-MP", true) == 0)
			{
				num3 = H - 235f;
			}
			else if (Operators.CompareString(text, "OM", true) == 0)
			{
				num3 = 1050f;
			}
			else if (Operators.CompareString(text, "1-OM", true) == 0)
			{
				num3 = H - 1050f;
			}
			else if (Operators.CompareString(text, "SO", true) == 0)
			{
				num3 = 600f;
			}
			else if (Operators.CompareString(text, "1-SO", true) == 0)
			{
				num3 = H - 600f;
			}
			else if (Operators.CompareString(text, "DO", true) == 0)
			{
				num3 = 900f;
			}
			else if (Operators.CompareString(text, "1-DO", true) == 0)
			{
				num3 = H - 900f;
			}
			else if (Operators.CompareString(text, "MW", true) == 0)
			{
				num3 = 450f;
			}
			else if (Operators.CompareString(text, "1-MW", true) == 0)
			{
				num3 = H - 450f;
			}
			else if (Operators.CompareString(text, "1-(SO+DR)", true) == 0)
			{
				num3 = H - 1320f;
			}
			else if (Operators.CompareString(text, "1-DR/2", true) == 0)
			{
				num3 = H - 360f;
			}
			else if (Operators.CompareString(text, "DR/2", true) == 0)
			{
				num3 = 360f;
			}
			else if (Operators.CompareString(text, "1-BD/2", true) == 0)
			{
				num3 = H - num2 / 2f;
			}
			else if (Operators.CompareString(text, "BD/2", true) == 0)
			{
				num3 = num2 / 2f;
			}
			else if (Operators.CompareString(text, "1-(SO+BD)", true) == 0)
			{
				num3 = H - (600f + num2);
			}
			else if (Operators.CompareString(text, "1-(DO+BD)", true) == 0)
			{
				num3 = H - (900f + num2);
			}
			else if (Operators.CompareString(text, "1-(OM+BD)", true) == 0)
			{
				num3 = H - (1050f + num2);
			}
			else if (Operators.CompareString(text, "(1-SO)/2", true) == 0)
			{
				num3 = (H - 600f) / 2f;
			}
			else if (Operators.CompareString(text, "SO+(1-SO)/2", true) == 0)
			{
				num3 = 600f + (H - 600f) / 2f;
			}
			else if (Operators.CompareString(text, "(1-MW)/2", true) == 0)
			{
				num3 = (H - 450f) / 2f;
			}
			else if (Operators.CompareString(text, "MW+(1-MW)/2", true) == 0)
			{
				num3 = 450f + (H - 450f) / 2f;
			}
			else if (Operators.CompareString(text, "(1-MW-TD)/2", true) == 0)
			{
				num3 = (H - 450f - num) / 2f;
			}
			else if (Operators.CompareString(text, "MW+TD+(1-MW-TD)/2", true) == 0)
			{
				num3 = 450f + num + (H - 450f - num) / 2f;
			}
			else if (Operators.CompareString(text, "MW+TD", true) == 0)
			{
				num3 = 450f + num;
			}
			else
			{
				num3 = (float)((double)Conversion.Val(sT) * H);
			}
			return num3;
		}

		/// <summary>
		/// Numeric L/T values are used directly. Otherwise the code names are looked up in the door
		/// style's face table. There, a T entry's next line holds columns chosen by size: column 0
		/// for normal fronts, 2 for short, 4 for tall, with the next column for non-zero handle
		/// types. An L entry's next line holds normal and narrow values.
		/// </summary>
		private void GetPos(ref CItemDef.HandleDef HDef, int hIndex)
		{
			bool flag = false;
			if (Versioned.IsNumeric(HDef.T))
			{
				HDef.T1 = (float)Conversion.Val(HDef.T);
				flag = true;
			}
			bool flag2 = false;
			if (Versioned.IsNumeric(HDef.L))
			{
				HDef.L1 = (float)Conversion.Val(HDef.L);
				flag2 = true;
			}
			if (flag2 && flag)
			{
				return;
			}
			StringReader srFaces = modMain.Def.SrFaces(this.mDoorStyleIndex);
			short num = 0;
			while (srFaces.Peek() != -1)
			{
				string value = srFaces.ReadLine();
				if (Operators.CompareString(value, HDef.T, true) == 0)
				{
					string[] array = Strings.Split(srFaces.ReadLine(), " ", 6, CompareMethod.Text);
					if (this.mfShort)
					{
						num = 2;
					}
					if (this.mfTall)
					{
						num = 4;
					}
					// Handle type 0 reads the base column, and any other type reads the column
					// after it. Alignment is only set in the second case, from the last character
					// of column 1.
					if (hIndex == 0)
					{
						HDef.T1 = (float)Conversion.Val(array[(int)num]);
					}
					else
					{
						HDef.T1 = (float)Conversion.Val(array[(int)num + 1]);
						if (Operators.CompareString(Strings.Right(array[1], 1), "B", true) == 0)
						{
							HDef.Align = CItemDef.HAlign.Bottom;
						}
						if (Operators.CompareString(Strings.Right(array[1], 1), "T", true) == 0)
						{
							HDef.Align = CItemDef.HAlign.Top;
						}
					}
					flag = true;
				}
				// The line checked against L here may already have been read as T data above,
				// because the same line is tested against both codes.
				if (Operators.CompareString(value, HDef.L, true) == 0)
				{
					string[] array = Strings.Split(srFaces.ReadLine(), " ", 2, CompareMethod.Text);
					if (this.mfNarrow)
					{
						HDef.L1 = (float)Conversion.Val(array[1]);
					}
					else
					{
						HDef.L1 = (float)Conversion.Val(array[0]);
					}
					flag2 = true;
				}
				if (flag2 && flag)
				{
					break;
				}
			}
			// Closes the reader returned for this lookup.
			srFaces.Close();
		}

		/// <summary>
		/// Sets every point of both outlines to a flat bottom and top height, turning the front
		/// into a horizontal band.
		/// </summary>
		private void SetSlice(ref modMain.Point3D[] bv, ref modMain.Point3D[] tv, int bot, int top)
		{
			int num = 0;
			int num2 = Information.UBound(bv, 1);
			for (int i = num; i <= num2; i++)
			{
				bv[i].Y = (float)bot;
				tv[i].Y = (float)top;
			}
		}

		private enum HAlign
		{
			Centre,
			Top,
			Bottom
		}

		private struct HandleDef
		{
			public string L;

			public string T;

			public float L1;

			public float T1;

			public CItemDef.HAlign Align;

			public float Az;

			public bool DrawerHandle;
		}
	}
}
