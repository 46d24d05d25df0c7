/*
 * Turns one item on the front of a unit into scene geometry and handles. A constructor reads the
 * item's graphic name, its placement codes and its handle definitions from a text stream, or takes
 * one graphic that fills the whole face. BuildFace shrinks the unit's bottom and top outlines (bv,
 * tv) to the item's share, then BuildItem chooses between a handled item and a plain or model one.
 * AddObject emits caps and side quads with a graphic picked by GetGraphic, and GetPos resolves
 * handle positions from numbers or from the door style's face table. GetGraphic sets mfNarrow and
 * mfTall, which GetPos reads, and BuildHandleItem calls GetGraphic before any GetPos call.
 */
using System;
using System.Drawing;
using System.IO;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;

namespace LORDETRA
{
	/// <summary>
	/// Every string comparison in the class passes the text-compare flag, so graphic names and
	/// codes match case-insensitively.
	/// </summary>
	[global::Microsoft.VisualBasic.CompilerServices.OptionText]
	public class CItemDef
	{
		/// <summary>
		/// Graphic name, matched against the names in GetGraphic, BuildOtherItem and AddObject; its
		/// first six characters also choose the layout in AddRobeHandle.
		/// </summary>
		private string Graphic;

		private string mFaceName;

		/// <summary>
		/// Finish for any polygon of colour type colUDOOR; other colour types take the manager's
		/// finish instead.
		/// </summary>
		private modUnit.TFinish mFinish;

		/// <summary>
		/// Selects the face table that GetPos scans, and is copied onto every polygon flagged
		/// pfFACE.
		/// </summary>
		private short mDoorStyleIndex;

		/// <summary>
		/// Placement codes kept as text: L and W are fractions of the front run read with Val,
		/// while T (offset down from the top) and H (item height) are GetDim codes or fractions of
		/// the unit height.
		/// </summary>
		private string L;

		private string T;

		private string W;

		private string H;

		/// <summary>
		/// Length of HandlesA; zero makes BuildItem skip handle placement.
		/// </summary>
		private int NumHandles;

		private CItemDef.HandleDef[] HandlesA;

		private int Flags;

		/// <summary>
		/// Column selectors for GetPos: mfNarrow picks the second L value, and mfShort and mfTall
		/// move the T column to 2 and 4. They are instance state, so once set they stay set for
		/// later builds.
		/// </summary>
		private bool mfNarrow;

		private bool mfTall;

		private bool mfShort;

		/// <summary>
		/// Vertical nudge per handle type index 0 to 6, added for bottom-aligned handles and
		/// subtracted for top-aligned ones; type 4 moves a handle by 112 and types 0, 1 and 6 do
		/// not move.
		/// </summary>
		private float[] VADJ = new float[] { 0f, 0f, 75f, 75f, 112f, 130f, 0f };

		private const int tfVERTICALSTRIP = 1;

		private const int tfOUTER3DOOR = 2;

		private const int numHANDLETYPES = 5;

		/// <summary>
		/// Reads one record: the graphic line, a comma line "L,T,W,H", a handle count, then one
		/// space-separated line per handle "flag L T Az", where flag 1 marks a drawer handle. A
		/// line with fewer fields than expected throws on the index, and a count that is not an
		/// integer makes ToInteger throw.
		/// </summary>
		internal CItemDef(StringReader sr, string Suffix, string FaceName, short DoorStyleIndex, modUnit.TFinish Finish, int index)
		{
			this.Graphic = sr.ReadLine();
			this.mFinish = Finish;
			this.mDoorStyleIndex = DoorStyleIndex;
			this.mFaceName = FaceName;
			string[] fields = Strings.Split(sr.ReadLine(), ",", 4, CompareMethod.Text);
			this.L = fields[0];
			this.T = fields[1];
			this.W = fields[2];
			this.H = fields[3];
			this.NumHandles = Conversions.ToInteger(sr.ReadLine());
			// A count of 0 gives an empty array, and the loop below does not run.
			this.HandlesA = new CItemDef.HandleDef[this.NumHandles - 1 + 1];
			for (int i = 0; i <= this.NumHandles - 1; i++)
			{
				fields = Strings.Split(sr.ReadLine(), " ", 4, CompareMethod.Text);
				this.HandlesA[i].DrawerHandle = Conversions.ToInteger(fields[0]) == 1;
				this.HandlesA[i].L = fields[1];
				this.HandlesA[i].T = fields[2];
				this.HandlesA[i].Az = Conversions.ToSingle(fields[3]);
			}
		}

