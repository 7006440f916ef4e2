/*
 * Declares the WebFormNode designer root node almost entirely through class attributes. MethodDef
 * entries list the events and delegates it contributes, VariableDef entries list its variables,
 * and ControlDef entries list its named controls. NodeDefinition registers it as the "WebForm"
 * node: its icon comes from the LanviRa.Resources.Icons type, its internal name is hidden, and its
 * caption is read from the Title property. The class derives from BaseDesignerRootNode and takes
 * on the generator, command, preview, HTML form processing and pop-over contracts in its base
 * list, so code written against any of those interfaces can work with a web form node.
 */
using System;
using System.Drawing.Design;
using System.Windows;



using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Commands;
using Jalnora.Udm.Framework.Design;
using Jalnora.Udm.Framework.References;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.UI.Framework.SaveCenter;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Architecture.Language.Parser.Description;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ActivateProxy;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.AttributeComponents;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.DynamicExpressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Methods;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Section;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Section.Content;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Section.Container;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Section.Image;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Section.InnerMenu;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Section.InnerGrid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Section.Menu;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Line;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Line.Element;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Vertical;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Label;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Picture;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Styles.Floating;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.SubAppGeneratorServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Cache;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.Button;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.specificCommands.Sections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.HelpersMultiChannel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Devices;
using Jalnora.SELDAZO.ObjectDesigner.WebPanelBuilderGen.Commands.Properties.Set.StyleProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommandsWPCommand;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.Link;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.specificCommands.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Variables.YieldVariables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.Properties.Set.StyleProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef gives a logical name, an Event or Delegate kind, a visibility and a string
    // literal as its fourth argument. For every Event entry, and for ConfirmNo and ConfirmYes,
    // that literal holds single quotes inside it, such as "'U_StartPage'". Refresh, Start,
    // GlobalWizardConfirm and the two PopOver_UC entries are bare. The first five entries pass a
    // trailing false explicitly, and the rest leave that argument at the attribute's default. The
    // VariableDef and ControlDef lists below follow a similar logical name, visibility and emitted
    // name order. Three variable names embed the {InternalName} token, and the two ActivityLog
    // variables give only a logical name.
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Delegate, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Delegate, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Delegate, MethodVisibilityType_Enum.Default, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("ConfirmNo", MethodType_Enum.Delegate, MethodVisibilityType_Enum.Default, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", MethodType_Enum.Delegate, MethodVisibilityType_Enum.Default, "'ConfirmYes'")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Delegate, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Delegate, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent")]

    [VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ControlsList")]
    [VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
    [VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityList")]
    [VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityListItem")]
    [VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ControlsListItem")]
    [VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
    [VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "InCollection")]
    [VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "LineSeparatorControlsListItem")]
    [VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "GridColumn")]
    [VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "GridColumnSelectedByDefault")]
    [VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "AttributeName")]
    [VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ColumnTitle")]
    [VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "MultipleFilterItem_{InternalName}")]
    [VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ConfirmationRequired")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]



    [VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "Window", false)]
    [VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "Message", false)]
    [VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridState")]
    [VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "WizardData")]
    [VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "WizardItemIndex")]
    [VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "WizardStepCompleted")]
    [VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "WizardItemInCollection")]
    [VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ServerNowVariable")]
    [VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "GridStateFilterValue")]
    [VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ServerDateVariable")]
    [VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "ConfirmMessage")]
    [VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "TrnContext", false)]
    [VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "GridStateKey")]
    [VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "GridColumns")]
    [VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "CurrentColumn")]
    [VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "FoundColumn")]
    [VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Default, "PopOverSelectedUrl")]

    [ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "I_ButtonConfirmYes")]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "I_ButtonConfirmNo")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog_Inner")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "TableConditionalConfirm")]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Confirm_Hidden_ActionsTable")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_UC")]
    [ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_Section")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_WC")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl")]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false , CaptionProperties = "Title")]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, 
                                                    IMethodsGenerator, 
                                                    IWebFormGenerator, 
                                                    IRulesGenerator, 
                                                    IGetCommands,  
                                                    INodeGetDefaultValue, 
                                                    IAbstractWebFormGenerator, 
                                                    ISelectWebFormGenerator, //To show options when a Web Form reference is selected
                                                    INodeIsVisibleProperty,
                                                    ILanviRaPreview,
                                                    IHTMLFormProcessor, 
                                                    IDynamicVariablesGenerator,
                                                    IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
    }
}
