/*
 * Generates procedural source text that fills a calendar structure for one calendar node, and
 * keeps a linked data provider's parameters in step with the call that text makes. The generated
 * code either loops over attributes, building one item per record that overlaps the requested date
 * range, or makes a single data provider call using the list from
 * GetDataproviderParametersDefinition. CheckAndUpdateDataProviderParameters rewrites and saves the
 * provider's parm rule and variables from that same list. Because both sides use one list, the
 * generated call's arguments match the provider's parameters once that check has run.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.Common.Helpers.Calendar
{
    public static class CalendarHelper
    {
        #region AppendLoadCalendarEventsCode
        public static void AppendLoadCalendarEventsCode(this ICalendarNode cal, StringBuilder sb, KBModel Model)
        {
            // Each calendar starts as a fresh instance carrying the node's id and description as
            // literal strings.
            sb.AppendLine("&" +
                          cal.GetCalendarView().GetCalendarVariableName() +
                          " = new()");
            sb.AppendLine("&" + cal.GetCalendarView().GetCalendarVariableName() + ".id = \"" + cal.Id + "\"");
            sb.AppendLine("&" + cal.GetCalendarView().GetCalendarVariableName() + ".description = \"" + cal.Description +
                          "\"");
            // A DataSourceFrom value other than the two handled cases writes no item code, but the
            // calendar is still added to the collection below.
            switch (cal.DataSourceFrom)
            {
                case PropertyDefinitions.Calendar.DataSourceFromValues.Attributes:
                    sb.AppendLine("For Each");
                    ConditionsHelper.AppendConditionsInForEach(sb,
                        cal.GetCalendarView().GetFilterContext().AllContextConditions);

                    // Selects records whose period overlaps the window from the date-from variable
                    // to the date-to variable plus one. The four tests are: the item's end in the
                    // window, its start in the window, the window start inside the item, and the
                    // window end inside the item. For example, an item running from day 3 to day
                    // 10 and a window from day 5 to day 7 has neither end inside the window, so
                    // only the third test matches it.
                    sb.AppendLine("Where " +
                                  GetPeriodContainsCondition("&" + cal.GetCalendarView().GetDateFromVariableName(),
                                      "&" + cal.GetCalendarView().GetDateToVariableName() + " + 1",
                                      cal.ItemDateTo.GetName(Model)) + " or " +
                                  GetPeriodContainsCondition("&" + cal.GetCalendarView().GetDateFromVariableName(),
                                      "&" + cal.GetCalendarView().GetDateToVariableName() + " + 1",
                                      cal.ItemDateFrom.GetName(Model)) + " or " +
                                  GetPeriodContainsCondition(cal.ItemDateFrom.GetName(Model),
                                      cal.ItemDateTo.GetName(Model),
                                      "&" + cal.GetCalendarView().GetDateFromVariableName()) + " or " +
                                  GetPeriodContainsCondition(cal.ItemDateFrom.GetName(Model),
                                      cal.ItemDateTo.GetName(Model),
                                      "&" + cal.GetCalendarView().GetDateToVariableName()));


                    // When the id or description attribute is not string-typed, the generated code
                    // appends .ToString(); a string attribute is used as is.
                    string idToStringCast = (cal.ItemId.GetKBObject(Model) as ITypedObject).Type.IsStringDataType() ? "" : ".ToString()";
                    string descriptionToStringCast = (cal.ItemDescription.GetKBObject(Model) as ITypedObject).Type.IsStringDataType() ? "" : ".ToString()";
                    // Only a plain DATE attribute marks the item as all-day; DATETIME and every
                    // other type give False.
                    string allDay = (cal.ItemDateFrom.GetKBObject(Model) as ITypedObject).Type == eDBType.DATE ? "True" : "False";
                    sb.AppendLine("&" + cal.GetCalendarView().GetCalendarItemVariableName() + " = new()");
                    sb.AppendLine("&" + cal.GetCalendarView().GetCalendarItemVariableName() + ".id = " + cal.ItemId.GetName(Model) + idToStringCast);
                    sb.AppendLine("&" + cal.GetCalendarView().GetCalendarItemVariableName() + ".description = " + cal.ItemDescription.GetName(Model) + descriptionToStringCast);
                    sb.AppendLine("&" + cal.GetCalendarView().GetCalendarItemVariableName() + ".allDay = " + allDay);
                    sb.AppendLine("&" + cal.GetCalendarView().GetCalendarItemVariableName() + ".dateFrom = " +
                                  cal.ItemDateFrom.GetName(Model));
                    sb.AppendLine("&" + cal.GetCalendarView().GetCalendarItemVariableName() + ".dateTo = " +
                                  cal.ItemDateTo.GetName(Model));

                    // Actions are emitted inside the For Each, so each record's item gets its own
                    // action list. The one action variable is re-created with new() before each
                    // action is added.
                    foreach (CalendarActionDefinition action in cal.GetCalendarView().GetCalendarActions(cal))
                    {
                        // A non-blank condition wraps the action in If/EndIf in the generated
                        // code, so the action is added only for records where the condition holds.
                        if (!String.IsNullOrWhiteSpace(action.Condition))
                        {
                            sb.AppendLine("If " + action.Condition);
                        }

                        sb.AppendLine("&" + cal.GetCalendarView().GetCalendarActionVariableName() + " = new()");
                        sb.AppendLine("&" + cal.GetCalendarView().GetCalendarActionVariableName() + ".id = !\"" +
                                      action.Id + "\"");
                        sb.AppendLine("&" + cal.GetCalendarView().GetCalendarActionVariableName() + ".name = !\"" +
                                      action.Name + "\"");
                        sb.AppendLine(
                            $"&{cal.GetCalendarView().GetCalendarActionVariableName()}.imageUrl = {action.Image.QualifiedName}.Link()");
                        sb.AppendLine(
                            $"&{cal.GetCalendarView().GetCalendarActionVariableName()}.imageName = !\"{action.Image.QualifiedName}\"");
                        sb.AppendLine("&" + cal.GetCalendarView().GetCalendarItemVariableName() + ".Actions.Add(&" +
                                      cal.GetCalendarView().GetCalendarActionVariableName() + ")");
                        if (!String.IsNullOrWhiteSpace(action.Condition))
                        {
                            sb.AppendLine("EndIf");
                        }
                    }

                    // One item is added per matching record.
                    sb.AppendLine("&" + cal.GetCalendarView().GetCalendarVariableName() + ".Items.Add(&" +
                                  cal.GetCalendarView().GetCalendarItemVariableName() + ")");
                    sb.AppendLine("EndFor");
                    break;
                case PropertyDefinitions.Calendar.DataSourceFromValues.Dataprovider:
                    // Replaces the whole item collection with the provider's result. The arguments
                    // are the parameter variable names, in the same order that
                    // CheckAndUpdateDataProviderParameters writes into the parm rule.
                    sb.AppendLine("&" + cal.GetCalendarView().GetCalendarVariableName() + ".Items = " +
                                  cal.DataProvider.GetFullQualifiedName(Model) + "(" +
                                  String.Join(", ", GetDataproviderParameterValues(cal)) + ")");
                    break;
            }

            // Runs for every source kind, so the calendar is added even if no code above populated
            // its items.
            sb.AppendLine("&" + cal.GetCalendarView().GetCalendarsVariableName() + ".Add(&" +
                          cal.GetCalendarView().GetCalendarVariableName() + ")");
        }

        private static string GetPeriodContainsCondition(
            string lowerBound,
            string upperBound,
            string value
            )
        {
            // Both bounds are inclusive. Value "V" with bounds "A" and "B" gives "(V >= A and V <=
            // B)".
            return $"({value} >= {lowerBound} and {value} <= {upperBound})";
        }

        #endregion

        /// <summary>
        /// Only data-provider calendars with a resolvable provider object are checked. The provider
        /// is saved only when its parm rule or variables differ from the required list.
        /// </summary>
        public static void CheckAndUpdateDataProviderParameters(this ICalendarNode cal, KBModel model)
        {
            if (cal.DataSourceFrom == PropertyDefinitions.Calendar.DataSourceFromValues.Attributes) return;

            DataProvider dp = cal.DataProvider.GetKBObject(model) as DataProvider;
            if (dp == null) return;

            var requiredParameters = cal.GetDataproviderParametersDefinition();
            // With && the variable check runs only after the parm check passes. When the parm is
            // stale, the variables are refreshed by the loop below instead.
            if (DataProviderParmIsUpToDate(dp, requiredParameters) &&
                DataProviderVariablesAreUpToDate(dp, requiredParameters))
            {
                return;
            }

            // Overwrites the whole rules source, so any other rule the provider had is replaced by
            // this single parm rule.
            dp.Rules.Source =
                $"parm({String.Join(", ", cal.GetDataproviderParametersDefinition().Select(v => v.Name))});";
            foreach (var par in requiredParameters)
            {
                // Each definition is written into the provider's variables part.
                par.AddTo(dp.Variables);
            }

            // Reached only when something was out of date, so an unchanged provider is not saved
            // again.
            KBObjectUtils.Save(dp);
        }

        /// <summary>
        /// Fails as soon as a required variable is missing. Otherwise the type text is compared
        /// before and after applying the definition. For example, an existing VarChar variable
        /// whose definition says DateTime gives differing texts and returns false. The existing
        /// variable is updated in place even when the check passes.
        /// </summary>
        private static bool DataProviderVariablesAreUpToDate(DataProvider dp, IEnumerable<VariableDefinition> parameters)
        {
            VariablesPart varPart = dp.Parts.Get<VariablesPart>();

            return parameters.All(p =>
            {
                var v = varPart.Get(p.NameNoAmp);
                if (v == null) return false;
                var type = FieldDefinition.TypeToString(v);
                p.ToVariable(v);
                return type == FieldDefinition.TypeToString(v);
            });
        }

        /// <summary>
        /// Only the first signature's IN parameters are compared, by name and in order. With no
        /// signature the result is false. Parameters A, B against required A, B, C also give false,
        /// as does the order B, A.
        /// </summary>
        private static bool DataProviderParmIsUpToDate(DataProvider dp, IEnumerable<VariableDefinition> parameters)
        {
            var firstSignature = dp.Rules.Signatures.FirstOrDefault();
            var existingParameterNames = firstSignature?.Parameters.Where(p => p.Accessor == RuleDefinition.ParameterAccess.ACCESS_IN).Select(p => p.Name);
            return existingParameterNames != null && existingParameterNames.SequenceEqual(parameters.Select(v => v.NameNoAmp));
        }

        private static string[] GetDataproviderParameterValues(this ICalendarNode cal)
        {
            return cal.GetDataproviderParametersDefinition().Select(v => v.Name).ToArray();
        }

        private static IEnumerable<VariableDefinition> GetDataproviderParametersDefinition(this ICalendarNode cal)
        {
            // Supplies the generic-filter flag and variable name, plus the individual filters
            // whose parameters follow the two dates.
            var context = cal.GetCalendarView().GetFilterContext().Filters;
            // Order is fixed: date-from and date-to as DATETIME, then the generic filter as
            // VARCHAR only when included, then the filter-derived definitions. When the generic
            // filter is excluded a null placeholder is appended, and Union drops later entries
            // equal, by VariableDefinition's equality, to earlier ones.
            var filterDefinitions =
                Enumerable
                    .Empty<VariableDefinition>()
                    .Append(new VariableDefinition(cal.GetCalendarView().GetDateFromVariableName(), eDBType.DATETIME))
                    .Append(new VariableDefinition(cal.GetCalendarView().GetDateToVariableName(), eDBType.DATETIME))
                    .Append(context.IncludeGenericFilter
                        ? new VariableDefinition(context.GenericFilterVariableName, eDBType.VARCHAR)
                        : null)
                    .Union(context
                        .GetAllFilters()
                        .SelectMany(f => FilterHelper.GetCalendarDataproviderParametersDefinition(f)));
            // Removes the null placeholder without changing the order of the remaining
            // definitions.
            return filterDefinitions.OfType<VariableDefinition>();
        }
    }
}
