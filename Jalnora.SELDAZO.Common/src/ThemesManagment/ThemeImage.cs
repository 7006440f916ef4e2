/*
 * Pairs an image name with a color string. Both are stored as given and can be changed through
 * public setters after construction. Neither is validated.
 */
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.ThemesManagment
{
    public class ThemeImage
    {
        private string _name;
        private string _color;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ThemeImage(string name, string color)
        {
            Name = name;
            Color = color;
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

        /// <summary>
        /// Color is a plain string, and nothing here links it to a ThemeColor or SchemeColor entry.
        /// </summary>
        public string Color
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _color;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _color = value;
            }
        }
    }
}
