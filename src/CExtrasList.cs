/*
 * Holds only a version header structure, three string fields and a constant, with no code acting
 * on them.
 */
using System.Drawing.Text;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace LORDETRA
{
	[OptionText]
	internal class CExtrasList
	{
		public struct THeader
		{
			public short VerMajor;

			public short VerMinor;
		}

		private string mUnitFile;

		private string mUnitFileD;

		private string mUnitFileC;

		private const int NBYTES = 80;
	}
}
