/*
 * Builds a plain-text report of a memory clean-up run from the memory service's per-process
 * statistics and totals, then writes it to the given file. Export first lays out a fixed-width
 * table of processes, then wraps it with the run start time, total RAM before and after, the
 * amount freed and a disclaimer. The whole text is assembled in memory before the file is created,
 * so a formatting exception leaves no file behind.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ClearMem.Services
{
    public class ResultsPrinter : IResultsPrinter
    {
        /// <summary>
        /// Source of the per-process Stats, StartTime and the MemoryBefore and MemoryAfter totals
        /// that Export reads.
        /// </summary>
        private readonly IMemoryService _memoryService;

        public ResultsPrinter(IMemoryService memoryService)
        {
            _memoryService = memoryService;
        }

        public async Task<bool> Export(string path)
        {
            StringBuilder sb;

            // Header widths 64+16+16+16 add up to the 112-character rule below and match the
            // {0,-64} and {0,-16} row alignments, so changing one width means changing all of them
            // to keep columns lined up.
            var table = new StringBuilder();
            table.Append(Resources.TextResources.LogFile_ProcessName.PadRight(64));
            table.Append(Resources.TextResources.LogFile_Before.PadRight(16));
            table.Append(Resources.TextResources.LogFile_After.PadRight(16));
            table.AppendLine(Resources.TextResources.LogFile_Saved.PadRight(16));
            table.AppendLine(string.Empty.PadRight(112, '='));

            // Entries sharing a Name are merged: Before and After are summed, and Icon, Id, Path
            // and Bloaty come from the group's first entry. Only groups that shrank are kept, e.g.
            // Before 300 and After 120 stays and shows 180 saved, while Before 100 and After 100
            // is dropped.
            var stats = _memoryService.Stats
                .GroupBy(s => s.Name)
                .Select(s => new
                {
                    Name = s.Key,
                    Before = s.Sum(m => m.Before),
                    After = s.Sum(m => m.After),
                    Icon = s.First().Icon,
                    Id = s.First().Id,
                    Path = s.First().Path,
                    Bloaty = s.First().Bloaty
                })
                .Where(s => s.Before > s.After);
            // Largest pre-clean usage comes first.
            foreach (var data in stats.OrderByDescending(s => s.Before))
            {
                // Alignment pads but never truncates, so a name plus note marker longer than 64
                // characters pushes the rest of that row to the right.
                table.AppendFormat("{0,-64}", data.Name + (data.Bloaty ? " *" + Resources.TextResources.LogFile_SeeNoteBelow : string.Empty));
                table.AppendFormat("{0,-16}", Utilities.GetBytesReadable(data.Before));
                table.AppendFormat("{0,-16}", Utilities.GetBytesReadable(data.After));
                table.AppendFormat("{0,-16}", Utilities.GetBytesReadable(data.Before - data.After));
                table.AppendLine();
            }

            sb = new StringBuilder();
            sb.AppendLine(Resources.TextResources.LogFile_Title + " - (https://clearmem.com/results)");
            sb.AppendLine(string.Format("{0} {1}", Resources.TextResources.LogFile_Runtime, _memoryService.StartTime.ToString(CultureInfo.CurrentUICulture)));
            sb.AppendLine();
            sb.AppendLine(string.Format("{0} {1}", Resources.TextResources.LogFile_RamUsedBefore, Utilities.GetMegabytesReadable(_memoryService.MemoryBefore)));
            sb.AppendLine();
            sb.AppendLine(table.ToString());
            sb.AppendLine();

            // The amount saved: 8000 before and 6500 after gives 1500.
            var memorySaved = _memoryService.MemoryBefore - _memoryService.MemoryAfter;
            sb.AppendLine(string.Format("{0} {1} {2}", Resources.TextResources.LogFile_RamUsedAfter, Utilities.GetMegabytesReadable(_memoryService.MemoryAfter), Resources.TextResources.LogFile_AfterNote));
            sb.AppendLine();
            sb.AppendLine(string.Format("{0} {1}", Utilities.GetMegabytesReadable(memorySaved), Resources.TextResources.LogFile_AfterSaved));
            sb.AppendLine();
            sb.AppendLine(Resources.TextResources.LogFile_Disclaimer);

            // File.Create replaces any existing file at path; any failure creating or writing it
            // returns false instead of throwing.
            try
            {
                using (StreamWriter sw = new StreamWriter(File.Create(path)))
                {
                    await sw.WriteAsync(sb.ToString());
                    sw.Close();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
