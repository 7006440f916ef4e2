/*
 * Validates a web form designer root node and declares, through class attributes, the controls,
 * events and variables its generated panel uses. InternalValidateData runs in a fixed order. The
 * layout and deprecated multirow checks only add errors and never end validation early. The wizard
 * checks that follow can return false, and the node's own wizard setup decides whether the slot
 * parameter check runs. ValidateParmRuleInsideSlot is that last step, reading the owning web
 * panel's parameters property and its SDTs name.
 */
using System;

using Artech.Common.Collections.Generic;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.WebFormDesigner;
using Jalnora.SELDAZO.ObjectDesigner.WebFormDesigner.BaseNodes.Tree;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using SELDAZO.Packages;
using SELDAZO.Packages.K2BCommonProperties;

using LanviRa.Utils;
using LanviRa.Utils.Constants;
using SELDAZO.Packages.Layouts.Helpers;

using LanviRa.Resources;
using LanviRa.Utils.Extensions;
using SELDAZO.Packages.PopOver;

using static Jalnora.SELDAZO.Common.Location.Positions;

using Movement = Artech.Common.Framework.Commands.Command.Movement_Enum;

using PELRETECWorkWith = Artech.Genexus.Common.WorkWiths.WorkWithDevices;
using WPUI = Artech.Genexus.Common.UI;
using K2BPosition = Artech.Common.Location.Position;
using Jalnora.SELDAZO.Common.Events;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, MethodDef and VariableDef attributes each pair a designer key with the name
    // used in the generated object. Some MethodDef entries use MethodType_Enum.NotExists, and
    // three variable names carry an {InternalName} token instead of a fixed name.
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "ContextHelpUserControl")]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmYes")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "TableConditionalConfirm")]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Confirm_Hidden_ActionsTable")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog_Inner")]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmNo")]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog")]
    [MethodDef("StartPage", MethodType_Enum.NotExists, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.NotExists, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.NotExists, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.NotExists, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardConfirm")]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'")]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "PopOver_Section")]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "PopOver_UC")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "PopOver_WC")]

    [VariableDef("Message", VariableVisibilityType_Enum.System, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.System, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.System, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.System, "GridStateFilterValue")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.System, "ServerDateVariable")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.System, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.System, "GridStateKey")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.System, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.System, "ConfirmationRequired")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.System, "LineSeparatorControlsListItem")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.System, "ControlsListItem")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.System, "ConfirmMessage")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.System, "CurrentColumn")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.System, "AttributeName")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.System, "GridColumns")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.System, "PopOverSelectedUrl")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.System, "FoundColumn")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.System, "ColumnTitle")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.System, "K2BFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.System, "MultipleFilterItem_{InternalName}")]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.System, "K2BFilterValuesSDT_{InternalName}")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.System, "GridColumnSelectedByDefault")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.System, "GridColumn")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.System, "ServerNowVariable")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.System, "WizardItemInCollection")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.System, "WizardMainSDT")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.System, "WizardData")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.System, "WizardStepCompleted")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.System, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.System, "PopOverControlsItem")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.System, "WizardItemIndex")]
    [VariableDef("ActivityLogProperties")]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
        IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        // Errors from the layout and multirow checks are written to output but do not change the
        // result. Only the wizard checks return false, so a node with a bad layout but no wizard
        // problems still returns true.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Layout Processing
            KBObjectReference layoutReference = (this.WebFormGenerator == default(WebFormGenerators_Enum)) ? ResponsiveLayoutObject : LayoutObject;

            // A missing reference skips the layout checks entirely; no error is reported for
            // having no layout.
            if (layoutReference != null)
            {
                // The referenced object is resolved in the model of this node's structure. If it
                // no longer exists, Get's result is null and the checks are skipped.
                KBObject layout = KBObject.Get(GetStructure().Model, layoutReference);
                // The two checks are exclusive: a layout that fails IsLayout is reported once and
                // its layout type is never read.
                if (layout != null)
                {
                    // The cast to PropertiesObject is what lets the IsLayout flag and the
                    // LanviRa_LayoutType property be read from a plain KBObject.
                    if (!((PropertiesObject)layout).GetPropertyValue<bool>(PropertiesConstants.IsLayout))
                    {
                        // The message embeds the layout's name and is anchored to this node
                        // through FormDesignerPosition, with a UrlPosition attached for more
                        // information.
                        output.AddError(new OutputError(String.Format(Resources.Object_NotINCollection, layout.Name),
                            MessageLevel.Error,
                            new FormDesignerPosition(this),
                            new UrlPosition("http://docs.example/wiki/servlet/hwikibypageid?20802", Resources.FollowLinkForMoreInformation)));
                    }
                    else if (((PropertiesObject)layout).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Master)
                    {
                        // Reached only when the object is a layout whose LanviRa_LayoutType is
                        // anything other than Master; Master layouts pass with no message.
                        output.AddError(new OutputError(String.Format(Resources.LayoutNotEditable, layout.Name),
                            MessageLevel.Error,
                            new FormDesignerPosition(this),
                            new UrlPosition("http://docs.example/wiki/servlet/hwikibypageid?20802", Resources.FollowLinkForMoreInformation)));
                    }
                }
            }

            // This error is added independently of the layout results, so one validation run can
            // report both a layout error and this one.
            if (UseDeprecatedMultirowLogic)
            {
                output.AddError(new OutputError(Resources.WebPanelMultirowNotSupported,
                    MessageLevel.Error,
                    new FormDesignerPosition(this),
                    new UrlPosition("http://docs.example/wiki/servlet/hwikibypageid?21032", "Follow the link to see how to do this")));
            }

            // With more than one wizard node the remaining wizard checks cannot be applied, so
            // validation stops here with a warning and a false result. Exactly one, or none,
            // continues.
            if (GetWizardNodesQuantity() > 1)
            {
                output.AddError(new OutputError(Resources.WizardNotInCollection, MessageLevel.Warning));
                // Returning here means the parent rule, references and parameter checks below are
                // not run for this node.
                return false;
            }

            // A node with no wizard main panel has nothing further to validate and passes,
            // whatever the layout checks reported above.
            if (WizardMainPanel == null)
                return true;

            // The parent's rule must resolve to a WebFormNode; a null rule result and a node of
            // another type both give null through the as cast.
            WebFormNode parentWebForm = WebFormRule.GetRuleWebFormNode(this.Parent) as WebFormNode;
            // Without that parent web form the wizard block is reported as lacking its closing
            // rule, and the reference checks are skipped.
            if (parentWebForm == null)
            {
                output.AddError(new OutputError(Resources.ErrorWizardBlock_NoClosingWizardRule, MessageLevel.Warning));
                return false;
            }

            // ValidateWizardReferences reports its own messages to output, so this line only
            // passes its failure on.
            if (!ValidateWizardReferences(output))
                return false;

            // Nodes that are not inside a wizard pass at this point. Only nodes inside one also
            // need the parameter check on their owning panel.
            return (!IsInsideWizard()) ? true : ValidateParmRuleInsideSlot(output);
        }

        // Returns false and adds a warning when the owning web panel's combined parameter text
        // contains a parm( keyword. The warning names the panel's type descriptor.
        private bool ValidateParmRuleInsideSlot(OutputMessages output)
        {

            // The owning object is taken from this node's structure and read as a WebPanel.
            WebPanel parentWP = this.GetStructure().Object as WebPanel;
            // Reads the panel's Parameters property as a string; this is the text searched below.
            string parentParameters = parentWP.GetPropertyValueString(PropertiesConstants.Parameters);
            // The SDTs name is joined to the parameter text with a semicolon separator. The search
            // below therefore covers both parts in one string.
            parentParameters = parentParameters.ConcatWithSeparator(parentWP.SDTs.GetName(), ";");

            // BasicParser searches the combined text for the parm( keyword, with ; passed as the
            // second keyword set. A non-null position is treated as a match. For example, if the
            // combined text contains parm( anywhere, the warning below is raised.
            int? parmRulePos = (new BasicParser(parentParameters)).SearchNextKeywords(new string[] { "parm(" }, new string[] { ";" });

            // The warning carries a wiki UrlPosition but no FormDesignerPosition, unlike the
            // layout errors above.
            if (parmRulePos != null)
            {
                output.AddError(new OutputError(string.Format(Resources.Panel_OpenWizardRuleNeeded, parentWP.TypeDescriptor.Name),
                    MessageLevel.Warning, new Jalnora.Common.Location.UrlPosition("http://docs.example/wiki/servlet/wiki?21515", Resources.FollowLinkForMoreInformation)));

                return false;
            }

            // No parm( keyword was found in the combined text, so the check passes.
            return true;
        }

    }
}
