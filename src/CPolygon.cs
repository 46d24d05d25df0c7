/*
 * Builds one flat face from corner points and optional cut-outs, works out its plane and texture
 * mapping, and draws it with immediate-mode OpenGL. Callers add corners and set finish, segment
 * and flags, then call CalcData. CalcData finds the normal and plane. It then either ear-clips a
 * face of more than four corners into triangles or fills per-corner texture and graphic
 * coordinates. The draw methods pick a triangle, a quad or the stored triangles from the corner
 * count, while DrawMask feeds the outline and cut-outs to the GLU tessellator and maps texture per
 * vertex from the range fields SetTexRange fills.
 */
using System;
using System.Drawing;
using System.Linq;
using Microsoft.VisualBasic;
using Tao.OpenGl;

namespace LORDETRA
{
	internal partial class CPolygon
	{
		/// <summary>
		/// Corners in drawing order; numPts counts them and the point-adding methods resize this
		/// array to match.
		/// </summary>
		private modMain.Point3D[] Points;
		/// <summary>
		/// One array of corners per cut-out, in the order AddCutOut received them.
		/// </summary>
		private modMain.Point3D[][] CutOutPoints;
		private modMain.Point2D[] TC;
		private modMain.Point2D[] TCG;
		/// <summary>
		/// Bump offset written by SetupBumps and added only when DrawTexture or DrawGraphic gets
		/// fOffset true.
		/// </summary>
		private float m_ds;
		private float m_dt;

		private modMain.Point3D mNormal;
		/// <summary>
		/// Per-corner normals, used instead of mNormal only when Segment is above 0 and they were
		/// set.
		/// </summary>
		private modMain.Point3D[] mNormals;
		private modMain.Plane3D mPlane;

		private int numCutOuts;
		private int numPts;
		/// <summary>
		/// 0 makes CalcPlaneData derive the normal from the corners; any other value becomes the
		/// normal's Y. A value of 1 also flips the winding tests in Snip and InsideTriangle.
		/// </summary>
		private short mDirection;

		public string Texture;
		public string Graphic;
		public int Color;
		public string ID;

		public short Flags;
		public short SpacingX;
		public short SpacingY;
		public float TextureRotation;
		public short Shine;
		public bool Reflects;
		public bool Rotated;
		public bool BrickTile;
		public bool OvenGlass;
		public bool TileTop;

		public int Segment;
		public short DoorStyleIndex;
		private float mSegStart;
		private float mSegEnd;

		private RectangleF mMaskRect;

		//Member variables of calculation methods
		private bool mTextured;
		/// <summary>
		/// Range and repeat of the planar texture mapping: SetTexRange must fill these before
		/// TexCoord reads them.
		/// </summary>
		private double correctSpacingX;
		private double correctSpacingY;
		private double maxX;
		private double minX;
		private double minY;
		private double maxY;
		/// <summary>
		/// Triangles of a face with more than four corners, filled by Triangulate and null until it
		/// runs.
		/// </summary>
		private Collection mcolTriangles;

		public CPolygon() : base()
		{
		}

		public CPolygon(modMain.Point3D P1, modMain.Point3D P2, modMain.Point3D P3, modMain.Point3D P4)
		{
			numPts += 4;
			Array.Resize<modMain.Point3D>(ref Points, numPts - 1 + 1);
			Points[0] = P1;
			Points[1] = P2;
			Points[2] = P3;
			Points[3] = P4;
		}

		public void AddPoint(float X, float Y, float Z)
		{
			numPts += 1;
			// Array.Resize creates the array on the first call, while Points is still null, and
			// keeps the old corners on later calls.
			Array.Resize(ref Points, numPts - 1 + 1);
			Points[(numPts - 1)].X = X;
			Points[(numPts - 1)].Y = Y;
			Points[(numPts - 1)].Z = Z;
		}

		internal modMain.Point3D[] GetPoints()
		{
			// Point3D is a struct, so this is an independent copy that Triangulate can shrink
			// without touching Points.
			modMain.Point3D[] arrPts = new modMain.Point3D[numPts - 1 + 1];
			for (int I = 0; I <= numPts - 1; I++)
			arrPts[I] = Points[I];
			return arrPts;
		}

		public modMain.Point2D[] TextureCoords
		{
			get
			{
				return TC;
			}
			set
			{
				TC = value;
			}
		}

		public modMain.Point2D[] GraphicCoords
		{
			get
			{
				return TCG;
			}
			set
			{
				TCG = value;
			}
		}

		public short Direction
		{
			get
			{
				return mDirection;
			}
			set
			{
				mDirection = value;
			}
		}

		internal modMain.Point3D Normal
		{
			get
			{
				return mNormal;
			}
		}

		internal modMain.Plane3D Plane
		{
			get
			{
				return mPlane;
			}
		}

