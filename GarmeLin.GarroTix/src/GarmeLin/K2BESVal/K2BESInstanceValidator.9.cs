/*
 * Checks a pattern instance's actions and filters, adding errors and warnings to a shared
 * OutputMessages. Each method selects elements with an XPath-style query on the instance and tests
 * their properties. The confirm warning method reports every matching action and returns nothing.
 * The three bool methods return false at the first failing element, so each call adds at most one
 * error and later elements go unchecked. The filter checks depend on the caller's flags for smooth
 * support and responsive generation.
 */
using System;

using System.Windows.Forms;
using System.Collections.Generic;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Types;

using Artech.UI.Framework.Library;
using Artech.Common.IO;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;
using System.Linq;
using Artech.Packages.Patterns.RulesAndRoles;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Common.Collections;

namespace GarmeLin.K2BESVal
{
    internal partial class K2BESInstanceValidator : PatternInstanceValidator
    {
        /// <summary>
        /// Warns if the confirm property is set to true, but the event codes and the GXObject are not defined
        /// </summary>
        /// <param name="instance">the pattern instance to be validated</param>
        /// <param name="output">the output to add the errors to</param>
        void WarnIfConfirmWithoutGXOBjectAndEventsCode(PatternInstance instance, OutputMessages output)
        {
            // The query starts with "//", so it reaches actions at any depth of the instance tree.
            // The cast to PatternInstanceElement is what gives access to SelectElements.
            foreach (PatternInstanceElement action in ((PatternInstanceElement)instance).SelectElements("//actions/action"))
            {
                // The confirm value is lowercased before comparing, so "True" and "TRUE" both
                // match; an action with no confirm property is skipped.
                if (action["confirm"] != null && action["confirm"].ToString().ToLower() == "true")
                {
                    // All three must be missing at once: no gxobject, and each event code either
                    // null or empty. For example, confirm "True", gxobject null, EventBeginCode ""
                    // and EventEndCode null gives a warning, while any non-empty event code
                    // suppresses it. The warning carries the action's position and a help URL
                    // position.
                    if (action["gxobject"] == null
                        && (action["EventBeginCode"] == null || string.IsNullOrEmpty(action["EventBeginCode"].ToString()))
                        && (action["EventEndCode"] == null || string.IsNullOrEmpty(action["EventEndCode"].ToString())))
                        output.Add(new OutputError("Action '" + action["name"] + "' with confirm dialog", MessageLevel.Warning,
                            new PatternElementPosition(action),
                            new UrlPosition("http://wiki.vendor.example/wiki/servlet/hwikibypageid?21012", "More information"
                            )));
                }
            }
        }
        
