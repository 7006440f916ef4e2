/*
 * Installs and updates the collaboration module in a knowledge base model. It holds a fixed list
 * of items to import and checks whether the module is installed and up to date for the model's
 * design system family. Updating first refreshes the integration resources and then imports that
 * list. The helper also rebuilds the event type initialization procedure, generating one
 * subroutine for each pattern instance whose transaction allows user comments.
 * CollaborationModuleImportTask runs the update as a threaded task and writes any errors to the
 * output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using static LanviRa.Utils.ImportExport;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// All members are static and keep no state besides the read-only import list, so every call
    /// reads what it needs from the model it is given.
    /// </summary>
    public static class CollaborationModuleHelper
    {
        #region  Objects implemented by the module

        /// <summary>
        /// The items to be imported to the KB when installing the module
        /// </summary>
        public static readonly ImportItem[] ObjectsImplementedByModule = new ImportItem[]
        {
            // the module itself
            new ImportItem(typeof(Module).GUID, "LanviRa.Notifications"),

            // Notification objects
            new ImportItem(ObjClass.Procedure, "LanviRa.Notifications.MarkWebNotificationAsRead"),
            new ImportItem(ObjClass.Procedure, "LanviRa.Notifications.RegisterClient"),
            new ImportItem(ObjClass.Procedure, "LanviRa.Notifications.GetDesktopNotificationInformation"),
            new ImportItem(ObjClass.Folder, "LanviRa.Notifications.ServerSocket"),

            // Comments objects
            new ImportItem(ObjClass.Folder, "LanviRa.Comments.Notifications"),

            // Integration procedures
            new IntegrationModuleItem(ObjClass.DataProvider, "GetAllNotificationsForCurrentUserDP"),
            new IntegrationModuleItem(ObjClass.Procedure, "GetWebNotificationsUnreadCount"),
            new IntegrationModuleItem(ObjClass.DataProvider, "GetLatestNotificationsForCurrentUser"),
            new IntegrationModuleItem(ObjClass.Procedure, "MarkWebNotificationAsRead"),
            new IntegrationModuleItem(ObjClass.SDT, "UserDataSDT"),
            new IntegrationModuleItem(ObjClass.SDT, "WebNotificationSDT"),
            new IntegrationModuleItem(ObjClass.Procedure, "RegisterClient"),
            new IntegrationModuleItem(ObjClass.Procedure, "GetDesktopNotificationInformation"),
            new IntegrationModuleItem(ObjClass.Folder, "Notifications"),
        };

        #endregion

        #region Install / Update

        /// <summary>
        /// Indicates whether the collaboration module is installed.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static bool IsModuleInstalled(KBModel model)
        {
            // The result depends on the design system family in the model's general settings as
            // well as on the module name "CollaborationModule".
            return ModulesManager.IsModuleInstalled(model, "CollaborationModule",
                SELDAZOGeneralSettings.Get(model).DesignSystemFamily);
        }

        /// <summary>
        /// Indicates whether the version deployed in the KB is the latest one or an update should be made
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static bool IsVersionUpdated(KBModel model)
        {
            // Uses the same module name and family lookup as IsModuleInstalled, so both checks
            // refer to the same installed module.
            return ModulesManager.IsModuleUpToDate(model, "CollaborationModule",
                SELDAZOGeneralSettings.Get(model).DesignSystemFamily);
        }

        /// <summary>
        /// Updates the version of the module to the latest version.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public static bool UpdateVersion(KBModel model, out List<string> errors)
        {
            // Integration resources are refreshed before the import runs, but only ImportModule
            // decides the return value and fills errors.
            Integration.UpdateAllResources(model);
            // Imports every entry of ObjectsImplementedByModule; a false return means the import
            // failed and the reasons are in errors.
            return ModulesManager.ImportModule(model, "CollaborationModule",
                                                    DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)), ObjectsImplementedByModule, out errors);
        }

        /// <summary>
        /// Regenerates the event type initialization procedure for the entities that allow user comments
        /// </summary>
        /// <param name="currentModel"></param>
        /// <returns></returns>
        public static bool UpdateEventTypeInitializationProcedure(Artech.Architecture.Common.Objects.KBModel currentModel)
        {
            // Any exception during the lookup, the generation or the save is written to the output
            // and becomes a false return, so callers see only the boolean.
            try
            {
                // The procedure must already exist in the model; its source and its variables are
                // fully replaced below.
                Procedure p = KBObjectUtils.Get<Procedure>(currentModel, CommonObjects.InitializeEventTypes);
                // The main body holds the code run at startup; this buffer collects the Sub
                // blocks, which are appended after commit so they follow the main code.
                StringBuilder instanceEventTypeUpdateSubroutines = new StringBuilder();
                StringBuilder initializeEventTypesBody = new StringBuilder();

                // The delivery media are loaded before any event type, and &CommentIcon is set
                // once and shared by every generated subroutine.
                initializeEventTypesBody.AppendLine("LanviRa.Notifications.LoadStandardDeliveryMedia.Call()");
                initializeEventTypesBody.AppendLine("&CommentIcon.FromImage(LanviRa_Comment_Notification)");

                // Only instances of the pattern identified by GarroTixGUID are visited, and their
                // children are not opened.
                foreach (Artech.Packages.Patterns.Objects.PatternInstance instance in Artech.Packages.Patterns.Objects.PatternInstance.GetInstances(currentModel, Artech.Packages.Patterns.PatternEngine.GetPatternDefinition(LanviRa.Utils.Constants.GarroTixGUID), Artech.Packages.Patterns.Objects.PatternInstance.OpenOptions.NotOpenChildren))
                {
                    SELDAZOOutput.Message(string.Format(Messages.ProcessingInstance, instance.Name));

                    // Only do this for those entities that allow comments
                    Transaction parentTransaction = instance.Parent as Transaction;
                    // The XPath matches a transaction element whose allowUserComments attribute is
                    // exactly 'True'; instances without it add neither a Do call nor a subroutine.
                    if (instance.PatternPart.SelectSingleElement("//transaction[@allowUserComments='True']") != null)
                    {
                        // The entity's security name becomes the first argument of each generated
                        // event type call.
                        string securityName = PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(parentTransaction);
                        // For an instance named Customer, the body gets Do
                        // 'UpdateEventsForCustomer' and a matching Sub block is added; both use
                        // the same helper, so the call and the definition always have the same
                        // name.
                        initializeEventTypesBody.AppendLine(string.Format("Do '{0}'", GetInstanceEventTypeUpdateSubroutineName(instance)));
                        instanceEventTypeUpdateSubroutines.AppendLine(string.Format("Sub '{0}'", GetInstanceEventTypeUpdateSubroutineName(instance)));
                        // Each subroutine registers three event types: the mention and the reply
                        // are distributed as specified in the event, and a new comment goes to
                        // public subscribers. The transaction description is inserted into each
                        // notification text.
                        instanceEventTypeUpdateSubroutines.AppendLine("LanviRa.Notifications.LoadStandardEventType.Call(!\"" + securityName + "\", K2BT_CommentEventTypes.CommentMentionsYou, K2BT_EventDistributionType.SpecifiedInEvent, &CommentIcon, &CommentIcon, &CommentIcon, K2BT_ActiveEventsPolicy.NoRestrictions, True, True, \"K2BT_View\", format(\"K2BT_CommentMentionsYouNotificationText\", \"" + parentTransaction.Description + "\"), False, False, !\"\", !\"\")");
                        instanceEventTypeUpdateSubroutines.AppendLine("LanviRa.Notifications.LoadStandardEventType.Call(!\"" + securityName + "\", K2BT_CommentEventTypes.CommentReplied, K2BT_EventDistributionType.SpecifiedInEvent, &CommentIcon, &CommentIcon, &CommentIcon, K2BT_ActiveEventsPolicy.NoRestrictions, True, True, \"K2BT_View\", format(\"K2BT_CommentRepliedNotificationText\", \"" + parentTransaction.Description + "\"), False, False, !\"\", !\"\")");
                        instanceEventTypeUpdateSubroutines.AppendLine("LanviRa.Notifications.LoadStandardEventType.Call(!\"" + securityName + "\", K2BT_CommentEventTypes.NewComment, K2BT_EventDistributionType.PublicSubscribers, &CommentIcon, &CommentIcon, &CommentIcon, K2BT_ActiveEventsPolicy.NoRestrictions, True, True, \"K2BT_View\", format(\"K2BT_NewCommentNotificationText\", \"" + parentTransaction.Description + "\"), False, False, !\"\", !\"\")");
                        instanceEventTypeUpdateSubroutines.AppendLine("EndSub");
                    }
                }
                // Commit closes the main code before the subroutine definitions, because
                // CommitOnExit is turned off below.
                initializeEventTypesBody.AppendLine("commit");
                initializeEventTypesBody.AppendLine(instanceEventTypeUpdateSubroutines.ToString());
                Procedure procedure = p;
                SourcePart sourcePart = procedure.Parts.Get<Artech.Genexus.Common.Parts.ProcedurePart>();
                // The generated text is indented before it is stored, and Dirty is set so that
                // Save writes the new source.
                sourcePart.Source = EventCodeIndenter.IndentEventCode(initializeEventTypesBody.ToString());
                sourcePart.Dirty = true;
                VariablesPart variablesPart = procedure.Parts.Get<Artech.Genexus.Common.Parts.VariablesPart>();
                variablesPart.Dirty = true;
                // Clearing removes any earlier variables, leaving only CommentIcon (K2BImage
                // domain), the one variable the generated code uses.
                variablesPart.Clear();
                Artech.Genexus.Common.Variable varCommentIcon = new Artech.Genexus.Common.Variable(variablesPart) { Name = "CommentIcon", DomainBasedOn = Artech.Genexus.Common.Objects.Domain.Get(currentModel, new QualifiedName("K2BImage")) };
                variablesPart.Add(varCommentIcon);
                // Makes the procedure a main program with no commit on exit and sets its call
                // protocol; Save then persists the source, variables and properties together.
                procedure.SetPropertyValue("IsMain", true);
                procedure.SetPropertyValue("CommitOnExit", false);
                procedure.SetPropertyValue("CALL_PROTOCOL", "CLINE");
                procedure.Save();
            }
            catch (Exception e)
            {
                SELDAZOOutput.Error(e);
                return false;
            }
            return true;
        }

        private static object GetInstanceEventTypeUpdateSubroutineName(Artech.Packages.Patterns.Objects.PatternInstance instance)
        {
            // The fixed prefix plus the instance name means that instances with different names
            // get different subroutines.
            return "UpdateEventsFor" + instance.Name;
        }

        #endregion

        #region private


        public static bool DesignSystemFamilyIsSupported(KBModel model)
        {
            // A null model is reported as unsupported and is not passed on to the settings lookup.
            if (model == null)
                return false;

            // Asks whether the design system family configured in the model is supported by
            // "CollaborationModule".
            return ModulesManager.DesignSystemFamilyIsSupportedByModule(DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)), "CollaborationModule");
        }
        #endregion

    }

    /// <summary>
    /// Import Task to update the collaboration module automatically.
    /// </summary>
    public class CollaborationModuleImportTask : Threading
    {
        /// <summary>
        /// parameters[0] is expected to be the KBModel; the return value is that of UpdateVersion.
        /// </summary>
        public override bool Task(params object[] parameters)
        {
            // Opening a section groups the following messages, including the errors below, under
            // the collaboration install heading.
            SELDAZOOutput.StartSection(Messages.LanviRaInstallCollaborationModuleSectionName);

            List<string> errors;
            bool result = CollaborationModuleHelper.UpdateVersion(parameters[0] as KBModel, out errors);

            // Errors are written only when the import fails; on success any entries in errors are
            // not shown.
            if (!result)
                foreach (string d in System.Linq.Enumerable.Cast<string>(errors))
                    SELDAZOOutput.Error(d);

            return result;
        }
    }
}
