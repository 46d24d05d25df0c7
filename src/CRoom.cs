/*
 * Holds one room's walls, its list of items and per-room settings, and connects them to 2D
 * drawing, 3D scene building, snapping, hit testing and file loading. Walls are appended with
 * AddWall; Init then derives each wall's outside points, the room extents (X1..Y2) and the
 * settings copied from modMain.Def. FileRead instead fills the settings, walls, items and extras
 * from a binary stream, and it recomputes the extents only when not merging. Items added through
 * AddUnit keep Contents sorted by ascending Top, and the draw passes and item searches below
 * depend on that order.
 */
#pragma warning disable 162

using System;
using System.Collections.Generic;
using System.Drawing;
using LORDETRA;

namespace LORDETRA
{
	[ Microsoft.VisualBasic.CompilerServices.OptionText() ]
	internal partial class CRoom
	{
		
		/// <summary>
		/// Min/max X and Y over the inside wall points, set by CalculateExtents. They stay at their
		/// previous values (0 at first) when there are no walls, and BoundingBox and UpdateLightPos
		/// read them.
		/// </summary>
		private float X1 = 0.0F;
		private float X2 = 0.0F;
		private float Y1 = 0.0F;
		private float Y2 = 0.0F;
		/// <summary>
		/// Visual Basic collection (1-based) of the CScheduleEntry records read from a file. It is
		/// filled only on a non-merge load.
		/// </summary>
		private Microsoft.VisualBasic.Collection colExtras = null;
		private List<CWall> colWalls = new List<CWall>();
		
		private int mCornWidth;
		private int mWorktopOverhang;
		private bool mShowWorktops = true;
		private bool mShowLights = true;
		private modMain.Point3D mLightPos;
		private float mLightAngle;
		
		public int CornHeight;
		public int PLHeight;
		public int wUnitDFL;
		public int lRailHeight;
		public int surfHeight;
		public int sDFL;
		public short Flags;
		public short PriceGroupIndex;
		
		
		private struct TCustomer
		{
			public string Name;
			public string Address;
			public string Phone;
			public string Notes;
			
			/// <summary>
			/// Version 8 and later stores fixed runs of 50, 200, 50 and 200 chars, which are
			/// trimmed here. Older files use byte strings of the same lengths. The read order must
			/// match the stream layout.
			/// </summary>
			public void FileRead(LORDETRA.CBinaryReader br)
			{
				if (modMain.FileFormatVersion >= 8) {
					Name = Microsoft.VisualBasic.Strings.Trim(new string(br.ReadChars(50)));
					Address = Microsoft.VisualBasic.Strings.Trim(new string(br.ReadChars(200)));
					Phone = Microsoft.VisualBasic.Strings.Trim(new string(br.ReadChars(50)));
					Notes = Microsoft.VisualBasic.Strings.Trim(new string(br.ReadChars(200)));
				} else {
					Name = br.ReadByteString(50);
					Address = br.ReadByteString(200);
					Phone = br.ReadByteString(50);
					Notes = br.ReadByteString(200);
				}
			}
		}
		
		TCustomer mCustomer;
		
		private struct TScheduleEntry
		{
			public string Code;
			public string Description;
			public short Quantity;
		}
		
		public CRoom()
		{
			// The customer strings are set to "" below, so the Customer* getters trim strings
			// instead of nulls before any file is loaded.
			Contents = new List<CItem>();
			
			colExtras = new Microsoft.VisualBasic.Collection();
			
			// default customer details
			
			mCustomer.Name = "";
			mCustomer.Address = "";
			mCustomer.Notes = "";
			mCustomer.Phone = "";
		}
		
		public List<CItem> Contents;
		
		/// <summary>
		/// Call this after the walls have been added with AddWall. CalculateOuterPoints reads
		/// colWalls[0], so it needs at least one wall.
		/// </summary>
		public void Init()
		{
			CalculateOuterPoints();
			CalculateExtents();
			
			var Def = modMain.Def;
			CornHeight = Def.CornHeight;
			mCornWidth = Def.CornWidth;
			Flags = Def.Flags;
			lRailHeight = Def.lRailHeight;
			sDFL = Def.sDFL;
			surfHeight = Def.surfHeight;
			wUnitDFL = Def.wUnitDFL;
			// This goes through the property rather than the field, so when the value changes,
			// existing Contents get ChangeOverhang. Setting Def to null below only clears the
			// local variable.
			WorktopOverhang = Def.WorktopOverhang;
			PLHeight = Def.PLHeight;
			
			Def = null;
		}
		