		/// <summary>
		/// Whole-face item: L "0" and W "1" span the full front, T "0" starts at the top and H "1"
		/// is Val 1 times the height. HandlesA stays null, so only paths that check NumHandles
		/// first can use this item.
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
		/// Index 0 and lastIndex of bv and tv are back corners and 1 to lastIndex-1 the front run.
		/// Example with four points (lastIndex 3), bv[1].X 0, bv[2].X 600, L "0.5" and W "0.5":
		/// nbv[1].X = 300 and nbv[2].X = 300 + 0.5·600 = 600, the right half of the front.
		/// </summary>
		internal void BuildFace(modMain.Point3D[] bv, modMain.Point3D[] tv, bool fHand, bool ShowReflections)
		{
			int lastIndex = Information.UBound(bv, 1);
			modMain.Point3D[] nbv = new modMain.Point3D[lastIndex + 1];
			modMain.Point3D[] ntv = new modMain.Point3D[lastIndex + 1];
			// The first front point slides L along the whole front; every other point is the moved
			// first point plus W times its original offset from bv[1].
			for (int i = 1; i <= lastIndex - 1; i++)
			{
				if (i == 1)
				{
					nbv[1].X = bv[1].X + (float)Conversion.Val(this.L) * (bv[lastIndex - 1].X - bv[1].X);
					nbv[1].Z = bv[1].Z + (float)Conversion.Val(this.L) * (bv[lastIndex - 1].Z - bv[1].Z);
				}
				else
				{
					nbv[i].X = nbv[1].X + (float)Conversion.Val(this.W) * (bv[i].X - bv[1].X);
					nbv[i].Z = nbv[1].Z + (float)Conversion.Val(this.W) * (bv[i].Z - bv[1].Z);
				}
				// Heights use each point's own unit height. Example with tv.Y 720 and bv.Y 0: 720
				// is above 650, so td is 180; T "TD" puts the top at 540 and H "1-TD" gives 540,
				// so the bottom lands at 0.
				ntv[i].Y = tv[i].Y - this.GetDim(tv[i].Y - bv[i].Y, this.T);
				nbv[i].Y = ntv[i].Y - this.GetDim(tv[i].Y - bv[i].Y, this.H);
				ntv[i].X = nbv[i].X;
				ntv[i].Z = nbv[i].Z;
			}
			// The back corners are interpolated between bv[0] and bv[lastIndex] rather than along
			// the front run, so the item keeps the unit's depth.
			nbv[0].X = bv[0].X + (float)Conversion.Val(this.L) * (bv[lastIndex].X - bv[0].X);
			nbv[0].Y = nbv[1].Y;
			nbv[0].Z = bv[0].Z + (float)Conversion.Val(this.L) * (bv[lastIndex].Z - bv[0].Z);
			nbv[lastIndex].X = nbv[0].X + (float)Conversion.Val(this.W) * (bv[lastIndex].X - bv[0].X);
			nbv[lastIndex].Y = nbv[1].Y;
			nbv[lastIndex].Z = nbv[0].Z + (float)Conversion.Val(this.W) * (bv[lastIndex].Z - bv[0].Z);
			// Top back corners copy the bottom ones in X and Z and take the height of the
			// neighbouring front top point, so the top outline is the bottom one raised.
			ntv[lastIndex] = nbv[lastIndex];
			ntv[lastIndex].Y = ntv[lastIndex - 1].Y;
			ntv[0] = nbv[0];
			ntv[0].Y = ntv[1].Y;
			this.BuildItem(nbv, ntv, fHand, ShowReflections);
		}

