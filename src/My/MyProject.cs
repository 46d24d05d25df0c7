using Microsoft.VisualBasic;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.Devices;

namespace LORDETRA.My
{
	/// <summary>
	/// The My namespace of the program: its application (title and version from the assembly's
	/// attributes) and the computer's file system.
	/// </summary>
	[HideModuleName]
	internal static class MyProject
	{
		internal static readonly MyApplication Application = new MyApplication();
		internal static readonly Computer Computer = new Computer();
	}

	internal class MyApplication : WindowsFormsApplicationBase
	{
	}
}
