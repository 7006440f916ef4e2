/*
 * Validates a web form designer node and reports problems to an OutputMessages collection as
 * warnings or errors. InternalValidateData runs its checks in a fixed order. The first checks
 * cover the layout object the node references and the deprecated multirow flag. The remaining
 * checks cover wizard setup: step count, main panel, references and the parm rule. Warnings are
 * only recorded and never change the result, while any error check that fails returns false at
 * once and skips every later check. The last check, ValidateParmRuleInsideSlot, reads the web
 * panel's rules source and runs only when the node sits inside a wizard.
 */
using System;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Controls.Factory;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using AODCommon = Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeExpressions;
using Jalnora.SELDAZO.CommonDebug;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Source;
using Jalnora.SELDAZO.ObjectDesigner.DynamicGrids;
using source = Jalnora.SELDAZO.ObjectDesigner.Generator.Source;
using SELDAZO.GenexusCommon;
using SELDAZO.GenexusCommon.Tools;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Architecture.Common.Objects;
using SELDAZO.GenexusCommon.Logging;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Tools;
using SELDAZO.GenexusCommon.Tools.Factory;
using LanviRa.Utils.Constants;
using SELDAZO.GenexusCommon.WorkPanel;
using SELDAZO.GenexusCommon.Constants;
using SELDAZO.GenexusCommon.Configuration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exceptions;
using SELDAZO.GenexusCommon.Helper;
using Jalnora.Udm;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutGenerator;
using SELDAZO.GenexusCommon.Helpers;
using SELDAZO.GenexusCommon.Helpers.GeneratorTools;
using Jalnora.Architecture.Common.Collections;
using Ext = SELDAZO.GenexusCommon.Extensions;
using SELDAZO.GenexusCommon.GenericGrid;
using SELDAZOFoundations.Constants;
using SELDAZO.GenexusCommon.Properties;
using SELDAZO.GenexusCommon.Controls;

using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Configuration;
using Jalnora.SELDAZO.WebPanelBuilderGen.PersistActivities;
using SELDAZO.Packages;
using WorkWithnCore.Constants.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common;
using Jalnora.Common.Controls.CustomDialogs;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common;
using SELDAZOFoundations;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyConfig;
using SELDAZO.GenexusCommon.Helpers.Validations;
using SELDAZO.GenexusCommon.Layout;

using WPCommon = WebPanelBuilderGen.Base.WebPanel;
using SELDAZO.GenexusCommon.Toolbox.Operations;
using SELDAZO.GenexusCommon.Toolbox;
using WorkWithnCore.Controls;
using WorkWithnCore.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Profiling;
using Jalnora.SELDAZO.WebPanelBuilderGen.SecurityProfiles;
using Jalnora.Common.Properties;
using SELDAZO.GenexusCommon.Columns;
using MasterPagesConstants = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeExpressions.Constants.MasterPages;
using Jalnora.SELDAZO.AnnotationIntegration.Commands.MigrationFinished;
using SELDAZO.GenexusCommon.Results.ErrorOutput;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Tools.UDM;
using Jalnora.Common.AspNet;
using AttributeResources = SELDAZO.GenexusCommon.Resources.Attribute;
using SELDAZO.GenexusCommon.DesigntimeObjects.Factories;
using SELDAZO.GenexusCommon.FilterControl;
using Jalnora.SELDAZO.Common.Extensions;
using SELDAZO.GenexusCommon.DesigntimeObjects;
using SELDAZOPostCodeTools.Migration.Migrators.AT_A02_SplitFilterLanviRa;
using SELDAZO.GenexusCommon.ActionBar;
using LanviRa.Resources;
using SELDAZO.GenexusCommon.Tools.ApplicationCenter;
using SELDAZO.GenexusCommon.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Dependency;
using SELDAZO.GenexusCommon.DesigntimeObjects.Delete;
using SELDAZO.GenexusCommon.Tools.ObjectDesigner;
using LanviRa.WebPanelControlFilter.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using AODGenTools = Jalnora.SELDAZO.ObjectDesigner.Generator;

