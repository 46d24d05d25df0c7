/*
 * Declares the names of two lists, a header layout with version numbers and a set of categories,
 * and private string fields with an edited flag.
 */
using Conversions = Microsoft.VisualBasic.CompilerServices.Conversions;

namespace LORDETRA
{
	[Microsoft.VisualBasic.CompilerServices.OptionText]
	internal class CUnitList
	{
		public const string UNIT_LIST = "Units";
		public const string LIGHT_LIST = "Lights";
		
		public struct THeader
		{
			public short VerMajor;
			public short VerMinor;
			public short FileVersion;
			public short NumTypes;
			public TUnitSet[] Categories;
		}



		private string mUnitFile;
		private string mUnitFileD;
		private string mUnitFileC;

		private string mTempBackup;
		private string listPrefix;
		private bool mIsEdited;


		/// <summary>
		/// Each set names a category and a run of NumItems records that begins at StartRec.
		/// </summary>
		public struct TUnitSet
		{
			public string Title;
			public short StartRec;
			public short NumItems;
		}
	}
}