		/// <summary>
		/// Inserts o before the first item with a greater Top, so equal Tops keep their arrival
		/// order. For example, with Tops [100, 300], an item with Top 200 goes in at index 1 and
		/// one with Top 300 goes at the end. It also marks the document dirty.
		/// </summary>
		public void AddUnit(CItem o)
		{
			bool FAdded = false;
			// 30/4/02 - Insert item so as to maintain top=ordered list 
			if (Contents.Count == 0) {
				Contents.Add(o);
			} else {
				int max = Contents.Count - 1;
				for (int i = 0; i <= max; i++) {
					if (o.Top < Contents[i].Top) {
						Contents.Insert(i, o);
						FAdded = true;
						break;
					}
				}
				if (!FAdded) {
					Contents.Add(o);
				}
			}
			modMain.Def.Dirty = true;
		}
		
		private void CalculateOuterPoints()
		{
			// One point per wall, from each wall's inside start point. The polygon is shrunk by
			// the first wall's width, rounded, to give the outer outline.
			PointF[] pP = new PointF[colWalls.Count - 1 + 1];
			for (int i = 0; i <= colWalls.Count - 1; i++) {
				pP[i].X = colWalls[i][0];
				pP[i].Y = colWalls[i].get_insidePointY(0);
			}
			
			modFunctions.ShrinkPolygon(ref pP, (int)Math.Round(System.Convert.ToDouble(colWalls[0].Width)));
			
			int j = default(int);
			// j is the index of the next wall's point and wraps to 0 for the last wall. With 4
			// walls, i=0..3 gives j=1,2,3,0, so each wall's outside end meets the next wall's
			// outside start. With 1 wall, j stays 0.
			for (int i = 0; i <= colWalls.Count - 1; i++) {
				if (j == colWalls.Count - 1) {
					j = 0; // loop back
				} else {
					j = i + 1;
				}
				colWalls[i].setOutsidePoints(0, pP[i].X, pP[i].Y);
				colWalls[i].setOutsidePoints(1, pP[j].X, pP[j].Y);
			}
		}
		
		public int CornWidth
		{
			get
			{
				int CornWidthRet = default(int);
				CornWidthRet = mCornWidth;
				return CornWidthRet;
			}
			set
			{
				// Cornices are resized only when the width actually changes. FileRead writes
				// mCornWidth directly, so no resize runs during loading.
				if (mCornWidth != value) {
					mCornWidth = value;

					foreach (var o in Contents) {
					    if (o is CCornice) {
					        ((CCornice)o).Resize();
					    }
					}
				}
			}
		}
		
		public int WorktopOverhang
		{
			get
			{
				int WorktopOverhangRet = default(int);
				WorktopOverhangRet = mWorktopOverhang;
				return WorktopOverhangRet;
			}
			set
			{
				// Every item gets ChangeOverhang on a real change, not only worktops.
				if (mWorktopOverhang != value) {
					mWorktopOverhang = value;

					foreach (var o in Contents) {
					    o.ChangeOverhang();
					}
				}
			}
		}
		
		public float TopDrawerHeight
		{
			get
			{
				float TopDrawerHeightRet = default(float);
				// Returns 180 when the rfTD175 bit is set in Flags and 144 otherwise.
				if ((Flags & modMain.rfTD175) > 0) {
					TopDrawerHeightRet = 180;
				} else {
					TopDrawerHeightRet = 144;
				}
				return TopDrawerHeightRet;
			}
		}
		
		public bool ShowWorktops
		{
			get
			{
				bool ShowWorktopsRet = default(bool);
				ShowWorktopsRet = mShowWorktops;
				return ShowWorktopsRet;
			}
			set
			{
				mShowWorktops = value;
			}
		}
		
		public bool ShowLights
		{
			get
			{
				bool ShowLightsRet = default(bool);
				ShowLightsRet = mShowLights;
				return ShowLightsRet;
			}
			set
			{
				mShowLights = value;
			}
		}
		
		public List<CWall> Walls
		{
			get
			{
				List<CWall> WallsRet = default(List<CWall>);
				WallsRet = colWalls;
				return WallsRet;
			}
		}
		
		public float Height
		{
			get
			{
				if (colWalls.Count > 0) {
					return colWalls[0].Height;
				} else {
					// Default height when the room has no walls.
					return 2430; // 8ft
				}
			}
		}
		