		public FaceTypeEnum FaceType
		{
			get
			{
				return mFaceType;
			}
			set
			{
				mFaceType = value;
			}
		}

		private FaceTypeEnum mFaceType;

		internal void Add4Points(modMain.Point3D P1, modMain.Point3D P2, modMain.Point3D P3, modMain.Point3D P4)
		{
			numPts += 4;
			Array.Resize(ref Points, numPts - 1 + 1);
			Points[0] = P1;
			Points[1] = P2;
			Points[2] = P3;
			Points[3] = P4;
		}

		internal void Add3Points(modMain.Point3D P1, modMain.Point3D P2, modMain.Point3D P3)
		{
			numPts += 3;
			Array.Resize(ref Points, numPts - 1 + 1);
			Points[0] = P1;
			Points[1] = P2;
			Points[2] = P3;
		}

		internal void Add4Normals(modMain.Point3D P1, modMain.Point3D P2, modMain.Point3D P3, modMain.Point3D P4)
		{
			mNormals = new modMain.Point3D[4];
			mNormals[0] = P1;
			mNormals[1] = P2;
			mNormals[2] = P3;
			mNormals[3] = P4;
		}

		internal void Add4TexCoords(modMain.Point2D T1, modMain.Point2D T2, modMain.Point2D T3, modMain.Point2D T4)
		{
			TC = new modMain.Point2D[4];
			TC[0] = T1;
			TC[1] = T2;
			TC[2] = T3;
			TC[3] = T4;
		}

		internal bool HasCutOut
		{
			get
			{
				return numCutOuts > 0;
			}
		}

		internal void AddPointV(modMain.Point3D P)
		{
			numPts += 1;
			Array.Resize(ref Points, numPts - 1 + 1);
			Points[(numPts - 1)] = P;
		}

		internal void AddCutOut(modMain.Point3D[] cutOut)
		{
			numCutOuts += 1;
			Array.Resize(ref CutOutPoints, numCutOuts - 1 + 1);
			CutOutPoints[(numCutOuts - 1)] = cutOut;
		}

		public void CalcData()
		{
			// The plane comes first because texture mapping in TexPos reads mNormal.
			CalcPlaneData();
			// Faces of up to four corners keep stored coordinates; larger faces become triangles
			// whose texture coordinates are computed at draw time.
			if (numPts > 4)
			Triangulate();
			else
			CalcTexCoords();
		}

		public void CalcPlaneData()
		{
			// A non-zero Direction sets only the normal's Y; X and Z keep what they held, which is
			// zero on a fresh polygon.
			if (Direction == 0)
			{
				// Cross product of P0-P1 and P1-P2, so the normal's side follows the winding:
				// corners (0,0,0), (1000,0,0), (1000,0,1000) give (0,-1000000,0), normalised to
				// (0,-1,0).
				modMain.Point3D V1;
				V1.X = Points[0].X - Points[1].X;
				V1.Y = Points[0].Y - Points[1].Y;
				V1.Z = Points[0].Z - Points[1].Z;
				modMain.Point3D V2;
				V2.X = Points[1].X - Points[2].X;
				V2.Y = Points[1].Y - Points[2].Y;
				V2.Z = Points[1].Z - Points[2].Z;
				mNormal.X = V1.Y * V2.Z - V1.Z * V2.Y;
				mNormal.Y = V1.Z * V2.X - V1.X * V2.Z;
				mNormal.Z = V1.X * V2.Y - V1.Y * V2.X;
				modFunctions.Normalise(ref mNormal);
			}
			else
			mNormal.Y = Direction;

			mPlane.a = mNormal.X;
			mPlane.B = mNormal.Y;
			mPlane.c = mNormal.Z;
			// D puts the first corner on the plane, so a·x+b·y+c·z+D is 0 on the face; with normal
			// (0,1,0) and the corner at Y 100, D is -100.
			mPlane.D = -(mPlane.a * Points[0].X + mPlane.B * Points[0].Y + mPlane.c * Points[0].Z);
		}

		private void Triangulate()
		{
			// Ear clipping in plan (X and Z): each pass tests the corner triple u, v, w and, when
			// it is an ear, stores the triangle and removes v.
			modMain.Point3D[] P = GetPoints();
			int nv = Information.UBound(P) + 1;
			if (nv < 3)
			return;
			mcolTriangles = new Collection();
			// Stops the loop when 2*nv tries pass without an ear, as on a degenerate outline; the
			// corners left then get no triangles.
			int count = 2 * nv;
			int v = 0;
			while (nv > 2)
			{
				count--;
				if (count < 0)
				break;

				int u;
				if (v >= nv)
				u = 0;
				else
				u = v;
				v = u + 1;
				if (v >= nv)
				v = 0;
				int w;
				w = v + 1;
				if (w >= nv)
				w = 0;

				if (Snip(P, u, v, w))
				{
					CTriangle newTri = new CTriangle();
					newTri.Add3Points(ref P[u], ref P[v], ref P[w]);
					mcolTriangles.Add(newTri);

					int s, t;
					// Shift the later corners down over v, then restart the count for the smaller
					// outline.
					for (s = v, t = nv - 2; s <= t; s++)
					P[s] = P[s + 1];
					nv -= 1;
					Array.Resize(ref P, nv - 1 + 1);

					count = 2 * nv;
				}
			}
		}

