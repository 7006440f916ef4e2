/*
 * Holds a theme class name as a ThemeClassReference. ClassTypeConverter lists and parses these
 * values, and GetThemeClasses looks the named ThemeClass up in a given model.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Themes;
using Jalnora.SELDAZO.ObjectDesigner.TypeConverters;
using System;
using System.ComponentModel;

namespace Jalnora.SELDAZO.ObjectDesigner.Types
{
    [TypeConverter(typeof(ClassTypeConverter))]
    public class ClassType : ThemeClassReference
    {
        private readonly String _ClassName;

        public ClassType(KBModel model, String val)
        {
            // Null is replaced by the empty string, so ToString never returns null.
            if (val == null) val = String.Empty;
            _ClassName = val;
        }

        public override String ToString()
        {
            return _ClassName;
        }

        public ThemeClass GetThemeClasses(KBModel kBModel)
        {
            return ThemeClass.Get(kBModel, _ClassName);
        }
    }
}