		public List<CHobSink> InsetItems
		{
			get
			{
				List<CHobSink> InsetItemsRet = default(List<CHobSink>);
				// A new list is built on each call. It holds the hob/sink items whose unit carries
				// the ufINSET flag.
				List<CHobSink> oIn = new List<CHobSink>();
				foreach (CItem o in Contents) {
				    if (o is CHobSink && (o.U.Flags&modUnit.ufINSET)>0) {
				        oIn.Add((CHobSink)o);
				    }
				}
				InsetItemsRet = oIn;
				return InsetItemsRet;
			}
		}
		
		public string CustomerName
		{
			get
			{
				string CustomerNameRet = default(string);
				CustomerNameRet = Microsoft.VisualBasic.Strings.Trim(mCustomer.Name);
				return CustomerNameRet;
			}
			set
			{
				mCustomer.Name = value;
			}
		}
		
		public string CustomerAddress
		{
			get
			{
				string CustomerAddressRet = default(string);
				CustomerAddressRet = Microsoft.VisualBasic.Strings.Trim(mCustomer.Address);
				return CustomerAddressRet;
			}
			set
			{
				mCustomer.Address = value;
			}
		}
		
		public string CustomerPhone
		{
			get
			{
				string CustomerPhoneRet = default(string);
				CustomerPhoneRet = Microsoft.VisualBasic.Strings.Trim(mCustomer.Phone);
				return CustomerPhoneRet;
			}
			set
			{
				mCustomer.Phone = value;
			}
		}
		
		public string CustomerNotes
		{
			get
			{
				string CustomerNotesRet = default(string);
				CustomerNotesRet = Microsoft.VisualBasic.Strings.Trim(mCustomer.Notes);
				return CustomerNotesRet;
			}
			set
			{
				mCustomer.Notes = value;
			}
		}
		
		public float CorniceLength
		{
			get
			{
				float CorniceLengthRet = default(float);
				
				foreach (CItem o in Contents) {
				    if (o is CCornice) {
				        // Sums Length over all cornices, so it returns 0 when there are none.
				        CorniceLengthRet += ((CCornice)o).Length;
				    }
				}
				return CorniceLengthRet;
			}
		}
		
		internal modMain.Point3D LightPos
		{
			get
			{
				modMain.Point3D LightPosRet = default(modMain.Point3D);
				LightPosRet = mLightPos;
				return LightPosRet;
			}
		}
		
		public float LightAngle
		{
			get
			{
				float LightAngleRet = default(float);
				LightAngleRet = mLightAngle;
				return LightAngleRet;
			}
		}
		
		public int DownLightCount
		{
			get
			{
				int DownLightCountRet = default(int);
				// Counts the items whose DownLight is set, whether or not they are visible.
				foreach (CItem o in Contents) {
				    if (o.DownLight) {
				        DownLightCountRet += 1;
				    }
				}
				return DownLightCountRet;
			}
		}
		
		/// <summary>
		/// Adds the whole room to the scene: each wall with its doors, windows and tiling, the
		/// floor and ceiling, then every visible item and, while lights are shown, its lights.
		/// </summary>
		public void Create3D()
		{
			foreach (CWall w in colWalls) {
				w.Create3D();
				foreach (CDoor d in w.Doors) {
					d.Create3D();
				}
				foreach (CWindow win in w.Windows) {
					win.Create3D();
				}
				foreach (CTiling t in w.Tiles) {
					t.Create3D();
				}
			}
			// The floor and ceiling come after the walls and before the items.
			AddCF();
			foreach (CItem o in Contents) {
				if (o.Visible) {
					o.Create3D();
					if (ShowLights) {
						o.CreateLighting();
					}
				}
			}
		}