		private bool Snip(modMain.Point3D[] P, int a, int B, int c)
		{
			float Ax = P[a].X;
			float Az = P[a].Z;
			float Bx = P[B].X;
			float Bz = P[B].Z;
			float Cx = P[c].X;
			float Cz = P[c].Z;
			// Rejects a corner unless the triangle's signed area in plan is above 1e-10, which
			// drops reflex and collinear corners; Direction 1 tests the opposite sign, so it
			// accepts the other winding.
			if (Direction == 1)
			{
				if (((Bz - Az) * (Cx - Ax) - (Bx - Ax) * (Cz - Az)) < 0.0000000001)
				return false;
			}
			else if ((Bx - Ax) * (Cz - Az) - (Bz - Az) * (Cx - Ax) < 0.0000000001)
			return false;
			bool isEar = true;
			// Any other remaining corner inside or on the triangle stops it being an ear.
			for (int I = 0; I <= Information.UBound(P); I++)
			{
				if ((I != a) && (I != B) && (I != c))
				{
					if (InsideTriangle(P[I], P[a], P[B], P[c]))
					{
						isEar = false;
						break;
					}
				}
			}
			return isEar;
		}

		private bool InsideTriangle(modMain.Point3D P, modMain.Point3D a, modMain.Point3D B, modMain.Point3D c)
		{
			// Edge vectors and corner-to-P vectors in plan; P is inside when it lies on the same
			// side of all three edges.
			float abx = c.X - B.X;
			float abz = c.Z - B.Z;
			float bcx = a.X - c.X;
			float bcz = a.Z - c.Z;
			float cax = B.X - a.X;
			float caz = B.Z - a.Z;
			float apx = P.X - a.X;
			float apz = P.Z - a.Z;
			float bpx = P.X - B.X;
			float bpz = P.Z - B.Z;
			float cpx = P.X - c.X;
			float cpz = P.Z - c.Z;
			float aCROSSbp;
			float cCROSSap;
			float bCROSScp;
			if (Direction == 1)
			{
				aCROSSbp = abz * bpx - abx * bpz;
				cCROSSap = caz * apx - cax * apz;
				bCROSScp = bcz * cpx - bcx * cpz;
			}
			else
			{
				aCROSSbp = abx * bpz - abz * bpx;
				cCROSSap = cax * apz - caz * apx;
				bCROSScp = bcx * cpz - bcz * cpx;
			}
			// Zero counts as inside, so a point on an edge returns true; Direction 1 flips each
			// cross product as in Snip.
			bool inside = aCROSSbp >= 0 & bCROSScp >= 0 & cCROSSap >= 0;
			return inside;
		}

		private void CalcTexCoords()
		{
			// Null and empty names are treated alike; a graphic and a texture can both be set,
			// each filling its own array.
			if ((Graphic ?? "") != (""?? ""))
			{
				CalcTexCoordsG();
			}
			if ((Texture ?? "") != (""?? ""))
			{
				// Tiling A and B share the planar mapping and C maps round a curve; with none of
				// these flags TC is left as it was.
				if (((Flags & modMain.pfTILEA) > 0) | ((Flags & modMain.pfTILEB) > 0))
				CalcTexCoordsAB();
				else if ((Flags & modMain.pfTILEC) > 0)
				CalcTexCoordsC();
			}
		}

		private void CalcTexCoordsG()
		{
			float StartSegPos, EndSegPos;
			// Segment 0 spans the whole graphic; a segment spans only the range given to
			// SetSegment, such as 0.25 to 0.5.
			if (Segment == 0)
			{
				StartSegPos = 0;
				EndSegPos = 1;
			}
			else
			{
				StartSegPos = mSegStart;
				EndSegPos = mSegEnd;
			}
			// Four entries are written below; a triangle uses the first three.
			TCG = new modMain.Point2D[4];
			// Fixed full-graphic mapping, mirrored left to right against the segment order below.
			if ((Flags & modMain.pfHAND_TEXTURE) > 0)
			{
				TCG[0].X = 1;
				TCG[0].Y = 0;
				TCG[1].X = 0;
				TCG[1].Y = 0;
				TCG[2].X = 0;
				TCG[2].Y = 1;
				TCG[3].X = 1;
				TCG[3].Y = 1;
			}
			else
			{
				TCG[0].X = StartSegPos;
				TCG[0].Y = 0;
				TCG[1].X = EndSegPos;
				TCG[1].Y = 0;
				TCG[2].X = EndSegPos;
				TCG[2].Y = 1;
				TCG[3].X = StartSegPos;
				TCG[3].Y = 1;
			}
			// Face graphics also get the bump offset from the room's light position, used when
			// drawn with fOffset.
			if ((Flags & modMain.pfFACE) > 0)
			SetupBumps(modMain.Room.LightPos);
		}

