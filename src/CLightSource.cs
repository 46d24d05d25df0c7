namespace LORDETRA
{
	/// <summary>
	/// A light in the 3D scene: a point with an OLE colour and a kind. Fascia lights shine along
	/// Direction; the others point straight down.
	/// </summary>
	internal class CLightSource : CPoint
	{
		public enum LightTypeEnum
		{
			ltNORMAL = 0,
			ltFASCIA = 1,
			ltSPOT = 2,
			ltDOWN = 3
		}

		private int mColour;
		private LightTypeEnum mLightType;
		public modMain.Point3D Direction;

		public CLightSource() : base()
		{
		}

		public void Init(float X, float Y, float Z, int colour, LightTypeEnum lightType)
		{
			base.Init(X, Y, Z);
			mColour = colour;
			mLightType = lightType;
		}

		public int Colour
		{
			get
			{
				return mColour;
			}
		}
		public LightTypeEnum LightType
		{
			get
			{
				return mLightType;
			}
		}
		public bool IsSpotLight
		{
			get
			{
				return mLightType == LightTypeEnum.ltSPOT;
			}
		}
		public bool IsDownLight
		{
			get
			{
				return mLightType == LightTypeEnum.ltDOWN;
			}
		}
	}
}
