/*
 * Supplies the designer defaults and property visibility for the web form root node, while the
 * class attributes declare the controls, events and variables that the node's generation works
 * with. GetDefaultValue computes a default from the node's Part, its KB object or the property
 * bag, depending on the property name. IsVisibleProperty decides whether a property is shown from
 * this node's own state or from the form generator chosen on the node two levels up. Each switch
 * handles a fixed set of property names and throws WebPanelDesignerException for any other name,
 * so a new property must be added to both switches.
 */
using System;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Properties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Source;
using Jalnora.SELDAZO.WebPanelBuilderGen.Source.Markup;
using Jalnora.SELDAZO.WebPanelBuilderGen.Source.Sets;
using Jalnora.SELDAZO.WebPanelBuilderGen.Source.Style;
using Jalnora.SELDAZO.WebPanelBuilderGen.Source.Markup.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.SourceUpdaterObjsGen;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Connector = Jalnora.SELDAZO.WebPanelBuilderGen.Source.Markup.Connector;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Properties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WizardDesigner;
using Convertors = Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Properties.Convertors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node under the name held in GUID_NODE_NAME, with its caption taken from the
    // Title property; the ControlDef, MethodDef and VariableDef attributes that follow pair a key
    // with the name given as their fourth argument, or the only argument where just one is given.
    [NodeDefinition(WebFormNode.GUID_NODE_NAME, false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "PopOver_WC", true)]
    [ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Protected, "I_ButtonConfirmNo", true)]

    [MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.FromTemplate, MethodVisibilityType_Enum.EventProtected, "'U_WizardConfirm'", true)]
    [MethodDef("StartPage", MethodType_Enum.FromTemplate, MethodVisibilityType_Enum.EventProtected, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.FromTemplate, MethodVisibilityType_Enum.EventProtected, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.FromTemplate, MethodVisibilityType_Enum.EventProtected, "'U_OpenPage'", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]

    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        // Writes the default for the named property into value and returns true; every handled
        // case returns true, either directly or through the shared return at the end, so false is
        // never returned and an unknown name throws instead.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Each case casts Part, or reads its KBObject, to the type it needs, so the cases rely
            // on Part actually being a WebForm, FormDesignerPart or WebPanelWinForm.
            switch (propertyName)
            {
                case "ActivityLogValue":
                    // The default is derived from the Guid of the part, turned into a string and
                    // passed to the encrypting helper, so it follows the identity of this form.
                    value = PasswordDefaultValueHelper.ActivityLogEncrypt(((WebForm)Part).Guid.ToString());
                    return true;
                case "ActivityLogDefaultItems":
                    // Uses the type's default value, the zero value for a value type or null for a
                    // reference type.
                    value = default(ActivityLogDefaultItems);
                    return true;
                case "LayoutObject":
                    // Reads the layout object from the WebPanelDesignerSettings stored on the
                    // part.
                    value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
                    break;
                case "IncludeInMenu":
                {
                    // A KB object that is not a WebPanel yields null here, and the test below then
                    // treats it as having no signatures.
                    WebPanel wp = Part.KBObject as WebPanel;
                    // True when there is no WebPanel, when Rules or Signatures is null, the
                    // null-conditional turning a null Rules into a null test, or when the list is
                    // empty; for example, a web panel with one signature gives false.
                    value = (wp == null || wp.Rules?.Signatures == null || wp.Rules.Signatures.Count == 0);
                }
                break;
                case "TransactionName":
                    // Copies the EntityName value from the same property bag, so the default
                    // transaction follows the entity name.
                    value = properties.GetPropertyValue<string>("EntityName");
                    break;
                case "WebFormGenerator":
                    bool useThemeClass = ((WebPanelWinForm)Part).UseThemeClass;
                    // A part using the theme class gets the container generator and any other gets
                    // the table generator; IsVisibleProperty on child nodes reads this choice when
                    // showing the layout properties.
                    value = useThemeClass ? WebFormGenerators_Enum.HtmlContainer : WebFormGenerators_Enum.HtmlTable;
                    break;
                case "ResponsiveLayoutObject":
                    // Takes the grid responsive properties from the same settings object that
                    // LayoutObject reads, used when the container generator is chosen.
                    value = ((FormDesignerPart)Part).GetSettingsProperties<
                        WebPanelDesignerSettings
                        >().GridResponsiveProperties;
                    break;
                default:
                    // The message includes both the property name and the runtime type name, so
                    // the failing node type can be seen.
                    throw new WebPanelDesignerException(ResHelper.GetString(ResHelper.Strings.EXCEP_PROPERTY_NOT_SUPPORTED, propertyName, GetType().Name));
            }
            // Common exit for the cases that end in break.
            return true;
        }
        // Returns whether the designer shows the named property; unknown names throw just as in
        // GetDefaultValue.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The flag is read once, and all three ActivityLog properties use it.
            bool designerGeneratedItf = designerGeneratedItfGenerator;
            switch (propertyName)
            {
                case "LayoutObject":
                    // LayoutObject and ResponsiveLayoutObject depend on the grandparent's
                    // generator and never show together: the first shows for a non-container
                    // generator, the second only for HtmlContainer.
                    WebFormNode layoutNode = Parent.Parent as WebFormNode;
                    // If the grandparent is not a WebFormNode, this property and
                    // ResponsiveLayoutObject are both hidden.
                    return layoutNode != null && layoutNode.WebFormGenerator != WebFormGenerators_Enum.HtmlContainer;
                case "ResponsiveLayoutObject":
                    WebFormNode wfn = Parent.Parent as WebFormNode;
                    return wfn != null && wfn.WebFormGenerator == WebFormGenerators_Enum.HtmlContainer;
                case "WizardMainPanel":
                    // The property stays visible only while no wizard main panel is set; once one
                    // is assigned it is hidden.
                    return WizardMainPanel == null;
                case "ActivityLogValue":
                    // ActivityLogValue, ActivityLogDefaultItems and ActivityLogItems are shown or
                    // hidden together by the same flag.
                    return designerGeneratedItf;
                case "ActivityLogDefaultItems":
                    return designerGeneratedItf;
                case "ActivityLogItems":
                    return designerGeneratedItf;
                default:
                    // Any name not listed above throws, so a property asked about here must have
                    // its own case.
                    throw new WebPanelDesignerException(ResHelper.GetString(ResHelper.Strings.EXCEP_PROPERTY_NOT_SUPPORTED, propertyName, GetType().Name));
            }
        }
        // The node name used in the NodeDefinition attribute above; changing it changes the name
        // the node is registered under.
        public const string GUID_NODE_NAME = "WebForm";
    }
}
