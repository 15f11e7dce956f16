namespace ClearMem.Models
{
    using System;
    using System.Diagnostics;
    using ClearMem.Handler;

    /**
     * \brief Facade for Process
     */

    public class ProcessFacade : IProcess
    {
        /**
         * \brief Value holder for process
         */

        private readonly Process process;

        /**
         * \brief Constructor
         */
        public ProcessFacade(Process process)
        {
            this.process = process;
        }

        /**
         * \brief Gets the identifier.
         */

        public int Id
        {
            get
            {
                return this.process.Id;
            }
        }

        /**
         * \brief Gets the handle.
         */

        public IntPtr Handle
        {
            get
            {
                return this.process.Handle;
            }
        }

        /**
         * \brief Gets the name of the process.
         */

        public string ProcessName
        {
            get
            {
                return this.process.ProcessName;
            }
        }

        /**
         * \brief Gets the working set 64.
         */

        public long WorkingSet64
        {
            get
            {
                return this.process.WorkingSet64;
            }
        }

        /**
         * \brief Gets a value indicating whether this is the current process.
         */

        public bool IsCurrent
        {
            // A new Process object is created on every read and disposed here. Only the ids are
            // compared.
            get
            {
                using (Process current = Process.GetCurrentProcess())
                {
                    return this.process.Id == current.Id;
                }
            }
        }

        /**
         * \brief Minimizes this object.
         */

        public void Minimize()
        {
            // A process with no main window is left unchanged.
            if (this.process.MainWindowHandle == IntPtr.Zero)
            {
                return;
            }
            IntPtr mainWindowHandle = this.process.MainWindowHandle;
            // WM_SYSCOMMAND with SC_MINIMIZE. The message is sent synchronously, so this call waits
            // until the target window has processed it.
            NativeMethods.SendMessage(mainWindowHandle, 274, (IntPtr)61472, IntPtr.Zero);
        }
    }
}