		private void AddCF()
		{
			CPolygon FP = new CPolygon();
			CPolygon CP = new CPolygon();
			
			// The floor takes the wall points in reverse order and the ceiling in forward order,
			// so the two polygons wind in opposite directions to match their Direction values of 1
			// and -1.
			for (int i = colWalls.Count - 1; i >= 0; i--) {
				var w = colWalls[i];
				FP.AddPoint(w[0], 0, w.get_insidePointY(0));
			}
			
			FP.SetFinish(modMain.colType.colFLOOR, true, false);
			FP.Direction = 1;
			
			var Fin = modMain.cMan.get_Texture(modMain.colType.colFLOOR);
			// A carpet or hessian floor texture (compared case-insensitively) gets Shine 0, and
			// every other floor texture gets 2.
			if (string.Compare(Fin, "\\carpet", true) == 0 || string.Compare(Fin, "\\hessian", true) == 0) {
				FP.Shine = 0;
			} else {
				FP.Shine = 2;
			}
			
			FP.FaceType = CPolygon.FaceTypeEnum.ftROOM;
			FP.Flags = 11;
			modMain.Scene.AddFace(FP);
			
			foreach (CWall w2 in colWalls) {
			    CP.AddPoint(w2[0], w2.Height, w2.get_insidePointY(0));
			}
			
			CP.SetFinish(modMain.colType.colCEILING, true, false);
			CP.Direction = -1;
			
			CP.FaceType = CPolygon.FaceTypeEnum.ftROOM;
			CP.Flags = 9;
			modMain.Scene.AddFace(CP);
		}
		
		public void GetSnapPoints()
		{
			foreach (CWall w in colWalls) {
			    w.GetSnapPoints();
			}

			foreach (var o in Contents) {
			    // Selected items contribute no snap points. Wall snap points are gathered in all
			    // three Get*SnapPoints variants.
			    if (!o.Selected) {
			        o.GetSnapPoints();
			    }
			}
		}
		
		public void GetWorktopSnapPoints()
		{
			foreach (var w in colWalls) {
			    w.GetSnapPoints();
			}

			foreach (var o in Contents) {
			    if (o.BaseUnit) {
			        o.GetWorktopSnapPoints();
			    }
			}
		}
		
		public void GetCorniceSnapPoints()
		{
			foreach (var w in colWalls) {
			    w.GetSnapPoints();
			}

			foreach (var o in Contents) {
			    // Cornice snapping uses wall units plus any item whose Top is above 1200.
			    // DrawCorniceSnapPoints uses the same test.
			    if (o.WallUnit || o.Top > 1200) {
			        o.GetCorniceSnapPoints();
			    }
			}
		}
		
		/// <summary>
		/// Wall bodies first, then each wall's tiling, windows and doors over them, then the items
		/// in Contents order (ascending Top), and the selection last so it shows on top.
		/// </summary>
		public void Draw(Graphics g)
		{
			foreach (CWall w in colWalls) {
				w.Draw(g);
			}
			foreach (CWall w in colWalls) {
				foreach (CTiling t in w.Tiles) {
					t.Draw(g);
				}
				foreach (CWindow win in w.Windows) {
					win.Draw(g);
				}
				foreach (CDoor d in w.Doors) {
					// A fresh counter is passed by reference for each door, so any value a door
					// writes to it is discarded.
					int c = 0;
					d.Draw(g, ref c);
				}
			}
			foreach (CItem o in Contents) {
				// DrawAfter items are left for DrawAfter(), which callers run after this pass.
				if (o.Visible && !o.DrawAfter) {
					o.Draw(g);
				}
			}
			modMain.Selection.Draw(g);
		}

		/// <summary>
		/// Items drawn after the room (the lights). In lights mode they are drawn even when hidden.
		/// </summary>
		public void DrawAfter(Graphics g, bool lightsMode)
		{
			foreach (CItem o in Contents) {
				if ((o.Visible || lightsMode) && o.DrawAfter) {
					o.Draw(g);
				}
			}
		}

		/// <summary>
		/// The extents span the inside corners of every wall.
		/// </summary>
		private void CalculateExtents()
		{
			bool first = true;
			foreach (CWall w in colWalls) {
				for (int i = 0; i <= 1; i++) {
					float x = w[i];
					float y = w.get_insidePointY(i);
					// The first point seeds all four bounds, and later points only widen them.
					// With corners (0,0) and (3000,2000), the bounds end as X1=0, X2=3000, Y1=0,
					// Y2=2000.
					if (first || x < X1) X1 = x;
					if (first || x > X2) X2 = x;
					if (first || y < Y1) Y1 = y;
					if (first || y > Y2) Y2 = y;
					first = false;
				}
			}
		}

		public void DrawWorktopSnapPoints(Graphics g)
		{
			foreach (var o in Contents) {
			    if (o.BaseUnit) {
			        o.DrawWorktopSnapPoints(g);
			    }
			}
		}
		
		public void DrawCorniceSnapPoints(Graphics g)
		{
			foreach (var o in Contents) {
			    if (o.WallUnit || o.Top >1200) {
			        o.DrawCorniceSnapPoints(g);
			    }
			}
		}
		