		private void SetupBumpsPerVertex(ref modMain.Point3D LP)
		{
			float bRange = 0.006f;
			float bMin = 0.002f;
			if (Strings.InStr(Texture, "\\tile", Microsoft.VisualBasic.CompareMethod.Binary) > 0)
			{
				bRange *= 2;
				bMin *= 2;
			}
			float[] bU = new float[numPts - 1 + 1];
			float[] bV = new float[numPts - 1 + 1];
			modMain.Point3D Light;
			modMain.Point3D Ut = default;
			modMain.Point3D Vt = default;
			for (int I = 0; I <= numPts - 1; I++)
			{
				Light.X = LP.X - Points[I].X;
				Light.Y = LP.Y - Points[I].Y;
				Light.Z = LP.Z - Points[I].Z;
				modFunctions.Normalise(ref Light);
				BumpAxes(ref Ut, ref Vt);
				bU[I] = (Ut.X * Light.X + Ut.Y * Light.Y + Ut.Z * Light.Z) * bRange;
				bV[I] = (Vt.X * Light.X + Vt.Y * Light.Y + Vt.Z * Light.Z) * bRange;
				if (Math.Abs(bU[I]) < bMin)
				bU[I] = Math.Sign(bU[I]) * bMin;
				if (Math.Abs(bV[I]) < bMin)
				bV[I] = Math.Sign(bV[I]) * bMin;
			}
		}

		public void DrawFace()
		{
			// Three corners draw as a triangle and four as a quad; more go through Triangulate's
			// triangles, so CalcData must have run.
			if (numPts < 5)
			{
				if (numPts == 3)
				{
					Gl.glBegin(Gl.GL_TRIANGLES);
				}
				else
				{
					Gl.glBegin(Gl.GL_QUADS);
				}

				// Plain faces set one normal for the whole primitive; segments with per-corner
				// normals set one before each vertex.
				if (Segment == 0 | mNormals == null)
				{
					Gl.glNormal3fv(ref mNormal.X);
				}

				for (int I = 0; I <= numPts - 1; I++)
				{
					if (Segment > 0 & mNormals != null)
					{
						Gl.glNormal3fv(ref mNormals[I].X);
					}
					Gl.glVertex3fv(ref Points[I].X);
				}

				Gl.glEnd();
			}
			else
			{
				DrawTriangles();
			}
		}

		/// <summary>
		/// Tessellator callback: which is the primitive type GLU chose, and each primitive starts
		/// with the face normal.
		/// </summary>
		private void beginCallback(int which)
		{
			Gl.glBegin(which);
			Gl.glNormal3fv( ref mNormal.X);
		}

		private void endCallback()
		{
			Gl.glEnd();
		}

		public void DrawTexture(bool fOffset = false)
		{
			float ds = default, dt = default;
			// The offset is zero until SetupBumps has run.
			if (fOffset)
			{
				ds = m_ds;
				dt = m_dt;
			}
			if (numPts <= 4)
			{
				if (numPts == 3)
				{
					Gl.glBegin(Gl.GL_TRIANGLES);
				}
				else
				{
					Gl.glBegin(Gl.GL_QUADS);
				}
				if (Segment == 0 | mNormals == null)
				{
					Gl.glNormal3fv(ref mNormal.X);
				}
				for (int I = 0; I <= numPts - 1; I++)
				{
					if (Segment > 0 & mNormals != null)
					{
						Gl.glNormal3fv(ref mNormals[I].X);
					}
					Gl.glTexCoord2f((float)TC[I].X + ds, (float)TC[I].Y + dt);
					Gl.glVertex3fv(ref Points[I].X);
				}
				Gl.glEnd();
			}
			else
			{
				DrawTexturedTriangles();
			}
		}

		public void DrawGraphic(bool fOffset = false)
		{
			float ds = default, dt = default;
			if (fOffset)
			{
				ds = m_ds;
				dt = m_dt;
			}
			if (numPts <= 4)
			{
				if (numPts == 3)
				{
					Gl.glBegin(Gl.GL_TRIANGLES);
				}
				else
				{
					Gl.glBegin(Gl.GL_QUADS);
				}
				if (Segment == 0 | mNormals == null)
				{
					Gl.glNormal3fv(ref mNormal.X);
				}
				for (int I = 0; I <= numPts - 1; I++)
				{
					if (Segment > 0 & mNormals != null)
					{
						Gl.glNormal3fv(ref mNormals[I].X);
					}
					Gl.glTexCoord2f((float)TCG[I].X + ds, (float)TCG[I].Y + dt);
					Gl.glVertex3fv(ref Points[I].X);
				}
				Gl.glEnd();
			}
			else
			{
				DrawGraphicTriangles();
			}
		}

