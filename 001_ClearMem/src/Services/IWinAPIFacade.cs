/*
 * Groups the Windows calls for memory figures, process path and icon lookup, and working-set and
 * standby-list operations behind one interface.
 */
using System;
using System.Windows.Media;

namespace ClearMem.Services
{
	public interface IWinAPIFacade
	{
		UInt64 GetPhysicallyInstalledSystemMemory();
		UInt64 GetAvailableSystemMemory();
		UInt64 GetUsedSystemMemory();
		string GetExecutablePath(int dwProcessId);
		ImageSource GetIcon(string strPath, bool bSmall = false);
		bool EmptyWorkingSet(IntPtr hProcess);
		/// <summary>
		/// CanEmptyWorkingSet takes the same process handle as EmptyWorkingSet, so callers can test
		/// a process before trimming it.
		/// </summary>
		bool CanEmptyWorkingSet(IntPtr hProcess);
		bool FlushModifiedList();
		bool PurgeStandbyList();
	}
}
