/*
 * Pairs a selected index with the localized option labels a dropdown parameter offers; the
 * two-argument constructor copies the given list, so later changes to the caller's list leave this
 * instance unchanged.
 */
using System.Collections.Generic;

namespace LorreNix.DataModel
{
    public class ParameterDropdown
    {
        public ParameterDropdown()
        {
            
        }

        public ParameterDropdown(int v, List<LocalizedString> o)
        {
            Value = v;
            Options = new List<LocalizedString>(o);
        }

        /// <summary>
        /// Value is read elsewhere as the selected option's position in Options; nothing here keeps
        /// it within the list's range.
        /// </summary>
        private int value;
        public int Value { get => value; set => this.value = value; }

        private List<LocalizedString> options;
        public List<LocalizedString> Options { get => options; set => options = value; }
    }
}
