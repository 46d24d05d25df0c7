/*
 * Places one catalogue unit in a room design and draws it both as a plan symbol and as an OpenGL
 * model. Init, FileRead and Clone bind the unit record mU. ReadDims then reads the unit's base
 * size and its tap and shower anchors from the plans text. Resize builds the centred footprint,
 * snap, tap and light points and loads the .2dp plan outline. Rotate turns these local point sets,
 * and GetPoints adds the X,Y position whenever they are drawn or hit-tested. On the 3D side,
 * Create3D registers the model with the scene, and CreateGL, CreateGLShadow and LoadGlass draw the
 * .3dm or .obj mesh under the transform from SetGLScale. ReadDims must run before Resize because
 * the scaling divides by the base sizes it reads, and Rotate must follow Resize because Resize
 * rebuilds every point set unrotated.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Tao.OpenGl;

namespace LORDETRA
{
	[OptionText]
	internal class CModel : CItem
	{
		/// <summary>
		/// Unit record that supplies the current width, depth, height, code, flags and asset file
		/// names. Nearly every property and drawing step reads from it.
		/// </summary>
		private modUnit.TUnit mU;

		/// <summary>
		/// Plan position of the unit's centre. In 3D, X stays X and the plan Y becomes the GL Z
		/// axis (see CentrePoint and SetGLScale).
		/// </summary>
		private float X;

		private float Y;

		/// <summary>
		/// Orientation in degrees, built up by Rotate. The GL code applies it negated about the
		/// vertical Y axis.
		/// </summary>
		private double unitOrientation;

		/// <summary>
		/// Height of the unit's base above the floor. It is the vertical GL translation and the
		/// starting level for Top, CentrePoint and AddFlue.
		/// </summary>
		private short mDatum;

		/// <summary>
		/// Bit set holding ofHAND (1), which picks the second shower anchor, the other panel end
		/// and the R/L ShowerSS files, and ofLIGHT (4), which marks a downlight.
		/// </summary>
		private int mOptionFlags;

		private float mOldPrice;

		private bool mSelected;

		/// <summary>
		/// The four footprint corners, centred on the origin in the unit's local frame and turned
		/// by Rotate. Resize writes them in the order (-w/2,-d/2), (w/2,-d/2), (w/2,d/2),
		/// (-w/2,d/2).
		/// </summary>
		private PointF[] Points;

		/// <summary>
		/// Number of entries in SnapPoints that GetSnapPoints publishes. When it is 0, nothing is
		/// added and SnapPoints is left as it was.
		/// </summary>
		private int noSnapPoints;

		/// <summary>
		/// Count of the extra polylines in Polylines, that is, those after the first polyline of
		/// the .2dp file.
		/// </summary>
		private int noPolyLines;

		private PointF[] SnapPoints;

		/// <summary>
		/// True when a .2dp outline asset exists for the unit. Drawing and hit-testing then use
		/// Poly instead of the plain rectangle.
		/// </summary>
		private bool mfPoly;

		private bool mfGlazed;

		/// <summary>
		/// mDepth, mWidth and mHeight are the base sizes from the plans text that the assets are
		/// authored at. Ratios such as mU.Width / mWidth scale the assets to the unit's current
		/// size.
		/// </summary>
		private short mDepth;

		private short mWidth;

		private short mHeight;

		/// <summary>
		/// Colour override; -1 means none. Only CreateAsFlue and CreateAsSubModel set it, and
		/// SetGLColour layers 0, 1 and 8 honour it.
		/// </summary>
		private long mColour;

		/// <summary>
		/// Single downlight centre in local coordinates, rotated with the unit. LRad is the radius
		/// of its plan circle.
		/// </summary>
		private PointF[] LP;

		private float LRad;

		private const short ofHAND = 1;

		private const int ofLIGHT = 4;

		/// <summary>
		/// Main plan outline, read first from the .2dp and scaled by Magnify.
		/// </summary>
		private modMain.TPolylineF Poly;

		/// <summary>
		/// Further .2dp polylines, drawn as open shapes. For some tap codes OnMe also uses them as
		/// hit areas.
		/// </summary>
		private modMain.TPolylineF[] Polylines;

		/// <summary>
		/// Anchor read from the plans text: X across the width, Y up, Z across the depth, and a as
		/// a turn in degrees about the vertical.
		/// </summary>
		private struct TPosition
		{
			public float X;

			public float Y;

			public float Z;

			public float a;
		}

		private TPosition TapPos;

		/// <summary>
		/// Two shower anchors, read one per shower option. Index 1 is used when ofHAND is set,
		/// index 0 otherwise.
		/// </summary>
		private TPosition[] ShowerPos;

		/// <summary>
		/// Plan outline of the shower head, read from Shower1.2dp and moved onto the selected
		/// shower anchor.
		/// </summary>
		private modMain.TPolylineF PolyShower;

		/// <summary>
		/// Tap markers: index 0 is the tap anchor, and indexes 1 and 2 lie 85 units on either side
		/// of it before the anchor turn is applied.
		/// </summary>
		private PointF[] TapPoints;

		private CTextureManager TM;

		/// <summary>
		/// SwapHinge does nothing unless this is true. It is true when the unit has more than one
		/// shower option or its code starts with PANEL G.
		/// </summary>
		public override bool FlipHinge
		{
			get
			{
				return ((mU.ShowerOptions() > 1) || Code.StartsWith("PANEL G"));
			}
		}

		public override bool CanLight
		{
			get
			{
				return mU.ChimneyHood();
			}
		}

		public override bool DownLight
		{
			// The downlight is on when the ofLIGHT bit of mOptionFlags is set.
			get
			{
				return ((mOptionFlags & ofLIGHT) > 0);
			}
			set
			{
				if (value)
				{
					mOptionFlags |= ofLIGHT;
				}
				else
				{
					// -5 is the bitwise complement of ofLIGHT (4), so only that bit is cleared and
					// ofHAND is kept.
					mOptionFlags &= -5;
				}
				// Both turning the light on and turning it off mark the design as changed.
				modMain.Def.Dirty = true;
			}
		}

		public override bool Costed
		{
			get
			{
				return mU.CostedItem();
			}
		}

		public override bool WallUnit
		{
			get
			{
				return ((mU.Flags & modUnit.ufWALLU) > 0);
			}
		}

		/// <summary>
		/// SnapPoints, Poly and Polylines stay unset until Resize runs, so Init or FileRead must be
		/// called before the model is drawn or rotated.
		/// </summary>
		public CModel()
		{
			Points = new PointF[4];
			mColour = -1L;
			LP = new PointF[1];
			ShowerPos = new TPosition[2];
			TapPoints = new PointF[3];
		}

		/// <summary>
		/// Sets up a newly placed unit at the origin with no rotation, already selected.
		/// GetInitialDatum runs last because it needs Code and the unit height. When no code
		/// matches, mDatum keeps its default of 0.
		/// </summary>
		public void Init(modUnit.TUnit U)
		{
			mU = U;
			ReadDims();
			Resize();
			X = 0f;
			Y = 0f;
			unitOrientation = 0.0;
			Selected = true;
			GetInitialDatum();
		}

		/// <summary>
		/// Rebuilds a unit from saved values. Resize leaves the points unrotated and a new object
		/// starts at orientation 0, so Rotate(rot) both turns the points and sets unitOrientation
		/// to rot.
		/// </summary>
		private void Init(modUnit.TUnit U, float XV, float YV, double rot, short Datum, int Flags)
		{
			mU = U;
			ReadDims();
			Resize();
			X = XV;
			Y = YV;
			mOptionFlags = Flags;
			mDatum = Datum;
			Rotate(rot);
		}

		public CTextureManager TextureManager
		{
			get
			{
				return TM;
			}
			set
			{
				TM = value;
			}
		}

		/// <summary>
		/// The copy takes the unit, position, orientation, datum and option flags. Selection,
		/// OldPrice, mColour and the texture manager are not carried over.
		/// </summary>
		public override CItem Clone
		{
			get
			{
				CModel model = new CModel();
				model.Init(mU, X, Y, unitOrientation, mDatum, mOptionFlags);
				return model;
			}
		}

		/// <summary>
		/// Swaps in another unit record. Orientation is zeroed before Resize because Resize
		/// rebuilds the points unrotated, and Rotate(oldRot) then restores both the angle and the
		/// point sets. ReadDims is not called, so the base sizes and anchors from before the swap
		/// stay in place.
		/// </summary>
		internal override void Change(modUnit.TUnit U)
		{
			mU = U;
			double oldRot = unitOrientation;
			unitOrientation = 0.0;
			Resize();
			Rotate(oldRot);
			modMain.Def.Dirty = true;
		}

		/// <summary>
		/// Scans the shared plans text for a line equal to mU.File1, ignoring case. The next line
		/// holds "width depth height", for example "600 450 850". One anchor line follows if the
		/// unit has tap options, then one line per shower option. Any failure, such as no match, a
		/// short line or a bad number, is rethrown with the file name.
		/// </summary>
		private void ReadDims()
		{
			StringReader file = modMain.Def.SrPlans;
			try
			{
				string line;
				do
				{
					line = file.ReadLine();
					if (line == null)
					{
						// A null line means the text ended without a match. The throw sends this
						// case to the catch below so it is reported with the file name.
						throw new Exception();
					}
				}
				while (!(string.Compare(line, mU.File1, true) == 0));
				// The split limit of 3 keeps anything after the second space in the third part,
				// which then has to convert to a short.
				string[] parts = Strings.Split(file.ReadLine(), " ", 3, CompareMethod.Text);
				mWidth = Conversions.ToShort(parts[0]);
				mDepth = Conversions.ToShort(parts[1]);
				mHeight = Conversions.ToShort(parts[2]);
				if (mU.TapOptions() > 0)
				{
					parts = Strings.Split(file.ReadLine(), " ", 4, CompareMethod.Text);
					TapPos.X = Conversions.ToSingle(parts[0]);
					TapPos.Y = Conversions.ToSingle(parts[1]);
					TapPos.Z = Conversions.ToSingle(parts[2]);
					TapPos.a = Conversions.ToSingle(parts[3]);
				}
				// ShowerPos has two slots. Each shower option contributes one "X Y Z a" line, read
				// in order.
				int loopTo = mU.ShowerOptions() - 1;
				for (int iVal = 0; iVal <= loopTo; iVal++)
				{
					parts = Strings.Split(file.ReadLine(), " ", 4, CompareMethod.Text);
					ShowerPos[iVal].X = Conversions.ToSingle(parts[0]);
					ShowerPos[iVal].Y = Conversions.ToSingle(parts[1]);
					ShowerPos[iVal].Z = Conversions.ToSingle(parts[2]);
					ShowerPos[iVal].a = Conversions.ToSingle(parts[3]);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				throw new Exception("Error while processing Plans.def : file = " + Strings.Trim(mU.File1));
			}
			finally
			{
				// The shared plans reader is closed in finally, both after success and after
				// failure.
				file.Close();
			}
		}

		/// <summary>
		/// Rebuilds all local point sets from the current unit size at orientation 0. For example,
		/// width 600 and depth 450 give corners (-300,-225), (300,-225), (300,225), (-300,225).
		/// Callers apply the orientation afterwards with Rotate.
		/// </summary>
		private void Resize()
		{
			int Ind = 0;
			// The negation is computed as an int, cast back to short and then divided as a float,
			// so an odd width gives a half unit: width 601 gives -300.5.
			Points[0].X = (float)(short)(-mU.Width) / 2f;
			Points[0].Y = (float)(short)(-mU.Depth) / 2f;
			Points[1].X = (float)mU.Width / 2f;
			Points[1].Y = (float)(short)(-mU.Depth) / 2f;
			Points[2].X = (float)mU.Width / 2f;
			Points[2].Y = (float)mU.Depth / 2f;
			Points[3].X = (float)(short)(-mU.Width) / 2f;
			Points[3].Y = (float)mU.Depth / 2f;
			// Tap and snap points are taken from TapPos and the fresh rectangle, so they must be
			// built here, before any rotation.
			GetTapPoints();
			GetSnapPointsResize();
			GetLightPosition();
			mfGlazed = modMain.AssetExists(FileGlazing());
			string File = File2D();
			mfPoly = modMain.AssetExists(File);
			// Without a .2dp file, Poly and Polylines keep whatever they held before, and the
			// shower head points are not rebuilt.
			if (!mfPoly)
			{
				return;
			}
			CBinaryReader r = new CBinaryReader(modMain.GetAsset(File));
			try
			{
				// The first polyline is the main outline. Each further polyline grows Polylines by
				// one slot, and since Ind starts at 0 the array is rebuilt from scratch on every
				// call.
				Poly = r.ReadPolyline();
				Magnify(ref Poly);
				while (r.PeekChar() != -1)
				{
					modMain.TPolylineF P = r.ReadPolyline();
					Magnify(ref P);
					Polylines = (modMain.TPolylineF[])Utils.CopyArray(Polylines, new modMain.TPolylineF[Ind + 1]);
					Polylines[Ind] = P;
					Ind++;
				}
				noPolyLines = Ind;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				modMain.ReportFileReadError(File, ex.Message);
				ProjectData.ClearProjectError();
			}
			finally
			{
				r.Close();
			}
			GetShowerHeadPoints();
		}

		/// <summary>
		/// Scales outline points from the base size to the current unit size, per axis. Example:
		/// base 600x450 and unit 900x450 multiply X by 1.5 and leave Y unchanged. Nothing changes
		/// when both width and depth match.
		/// </summary>
		private void Magnify(ref modMain.TPolylineF Pline)
		{
			if (mU.Width != mWidth | mU.Depth != mDepth)
			{
				int loopTo = Pline.cPts - 1;
				for (int i = 0; i <= loopTo; i++)
				{
					Pline.P[i].X = Pline.P[i].X * (float)mU.Width / (float)mWidth;
					Pline.P[i].Y = Pline.P[i].Y * (float)mU.Depth / (float)mDepth;
				}
			}
		}

		/// <summary>
		/// The light sits on the centre line, one sixth of the depth towards the -Y side. The
		/// radius is half of the smallest of 100, depth/1.5 and width. Depth 450 and width 600 give
		/// min(100, 300, 600)/2 = 50, while depth 120 gives 80/2 = 40.
		/// </summary>
		private void GetLightPosition()
		{
			LP[0].X = 0f;
			LP[0].Y = (float)(short)(-mU.Depth) / 6f;
			LRad = Math.Min(100f, Math.Min((float)mU.Depth / 1.5f, mU.Width)) / 2f;
		}

		public override bool Selected
		{
			get
			{
				return mSelected;
			}
			set
			{
				mSelected = value;
			}
		}

		public override short Datum
		{
			get
			{
				return mDatum;
			}
			set
			{
				mDatum = value;
				modMain.Def.Dirty = true;
			}
		}

		public override int Flags
		{
			get
			{
				return mU.Flags;
			}
		}

		internal override modUnit.TUnit U
		{
			get
			{
				return mU;
			}
		}

		public override bool SquareCorner
		{
			get
			{
				return mU.SquareCorner();
			}
		}

		public override bool ChimneyHood
		{
			get
			{
				return mU.ChimneyHood();
			}
		}

		public override double Angle
		{
			get
			{
				return unitOrientation;
			}
		}

		/// <summary>
		/// 3D centre with Y as the vertical axis: the base datum plus half the height. The plan Y
		/// becomes Z.
		/// </summary>
		internal modMain.Point3D CentrePoint
		{
			get
			{
				modMain.Point3D p = default(modMain.Point3D);
				p.X = X;
				p.Y = mDatum + (float)mU.Height / 2f;
				p.Z = Y;
				return p;
			}
		}

		public override string Code
		{
			get
			{
				return Strings.Trim(mU.Code);
			}
		}

		public override string UserCode
		{
			get
			{
				return Strings.Trim(mU.UserCode);
			}
		}

		public override string Description
		{
			get
			{
				return Strings.Trim(mU.Description);
			}
		}

		public override short Width
		{
			get
			{
				return mU.Width;
			}
		}

		public override short Depth
		{
			get
			{
				return mU.Depth;
			}
		}

		public override short Height
		{
			get
			{
				return mU.Height;
			}
		}

		public override float Price
		{
			get
			{
				return mU.Price;
			}
			set
			{
				mU.Price = value;
			}
		}

		public override float OldPrice
		{
			get
			{
				return mOldPrice;
			}
			set
			{
				mOldPrice = value;
			}
		}

		public override float CentreUnitX
		{
			get
			{
				return X;
			}
		}

		public override float CentreUnitY
		{
			get
			{
				return Y;
			}
		}

		public string Texture
		{
			get
			{
				return mU.Face1;
			}
		}

		/// <summary>
		/// Top level used for stacking. Codes containing "SHOWER " give datum+120, Chair gives
		/// datum plus half the height, and StoolB gives datum plus height*680/800, rounded. Every
		/// other code gives datum+height. Example: StoolB with height 800 gives datum+680. All
		/// matches ignore case.
		/// </summary>
		public override int Top
		{
			get
			{
				return (!(Strings.InStr(Code, "SHOWER ", CompareMethod.Text) > 0)) ? ((string.Compare(Code, "Chair", true) != 0) ? ((string.Compare(Code, "StoolB", true) != 0) ? (mDatum + mU.Height) : (mDatum + (int)Math.Round((double)(int)mU.Height * 680.0 / 800.0))) : (mDatum + (int)Math.Round((double)mU.Height / 2.0))) : (mDatum + 120);
			}
		}

		public bool Glazed
		{
			get
			{
				return mfGlazed;
			}
		}

		public override bool BaseUnit
		{
			get
			{
				return (mU.Flags & modUnit.ufBASEU) > 0;
			}
		}

		/// <summary>
		/// The BASIN CT prefix check uses ordinary StartsWith, which is case-sensitive, while TAP
		/// MMT is compared ignoring case. Other units fall back to the ufWORKTOP_LEVEL flag.
		/// </summary>
		public override bool SnapToWorktopLevel
		{
			get
			{
				if (Code.StartsWith("BASIN CT"))
				{
					return true;
				}
				if (string.Compare(Code, "TAP MMT", true) == 0)
				{
					return true;
				}
				return (mU.Flags & modUnit.ufWORKTOP_LEVEL) > 0;
			}
		}

		public override bool SnapToBathLevel
		{
			// True only for the listed screen, tap and accessory codes, compared ignoring case.
			get
			{
				string code = Code;
				if (string.Compare(code, "SCREEN FR", true) != 0 && string.Compare(code, "SCREEN FRH", true) != 0 && string.Compare(code, "SCREEN FL", true) != 0 && string.Compare(code, "SCREEN FLH", true) != 0 && string.Compare(code, "SCREEN C4", true) != 0 && string.Compare(code, "SCREEN C5", true) != 0 && string.Compare(code, "SCREEN SL", true) != 0 && string.Compare(code, "SCREEN SR", true) != 0 && string.Compare(code, "TAP TT", true) != 0 && string.Compare(code, "TAP MM", true) != 0 && string.Compare(code, "TAP DM", true) != 0 && string.Compare(code, "TAP ST", true) != 0 && string.Compare(code, "TAP SM", true) != 0 && string.Compare(code, "TAP SL", true) != 0 && string.Compare(code, "TAP RL", true) != 0 && string.Compare(code, "RubberD", true) != 0 && string.Compare(code, "SoapDish", true) != 0)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Plan bounding rectangle of the placed unit. BASIN CTR and BASIN CTS use the footprint
		/// shrunk by 50 scaled by the depth ratio: depth 900 on a base of 450 shrinks it by 100.
		/// The listed bath, shower and tray codes use the positioned Poly outline, and every other
		/// code uses the footprint.
		/// </summary>
		public override RectangleF BoundingBox()
		{
			PointF[] Pts;
			if (string.Compare(Code, "BASIN CTR", true) == 0 | string.Compare(Code, "BASIN CTS", true) == 0)
			{
				Pts = GetPoints(ref Points);
				modFunctions.ShrinkPolygon(ref Pts, (int)Math.Round(50.0 * ((double)(short)mU.Depth / (double)(short)mDepth)));
			}
			else if (string.Compare(Code, "BATH SHL", true) == 0 | string.Compare(Code, "BATH SHR", true) == 0 | string.Compare(Code, "BATH SYL", true) == 0 | string.Compare(Code, "BATH SYR", true) == 0 | string.Compare(Code, "BATH OCL", true) == 0 | string.Compare(Code, "BATH OCR", true) == 0 | string.Compare(Code, "SHOWER CQ", true) == 0 | string.Compare(Code, "TRAY CQ", true) == 0)
			{
				Pts = GetPoints(ref Poly.P);
			}
			else
			{
				Pts = GetPoints(ref Points);
			}
			return modFunctions.BoundingRectangle(Pts);
		}

		/// <summary>
		/// Builds a closed path from the positioned main outline Poly, whether or not mfPoly is
		/// set.
		/// </summary>
		public GraphicsPath OutlinePath()
		{
			checked
			{
				GraphicsPath gp = new GraphicsPath();
				PointF[] Pts = GetPoints(ref Poly.P);
				gp.AddPolygon(Pts);
				return gp;
			}
		}

		/// <summary>
		/// Hit test. The footprint rectangle must contain the point first. Unless BBOnly is set or
		/// the code is PANEL S, the test is narrowed to the .2dp outline when one exists. The X and
		/// Y parameters hide the fields, but GetPoints still offsets by the fields.
		/// </summary>
		public override bool OnMe(float X, float Y, bool BBOnly = false)
		{
			bool res = modFunctions.PtInPolygon(X, Y, GetPoints(ref Points));
			if (!(BBOnly || string.Compare(Code, "PANEL S", true) == 0))
			{
				if (res && mfPoly)
				{
					res = modFunctions.PtInPolygon(X, Y, GetPoints(ref Poly.P));
					// For TAP TT the first extra polyline also counts as a hit area, and for TAP
					// WB the first two do. Their .2dp files must hold that many extra polylines.
					if ((string.Compare(Code, "TAP TT", true) == 0 | string.Compare(Code, "TAP WB", true) == 0))
					{
						if (!res)
						{
							res = modFunctions.PtInPolygon(X, Y, GetPoints(ref Polylines[0].P));
						}
						if (!res && string.Compare(Code, "TAP WB", true) == 0)
						{
							res = modFunctions.PtInPolygon(X, Y, GetPoints(ref Polylines[1].P));
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Walks the footprint edges in order, including the closing edge from the last corner back
		/// to the first. On the first edge within SnapMan.Tolerance whose XY flag comes back set, X
		/// and Y are moved to the result point, L1 and L2 receive the edge ends, and the method
		/// returns true.
		/// </summary>
		internal override bool OnEdge(ref float X, ref float Y, ref PointF L1, ref PointF L2)
		{
			checked
			{
				PointF[] Pts = GetPoints(ref Points);
				PointF res = default(PointF);
				bool XY = false;
				int loopTo = Information.UBound(Pts);
				for (int i = 0; i <= loopTo; i++)
				{
					PointF P1 = Pts[i];
					PointF P2;
					if (i == Information.UBound(Pts))
					{
						P2 = Pts[0];
					}
					else
					{
						P2 = Pts[i + 1];
					}
					if ((double)modFunctions.PtToLine(X, Y, P1, P2, ref res, ref XY) < modMain.SnapMan.Tolerance && XY)
					{
						X = res.X;
						Y = res.Y;
						L1 = P1;
						L2 = P2;
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Snaps X and Y onto the first footprint corner within SnapMan.Tolerance, in the order of
		/// Points. It returns false and leaves them unchanged when no corner is near.
		/// </summary>
		public override bool OnPoint(ref float X, ref float Y)
		{
			checked
			{
				PointF[] Pts = GetPoints(ref Points);
				int loopTo = Information.UBound(Pts);
				for (int i = 0; i <= loopTo; i++)
				{
					if (modFunctions.WithinDistance(X, Y, Pts[i].X, Pts[i].Y, modMain.SnapMan.Tolerance))
					{
						X = Pts[i].X;
						Y = Pts[i].Y;
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// True only when all four positioned corners pass R.Contains, so a unit lying partly
		/// outside R is rejected.
		/// </summary>
		public override bool InRectangle(RectangleF R)
		{
			checked
			{
				PointF[] Pts = GetPoints(ref Points);
				int loopTo = Information.UBound(Pts);
				for (int i = 0; i <= loopTo; i++)
				{
					if (!R.Contains(Pts[i]))
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Only the centre moves. Every local point set is relative to it and needs no update.
		/// </summary>
		public override void TranslateBy(float dx, float dy)
		{
			X += dx;
			Y += dy;
		}

		/// <summary>
		/// Registers the model for drawing, then adds reflection faces from the .3dr asset, a flue
		/// for chimney hoods, and code-specific extra faces and handles.
		/// </summary>
		public override void Create3D()
		{
			modMain.Scene.AddModel(this);
			LoadReflectionFaces();
			if (mU.ChimneyHood())
			{
				AddFlue();
			}
			CreateExtras();
		}

		public override void CreateLighting()
		{
			// The light is placed at the downlight point offset by the unit position, at height
			// mDatum, with the plan Y passed as the depth coordinate.
			if (DownLight)
			{
				modMain.Scene.AddLight(LP[0].X + X, mDatum, LP[0].Y + Y, modMain.cMan.get_Colour(modMain.colType.colDOWNLIGHT), CLightSource.LightTypeEnum.ltNORMAL);
			}
		}

		/// <summary>
		/// Returns a new array of the local points shifted by the current X,Y. The input array is
		/// left unchanged, so the stored points stay local and rotated.
		/// </summary>
		private PointF[] GetPoints(ref PointF[] iP)
		{
			checked
			{
				int cnt = Information.UBound(iP);
				PointF[] posP = new PointF[cnt + 1];
				for (int i = 0; i <= cnt; i++)
				{
					posP[i].X = iP[i].X + X;
					posP[i].Y = iP[i].Y + Y;
				}
				return posP;
			}
		}

		/// <summary>
		/// The stream must hold the unit, X and Y as doubles, the datum as Int16, the rotation as a
		/// double and the flags as Int32, in that order. The flags are read before ReadDims and
		/// Resize because File2D picks the ShowerSS L/R outline from the ofHAND bit.
		/// </summary>
		public override void FileRead(CBinaryReader br)
		{
			mU = br.ReadUnit(-1L);
			X = (float)br.ReadDouble();
			Y = (float)br.ReadDouble();
			mDatum = br.ReadInt16();
			double rot = br.ReadDouble();
			mOptionFlags = br.ReadInt32();
			ReadDims();
			Resize();
			Rotate(rot);
		}

		public void CreateGL()
		{
			// A texture is bound only when there is a texture manager and mU.Face1 is not empty.
			if (TM != null && !(string.Compare(Texture, "", true) == 0))
			{
				TM.BindTexture(Texture, CTextureManager.TextureType.ttNORMAL);
			}
			// The shower head and taps push and pop their own matrices, so they are drawn before,
			// and separately from, the main transform.
			LoadShowerHead();
			LoadTaps();
			Gl.glPushMatrix();
			// SetGLScale applies the translate, rotate and scale. GL_NORMALIZE is enabled
			// only while scaled, because non-uniform scaling distorts normals.
			bool useScale = SetGLScale();
			if (useScale)
			{
				Gl.glEnable(Gl.GL_NORMALIZE);
			}
			string File3D = this.File3D();
			// An \OBJ\ folder in the path selects the OBJ loader with that folder removed:
			// "\Models\OBJ\Vase" becomes "\Models\Vase.obj".
			if (File3D.Contains("\\OBJ\\"))
			{
				LoadOBJFile((File3D.Replace("\\OBJ", "") + ".obj"), true, true, true);
			}
			else
			{
				// When bit 0x4000 of the unit flags is set, ShowLayer1 is false and mesh layers 1
				// and 9 are not drawn.
				Load3DFile((File3D + ".3dm"), true, true, true, (mU.Flags & 0x4000) == 0);
			}
			if (useScale)
			{
				Gl.glDisable(Gl.GL_NORMALIZE);
			}
			// The mask is drawn before the pop so it shares the model's transform.
			CreateMask();
			Gl.glPopMatrix();
		}

		/// <summary>
		/// Repeats the model transform and mesh for the shadow pass without colours, normals or
		/// missing-file reports. Layers 1 and 9 are always skipped here. Units that CastShadow
		/// rejects draw nothing.
		/// </summary>
		public void CreateGLShadow()
		{
			if (CastShadow())
			{
				Gl.glPushMatrix();
				SetGLScale();
				string File3D = this.File3D();
				if (File3D.Contains("\\OBJ\\"))
				{
					LoadOBJFile((File3D.Replace("\\OBJ", "") + ".obj"), false, false, false);
				}
				else
				{
					Load3DFile((File3D + ".3dm"), false, false, false, false);
				}
				Gl.glPopMatrix();
			}
		}

		/// <summary>
		/// Draws the .msk mesh with every colour channel write-disabled, so the colour buffer is
		/// left unchanged. A missing mask is skipped silently.
		/// </summary>
		private void CreateMask()
		{
			Gl.glColorMask(false, false, false, false);
			Load3DFile(File3D() + ".msk", false, false, false);
			Gl.glColorMask(true, true, true, true);
		}

		/// <summary>
		/// Adds code-specific geometry to the scene. The four BATH DL/DR codes get a front face,
		/// the PANEL GS and GDS codes get handles plus a GDS end block, and the PANEL GDCL and GDCR
		/// codes get handles and a block.
		/// </summary>
		private void CreateExtras()
		{
			checked
			{
				bool fCompany = (mU.Flags & modUnit.ufOVERRIDE_FINISH) > 0;
				string code = mU.Code;
				if (string.Compare(code, "BATH 15 DL", true) == 0 || string.Compare(code, "BATH 17 DL", true) == 0 || string.Compare(code, "BATH 15 DR", true) == 0 || string.Compare(code, "BATH 17 DR", true) == 0)
				{
					modMain.Point3D[] P = new modMain.Point3D[4];
					// The face runs from 5% to 93% of the height, on the plane at local x =
					// depth/2.
					float BottomEdge = (float)mU.Height * 0.93f;
					float TopEdge = (float)mU.Height * 0.05f;
					if (mU.Code.EndsWith("DL"))
					{
						// For DL the face spans z from -0.1W to 0.1W - 0.5W; with W 1500 that is
						// -150 to -600. The DR branch mirrors this, giving 600 to 150.
						P[0] = modFunctions.SetPoint((float)mU.Depth / 2f, TopEdge, (float)(short)(-mU.Width) * 0.1f);
						P[1] = modFunctions.SetPoint((float)mU.Depth / 2f, TopEdge, (float)mU.Width * 0.1f - (float)mU.Width / 2f);
						P[2] = modFunctions.SetPoint((float)mU.Depth / 2f, BottomEdge, (float)mU.Width * 0.1f - (float)mU.Width / 2f);
						P[3] = modFunctions.SetPoint((float)mU.Depth / 2f, BottomEdge, (float)(short)(-mU.Width) * 0.1f);
					}
					else
					{
						P[0] = modFunctions.SetPoint((float)mU.Depth / 2f, TopEdge, (float)mU.Width / 2f - (float)mU.Width * 0.1f);
						P[1] = modFunctions.SetPoint((float)mU.Depth / 2f, TopEdge, (float)mU.Width * 0.1f);
						P[2] = modFunctions.SetPoint((float)mU.Depth / 2f, BottomEdge, (float)mU.Width * 0.1f);
						P[3] = modFunctions.SetPoint((float)mU.Depth / 2f, BottomEdge, (float)mU.Width / 2f - (float)mU.Width * 0.1f);
					}
					int loopTo = Information.UBound(P);
					for (int i = 0; i <= loopTo; i++)
					{
						// Each corner is turned by orientation+90, then lifted by the datum and
						// moved to the unit position, with the plan Y going into Z.
						modFunctions.Rotate3D(ref P[i], 90.0 + unitOrientation);
						P[i].X += X;
						P[i].Y += mDatum;
						P[i].Z += Y;
					}
					CPolygon Face = new CPolygon(P[0], P[1], P[2], P[3]);
					Face.Graphic = mU.Face1;
					Face.FaceType = CPolygon.FaceTypeEnum.ftLIGHT;
					// The OR combines to 0x91.
					Face.Flags = 17 | 0x10 | 0x80;
					// Colour order: the fascia colour when UseFasciaColourBP is on, otherwise the
					// unit finish under ufOVERRIDE_FINISH, otherwise the appliance colour.
					if (modMain.cMan.UseFasciaColourBP)
					{
						Face.Color = modMain.cMan.get_Colour(modMain.colType.colUDOOR);
					}
					else
					{
						Face.Color = fCompany ? mU.Finish.Colour : modMain.cMan.get_Colour(modMain.colType.colAPP);
					}
					modMain.Scene.AddFace(Face, true);
					Face = null;
				}
				else if (string.Compare(code, "PANEL GS", true) == 0 || string.Compare(code, "PANEL GDS", true) == 0)
				{
					modMain.Point3D handle;
					// The handle sits 50 units in from one end along the local depth axis, with
					// the end chosen by ofHAND, at half height. It is turned about the unit centre
					// by orientation-90, and two handles facing opposite ways are added at that
					// point.
					if ((mOptionFlags & ofHAND) > 0)
					{
						handle = modFunctions.SetPoint(X + (float)(int)mU.Depth / 2f - 50f, (float)mDatum + (float)mU.Height / 2f, Y);
					}
					else
					{
						handle = modFunctions.SetPoint(X - (float)(int)mU.Depth / 2f + 50f, (float)mDatum + (float)mU.Height / 2f, Y);
					}
					modFunctions.Rotate3D(ref handle, unitOrientation - 90.0, X, Y);
					modMain.Scene.AddHandle(handle.X, handle.Y, handle.Z, (float)unitOrientation - 90f);
					modMain.Scene.AddHandle(handle.X, handle.Y, handle.Z, (float)unitOrientation + 90f);
					if (string.Compare(mU.Code, "PANEL GDS", true) == 0)
					{
						// GDS also gets a 50x25 block from datum to datum+height at the end
						// opposite the handle, offset half its depth so it straddles the centre
						// line.
						modMain.Point3D[] BasePts = new modMain.Point3D[4];
						modMain.Point3D[] TopPts = new modMain.Point3D[4];
						float Width = 50f;
						float Depth = 25f;
						BasePts[0] = modFunctions.SetPoint(0f, mDatum, 0f);
						BasePts[1] = modFunctions.SetPoint(0f, mDatum, Depth);
						BasePts[2] = modFunctions.SetPoint(Width, mDatum, Depth);
						BasePts[3] = modFunctions.SetPoint(Width, mDatum, 0f);
						int i = 0;
						do
						{
							if ((mOptionFlags & ofHAND) > 0)
							{
								BasePts[i].X += X - (float)(int)mU.Depth / 2f;
							}
							else
							{
								BasePts[i].X += X + (float)(int)mU.Depth / 2f;
							}
							BasePts[i].Z += Y - Depth / 2f;
							modFunctions.Rotate3D(ref BasePts[i], unitOrientation - 90.0, X, Y);
							// Each top corner is a copy of its base corner raised to datum+height,
							// so the block is a vertical prism.
							TopPts[i] = BasePts[i];
							TopPts[i].Y = (int)mDatum + (int)mU.Height;
							i++;
						}
						while (i <= 3);
						CUnit u = new CUnit();
						u.AddObjectPlain(BasePts, TopPts, true, true, false, true, modMain.colType.colSTEEL);
					}
				}
				else if (string.Compare(code, "PANEL GDCL", true) == 0 || string.Compare(code, "PANEL GDCR", true) == 0)
				{
					// Sign is -1 for codes ending in L and 1 for codes ending in R. It mirrors the
					// handle and block positions across the width.
					short Sign = -1;
					if (mU.Code.EndsWith("R"))
					{
						Sign = 1;
					}
					modMain.Point3D handle;
					double Spin;
					if ((mOptionFlags & ofHAND) > 0)
					{
						// With ofHAND set, the handle is 50 in from the -depth end and a quarter
						// of the width towards -Sign, and its heading gains Sign*45 degrees.
						// Otherwise it sits at the +depth end and half the width towards Sign,
						// with no extra turn.
						handle = modFunctions.SetPoint((float)(short)(-mU.Depth) / 2f + 50f, (float)mDatum + (float)mU.Height / 2f, (float)(short)((int)(short)(-Sign) * mU.Width) * 0.25f);
						Spin = Sign * 45;
					}
					else
					{
						handle = modFunctions.SetPoint((float)mU.Depth / 2f - 50f, (float)mDatum + (float)mU.Height / 2f, (float)(short)(Sign * mU.Width) / 2f);
						Spin = 0.0;
					}
					// The handle offset is turned about the local origin, and the unit position is
					// added only when the handle is passed to AddHandle.
					modFunctions.Rotate3D(ref handle, unitOrientation - 90.0);
					modMain.Scene.AddHandle(X + handle.X, handle.Y, Y + handle.Z, (float)unitOrientation + (float)Spin + 90f);
					modMain.Scene.AddHandle(X + handle.X, handle.Y, Y + handle.Z, (float)unitOrientation + (float)Spin - 90f);
					modMain.Point3D[] BasePts2 = new modMain.Point3D[4];
					modMain.Point3D[] TopPts2 = new modMain.Point3D[4];
					float Width2 = 50f;
					float Depth2 = 25f;
					BasePts2[0] = modFunctions.SetPoint(0f, mDatum, 0f);
					BasePts2[1] = modFunctions.SetPoint(0f, mDatum, Depth2);
					BasePts2[2] = modFunctions.SetPoint(Width2, mDatum, Depth2);
					BasePts2[3] = modFunctions.SetPoint(Width2, mDatum, 0f);
					float xRef;
					float yRef;
					// xRef and yRef pick the block corner position, and Spin now means the block's
					// own turn: 0 with ofHAND set, Sign*70 without.
					if ((mOptionFlags & ofHAND) > 0)
					{
						xRef = X + (float)(int)mU.Depth / 2f - Width2;
						yRef = Y + (float)(short)(Sign * mU.Width) / 2f - Depth2 / 2f;
						Spin = 0.0;
					}
					else
					{
						xRef = X - (float)(int)mU.Depth / 2f + Width2 / 2f;
						yRef = Y - (float)(short)(Sign * mU.Width) / 2f + Depth2;
						Spin = Sign * 70;
					}
					int i = 0;
					do
					{
						// The block is spun about its own corner first, then moved to the
						// reference point, then turned about the unit centre. Changing this order
						// changes where the block ends up.
						modFunctions.Rotate3D(ref BasePts2[i], Spin);
						BasePts2[i].X += xRef;
						BasePts2[i].Z += yRef;
						modFunctions.Rotate3D(ref BasePts2[i], unitOrientation - 90.0, X, Y);
						TopPts2[i] = BasePts2[i];
						TopPts2[i].Y = (int)mDatum + (int)mU.Height;
						i++;
					}
					while (i <= 3);
					CUnit v = new CUnit();
					v.AddObjectPlain(BasePts2, TopPts2, true, true, false, true, modMain.colType.colSTEEL);
				}
			}
		}

		/// <summary>
		/// Sets the GL colour for one layer of a .3dm mesh. Layer 0 is the body colour; in order,
		/// it comes from the unit finish under ufOVERRIDE_FINISH, then mColour, then fixed colours
		/// for certain codes, then the appliance colour. A layer number not listed leaves colOut at
		/// 0.
		/// </summary>
		private void SetGLColour(int Layer)
		{
			bool fCompany = (mU.Flags & modUnit.ufOVERRIDE_FINISH) > 0;
			int colOut = 0;
			switch (Layer)
			{
			case 0:
				if (fCompany)
				{
					colOut = mU.Finish.Colour;
				}
				else if (mColour > -1)
				{
					colOut = (int)mColour;
				}
				else if (string.Compare(mU.Code, "CHAIR SD", true) == 0)
				{
					colOut = Information.RGB(12, 71, 157);
				}
				else if (string.Compare(mU.Code, "Bowl", true) == 0)
				{
					colOut = modMain.cMan.get_Colour(modMain.colType.colGLASS);
				}
				else if (string.Compare(mU.Code, "WineGlass", true) == 0)
				{
					colOut = modMain.cMan.get_Colour(modMain.colType.colGLASS);
				}
				else
				{
					colOut = modMain.cMan.get_Colour(modMain.colType.colAPP);
				}
				break;
			case 1:
				// Layer 1 uses the steel or fitting colour, or the unit finish, depending on the
				// unit; other units use mColour when it is set and the oven colour when it is not.
				if (mU.SteelFinish())
				{
					colOut = ((!fCompany) ? modMain.cMan.get_Colour(modMain.colType.colSTEEL) : mU.Finish.Colour);
				}
				else if (mU.FittingFinish())
				{
					colOut = Conversions.ToInteger(Interaction.IIf(fCompany, mU.Finish.Colour, modMain.cMan.get_Colour(modMain.colType.colOVEN)));
				}
				else
				{
					colOut = Conversions.ToInteger(Interaction.IIf(mColour == -1, modMain.cMan.get_Colour(modMain.colType.colOVEN), mColour));
				}
				break;
			case 2:
				colOut = ((!modMain.cMan.UseFasciaColourBP) ? Conversions.ToInteger(Interaction.IIf(fCompany, mU.Finish.Colour, modMain.cMan.get_Colour(modMain.colType.colAPP))) : modMain.cMan.get_Colour(modMain.colType.colUDOOR));
				break;
			case 3:
				// A code ending in " D" gets a fixed RGB colour before the fascia and finish
				// checks are made.
				if (mU.Code.EndsWith(" D"))
				{
					colOut = Information.RGB(12, 71, 157);
				}
				else if (modMain.cMan.UseFasciaColourWC)
				{
					colOut = modMain.cMan.get_Colour(modMain.colType.colUDOOR);
				}
				else
				{
					colOut = Conversions.ToInteger(Interaction.IIf(fCompany, mU.Finish.Colour, modMain.cMan.get_Colour(modMain.colType.colAPP)));
				}
				break;
			case 4:
				colOut = Information.RGB(64, 64, 64);
				break;
			case 5:
				colOut = Information.RGB(128, 128, 128);
				break;
			case 6:
				colOut = modMain.cMan.get_Colour(modMain.colType.colSTEEL);
				break;
			case 7:
				colOut = modMain.cMan.get_Colour(modMain.colType.colWICKER);
				break;
			case 8:
				colOut = Conversions.ToInteger(Interaction.IIf(mColour == -1, modMain.cMan.get_Colour(modMain.colType.colSTEEL), mColour));
				break;
			case 9:
				if (mU.Code.StartsWith("HandRail"))
				{
					if (mU.Code.EndsWith(" D"))
					{
						colOut = Information.RGB(12, 71, 157);
					}
					else
					{
						colOut = Conversions.ToInteger(Interaction.IIf(fCompany, mU.Finish.Colour, ColorTranslator.ToOle(Color.White)));
					}
				}
				else if (string.Compare(mU.Code, "CHAIR FSD", true) == 0)
				{
					colOut = Information.RGB(12, 71, 157);
				}
				else
				{
					colOut = ColorTranslator.ToOle(Color.White);
				}
				break;
			case 10:
				colOut = Conversions.ToInteger(Interaction.IIf(fCompany, mU.Finish.Colour, modMain.cMan.get_Colour(modMain.colType.colBASEX)));
				break;
			case 11:
				colOut = Information.RGB(66, 99, 52);
				break;
			case 12:
				colOut = Information.RGB(190, 27, 55);
				break;
			}
			// Each 0-255 channel is scaled to 0-1 for glColor3f: 255 becomes 1.0 and 128 becomes
			// about 0.502.
			float Red = (float)((double)modFunctions.GetRed(colOut) / 255.0);
			float Green = (float)((double)modFunctions.GetGreen(colOut) / 255.0);
			float Blue = (float)((double)modFunctions.GetBlue(colOut) / 255.0);
			Gl.glColor3f(Red, Green, Blue);
		}

		/// <summary>
		/// Applies the unit's transform to the current GL matrix: move to (X, datum, Y), turn by
		/// -orientation about Y, scale to the unit size, then the per-code adjustments. GL applies
		/// the last call to vertices first, so the adjustments act in model space. It returns
		/// whether scaling was applied.
		/// </summary>
		private bool SetGLScale()
		{
			Gl.glTranslatef(X, mDatum, Y);
			if (unitOrientation != 0.0)
			{
				Gl.glRotatef((float)(0.0 - unitOrientation), 0f, 1f, 0f);
			}
			// The non-short-circuit OR just tests whether any axis differs. A unit 900 wide on a
			// 600 base then scales X by 1.5.
			bool Scale = mU.Width != mWidth | mU.Depth != mDepth | mU.Height != mHeight;
			if (Scale)
			{
				Gl.glScalef((float)((double)(short)mU.Width / (double)(short)mWidth), (float)((double)(short)mU.Height / (double)(short)mHeight), (float)((double)(short)mU.Depth / (double)(short)mDepth));
			}
			string Code = mU.Code;
			if (string.Compare(Code, "Bottle", true) == 0)
			{
				Gl.glTranslatef(0f, mHeight, 0f);
				// Rotating -90 about X maps the model's +Z axis onto +Y. The per-code translations
				// before it move the model along the axes it is rotated into.
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "Bowl", true) == 0)
			{
				Gl.glTranslatef(0f, mHeight, 0f);
			}
			else if (string.Compare(Code, "Boiler", true) == 0)
			{
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "Bread", true) == 0)
			{
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "CutleryRack", true) == 0)
			{
				Gl.glTranslatef(0f, mHeight, 0f);
			}
			else if (string.Compare(Code, "Toaster", true) == 0)
			{
				Gl.glTranslatef(0f, 0f, mDepth);
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "DentistC", true) == 0)
			{
				Gl.glTranslatef(0f, (float)mHeight / 3f, (float)(short)(-mDepth) / 2f);
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "Kettle", true) == 0)
			{
				Gl.glTranslatef(mWidth, 0f, 0f);
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "Vase", true) == 0)
			{
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "Towel", true) == 0)
			{
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "ShampooB", true) == 0)
			{
				Gl.glTranslatef((float)mWidth * 1.5f, 0f, mDepth);
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "Urinal", true) == 0)
			{
				Gl.glTranslatef(0f, (float)mHeight / 2f, (float)(short)(-mDepth) / 2f);
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "RubberD", true) == 0)
			{
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "BATH TD", true) == 0 || string.Compare(Code, "BATH CU", true) == 0 || string.Compare(Code, "BATH SCL", true) == 0 || string.Compare(Code, "BATH SCR", true) == 0 || string.Compare(Code, "BATH DC", true) == 0)
			{
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "SHead S", true) == 0 || string.Compare(Code, "SHead R", true) == 0)
			{
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "Plant", true) == 0)
			{
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "TowelR", true) == 0)
			{
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			else if (string.Compare(Code, "SHOWER P1", true) == 0 || string.Compare(Code, "SHOWER P2", true) == 0)
			{
				Gl.glRotatef(-90f, 1f, 0f, 0f);
			}
			return Scale;
		}

		/// <summary>
		/// Passed to the OBJ reader as its AssetHandler. Any file the reader requests by name is
		/// looked up under \Models\.
		/// </summary>
		private Stream GetOBJAsset(string Filename)
		{
			Filename = "\\Models\\" + Filename;
			modMain.LogMessage("Loading OBJ asset... " + Filename);
			return modMain.GetAsset(Filename);
		}

		/// <summary>
		/// Parses an OBJ asset and draws it as triangles, group by group. When untex is set, one
		/// override colour replaces material colours, except for materials whose title contains
		/// "_preserve" (kept) or "_multiply" (diffuse times override). With UseColor false,
		/// materials, texture coordinates and colours are all skipped.
		/// </summary>
		private void LoadOBJFile(string Filename, bool UseColor = true, bool UseNormal = true, bool ReportMissing = false)
		{
			checked
			{
				if (!modMain.AssetExists(Filename))
				{
					if (ReportMissing)
					{
						modMain.ReportFileMissing(Filename);
					}
					return;
				}
				modMain.LogMessage("Loading OBJ model... " + Filename);
				int newColour = -1;
				bool untex = false;
				try
				{
					LORDETRA.ObjReader.ObjModelReader reader = new LORDETRA.ObjReader.ObjModelReader(modMain.GetAsset(Filename));
					reader.AssetHandler = GetOBJAsset;
					reader.DebugMode = modMain.FMain.DebugMode;
					reader.parse();
					reader.Close();
					// These codes are drawn in one flat colour, chosen further down, instead of
					// the material diffuse colours.
					if (string.Compare(Code, "Vase", true) == 0 | string.Compare(Code, "Clock", true) == 0 | string.Compare(Code, "Bear", true) == 0 | string.Compare(Code, "DoubleBed", true) == 0 | string.Compare(Code, "SingleBed", true) == 0 | string.Compare(Code, "Curtains", true) == 0 | string.Compare(Code, "Towel", true) == 0 | string.Compare(Code, "BATH TD", true) == 0 | string.Compare(Code, "BATH CU", true) == 0 | string.Compare(Code, "BATH SCL", true) == 0 | string.Compare(Code, "BATH SCR", true) == 0 | string.Compare(Code, "BATH DC", true) == 0 | Code.StartsWith("SHead"))
					{
						untex = true;
					}
					else if (string.Compare(Code, "Urinal", true) == 0)
					{
						// The fascia colour is set for Urinal here, which stops the general colour
						// choice below from overriding it.
						untex = true;
						if (modMain.cMan.UseFasciaColourWC)
						{
							newColour = modMain.cMan.get_Colour(modMain.colType.colUDOOR);
						}
					}
					else if (string.Compare(Code, "Lamp", true) == 0)
					{
						// Back-face culling is switched off for these models. It is
						// switched back on after drawing, even when UseColor is false.
						Gl.glDisable(Gl.GL_CULL_FACE);
						untex = true;
					}
					else if (string.Compare(Code, "Kettle", true) == 0)
					{
						// Kettle draws an extra quad in a fixed colour before the mesh, under its
						// own matrix, with culling off.
						Gl.glDisable(Gl.GL_CULL_FACE);
						SwitchColour(Information.RGB(122, 242, 246));
						Gl.glPushMatrix();
						Gl.glTranslatef((float)(short)(-mWidth) * 0.8f, (float)mDepth * 0.1f, 0f);
						Gl.glBegin(Gl.GL_QUADS);
						Gl.glVertex3f((float)mWidth * 0.5f, 0f, (float)mHeight * 0.8f);
						Gl.glVertex3f((float)mWidth * 0.5f, 0f, 0f);
						Gl.glVertex3f(0f, 0f, 0f);
						Gl.glVertex3f(0f, 0f, (float)mHeight * 0.8f);
						Gl.glEnd();
						Gl.glPopMatrix();
					}
					if (UseColor && untex)
					{
						if (newColour == -1)
						{
							bool fFinish = (mU.Flags & modUnit.ufOVERRIDE_FINISH) > 0;
							// With no finish override, the colour is chosen by code: Bear, the
							// beds, Curtains, Vase and Towel each have their own colour, SHead
							// codes use the oven colour, and everything else uses the appliance
							// colour.
							newColour = ((!fFinish) ? (string.Compare(mU.Code, "Bear", true) == 0 ? modMain.cMan.get_Colour(modMain.colType.colBEAR) : ((string.Compare(mU.Code, "DoubleBed", true) == 0 | string.Compare(mU.Code, "SingleBed", true) == 0) ? modMain.cMan.get_Colour(modMain.colType.colBED) : ((string.Compare(mU.Code, "Curtains", true) == 0) ? modMain.cMan.get_Colour(modMain.colType.colCURTAINS) : ((string.Compare(mU.Code, "Vase", true) == 0) ? modMain.cMan.get_Colour(modMain.colType.colGLASS) : ((string.Compare(mU.Code, "Towel", true) == 0) ? modMain.cMan.get_Colour(modMain.colType.colWHITE) : ((!mU.Code.StartsWith("SHead")) ? modMain.cMan.get_Colour(modMain.colType.colAPP) : modMain.cMan.get_Colour(modMain.colType.colOVEN))))))) : mU.Finish.Colour);
						}
						SwitchColour(newColour);
					}
					// A texture name turns texturing on with a white base colour. It also sets
					// untex, so the per-material branch further down applies.
					if (UseColor && !(string.Compare(mU.Face1, "", true) == 0))
					{
						Gl.glEnable(Gl.GL_TEXTURE_2D);
						SwitchColour(modMain.cMan.get_Colour(modMain.colType.colWHITE));
						untex = true;
					}
					LORDETRA.ObjReader.ObjFace face = null;
					LORDETRA.ObjReader.ObjMaterial currentMat = null;
					foreach (LORDETRA.ObjReader.ObjGroup group in reader.Groups)
					{
						// Each group becomes one GL_TRIANGLES batch. GL takes the emitted vertices
						// three at a time, in the order the face points are listed.
						Gl.glBegin(Gl.GL_TRIANGLES);
						foreach (LORDETRA.ObjReader.IObjItem item in group.Items)
						{
							if (item is LORDETRA.ObjReader.ObjFace)
							{
								face = (LORDETRA.ObjReader.ObjFace)item;
								LORDETRA.ObjReader.ObjPoint[] points = face.Points;
								for (int i = 0; i < points.Length; i++)
								{
									LORDETRA.ObjReader.ObjPoint p = points[i];
									if (UseNormal & (p.Normal != null))
									{
										Gl.glNormal3dv(ref p.Normal[0]);
									}
									if (UseColor)
									{
										if (p.TexCoord != null)
										{
											Gl.glTexCoord2d(p.TexCoord[0], p.TexCoord[1]);
										}
										if (currentMat != null)
										{
											if (untex)
											{
												if (currentMat.Title.ToLower().Contains("_preserve"))
												{
													Gl.glColor3f(currentMat.Diffuse[0], currentMat.Diffuse[1], currentMat.Diffuse[2]);
												}
												else if (currentMat.Title.ToLower().Contains("_multiply"))
												{
													// Example: a diffuse red of 0.8 with an override red
													// of 128 gives 0.8 * 0.502, about 0.40.
													Gl.glColor3f(currentMat.Diffuse[0] * (float)((double)modFunctions.GetRed(newColour) / 255.0), currentMat.Diffuse[1] * (float)((double)modFunctions.GetGreen(newColour) / 255.0), currentMat.Diffuse[2] * (float)((double)modFunctions.GetBlue(newColour) / 255.0));
												}
												else
												{
													SwitchColour(newColour);
												}
											}
											else
											{
												Gl.glColor3f(currentMat.Diffuse[0], currentMat.Diffuse[1], currentMat.Diffuse[2]);
											}
										}
									}
									Gl.glVertex3dv(ref p.Vertex[0]);
								}
							}
							else if (item is LORDETRA.ObjReader.ObjMaterial & UseColor)
							{
								currentMat = (LORDETRA.ObjReader.ObjMaterial)item;
								Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_AMBIENT, ref currentMat.Ambient[0]);
								Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_DIFFUSE, ref currentMat.Diffuse[0]);
								Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_SPECULAR, ref currentMat.Specular[0]);
							}
						}
						Gl.glEnd();
					}
					if (UseColor)
					{
						Gl.glDisable(Gl.GL_TEXTURE_2D);
					}
					// Culling is turned back on after every OBJ draw, whether or not it was turned
					// off above.
					Gl.glEnable(Gl.GL_CULL_FACE);
					reader = null;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					Interaction.MsgBox(ex.ToString());
					ProjectData.ClearProjectError();
				}
			}
		}

		/// <summary>
		/// Sets the GL colour from a packed colour, scaling each channel from 0-255 to 0-1.
		/// </summary>
		private void SwitchColour(int Colour)
		{
			float Red = (float)((double)modFunctions.GetRed(Colour) / 255.0);
			float Green = (float)((double)modFunctions.GetGreen(Colour) / 255.0);
			float Blue = (float)((double)modFunctions.GetBlue(Colour) / 255.0);
			Gl.glColor3f(Red, Green, Blue);
		}

		/// <summary>
		/// Reads a .3dm mesh made of repeated blocks. Each block is a header (vertices per face,
		/// layer, face count) followed by vertices*6*faces floats: a normal xyz then a position xyz
		/// for every vertex. A missing file is reported only when ReportMissing is set and the name
		/// is not GlassShelf or a PanelG asset.
		/// </summary>
		private void Load3DFile(string Filename, bool UseColor = true, bool UseNormal = true, bool ReportMissing = false, bool ShowLayer1 = true)
		{
			checked
			{
				if (!modMain.AssetExists(Filename))
				{
					if (!(Filename.EndsWith("\\GlassShelf.3dm") | Filename.Contains("\\PanelG")) && ReportMissing)
					{
						modMain.ReportFileMissing(Filename);
					}
					return;
				}
				modMain.LogMessage("Loading 3DM model... " + Filename);
				BinaryReader r = new BinaryReader(modMain.GetAsset(Filename));
				try
				{
					while (r.PeekChar() != -1)
					{
						int nVerts = r.ReadInt32();
						int Layer = r.ReadInt32();
						int nFaces = r.ReadInt32();
						// The size works out to nVerts*6*nFaces; for example 3 vertices and 2
						// faces give 36 floats. The checked context turns an overflowing count
						// into an exception, which the catch below absorbs.
						float[] v = new float[nVerts * 6 * nFaces - 1 + 1];
						int loopTo = Information.UBound(v);
						for (int i = 0; i <= loopTo; i++)
						{
							v[i] = r.ReadSingle();
						}
						if (UseColor)
						{
							SetGLColour(Layer);
						}
						// The colour is still set for layers 1 and 9, but their geometry is drawn
						// only when ShowLayer1 is true.
						if (ShowLayer1 | (Layer != 1 & Layer != 9))
						{
							DrawMesh(ref nVerts, ref nFaces, ref v, ref UseNormal);
						}
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				finally
				{
					r.Close();
				}
			}
		}

		/// <summary>
		/// Three vertices per face draw triangles, and any other count draws quads. Vertex data has
		/// a stride of 6 floats, with the normal at i and the position at i+3. None of the ref
		/// arguments are changed.
		/// </summary>
		private void DrawMesh(ref int nVerts, ref int nFaces, ref float[] v, [Optional][DefaultParameterValue(true)] ref bool UseNormal)
		{
			checked
			{
				if (nVerts == 3)
				{
					Gl.glBegin(Gl.GL_TRIANGLES);
				}
				else
				{
					Gl.glBegin(Gl.GL_QUADS);
				}
				int i = 0;
				int loopTo = nFaces - 1;
				for (int face = 0; face <= loopTo; face++)
				{
					int loopTo2 = nVerts - 1;
					for (int point = 0; point <= loopTo2; point++)
					{
						if (UseNormal)
						{
							Gl.glNormal3fv(ref v[i]);
						}
						Gl.glVertex3fv(ref v[i + 3]);
						i += 6;
					}
				}
				Gl.glEnd();
			}
		}

		/// <summary>
		/// Draws the tap model chosen by TapOption. The unit is placed and turned, the tap moves to
		/// TapPos scaled per axis, then turns by TapPos.a. Example: TapPos.X 100 on a 600 base for
		/// a 900 wide unit moves the tap 150.
		/// </summary>
		private void LoadTaps()
		{
			checked
			{
				if (mU.TapOptions() != 0 && mU.TapOption != 0)
				{
					string strModel = GetTapModel();
					if (strModel.Length > 0)
					{
						Gl.glPushMatrix();
						Gl.glTranslatef(X, mDatum, Y);
						Gl.glRotatef((float)(0.0 - unitOrientation), 0f, 1f, 0f);
						Gl.glTranslatef(TapPos.X * (float)mU.Width / (float)mWidth, TapPos.Y * (float)mU.Height / (float)mHeight, TapPos.Z * (float)mU.Depth / (float)mDepth);
						Gl.glRotatef(TapPos.a, 0f, 1f, 0f);
						if (strModel.EndsWith(".obj"))
						{
							LoadOBJFile("\\Models" + strModel, true, true);
						}
						else
						{
							Load3DFile("\\Models" + strModel, true, true);
						}
						Gl.glPopMatrix();
					}
				}
			}
		}

		/// <summary>
		/// Maps TapOption values 1 to 7 to model files; option 1 uses the MMT variant for the BASIN
		/// CTR and BASIN CTS codes. Any other value gives "", and LoadTaps then draws nothing.
		/// </summary>
		private string GetTapModel()
		{
			string strModel = "";
			switch ((int)mU.TapOption - 1)
			{
			case 0:
				if (string.Compare(Code, "BASIN CTR", true) == 0 | string.Compare(Code, "BASIN CTS", true) == 0)
				{
					strModel = "\\TapMMT1.3dm";
				}
				else
				{
					strModel = "\\TapMM1.3dm";
				}
				break;
			case 1:
				strModel = "\\TapTT1.3dm";
				break;
			case 2:
				strModel = "\\TapDM1.3dm";
				break;
			case 3:
				strModel = "\\TapST.3dm";
				break;
			case 4:
				strModel = "\\TapSL.3dm";
				break;
			case 5:
				strModel = "\\TapSM.3dm";
				break;
			case 6:
				strModel = "\\TapRL.3dm";
				break;
			}
			return strModel;
		}

		/// <summary>
		/// Draws the shower head at ShowerPos[1] when ofHAND is set and at ShowerPos[0] otherwise.
		/// The .obj heads get an extra -90 turn about X and a fixed offset before loading. The .3dm
		/// heads load directly.
		/// </summary>
		private void LoadShowerHead()
		{
			checked
			{
				if (mU.ShowerOptions() != 0 && mU.ShowerOption != 0)
				{
					int iVal = 0;
					if ((mOptionFlags & ofHAND) > 0)
					{
						iVal = 1;
					}
					float[] ShowerOffsets = new float[3]
					{
						0f,
						0f,
						0f
					};
					string strModel = GetShowerHeadModel();
					// Shower options 4 and 5 map to cases 0 and 1. Any other option keeps a zero
					// offset.
					switch ((int)mU.ShowerOption - 4)
					{
					case 0:
						ShowerOffsets[1] = -143f;
						ShowerOffsets[2] = -1200f;
						break;
					case 1:
						ShowerOffsets[1] = -111f;
						ShowerOffsets[2] = -900f;
						break;
					}
					if (strModel.Length > 0)
					{
						Gl.glPushMatrix();
						Gl.glTranslatef(X, mDatum, Y);
						Gl.glRotatef((float)(0.0 - unitOrientation), 0f, 1f, 0f);
						Gl.glTranslatef(ShowerPos[iVal].X * (float)mU.Width / (float)mWidth, ShowerPos[iVal].Y * (float)mU.Height / (float)mHeight, ShowerPos[iVal].Z * (float)mU.Depth / (float)mDepth);
						Gl.glRotatef(0f - ShowerPos[iVal].a, 0f, 1f, 0f);
						if (strModel.EndsWith(".obj"))
						{
							Gl.glRotatef(-90f, 1f, 0f, 0f);
							Gl.glTranslatef(ShowerOffsets[0], ShowerOffsets[1], ShowerOffsets[2]);
							LoadOBJFile("\\Models" + strModel);
						}
						else
						{
							Load3DFile("\\Models" + strModel, true, true);
						}
						Gl.glPopMatrix();
					}
				}
			}
		}

		/// <summary>
		/// Maps ShowerOption values 1 to 5 to head models. Options 2 and 3 choose the H variant
		/// when mU.HandShower() is true, and options 4 and 5 are OBJ files.
		/// </summary>
		private string GetShowerHeadModel()
		{
			string strModel = "";
			switch ((int)mU.ShowerOption - 1)
			{
			case 0:
				strModel = "\\Shower1.3dm";
				break;
			case 1:
				if (mU.HandShower())
				{
					strModel = "\\ShowerX1H.3dm";
				}
				else
				{
					strModel = "\\ShowerX1.3dm";
				}
				break;
			case 2:
				if (mU.HandShower())
				{
					strModel = "\\ShowerE1H.3dm";
				}
				else
				{
					strModel = "\\ShowerE1.3dm";
				}
				break;
			case 3:
				strModel = "\\ShowerP1.obj";
				break;
			case 4:
				strModel = "\\ShowerP2.obj";
				break;
			}
			return strModel;
		}

		public override void SwapHinge()
		{
			if (FlipHinge)
			{
				if ((mOptionFlags & ofHAND) > 0)
				{
					// -2 is the bitwise complement of ofHAND (1), so this clears only that bit.
					mOptionFlags &= -2;
				}
				else
				{
					mOptionFlags |= ofHAND;
				}
				if (mU.ShowerOptions() > 0)
				{
					// GetShowerHeadPoints reads the polyline fresh and unrotated, so the full
					// orientation is applied again here, not just a change.
					GetShowerHeadPoints();
					modFunctions.Rotate2D(ref PolyShower.P, unitOrientation);
				}
				modMain.Def.Dirty = true;
			}
		}

		/// <summary>
		/// Draws the plan tap symbols, 30 units across, blue when selected. Options 2 and 3 draw
		/// two circles at the side points. Options 4, 5 and 6 draw a square at the anchor, and any
		/// other option draws a circle there.
		/// </summary>
		private void DrawTaps(Graphics g)
		{
			checked
			{
				if (mU.TapOptions() != 0 && mU.TapOption != 0)
				{
					PointF[] TP = GetPoints(ref TapPoints);
					Pen br = (!mSelected) ? modMain.Draw2D.BlackPen : modMain.Draw2D.BluePen;
					if (mU.TapOption == 2 | mU.TapOption == 3)
					{
						g.DrawEllipse(br, TP[1].X - 15f, TP[1].Y - 15f, 30f, 30f);
						g.DrawEllipse(br, TP[2].X - 15f, TP[2].Y - 15f, 30f, 30f);
					}
					else if (mU.TapOption == 4 | mU.TapOption == 6 | mU.TapOption == 5)
					{
						g.DrawRectangle(br, TP[0].X - 15f, TP[0].Y - 15f, 30f, 30f);
					}
					else
					{
						g.DrawEllipse(br, TP[0].X - 15f, TP[0].Y - 15f, 30f, 30f);
					}
				}
			}
		}

		private void DrawShowerHead(Graphics g)
		{
			checked
			{
				if (mU.ShowerOptions() != 0 && mU.ShowerOption != 0)
				{
					PointF[] SH = GetPoints(ref PolyShower.P);
					Pen br = (!mSelected) ? modMain.Draw2D.BlackPen : modMain.Draw2D.BluePen;
					// The pen is shared through modMain.Draw2D. Setting a dash pattern switches it
					// to a custom dash style, so it is set back to Solid afterwards for later
					// drawing.
					br.DashPattern = new float[2]
					{
						3f,
						3f
					};
					g.DrawLines(br, SH);
					br.DashStyle = DashStyle.Solid;
				}
			}
		}

		/// <summary>
		/// Reloads Shower1.2dp, turns it by the selected anchor's angle, then shifts it to the
		/// anchor's X and Z, scaled to the unit size. The result is in the unrotated unit frame,
		/// and callers turn it by the orientation. On a read error, PolyShower keeps its previous
		/// points.
		/// </summary>
		private void GetShowerHeadPoints()
		{
			if (mU.ShowerOptions() != 0)
			{
				string File = "\\Models\\Shower1.2dp";
				if (!modMain.AssetExists(File))
				{
					modMain.ReportFileMissing(File);
					return;
				}
				int iVal = 0;
				CBinaryReader r = new CBinaryReader(modMain.GetAsset(File));
				try
				{
					PolyShower = r.ReadPolyline();
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				finally
				{
					r.Close();
				}
				if ((mOptionFlags & ofHAND) > 0)
				{
					iVal = 1;
				}
				modFunctions.Rotate2D(ref PolyShower.P, ShowerPos[iVal].a);
				checked
				{
					int loopTo = PolyShower.cPts - 1;
					for (int i = 0; i <= loopTo; i++)
					{
						PolyShower.P[i].X += ShowerPos[iVal].X * (float)mU.Width / (float)mWidth;
						PolyShower.P[i].Y += ShowerPos[iVal].Z * (float)mU.Depth / (float)mDepth;
					}
				}
			}
		}

		private void GetTapPoints()
		{
			if (mU.TapOptions() != 0)
			{
				// Tap centre from TapPos X and Z scaled per axis. With unscaled sizes and TapPos
				// (100, 50), the markers are (100,50), (15,50) and (185,50) before the turn.
				TapPoints[0].X = TapPos.X * (float)mU.Width / (float)mWidth;
				TapPoints[0].Y = TapPos.Z * (float)mU.Depth / (float)mDepth;
				TapPoints[1].X = TapPoints[0].X - 85f;
				TapPoints[1].Y = TapPoints[0].Y;
				TapPoints[2].X = TapPoints[0].X + 85f;
				TapPoints[2].Y = TapPoints[0].Y;
				// All three markers turn by -TapPos.a about the tap centre, so the side markers
				// follow the tap's own angle.
				modFunctions.Rotate2D(ref TapPoints, -TapPos.a, TapPos.X * (float)mU.Width / (float)mWidth, TapPos.Z * (float)mU.Depth / (float)mDepth);
			}
		}

		/// <summary>
		/// Chooses which footprint points act as snap points, based on File1 compared ignoring
		/// case. The groups are: the two corners of the -depth/2 edge; those two plus Points[3];
		/// the middle of that edge; none; the local centre (a default point); a single corner
		/// Points[0] or Points[1]; or all four corners. The points come from the unrotated
		/// rectangle, so this runs inside Resize, before Rotate.
		/// </summary>
		private void GetSnapPointsResize()
		{
			checked
			{
				string File = Strings.Trim(mU.File1);
				if (string.Compare(File, "\\WC_CC", true) == 0 || string.Compare(File, "\\BasinP", true) == 0 || string.Compare(File, "\\BasinSP", true) == 0 || string.Compare(File, "\\BasinD", true) == 0 || string.Compare(File, "\\WC_LL", true) == 0 || string.Compare(File, "\\WC_WH", true) == 0 || string.Compare(File, "\\ShowerD", true) == 0 || string.Compare(File, "\\TrayD", true) == 0 || string.Compare(File, "\\BasinBT", true) == 0 || string.Compare(File, "\\BathCSL", true) == 0 || string.Compare(File, "\\BathCSR", true) == 0 || string.Compare(File, "\\HoodHR6", true) == 0 || string.Compare(File, "\\HoodHR9", true) == 0 || string.Compare(File, "\\TapWM", true) == 0 || string.Compare(File, "\\TapWB", true) == 0 || string.Compare(File, "\\OBJ\\ShowerP1", true) == 0 || string.Compare(File, "\\OBJ\\ShowerP2", true) == 0 || string.Compare(File, "\\ShowerE", true) == 0 || string.Compare(File, "\\ShowerX", true) == 0 || string.Compare(File, "\\ShowerP1", true) == 0 || string.Compare(File, "\\ShowerP2", true) == 0 || string.Compare(File, "\\BasinWP", true) == 0 || string.Compare(File, "\\BasinWSP", true) == 0 || string.Compare(File, "\\BasinWSR", true) == 0 || string.Compare(File, "\\OBJ\\Urinal", true) == 0 || string.Compare(File, "\\OBJ\\TowelR", true) == 0 || string.Compare(File, "\\HandRailL", true) == 0 || string.Compare(File, "\\HandRailR", true) == 0 || string.Compare(File, "\\HandRailH", true) == 0 || string.Compare(File, "\\HandRailDL", true) == 0 || string.Compare(File, "\\HandRailDR", true) == 0)
				{
					noSnapPoints = 2;
					SnapPoints = new PointF[2];
					SnapPoints[0] = Points[0];
					SnapPoints[1] = Points[1];
				}
				else if (string.Compare(File, "\\ShowerP", true) == 0 || string.Compare(File, "\\ShowerQ", true) == 0 || string.Compare(File, "\\TrayP", true) == 0 || string.Compare(File, "\\TrayQ", true) == 0 || string.Compare(File, "\\CabinQ", true) == 0 || string.Compare(File, "\\BathTC", true) == 0 || string.Compare(File, "\\BathOCL", true) == 0 || string.Compare(File, "\\BathOCR", true) == 0)
				{
					noSnapPoints = 3;
					SnapPoints = new PointF[3];
					SnapPoints[0] = Points[0];
					SnapPoints[1] = Points[1];
					SnapPoints[2] = Points[3];
				}
				else if (string.Compare(File, "\\WC_BTW", true) == 0 || string.Compare(File, "\\WCSQ_BTW", true) == 0 || string.Compare(File, "\\WCSQ_WH", true) == 0 || string.Compare(File, "\\WCSQ_CC", true) == 0 || string.Compare(File, "\\BIDET", true) == 0 || string.Compare(File, "\\BIDETSQ", true) == 0 || string.Compare(File, "\\BathRT", true) == 0 || string.Compare(File, "\\OBJ\\BathTD", true) == 0 || string.Compare(File, "\\OBJ\\BathCU", true) == 0 || string.Compare(File, "\\BathFS", true) == 0 || string.Compare(File, "\\BathSL", true) == 0 || string.Compare(File, "\\BathSLFS", true) == 0 || string.Compare(File, "\\BasinKHP", true) == 0 || string.Compare(File, "\\BasinKHSP", true) == 0 || string.Compare(File, "\\BasinKHBT", true) == 0 || string.Compare(File, "\\BasinCTKH", true) == 0 || string.Compare(File, "\\Shower", true) == 0 || string.Compare(File, "\\OBJ\\SHeadS", true) == 0 || string.Compare(File, "\\OBJ\\SHeadR", true) == 0 || string.Compare(File, "\\HandRailV", true) == 0 || string.Compare(File, "\\HandRailWC", true) == 0)
				{
					noSnapPoints = 1;
					SnapPoints = new PointF[1];
					SnapPoints[0].X = 0f;
					SnapPoints[0].Y = Points[0].Y;
				}
				else if (string.Compare(File, "\\TapMM", true) == 0 || string.Compare(File, "\\TapMMT", true) == 0 || string.Compare(File, "\\TapTT", true) == 0 || string.Compare(File, "\\TapDM", true) == 0 || string.Compare(File, "\\TapST", true) == 0 || string.Compare(File, "\\TapSM", true) == 0 || string.Compare(File, "\\TapSL", true) == 0 || string.Compare(File, "\\TapRL", true) == 0 || string.Compare(File, "\\BasinCTK", true) == 0 || string.Compare(File, "\\BasinSR", true) == 0 || string.Compare(File, "\\BasinIN", true) == 0 || string.Compare(File, "\\BasinCTR", true) == 0 || string.Compare(File, "\\BasinCTS", true) == 0)
				{
					// With no snap points, the SnapPoints array from earlier is kept, and Rotate
					// still turns it.
					noSnapPoints = 0;
				}
				else if (string.Compare(File, "\\StoolB", true) == 0 || string.Compare(File, "\\BBLeg", true) == 0 || string.Compare(File, "\\WineBottle", true) == 0 || string.Compare(File, "\\WineGlass", true) == 0 || string.Compare(File, "\\Bowl", true) == 0 || string.Compare(File, "\\OBJ\\Vase", true) == 0)
				{
					noSnapPoints = 1;
					SnapPoints = new PointF[1];
				}
				else if (string.Compare(File, "\\OBJ\\BathSCL", true) == 0 || string.Compare(File, "\\BasinCP", true) == 0 || string.Compare(File, "\\BasinCBT", true) == 0 || string.Compare(File, "\\WC_OR", true) == 0 || string.Compare(File, "\\WC_CN", true) == 0 || string.Compare(File, "\\BathSYL", true) == 0 || string.Compare(File, "\\ShowerCQ", true) == 0 || string.Compare(File, "\\TrayCQ", true) == 0)
				{
					noSnapPoints = 1;
					SnapPoints = new PointF[1];
					SnapPoints[0] = Points[0];
				}
				else if (string.Compare(File, "\\OBJ\\BathSCR", true) == 0 || string.Compare(File, "\\WC_OL", true) == 0 || string.Compare(File, "\\BathSYR", true) == 0)
				{
					noSnapPoints = 1;
					SnapPoints = new PointF[1];
					SnapPoints[0] = Points[1];
				}
				else
				{
					noSnapPoints = 4;
					SnapPoints = new PointF[4];
					SnapPoints[0] = Points[0];
					SnapPoints[1] = Points[1];
					SnapPoints[2] = Points[2];
					SnapPoints[3] = Points[3];
				}
			}
		}

		/// <summary>
		/// Positions each snap point and registers it with SnapMan, with the priority and wall
		/// flags both false.
		/// </summary>
		public override void GetSnapPoints()
		{
			checked
			{
				if (noSnapPoints != 0)
				{
					PointF[] Pts = GetPoints(ref SnapPoints);
					int loopTo = Information.UBound(Pts);
					for (int i = 0; i <= loopTo; i++)
					{
						bool fPriority = false;
						bool fWall = false;
						modMain.SnapMan.AddPoint(Pts[i].X, Pts[i].Y, ref fPriority, ref fWall);
					}
				}
			}
		}

		/// <summary>
		/// Sets the starting height of a newly placed unit. Chimney hoods start at 1600, and the
		/// code list below can still override that. Listed basins take sDFL + surfHeight - height +
		/// 30; for example 0 + 850 - 200 + 30 = 680. Other codes get fixed heights, and unmatched
		/// codes keep the current mDatum.
		/// </summary>
		private void GetInitialDatum()
		{
			checked
			{
				if (mU.ChimneyHood())
				{
					mDatum = 1600;
				}
				if (string.Compare(Code, "BASIN SP", true) == 0 || string.Compare(Code, "BASIN IN", true) == 0 || string.Compare(Code, "BASIN SR", true) == 0 || string.Compare(Code, "BASIN BT", true) == 0 || string.Compare(Code, "BASIN CBT", true) == 0 || string.Compare(Code, "BASIN SQ", true) == 0 || string.Compare(Code, "BASIN SQBT", true) == 0 || string.Compare(Code, "BASIN SQSP", true) == 0 || string.Compare(Code, "BASIN WSP", true) == 0 || string.Compare(Code, "BASIN WSR", true) == 0 || string.Compare(Code, "BASIN KHSP", true) == 0 || string.Compare(Code, "BASIN KHBT", true) == 0)
				{
					mDatum = (short)(modMain.Room.sDFL + modMain.Room.surfHeight - (int)mU.Height + 30);
				}
				else if (string.Compare(Code, "WC WH", true) == 0 || string.Compare(Code, "WC SQ WH", true) == 0 || string.Compare(Code, "WC WH D", true) == 0 || string.Compare(Code, "WC SQ WH D", true) == 0)
				{
					mDatum = 50;
				}
				else if (string.Compare(Code, "HTRS", true) == 0 || string.Compare(Code, "HTRT", true) == 0 || string.Compare(Code, "SEAT FD", true) == 0)
				{
					mDatum = 400;
				}
				else if (string.Compare(Code, "TRS", true) == 0)
				{
					mDatum = 790;
				}
				else if (string.Compare(Code, "TAP WM", true) == 0)
				{
					mDatum = 700;
				}
				else if (string.Compare(Code, "TAP WB", true) == 0)
				{
					mDatum = 900;
				}
				else if (string.Compare(Code, "SHOWER", true) == 0 || string.Compare(Code, "SHOWER E", true) == 0 || string.Compare(Code, "SHOWER X", true) == 0 || string.Compare(Code, "SHead R", true) == 0 || string.Compare(Code, "SHead S", true) == 0)
				{
					mDatum = 975;
				}
				else if (string.Compare(Code, "SHOWER P1", true) == 0)
				{
					mDatum = 700;
				}
				else if (string.Compare(Code, "SHOWER P2", true) == 0)
				{
					mDatum = 1000;
				}
				else if (string.Compare(Code, "TROLL", true) == 0 || string.Compare(Code, "TRING", true) == 0)
				{
					mDatum = 650;
				}
				else if (string.Compare(Code, "900 DH", true) == 0)
				{
					mDatum = 1250;
				}
				else if (string.Compare(Code, "CutleryRack", true) == 0 || string.Compare(Code, "Boiler", true) == 0)
				{
					mDatum = 1200;
				}
				else if (string.Compare(Code, "Urinal", true) == 0)
				{
					mDatum = 300;
				}
				else if (string.Compare(Code, "Shelf G", true) == 0 || string.Compare(Code, "Shelf GS", true) == 0)
				{
					mDatum = 1200;
				}
				else if (string.Compare(Code, "HandRailV", true) == 0 || string.Compare(Code, "HandRailH", true) == 0 || string.Compare(Code, "HandRailV D", true) == 0 || string.Compare(Code, "HandRailH D", true) == 0)
				{
					mDatum = 650;
				}
				else if (string.Compare(Code, "HandRailDL", true) == 0 || string.Compare(Code, "HandRailDR", true) == 0 || string.Compare(Code, "HandRailDL D", true) == 0 || string.Compare(Code, "HandRailDR D", true) == 0)
				{
					mDatum = 700;
				}
				else if (string.Compare(Code, "HandRailWC", true) == 0 || string.Compare(Code, "HandRailWC D", true) == 0)
				{
					mDatum = 550;
				}
				else if (string.Compare(Code, "Basin D", true) == 0)
				{
					mDatum = 600;
				}
				else if (string.Compare(Code, "TowelR", true) == 0)
				{
					mDatum = 700;
				}
				else if (string.Compare(Code, "SCurtain", true) == 0)
				{
					mDatum = 550;
				}
				else if (string.Compare(Code, "Curtains", true) == 0)
				{
					mDatum = 250;
				}
				else if (string.Compare(Code, "CHAIR FS", true) == 0 || string.Compare(Code, "CHAIR FSD", true) == 0)
				{
					mDatum = 330;
				}
			}
		}

		/// <summary>
		/// Draws the .3dg glass mesh without colours under the model transform. It is skipped when
		/// no .3dg exists or when bit 0x4000 of the unit flags is set.
		/// </summary>
		public void LoadGlass()
		{
			if (mfGlazed)
			{
				if ((mU.Flags & 0x4000) <= 0)
				{
					if (string.Compare(mU.File1, "\\GlassShelf", true) == 0)
					{
						// The glass shelf is drawn with culling on and one-sided lighting (two-sided
						// light model set to 0). Both are restored after drawing.
						Gl.glEnable(Gl.GL_CULL_FACE);
						Gl.glLightModeli(Gl.GL_LIGHT_MODEL_TWO_SIDE, 0);
					}
					Gl.glPushMatrix();
					bool useScale = SetGLScale();
					if (useScale)
					{
						Gl.glEnable(Gl.GL_NORMALIZE);
					}
					Load3DFile(FileGlazing(), false);
					if (useScale)
					{
						Gl.glDisable(Gl.GL_NORMALIZE);
					}
					Gl.glPopMatrix();
					if (string.Compare(mU.File1, "\\GlassShelf", true) == 0)
					{
						Gl.glDisable(Gl.GL_CULL_FACE);
						Gl.glLightModeli(Gl.GL_LIGHT_MODEL_TWO_SIDE, 1);
					}
				}
			}
		}

		/// <summary>
		/// Adds a flue above a hood, from its top (datum+height) up to the room height, or up to
		/// ExtraDim when that is positive. Example: room 2400, datum 1600 and height 300 give a 500
		/// tall flue. Codes containing ICH centre it; others place it at the -depth/2 edge, moved
		/// into plan coordinates with the unit's position and angle.
		/// </summary>
		private void AddFlue()
		{
			checked
			{
				int Colour = modMain.cMan.get_Colour(modMain.colType.colSTEEL);
				if ((mU.Flags & modUnit.ufOVERRIDE_FINISH) > 0)
				{
					Colour = mU.Finish.Colour;
				}
				short BaseHeight = (short)Math.Round((double)modMain.Room.Height);
				if ((int)mU.ExtraDim > 0)
				{
					BaseHeight = mU.ExtraDim;
				}
				short TopHeight = (short)(mDatum + (int)mU.Height);
				string newFile = mU.File1.Replace("Hood", "Flue");
				PointF Offset;
				if (Strings.InStr(mU.Code, "ICH", CompareMethod.Text) > 0)
				{
					Offset = new PointF(0f, 0f);
				}
				else
				{
					Offset = new PointF(0f, (float)(short)(-mU.Depth) / 2f);
				}
				modFunctions.Transform2D(ref Offset, X, Y, unitOrientation);
				// The flue file name is the hood file with "Hood" replaced by "Flue", drawn at the
				// hood's width and depth and scaled against the hood's base sizes.
				new CModel().CreateAsFlue(newFile, (short)mU.Width, (short)mU.Depth, (short)(BaseHeight - TopHeight), mWidth, mDepth, Offset.X, Offset.Y, TopHeight, unitOrientation, Colour);
			}
		}

		/// <summary>
		/// Fills the unit fields directly instead of reading the plans text. mHeight is fixed at
		/// 600, so the vertical scale is Height/600: a 500 tall flue scales by about 0.833. Resize
		/// is not called, so the flue has no plan points and is only added to the scene.
		/// </summary>
		private void CreateAsFlue(string File1, short Width, short Depth, short Height, short BaseWidth, short BaseDepth, float xPos, float yPos, short Datum, double rot, long Colour = -1L)
		{
			mU.Code = "";
			mU.Width = Width;
			mU.Depth = Depth;
			mU.Height = Height;
			mU.File1 = File1;
			X = xPos;
			Y = yPos;
			mDatum = Datum;
			mColour = Colour;
			unitOrientation = rot;
			mWidth = BaseWidth;
			mDepth = BaseDepth;
			mHeight = 600;
			modMain.Scene.AddModel(this);
		}

		/// <summary>
		/// Sets up a 100 cube with base sizes equal to the unit size, so SetGLScale applies no
		/// scaling. Only the Bottle turn and offset from SetGLScale apply.
		/// </summary>
		public void CreateAsBottle(float xPos, float yPos, short Datum, double rot)
		{
			mU.Code = "";
			mU.Width = 100;
			mU.Depth = 100;
			mU.Height = 100;
			mU.File1 = "\\Bottle";
			X = xPos;
			Y = yPos;
			mDatum = Datum;
			unitOrientation = rot;
			mWidth = 100;
			mDepth = 100;
			mHeight = 100;
			modMain.Scene.AddModel(this);
		}

		/// <summary>
		/// Sets up an unlisted part with an empty code, so code-specific branches are skipped.
		/// ReadDims supplies the base sizes and anchors for File1, and Create3D then adds it to the
		/// scene.
		/// </summary>
		public void CreateAsSubModel(string File1, short Width, short Depth, short Height, float xPos, float yPos, short Datum, double rot, long Colour = -1L)
		{
			mColour = Colour;
			mU.Code = "";
			mU.Width = Width;
			mU.Depth = Depth;
			mU.Height = Height;
			mU.File1 = File1;
			X = xPos;
			Y = yPos;
			mDatum = Datum;
			unitOrientation = rot;
			mfGlazed = modMain.AssetExists(FileGlazing());
			ReadDims();
			Create3D();
		}

		/// <summary>
		/// Reads the .3dr asset in the same block layout as .3dm. Each face's positions are scaled
		/// per axis, turned by the orientation, lifted by the datum, moved to the unit position,
		/// and added to the scene as dark OvenGlass polygons. Read errors stop reading silently.
		/// </summary>
		private void LoadReflectionFaces()
		{
			checked
			{
				string strFile = File3D() + ".3dr";
				if (modMain.AssetExists(strFile))
				{
					BinaryReader r = new BinaryReader(modMain.GetAsset(strFile));
					try
					{
						while (r.PeekChar() != -1)
						{
							int nVerts = r.ReadInt32();
							int nRefl = r.ReadInt32();
							int nFaces = r.ReadInt32();
							float[] v = new float[nVerts * 6 * nFaces - 1 + 1];
							int loopTo = Information.UBound(v);
							for (int i = 0; i <= loopTo; i++)
							{
								v[i] = r.ReadSingle();
							}
							int loopTo2 = nFaces - 1;
							int face;
							for (face = 0; face <= loopTo2; face++)
							{
								CPolygon FaceNew = new CPolygon();
								int ind = face * nVerts * 6;
								int loopTo3 = nVerts - 1;
								int point;
								for (point = 0; point <= loopTo3; point++)
								{
									modMain.Point3D P = default(modMain.Point3D);
									P.X = v[ind + 3] * (float)mU.Width / (float)mWidth;
									P.Y = v[ind + 4] * (float)mU.Height / (float)mHeight;
									P.Z = v[ind + 5] * (float)mU.Depth / (float)mDepth;
									modFunctions.Rotate3D(ref P, unitOrientation);
									FaceNew.AddPoint(P.X + X, P.Y + (float)mDatum, P.Z + Y);
									ind = ind + 6;
								}
								FaceNew.Color = Information.RGB(48, 48, 48);
								FaceNew.OvenGlass = true;
								modMain.Scene.AddFace(FaceNew, true);
								FaceNew = null;
							}
						}
					}
					catch (Exception ex)
					{
						ProjectData.SetProjectError(ex);
						ProjectData.ClearProjectError();
					}
					finally
					{
						r.Close();
					}
				}
			}
		}

		/// <summary>
		/// Excludes hobs, sinks, the listed accessory files and any unit placed below floor level
		/// from the shadow pass. Shower files are excluded when the unit height is under half the
		/// base height: base 2000 with unit 900 gives no shadow.
		/// </summary>
		private bool CastShadow()
		{
			if (mU.File1.StartsWith("\\Hob"))
			{
				return false;
			}
			if (mU.File1.StartsWith("\\Sink"))
			{
				return false;
			}
			if (string.Compare(mU.File1, "\\SCurtain", true) == 0)
			{
				return false;
			}
			if (string.Compare(mU.File1, "\\Bottle", true) == 0)
			{
				return false;
			}
			if (string.Compare(mU.File1, "\\TRack", true) == 0)
			{
				return false;
			}
			if (string.Compare(mU.File1, "\\GridWR", true) == 0)
			{
				return false;
			}
			if (mDatum < 0)
			{
				return false;
			}
			if (mU.File1.StartsWith("\\Shower") & mU.Height < 0.5 * (double)mHeight)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// ToUpper makes the code match case-insensitive.
		/// </summary>
		private bool CurvedPanel()
		{
			switch (Code.ToUpper())
			{
			case "PANEL CL":
			case "PANEL CR":
			case "PANEL GCL":
			case "PANEL GCR":
			case "PANEL GDCL":
			case "PANEL GDCR":
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Glazing file path with the \OBJ folder removed and a P suffix for pivot units. Example:
		/// "\OBJ\Vase" with ufPIVOT gives "\Models\VaseP.3dg".
		/// </summary>
		private string FileGlazing()
		{
			string strFile = "\\Models" + mU.File1.Trim().Replace("\\OBJ", "");
			if ((mU.Flags & modUnit.ufPIVOT) > 0)
			{
				strFile += "P";
			}
			strFile += ".3dg";
			return strFile;
		}

		/// <summary>
		/// Keeps the \OBJ folder so that CreateGL can choose the OBJ loader. The pivot P comes
		/// before the L/R that ShowerSS adds for ofHAND: "\ShowerSS" with ofHAND gives
		/// "\Models\ShowerSSR".
		/// </summary>
		private string File3D()
		{
			string strFile = "\\Models" + mU.File1.Trim();
			if ((mU.Flags & modUnit.ufPIVOT) > 0)
			{
				strFile += "P";
			}
			if (string.Compare(mU.File1, "\\ShowerSS", true) == 0)
			{
				strFile += (((mOptionFlags & ofHAND) <= 0) ? "L" : "R");
			}
			return strFile;
		}

		/// <summary>
		/// Plan outline path with \OBJ removed and no pivot suffix. Only ShowerSS picks an L or R
		/// outline from ofHAND.
		/// </summary>
		private string File2D()
		{
			string strFile = "\\Models" + mU.File1.Trim().Replace("\\OBJ", "");
			if (string.Compare(mU.File1, "\\ShowerSS", true) == 0)
			{
				strFile += (((mOptionFlags & ofHAND) <= 0) ? "L" : "R");
			}
			strFile += ".2dp";
			return strFile;
		}

		/// <summary>
		/// Plan view: the .2dp outline and its extra polylines when the model has one, otherwise
		/// the rectangle; then taps, shower head and downlight.
		/// </summary>
		public override void Draw(Graphics g)
		{
			if (mfPoly)
			{
				modFunctions.VBPolygon(g, GetPoints(ref Poly.P), mSelected);
				// Extra polylines are drawn as open shapes, unlike the closed main outline.
				for (int i = 0; i <= noPolyLines - 1; i++)
				{
					modFunctions.VBPolygon(g, GetPoints(ref Polylines[i].P), mSelected, false);
				}
			}
			else
			{
				modFunctions.VBPolygon(g, GetPoints(ref Points), mSelected);
			}
			DrawTaps(g);
			DrawShowerHead(g);
			if (DownLight)
			{
				// The downlight circle has radius LRad, centred on the rotated light point plus
				// the unit position.
				g.DrawEllipse(mSelected ? modMain.Draw2D.BluePen : modMain.Draw2D.BlackPen, LP[0].X + X - LRad, LP[0].Y + Y - LRad, 2f * LRad, 2f * LRad);
			}
		}

		/// <summary>
		/// Turns the model by rotation degrees about its centre, adding to its orientation. The
		/// outlines are turned only when read fresh from the .2dp by Resize.
		/// </summary>
		public override void Rotate(double rotation)
		{
			unitOrientation += rotation;
			modFunctions.Rotate2D(ref Points, rotation);
			modFunctions.Rotate2D(ref SnapPoints, rotation);
			modFunctions.Rotate2D(ref TapPoints, rotation);
			modFunctions.Rotate2D(ref LP, rotation);
			if (mfPoly)
			{
				modFunctions.Rotate2D(ref Poly.P, rotation);
				for (int i = 0; i <= noPolyLines - 1; i++)
				{
					modFunctions.Rotate2D(ref Polylines[i].P, rotation);
				}
				// PolyShower is turned only inside this branch, so it follows the unit only when a
				// .2dp outline exists.
				modFunctions.Rotate2D(ref PolyShower.P, rotation);
			}
		}
	}
}
