using ClearMem.Handler;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static ClearMem.Handler.NativeMethods;

namespace ClearMem.Services
{
    /// <summary>
    /// This class calls native Windows API methods.
    /// </summary>
    public class WinAPIFacade : IWinAPIFacade
    {
        #region Fields
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of the WinAPIFacade class
        /// </summary>
        public WinAPIFacade()
        {
        }
        #endregion

        #region Methods



        /// <summary>
        /// Gets the physically installed system memory in bytes.
        /// </summary>
        public ulong GetPhysicallyInstalledSystemMemory()
        {
            // If GlobalMemoryStatusEx fails, zero is returned, and callers cannot tell that from a
            // real value.
            var installedMemory = ulong.MinValue;
            var memoryStatus = new MemoryStatusEx();

            if (GlobalMemoryStatusEx(memoryStatus))
            {
                installedMemory = memoryStatus.TotalPhysical;
            }

            return installedMemory;
        }

        /// <summary>
        /// Gets the available physical system memory in bytes.
        /// </summary>
        public ulong GetAvailableSystemMemory()
        {
            var availableMemory = ulong.MinValue;
            var memoryStatus = new MemoryStatusEx();

            if (GlobalMemoryStatusEx(memoryStatus))
            {
                availableMemory = memoryStatus.AvailablePhysical;
            }

            return availableMemory;
        }

        /// <summary>
        /// Gets the allocated physical memory in bytes.
        /// </summary>
        public ulong GetUsedSystemMemory()
        {
            var memoryUsage = ulong.MinValue;
            var memoryStatus = new MemoryStatusEx();

            if (GlobalMemoryStatusEx(memoryStatus))
            {
                // Both values come from one snapshot. For example, 16 GiB total and 6 GiB
                // available gives 10 GiB used.
                memoryUsage = memoryStatus.TotalPhysical - memoryStatus.AvailablePhysical;
            }

            return memoryUsage;
        }

