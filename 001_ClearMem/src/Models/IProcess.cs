namespace ClearMem.Models
{
    using System;

    /**
     * \brief    A running process, as the services see it.
     */

    public interface IProcess
    {
        int Id { get; }

        IntPtr Handle { get; }

        string ProcessName { get; }

        long WorkingSet64 { get; }

        bool IsCurrent { get; }

        void Minimize();
    }
}
