/*
 * Serializable view state: horizontal and vertical angles, plus three-element model and camera
 * positions.
 */
using System;

namespace LORDETRA
{
	[Serializable()]
	public class CViewInfo
	{
		public float AngleH;
		public float AngleV;
		public float[] ModelPos;
		public float[] CameraPos;

		public CViewInfo()
		{
			ModelPos = new float[3];
			CameraPos = new float[3];
		}
	}
}
