/*
 * Shares one typed-object lookup among the numeric Min, Max and Step resolvers and registers the
 * numeric control property definitions on a pattern element's custom properties. Each resolver
 * override forwards to GetTypedObject, which takes the KB object from the parent of the pattern
 * element that owns the bag. All three therefore resolve against the same object. The Max property
 * and its resolver are also defined here.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public static class NumericControlTypePropertiesHelper
	{
		internal static KBObject GetTypedObject(IPropertyBag properties)
		{
			PatternInstanceElement patternInstanceElement = ResolversHelper.GetPatternElement(properties);
			// The switch matches the parent's type name exactly and case-sensitively. For example,
			// a parent of type "variable" yields its "basedOn" object, while "Variable" falls to
			// default and yields null.
			switch (patternInstanceElement.Parent.Type)
			{
				case "filterAttribute":
					return patternInstanceElement.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
				case "variable":
					return patternInstanceElement.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
				case "variableInFormSection":
					return patternInstanceElement.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
				case "attribute":
					// Attribute parents store the KB object under "attribute" rather than
					// "basedOn".
					return patternInstanceElement.Parent.Attributes.GetPropertyValue<KBObject>("attribute");
				default:
					return null;
			}
		}

		/// <summary>
		/// Adds five definitions in a fixed order: min, max and step, then the two slider number
		/// flags.
		/// </summary>
		public static void AddPropertyDefinitions(Artech.Packages.Patterns.Custom.PatternElementCustomProperties properties)
		{
			properties.Properties.Add(NumericControlTypeMinProperty.Instance.Definition);
			properties.Properties.Add(NumericControlTypeMaxProperty.Instance.Definition);
			properties.Properties.Add(NumericControlTypeStepProperty.Instance.Definition);
			properties.Properties.Add(NumericSliderNumberVisibleProperty.Instance.Definition);
			properties.Properties.Add(NumericSliderNumberReadonlyProperty.Instance.Definition);
		}
	}

	/// <summary>
	/// Represents a <see cref="string"/> property to display Max value in Numeric Controls.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class NumericControlTypeMaxProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeMaxProperty
	{
		/// <summary>
		/// Gives each Max property its own new resolver instance.
		/// </summary>
		public NumericControlTypeMaxProperty()
		    : base(new NumericControlTypeMaxResolver())
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="NumericControlTypeMaxProperty"/> instance.
		/// </summary>
		public new static NumericControlTypeMaxProperty Instance { get; } = new NumericControlTypeMaxProperty();
	}

	[ExcludeFromCodeCoverage]
	public class NumericControlTypeMaxResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeMaxResolver
	{
		/// <summary>
		/// <see cref="Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeResolver.GetTypedObject"/>
		/// </summary>
		protected override KBObject GetTypedObject(IPropertyBag properties)
		{
			// Uses the same lookup as the Min and Step resolvers.
			return NumericControlTypePropertiesHelper.GetTypedObject(properties);
		}
	}
}
