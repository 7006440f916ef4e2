/*
 * Checks the filter and layout settings of a pattern instance and reports problems as OutputError
 * entries in the shared OutputMessages collection. Each method queries the instance's PatternPart
 * with a path expression such as "//filterAttribute[@filterType='DateRange']" and inspects the
 * attributes of every match. The bool validators stop at the first offending element and return
 * false, while ValidateLineSeparator goes through every match. The layout methods only add
 * low-level messages and return nothing, so they never change a validation result. The caller
 * supplies the smooth-experience and responsive-generation flags that some rules depend on.
 */
namespace GarmeLin.GarroTix
{
        using System;
        using System.Collections.Generic;
        using System.Globalization;
        using System.Linq;
        using Artech.Architecture.Common.Objects;
        using Artech.Common.Collections;
        using Artech.Common.Diagnostics;
        using Artech.Common.Location;
        using Artech.Genexus.Common;
        using Artech.Genexus.Common.CustomTypes;
        using Artech.Genexus.Common.Objects;
        using Jalnora.SELDAZO.Common;
        using Jalnora.SELDAZO.Common.Entities;
        using Jalnora.SELDAZO.Common.Types;
        using Artech.Packages.Patterns.Custom;
        using Artech.Packages.Patterns.Objects;
        using Artech.Udm.Framework;
        using global::SELDAZO.Packages;
        using global::SELDAZO.Packages.K2BCommonProperties;
        using LanviRa.Resources;
using global::SELDAZO.Packages.SELDAZOCommonProperties;
        using global::LanviRa.Utils.Helpers;

