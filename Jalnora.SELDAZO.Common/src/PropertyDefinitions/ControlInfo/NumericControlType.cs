/*
 * Defines the min, max and step properties for numeric controls, and the number-visible and
 * number-readonly properties for the numeric slider. The min and max defaults come from the
 * AttValueRange property of the attribute or domain a subclass returns from GetTypedObject, split
 * into start and end by a regular expression, with fallbacks of 0 and 10; step always defaults to
 * 1. Min, max and step store numbers as strings and accept only what
 * NumericHelper.IsNumericWithDecimals accepts. Each range resolver is both the visibility and the
 * default resolver of its property, which shows for stepper and numeric slider controls.
 */
using System.Linq;
using System.Text.RegularExpressions;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    static class NumericControlTypePropertiesConstants
    {
        /// <summary>
        /// The control types for which min, max and step are shown; IsVisible tests membership in
        /// this array.
        /// </summary>
        internal static readonly Types.LanviRaControlType_Enum[] ControlsSupportingRange = {
            Types.LanviRaControlType_Enum.StepperLanviRa,
            Types.LanviRaControlType_Enum.NumericSliderLanviRa
        };
    }

    public abstract class NumericControlTypeRangeResolver : IVisibleResolver
    {
        /// <summary>
        /// Supplied by subclasses; it is the object whose value range seeds the defaults, and it
        /// may be null.
        /// </summary>
        protected abstract KBObject GetTypedObject(IPropertyBag properties);

        /// <summary>
        /// Captures an optional start and an optional end around a single colon in named groups,
        /// for example "5:20", "5:", ":20" or ":"; a missing side gives an empty group.
        /// </summary>
        private static readonly Regex validRangeRegex = new Regex("^(?<start>[0-9]+(.[0-9]+)?)?:(?<end>[0-9]+(.[0-9]+)?)?$");
        private string GetValueRangePropertyValue(IPropertyBag properties)
        {
            // Returns null when the typed object is missing or is neither an Attribute nor a
            // Domain. GetTypedObject is called up to four times here, so it is expected to return
            // the same object on each call.
            if (GetTypedObject(properties) == null || (!(GetTypedObject(properties) is Artech.Genexus.Common.Objects.Attribute) &&
                !(GetTypedObject(properties) is Artech.Genexus.Common.Objects.Domain)))
            {
                return null;
            }
            return GetTypedObject(properties).GetPropertyValue<string>("AttValueRange");
        }
        /// <summary>
        /// A range counts as valid only when it is present and matches the whole pattern; the ^ and
        /// $ anchors reject extra text such as "5:20x".
        /// </summary>
        protected bool HasValidRange(IPropertyBag properties)
        {
            return GetValueRangePropertyValue(properties) != null &&
                   validRangeRegex.IsMatch(GetValueRangePropertyValue(properties));
        }
        protected string GetValueRangeStartValue(IPropertyBag properties)
        {
            string valueRange = GetValueRangePropertyValue(properties);
            // "0" is returned only when there is no range at all. For a range that fails the
            // pattern the group value is empty, which is why the default resolvers also check
            // HasValidRange.
            return valueRange != null ? validRangeRegex.Match(valueRange).Groups["start"].Value : "0";
        }
        protected string GetValueRangeEndValue(IPropertyBag properties)
        {
            string valueRange = GetValueRangePropertyValue(properties);
            // Likewise, "10" is returned only when there is no range at all.
            return valueRange != null ? validRangeRegex.Match(valueRange).Groups["end"].Value : "10";
        }

        protected string GetControlTypePropertyName()
        {
            return "ControlType";
        }

        protected Types.LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return properties.GetPropertyValue<Types.LanviRaControlType_Enum>(GetControlTypePropertyName());
        }

        public virtual string[] GetDependencies()
        {
            return new[] { GetControlTypePropertyName() };
        }

        /// <summary>
        /// Only the control type decides visibility; the value range affects defaults, never
        /// visibility.
        /// </summary>
        public bool IsVisible(IPropertyBag properties)
        {
            return NumericControlTypePropertiesConstants.ControlsSupportingRange.Contains(GetControlType(properties));
        }
    }
    
    /// <summary>
    /// Base for numeric properties kept as strings; each one gets a resolver that rejects values
    /// the helper does not treat as numeric.
    /// </summary>
    public abstract class NumericInStringProperty : LanviRa.Utils.Property<string>
    {
        public NumericInStringProperty(string Name, string DisplayName) : 
            base(Name, DisplayName)
        {
            ValidResolver = new ParseableStringValidResolver();
        }
    }
    class ParseableStringValidResolver : IValidResolver
    {
        public string[] GetDependencies()
        {
            return new string[0];
        }
        public bool IsValid(IPropertyBag propertyBag, object value)
        {
            // A non-string value becomes null through the as cast before the check.
            string number = value as string;
            return NumericHelper.IsNumericWithDecimals(number);
        }
    }
    
    public abstract class NumericControlTypeMaxProperty : NumericInStringProperty
    {
        /// <summary>
        /// One resolver instance provides both visibility and default, so a subclass supplies a
        /// single object derived from NumericControlTypeMaxResolver.
        /// </summary>
        public NumericControlTypeMaxProperty(NumericControlTypeMaxResolver resolver) :
            base(PropertyName, "Max")
        {
            Category = "item\\Numeric input";
            VisibleResolver = resolver;
            DefaultResolver = resolver;
        }
        /// <summary>
        /// Static readonly, so it is set before any instance constructor passes it to the base.
        /// </summary>
        private static readonly string PropertyName = "NumericControlTypeMax";
    }

    public abstract class NumericControlTypeMaxResolver : NumericControlTypeRangeResolver, IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // For a range "5:20" the default is "20". For "5:" the end is empty, so the default
            // is "10".
            string end = GetValueRangeEndValue(properties);
            // A range that fails the pattern, such as "a:b", also falls back to "10"; the method
            // always returns true.
            if (HasValidRange(properties) && !string.IsNullOrEmpty(end))
            {
                value = end;
            }
            else
            {
                value = "10";
            }
            return true;
        }
    }

    public abstract class NumericControlTypeMinProperty : NumericInStringProperty
    {
        public NumericControlTypeMinProperty(NumericControlTypeMinResolver resolver) :
            base(PropertyName, "Min")
        {
            Category = "item\\Numeric input";
            VisibleResolver = resolver;
            DefaultResolver = resolver;
        }

        private static readonly string PropertyName = "NumericControlTypeMin";
    }

    public abstract class NumericControlTypeMinResolver : NumericControlTypeRangeResolver, IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // For a range "5:20" the default is "5". For ":20" the start group is empty, so the
            // default is "0".
            string start = GetValueRangeStartValue(properties);
            // A range that fails the pattern also falls back to "0".
            if (HasValidRange(properties) && !string.IsNullOrEmpty(start))
            {
                value = start;
            }
            else
            {
                value = "0";
            }
            return true;
        }
    }

    public abstract class NumericControlTypeStepProperty : NumericInStringProperty
    {
        public NumericControlTypeStepProperty(NumericControlTypeStepResolver resolver) :
            base(PropertyName, "Step")
        {
            Category = "item\\Numeric input";
            VisibleResolver = resolver;
            DefaultResolver = resolver;
        }

        private static readonly string PropertyName = "NumericControlTypeStep";
    }

    public abstract class NumericControlTypeStepResolver : NumericControlTypeRangeResolver, IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // Step ignores the value range and is always "1".
            value = "1";
            return true;
        }
    }

    public abstract class NumericSliderNumberVisibleProperty : LanviRa.Utils.Property<bool>
	{
        /// <summary>
        /// Internal so the readonly resolver can list and read it as a dependency.
        /// </summary>
        internal static readonly string PropertyName = "NumericSliderNumberVisible";

		public NumericSliderNumberVisibleProperty() : base(PropertyName, "Number Visible")
		{
			DefaultValue = true;
			VisibleResolver = new NumericSliderVisibleResolver();
            Category = "item\\Numeric slider";
        }
	}

	public abstract class NumericSliderNumberReadonlyProperty : LanviRa.Utils.Property<bool>
	{
        private static readonly string PropertyName = "NumericSliderNumberReadonly";

        public NumericSliderNumberReadonlyProperty() : base(PropertyName, "Number Readonly")
        {
            DefaultValue = false;
            // Uses the derived resolver, so the readonly setting shows only while the number is
            // visible.
            VisibleResolver = new NumericSliderNumberReadonlyVisibleResolver();
            Category = "item\\Numeric slider";
        }
	}

	public class NumericSliderVisibleResolver : IVisibleResolver
	{
        protected string GetControlTypePropertyName()
        {
            return "ControlType";
        }

        protected Types.LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return properties.GetPropertyValue<Types.LanviRaControlType_Enum>(GetControlTypePropertyName());
        }

        public virtual string[] GetDependencies()
        {
            return new[] {GetControlTypePropertyName()};
        }

        public virtual bool IsVisible(IPropertyBag properties)
        {
            // Visible for NumericSliderLanviRa only, not for the stepper.
            return GetControlType(properties) == Types.LanviRaControlType_Enum.NumericSliderLanviRa;
        }
	}

	public class NumericSliderNumberReadonlyVisibleResolver : NumericSliderVisibleResolver
	{
		public override string[] GetDependencies()
		{
			// Gives ControlType followed by NumericSliderNumberVisible.
			return base.GetDependencies().Append(NumericSliderNumberVisibleProperty.PropertyName).ToArray();
		}
		public override bool IsVisible(IPropertyBag properties)
		{
			// Both conditions must hold: the control is the numeric slider and
			// NumericSliderNumberVisible is true.
			return base.IsVisible(properties) &&
                   properties.GetPropertyValue<bool>(NumericSliderNumberVisibleProperty.PropertyName);
		}
	}
}
