/*
 * Keeps a scene's geometry in separate collections of faces, shadow planes, handles, WC handles,
 * legs, models and lights, each filled by an Add method and returned as is by a property. AddFace
 * numbers faces in order and drops the shadow-projection flag when the room's light lies near the
 * face's plane, and AddShadowPlane keeps only planes with the light in front. Each Clip method
 * takes one shadow plane and builds a new collection of the stored items on its positive side or
 * near it, leaving the stored collections unchanged. Every test evaluates the plane expression a*X
 * + B*Y + c*Z + D at a point.
 */
using System;

namespace LORDETRA
{
	internal class CScene
	{
		
		Microsoft.VisualBasic.Collection mcolFaces;
		Microsoft.VisualBasic.Collection mcolShadowPlanes;
		Microsoft.VisualBasic.Collection mcolHandles;
		Microsoft.VisualBasic.Collection mcolWCHandles;
		Microsoft.VisualBasic.Collection mcolLegs;
		Microsoft.VisualBasic.Collection mcolModels;
		Microsoft.VisualBasic.Collection mcolLights;
		private float[] mLightPos = new float[3];
		/// <summary>
		/// Only AddFace increments this, so face IDs run "1", "2", "3" in insertion order and are
		/// not reset in this class.
		/// </summary>
		private int PolygonCount;
		
		public CScene()
		{
			mcolFaces = new Microsoft.VisualBasic.Collection();
			mcolHandles = new Microsoft.VisualBasic.Collection();
			mcolWCHandles = new Microsoft.VisualBasic.Collection();
			mcolLegs = new Microsoft.VisualBasic.Collection();
			mcolModels = new Microsoft.VisualBasic.Collection();
			mcolShadowPlanes = new Microsoft.VisualBasic.Collection();
			mcolLights = new Microsoft.VisualBasic.Collection();
		}

		public void AddFace(CPolygon pgon, bool calculateData = true)
		{
			// The ID is taken before CalcData, so a face added with calculateData false still uses
			// up a number.
			PolygonCount += 1;
			pgon.ID = PolygonCount.ToString();
			if (calculateData)
				pgon.CalcData();
			if ((pgon.Flags & modMain.pfPROJECT_SHADOW) > 0)
			{
				// Reads pgon.Plane, so with calculateData false the plane must already be set. For
				// example, the plane Y - 100 = 0 and a light at Y 105 give |5| < 10, so the flag
				// is cleared.
				if (NearPlane(modMain.Room.LightPos, pgon.Plane))
				{
					// Masks out just the shadow-projection bits and keeps the other flags; the
					// cast is needed because the & yields an int.
					pgon.Flags = (short)(pgon.Flags & ~modMain.pfPROJECT_SHADOW);
				}
			}
			mcolFaces.Add(pgon, null, null, null);
        }
		public void AddShadowPlane(CPolygon pgon)
		{
			// Strict test: a light exactly on the plane leaves it out.
			if (FacingLight(modMain.Room.LightPos, pgon.Plane))
			{
				mcolShadowPlanes.Add(pgon, null, null, null);
			}
		}
		public void AddHandle(float X, float Y, float Z, float Ay, float Az = 0, bool fDrawer = false, bool fSmall = false, bool useDefault = false)
		{
			CPoint cPoint = new CPoint();
			cPoint.Init(X, Y, Z, Ay, Az, fDrawer, fSmall, useDefault);
			mcolHandles.Add(cPoint, null, null, null);
		}
		public void AddWCHandle(float X, float Y, float Z, float Ay)
		{
			CPoint cPoint = new CPoint();
			bool fDrawer = false;
			bool fSmall = false;
			bool useDefault = false;
			cPoint.Init(X, Y, Z, Ay, 0, fDrawer, fSmall, useDefault);
			mcolWCHandles.Add(cPoint, null, null, null);
		}

		public void AddLeg(float X, float Y, float Z)
		{
			CPoint cPoint = new CPoint();
			bool fDrawer = false;
			bool fSmall = false;
			bool useDefault = false;
			cPoint.Init(X, Y, Z, 0, 0, fDrawer, fSmall, useDefault);
			mcolLegs.Add(cPoint, null, null, null);
		}
		public void AddModel(CModel model)
		{
			mcolModels.Add(model, null, null, null);
		}

		public void AddLight(float X, float Y, float Z, int colour, CLightSource.LightTypeEnum lightType)
		{
			CLightSource cLightS = new CLightSource();
			cLightS.Init(X, Y, Z, colour, lightType);
			mcolLights.Add(cLightS, null, null, null);
		}

		public void AddLight(float X, float Y, float Z)
		{
			// Uses the gray colour and the enum's zero value as the light type.
			AddLight(X, Y, Z, modMain.cMan.get_Colour(modMain.colType.colGRAY), default(CLightSource.LightTypeEnum));
		}

		public Microsoft.VisualBasic.Collection Faces
		{
			get { return mcolFaces; }
		}
		public Microsoft.VisualBasic.Collection ShadowPlanes
		{
			get { return mcolShadowPlanes; }
		}
		public Microsoft.VisualBasic.Collection HandlesCol
		{
			get { return mcolHandles; }
		}
		public Microsoft.VisualBasic.Collection WCHandles
		{
			get { return mcolWCHandles; }
		}
		public Microsoft.VisualBasic.Collection Legs
		{
			get { return mcolLegs; }
		}
		public Microsoft.VisualBasic.Collection Models
		{
			get { return mcolModels; }
		}
		public Microsoft.VisualBasic.Collection Lights
		{
			get { return mcolLights; }
		}

