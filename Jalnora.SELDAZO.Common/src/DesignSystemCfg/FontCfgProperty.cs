/*
 * Groups the four parts of a font setting (family, size, style and weight) into one configuration
 * property. The property has no CSS or class property name of its own. Its list of properties to
 * set joins the lists of its parts. Setting its theme passes the theme to the family part only.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Objects;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class FontCfgProperty : CfgProperty
    {
        private Artech.Genexus.Common.Objects.Theme _theme;

        public FontFamilyCfgProperty Family;
        public FontSizeCfgProperty Size;
        public FontStyleCfgProperty Style;
        public FontWeightCfgProperty Weight;

        public override string BaseCssPropertyName
        {
            get
            {
                return null;
            }
        }

        public override string BaseClassPropertyName
        {
            get
            {
                return null;
            }
        }

        public override IEnumerable<(string PropertyName, string ClassPropertyName, string OldValue, string Value)> PropertiesToSet
        {
            // Runs lazily in a fixed order: family, size, style, weight. A null part throws only
            // when enumeration reaches it.
            get
            {
                foreach (var prop in this.Family.PropertiesToSet)
                    yield return prop;
                foreach (var prop in this.Size.PropertiesToSet)
                    yield return prop;
                foreach (var prop in this.Style.PropertiesToSet)
                    yield return prop;
                foreach (var prop in this.Weight.PropertiesToSet)
                    yield return prop;
            }
        }

        public Artech.Genexus.Common.Objects.Theme Theme
        {
            get
            {
                return _theme;
            }
            set
            {
                _theme = value;
                Family.Theme = value;
            }
        }

        public override string ToString()
        {
            // Style is left out. For family Arial, size 12px and weight bold, this gives
            // Arial,12px,bold.
            return string.Concat(new[] { Family.Value, ",", Size.Value, ",", Weight.Value });
        }
    }
}