		private void DrawGraphicTriangles()
		{
			// Stretches the graphic once over the outline's plan bounding rectangle: X 300 in a
			// rectangle starting at 0 and 600 wide gives U 0.5, with Z mapped the same way against
			// its top and height.
			RectangleF R = modFunctions.GetDimensions(Points);
			Gl.glBegin(Gl.GL_TRIANGLES);
			Gl.glNormal3fv(ref mNormal.X);
			foreach (CTriangle T in mcolTriangles)
			{
				modMain.Point3D[] P = T.GetPoints();
				short I = 0;
				do
				{
					Gl.glTexCoord2f((P[I].X - R.Left) / R.Width, (P[I].Z - R.Top) / R.Height);
					Gl.glVertex3fv(ref P[I].X);
					I += 1;
				} while (I <= 2);
			}
			Gl.glEnd();
		}

		private void DrawTriangles()
		{
			Gl.glBegin(Gl.GL_TRIANGLES);
			Gl.glNormal3fv(ref mNormal.X);
			foreach (CTriangle T in mcolTriangles)
			{
				modMain.Point3D[] P = T.GetPoints();
				short I = 0;
				do
				{
					Gl.glVertex3fv(ref P[I].X);
					I += 1;
				} while (I <= 2);
			}
			Gl.glEnd();
		}

		public void DrawTess(int Level = 3)
		{
			// Each level splits a triangle into four, so Level 3 gives 64 triangles per triangle
			// and 128 for a quad, split along its diagonal from corner 0 to corner 2.
			Gl.glBegin(Gl.GL_TRIANGLES);
			if (numPts == 3)
			{
				SubDivide(Points[0], Points[1], Points[2], Level);
			}
			else if (numPts == 4)
			{
				SubDivide(Points[0], Points[1], Points[2], Level);
				SubDivide(Points[2], Points[3], Points[0], Level);
			}
			else if (numPts > 4)
			{
				foreach (CTriangle T in mcolTriangles)
				{
					modMain.Point3D[] P = T.GetPoints();
					SubDivide(P[0], P[1], P[2], Level - 1);
				}
			}
			Gl.glEnd();
		}

		private void SubDivide(modMain.Point3D A, modMain.Point3D B, modMain.Point3D C, int Level)
		{
			if (Level == 0)
			{
				Gl.glNormal3fv(ref mNormal.X);
				Gl.glVertex3fv(ref A.X);
				Gl.glVertex3fv(ref B.X);
				Gl.glVertex3fv(ref C.X);
				return;
			}
			// Midpoints of AB, BC and CA; the three corner triangles and the middle one keep the
			// winding of ABC.
			modMain.Point3D D = MidPoint(A, B);
			modMain.Point3D E = MidPoint(B, C);
			modMain.Point3D F = MidPoint(C, A);
			SubDivide(A, D, F, Level - 1);
			SubDivide(B, E, D, Level - 1);
			SubDivide(C, F, E, Level - 1);
			SubDivide(D, E, F, Level - 1);
		}

		private modMain.Point3D MidPoint(modMain.Point3D A, modMain.Point3D B)
		{
			modMain.Point3D mid;
			mid.X = (A.X + B.X) / 2;
			mid.Y = (A.Y + B.Y) / 2;
			mid.Z = (A.Z + B.Z) / 2;
			return mid;
		}

		public void SetFinish(modMain.colType colType, bool fTexture = true, bool DisableReflection = false)
		{
			// Colour is always taken; texture and spacing only with fTexture, so a face can be
			// recoloured and keep its texture.
			Color = modMain.cMan.get_Colour(colType);
			if (fTexture)
			{
				Texture = modMain.cMan.get_Texture(colType);
				SpacingX = modMain.cMan[colType];
				SpacingY = modMain.cMan.get_SpacingY(colType);
			}
			if (!DisableReflection)
			{
				// Light finishes set Reflects and dark ones set flag bit 512; other statuses
				// change neither, and neither is cleared here.
				switch ((CStyleManager.statusType)modMain.cMan.get_Reflects(colType))
				{
					case CStyleManager.statusType.rtLIGHT:
					Reflects = true;
					break;
					case CStyleManager.statusType.rtDARK:
					Flags |= 512;
					break;
				}
			}
			Rotated = (modMain.cMan.get_Rotated(colType) == CStyleManager.statusType.rtON);
			BrickTile = (modMain.cMan.get_BrickTile(colType) == CStyleManager.statusType.rtON);
			// Brick tiling doubles the repeat, 300 becoming 600; the cast back to short wraps any
			// result above 32767.
			if (BrickTile & fTexture)
			{
				SpacingX = (short) (SpacingX * 2);
				SpacingY = (short) (SpacingY * 2);
			}
		}