		private bool NearPlane(modMain.Point3D P, modMain.Plane3D ShadowPlane)
		{
			double r = System.Math.Abs(ShadowPlane.a * P.X + ShadowPlane.B * P.Y + ShadowPlane.c * P.Z + ShadowPlane.D);
			// Absolute value, so points within 10 on either side count as near.
			return r < 10;
		}

		private bool FacingLight(modMain.Point3D P, modMain.Plane3D ShadowPlane)
		{
			double r = ShadowPlane.a * P.X + ShadowPlane.B * P.Y + ShadowPlane.c * P.Z + ShadowPlane.D;
			// Signed, unlike NearPlane, so only the positive side of the plane counts.
			return r > 0;
		}

		/// <summary>
		/// Keeps a face only if every vertex scores at least -20, so faces slightly behind the
		/// plane still pass: vertices at -5 and 30 keep it, and one at -21 drops it.
		/// </summary>
		internal Microsoft.VisualBasic.Collection ClipFaces(modMain.Plane3D ShadowPlane)
		{
			Microsoft.VisualBasic.Collection collection = new Microsoft.VisualBasic.Collection();
			foreach (CPolygon pgon in mcolFaces)
			{
				modMain.Point3D[] P = pgon.GetPoints();
				bool inFront = true;
				for (int i = 0; i <= P.GetUpperBound(0); i++)
				{
					// The loop stops at the first vertex below -20, because inFront can never turn
					// true again.
					double r = ShadowPlane.a * P[i].X + ShadowPlane.B * P[i].Y + ShadowPlane.c * P[i].Z + ShadowPlane.D;
					inFront = inFront & r >= -20.00d;
					if (!inFront)
						break;
				}
				if (inFront)
					collection.Add(pgon, null, null, null);
			}
			return collection;
		}

		internal Microsoft.VisualBasic.Collection ClipModels(modMain.Plane3D ShadowPlane)
		{
			Microsoft.VisualBasic.Collection collection = new Microsoft.VisualBasic.Collection();
			foreach (CModel model in mcolModels)
			{
				// A model is judged by its centre alone, so one crossing the plane goes by the
				// side its centre is on.
				modMain.Point3D P = model.CentrePoint;
				double r = ShadowPlane.a * P.X + ShadowPlane.B * P.Y + ShadowPlane.c * P.Z + ShadowPlane.D;
				if (r > 0)
					collection.Add(model, null, null, null);
			}
			return collection;
		}

		internal Microsoft.VisualBasic.Collection ClipLegs(modMain.Plane3D ShadowPlane)
		{
			Microsoft.VisualBasic.Collection collection = new Microsoft.VisualBasic.Collection();
			foreach (CPoint cP in mcolLegs)
			{
				modMain.Point3D P = new modMain.Point3D();
				P.X = cP.X;
				// Tests the leg halfway up its height: Y 0 with PLHeight 150 is tested at 75.
				P.Y = cP.Y + modMain.Room.PLHeight / 2f;
				P.Z = cP.Z;
				double r = ShadowPlane.a * P.X + ShadowPlane.B * P.Y + ShadowPlane.c * P.Z + ShadowPlane.D;
				if (r > 0)
					collection.Add(cP, null, null, null);
			}
			return collection;
		}
        
		internal Microsoft.VisualBasic.Collection ClipHandles(modMain.Plane3D ShadowPlane)
		{
			Microsoft.VisualBasic.Collection collection = new Microsoft.VisualBasic.Collection();

            foreach (CPoint cP in mcolHandles)
            {
                modMain.Point3D P = new modMain.Point3D();
                P.X = cP.X;
                P.Y = cP.Y;
                P.Z = cP.Z;
                // Handles use the near test rather than the side test, so only handles within 10
                // of the plane are returned.
                if (NearPlane(P, ShadowPlane))
                    collection.Add(cP, null, null, null);
            }

            return collection;
		}

		/// <summary>
		/// Room faces count as near when some light is in front of the plane and the plane value
		/// there is below 600. Other faces are flattened onto X and Z, and the light is tested
		/// within 1000 of that outline. The loops read Lights items as CPoint, the base of the
		/// CLightSource objects that AddLight stores.
		/// </summary>
		private bool NearSpotLight(CPolygon pgon)
		{
			if (pgon.FaceType == CPolygon.FaceTypeEnum.ftROOM)
			{
				foreach (CPoint cP in mcolLights)
				{
					modMain.Plane3D P = pgon.Plane;
					double d = P.a * cP.X + P.B * cP.Y + P.c * cP.Z + P.D;
                    // A light counts only when it is in front of the plane and the value is under
                    // 600; the first such light ends the search.
                    if (d > 0 & d < 600)
                        return true;
                }
            }
            else
			{
                modMain.Point3D[] P = pgon.GetPoints();
                // The Y of each outline point carries Z, so the light test ignores height.
                System.Drawing.PointF[] outline = new System.Drawing.PointF[P.GetUpperBound(0) + 1];
				for (int i = 0; i <= P.GetUpperBound(0); i++)
				{
					outline[i].X = P[i].X;
					outline[i].Y = P[i].Z;
				}
				System.Drawing.PointF lightPoint = new System.Drawing.PointF();
                foreach (CPoint cP in mcolLights)
				{
					lightPoint.X = cP.X;
					lightPoint.Y = cP.Z;
					if (modFunctions.PtNearPolygon(lightPoint, outline, 1000f))
						return true;
				}
			}
			return false;
		}

		public bool HasSmallHandle()
		{
			// Checks only the ordinary handles, not the WC handles.
			foreach (CPoint cP in mcolHandles)
			{
				if (cP.Small)
					return true;
            }
            return false;
		}

		public bool HasDefaultHandle()
		{
			foreach (CPoint cP in mcolHandles)
			{
				if (cP.UseDefault)
					return true;
			}
			return false;
		}
	}
}