		public void FileRead(CBinaryReader br, bool fMerge = false)
		{
			
			// 536 equals the non-merge header when the customer text is read as byte strings: 500
			// bytes of text, plus 2+2 for the two shorts, plus 8×4 for the ints. In merge mode the
			// current customer and settings are kept.
			byte[] skipped = new byte[536];
			int cItems = 0;
			
			if (fMerge) {
				
				//don't load the colour file etc.. as this is kept from old document
				skipped = br.ReadBytes(536);
			} else {
				
				mCustomer.FileRead(br);
				
				PriceGroupIndex = br.ReadInt16();
				Flags = br.ReadInt16();
				mCornWidth = br.ReadInt32();
				CornHeight = br.ReadInt32();
				PLHeight = br.ReadInt32();
				wUnitDFL = br.ReadInt32();
				lRailHeight = br.ReadInt32();
				surfHeight = br.ReadInt32();
				sDFL = br.ReadInt32();
				mWorktopOverhang = br.ReadInt32();
			}
			
			// A non-merge load with zero walls throws. A merge may have none.
			cItems = br.ReadInt32(); //number of defined walls
			if (cItems == 0 && !fMerge) {
				throw new Exception("Merge Error");
			}
			
			for (int Count = 1; Count <= cItems; Count++) {
				
				CWall W = new CWall();
				// Walls are always read so that the stream moves past them, but in merge mode they
				// are discarded and the current walls stay.
				W.FileRead(br);
				
				if (!fMerge) {
					
					colWalls.Add(W);
					
				}
			}
			
			// The item layout depends on the global file version, which must already be set to
			// this file's version.
			if (modMain.FileFormatVersion >= 8) {
				ReadItems(br, fMerge);
			} else {
				ReadItemsV7(br, fMerge);
			}
			
			if (!fMerge) {
				
				cItems = br.ReadInt32();
				//number of defined EXTRAS- 0 is ok
				
				for (int Count = 1; Count <= cItems; Count++) {
					CScheduleEntry sE = new CScheduleEntry();
					sE.FileRead(br);
					colExtras.Add(sE, null, null, null);
				}
				
				// The extents are recomputed from the loaded walls. The outside points are not,
				// because CalculateOuterPoints is not called here.
				CalculateExtents();
			}
		}
		
		
		/// <summary>
		/// The older layout has three unit blocks, then worktops, cornices and models, each with
		/// its own count. The comments below name the first two unit blocks. Every item goes
		/// through AddUnit, so Contents ends up Top-ordered whatever the file order is.
		/// </summary>
		private void ReadItemsV7(CBinaryReader br, bool fMerge)
		{
			// read base units less than 1200 above floor level
			
			int cItems = br.ReadInt32();
			
			for (int Count = 1; Count <= cItems; Count++) {
				ReadItem(br, fMerge);
			}
			
			// read base units more than 1200 above floor level
			
			cItems = br.ReadInt32();
			
			for (int Count = 1; Count <= cItems; Count++) {
				ReadItem(br, fMerge);
			}
			
			cItems = br.ReadInt32();
			
			for (int Count = 1; Count <= cItems; Count++) {
				ReadItem(br, fMerge);
			}
			
			// read worktops
			
			cItems = br.ReadInt32();
			
			for (int Count = 1; Count <= cItems; Count++) {
				CWorkTop wt = new CWorkTop();
				wt.FileRead(br);
				if (fMerge) {
					// In a merge, each loaded item is also selected, so the merged items form the
					// current selection.
					modMain.Selection.AddItem(wt);
				}
				AddUnit(wt);
			}
			
			// read cornices
			
			cItems = br.ReadInt32();
			
			for (int Count = 1; Count <= cItems; Count++) {
				CCornice c = new CCornice();
				c.FileRead(br);
				if (fMerge) {
					modMain.Selection.AddItem(c);
				}
				AddUnit(c);
			}
			
			// read models
			
			cItems = br.ReadInt32();
			
			for (int Count = 1; Count <= cItems; Count++) {
				CModel m = new CModel();
				m.FileRead(br);
				if (fMerge) {
					modMain.Selection.AddItem(m);
				}
				AddUnit(m);
			}
		}
		
		
		/// <summary>
		/// The version 8 layout has units, worktops and cornices only. Models arrive in the unit
		/// block, and ReadItem sorts them out by the ufMODEL flag.
		/// </summary>
		private void ReadItems(CBinaryReader br, bool fMerge)
		{
			// read base units
			
			int cItems = br.ReadInt32();
			
			for (int Count = 1; Count <= cItems; Count++) {
				
				ReadItem(br, fMerge);

			}
			
			// read worktops
			
			cItems = br.ReadInt32();
			
			for (int Count = 1; Count <= cItems; Count++) {
				
				CWorkTop wt = new CWorkTop();
				wt.FileRead(br);
				if (fMerge) {
					modMain.Selection.AddItem(wt);
				}
				AddUnit(wt);
				
			}
			
			// read cornices
			
			cItems = br.ReadInt32();
			
			for (int Count = 1; Count <= cItems; Count++) {
				
				CCornice c = new CCornice();
				c.FileRead(br);
				if (fMerge) {
					modMain.Selection.AddItem(c);
				}
				AddUnit(c);
				
			}
		}
		