		private void BuildItem(modMain.Point3D[] bv, modMain.Point3D[] tv, bool fHand, bool ShowReflections)
		{
			// A slice with its bottom at or above its top, e.g. when H resolves to 0, produces
			// nothing.
			if (bv[0].Y >= tv[0].Y)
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
			// The body goes in first with handle shadows on; its GetGraphic call sets mfNarrow and
			// mfTall, which the GetPos calls below read.
			this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, this.Graphic), false, true, ShowReflections);
			bool isWCDrawer = Operators.CompareString(this.Graphic, "\\DrawerWC", true) == 0;
			bool isAlDoor = Operators.CompareString(this.Graphic, "\\alDoor", true) == 0 || Operators.CompareString(this.Graphic, "\\alBDoor", true) == 0;
			// lastFront is the last front-run index. With four points UBound is 3, so midSegment
			// is 1 (edge 1 to 2); with six points it is 2 (edge 2 to 3).
			int lastFront = Information.UBound(bv, 1) - 1;
			// Index of the front edge segment that handles are placed on: the middle segment of
			// the front run, midSegment to midSegment+1.
			int midSegment = (int)Math.Round(Math.Floor((double)Information.UBound(bv, 1) / 2.0));
			for (int i = 0; i <= this.NumHandles - 1; i++)
			{
				// The handle type comes from the manager's current drawer or door handle index,
				// not from the item record.
				int handleType = Conversions.ToInteger(Interaction.IIf(this.HandlesA[i].DrawerHandle, modMain.cMan.DrawerHandleIndex, modMain.cMan.DoorHandleIndex));
				// Type 5 drops to type 4 for a 90° handle on a front narrower than 400, or a 0°
				// handle on an item lower than 400. Example: a 0° type 5 handle on a 350-high item
				// becomes type 4 and then uses VADJ[4] = 112.
				if (handleType == 5 && this.HandlesA[i].Az == 90.0 && modFunctions.Distance2D(bv[lastFront], bv[1]) < 400.0)
				{
					handleType = 4;
				}
				if (handleType == 5 && this.HandlesA[i].Az == 0.0 && Math.Abs(tv[0].Y - bv[0].Y) < 400f)
				{
					handleType = 4;
				}
				// GetPos writes L1, T1 and Align back into HandlesA[i] through ref, so the
				// resolved values stay on the item.
				this.GetPos(ref this.HandlesA[i], handleType);
				float along = this.HandlesA[i].L1;
				// fHand mirrors the position along the segment: 0.08 becomes 0.92.
				if (fHand)
				{
					along = 1f - along;
				}
				modMain.Point3D handlePos = default(modMain.Point3D);
				handlePos.X = bv[midSegment].X + (bv[midSegment + 1].X - bv[midSegment].X) * along;
				handlePos.Z = bv[midSegment].Z + (bv[midSegment + 1].Z - bv[midSegment].Z) * along;
				// T1 is a fraction measured down from the top of the first front point. Example:
				// tv[1].Y 700, bv[1].Y 0 and T1 0.1 give Y 630, and a bottom-aligned type 4 handle
				// then moves up to 742.
				handlePos.Y = tv[1].Y - this.HandlesA[i].T1 * (tv[lastFront].Y - bv[1].Y);
				if (this.HandlesA[i].Align == CItemDef.HAlign.Bottom)
				{
					handlePos.Y += this.VADJ[handleType];
				}
				if (this.HandlesA[i].Align == CItemDef.HAlign.Top)
				{
					handlePos.Y -= this.VADJ[handleType];
				}
				// 57.2957… is 180/π, so FindAngle's radians become degrees, measured along the
				// front from its last point to its first.
				float az = (float)(57.29577951308238 * modFunctions.FindAngle(bv[lastFront].X, bv[lastFront].Z, bv[1].X, bv[1].Z));
				// The two graphic-name checks take priority over the handle type; only when
				// neither matches does type 4 get its own AddHandle flags.
				if (isWCDrawer)
				{
					modMain.Scene.AddWCHandle(handlePos.X, handlePos.Y, handlePos.Z, az);
				}
				else if (isAlDoor)
				{
					modMain.Scene.AddHandle(handlePos.X, handlePos.Y, handlePos.Z, az, 0f, false, true, false);
				}
				else if (handleType == 4)
				{
					modMain.Scene.AddHandle(handlePos.X, handlePos.Y, handlePos.Z, az, this.HandlesA[i].Az, this.HandlesA[i].DrawerHandle, true, true);
				}
				else
				{
					modMain.Scene.AddHandle(handlePos.X, handlePos.Y, handlePos.Z, az, this.HandlesA[i].Az, this.HandlesA[i].DrawerHandle, false, false);
				}
			}
		}

		/// <summary>
		/// Splits the item into a 40-unit strip and the remaining body: the strip goes at the top
		/// when the first handle's T1 is under 0.6, and at the bottom otherwise. Example: top 720,
		/// bottom 0, T1 0.3 give \StripT over 680 to 720 and the body over 0 to 680. It needs at
		/// least one handle, and type 0 makes GetPos read the first table column.
		/// </summary>
		private void BuildStripItem(modMain.Point3D[] bv, modMain.Point3D[] tv, bool ShowReflections)
		{
			int top = (int)Math.Round((double)tv[0].Y);
			int bottom = (int)Math.Round((double)bv[0].Y);
			this.GetPos(ref this.HandlesA[0], 0);
			if (this.HandlesA[0].T1 < 0.6)
			{
				// SetSlice rewrites bv and tv in place, so each AddObject call uses the heights
				// set just before it, and the caller's arrays end up holding the last slice.
				this.SetSlice(ref bv, ref tv, top - 40, top);
				this.AddObject(bv, tv, modMain.colType.colUHANDLE, "\\StripT", false, false, false);
				this.SetSlice(ref bv, ref tv, bottom, top - 40);
				this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, this.Graphic), false, false, ShowReflections);
				return;
			}
			this.SetSlice(ref bv, ref tv, bottom, bottom + 40);
			this.AddObject(bv, tv, modMain.colType.colUHANDLE, "\\StripB", false, false, false);
			this.SetSlice(ref bv, ref tv, bottom + 40, top);
			this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, this.Graphic), false, false, ShowReflections);
		}

		private void BuildOtherItem(modMain.Point3D[] bv, modMain.Point3D[] tv, bool ShowReflections)
		{
			// Names are tested in order and the first match wins; any name not listed falls
			// through to the sized graphic at the end.
			if (Operators.CompareString(this.Graphic, "\\Plain", true) == 0)
			{
				// \Plain rotates its texture when the back-corner edge is shorter than 300.
				this.AddObject(bv, tv, modMain.colType.colUDOOR, this.Graphic, modFunctions.Distance3D(bv[0], tv[0]) < 300.0, false, ShowReflections);
				return;
			}
			if (Operators.CompareString(this.Graphic, "\\Decor", true) == 0)
			{
				// \Decor and \TGPanel take another base name: GetGraphic turns \Door into \Door72N
				// or \Door144N and returns \tgDoor unchanged, because it has no case for it.
				this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, "\\Door"), false, false, ShowReflections);
				return;
			}
			if (Operators.CompareString(this.Graphic, "\\TGPanel", true) == 0)
			{
				this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, "\\tgDoor"), false, false, ShowReflections);
				return;
			}
			if (Operators.CompareString(this.Graphic, "\\DecorR", true) == 0)
			{
				this.AddObject(bv, tv, modMain.colType.colUDOOR, "\\RDoor", ShowReflections, false, false);
				return;
			}
			// These five names are built as sub-models sized to the item instead of textured
			// boxes.
			if (Operators.CompareString(this.Graphic, "\\SOven", true) == 0 || Operators.CompareString(this.Graphic, "\\DOven", true) == 0 || Operators.CompareString(this.Graphic, "\\MWave", true) == 0 || Operators.CompareString(this.Graphic, "\\CMaker", true) == 0 || Operators.CompareString(this.Graphic, "\\BDishW", true) == 0)
			{
				this.AddModel(bv, tv, this.Graphic);
				return;
			}
			this.AddObject(bv, tv, modMain.colType.colUDOOR, this.GetGraphic(bv, tv, this.Graphic), false, false, ShowReflections);
		}

		/// <summary>
		/// Places one handle on edge 1 to 2 and returns true when the first six characters are
		/// \RDoor or \SDoor; any other graphic returns false and adds nothing. With rfROBE_HANDLEH
		/// set the handle is centred at 90°, 0.645 or 0.967 down; otherwise it is a 0° handle 0.5
		/// or 0.75 down near one side. That side path reads HandlesA[0].L, so it needs at least one
		/// handle definition.
		/// </summary>
		private bool AddRobeHandle(modMain.Point3D[] bv, modMain.Point3D[] tv, bool fHand)
		{
			bool isRobeDoor = false;
			float handleAz;
			string doorPrefix = Strings.Left(this.Graphic, 6);
			bool centred = (modMain.Room.Flags & modMain.rfROBE_HANDLEH) > 0;
			float fromTop;
			if (Operators.CompareString(doorPrefix, "\\RDoor", true) == 0)
			{
				isRobeDoor = true;
				if (centred)
				{
					fromTop = 0.645f;
				}
				else
				{
					fromTop = 0.5f;
				}
			}
			else
			{
				if (Operators.CompareString(doorPrefix, "\\SDoor", true) != 0)
				{
					return isRobeDoor;
				}
				isRobeDoor = true;
				if (centred)
				{
					fromTop = 0.967f;
				}
				else
				{
					fromTop = 0.75f;
				}
			}
			float along;
			if (centred)
			{
				along = 0.5f;
				handleAz = 90f;
			}
			else
			{
				if (Operators.CompareString(this.HandlesA[0].L, "L", true) == 0)
				{
					along = 0.08f;
				}
				else
				{
					along = 0.92f;
				}
				if (fHand)
				{
					along = 1f - along;
				}
				handleAz = 0f;
			}
			modMain.Point3D handlePos = default(modMain.Point3D);
			handlePos.X = bv[1].X + (bv[2].X - bv[1].X) * along;
			handlePos.Z = bv[1].Z + (bv[2].Z - bv[1].Z) * along;
			// Example: tv[1].Y 2100, bv[1].Y 0 and fromTop 0.5 place the handle at 1050.
			handlePos.Y = tv[1].Y - fromTop * (tv[2].Y - bv[1].Y);
			float az = (float)(57.29577951308238 * modFunctions.FindAngle(bv[2].X, bv[2].Z, bv[1].X, bv[1].Z));
			modMain.Scene.AddHandle(handlePos.X, handlePos.Y, handlePos.Z, az, handleAz, false, false, false);
			return isRobeDoor;
		}

		/// <summary>
		/// Adds a handle only when the first handle's T code is "B", and returns false otherwise.
		/// rfBU_HANDLEM is checked before rfBU_HANDLEH, so with both set the mid-height 0° handle
		/// is used; with neither set, the height comes from the face table through GetPos.
		/// </summary>
		private bool AddBridgingUnitHandle(modMain.Point3D[] bv, modMain.Point3D[] tv, bool fHand)
		{
			bool hasHandle = false;
			if (Operators.CompareString(this.HandlesA[0].T, "B", true) != 0)
			{
				return hasHandle;
			}
			hasHandle = true;
			float along;
			if (Operators.CompareString(this.HandlesA[0].L, "L", true) == 0)
			{
				along = 0.08f;
			}
			else
			{
				along = 0.92f;
			}
			if (fHand)
			{
				along = 1f - along;
			}
			float fromTop;
			float handleAz;
			int handleType = 0;
			if ((modMain.Room.Flags & modMain.rfBU_HANDLEM) > 0)
			{
				fromTop = 0.5f;
				handleAz = 0f;
			}
			else if ((modMain.Room.Flags & modMain.rfBU_HANDLEH) > 0)
			{
				fromTop = 0.92f;
				// The H flag replaces the side position chosen above with the centre.
				along = 0.5f;
				handleAz = 90f;
			}
			else
			{
				handleType = Conversions.ToInteger(Interaction.IIf(this.HandlesA[0].DrawerHandle, modMain.cMan.DrawerHandleIndex, modMain.cMan.DoorHandleIndex));
				this.GetPos(ref this.HandlesA[0], handleType);
				// T1 from GetPos replaces the fixed fractions, while the position along the edge
				// still depends on whether L is "L".
				fromTop = this.HandlesA[0].T1;
				handleAz = 0f;
			}
			modMain.Point3D handlePos = default(modMain.Point3D);
			handlePos.X = bv[1].X + (bv[2].X - bv[1].X) * along;
			handlePos.Z = bv[1].Z + (bv[2].Z - bv[1].Z) * along;
			handlePos.Y = tv[1].Y - fromTop * (tv[2].Y - bv[1].Y);
			if (this.HandlesA[0].Align == CItemDef.HAlign.Bottom)
			{
				// handleType stays 0 unless the table path ran. VADJ[0] is 0, so the flag cases get
				// no offset.
				handlePos.Y += this.VADJ[handleType];
			}
			if (this.HandlesA[0].Align == CItemDef.HAlign.Top)
			{
				handlePos.Y -= this.VADJ[handleType];
			}
			float az = (float)(57.29577951308238 * modFunctions.FindAngle(bv[2].X, bv[2].Z, bv[1].X, bv[1].Z));
			modMain.Scene.AddHandle(handlePos.X, handlePos.Y, handlePos.Z, az, handleAz, false, false, false);
			return hasHandle;
		}

		private void AddModel(modMain.Point3D[] bv, modMain.Point3D[] tv, string ModelName)
		{
			// Sizes the sub-model from a four-point outline: edge 1 to 2 gives the width, edge 0
			// to 1 the depth and the back corner the height, all rounded into shorts. The centre
			// is the midpoint of diagonal 0 to 2, e.g. bv[0] at (0, 0) and bv[2] at (600, 560)
			// give (300, 280).
			short Width = (short)Math.Round((double)modFunctions.Distance2D(bv[1], bv[2]));
			short Depth = (short)Math.Round((double)modFunctions.Distance2D(bv[0], bv[1]));
			short Height = (short)Math.Round((double)(tv[0].Y - bv[0].Y));
			float MidX = bv[0].X + (bv[2].X - bv[0].X) * 0.5f;
			float MidZ = bv[0].Z + (bv[2].Z - bv[0].Z) * 0.5f;
			short BottomY = (short)Math.Round((double)bv[0].Y);
			// Radians are converted to degrees with modMain.PI, not Math.PI.
			double Orientation = 180.0 * modFunctions.FindAngle(bv[2].X, bv[2].Z, bv[1].X, bv[1].Z) / modMain.PI;
			CModel cModel = new CModel();
			cModel.CreateAsSubModel(ModelName, Width, Depth, Height, MidX, MidZ, BottomY, Orientation, -1L);
		}

		/// <summary>
		/// Chooses a size-specific graphic from the item's height (back corner, bottom to top) and
		/// its front width. It also sets mfNarrow and mfTall, which later steer GetPos's column
		/// choice. These flags are never cleared here.
		/// </summary>
		private string GetGraphic(modMain.Point3D[] bv, modMain.Point3D[] tv, string Graphic)
		{
			string sizedGraphic = Graphic;
			// Height is the back-corner edge; width spans the front run from its first point to
			// its last.
			int height = (int)Math.Round((double)modFunctions.Distance3D(bv[0], tv[0]));
			int width = (int)Math.Round((double)modFunctions.Distance3D(bv[1], bv[Information.UBound(bv, 1) - 1]));
			if (Operators.CompareString(Graphic, "\\gDoor", true) == 0)
			{
				sizedGraphic = "\\gDoorN";
				this.mfNarrow = true;
				return sizedGraphic;
			}
			if (Operators.CompareString(Graphic, "\\Door", true) == 0)
			{
				// Example: a 720-high \Door becomes \Door72N, while a 1200-high one becomes
				// \Door144N and also marks the item tall.
				if (height < 900)
				{
					sizedGraphic = "\\Door72N";
				}
				else
				{
					sizedGraphic = "\\Door144N";
					this.mfTall = true;
				}
				this.mfNarrow = true;
				return sizedGraphic;
			}
			if (Operators.CompareString(Graphic, "\\DoorW", true) == 0)
			{
				sizedGraphic = "\\Door72";
				return sizedGraphic;
			}
			if (Operators.CompareString(Graphic, "\\DoorM", true) == 0)
			{
				// \DoorM takes its wide form only when wider than high, e.g. 600 wide by 400 high.
				if (width > height)
				{
					sizedGraphic = "\\DoorMW";
				}
				return sizedGraphic;
			}
			if (Operators.CompareString(Graphic, "\\Drawer", true) == 0)
			{
				// Items under 200 high get the 17 variant and items 200 or higher the 20 variant;
				// the suffix is N for \Drawer, V for \DrawerV and none for the W forms.
				if (height < 200)
				{
					sizedGraphic = "\\Drawer17N";
				}
				else
				{
					sizedGraphic = "\\Drawer20N";
				}
				return sizedGraphic;
			}
			if (Operators.CompareString(Graphic, "\\DrawerW", true) == 0 || Operators.CompareString(Graphic, "\\DrawerWC", true) == 0)
			{
				if (height < 200)
				{
					sizedGraphic = "\\Drawer17";
				}
				else
				{
					sizedGraphic = "\\Drawer20";
				}
				return sizedGraphic;
			}
			if (Operators.CompareString(Graphic, "\\DrawerV", true) == 0)
			{
				if (height < 200)
				{
					sizedGraphic = "\\Drawer17V";
				}
				else
				{
					sizedGraphic = "\\Drawer20V";
				}
				return sizedGraphic;
			}
			return sizedGraphic;
		}

		/// <summary>
		/// Emits the top cap, the bottom cap and one quad per outline edge. Only the front-run
		/// edges (0 &lt; j &lt; lastIndex-1) receive the front graphic. The back and side edges get
		/// the plain finish.
		/// </summary>
		internal void AddObject(modMain.Point3D[] bv, modMain.Point3D[] tv, modMain.colType iCol, string FrontGraphic, bool RotateTexture = false, bool ShowHandleShadows = false, bool ShowReflections = false)
		{
			int lastIndex = Information.UBound(tv, 1);
			// These front graphics force the glass or steel colour type, which swaps the unit
			// finish for the manager's finish below.
			if (Operators.CompareString(FrontGraphic, "\\gDoorU", true) == 0)
			{
				iCol = modMain.colType.colGLASS;
			}
			else if (Operators.CompareString(FrontGraphic, "\\DoorMU", true) == 0)
			{
				iCol = modMain.colType.colSTEEL;
			}
			else if (Operators.CompareString(FrontGraphic, "\\alDoor", true) == 0 || Operators.CompareString(FrontGraphic, "\\alDoor36", true) == 0 || Operators.CompareString(FrontGraphic, "\\alBDoor", true) == 0 || Operators.CompareString(FrontGraphic, "\\alBDoor36", true) == 0)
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
			float[] breaks = new float[1];
			// With more than four points the front run has several edges, and breaks holds each
			// front point's cumulative share of the run length, so SetSegment gives each edge its
			// part of one graphic. Example: front edges 300 and 600 long give breaks 0, 1/3 and 1.
			if (lastIndex > 3)
			{
				float runLength = default(float);
				for (int i = 1; i <= lastIndex - 2; i++)
				{
					runLength += modFunctions.Distance2D(bv[i], bv[i + 1]);
				}
				breaks = new float[lastIndex - 1 + 1];
				breaks[1] = 0f;
				for (int j = 1; j <= lastIndex - 2; j++)
				{
					breaks[j + 1] = breaks[j] + modFunctions.Distance2D(bv[j], bv[j + 1]) / runLength;
				}
				// Setting the last entry to exactly 1 keeps float rounding in the running sum from
				// leaving the end short of 1.
				breaks[lastIndex - 1] = 1f;
			}
			CPolygon cPolygon = new CPolygon();
			// The top cap walks tv in order with Direction 1; the bottom cap below walks bv
			// backwards with Direction -1, the opposite winding.
			cPolygon.Direction = 1;
			cPolygon.SetFinish(finish, true, true);
			cPolygon.Flags |= modMain.pfTILEA;
			if (finish.Rotated == 2 || RotateTexture)
			{
				cPolygon.Flags |= modMain.pfROTATE_TEXTURE;
			}
			for (int j = 0; j <= lastIndex; j++)
			{
				cPolygon.AddPointV(tv[j]);
			}
			modMain.Scene.AddFace(cPolygon, true);
			cPolygon = null;
			cPolygon = new CPolygon();
			cPolygon.Direction = -1;
			cPolygon.SetFinish(finish, true, true);
			cPolygon.Flags |= modMain.pfTILEA;
			if (finish.Rotated == 2 || RotateTexture)
			{
				cPolygon.Flags |= modMain.pfROTATE_TEXTURE;
			}
			for (int j = lastIndex; j >= 0; j += -1)
			{
				cPolygon.AddPointV(bv[j]);
			}
			modMain.Scene.AddFace(cPolygon, true);
			cPolygon = null;
			// One quad per outline edge; the last edge wraps from lastIndex back to point 0 and
			// closes the outline. With four points, only edge 1 to 2 is a front edge.
			for (int j = 0; j <= lastIndex; j++)
			{
				int next = 0;
				if (j != lastIndex)
				{
					next = j + 1;
				}
				cPolygon = new CPolygon(bv[j], bv[next], tv[next], tv[j]);
				bool isFront = j > 0 && j < lastIndex - 1;
				if (isFront)
				{
					cPolygon.Graphic = FrontGraphic;
					if (lastIndex > 3)
					{
						cPolygon.SetSegment(breaks[j], breaks[next]);
					}
					// The front cases differ only in their flags and in SetFinish's second
					// argument; ShowReflections is always passed inverted as the third.
					if (Operators.CompareString(FrontGraphic, "", true) == 0)
					{
						cPolygon.SetFinish(finish, true, !ShowReflections);
						cPolygon.Flags |= modMain.pfTILEB;
					}
					else if (Operators.CompareString(FrontGraphic, "\\gDoorU", true) == 0)
					{
						cPolygon.SetFinish(finish, false, !ShowReflections);
						cPolygon.Flags |= modMain.pfGLASS;
					}
					else if (Operators.CompareString(FrontGraphic, "\\gDoor", true) == 0 || Operators.CompareString(FrontGraphic, "\\gBDoor", true) == 0 || Operators.CompareString(FrontGraphic, "\\gDoorN", true) == 0 || Operators.CompareString(FrontGraphic, "\\gBDoorN", true) == 0 || Operators.CompareString(FrontGraphic, "\\gDoor36", true) == 0 || Operators.CompareString(FrontGraphic, "\\gBDoor36", true) == 0 || Operators.CompareString(FrontGraphic, "\\gDoorT", true) == 0 || Operators.CompareString(FrontGraphic, "\\gDoor2", true) == 0 || Operators.CompareString(FrontGraphic, "\\gDoor2N", true) == 0 || Operators.CompareString(FrontGraphic, "\\Dresser1D", true) == 0 || Operators.CompareString(FrontGraphic, "\\Dresser2D", true) == 0 || Operators.CompareString(FrontGraphic, "\\alDoor", true) == 0 || Operators.CompareString(FrontGraphic, "\\alDoor36", true) == 0 || Operators.CompareString(FrontGraphic, "\\alBDoor", true) == 0 || Operators.CompareString(FrontGraphic, "\\alBDoor36", true) == 0 || Operators.CompareString(FrontGraphic, "\\RDoorG", true) == 0 || Operators.CompareString(FrontGraphic, "\\RDoorG8", true) == 0 || Operators.CompareString(FrontGraphic, "\\SDoorG", true) == 0 || Operators.CompareString(FrontGraphic, "\\SDoorG8", true) == 0)
					{
						cPolygon.SetFinish(finish, true, !ShowReflections);
						cPolygon.Flags |= modMain.pfTILEB;
						cPolygon.Flags |= modMain.pfFACE;
						cPolygon.Flags |= modMain.pfMASK;
						cPolygon.Flags |= modMain.pfGLASS;
					}
					else if (Operators.CompareString(FrontGraphic, "\\Alcove", true) == 0 || Operators.CompareString(FrontGraphic, "\\300BWR", true) == 0)
					{
						cPolygon.SetFinish(finish, true, !ShowReflections);
						cPolygon.Flags |= modMain.pfTILEB;
						cPolygon.Flags |= modMain.pfFACE;
						cPolygon.Flags |= modMain.pfMASK;
					}
					else if (Operators.CompareString(FrontGraphic, "\\RDoorM", true) == 0 || Operators.CompareString(FrontGraphic, "\\SDoorM", true) == 0 || Operators.CompareString(FrontGraphic, "\\RDoorMF", true) == 0 || Operators.CompareString(FrontGraphic, "\\DoorM", true) == 0 || Operators.CompareString(FrontGraphic, "\\DoorMU", true) == 0 || Operators.CompareString(FrontGraphic, "\\DoorMW", true) == 0)
					{
						cPolygon.SetFinish(finish, true, !ShowReflections);
						cPolygon.Flags |= modMain.pfTILEB;
						cPolygon.Flags |= modMain.pfFACE;
						cPolygon.Flags |= modMain.pfMASK;
						cPolygon.Flags |= modMain.pfMIRROR;
					}
					else if (Operators.CompareString(FrontGraphic, "\\Mirror", true) == 0)
					{
						// \Mirror skips SetFinish and takes a white colour instead.
						cPolygon.Color = ColorTranslator.ToOle(Color.White);
						cPolygon.Flags |= modMain.pfMIRROR;
						cPolygon.Flags |= modMain.pfSHOW_SPOTS;
					}
					else
					{
						cPolygon.SetFinish(finish, true, !ShowReflections);
						cPolygon.Flags |= modMain.pfTILEA;
						cPolygon.Flags |= modMain.pfFACE;
					}
				}
				else
				{
					cPolygon.Flags |= modMain.pfTILEA;
					cPolygon.SetFinish(finish, true, true);
				}
				if (finish.Rotated == 2 || RotateTexture)
				{
					cPolygon.Flags |= modMain.pfROTATE_TEXTURE;
				}
				// Only faces flagged pfFACE carry the door style index.
				if ((cPolygon.Flags & modMain.pfFACE) > 0)
				{
					cPolygon.DoorStyleIndex = this.mDoorStyleIndex;
				}
				modMain.Scene.AddFace(cPolygon, true);
				// A shadow plane is added only for front faces, after the face itself.
				if (isFront && ShowHandleShadows)
				{
					modMain.Scene.AddShadowPlane(cPolygon);
				}
				cPolygon = null;
			}
		}

		/// <summary>
		/// Resolves a height code against the unit height H. td is a quarter of H above 650 and a
		/// third otherwise, and bd is 720 - td; codes starting "1-" give H minus the named size.
		/// Example: H 720 gives td 180 and bd 540, so "BD" is 540, "1-BD" is 180 and "TD+(1-TD)/2"
		/// is 180 + 270 = 450.
		/// </summary>
		private float GetDim(float H, string sT)
		{
			float td;
			if (H > 650.0)
			{
				td = H / 4f;
			}
			else
			{
				td = H / 3f;
			}
			float bd = 720f - td;
			float dim;
			if (Operators.CompareString(sT, "DR", true) == 0)
			{
				dim = 720f;
			}
			else if (Operators.CompareString(sT, "1-DR", true) == 0)
			{
				dim = H - 720f;
			}
			else if (Operators.CompareString(sT, "BD", true) == 0)
			{
				dim = bd;
			}
			else if (Operators.CompareString(sT, "1-BD", true) == 0)
			{
				dim = H - bd;
			}
			else if (Operators.CompareString(sT, "TD", true) == 0)
			{
				dim = td;
			}
			else if (Operators.CompareString(sT, "2TD", true) == 0)
			{
				dim = 2f * td;
			}
			else if (Operators.CompareString(sT, "1-2TD", true) == 0)
			{
				dim = H - 2f * td;
			}
			else if (Operators.CompareString(sT, "1-TD", true) == 0)
			{
				dim = H - td;
			}
			else if (Operators.CompareString(sT, "(1-TD)/2", true) == 0)
			{
				dim = (H - td) / 2f;
			}
			else if (Operators.CompareString(sT, "TD+(1-TD)/2", true) == 0)
			{
				dim = td + (H - td) / 2f;
			}
			else if (Operators.CompareString(sT, "LD", true) == 0)
			{
				dim = 1245f;
			}
			else if (Operators.CompareString(sT, "1-LD", true) == 0)
			{
				dim = H - 1245f;
			}
			else if (Operators.CompareString(sT, "MP", true) == 0)
			{
				dim = 235f;
			}
			else if (Operators.CompareString(sT, "1-MP", true) == 0)
			{
				dim = H - 235f;
			}
			else if (Operators.CompareString(sT, "OM", true) == 0)
			{
				dim = 1050f;
			}
			else if (Operators.CompareString(sT, "1-OM", true) == 0)
			{
				dim = H - 1050f;
			}
			else if (Operators.CompareString(sT, "SO", true) == 0)
			{
				dim = 600f;
			}
			else if (Operators.CompareString(sT, "1-SO", true) == 0)
			{
				dim = H - 600f;
			}
			else if (Operators.CompareString(sT, "DO", true) == 0)
			{
				dim = 900f;
			}
			else if (Operators.CompareString(sT, "1-DO", true) == 0)
			{
				dim = H - 900f;
			}
			else if (Operators.CompareString(sT, "MW", true) == 0)
			{
				dim = 450f;
			}
			else if (Operators.CompareString(sT, "1-MW", true) == 0)
			{
				dim = H - 450f;
			}
			else if (Operators.CompareString(sT, "1-(SO+DR)", true) == 0)
			{
				dim = H - 1320f;
			}
			else if (Operators.CompareString(sT, "1-DR/2", true) == 0)
			{
				dim = H - 360f;
			}
			else if (Operators.CompareString(sT, "DR/2", true) == 0)
			{
				dim = 360f;
			}
			else if (Operators.CompareString(sT, "1-BD/2", true) == 0)
			{
				dim = H - bd / 2f;
			}
			else if (Operators.CompareString(sT, "BD/2", true) == 0)
			{
				dim = bd / 2f;
			}
			else if (Operators.CompareString(sT, "1-(SO+BD)", true) == 0)
			{
				dim = H - (600f + bd);
			}
			else if (Operators.CompareString(sT, "1-(DO+BD)", true) == 0)
			{
				dim = H - (900f + bd);
			}
			else if (Operators.CompareString(sT, "1-(OM+BD)", true) == 0)
			{
				dim = H - (1050f + bd);
			}
			else if (Operators.CompareString(sT, "(1-SO)/2", true) == 0)
			{
				dim = (H - 600f) / 2f;
			}
			else if (Operators.CompareString(sT, "SO+(1-SO)/2", true) == 0)
			{
				dim = 600f + (H - 600f) / 2f;
			}
			else if (Operators.CompareString(sT, "(1-MW)/2", true) == 0)
			{
				dim = (H - 450f) / 2f;
			}
			else if (Operators.CompareString(sT, "MW+(1-MW)/2", true) == 0)
			{
				dim = 450f + (H - 450f) / 2f;
			}
			else if (Operators.CompareString(sT, "(1-MW-TD)/2", true) == 0)
			{
				dim = (H - 450f - td) / 2f;
			}
			else if (Operators.CompareString(sT, "MW+TD+(1-MW-TD)/2", true) == 0)
			{
				dim = 450f + td + (H - 450f - td) / 2f;
			}
			else if (Operators.CompareString(sT, "MW+TD", true) == 0)
			{
				dim = 450f + td;
			}
			else
			{
				// Any other text is read with Val as a fraction of H: "0.5" with H 720 gives 360,
				// and text without a leading number gives 0.
				dim = (float)(Conversion.Val(sT) * H);
			}
			return dim;
		}

		/// <summary>
		/// Resolves a handle's L1 and T1. Numeric codes are used directly as fractions, and when
		/// both are numeric the face table is never opened. Otherwise the table is scanned for a
		/// line equal to the T or L code, and the line after it holds the values. Codes that are
		/// not found leave L1, T1 and Align as they were.
		/// </summary>
		private void GetPos(ref CItemDef.HandleDef HDef, int hIndex)
		{
			bool haveT = false;
			if (Versioned.IsNumeric(HDef.T))
			{
				HDef.T1 = (float)Conversion.Val(HDef.T);
				haveT = true;
			}
			bool haveL = false;
			if (Versioned.IsNumeric(HDef.L))
			{
				HDef.L1 = (float)Conversion.Val(HDef.L);
				haveL = true;
			}
			if (haveL && haveT)
			{
				return;
			}
			StringReader srFaces = modMain.Def.SrFaces(this.mDoorStyleIndex);
			short column = 0;
			while (srFaces.Peek() != -1)
			{
				string line = srFaces.ReadLine();
				if (Operators.CompareString(line, HDef.T, true) == 0)
				{
					string[] fields = Strings.Split(srFaces.ReadLine(), " ", 6, CompareMethod.Text);
					// The T column is 0 by default, 2 when short and 4 when tall, with tall
					// winning if both are set. Handle type 0 reads that column and any other type
					// reads the next one, so a tall item with a non-zero type reads fields[5].
					if (this.mfShort)
					{
						column = 2;
					}
					if (this.mfTall)
					{
						column = 4;
					}
					if (hIndex == 0)
					{
						HDef.T1 = (float)Conversion.Val(fields[column]);
					}
					else
					{
						HDef.T1 = (float)Conversion.Val(fields[column + 1]);
						// Alignment always comes from the last character of fields[1], whatever
						// column is in use; any other character leaves Align unchanged.
						if (Operators.CompareString(Strings.Right(fields[1], 1), "B", true) == 0)
						{
							HDef.Align = CItemDef.HAlign.Bottom;
						}
						if (Operators.CompareString(Strings.Right(fields[1], 1), "T", true) == 0)
						{
							HDef.Align = CItemDef.HAlign.Top;
						}
					}
					haveT = true;
				}
				if (Operators.CompareString(line, HDef.L, true) == 0)
				{
					string[] fields = Strings.Split(srFaces.ReadLine(), " ", 2, CompareMethod.Text);
					// The L line holds a normal value and a narrow value, and mfNarrow picks the
					// second.
					if (this.mfNarrow)
					{
						HDef.L1 = (float)Conversion.Val(fields[1]);
					}
					else
					{
						HDef.L1 = (float)Conversion.Val(fields[0]);
					}
					haveL = true;
				}
				// The scan stops once both values are known; the stream is closed either way.
				if (haveL && haveT)
				{
					break;
				}
			}
			srFaces.Close();
		}

		/// <summary>
		/// Sets both outlines to two flat heights and keeps X and Z. It writes into the caller's
		/// arrays, so their previous heights are lost.
		/// </summary>
		private void SetSlice(ref modMain.Point3D[] bv, ref modMain.Point3D[] tv, int bot, int top)
		{
			int uBound = Information.UBound(bv, 1);
			for (int i = 0; i <= uBound; i++)
			{
				bv[i].Y = (float)bot;
				tv[i].Y = (float)top;
			}
		}

		/// <summary>
		/// Centre is the default value, so a handle gets no VADJ nudge unless GetPos finds a B or T
		/// marker.
		/// </summary>
		private enum HAlign
		{
			Centre,
			Top,
			Bottom
		}

		/// <summary>
		/// One handle: L and T as read (a number or a face-table code), L1 and T1 the resolved
		/// fractions along the front edge and down from the top, Az the rotation that is compared
		/// with 0 and 90, and DrawerHandle set by a leading 1.
		/// </summary>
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
