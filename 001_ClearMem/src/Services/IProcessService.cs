/*
 * Supplies the current process and all running processes as IProcess wrappers.
 */
using ClearMem.Models;
using System.Collections.Generic;

namespace ClearMem.Services
{
	public interface IProcessService
	{
		IProcess GetCurrentProcess();
		IEnumerable<IProcess> GetProcesses();
	}
}