		public void SetFinish(modUnit.TFinish Finish, bool fTexture = true, bool DisableReflection = false)
		{
			Color = Finish.Colour;
			if (fTexture)
			{
				Texture = Finish.Texture;
				SpacingX = Finish.SpacingX;
				SpacingY = Finish.SpacingY;
			}
			if (!DisableReflection)
			{
				switch ((CStyleManager.statusType)Finish.Reflects)
				{
					case CStyleManager.statusType.rtLIGHT:
					Reflects = true;
					break;
					case CStyleManager.statusType.rtDARK:
					Flags |= 512;
					break;
				}
			}
			Rotated = (Finish.Rotated == (short)CStyleManager.statusType.rtON);
			BrickTile = (Finish.BrickTile == (short)CStyleManager.statusType.rtON);
			if (BrickTile & fTexture)
			{
				SpacingX = (short) (SpacingX * 2);
				SpacingY = (short) (SpacingY * 2);
			}
		}

		public void SetSegment(float SegStart, float SegEnd)
		{
			// Segment 1 switches the draw methods to per-corner normals when they exist, and
			// CalcTexCoordsG to this range.
			Segment = 1;
			mSegStart = SegStart;
			mSegEnd = SegEnd;
		}

		/// <summary>
		/// A positive spacing gives the number of repeats, 450 over 300 giving 1.5; without spacing
		/// only the sign of pos remains.
		/// </summary>
		private double SpacingFactor(double pos, short spacing)
		{
			double SpacingFactor;
			if (spacing > 0)
			SpacingFactor = pos / spacing;
			else if (pos > 0)
			SpacingFactor = 1;
			else if (pos < 0)
			SpacingFactor = -1;
			else
			SpacingFactor = 0;
			return SpacingFactor;
		}

		private float SpacingFactor(float pos, short spacing)
		{
			float SpacingFactor;
			if (spacing > 0)
			SpacingFactor = pos / spacing;
			else if (pos > 0)
			SpacingFactor = 1;
			else if (pos < 0)
			SpacingFactor = -1;
			else
			SpacingFactor = 0;
			return SpacingFactor;
		}

		public void DrawNoiseTexture()
		{
			// Always one quad: U is Distance2D from the first corner and V the height, each over
			// 300, so the noise repeats every 300 mm.
			modMain.Point3D Origin = TextureOrigin();
			Gl.glBegin(Gl.GL_QUADS);
			Gl.glNormal3fv(ref mNormal.X);
			for (int I = 0; I <= numPts - 1; I++)
			{
				Gl.glTexCoord2f(modFunctions.Distance2D(Points[I], Origin) / 300f, Points[I].Y / 300f);
				Gl.glVertex3fv(ref Points[I].X);
			}
			Gl.glEnd();
		}

		public enum FaceTypeEnum : short
		{
			ftCONTENTS,
			ftROOM,
			ftTILES,
			ftWINDOOR,
			ftSPLASHBACK,
			ftLIGHT
		}

		public bool NearSpotLight(CPoint lt)
		{
			bool isNear = default;
			// With a unit normal this is the light's signed distance from the plane, so the light
			// must be in front and under 600 away; a floor at Y 0 facing up with the light at Y
			// 2400 is not near.
			if (mFaceType == FaceTypeEnum.ftROOM)
			{
				//flat on floor so finge distance away from fitting
				modMain.Plane3D plane = Plane;
				var dist = plane.a * lt.X + plane.B * lt.Y + plane.c * lt.Z + plane.D;
				isNear = dist > 0 & dist < 600;
			}
			else
			{
				{
					// Other faces are flattened to plan and tested against the light's plan
					// position with a distance of 1000.
					modMain.Point3D[] Points = GetPoints();
					PointF[] V = new PointF[Information.UBound(Points) + 1];
					for (int I = 0; I <= Information.UBound(Points); I++)
					{
						V[I].X = Points[I].X;
						V[I].Y = Points[I].Z;
					}
					PointF L = new PointF();
					L.X = lt.X;
					L.Y = lt.Z;
					isNear = modFunctions.PtNearPolygon(L, V, 1000);
			}
			}
			return isNear;
		}

