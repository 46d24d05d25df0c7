using System.Windows.Forms;

namespace LORDETRA
{
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	internal class VRSplitContainer : SplitContainer
	{
		public VRSplitContainer()
		{
			
		}
	}
}