		private void ReadItem(CBinaryReader br, bool fMerge)
		{
			// Peeks at the unit record to choose a subclass, then rewinds so that the chosen
			// item's FileRead reads the whole record itself.
			long p = br.BaseStream.Position;
			var u = br.ReadUnit();
			br.BaseStream.Position = p;
			
			CItem item;
			// Flag tests run in order: a unit with both the model and hob/sink flags becomes a
			// CModel. The \Quadrant file name is matched case-insensitively.
			if ((u.Flags & modUnit.ufMODEL) > 0) {
				item = new CModel();
			} else if ((u.Flags & modUnit.ufHOBSINK) > 0) {
				item = new CHobSink();
			} else if ((u.Flags & modUnit.ufLIGHT) > 0) {
				item = new CLight();
			} else if (string.Compare(u.File1, "\\Quadrant", true) == 0) {
				//Quadrant Hob
				item = new CUnitQ();
			} else {
				item = new CUnit();
			}
			
			item.FileRead(br);
			
			if (fMerge) {
				modMain.Selection.AddItem(item);
			}
			
			AddUnit(item);
		}
		
		/// <summary>
		/// Returns the Thickness of the first worktop whose bounding box fully contains R. It
		/// returns 0 when none does.
		/// </summary>
		public short GetWorktopHeight(RectangleF R)
		{
			short GetWorktopHeightRet = default(short);

		    foreach (var o in Contents) {
		        if (o is CWorkTop) {
		            var wr = o.BoundingBox();
		            if (wr.Contains(R)) {
		                GetWorktopHeightRet = ((CWorkTop)o).Thickness;
		                break;
		            }
		        }
		    }
			
			return GetWorktopHeightRet;
		}
		
		/// <summary>
		/// Only the inside points are set here. The outside points come later from Init via
		/// CalculateOuterPoints.
		/// </summary>
		public void AddWall(double cx, double cy, double nx, double ny, double angle, double lN, double wd, float ht)
		{
			CWall aW = new CWall();
			aW.Init(angle, ht, wd, lN);
			aW.setInsidePoints(0, cx, cy);
			aW.setInsidePoints(1, nx, ny);
			colWalls.Add(aW);
		}
		
		/// <summary>
		/// Sets the price on every unit or model whose UserCode matches Code, ignoring case.
		/// Neither reference argument is changed.
		/// </summary>
		public void ChangeUnitPrice(ref string Code, ref float P)
		{
			foreach (var o in Contents) {
			    if ((o is CModel || o is CUnit) && string.Compare(o.UserCode, Code, true) == 0) {
			        o.Price = P;
			    }
			}
		}
		
		public void UpdateLightPos()
		{
			// The light starts over the centre of the extents, e.g. X1=0, X2=3000 gives X=1500. It
			// sits 10 above the first wall's height, or at 2440 with no walls.
			mLightPos.X = (X1 + X2) / 2;
			mLightPos.Y = 2440; // 10mm above top of cabs
			if (colWalls.Count > 0) {
				mLightPos.Y = colWalls[0].Height + 10;
			}
			mLightPos.Z = (Y1 + Y2) / 2;
			
			// Each window overwrites the position and angle, so the last window of the last wall
			// that has one wins. With no windows, mLightAngle keeps its previous value.
			foreach (CWall w in colWalls) {
			    foreach (CWindow Win in w.Windows) {
			        mLightPos = Win.LightPos;
			        mLightAngle = (float)w.angle;
			    }
			}
		}
		