        internal partial class K2BESInstanceValidator : PatternInstanceValidator
        {
                /// <summary>
                /// Returns true only when every DateRange filter passes, and stops at the first
                /// failure after adding exactly one high-level error. For each filter the checks
                /// run in this order: a date or datetime base type, then a usable semantic range
                /// set (semantic filters only), then the smooth flag, then the parent element. A
                /// filter that fails several rules therefore reports only the first one. The
                /// hasSmooth check sits inside the loop, so an instance with no DateRange filters
                /// returns true even when hasSmooth is false.
                /// </summary>
                private bool ValidateDateRangeFilters(PatternInstance instance, bool hasSmooth, OutputMessages output)
                {
                        // The path starts with "//", so it matches DateRange filters at any depth,
                        // including those under AdvancedFilters that are rejected further down.
                        foreach (PatternInstanceElement filter in instance.PatternPart.SelectElements("//filterAttribute[@filterType='DateRange']"))
                        {
                                // basedOn is cast to ITypedObject so its Type can be compared. A
                                // missing attribute gives null, which the next test reports as a
                                // wrong-type error.
                                ITypedObject basedOn = (ITypedObject)filter.Attributes["basedOn"];
                                string name = filter.Attributes.GetPropertyValue<string>("name");

                                // Only DATE and DATETIME pass. A null basedOn also takes this
                                // branch because the || short-circuits before Type is read.
                                if (basedOn == null || (basedOn.Type != eDBType.DATE && basedOn.Type != eDBType.DATETIME))
                                {
                                        output.Add(new OutputError(string.Format(Messages.DateRangeFilterOnlyForDateTypes, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                        return false;
                                }
                                else if ((filter.Attributes["dateRangeType"] as string) == "Semantic")
                                {
                                        // Stays null unless the set supplies manual ranges or
                                        // names a default set that exists. Both empty outcomes
                                        // lead to the "must define semantic ranges" error below.
                                        IEnumerable<SemanticDateRange> semanticRanges = null;
                                        // semanticDateRangeSet holds the filter's own ranges and,
                                        // optionally, the name of a default set stored in the
                                        // model's general settings.
                                        FilterSemanticDateSet semanticDateRangeSet = (FilterSemanticDateSet)filter.Attributes["semanticDateRangeSet"];
                                        if (semanticDateRangeSet != null)
                                        {
                                                // Manual ranges are taken first. A default set found
                                                // below replaces them.
                                                if (semanticDateRangeSet.ManuallyDefinedRanges.Count > 0)
                                                {
                                                        semanticRanges = semanticDateRangeSet.ManuallyDefinedRanges;
                                                }
                                                // When a default set name is given, the default set
                                                // wins over any manual ranges. For example, with two
                                                // manual ranges and a default name that matches a
                                                // set with five ranges, the five are validated. If
                                                // no set has that name, the manual ranges stay in
                                                // use.
                                                if (!string.IsNullOrEmpty(semanticDateRangeSet.DefaultSetName))
                                                {
                                                        SELDAZOGeneralSettings currentSettings = SELDAZOGeneralSettings.Get(instance.Model);
                                                        DefaultSemanticDateRangeSetCollection defaultSets = currentSettings.GetPropertyValue<DefaultSemanticDateRangeSetCollection>("DefaultSemanticDateRanges");
                                                        // The lookup compares names exactly, case included,
                                                        // and returns the first set with a matching name.
                                                        DefaultSemanticDateRangeSet targetDefaultSet = defaultSets.DefaultSets.FirstOrDefault(s => s.Name == semanticDateRangeSet.DefaultSetName);
                                                        if (targetDefaultSet != null)
                                                        {
                                                                semanticRanges = targetDefaultSet.Ranges;
                                                        }
                                                }
                                        }
                                        // Reached for both outcomes above: no set attribute, or a
                                        // set whose manual list is empty and whose default name is
                                        // blank or unmatched.
                                        if (semanticRanges.IsEmpty())
                                        {
                                                output.Add(new OutputError(string.Format(Messages.DateRangeFiltersMustDefineSemanticDateRanges, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                return false;
                                        }
                                        else if (filter.Attributes.GetPropertyValue<RangeSelectorControl_Enum>("rangeSelectorControl") == RangeSelectorControl_Enum.Ranges &&
                                                filter.Attributes.GetPropertyValue<bool>("includeManualOption") &&
                                                filter.Attributes.GetPropertyValue<string>("dateRangeManualInputType") == "OneField")
                                        {
                                                // The combination rejected here is a Ranges selector
                                                // control together with the manual option and the
                                                // one-field manual input type. Each of the three
                                                // settings is allowed on its own.
                                                output.Add(new OutputError(Messages.DateRangeManualInputOneFieldNotAvailableInList, MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                return false;
                                        }
                                }

                                // Checked after the type and semantic rules, so a filter with a
                                // wrong type reports that error rather than this one.
                                if (!hasSmooth)
                                {
                                        output.Add(new OutputError(string.Format(Messages.DateRangeFilterOnlyAllowdInSmoothUserExperience, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                        return false;
                                }

                                // Only the direct parent's name is compared, so the filter must
                                // sit immediately under the AdvancedFilters element to be
                                // rejected.
                                if (filter.Parent.Name == "AdvancedFilters")
                                {
                                        output.Add(new OutputError(string.Format(Messages.DateRangeFilterNotAllowedInAdvancedFilters, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                        return false;
                                }
                        }
                        // Reached only when no DateRange filter failed, including when there are
                        // none.
                        return true;
                }

                /// <summary>
                /// Validates NumericRange filters in the same first-failure style as the date
                /// check. The common rules come first: numeric type, smooth flag, parent. The rules
                /// that follow depend on numericRangeType. DynamicRangeSet needs a suitable data
                /// provider. Manual checks the default and slider values, and the slider is allowed
                /// only when generating responsive output. Any other range type passes once the
                /// common rules pass.
                /// </summary>
                private bool ValidateNumericRangeFilters(PatternInstance instance, bool hasSmooth, bool isGeneratingResponsive, OutputMessages output)
                {
                        // Matches at any depth, just as the date query does.
                        foreach (PatternInstanceElement filter in instance.PatternPart.SelectElements("//filterAttribute[@filterType='NumericRange']"))
                        {
                                ITypedObject basedOn = (ITypedObject)filter.Attributes["basedOn"];
                                string name = filter.Attributes.GetPropertyValue<string>("name");
                                // INTEGER and NUMERIC are accepted. A null basedOn is reported as
                                // a wrong type because of the short-circuit ||.
                                if (basedOn == null || (basedOn.Type != eDBType.INTEGER && basedOn.Type != eDBType.NUMERIC))
                                {
                                        output.Add(new OutputError(string.Format(Messages.NumericRangeFilterOnlyForNumericTypes, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                        return false;
                                }
                                else if (!hasSmooth)
                                {
                                        output.Add(new OutputError(string.Format(Messages.NumericRangeFilterOnlyAllowdInSmoothUserExperience, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                        return false;
                                }
                                else if (filter.Parent.Name == "AdvancedFilters")
                                {
                                        output.Add(new OutputError(string.Format(Messages.NumericRangeFilterNotAllowedInAdvancedFilters, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                        return false;
                                }

                                // The as-cast gives null for a missing or non-string value, which
                                // matches neither case and skips the type-specific checks.
                                switch (filter.Attributes["numericRangeType"] as string)
                                {
                                        // The provider must exist, must take no In or InOut
                                        // parameters when it has a single signature, and must
                                        // declare the K2BNumericRangeSet SDT as its output.
                                        case "DynamicRangeSet":
                                                {
                                                        // The null check returns early, so the second read
                                                        // of the same attribute below never sees null.
                                                        if (filter.Attributes.GetPropertyValue<DataProvider>("numericRangeSetProvider") == null)
                                                        {
                                                                output.Add(new OutputError(string.Format(Messages.NumericRangeFiltersMustSetNumericRangeSetProvider, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                return false;
                                                        }
                                                        DataProvider rangeSetProvider = filter.Attributes.GetPropertyValue<DataProvider>("numericRangeSetProvider");
                                                        // The parameter rule applies only when the provider
                                                        // has exactly one signature. With zero or several
                                                        // signatures this check is skipped and only the
                                                        // output SDT is compared.
                                                        if (rangeSetProvider.Rules.Signatures.Count == 1)
                                                        {
                                                                // An Out-only parameter list passes. A single In or
                                                                // InOut parameter is enough to reject the provider.
                                                                if (rangeSetProvider.Rules.Signatures[0].Parameters.Any(p => p.Accessor == RuleDefinition.ParameterAccess.In || p.Accessor == RuleDefinition.ParameterAccess.InOut))
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.NumericRangeFiltersProviderCannotHaveInParameters, name, rangeSetProvider.Name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                        }
                                                        // The output SDT reference is resolved against the
                                                        // provider's model and compared by exact name.
                                                        if (rangeSetProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetName(rangeSetProvider.Model) != "K2BNumericRangeSet")
                                                        {
                                                                output.Add(new OutputError(string.Format(Messages.NumericRangeFiltersProviderOutputMustMatchSDTType, name, rangeSetProvider.Name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                return false;
                                                        }
                                                        break;
                                                }
                                        // Manual defaults are optional in general but must be
                                        // numeric when present. The Slider input type makes
                                        // defaults, minimum, maximum and step all required and
                                        // requires them to be consistent with each other.
                                        case "Manual":
                                                {
                                                        // An empty or missing default is accepted here. Only
                                                        // a non-empty value that NumericHelper rejects is an
                                                        // error.
                                                        string numericRangeDefaultFrom = filter.Attributes.GetPropertyValue<string>("numericRangeDefaultFrom");
                                                        if (!string.IsNullOrEmpty(numericRangeDefaultFrom) && !NumericHelper.IsNumericWithDecimals(numericRangeDefaultFrom))
                                                        {
                                                                output.Add(new OutputError(string.Format(Messages.NumericRangeDefaultFromIsNotAValidNumber, name, numericRangeDefaultFrom), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                return false;
                                                        }
                                                        string numericRangeDefaultTo = filter.Attributes.GetPropertyValue<string>("numericRangeDefaultTo");
                                                        if (!string.IsNullOrEmpty(numericRangeDefaultTo) && !NumericHelper.IsNumericWithDecimals(numericRangeDefaultTo))
                                                        {
                                                                output.Add(new OutputError(string.Format(Messages.NumericRangeDefaultToIsNotAValidNumber, name, numericRangeDefaultTo), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                return false;
                                                        }
                                                        // Any manual input type other than "Slider" skips
                                                        // the remaining checks.
                                                        if (filter.Attributes.GetPropertyValue<string>("numericRangeManualInputType") == "Slider")
                                                        {
                                                                // Checked before the values, so outside responsive
                                                                // generation a slider is rejected whatever its
                                                                // numbers.
                                                                if (!isGeneratingResponsive)
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.NumericRangeFilterOnlyAvailableInRWD, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                // Both defaults become mandatory here because they
                                                                // are parsed below. Their format was already checked
                                                                // above, so only emptiness is left to test.
                                                                if (string.IsNullOrEmpty(numericRangeDefaultFrom))
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.NumericRangeDefaultFromCannotBeEmpty, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                if (string.IsNullOrEmpty(numericRangeDefaultTo))
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.NumericRangeDefaultToCannotBeEmpty, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                // Minimum, maximum and step are each checked first
                                                                // for emptiness and then for format, in that order.
                                                                // Only the first problem found is reported.
                                                                string numericRangeSliderMinimum = filter.Attributes.GetPropertyValue<string>("numericRangeSliderMinimum");
                                                                if (string.IsNullOrEmpty(numericRangeSliderMinimum))
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.NumericRangeSliderMinumumCannotBeEmpty, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                if (!NumericHelper.IsNumericWithDecimals(numericRangeSliderMinimum))
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.NumericRangeSliderMinumumIsNotAValidNumber, name, numericRangeSliderMinimum), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                string numericRangeSliderMaximum = filter.Attributes.GetPropertyValue<string>("numericRangeSliderMaximum");
                                                                if (string.IsNullOrEmpty(numericRangeSliderMaximum))
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.NumericRangeSliderMaximumCannotBeEmpty, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                if (!NumericHelper.IsNumericWithDecimals(numericRangeSliderMaximum))
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.NumericRangeSliderMaximumIsNotAValidNumber, name, numericRangeSliderMaximum), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                string numericRangeSliderStep = filter.Attributes.GetPropertyValue<string>("numericRangeSliderStep");
                                                                if (string.IsNullOrEmpty(numericRangeSliderStep))
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.NumericRangeSliderStepCannotBeEmpty, name), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                if (!NumericHelper.IsNumericWithDecimals(numericRangeSliderStep))
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.NumericRangeSliderStepIsNotAValidNumber, name, numericRangeSliderStep), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                // Parsing happens only after every value has passed
                                                                // NumericHelper.IsNumericWithDecimals.
                                                                // InvariantCulture makes the decimal separator a
                                                                // period no matter which culture the tool runs
                                                                // under.
                                                                double sliderMin = double.Parse(numericRangeSliderMinimum, CultureInfo.InvariantCulture);
                                                                double sliderMax = double.Parse(numericRangeSliderMaximum, CultureInfo.InvariantCulture);
                                                                double defaultMin = double.Parse(numericRangeDefaultFrom, CultureInfo.InvariantCulture);
                                                                double defaultMax = double.Parse(numericRangeDefaultTo, CultureInfo.InvariantCulture);

                                                                // The comparisons are strict, so equal bounds pass.
                                                                // For example, minimum 5 and maximum 5 are accepted,
                                                                // while minimum 10 and maximum 5 fail.
                                                                if (sliderMin > sliderMax)
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.PropertyMustBeLessThanProperty, name, "Slider Minimum", "Slider Maximum", numericRangeSliderMinimum, numericRangeSliderMaximum), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                // Equal defaults, such as 20 to 20, are allowed.
                                                                if (defaultMin > defaultMax)
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.PropertyMustBeLessThanProperty, name, "Default From", "Default To", numericRangeDefaultFrom, numericRangeDefaultTo), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                // Each default must lie inside the slider bounds,
                                                                // ends included. With bounds 0 to 100, a Default
                                                                // From of 0 passes, and -5 or 150 fails with this
                                                                // message.
                                                                if (defaultMin > sliderMax || defaultMin < sliderMin)
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.PropertyMustBeBetweenProperties, name, "Default From", "Slider Minimum", "Slider Maximum", numericRangeDefaultFrom, numericRangeSliderMinimum, numericRangeSliderMaximum), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                                // The same inclusive test for Default To. With
                                                                // bounds 0 to 100 and defaults 10 to 120, the From
                                                                // check passes and this one fails.
                                                                if (defaultMax > sliderMax || defaultMax < sliderMin)
                                                                {
                                                                        output.Add(new OutputError(string.Format(Messages.PropertyMustBeBetweenProperties, name, "Default To", "Slider Minimum", "Slider Maximum", numericRangeDefaultTo, numericRangeSliderMinimum, numericRangeSliderMaximum), MessageLevel.High, new[] { new PatternElementPosition(filter) }));
                                                                        return false;
                                                                }
                                                        }
                                                        break;
                                                }
                                }
                        }
                        // Reached only when every NumericRange filter passed, or when there are
                        // none.
                        return true;
                }

                /// <summary>
                /// Every StringSearch filter must be based on a VARCHAR, LONGVARCHAR or CHARACTER
                /// attribute. The first filter that is not adds one error and returns false. This
                /// error carries no element position, unlike the range-filter errors.
                /// </summary>
                private bool ValidateStringFilters(PatternInstance instance, OutputMessages output)
                {
                        foreach (PatternInstanceElement filter in instance.PatternPart.SelectElements("//filterAttribute[@filterType='StringSearch']"))
                        {
                                // The ?. operator gives a null type when basedOn is missing or is
                                // not an ITypedObject, and null then falls to the default branch.
                                var basedOn = (filter.Attributes.GetPropertyValue<KBObject>("basedOn") as ITypedObject)?.Type;
                                // Switching on the nullable type lets a missing base and a
                                // non-string base share one error path.
                                switch (basedOn)
                                {
                                        case eDBType.VARCHAR:
                                        case eDBType.LONGVARCHAR:
                                        case eDBType.CHARACTER:
                                                break;
                                        // Any other type, numeric or date for example, is rejected
                                        // in the same way as null.
                                        default:
                                                output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, filter.Attributes.GetPropertyValue<string>("name")), MessageLevel.High));
                                                return false;
                                }
                        }

                        return true;
                }

                /// <summary>
                /// Outside responsive generation every line separator is accepted. Inside it, each
                /// separator with no children gets its own error, and the loop keeps going instead
                /// of stopping at the first one. Two empty separators therefore give two errors and
                /// one false result.
                /// </summary>
                private bool ValidateLineSeparator(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
                {
                        bool isValid = true;
                        // Without this flag no element is selected at all, so the method returns
                        // true immediately.
                        if (isGeneratingResponsive)
                        {
                                foreach (PatternInstanceElement lineSep in instance.PatternPart.SelectElements("//lineSeparator"))
                                {
                                        // Only the direct child count is tested, so any single
                                        // child is enough to pass.
                                        if (lineSep.Children.Count == 0)
                                        {
                                                output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, lineSep.Attributes.GetPropertyValue<string>("Id"), lineSep.Attributes.GetPropertyValue<string>("label")), MessageLevel.High));
                                                isValid = false;
                                        }
                                }
                        }
                        // isValid becomes false after the first empty separator and stays false.
                        // Any later separators are still reported.
                        return isValid;
                }

                /// <summary>
                /// Checks the layout web panel chosen for each workWith, subWorkWith, entityManager
                /// and general element, and only adds low-level warnings. The responsive flag picks
                /// which attribute holds the layout. A "Master Detail" edit mode switches to the
                /// master-detail attribute and the matching two-pane layout type.
                /// </summary>
                private void WarnIfLayoutIsIncorrect(KBModel model, PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
                {
                        // This attribute name is the one used for every element that is not in
                        // master-detail mode.
                        string layoutAttribute = isGeneratingResponsive ? "ResponsiveLayoutObject" : "LayoutObject";
                        // workWith elements without an EditMode attribute are skipped entirely, so
                        // their layout is never checked.
                        foreach (PatternInstanceElement workWithElem in instance.PatternPart.SelectElements("//workWith"))
                        {
                                if (workWithElem.Attributes["EditMode"] != null)
                                {
                                        // The value is compared through ToString(), so only the
                                        // exact text "Master Detail" selects the two-pane path.
                                        // Every other mode is checked against the plain WorkWith
                                        // type.
                                        if (workWithElem.Attributes["EditMode"].ToString() == "Master Detail")
                                        {
                                                WarnLayout(workWithElem, isGeneratingResponsive ? "MasterDetailResponsiveLayoutObject" : "MasterDetailLayoutObject", LayoutType_Enum.TwoPaneWorkWith, output);
                                        }
                                        else
                                        {
                                                WarnLayout(workWithElem, layoutAttribute, LayoutType_Enum.WorkWith, output);
                                        }
                                }
                        }
                        // Follows the same rules as workWith, using the SubWorkWith and
                        // TwoPaneSubWorkWith layout types.
                        foreach (PatternInstanceElement subWorkWithElem in instance.PatternPart.SelectElements("//subWorkWith"))
                        {
                                if (subWorkWithElem.Attributes["EditMode"] != null)
                                {
                                        if (subWorkWithElem.Attributes["EditMode"].ToString() == "Master Detail")
                                        {
                                                WarnLayout(subWorkWithElem, isGeneratingResponsive ? "MasterDetailResponsiveLayoutObject" : "MasterDetailLayoutObject", LayoutType_Enum.TwoPaneSubWorkWith, output);
                                        }
                                        else
                                        {
                                                WarnLayout(subWorkWithElem, layoutAttribute, LayoutType_Enum.SubWorkWith, output);
                                        }
                                }
                        }

                        // entityManager and general elements have no EditMode branch and are
                        // always checked against the plain layout attribute.
                        foreach (PatternInstanceElement entMngElem in instance.PatternPart.SelectElements("//entityManager"))
                        {
                                WarnLayout(entMngElem, layoutAttribute, LayoutType_Enum.EntityManager, output);
                        }
                        foreach (PatternInstanceElement generalElem in instance.PatternPart.SelectElements("//general"))
                        {
                                WarnLayout(generalElem, layoutAttribute, LayoutType_Enum.General, output);
                        }
                }

                /// <summary>
                /// Reports at most one warning per element. A layout that is not marked as a layout
                /// gets the "not a basic layout" warning, and its type is not examined. A marked
                /// layout whose LanviRa_LayoutType differs from the expected type gets the
                /// wrong-type warning. Both warnings are attached to the element and to a help
                /// link.
                /// </summary>
                private void WarnLayout(PatternInstanceElement element, string layoutAttribute, LayoutType_Enum layoutType, OutputMessages output)
                {
                        // When no web panel is set under this attribute, nothing is reported.
                        WebPanel layout = element.Attributes.GetPropertyValue<WebPanel>(layoutAttribute);
                        if (layout != null)
                        {
                                // The IsLayout check comes first because the layout-type property
                                // only matters on objects marked as layouts.
                                if (!layout.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
                                {
                                        output.Add(new OutputError(string.Format(Messages.ObjectIsNotBasicLayout, layout.Name), MessageLevel.Low, new IPosition[] { new PatternElementPosition(element), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation) }));
                                        return;
                                }
                                else if (layout.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != layoutType)
                                {
                                        // The message receives the expected type's enum name
                                        // through ToString(), for example "TwoPaneWorkWith".
                                        output.Add(new OutputError(string.Format(Messages.BasicLayoutWrongType, layout.Name, layoutType.ToString()), MessageLevel.Low, new IPosition[] { new PatternElementPosition(element), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation) }));
                                }
                        }
                }
                /// <summary>
                /// True only when the grid has an action collection and that collection reports row
                /// selection in either "Multiple" or "Single" mode. A null Actions gives false
                /// without calling HasRowSelection.
                /// </summary>
                private bool HasRowSelectionActions(IGridElement elem)
                {
                        return elem.Actions != null && (elem.Actions.HasRowSelection("Multiple") || elem.Actions.HasRowSelection("Single"));
                }
        }
}
