/*
 * Holds the loaded configuration and lets callers reload it, save it or record a run.
 */
using ClearMem.Models.Config;

namespace ClearMem.Services
{
	public interface IConfigService
	{
		IConfig Config { get; }

		void Load();
		void Save();
		void AddRun(Run run);
	}
}
