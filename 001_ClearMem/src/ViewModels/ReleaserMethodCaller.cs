/*
 * Delegate types for a parameterless release action and a preview that returns process statistics.
 */
using ClearMem.Models;
using System.Collections.Generic;

namespace ClearMem.ViewModels
{
	public delegate void ReleaserMethodCaller();
	public delegate IEnumerable<ProcessStats> PreviewProcessesMethodCaller();
}