        /// <summary>
        /// Validates if there are confirm prompts in grid but without an attribute with selectedKey = 'True' in the layout
        /// </summary>
        /// <param name="instance">the pattern instance to be validated</param>
        /// <param name="output">the output to add the errors to</param>
        bool ValidateConfirmActionsInGridWithSelectedKey(PatternInstance instance, OutputMessages output)
        {
            // Only actions under workWith or subWorkWith are checked here; actions elsewhere in
            // the tree are ignored.
            foreach (PatternInstanceElement action in ((PatternInstanceElement)instance).SelectElements("//workWith/actions/action | //subWorkWith/actions/action"))
            {
                // Confirm is matched without regard to case, but layout must equal "InGrid"
                // exactly.
                if (action["confirm"] != null && action["confirm"].ToString().ToLower() == "true" && action["layout"] != null && action["layout"].ToString() == "InGrid")
                {
                    // action.Parent.Parent is the element that holds the actions collection. It
                    // passes if either its attributes or its layout variables include one whose
                    // selectedKey is the exact string 'True'.
                    if (((PatternInstanceElement)action.Parent.Parent).SelectElements("attributes/attribute[@selectedKey='True']").Count() == 0
                        && ((PatternInstanceElement)action.Parent.Parent).SelectElements("layoutContent/layoutVariable[@selectedKey='True']").Count() == 0)
                    {
                        output.Add(new OutputError("Action '" + action["name"] + "' in grid with confirm prompt."
                            , MessageLevel.Error,
                            new PatternElementPosition(action)));
                        // Returning here stops the loop, so later actions in grid with the same
                        // problem are not reported in this call.
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks filters whose filterType is 'Multiple', in document order, and returns true only
        /// if every one passes, including when none exist.
        /// </summary>
        bool ValidateMultipleFilters(PatternInstance instance, bool hasSmooth, bool isGeneratingResponsive, OutputMessages output)
        {
            foreach (PatternInstanceElement multipleFilter in ((PatternBasePart)instance).SelectElements("//filterAttribute[@filterType='Multiple']"))
            {
                // Without smooth support, the first multiple filter found fails. This error, like
                // the next two, has no element position attached.
                if (!hasSmooth)
                {
                    output.Add(new OutputError("Multiple Filter '" + multipleFilter.GetPropertyValue<string>("name") + "' can not be generated in non-responsive modules."
                        , MessageLevel.Error));
                    return false;
                }

                // The filter is rejected when its direct parent element is named AdvancedFilters.
                if (multipleFilter.Parent.Name == "AdvancedFilters")
                {
                    output.Add(new OutputError("Multiple Filter '" + multipleFilter.GetPropertyValue<string>("name") + "' with Multiple Filter Type as Advanced Filters not supported."
                            , MessageLevel.Error));
                    return false;
                }

                // Any non-empty multipleFilterDefaultValue fails this check, whatever its content.
                if (!string.IsNullOrEmpty(multipleFilter.GetPropertyValue<string>("multipleFilterDefaultValue")))
                {
                    output.Add(new OutputError("Multiple Filter '" + multipleFilter.GetPropertyValue<string>("name") + "' with invalid Multiple Filter Default Value property. Please inform a valid list of SDT to be used in the Multiple Filter."
                        , MessageLevel.Error));
                    return false;
                }

                // A TagsCollection filter fails only when three things hold together: it is
                // displayed in the Toolbar, responsive generation is on, and its grandparent has a
                // child instance named "Attributes".
                if (multipleFilter.GetPropertyValue<string>("multipleFilterType") == "TagsCollection")
                {
                    if (multipleFilter.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Toolbar && isGeneratingResponsive
                        && multipleFilter.Parent.Parent.Children.Any(c => c.InstanceName.Equals("Attributes")))
                    {
                        output.Add(new OutputError("The Multiple Filter present in the toolbar will be ignored."
                            , MessageLevel.Error, new PatternElementPosition(multipleFilter)));
                        return false;
                    }
                }

                // MultipleCombo filters are held to the same three conditions as TagsCollection
                // and produce the same message.
                if (multipleFilter.GetPropertyValue<string>("multipleFilterType") == "MultipleCombo")
                {
                    if (multipleFilter.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Toolbar && isGeneratingResponsive
                        && multipleFilter.Parent.Parent.Children.Any(c => c.InstanceName.Equals("Attributes")))
                    {
                        output.Add(new OutputError("The Multiple Filter present in the toolbar will be ignored."
                            , MessageLevel.Error, new PatternElementPosition(multipleFilter)));
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks filters whose filterType is 'DateRange', in order. For each one, the basedOn
        /// type, semantic ranges, smooth support and parent are tested in that sequence.
        /// </summary>
        bool ValidateDateRangeFilters(PatternInstance instance, bool hasSmooth, OutputMessages output)
        {
            ITypedObject basedOn;

            foreach (PatternInstanceElement dtRangeFilter in ((PatternBasePart)instance).SelectElements("//filterAttribute[@filterType='DateRange']"))
            {
                // basedOn is cast directly to ITypedObject, so the property's value must be of
                // that type or null.
                basedOn = (ITypedObject)dtRangeFilter.GetPropertyValue("basedOn");

                // A missing basedOn, or one typed as anything other than DATE or DATETIME, fails
                // before any other check on this filter.
                if (basedOn == null || (basedOn.Type != eDBType.DATETIME && basedOn.Type != eDBType.DATE))
                {
                    output.Add(new OutputError("The Date Range Filter '" + dtRangeFilter.GetPropertyValue<string>("name") + "' need to be based on a Date or DateTime attribute."
                        , MessageLevel.Error, new PatternElementPosition(dtRangeFilter)));
                    return false;
                }

                // The range checks below apply only when dateRangeType is exactly "Semantic".
                if (dtRangeFilter.GetPropertyValue<string>("dateRangeType") == "Semantic")
                {
                    FilterSemanticDateSet semanticDateRangeSet = (FilterSemanticDateSet)dtRangeFilter.GetPropertyValue("semanticDateRangeSet");

                    IEnumerable<SemanticDateRange> rangesToProcess = null;

                    if (semanticDateRangeSet != null)
                    {
                        // The null-conditional and ?? 0 treat a missing ManuallyDefinedRanges
                        // collection as empty. Manual ranges become the candidate only if there is
                        // at least one.
                        if ((semanticDateRangeSet.ManuallyDefinedRanges?.Count() ?? 0) > 0)
                            rangesToProcess = semanticDateRangeSet.ManuallyDefinedRanges;

                        // When the set has a Key, the instance-level DefaultSemanticDateRanges
                        // collection is searched for a set with the same Key and the same Version.
                        // A match replaces any manual ranges; no match leaves the manual choice
                        // unchanged.
                        if (!string.IsNullOrEmpty(semanticDateRangeSet.Key))
                        {
                            var defaultSet = System.Linq.Enumerable.FirstOrDefault(instance.GetPropertyValue<DefaultSemanticDateRangeSetCollection>("DefaultSemanticDateRanges").DefaultSets, set => set.Key == semanticDateRangeSet.Key && set.Version == semanticDateRangeSet.Version);

                            if (defaultSet != null)
                            {
                                rangesToProcess = defaultSet.Ranges;
                            }
                        }
                    }

                    // Fails when neither source supplied a range list, or when the chosen list has
                    // no ranges.
                    if (rangesToProcess.IsEmpty())
                    {
                        output.Add(new OutputError("The Date Range Filter '" + dtRangeFilter.GetPropertyValue<string>("name") + "' is using 'Semantic' type pointing to none Semantic Date Set or Semantic Date Set with no ranges for filtering."
                            , MessageLevel.Error, new PatternElementPosition(dtRangeFilter)));
                        return false;
                    }

                    // This combination is rejected only when all three settings are present at
                    // once: a Slider control, the manual option enabled, and the OneField manual
                    // input type.
                    if (dtRangeFilter.GetPropertyValue<RangeSelectorControl_Enum>("rangeSelectorControl") == RangeSelectorControl_Enum.Slider
                        && dtRangeFilter.GetPropertyValue<bool>("includeManualOption")
                        && dtRangeFilter.GetPropertyValue<string>("dateRangeManualInputType") == "OneField")
                    {
                        output.Add(new OutputError("The Date Range Filter with the option 'Include manual definition' in the 'one field' format can not be generated."
                            , MessageLevel.Error, new PatternElementPosition(dtRangeFilter)));
                        return false;
                    }
                }

                // The smooth check comes after the type and semantic checks, so an invalid basedOn
                // is reported ahead of the non-responsive module error.
                if (!hasSmooth)
                {
                    output.Add(new OutputError("The Date Range Filter '" + dtRangeFilter.GetPropertyValue<string>("name") + "' can not be generated in non-responsive modules."
                        , MessageLevel.Error, new PatternElementPosition(dtRangeFilter)));
                    return false;
                }

                // As with multiple filters, a date range filter whose direct parent is
                // AdvancedFilters is rejected.
                if (dtRangeFilter.Parent.Name == "AdvancedFilters")
                {
                    output.Add(new OutputError("The Date Range Filter '" + dtRangeFilter.GetPropertyValue<string>("name") + "' inside Advanced Filters is not supported."
                        , MessageLevel.Error, new PatternElementPosition(dtRangeFilter)));
                    return false;
                }
            }
            // Reached only when every date range filter passed every check, or when none were
            // found.
            return true;
        }
    }
}