using GlobalResources = ObjectDesignerGenerator.WebPanelBuilderGen.Resources.WebPanelBuilderGenResources;
using SELDAZOLocalResources = SELDAZO.GenexusCommon.Resources.WebPanelAndTransactionBuilderGenResources;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list declares, by logical name, the variables, controls and methods tied to
    // the web form node, each with a visibility or type kind and a name string. MultipleFilterItem
    // and both SELDAZOFilterValuesSDT entries embed an {InternalName} token in that string, unlike
    // the others. The class also implements many generator and form interfaces beside the
    // validation shown here.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.EventDriven, "WizardStepCompleted", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.EventDriven, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.EventDriven, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.EventDriven, "PopOverControlsItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.EventDriven, "ModalWindowOrigin", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.EventDriven, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.EventDriven, "GridColumns", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.EventDriven, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.EventDriven, "AttributeName", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.EventDriven, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.EventDriven, "WizardItemIndex", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.EventDriven, "SavedGridView", true)]
    [VariableDef("Session")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.EventDriven, "ColumnTitle", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.EventDriven, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]	
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.EventDriven, "WizardMainSDT", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.EventDriven, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.EventDriven, "GridConfiguration", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.EventDriven, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.EventDriven, "GridColumn", true)]
    [ControlDef("ModalWindow", ControlType_Enum.SystemVariable, ControlVisibilityType_Enum.UserDefined, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.SystemVariable, ControlVisibilityType_Enum.UserDefined, "K2BT_ModalWindowComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.UserNotEditable, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.UserNotEditable, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Code, MethodVisibilityType_Enum.UserNotEditable, "PopOver_UC.ClearComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Statement, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Code, MethodVisibilityType_Enum.UserNotEditable, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.UserNotEditable, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.EventDriven, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.EventDriven, "ConfirmMessage", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.SystemVariable, ControlVisibilityType_Enum.UserDefined, "K2BT_ConfirmDialog", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Code, MethodVisibilityType_Enum.User, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.EventDriven, "ConfirmationRequired", true)]
    [MethodDef("OpenPage", MethodType_Enum.Statement, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [MethodDef("Refresh", MethodType_Enum.Code, MethodVisibilityType_Enum.UserNotEditable, "Refresh", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [MethodDef("StartPage", MethodType_Enum.Statement, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Code, MethodVisibilityType_Enum.User, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Code, MethodVisibilityType_Enum.User, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Code, MethodVisibilityType_Enum.User, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Statement, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Code, MethodVisibilityType_Enum.User, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.SystemVariable, ControlVisibilityType_Enum.UserDefined, "PopOver_WC", true)]
    [MethodDef("Start", MethodType_Enum.Code, MethodVisibilityType_Enum.UserNotEditable, "Start", false)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.SystemVariable, ControlVisibilityType_Enum.UserDefined, "PopOver_UC", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.EventDriven, "PopOverControls", true)]
    [ControlDef("PopOverSection", ControlType_Enum.SystemVariable, ControlVisibilityType_Enum.UserDefined, "PopOver_Section", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.EventDriven, "ModalEventProgramName", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.EventDriven, "WizardData", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.EventDriven, "ModalEventReturnValues", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.EventDriven, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.EventDriven, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.EventDriven, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.EventDriven, "GridStateKey", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.SystemVariable, ControlVisibilityType_Enum.UserDefined, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SystemVariable, ControlVisibilityType_Enum.UserDefined, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.EventDriven, "HttpRequest", false)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.SystemVariable, ControlVisibilityType_Enum.UserDefined, "LineSeparatorUserControl", true)]	
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.EventDriven, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.EventDriven, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.EventDriven, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.EventDriven, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.EventDriven, "Window", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
    {
        #region Validate

        // Gets its result by running checks in order. Layout and multirow problems only add
        // warnings and let validation go on. Wizard problems add errors and return false straight
        // away. For example, a node with a non-layout object and two wizard steps gets one
        // warning, one error and false, and the main panel check never runs.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // The responsive generator validates ResponsiveLayoutObject, and any other generator
            // validates LayoutObject, so only one of the two references is checked per call. An
            // empty reference skips all layout checks.
            KBObjectReference layoutReference = WebFormGenerator == WebFormGenerators_Enum.Responsive ? ResponsiveLayoutObject : LayoutObject;
            if (layoutReference != null)
            {
                // The reference is resolved against the instance's model. If it does not resolve
                // to an object, no layout message is produced and validation moves on.
                KBObject layoutObject = ReferenceUtil.GetByObjectReference(layoutReference, Instance.Model);
                if (layoutObject != null)
                {
                    // The IsLayout package property splits the cases. A layout object goes on to
                    // the layout type check, and any other object gets the not-a-layout warning
                    // below.
                    if (layoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
                    {
                        // The LanviRa_LayoutType property must be Responsive. Any other layout
                        // type produces a warning that names the layout object.
                        if (layoutObject.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.Responsive)
                        {
                            // Warning level only, so the method does not return here. The message
                            // is positioned at this designer node and carries a link titled with
                            // the learn-more text.
                            output.Add(new OutputError(string.Format(ObjectDesignerGenerator.WebPanelBuilderGen.Resources.WebPanelBuilderGenMessages.LAYOUT_NO_RESPONSIVE_LAYOUT_ASSOCIATED, layoutObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20802", ObjectDesignerGenerator.WebPanelBuilderGen.Resources.WebPanelBuilderGenMessages.LEARN_MORE_PERSISTENT_ERRORS)));
                        }
                    }
                    else
                    {
                        // Same warning shape as above but with the not-a-layout text. The object's
                        // name is formatted in so the user can identify which referenced object is
                        // wrong.
                        output.Add(new OutputError(string.Format(ObjectDesignerGenerator.WebPanelBuilderGen.Resources.WebPanelBuilderGenMessages.LAYOUT_OBJECT_IS_NOT_A_LAYOUT, layoutObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20802", ObjectDesignerGenerator.WebPanelBuilderGen.Resources.WebPanelBuilderGenMessages.LEARN_MORE_PERSISTENT_ERRORS)));
                    }
                }
            }

            // The deprecated multirow flag produces a warning and nothing else, so a node using it
            // can still validate as true.
            if (UseDeprecatedMultirowLogic)
            {
                // The warning link caption is a fixed literal here rather than a resource string
                // like the other messages.
                output.Add(new OutputError(ObjectDesignerGenerator.WebPanelBuilderGen.Resources.WebPanelBuilderGenMessages.DEPRECATED_MULTIROW_LOGIC_IN_USE, MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this")));
            }

            // Counts wizard nodes on the form. A count of 0 or 1 passes. A count of 2 or more adds
            // an error without a designer position and fails validation before any wizard main
            // panel check.
            if (GetWizardNodesQuantity() > 1)
            {
                output.Add(new OutputError(ObjectDesignerGenerator.WebPanelBuilderGen.Resources.WebPanelBuilderGenMessages.WIZARD_MORE_THAN_ONE_STEP_VALIDATION, MessageLevel.Error));
                return false;
            }

            // With no wizard main panel set, the node is not treated as a wizard, so the main
            // panel, references and parm rule checks are all skipped and the node is valid.
            if (WizardMainPanel == null)
                return true;

            // The parent instance is passed through an as cast. A parent that is not a WebFormNode
            // therefore reaches IsValidWizardMainPanel as null, and a false result gives the
            // no-main-panel error.
            if (!IsValidWizardMainPanel(Instance.Parent as WebFormNode))
            {
                output.Add(new OutputError(ObjectDesignerGenerator.WebPanelBuilderGen.Resources.WebPanelBuilderGenMessages.WIZARD_NO_MAIN_PANEL_ASSOCIATED, MessageLevel.Error));
                return false;
            }

            // A false result from ValidateWizardReferences ends validation as invalid. No message
            // is added at this point, so any message comes from that call using the same output.
            if (!ValidateWizardReferences(output))
                return false;

            // The parm rule restriction applies only to a panel inside a wizard. A panel that
            // merely has a valid main panel and references passes here.
            if (!IsInsideWizard())
                return true;

            // The parm rule check decides the final result, so a wizard slot is valid only if its
            // rules hold no parm rule.
            return ValidateParmRuleInsideSlot(output);
        }

        // Reports an error and returns false when the web panel's rules contain a parm rule, and
        // returns true otherwise. It expects the instance's KB object to be a web panel, since it
        // reads the Rules source through that type.
        private bool ValidateParmRuleInsideSlot(OutputMessages output)
        {
            string content = (Instance.KBObject as Jalnora.Genexus.Common.Objects.WebPanel).Rules.Source;
            // Comments are stripped with the generator's rules parser before searching. A parm
            // rule that has been commented out therefore does not fail validation.
            content = Instance.Generator.RulesParser.RemoveComments(content);
            // A parm rule found in live rule text is an error for a wizard slot. The message
            // carries the object's qualified name and a learn-more link, but no designer position.
            if (ParmRuleHelper.ContainsParmRule(content))
            {
                output.Add(new OutputError(string.Format(ObjectDesignerGenerator.WebPanelBuilderGen.Resources.WebPanelBuilderGenMessages.PARM_RULE_INVALID_HEADER, Instance.KBObject.QualifiedName.ToString()), MessageLevel.Error, new UrlPosition("http://wiki.vendor.example/servlet/wiki?21515", ObjectDesignerGenerator.WebPanelBuilderGen.Resources.WebPanelBuilderGenMessages.LEARN_MORE_PERSISTENT_ERRORS)));
                return false;
            }

            return true;
        }
        #endregion
    }
}
