namespace LORDETRA
{
	/// <summary>
	/// Immutable-after-Init position plus two rotation angles and three flags; fields stay
	/// zero/false until Init is called.
	/// </summary>
	internal class CPoint
	{
		private float mX;
		private float mY;
		private float mZ;
		private float mAy;
		private float mAz;

		private bool mfDrawer;
		private bool mfSmall;
		private bool mfUseDefault;

		public CPoint() : base()
		{
		}

		/// <summary>
		/// Overwrites every field, so calling Init again fully replaces the previous state rather
		/// than merging with it.
		/// </summary>
		public void Init(float X, float Y, float Z, float roty = 0, float rotz = 0, bool fDrawer = false, bool fSmall = false, bool useDefault = false)

		{
			mX = X;
			mY = Y;
			mZ = Z;
			mAy = roty;
			mAz = rotz;
			mfDrawer = fDrawer;
			mfSmall = fSmall;
			mfUseDefault = useDefault;
		}

		public float X
		{
			get
			{
				return mX;
			}
		}
		public float Y
		{
			get
			{
				return mY;
			}
		}
		public float Z
		{
			get
			{
				return mZ;
			}
		}
		public float Ay
		{
			get
			{
				return mAy;
			}
		}
		public float Az
		{
			get
			{
				return mAz;
			}
		}
		public bool Drawer
		{
			get
			{
				return mfDrawer;
			}
		}
		public bool Small
		{
			get
			{
				return mfSmall;
			}
		}
		public bool UseDefault
		{
			get
			{
				return mfUseDefault;
			}
		}
	}
}
