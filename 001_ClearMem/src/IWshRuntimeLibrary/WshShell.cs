using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Declares the Windows Script Host shell COM class (WScript.Shell); new WshShell() creates it
	/// by this CLSID, and its members are called late-bound through dynamic.
	/// </summary>
	[ComImport]
	[Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
	public class WshShell
	{
	}
}
