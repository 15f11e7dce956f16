/*
 * Holds one immutable key/value entry with an optional section, compared field by field. The
 * two-argument constructor puts the entry in the empty section. Such an entry equals a
 * three-argument one only when that section is string.Empty, not null.
 */
namespace ClearMem.Models
{
    using System;
    using System.Collections.Generic;

    public struct IniValue: IEquatable<IniValue>
    {
        public readonly string Section;
        public readonly string Name;
        public readonly string Value;

        /**
         * \brief    Constructor
         *
         * \param    name     The name.
         * \param    value    The value.
         */

        public IniValue(string name, string value)
        {
            this.Section = string.Empty;
            this.Name = name;
            this.Value = value;
        }

        /**
         * \brief    Constructor
         *
         * \param    section  The section.
         * \param    name     The name.
         * \param    value    The value.
         */

        public IniValue(string section, string name, string value)
        {
            this.Section = section;
            this.Name = name;
            this.Value = value;
        }

        public override bool Equals(object obj)
        {
            // A boxed IniValue is unboxed and given the typed comparison. Null or any other type
            // gives false.
            return obj is IniValue && this.Equals((IniValue) obj);
        }

        public bool Equals(IniValue other)
        {
            // String == is ordinal and case-sensitive, and two nulls are equal. For example, Name
            // "Key" and Name "key" make the entries unequal.
            return this.Section == other.Section && this.Name == other.Name && this.Value == other.Value;
        }

        public override int GetHashCode()
        {
            int hashCode = 1407798156;
            // Each step multiplies the running value by a constant and adds the next hash. The
            // products overflow int, which wraps in the default unchecked context instead of
            // throwing.
            hashCode = (hashCode * -1521134295) + base.GetHashCode();
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(this.Section);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(this.Name);
            return ((hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(this.Value));
        }

        public static bool operator ==(IniValue value1, IniValue value2) => 
            value1.Equals(value2);

        public static bool operator !=(IniValue value1, IniValue value2) => 
            !(value1 == value2);
    }
}
