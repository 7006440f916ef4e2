/*
 * Supplies the default values and the visibility of the design-time properties of a web form
 * designer node, as one part of a partial class. The attributes above the class declare by name
 * the controls, methods and variables that the node contributes. GetDefaultValue and
 * IsVisibleProperty each switch on a property name and read the current web panel, its rules, the
 * designer settings of the part or the target language component. Some visibility rules depend on
 * values that GetDefaultValue produces; for example, the generator chosen for the language decides
 * which layout property is shown. Both methods throw WebPanelDesignerException for any name they
 * do not handle, so a new property must be added to both switches.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using K2BIL=LanviRa.Utils;
using WBTemplateHelper=LanviRa.Utils.WebBlocks;
using iGXssTableCell=LanviRa.Utils.WebTables.iGXssTableCell;
using iGlobalGridWidth=LanviRa.Utils.Layout.iGlobalGridWidth;
using GXForm = Resources.Strings.GXForm;
using LanviRa.Utils;
using LanviRa.Utils.Layout;
using LanviRa.Utils.WebBlocks;
using LanviRa.Utils.WebTables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.WebForm;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebTableControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebDataControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Serialization;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Layouts;
using Jalnora.SELDAZO.WebPanelBuilderGen.SuggestedVariables.BCVariables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers.VariableFixer;
using SELDAZO.Packages.Editors.UI.Package.Dialogs;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.WebTables;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.UserControls;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.WBColorPalette;
using Jalnora.SELDAZO.WebPanelBuilderGen.FilterControlType.NameValue;
using Jalnora.SELDAZO.WebPanelBuilderGen.FilterControlType.ColumnName;
using Jalnora.SELDAZO.WebPanelBuilderGen.FilterControlType.Interface;
using Jalnora.SELDAZO.WebPanelBuilderGen.FilterControlType.Behavior;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Nodes
	// Registers the node under the name "WebForm" and takes its icon from the LanviRa resources.
	// The node's caption comes from its Title property, and its internal name is hidden. The
	// ControlDef, MethodDef and VariableDef attributes that follow list named members, each with a
	// type or visibility and the name it is generated under; a few variable names embed the
	// {InternalName} token.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	#region ControlDefs
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes")]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo")]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl")]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl")]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog")]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "PopOver_Section")]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner")]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable")]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableConditionalConfirm")]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_UC")]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Private, "PopOver_WC")]
	#endregion
	#region MethodDefs
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Pro, "'U_RefreshPage'", false)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Pro, "'U_OpenPage'", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Pro, "'U_StartPage'", false)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.PopOverComponent, "PopOver_UC.ActivateComponent")]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.PopOverComponent, "PopOver_UC.ClearComponent")]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Pro, "'U_WizardConfirm'")] 
	#endregion
	#region VariableDefs
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Public, "GridState")]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
	[MethodDefAttribute("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.PopOverComponent, "Start", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.PopOverComponent, "Refresh", false)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
	//PopOverSource
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")] 
	//Logging Module
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	#endregion
	public partial class WebFormNode : BaseDesignerRootNode 
		, IVariablesGenerator
		,	IMethodsGenerator
		,	IWebFormGenerator
		,	IRulesGenerator
		,	Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
		, INodeGetDefaultValue
		, IAbstractWebFormGenerator 
		, ISelectWebFormGenerator
		, INodeIsVisibleProperty
		, ILanviRaPreview
		, IHTMLFormProcessor
		, IDynamicVariablesGenerator
		, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator
		, Jalnora.SELDAZO.Common.IForm
	{	
        // Reports a default for each property the node handles. It never returns false, because
        // any name not listed below throws instead of falling through.
        [MethodImpl(MethodImplOptions.NoInlining)] 
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "IncludeInMenu" :
					// Assumes the part's KBObject is a WebPanel from the Jalnora namespace,
					// because webPanel is dereferenced right after the `as` cast.
					Jalnora.Genexus.Common.Objects.WebPanel webPanel = this.Part.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

					// Defaults to true when the panel has no rules part, no signatures, or an
					// empty signature list, meaning it takes no parameters. For example, zero
					// signatures gives true, and one signature gives false.
					value = (webPanel.Rules == null || ((Jalnora.Genexus.Common.Parts.RulesPart)webPanel.Rules).Signatures == null || ((Jalnora.Genexus.Common.Parts.RulesPart)webPanel.Rules).Signatures.Count == 0);
					break;

				case "TransactionName" :
					// Copies the default from the EntityName property in the same property bag, so
					// the two start out equal.
					value = properties.GetPropertyValue<string>("EntityName");
					break;

                case "ResponsiveLayoutObject":
							// Reads the value from the WebPanelDesignerSettings of the part, which
							// must be a FormDesignerPart for the cast to succeed.
							value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
                    break;
                case "LayoutObject":
							// Uses the same settings source as ResponsiveLayoutObject, which keeps
							// the two layout defaults consistent with one another.
							value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
                    break;

				case "WebFormGenerator":
					// Picks the generator from the model's language component: the C# package
					// gives SplitHTML, and any other language gives StructuredHTML.
					// IsVisibleProperty uses this result to decide which of the two layout
					// properties is shown.
					bool isCSharp = DefaultComponents.GetLanguageComponent(this.ObjectModel) is CS.csharpPackage;
					value = isCSharp ? WebFormGenerators_Enum.SplitHTML : WebFormGenerators_Enum.StructuredHTML;
					break;

				case "ActivityLogValue":
					// Looks up the "ActivityLogValue" variable through TryGetVariable, passing
					// PopulateActivityLogVariables as the fallback. The result is cast to
					// Property<ActivityLogValue>, and its value is read against the KB object
					// viewed as a property bag.
					value = ((LanviRa.Utils.Property<LanviRa.Utils.ActivityLogValue>)this.TryGetVariable("ActivityLogValue", PopulateActivityLogVariables)).GetValue((IPropertyBag)this.Part.KBObject);
					break;

				case "ActivityLogDefaultItems":
					// Defaults to NoAttribute, a fixed value that does not depend on the object.
					value = K2BIL.ActivityLogDefaultItems.NoAttribute;
					break;
				default:
					// Fails on any unhandled name and reports both the property name and this
					// node's Name.
					throw new WebPanelDesignerException (WarningMessages.WebFormNode_Property_not_valid.Arguments(propertyName,Name));
			}
			return true;
		}

        // Decides whether the designer shows a property. Visibility is computed from this node's
        // own members, not from the bag that is passed in.
        [MethodImpl(MethodImplOptions.NoInlining)] 
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
                case "ResponsiveLayoutObject":
					// Visibility is read from this node's own WebFormGenerator.
					// The two layout cases are exact complements, so exactly one layout
					// property is ever visible.
					return this.WebFormGenerator == WebFormGenerators_Enum.SplitHTML;
                case "LayoutObject":
                    // Shows LayoutObject for the StructuredHTML generator, which is the non-C#
                    // default chosen in GetDefaultValue.
                    return this.WebFormGenerator != WebFormGenerators_Enum.SplitHTML;
				case "ActivityLogItems":
					// Shows the activity log item list only after an activity log value has been
					// set.
					return ActivityLogValue != null;

				case "ActivityLogDefaultItems":
					// Follows the same rule as ActivityLogItems, so the default items and the item
					// list appear and disappear together.
					return ActivityLogValue != null;

				case "WizardMainPanel":
					// Shows WizardMainPanel only while it is unset; once it has a value, the
					// property is hidden.
					return (WizardMainPanel == null);

				case "ActivityLogValue":
					// Delegates to HasActivityLogValue with the part, so this rule can differ from
					// the null checks on ActivityLogValue above it.
					return HasActivityLogValue(this.Part);

				default:
					// Throws for unknown names, just as GetDefaultValue does, so the caller is
					// expected to ask only about the properties listed here.
					throw new WebPanelDesignerException (WarningMessages.WebFormNode_Property_not_valid.Arguments(propertyName,Name));
			}
		}
	}
	#endregion
}
