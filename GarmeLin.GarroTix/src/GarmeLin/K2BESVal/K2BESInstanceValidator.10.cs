/*
 * Checks the filter attributes of a pattern instance and reports the first rule each method finds
 * broken. Each method selects filterAttribute elements of one filterType with an XPath query, adds
 * one OutputError for the first failure and returns false at once, so later elements go unchecked.
 * Numeric range filters go through a staged check: type, the caller-supplied hasSmooth flag,
 * placement, then rules that depend on the range type and manual input type. String search filters
 * only need a character-typed basedOn. The methods share no state; the caller supplies the flags
 * and the output collection.
 */
using System;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Location;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GarmeLin.K2BESVal
{
    internal partial class K2BESInstanceValidator : PatternInstanceValidator
	{
		/// <summary>
		/// Returns true only when every NumericRange filter passes all checks that apply to its
		/// range type; an instance with no such filters returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateNumericRangeFilters(PatternInstance instance, bool hasSmooth, bool isGeneratingResponsive, OutputMessages output)
		{
			// The leading "//" matches filterAttribute elements at any depth, including those
			// nested under AdvancedFilters, which is why the parent check below is needed.
			foreach (var filterAttributeElement in instance.PatternPart.SelectElements("//filterAttribute[@filterType='NumericRange']"))
			{
				// A null basedOn passes the cast and is rejected below, but a value that is not an
				// ITypedObject makes the explicit cast throw InvalidCastException.
				ITypedObject typedObject = (ITypedObject)filterAttributeElement.Attributes.GetPropertyValue("basedOn");
				string name = filterAttributeElement.Attributes.GetPropertyValue<string>("name");

				// Only NUMERIC and INT are accepted, so other types are rejected here even if they
				// hold numbers.
				if (typedObject == null || (typedObject.Type != eDBType.NUMERIC && typedObject.Type != eDBType.INT))
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeFilterAttributeIsNotNumeric, name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}

				if (!hasSmooth)
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeFilterRequiresSmooth, name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}

				// Only the direct parent is checked, so a filter nested deeper inside an
				// AdvancedFilters element is not caught here.
				if (filterAttributeElement.Parent.Type == "AdvancedFilters")
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeFilterNotAllowedInAdvancedFilters, name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}

				// The "as" cast gives null for a missing or non-string value; that null fails the
				// "Manual" comparison below and the element is skipped.
				string rangeType = filterAttributeElement.Attributes.GetPropertyValue("numericRangeType") as string;

				if (rangeType == "DynamicRangeSet")
				{
					DataProvider dataProvider = filterAttributeElement.Attributes.GetPropertyValue<DataProvider>("numericRangeSetProvider");
					if (dataProvider == null)
					{
						output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeSetProviderIsMissing, name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
						return false;
					}

					// The parameter rule only applies to providers with exactly one signature; a
					// parameter with only output access is allowed, but any input or input-output
					// parameter is rejected.
					if (dataProvider.Rules.Signatures.Count == 1
						&& dataProvider.Rules.Signatures[0].Parameters.Any(p => p.Accessor == RuleDefinition.ParameterAccess.PARM_IN || p.Accessor == RuleDefinition.ParameterAccess.PARM_INOUT))
					{
						output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeSetProviderCannotHaveParameters, name, dataProvider.Name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
						return false;
					}

					// The output SDT is matched by exact, case-sensitive name.
					if (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetName(dataProvider.Model) != "K2BNumericRangeSet")
					{
						output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeSetProviderOutputIsInvalid, name, dataProvider.Name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
						return false;
					}
					// A dynamic range set has no default or slider values to check, so the manual
					// checks are skipped.
					continue;
				}

				// Any range type other than DynamicRangeSet and Manual, including null, gets no
				// checks beyond the shared ones above.
				if (!string.Equals(rangeType, "Manual"))
					continue;

				string defaultFrom = filterAttributeElement.Attributes.GetPropertyValue<string>("numericRangeDefaultFrom");
				// A blank default is allowed here and is only required later for sliders; the
				// invariant culture with AllowThousands accepts "1,000.5" but rejects "1.000,5".
				if (!string.IsNullOrWhiteSpace(defaultFrom) && !double.TryParse(defaultFrom, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeDefaultFromIsNotNumeric, name, defaultFrom), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}

				string defaultTo = filterAttributeElement.Attributes.GetPropertyValue<string>("numericRangeDefaultTo");
				if (!string.IsNullOrWhiteSpace(defaultTo) && !double.TryParse(defaultTo, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeDefaultToIsNotNumeric, name, defaultTo), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}

				string manualInputType = filterAttributeElement.Attributes.GetPropertyValue<string>("numericRangeManualInputType");
				// Manual filters that are not sliders only need parseable defaults, so they stop
				// here.
				if (!string.Equals(manualInputType, "Slider"))
					continue;

				if (!isGeneratingResponsive)
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeSliderRequiresResponsive, name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}

				// Slider defaults must be present as well as numeric, because they are parsed and
				// compared with the slider bounds below.
				if (string.IsNullOrWhiteSpace(defaultFrom))
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeDefaultFromIsMissing, name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}
				if (string.IsNullOrWhiteSpace(defaultTo))
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeDefaultToIsMissing, name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}

				string sliderMinimum = filterAttributeElement.Attributes.GetPropertyValue<string>("numericRangeSliderMinimum");
				if (string.IsNullOrWhiteSpace(sliderMinimum))
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeSliderMinimumIsMissing, name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}
				if (!double.TryParse(sliderMinimum, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeSliderMinimumIsNotNumeric, name, sliderMinimum), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}

				string sliderMaximum = filterAttributeElement.Attributes.GetPropertyValue<string>("numericRangeSliderMaximum");
				if (string.IsNullOrWhiteSpace(sliderMaximum))
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeSliderMaximumIsMissing, name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}
				if (!double.TryParse(sliderMaximum, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeSliderMaximumIsNotNumeric, name, sliderMaximum), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}

				// The step is only required to be present and to parse; its value is not compared
				// with anything.
				string sliderStep = filterAttributeElement.Attributes.GetPropertyValue<string>("numericRangeSliderStep");
				if (string.IsNullOrWhiteSpace(sliderStep))
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeSliderStepIsMissing, name), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}
				if (!double.TryParse(sliderStep, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeSliderStepIsNotNumeric, name, sliderStep), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}

				// double.Parse with only a format provider uses Float | AllowThousands by default,
				// the same style as the TryParse checks above, so these calls cannot fail on
				// strings that passed. For example, "1,000" becomes 1000.
				double sliderMinimumValue = double.Parse(sliderMinimum, CultureInfo.InvariantCulture);
				double sliderMaximumValue = double.Parse(sliderMaximum, CultureInfo.InvariantCulture);
				double defaultFromValue = double.Parse(defaultFrom, CultureInfo.InvariantCulture);
				double defaultToValue = double.Parse(defaultTo, CultureInfo.InvariantCulture);

				// The comparison is strict, so equal minimum and maximum values, such as 5 and 5,
				// are accepted.
				if (sliderMinimumValue > sliderMaximumValue)
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeFromIsGreaterThanTo, name, "Slider Minimum", "Slider Maximum", sliderMinimum, sliderMaximum), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}
				if (defaultFromValue > defaultToValue)
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeFromIsGreaterThanTo, name, "Default From", "Default To", defaultFrom, defaultTo), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}
				// The bounds are inclusive. With a minimum of 0 and a maximum of 100, a default
				// from of 0 passes, but a default to of 120 fails at the next check.
				if (defaultFromValue > sliderMaximumValue || defaultFromValue < sliderMinimumValue)
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeDefaultValueIsOutOfSliderRange, name, "Default From", "Slider Minimum", "Slider Maximum", defaultFrom, sliderMinimum, sliderMaximum), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}
				if (defaultToValue > sliderMaximumValue || defaultToValue < sliderMinimumValue)
				{
					output.Add(new OutputError(string.Format(GarmeLin.K2BES.TextResources.NumericRangeDefaultValueIsOutOfSliderRange, name, "Default To", "Slider Minimum", "Slider Maximum", defaultTo, sliderMinimum, sliderMaximum), MessageLevel.Error, new PatternElementPosition(filterAttributeElement)));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns false at the first StringSearch filter whose basedOn is not CHARACTER, VARCHAR
		/// or LONGVARCHAR, and true otherwise.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateStringFilters(PatternInstance instance, OutputMessages output)
        {
            foreach (var filterAttributeElement in instance.PatternPart.SelectElements("//filterAttribute[@filterType='StringSearch']"))
            {
                // The null-conditional gives a null type when basedOn is missing or not an
                // ITypedObject; a null type matches none of the comparisons below and leads to the
                // error.
                eDBType? entityType = (filterAttributeElement.Attributes.GetPropertyValue<KBObject>("basedOn") as ITypedObject)?.Type;
                if (entityType == eDBType.CHARACTER || entityType == eDBType.VARCHAR || entityType == eDBType.LONGVARCHAR)
                {
                    continue;
                }
                else
                {
                    // Unlike the numeric range errors, this message carries no element position
                    // and comes from a different resource class.
                    output.Add(new OutputError(string.Format(GarmeLin.K2BESVal.TextResources.K2BESInstanceValidator_StringFilterIsNotChar, filterAttributeElement.Attributes.GetPropertyValue<string>("name")), MessageLevel.Error));
                    return false;
                }
            }
            return true;
        }
    }
}
