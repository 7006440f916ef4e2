/*
 * Holds a name and a description for a theme color. The constructor assigns them through the
 * public setters, so both can be replaced later, and neither is checked for null or empty text. No
 * equality is defined, so two instances with the same values still compare as different objects.
 */
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.ThemesManagment
{
    public class ThemeColor
    {
        private string _name;
        private string _description;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ThemeColor(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _name;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _name = value;
            }
        }

        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _description;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _description = value;
            }
        }
    }
}