        /// <summary>
        /// Gets the icon for path.
        /// </summary>
        /// <param name="strPath">The string path.</param>
        /// <param name="bSmall">if set to <c>true</c> [b small].</param>
        /// <returns>The icon image, or an empty image if no icon was found.</returns>
        public ImageSource GetIcon(string strPath, bool bSmall)
        {
            SHFILEINFO info = new SHFILEINFO();
            int cbFileInfo = Marshal.SizeOf(info);
            // UseFileAttributes picks the icon from the path and the attribute value passed, so
            // the file need not exist.
            SHGFI flags = SHGFI.Icon | SHGFI.UseFileAttributes;

            if (bSmall)
                flags |= SHGFI.SmallIcon;

            SHGetFileInfo(strPath, 256, out info, (uint)cbFileInfo, flags);

            IntPtr iconHandle = info.hIcon;

            ImageSource img;
            if (iconHandle == IntPtr.Zero)
                img = new BitmapImage();
            else
                img = Imaging.CreateBitmapSourceFromHIcon(iconHandle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // Freezing makes the image immutable so other threads can use it.
            img.Freeze();

            // The icon handle from SHGetFileInfo belongs to the caller and has to be destroyed
            // here.
            DestroyIcon(iconHandle);

            return img;
        }
        /// <summary>
        /// Returns an empty string when the process cannot be opened or its image name cannot be
        /// read.
        /// </summary>
        public string GetExecutablePath(int dwProcessId)
        {
            var stringBuilder = new StringBuilder(1024);
            // Limited query access is enough for QueryFullProcessImageName and can be granted for
            // processes that refuse fuller access.
            var processHandle = OpenProcess(ProcessAccessFlags.QUERY_LIMITED_INFORMATION, false, dwProcessId);

            if (processHandle != IntPtr.Zero)
            {
                try
                {
                    // On input this is the capacity in characters; on output it is the number of
                    // characters written. A path longer than 1024 characters makes the query fail
                    // and returns an empty string.
                    int size = stringBuilder.Capacity;
                    if (QueryFullProcessImageName(processHandle, 0, stringBuilder, out size))
                    {
                        return stringBuilder.ToString();
                    }
                }
                finally
                {
                    // The handle is closed on every path, including the successful return.
                    CloseHandle(processHandle);
                }
            }
            return string.Empty;
        }



        /// <summary>
        /// Removes as many pages as possible from the working set of the specified process.
        /// </summary>
        /// <param name="hProcess">Specifies the process of interest.</param>
        public bool EmptyWorkingSet(IntPtr hProcess)
        {
            // The handle must allow quota setting and query access, or this returns false.
            if (!NativeMethods.EmptyWorkingSet(hProcess))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the set of pages modified by a process can be written out to the disk.
        /// </summary>
        /// <param name="hProcess">Specifies the process of interest.</param>
        public bool CanEmptyWorkingSet(IntPtr hProcess)
        {
            var bCanWriteOut = false;
            var bCanViewOut = false;

            IntPtr buffer = IntPtr.Zero;

            // Any exception yields false, and the buffer is freed on every path, including the
            // early returns.
            try
            {
                if (QueryProcessWorkingSet(hProcess, WORKING_SET_INFORMATION_CLASS.WorkingSetExInformation,
                                        WORKING_SET_QUERY_FLAGS.Shared | WORKING_SET_QUERY_FLAGS.Private,
                                        out var baseAddress, out var regionSize, out var memoryList, out var entryCount, out buffer) != 0)
                    return false;

                if (IsBadReadPtr(memoryList))
                    return false;

                PSAPI_WORKING_SET_EX_INFORMATION wsInfo = new PSAPI_WORKING_SET_EX_INFORMATION();
                if (!QueryWorkingSetEx(memoryList, ref wsInfo, (uint)Marshal.SizeOf(typeof(PSAPI_WORKING_SET_EX_INFORMATION)), WORKING_SET_QUERY_TYPE.Extended))
                    return false;

                for (int i = 0; i < (long)wsInfo.NumberOfEntries; i++)
                {
                    IntPtr ptrEx;
                    if (GetWsChanges(memoryList, i, out ptrEx))
                    {
                        var wsEx = (PSAPI_WORKING_SET_EX_BLOCK)Marshal.PtrToStructure(ptrEx, typeof(PSAPI_WORKING_SET_EX_BLOCK));
                        if (wsEx.Block.Status == WORKING_SET_BLOCK_STATUS.Valid)
                        {
                            if (wsEx.Flags.HasFlag(PSAPI_WORKING_SET_EX_MEMORY_ATTRIBUTES.ATTR_SHARED) ||
                                wsEx.Flags.HasFlag(PSAPI_WORKING_SET_EX_MEMORY_ATTRIBUTES.ATTR_PRIVATE))
                            {
                                bCanWriteOut = true;
                            }

                            if (wsEx.Flags.HasFlag(PSAPI_WORKING_SET_EX_MEMORY_ATTRIBUTES.ATTR_SHARE_PROTECTION))
                            {
                                bCanViewOut = true;
                            }
                        }
                    }
                }
                // Entries are counted separately, so one entry can supply the shared or private
                // flag and another the share-protection flag; only entries with a Valid status are
                // counted.
                return bCanWriteOut && bCanViewOut;
            }
            catch
            {
                return false;
            }
            finally
            {
                LocalFree(buffer);
            }
        }

        /// <summary>
        /// Flush the modified page list to disk.
        /// </summary>
        public bool FlushModifiedList()
        {
            int command = (int)MemoryActionClass.MemoryFlushModifiedList;
            // The command is pinned so its address stays fixed while the native call reads it.
            var gch = GCHandle.Alloc(command, GCHandleType.Pinned);
            // This is the size of an int, 4 bytes.
            var length = Marshal.SizeOf<int>(command);

            try
            {
                // The privilege is enabled on every call, before the system call; a nonzero result
                // is a Win32 error code and yields false.
                if (EnablePrivilege(StringTable.Get(4512)) != 0)
                    return false;

                // A status of zero is STATUS_SUCCESS, and any other NTSTATUS yields false.
                int status = NtSetSystemInformation((uint)SYSTEM_INFORMATION_CLASS.SystemMemoryListInformation,
                                                    gch.AddrOfPinnedObject(), length);

                if (status != 0)
                {
                    return false;
                }

                return true;
            }
            finally
            {
                // The pin is released on every path, including the privilege failure.
                gch.Free();
            }
        }
        /// <summary>
        /// Purge standby page lists.
        /// </summary>
        public bool PurgeStandbyList()
        {
            // This works like FlushModifiedList and differs only in the command value.
            int command = (int)MemoryActionClass.MemoryPurgeStandbyList;
            var gch = GCHandle.Alloc(command, GCHandleType.Pinned);
            var length = Marshal.SizeOf<int>(command);

            try
            {
                if (EnablePrivilege(StringTable.Get(4512)) != 0)
                    return false;

                int status = NtSetSystemInformation((uint)SYSTEM_INFORMATION_CLASS.SystemMemoryListInformation,
                                                    gch.AddrOfPinnedObject(), length);
                if (status != 0)
                {
                    return false;
                }

                return true;
            }
            finally
            {
                gch.Free();
            }
        }
        #endregion



        #region Helper Methods
        /// <summary>
        /// Enables the privilege.
        /// </summary>
        /// <param name="privilegeName">Name of the privilege.</param>
        /// <returns>
        /// 0 on success, otherwise the last Win32 error code.
        /// </returns>
        private static int EnablePrivilege(string privilegeName)
        {
            using (var tokenHandle = System.Security.Principal.WindowsIdentity.GetCurrent(System.Security.Principal.TokenAccessLevels.Query | System.Security.Principal.TokenAccessLevels.AdjustPrivileges))
            {
                var privileges = new TOKEN_PRIVILEGES();

                privileges.PrivilegeCount = 1;
                privileges.Luid = 0;
                privileges.Attributes = SE_PRIVILEGE_ENABLED;

                // A null system name looks up the privilege on the local system.
                if (!LookupPrivilegeValue(null, privilegeName, ref privileges.Luid))
                    return Marshal.GetLastWin32Error();

                // The token handle needs AdjustPrivileges access, which is why it was opened with
                // that level.
                if (!AdjustTokenPrivileges(tokenHandle.Token, false, ref privileges, 0, IntPtr.Zero, IntPtr.Zero))
                {
                    return Marshal.GetLastWin32Error();
                }

                return 0;
            }
        }
        #endregion
    }
}
