/*
 * Plain record of one run: its time, program path, icon and name, two long values Before and
 * After, and a loaded icon image.
 */
using System;
using System.IO;
using System.Windows.Media;
using ClearMem.Resources;

namespace ClearMem.Models.Config {
    public class Run {
        public Run() {
        }

        public DateTime Time { get; set; }

        public string Path { get; set; }

        public string Icon { get; set; }

        public string Name { get; set; }

        public long Before { get; set; }

        public long After { get; set; }

        public ImageSource IconImage { get; set; }
    }
}
