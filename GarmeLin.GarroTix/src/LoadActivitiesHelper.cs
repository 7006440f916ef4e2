/*
 * Builds GeneXus-style procedure source text (Do calls, Sub/EndSub blocks and variable
 * assignments) from the model's pattern instances. LoadActivitiesInListPrograms walks each
 * instance's work-with menu options and fills four strings: security-check calls and subroutines,
 * and add-program calls and subroutines. Numbered security subroutines tie them together.
 * GenerateLoadActivityList asks GetActivitiesForInstance for each instance's activities, writes
 * one subroutine per instance parent and places all calls before all subroutine bodies.
 * GetActivitiesForInstance starts from the cached custom activities and adds standard list,
 * export, report, display and maintenance activities according to the template flags.
 */
#region USINGS
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Metadata;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Strings = LanviRa.Utils.Helpers.Strings;

#endregion
namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Holds no state; every method reads the model's settings itself on each call, so results
    /// follow the current settings without any setup call.
    /// </summary>
    public static class LoadActivitiesHelper
    {
        /// <summary>
        /// Gets the code to load the security list
        /// </summary>
        /// <param name="model"></param>
        /// <param name="securityCode"></param>
        /// <param name="programsCode"></param>
        /// <param name="securitySubroutines"></param>
        /// <param name="addProgramsSubroutines"></param>
        public static void LoadActivitiesInListPrograms(KBModel model, out string securityCode, out string programsCode, out string securitySubroutines, out string addProgramsSubroutines)
        {
            // Programme Code
            StringBuilder sbProgramsCode = new StringBuilder();
            // Security Code
            StringBuilder sbSecurityCode = new StringBuilder();
            // Security Rotines Code
            StringBuilder sbSecuritySubRotinesCode = new StringBuilder();
            // Rotines Code
            StringBuilder sbProgramsSubRotinesCode = new StringBuilder();
            // Settings are read once per call, and only IgnorePgmName is used here; it is handed
            // to every security activity's load code.
            GarroTixSettings settings = GarroTixSettings.Get(model);
            bool ignorePgmName = settings.Template.IgnorePgmName;
            // The counter is declared outside both loops and never reset, so security indexes keep
            // rising across all instances instead of restarting for each one.
            int securityIndex = 0;
            foreach (PatternInstance ins in PatternInstance.GetInstances(model, K2BESPattern.Definition,
                                                                         PatternInstance.OpenOptions.AutomaticFix))
            {
                // Menu options come from the metadata cache for the instance, not from walking the
                // pattern part directly.
                foreach (WorkWithMenuOption wwMenuElement in K2BESMetadataCache.GetInstanceWWFormMenu(ins))
                {
                    // Records whether this option got a security subroutine, so the add-program
                    // code below knows whether to pass a real index or 0.
                    bool callToSecuritySubRotine = false;

                    if (wwMenuElement.HasSecurity)
                    {
                        // The Sub name comes from the same helper as the Do call further down, so
                        // the call and the definition always carry the same name.
                        sbSecuritySubRotinesCode.AppendLine(string.Format("Sub '{0}'", GetSubRoutineNameForWorkWithSecurityCheck(wwMenuElement)));
                        // The standard type is passed as the source text
                        // "K2BStandardActivityType.List". The user activity type is an empty
                        // string, unlike the list activities built in GetActivitiesForInstance,
                        // which read it from the transaction.
                        new K2BESActivity(wwMenuElement.EntitySecurityName,
                                          wwMenuElement.TransactionName,
                                          wwMenuElement.TransactionDescription,
                                          "K2BStandardActivityType.List",
                                          "",
                                          wwMenuElement.QualifiedName).AppendActivityLoadCode(sbSecuritySubRotinesCode, ignorePgmName);
                        sbSecuritySubRotinesCode.AppendLine("EndSub");
                        // The Do call goes into securityCode and the Sub body into
                        // securitySubroutines; the caller decides where each string is placed in
                        // the generated program.
                        sbSecurityCode.AppendLine("Do '" + GetSubRoutineNameForWorkWithSecurityCheck(wwMenuElement) + "'");
                        // The index is bumped after the security subroutine is written, so the
                        // first secured option gets index 1 and 0 is left to mean "no security".
                        securityIndex++;
                        callToSecuritySubRotine = true;
                    }

                    // One Do call per menu option is written here, with a matching Sub written
                    // just below under the same name.
                    sbProgramsCode.AppendLine("Do '" + GetSubRoutineNameForWorkWithAddProgram(wwMenuElement) + "'");

                    sbProgramsSubRotinesCode.AppendLine(string.Format("Sub '{0}'", GetSubRoutineNameForWorkWithAddProgram(wwMenuElement)));

                    if (callToSecuritySubRotine)
                    {
                        // Passes the index of this option's own security subroutine, so the added
                        // program is tied to that check.
                        AddProgramToList(sbProgramsSubRotinesCode, wwMenuElement, securityIndex);
                    }
                    else
                    {
                        // 0 marks an option with no security check of its own.
                        AddProgramToList(sbProgramsSubRotinesCode, wwMenuElement, 0);
                    }
                    // Every menu option gets an AddProgram subroutine, whether it is secured or
                    // not, so programsCode always has one "Do" per option.
                    sbProgramsSubRotinesCode.Append("EndSub" + Environment.NewLine);
                }
            }
            // Outputs are assigned only after both loops finish; with no instances or no menu
            // options all four come back as empty strings, not null.
            addProgramsSubroutines = sbProgramsSubRotinesCode.ToString();
            securitySubroutines = sbSecuritySubRotinesCode.ToString();
            programsCode = sbProgramsCode.ToString();
            securityCode = sbSecurityCode.ToString();
        }

        /// <summary>
        /// For a qualified name "WWCustomer" this gives "AddProgramForWWCustomer".
        /// </summary>
        private static string GetSubRoutineNameForWorkWithAddProgram(WorkWithMenuOption workWithElement)
        {
            return string.Format("AddProgramFor{0}", workWithElement.QualifiedName);
        }

        /// <summary>
        /// For a qualified name "WWCustomer" this gives "CheckSecurityForWWCustomer".
        /// </summary>
        private static string GetSubRoutineNameForWorkWithSecurityCheck(WorkWithMenuOption act)
        {
            return string.Format("CheckSecurityFor{0}", act.QualifiedName);
        }

        /// <summary>
        /// Writes five lines of generated code. For ObjectName "WWCustomer" and index 2 they start
        /// with &amp;name = !"WWCustomer", end with &amp;SecurityIndex = 2 and then Do
        /// 'AddProgram'. That subroutine is not written by this class, so the target program must
        /// define it.
        /// </summary>
        private static void AddProgramToList(StringBuilder sb, WorkWithMenuOption act, int securityIndex)
        {
            // The object name is wrapped in quotes directly, while the description is passed
            // through Strings.DelimitText.
            sb.AppendLine("&name = !\"" + act.ObjectName + "\"");
            sb.AppendLine("&description = " + Strings.DelimitText(act.Description));
            sb.AppendLine("&link = " + act.QualifiedName + ".Link()");
            sb.AppendLine("&SecurityIndex = " + securityIndex);
            sb.AppendLine("Do 'AddProgram'");
        }

        /// <summary>
        /// Returns the indented code that loads the activity list.
        /// </summary>
        public static string GenerateLoadActivityList(KBModel model)
        {
            // On server it is not necessary.
            if (Context.GetIsServerKnowledgeBase(model)) return string.Empty;

            // Settings are read once here and the four template flags are passed down, so
            // GetActivitiesForInstance sees the same values for every instance.
            GarroTixSettings settings = GarroTixSettings.Get(model);

            bool ignorePgmName = settings.Template.IgnorePgmName;
            bool ignoreStandardActivityType = settings.Template.IgnoreStandardActivityType;
            bool onlyIncludeCustomActivities = settings.Template.OnlyIncludeCustomActivities;
            bool loadActivityListGroupMaintenanceActions = settings.Template.LoadActivityListGroupMaintenanceActions;

            // sb collects the Do calls and sbRoutines the Sub bodies. They are joined only at the
            // end, so every call comes before every subroutine definition.
            StringBuilder sb = new StringBuilder();
            StringBuilder sbRoutines = new StringBuilder();

            // Instances are opened with the AutomaticFix option, the same as in
            // LoadActivitiesInListPrograms.
            foreach (PatternInstance ins in PatternInstance.GetInstances(model, K2BESPattern.Definition, PatternInstance.OpenOptions.AutomaticFix))
            {
                // Instances without a parent are skipped, since the subroutine name is built from
                // the parent's qualified name.
                if (ins.Parent != null)
                {
                    // The flags decide which standard activities join the instance's custom ones;
                    // see GetActivitiesForInstance.
                    IEnumerable<K2BESActivity> activities = GetActivitiesForInstance(ins, ignorePgmName, ignoreStandardActivityType, onlyIncludeCustomActivities, loadActivityListGroupMaintenanceActions);
                    // A subroutine is written only when the instance has activities, so no empty
                    // Sub/EndSub pairs are generated.
                    if (activities.Any())
                    {
                        // For a parent with qualified name "Customer" the call is Do
                        // 'AddActivitiesForCustomer', matching the Sub name written next.
                        sb.AppendLine("Do 'AddActivitiesFor" + ins.Parent.QualifiedName + "'");

                        sbRoutines.AppendLine("Sub 'AddActivitiesFor" + ins.Parent.QualifiedName + "'");

                        foreach (K2BESActivity act in activities)
                        {
                            // Each activity writes its own load lines, using the same
                            // ignorePgmName flag that shaped the list.
                            act.AppendActivityLoadCode(sbRoutines, ignorePgmName);
                        }

                        sbRoutines.AppendLine("EndSub");
                    }
                }
            }

            // Add at the end of the code to load the list
            sb.Append(sbRoutines);

            // we indent the code
            return EventCodeIndenter.IndentEventCode(sb.ToString());
        }

        /// <summary>
        /// Returns the cached activity collection with standard activities added.
        /// onlyIncludeCustomActivities suppresses every standard activity.
        /// ignoreStandardActivityType drops the list, export, report and display activities and
        /// replaces the insert, update and delete ones with one untyped activity.
        /// loadActivityListGroupMaintenanceActions merges insert, update and delete into a single
        /// Maintenance activity.
        /// </summary>
        public static IEnumerable<K2BESActivity> GetActivitiesForInstance(PatternInstance ins, bool ignorePgmName, bool ignoreStandardActivityType, bool onlyIncludeCustomActivities, bool loadActivityListGroupMaintenanceActions)
        {
            // Activities start from the cached list for the instance, and standard activities are
            // added onto that same collection.
            var activities = K2BESMetadataCache.GetInstanceActivities(ins);
            // These settings supply the export and report object names and the optional activity
            // type overrides used below.
            GarroTixSettings settings = GarroTixSettings.Get(ins.Model);

            if (!onlyIncludeCustomActivities && !ignoreStandardActivityType)
            {
                // The XPath union selects workWith and subWorkWith elements at any depth of the
                // instance's pattern part.
                foreach (PatternInstanceElement element in ins.PatternPart.SelectElements("//workWith | //subWorkWith"))
                {
                    Transaction trn = null;
                    if (element.Type == "SubWorkWith")
                    {
                        trn = element.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
                    }
                    else
                    {
                        // A workWith takes its transaction from the parent element, while a
                        // subWorkWith names its own related transaction.
                        trn = element.Parent.Attributes.GetPropertyValue<Transaction>("transaction");
                    }

                    // Entity name, name and description are read before the security test because
                    // every activity built for this element repeats them.
                    string transactionEntityName = EntitySecurityNameTrnProperty.Instance.GetValue(trn);
                    string transactionName = trn.Name;
                    string transactionDescription = trn.Description;

                    // Only transactions with security turned on get a list activity, and export
                    // and report activities are nested inside the same test.
                    if (SecurityTrnProperty.Instance.GetValue(trn))
                    {
                        string listUserActivityType = ListUserActivityProperty.Instance.GetValue(trn);
                        // The program is named by qualifying the element's own "name" attribute
                        // with the instance parent's module.
                        activities.Add(new K2BESActivity(
                                           transactionEntityName,
                                           transactionName,
                                           transactionDescription,
                                           "K2BStandardActivityType.List",
                                           listUserActivityType,
                                           ModuleHelper.GetQualifiedName(ins.Parent, element.Attributes.GetPropertyValue<string>("name"))));

                        // When program names are ignored, export and report activities are left
                        // out and only the list activity remains.
                        if (!ignorePgmName)
                        {
                            // Export and report activities are added only when the element has an
                            // "Attributes" child; First then throws if no "Modes" child exists.
                            if (element.Children.Any(c => c.Type == "Attributes"))
                            {
                                PatternInstanceElement modesElement = element.Children.First(c => c.Type == "Modes");
                                // The Export flag is read from the Modes child, not from the
                                // workWith element itself.
                                if (modesElement.Attributes.GetPropertyValue<bool>("Export"))
                                {
                                    string activityType = null;
                                    // A non-empty export activity type from the settings overrides
                                    // the transaction's list activity type.
                                    if (settings.Template.ExportUserActivityType != string.Empty)
                                    {
                                        activityType = settings.Template.ExportUserActivityType;
                                    }
                                    else
                                    {
                                        activityType = listUserActivityType;
                                    }

                                    // The export object name is derived by the settings from the
                                    // element's name and then qualified like the list program.
                                    string reportExportName = settings.Objects.GetGeneratedExportObjectName(element.Attributes.GetPropertyValue<string>("name"));

                                    activities.Add(new K2BESActivity(
                                                       transactionEntityName,
                                                       transactionName,
                                                       transactionDescription,
                                                       "K2BStandardActivityType.List",
                                                       activityType,
                                                       ModuleHelper.GetQualifiedName(ins.Parent, reportExportName)));
                                }

                                // Report availability is read through the reporting property on
                                // the Modes attributes, not through a plain attribute lookup like
                                // Export.
                                if (ReportingProperties.ReportEnabledProperty.Instance.GetValue(modesElement.Attributes))
                                {
                                    string activityType = null;
                                    // Same override rule as for export, using the report activity
                                    // type from the settings.
                                    if (settings.Template.ReportUserActivityType != string.Empty)
                                    {
                                        activityType = settings.Template.ReportUserActivityType;
                                    }
                                    else
                                    {
                                        activityType = listUserActivityType;
                                    }

                                    // The report object name is derived the same way as the export
                                    // name, through the settings' Objects.
                                    string reportName = settings.Objects.GetGeneratedReportObjectName(element.Attributes.GetPropertyValue<string>("name"));

                                    activities.Add(new K2BESActivity(
                                                       transactionEntityName,
                                                       transactionName,
                                                       transactionDescription,
                                                       "K2BStandardActivityType.List",
                                                       activityType,
                                                       ModuleHelper.GetQualifiedName(ins.Parent, reportName)));
                                }
                            }
                        }
                    }
                }
                // Entity manager elements yield Display activities; as with workWith, the
                // transaction comes from the parent element.
                foreach (PatternInstanceElement element in ins.PatternPart.SelectElements("//entityManager"))
                {
                    Transaction trn = element.Parent.Attributes.GetPropertyValue<Transaction>("transaction");

                    string transactionEntityName = EntitySecurityNameTrnProperty.Instance.GetValue(trn);
                    string transactionName = trn.Name;
                    string transactionDescription = trn.Description;
                    // The display user activity type is read even when security is off, but it is
                    // used only inside the security test.
                    string displayUserActivityType = DisplayUserActivityProperty.Instance.GetValue(trn);

                    if (SecurityTrnProperty.Instance.GetValue(trn))
                    {
                        activities.Add(new K2BESActivity(
                                           transactionEntityName,
                                           transactionName,
                                           transactionDescription,
                                           "K2BStandardActivityType.Display",
                                           displayUserActivityType,
                                           ModuleHelper.GetQualifiedName(ins.Parent, element.Attributes.GetPropertyValue<string>("name"))));
                    }
                }
            }


            // This block adds the transaction-level activities, which are independent of the
            // elements selected above.
            if (!onlyIncludeCustomActivities)
            {
                // The parent is cast with "as", so a parent that is not a Transaction reaches the
                // security property as null.
                Transaction trn = ins.Parent as Transaction;
                // These activities use the transaction's own qualified name rather than a
                // generated program name.
                if (SecurityTrnProperty.Instance.GetValue(trn))
                {
                    string transactionEntityName = EntitySecurityNameTrnProperty.Instance.GetValue(trn);
                    string transactionName = trn.Name;
                    string transactionDescription = trn.Description;

                    if (ignoreStandardActivityType)
                    {
                        // Ignoring standard types yields a single activity with empty type fields
                        // for the whole transaction.
                        activities.Add(new K2BESActivity(
                                           transactionEntityName,
                                           transactionName,
                                           transactionDescription,
                                           string.Empty,
                                           string.Empty,
                                           trn.QualifiedName.ToString()));
                    }
                    else
                    {
                        if (loadActivityListGroupMaintenanceActions)
                        {
                            // Grouping gives one Maintenance activity instead of separate Insert,
                            // Update and Delete ones.
                            activities.Add(new K2BESActivity(
                                           transactionEntityName,
                                           transactionName,
                                           transactionDescription,
                                           "K2BStandardActivityType.Maintenance",
                                           string.Empty,
                                           trn.QualifiedName.ToString()));
                        }
                        else
                        {

                            // Each operation takes its user activity type from its own transaction
                            // property.
                            string insertUserActivityType = InsertUserActivityProperty.Instance.GetValue(trn);

                            string deleteUserActivityType = DeleteUserActivityProperty.Instance.GetValue(trn);
                            string updateUserActivityType = UpdateUserActivityProperty.Instance.GetValue(trn);

                            // Three activities are added in the order Insert, Update, Delete, all
                            // pointing to the same transaction.
                            activities.Add(new K2BESActivity(
                                               transactionEntityName,
                                               transactionName,
                                               transactionDescription,
                                               "K2BStandardActivityType.Insert",
                                               insertUserActivityType,
                                               trn.QualifiedName.ToString()));

                            activities.Add(new K2BESActivity(
                                               transactionEntityName,
                                               transactionName,
                                               transactionDescription,
                                               "K2BStandardActivityType.Update",
                                               updateUserActivityType,
                                               trn.QualifiedName.ToString()));

                            activities.Add(new K2BESActivity(
                                               transactionEntityName,
                                               transactionName,
                                               transactionDescription,
                                               "K2BStandardActivityType.Delete",
                                               deleteUserActivityType,
                                               trn.QualifiedName.ToString()));
                        }


                    }
                }
            }

            // The order is custom activities first, then element-level activities, then
            // transaction-level ones, and the generated load code follows that order.
            return activities;
        }
    }
}
