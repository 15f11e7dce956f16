/*
 * Describes one memory release pass: totals before and after, start time, and per-process
 * statistics.
 */
using ClearMem.Models;
using System;
using System.Collections.Generic;

namespace ClearMem.Services
{
	public interface IMemoryService
	{
		long MemoryBefore { get; }
		/// <summary>
		/// MemoryAfter is the only figure here that callers can also set.
		/// </summary>
		long MemoryAfter { get; set; }
		DateTime StartTime { get; }
		ICollection<ProcessStats> Stats { get; }

		IEnumerable<ProcessStats> GetCurrentProcessStats();
		void ReleaseMemory();
		void Reset();
	}
}