		private void EmptyCollection(ref Microsoft.VisualBasic.Collection col)
		{
			// Removes index 1 Count times, which empties the 1-based collection front to back.
			int max = col.Count;
			for (int count = 1; count <= max; count++) {
				col.Remove(1);
			}
		}
		
		public CItem FindUppermostItem(float X, float Y)
		{
			CItem FindUppermostItemRet = default(CItem);


			// always select extractor etc on top
			foreach (var o in Contents) {
			    // The first pass matches a visible item coded SLOPEC (any case) or any CLight,
			    // even a hidden one. Because Contents is in ascending Top order, the last match is
			    // the one with the highest Top.
			    if ((o.Visible && string.Compare(o.Code, "SLOPEC", true) == 0 || o is CLight) && o.OnMe(X, Y, false)) {
			        FindUppermostItemRet = o;
			    }
			}

			// Other visible items are tried only when the first pass finds nothing, so SLOPEC
			// items and lights win over anything beneath them.
			if (FindUppermostItemRet == null) {
				foreach (var o in Contents) {
				    if (o.Visible && !(string.Compare(o.Code, "SLOPEC", true) == 0) && !(o is CLight) && o.OnMe(X, Y, false)) {
				        FindUppermostItemRet = o;
				    }
				}
			}
			
			return FindUppermostItemRet;
		}
		
		public CItem FindAlignItem(ref float X, ref float Y, ref PointF P1, ref PointF P2, bool fPoint)
		{
			// check for last element in scene first
			// it is likely to be most recent item added

			CItem Item = null;
			float ItemX = 0, ItemY = 0;
			// Scans from the highest Top down. tX and tY are copies, so a miss never moves X or Y.
			for (int i = Contents.Count - 1; i >= 0; i--) {
				var o = Contents[i];
				if (o is CUnit || o is CModel) {
					float tX = X, tY = Y;
					bool Result = fPoint ? o.OnPoint(ref tX, ref tY) : o.OnEdge(ref tX, ref tY, ref P1, ref P2);
					if (Result) {
						// A unit whose snap hits and that also lies under the original point is
						// returned at once. Otherwise the topmost hit is kept as the fallback.
						if (o.OnMe(X, Y, true)) {
							X = tX;
							Y = tY;
							return o;
						}
						if (Item == null) {
							Item = o;
							ItemX = tX;
							ItemY = tY;
						}
					}
				}
			}
			
			if (Item != null) {
				X = ItemX;
				Y = ItemY;
			}
			
			return Item;
		}
		
		public bool FindAlignTarget(ref float X, ref float Y, ref PointF P1, ref PointF P2, bool fPoint)
		{
			// Uses the walls of the global modMain.Room rather than colWalls. Walls are tried
			// before units and models, which are scanned in ascending Top order, and the first hit
			// moves X and Y and returns true.
			foreach (CWall w in modMain.Room.Walls) {
				float tX = X, tY = Y;
				bool Result = fPoint ? w.OnPoint(ref tX, ref tY) : w.OnEdge(ref tX, ref tY, ref P1, ref P2, 0);
				if (Result) {
					X = tX;
					Y = tY;
					return true;
				}
			}
			
			foreach (var o in Contents) {
				if (o is CUnit || o is CModel) {
					float tX = X, tY = Y;
					bool Result = fPoint ? o.OnPoint(ref tX, ref tY) : o.OnEdge(ref tX, ref tY, ref P1, ref P2);
					if (Result) {
						X = tX;
						Y = tY;
						return true;
					}
				}
			}
			
			return false;
		}
		
		public RectangleF BoundingBox
		{
			get
			{
				// Starts from the wall extents when walls exist and then unions every item's box.
				// A room with no walls and no items returns an empty default rectangle.
				bool unset = true;
				RectangleF rfRet = default(RectangleF);
				
				// if we have walls, then set to that
				if (Walls.Count > 0) {
					PointF p = new PointF(X1, Y1);
					rfRet.Location = p;
					SizeF s = new SizeF(X2 - X1, Y2 - Y1);
					rfRet.Size = s;
					unset = false;
				}
				
				foreach (var i in Contents) {
					if (unset) {
						rfRet = i.BoundingBox();
					} else {
						rfRet = RectangleF.Union(rfRet, i.BoundingBox());
					}
					unset = false;
				}
				
				return rfRet;
			}
		}
	}


}