		/// <summary>
		/// Draws the face less its cut-outs through the GLU tessellator: the outline and each
		/// cut-out are contours, and the odd winding rule leaves the cut-outs open.
		/// </summary>
		public void DrawMask(bool textured)
		{
			// Outline first, then each cut-out; the contour loop below walks the same order, so
			// its running index n is each vertex's index in all.
			modMain.Point3D[] all = GetPoints();
			for (int I = 0; I < numCutOuts; I++)
			all = all.Concat(CutOutPoints[I]).ToArray();
			mTextured = textured;
			if (textured)
			SetTexRange();
			Glu.TessBeginCallback begin = beginCallback;
			Glu.TessEndCallback end = endCallback;
			// GLU returns the pointer given with each vertex, here the index n, and the lambda
			// turns it back into the point.
			Glu.TessVertexCallback vertex = (IntPtr data) => vertexCallback(all[(int)data]);
			Glu.GLUtesselator tess = Glu.gluNewTess();
			Glu.gluTessCallback(tess, Glu.GLU_TESS_BEGIN, begin);
			Glu.gluTessCallback(tess, Glu.GLU_TESS_END, end);
			Glu.gluTessCallback(tess, Glu.GLU_TESS_VERTEX, vertex);
			Glu.gluTessNormal(tess, mNormal.X, mNormal.Y, mNormal.Z);
			Glu.gluTessBeginPolygon(tess, IntPtr.Zero);
			int n = 0;
			for (int C = -1; C < numCutOuts; C++)
			{
				int count = C < 0 ? numPts : CutOutPoints[C].Length;
				Glu.gluTessBeginContour(tess);
				for (int I = 0; I < count; I++, n++)
				Glu.gluTessVertex(tess, new double[] { all[n].X, all[n].Y, all[n].Z }, (IntPtr)n);
				Glu.gluTessEndContour(tess);
			}
			Glu.gluTessEndPolygon(tess);
			Glu.gluDeleteTess(tess);
			// Holds the delegates until here so the garbage collector cannot free them while GLU
			// still holds their pointers.
			GC.KeepAlive(begin);
			GC.KeepAlive(end);
			GC.KeepAlive(vertex);
		}

		private void vertexCallback(modMain.Point3D P)
		{
			if (mTextured)
			{
				modMain.Point2D T = TexCoord(P);
				Gl.glTexCoord2d(T.X, T.Y);
			}
			Gl.glVertex3f(P.X, P.Y, P.Z);
		}

		/// <summary>
		/// Planar position in the texture's plane, in mm: flat faces use plan X and Z turned by
		/// TextureRotation, upright faces the distance along the face and the height. Rotated
		/// finishes and flag 32 swap the two.
		/// </summary>
		private modMain.Point2D TexPos(modMain.Point3D P)
		{
			modMain.Point2D T;
			// A normal within about 26 degrees of vertical counts as flat. Upright faces project
			// onto the horizontal direction (nZ, -nX): normal (0,0,1) gives U = X and (1,0,0)
			// gives U = -Z.
			if (Math.Abs(mNormal.Y) > 0.9)
			{
				double c = Math.Cos(TextureRotation), s = Math.Sin(TextureRotation);
				T.X = P.X * c - P.Z * s;
				T.Y = P.X * s + P.Z * c;
			}
			else
			{
				// For a unit normal here, |nY| ≤ 0.9 leaves nX² + nZ² at least 0.19, so l is not
				// zero.
				double l = Math.Sqrt(mNormal.X * mNormal.X + mNormal.Z * mNormal.Z);
				T.X = (P.X * mNormal.Z - P.Z * mNormal.X) / l;
				T.Y = P.Y;
			}
			if (Rotated | (Flags & modMain.pfROTATE_TEXTURE) > 0)
			{
				double t = T.X;
				T.X = T.Y;
				T.Y = t;
			}
			return T;
		}

		/// <summary>
		/// Sets the texture's origin and repeat from the outline. Tiling B (floors, tiles, bricks)
		/// keeps the world origin so the joints line up across faces; other faces start at their
		/// own corner. A spacing of 0 stretches the texture once over the face.
		/// </summary>
		private void SetTexRange()
		{
			minX = minY = double.MaxValue;
			maxX = maxY = double.MinValue;
			for (int I = 0; I < numPts; I++)
			{
				modMain.Point2D T = TexPos(Points[I]);
				minX = Math.Min(minX, T.X);
				maxX = Math.Max(maxX, T.X);
				minY = Math.Min(minY, T.Y);
				maxY = Math.Max(maxY, T.Y);
			}
			// The Math.Max with 1 keeps a zero-width outline from dividing by zero.
			correctSpacingX = SpacingX > 0 ? SpacingX : Math.Max(maxX - minX, 1);
			correctSpacingY = SpacingY > 0 ? SpacingY : Math.Max(maxY - minY, 1);
			// With an outline U from 100 to 700 and spacing 300, tiling B gives 0.33 to 2.33 and
			// other faces give 0 to 2.
			if ((Flags & modMain.pfTILEB) > 0)
			{
				if (SpacingX > 0)
				minX = 0;
				if (SpacingY > 0)
				minY = 0;
			}
		}

		private modMain.Point2D TexCoord(modMain.Point3D P)
		{
			modMain.Point2D T = TexPos(P);
			T.X = (T.X - minX) / correctSpacingX;
			T.Y = (T.Y - minY) / correctSpacingY;
			return T;
		}

