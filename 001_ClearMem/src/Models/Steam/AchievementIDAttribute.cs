using System;

namespace ClearMem.Models.Steam
{
    // An attribute for Achievement IDs in Achievements enum declarations.
    [AttributeUsage(AttributeTargets.Field)]
    public class AchievementIDAttribute : Attribute
    {
        /// <summary>
        /// Marks an enum field with the Steam achievement ID string it maps to.
        /// </summary>
        public AchievementIDAttribute(string id)
        {
            ID = id;
        }

        public string ID { get; }
    }
}
