/*
 * Per-process memory snapshot that pairs the sizes before and after, with the amount and fraction
 * saved derived from them and an icon for display.
 */
using System.Windows.Media;

namespace ClearMem.Models
{
    public class ProcessStats
    {
        public int Id { get; set; }

        public string Name { get; set; }
        public string Path { get; set; }

        public long Before { get; set; }
        public long After { get; set; }

        public bool Bloaty { get; set; } = false;


        /// <summary>
        /// For example, Before 200 and After 50 give 0.75. A Before of 0 gives negative infinity or
        /// NaN instead of throwing.
        /// </summary>
        public double Saved => 1 - ((double)After / Before);
        public long Difference => Before - After;


        public ImageSource Icon { get; set; }
    }
}