		private void CalcTexCoordsAB()
		{
			SetTexRange();
			TC = new modMain.Point2D[numPts];
			for (int I = 0; I < numPts; I++)
			TC[I] = TexCoord(Points[I]);
		}

		/// <summary>
		/// Curved fascias: the texture runs once round the whole curve, so U covers this
		/// segment's share of it and V the height, in the order CalcTexCoordsG gives the graphic.
		/// </summary>
		private void CalcTexCoordsC()
		{
			TC = new modMain.Point2D[numPts];
			for (int I = 0; I < numPts; I++)
			{
				// Corners 1 and 2 take the segment end and 0 and 3 its start, while 2 and 3 get V
				// 1; for 0.25 to 0.5, corner 1 is (0.5, 0).
				double u = I == 1 | I == 2 ? mSegEnd : mSegStart;
				double v = I >= 2 ? 1 : 0;
				bool swap = Rotated | (Flags & modMain.pfROTATE_TEXTURE) > 0;
				TC[I].X = swap ? v : u;
				TC[I].Y = swap ? u : v;
			}
		}

		/// <summary>
		/// The graphic's U and V axes: X and Z for a face of Direction 1 or -1, else its first and
		/// last edges.
		/// </summary>
		private void BumpAxes(ref modMain.Point3D Ut, ref modMain.Point3D Vt)
		{
			// Only one component of each axis is written, so callers pass zeroed vectors; the
			// other branch needs four corners.
			if (Math.Abs(Direction) == 1)
			{
				Ut.X = 1;
				Vt.Z = 1;
			}
			else
			{
				Ut.X = Points[1].X - Points[0].X;
				Ut.Y = Points[1].Y - Points[0].Y;
				Ut.Z = Points[1].Z - Points[0].Z;
				Vt.X = Points[3].X - Points[0].X;
				Vt.Y = Points[3].Y - Points[0].Y;
				Vt.Z = Points[3].Z - Points[0].Z;
				modFunctions.Normalise(ref Ut);
				modFunctions.Normalise(ref Vt);
			}
		}

		/// <summary>
		/// The one offset of the inverted bump pass: the light's direction from the face's centre
		/// projected on the graphic's U and V axes, scaled and clamped as SetupBumpsPerVertex does
		/// for each corner.
		/// </summary>
		private void SetupBumps(modMain.Point3D LP)
		{
			float bRange = 0.006f;
			float bMin = 0.002f;
			// Textures whose path contains \tile get double values: a range of 0.012 and a minimum
			// of 0.004.
			if (Strings.InStr(Texture, "\\tile", Microsoft.VisualBasic.CompareMethod.Binary) > 0)
			{
				bRange *= 2;
				bMin *= 2;
			}
			modMain.Point3D Light = LP;
			modMain.Point3D Ut = default;
			modMain.Point3D Vt = default;
			for (int I = 0; I < numPts; I++)
			{
				// Subtracting each corner divided by numPts leaves the light relative to the
				// corners' average.
				Light.X -= Points[I].X / numPts;
				Light.Y -= Points[I].Y / numPts;
				Light.Z -= Points[I].Z / numPts;
			}
			modFunctions.Normalise(ref Light);
			BumpAxes(ref Ut, ref Vt);
			m_ds = (Ut.X * Light.X + Ut.Y * Light.Y + Ut.Z * Light.Z) * bRange;
			m_dt = (Vt.X * Light.X + Vt.Y * Light.Y + Vt.Z * Light.Z) * bRange;
			// Small offsets are pushed out to bMin with their sign kept, but zero stays zero: a
			// Direction 1 floor straight under the light, Light (0,1,0), gets no shift.
			if (Math.Abs(m_ds) < bMin)
			m_ds = Math.Sign(m_ds) * bMin;
			if (Math.Abs(m_dt) < bMin)
			m_dt = Math.Sign(m_dt) * bMin;
		}

		/// <summary>
		/// The triangles of a many-sided face with the planar mapping of CalcTexCoordsAB.
		/// </summary>
		private void DrawTexturedTriangles()
		{
			SetTexRange();
			Gl.glBegin(Gl.GL_TRIANGLES);
			Gl.glNormal3fv(ref mNormal.X);
			foreach (CTriangle T in mcolTriangles)
			{
				modMain.Point3D[] P = T.GetPoints();
				for (int I = 0; I <= 2; I++)
				{
					modMain.Point2D C = TexCoord(P[I]);
					Gl.glTexCoord2d(C.X, C.Y);
					Gl.glVertex3fv(ref P[I].X);
				}
			}
			Gl.glEnd();
		}

		/// <summary>
		/// The noise on a mirror is measured from its first corner.
		/// </summary>
		private modMain.Point3D TextureOrigin()
		{
			return Points[0];
		}
	}
}
