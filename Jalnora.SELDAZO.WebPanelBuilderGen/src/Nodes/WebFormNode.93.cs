/*
 * Validates a form designer root node when its data is checked, and decides whether deprecated
 * multirow logic should be generated. InternalValidateData runs its checks in a fixed order: the
 * layout reference first, then the deprecated-logic flag, the count of wizard nodes, and finally
 * the wizard main panel chain. The wizard main panel chain is handled by ValidateWizardReferences
 * and ValidateParmRuleInsideSlot. Warnings are added to the shared output and validation carries
 * on. Errors end it at once with false, so later checks add no messages once an earlier one fails.
 * The main panel is read through its form designer part so that its own WebFormNode and wizard
 * main node can be inspected.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Actions;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Delegates;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.DistributedFunctions;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Placeholders;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.RenderingServices;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Core.Anywhere;
using Artech.Core.UI;
using Jalnora.SELDAZO.Bufferring.UDParser;
using Jalnora.SELDAZO.Bufferring.UDParser.Configurations;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.FunctionComposer;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Reorganizer;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Mappings;
using Jalnora.SELDAZO.WebPanelBuilderGen.DOMNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutTemplates.Odata;
using SELDAZO.Library.Common.UDParser;
using SELDAZO.Packages.Editors.UI.Forms;
using SELDAZO.Packages.SELDAZOCommonProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes register the node under the "WebForm" name with "Title" as its caption
    // property. They also declare the containers, variables and methods this node offers to the
    // generator. Several variable names carry the {InternalName} token, while the other names are
    // fixed strings that are the same for every instance.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, "TableConditionalConfirm", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, @"Section_CondConf_Dialog", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, @"Section_CondConf_Dialog_Inner", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, "I_ButtonConfirmYes", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, "I_ButtonConfirmNo", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, "Confirm_Hidden_ActionsTable", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Dynamic, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Dynamic, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Dynamic, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Dynamic, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Dynamic, "ConfirmationSubId", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Dynamic, "ActivityList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Dynamic, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Dynamic, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("StartPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.User, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Dynamic, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("RefreshPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.User, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Dynamic, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Refresh", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Internal, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Invisible, "Refresh", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OpenPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.User, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Dynamic, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Start", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Internal, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Invisible, "Start", false)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "AttributeName", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "FoundColumn", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, "Table_LineSeparator_ContextHelp_Container", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, "ContextHelpUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, "LineSeparatorUserControl", true)]

    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Internal, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Static, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Internal, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Static, "'ConfirmYes'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Internal, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Static, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.User, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Dynamic, "'U_WizardConfirm'", true)]

    public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview,
        Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator
    {
        #region Overrides

        // Returns false only on an error. Warnings are added to output and leave the result true.
        // A form with no wizard main panel passes once the layout, deprecated-flag and
        // wizard-count checks are done. A form with a main panel must also be a wizard step, pass
        // the reference checks and, if inside a wizard, have no parm rule in the wizard layout.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // The layout reference follows the generator. Responsive reads ResponsiveLayoutObject,
            // and every other generator value reads LayoutObject, so only one of the two is ever
            // checked.
            KBObjectReference layoutObject = null;
            if (this.WebFormGenerator == WebFormGenerators_Enum.Responsive)
                layoutObject = this.ResponsiveLayoutObject;
            else
                layoutObject = this.LayoutObject;

            // With no layout reference the whole layout check is skipped and no message is added.
            // A missing layout is not treated as a problem here.
            if (layoutObject != null)
            {
                // A reference that does not resolve in the current model gives null, and in that
                // case the layout checks are skipped silently as well.
                KBObject layout = layoutObject.GetTarget(this.KBModel);
                if (layout != null)
                {
                    // The two warnings exclude each other. Only an object confirmed as a layout is
                    // then tested for the Wizard layout type, so a non-layout object gets one
                    // warning, not two. Neither warning changes the return value.
                    if (!layout.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
                    {
                        // The referenced object is not a layout
                        output.Add(new OutputError(string.Format(Jalnora.SELDAZO.Common.Properties.Resources.IsNotLayoutPanel, layout.Name), MessageLevel.Warning, new IPosition[]
                        {
                            new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this), 
                            new Jalnora.Common.Location.UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Jalnora.SELDAZO.Common.Properties.Resources.MoreInformation)}));
                    }
                    else if (layout.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
                    {
                        // Is not wizard layout
                        output.Add(new OutputError(string.Format(Jalnora.SELDAZO.Common.Properties.Resources.IsNotWizardLayoutPanel, layout.Name), MessageLevel.Warning, new IPosition[]
                            {
                                new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this), 
                                new Jalnora.Common.Location.UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Jalnora.SELDAZO.Common.Properties.Resources.MoreInformation)}));
                    }
                }
            }

            // Setting the deprecated multirow flag only adds a warning. Validation continues
            // whatever its value.
            if (this.UseDeprecatedMultirowLogic)
            {
                output.Add(new OutputError(Jalnora.SELDAZO.Common.Properties.Resources.DeprecatedMultirowLogic, MessageLevel.Warning, new IPosition[]
                {
                    new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this),
                    new Jalnora.Common.Location.UrlPosition("http://wiki.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this")}));
            }

            // Zero or one wizard node passes. For example, two wizard nodes give the
            // TooManyLayoutNodesPanel error and return false before any wizard main panel check
            // runs.
            if (this.GetWizardNodesQuantity() > 1)
            {
                // There is more than one wizard node in form
                output.Add(new OutputError(Jalnora.SELDAZO.Common.Properties.Resources.TooManyLayoutNodesPanel, MessageLevel.Error));
                return false;
            }

            // Everything below applies only to forms that name a wizard main panel. Without one,
            // the form is valid once the checks above have run.
            if (this.WizardMainPanel == null)
                return true;

            // The check is made on the root of the part this node belongs to, cast to WebFormNode,
            // not on this node directly. Failing it adds an error and stops validation.
            if (!WizardHelper.IsWizardStep(this.Part.Root as WebFormNode))
            {
                output.Add(new OutputError(Jalnora.SELDAZO.Common.Properties.Resources.CannotBeInsideAnotherWizard, MessageLevel.Error));
                return false;
            }

            // Reference errors stop validation here, so the parm rule check below runs only when
            // the main panel chain has been accepted.
            if (!this.ValidateWizardReferences(output))
                return false;

            // Only forms that report being inside a wizard get the parm rule check, and its result
            // becomes the overall result. Other forms with a valid main panel return true.
            if (this.IsInsideWizard())
                return this.ValidateParmRuleInsideSlot(output);

            return true;
        }
        #endregion

        // Reads the text returned by SearchParmInsideWizardPanelLayout and scans it from offset 0
        // for a block that starts with "parm(" and ends with ";". For example, text containing
        // "parm(in:&Id);" yields a block, so an error naming the parent object is added and false
        // is returned. Text with no such block returns true and adds nothing.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ValidateParmRuleInsideSlot(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            string parms = SearchParmInsideWizardPanelLayout();
            BasicParser parser = new BasicParser(parms);
            // A non-null result means a matching block was found. Only its presence matters, not
            // its content.
            if (parser.SearchBlockOfCode(new string[] { "parm(" }, new string[] { ";" }, 0, true) != null)
            {
                // Parm rule detected in the wizard layout part
                output.Add(new OutputError(string.Format(Jalnora.SELDAZO.Common.Properties.Resources.ParmCannotBeDeclaredInWizardLayout, this.ParentKBName), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new Jalnora.Common.Location.UrlPosition("http://wiki.example/servlet/wiki?21515", Jalnora.SELDAZO.Common.Properties.Resources.MoreInformation) }));
                return false;
            }

            return true;
        }

        // Walks the chain from the WizardMainPanel reference down to the main panel's wizard main
        // node. Each missing link adds errors and returns false. A main panel whose designer root
        // is not a WebFormNode ends the walk early with true. If the main node exists but does not
        // list this panel, only warnings are added and the result stays true.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ValidateWizardReferences(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // WizardMainPanel may not resolve to a WebPanel in the current model; the caller only
            // guarantees the reference itself is not null.
            Jalnora.Genexus.Common.Objects.WebPanel wizardMainHtmlPanel = this.WizardMainPanel.GetTarget(this.KBModel) as Jalnora.Genexus.Common.Objects.WebPanel;
            // Null covers both a reference that does not resolve and a target that is not a
            // WebPanel. Both give one error positioned on the WizardMainPanel property.
            if (wizardMainHtmlPanel == null)
            {
                output.Add(new OutputError(string.Format(Jalnora.SELDAZO.Common.Properties.Resources.WizardMainPanelNotLayoutNode, this.ParentKBName, "WizardMainPanel"), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this, "WizardMainPanel") }));
                return false;
            }

            var wizardMainPanelFormDesignerPart = wizardMainHtmlPanel.Parts.Get<FormDesignerPart>();
            // A WebPanel without a form designer part, or with a part that has no root, gets two
            // errors. One says the panel is not a layout node; the other says it does not refer
            // back to this object.
            if (wizardMainPanelFormDesignerPart == null || wizardMainPanelFormDesignerPart.Root == null)
            {
                output.Add(new OutputError(string.Format(Jalnora.SELDAZO.Common.Properties.Resources.WizardMainPanelNotLayoutNode, this.ParentKBName, wizardMainHtmlPanel.Name), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(string.Format(Jalnora.SELDAZO.Common.Properties.Resources.WizardMainPanelNotReferenceToThis, wizardMainHtmlPanel.Name, "WizardMainPanel", this.ParentKBName), MessageLevel.Error));
                return false;
            }

            // A designer root of another node type passes without further checks. The wizard main
            // node and related-panel tests below apply only to WebFormNode roots.
            if (!(wizardMainPanelFormDesignerPart.Root is WebFormNode))
                return true;

            WebFormNode wizardMainWebForm = wizardMainPanelFormDesignerPart.Root as WebFormNode;
            // Having no wizard main node is an error pair like the one above, but with the
            // WizardMainPanelNotWizardMain message.
            if (wizardMainWebForm.GetWizardMainNode() == null)
            {
                output.Add(new OutputError(string.Format(Jalnora.SELDAZO.Common.Properties.Resources.WizardMainPanelNotWizardMain, this.ParentKBName, wizardMainHtmlPanel.Name), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(string.Format(Jalnora.SELDAZO.Common.Properties.Resources.WizardMainPanelNotReferenceToThis, wizardMainHtmlPanel.Name, "WizardMainPanel", this.ParentKBName), MessageLevel.Error));
                return false;
            }

            // GetWizardMainNode is called a second time here. The explicit cast expects the
            // returned node to be a WizardMainNode.
            WizardMainNode wizardMainNode = (WizardMainNode)wizardMainWebForm.GetWizardMainNode();
            // ParentKBObject is converted with as, so an object that is not a WebPanel is looked
            // up as null. A panel missing from the related list adds the same pair of messages as
            // above, but as warnings, and falls through to true.
            if (!wizardMainNode.GetWizardRelatedPanels().Contains(this.ParentKBObject as Jalnora.Genexus.Common.Objects.WebPanel))
            {
                output.Add(new OutputError(string.Format(Jalnora.SELDAZO.Common.Properties.Resources.WizardMainPanelNotWizardMain, this.ParentKBName, wizardMainHtmlPanel.Name), MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(string.Format(Jalnora.SELDAZO.Common.Properties.Resources.WizardMainPanelNotReferenceToThis, wizardMainHtmlPanel.Name, "WizardMainPanel", this.ParentKBName), MessageLevel.Warning));
            }

            return true;
        }

        // Returns true when the deprecated flag is set or when HasSmoothUX is false. For example,
        // flag false with HasSmoothUX true gives false, and flag false with HasSmoothUX false
        // gives true. Only the flag case produces the warning in InternalValidateData.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ShouldGenerateDeprecatedMultirowLogic()
        {
            return UseDeprecatedMultirowLogic || !HasSmoothUX();
        }
    }
}
