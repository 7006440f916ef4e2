/*
 * Supplies design-time behaviour for the root node of a web panel designer. The class attributes
 * register the node and declare the controls, variables and events it provides, while the two
 * methods answer the designer's questions about named properties. GetDefaultValue builds a default
 * from one of four sources: the part's settings, the underlying KB object, the incoming property
 * bag, or the package's customization options. IsVisibleProperty decides whether a property is
 * shown, and its layout cases depend on the WebFormGenerator value whose default GetDefaultValue
 * computes. Both methods handle a fixed set of names and throw a designer exception for any other
 * name.
 */
using System;
using System.Linq;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects.Actions;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Packages.SD.Dependencies;
using LanviRa.CustomControls.ThemeDesigner;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Partitions;
using Jalnora.SELDAZO.Common.Helpers.Partitions;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.GXplorer.Common.DependencyGraph;
using Jalnora.Packages.GX.DependencyGraph;
using SELDAZO.Packages.Editors.UI.Nodes.ObjectList;
using System.ComponentModel;
using LanviRa.Theme;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.WizardHelper;
using Jalnora.Architecture.UI.Framework;
using static Jalnora.Architecture.UI.Framework.Services.RoundTripUtils;
using static Jalnora.Architecture.UI.Framework.Services.RoundTripOptions;
using LanviRa.Packages;
using LanviRa.Packages.ToolConnections;
using LanviRa.Utils.TypesFactory;
using LanviRa.Packages.ToolConnections.BasicToolKB;
using LanviRa.Packages.Connections;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node under "WebForm", with its caption taken from the Title property. Each
	// ControlDef, VariableDef and MethodDef that follows pairs an internal key with a second name
	// string. The two names usually match but not always: the key PopOverSection maps to
	// "PopOver_Section", and ContextualHelpControlsList maps to "ControlsList". The two
	// ActivityLog variable entries give only a key.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.None, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.None, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.None, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.None, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.None, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.None, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.NotVisible, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.NotVisible, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.NotVisible, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ReadWrite, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ReadWrite, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NotVisible, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NotVisible, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NotVisible, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NotVisible, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.NotVisible, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.ReadWrite, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ReadWrite, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ReadWrite, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotVisible, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotVisible, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ReadWrite, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NotVisible, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.NotVisible, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ReadWrite, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ReadWrite, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NotVisible, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NotVisible, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.NotVisible, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NotVisible, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.NotVisible, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NotVisible, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.NotVisible, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NotVisible, "GridColumn", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NotVisible, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.NotVisible, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.NotVisible, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.NotVisible, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NotVisible, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NotVisible, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NotVisible, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NotVisible, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NotVisible, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NotVisible, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.WebControl, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.WebControl, "Refresh", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, default(MethodVisibilityType_Enum), "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, default(MethodVisibilityType_Enum), "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebControl, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebControl, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, default(MethodVisibilityType_Enum), "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
		IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{

		// Never returns false. Each handled name sets value and returns true, and any other name
		// falls through to the exception after the switch, so callers should only ask for the
		// names listed here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "LayoutObject":
					// LayoutObject and ResponsiveLayoutObject take their defaults from the
					// same-named members of the part's WebPanelDesignerSettings. Which of the two
					// the designer actually shows is decided in IsVisibleProperty.
					value = this.Part.GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
					return true;
				case "ResponsiveLayoutObject":
					value = this.Part.GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					return true;
				case "ActivityLogValue":
					// The default comes from the part's KB object through
					// ActivityLogValue.GetValue, not from the designer settings.
					value = ActivityLogValue.GetValue(this.Part.KBObject);
					return true;
				case "IncludeInMenu":
					{
						Jalnora.Genexus.Common.Objects.WebPanel webPanel = this.Part.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;
						// True only when the web panel has no rules, has no signature collection,
						// or has an empty one. For example, a panel whose rules carry one
						// signature gets false, while a panel with no rules at all gets true.
						value = (webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count() == 0);
						return true;
					}
				case "ActivityLogDefaultItems":
					// No lookup is done here; the default is simply the default value of the
					// ActivityLogDefaultItems type.
					value = default(LanviRa.Utils.ActivityLogDefaultItems);
					return true;
				case "TransactionName":
					// Copies the EntityName value from the same property bag that was passed in,
					// so the default mirrors that entry at the time of the call.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "WebFormGenerator":
					// The package context's color palette option picks the default generator:
					// ColorPalette when the option is enabled, ThemeBuilder otherwise. This choice
					// then drives which layout property IsVisibleProperty shows.
					bool colorPaletteEnabled = CustomizationOptions.GetColorPaletteEnabled(this.Part.PackageContext);
					value = colorPaletteEnabled ? WebFormGenerators_Enum.ColorPalette : WebFormGenerators_Enum.ThemeBuilder;
					return true;
			}
			// Reached only for names not handled above. The message is built from the requested
			// property name and this node's type descriptor name.
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Jalnora.SELDAZO.WebPanelBuilderGen.Constants.Constants.FailureReadingNodeProperty(propertyName, this.TypeDescriptor.Name));
		}

		// Tells the designer whether to display the named property. Like GetDefaultValue, it
		// throws for any name it does not handle.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LayoutObject":
					// The generator is read from the part's root node rather than from this
					// instance. LayoutObject and ResponsiveLayoutObject are tested with opposite
					// conditions on that same value, so exactly one is visible: ColorPalette shows
					// only ResponsiveLayoutObject, and ThemeBuilder shows only LayoutObject.
					return ((this.Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ColorPalette);
				case "ResponsiveLayoutObject":
					return ((this.Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ColorPalette);
				case "WizardMainPanel":
					// WizardMainPanel is shown only once this node has a wizard main panel
					// assigned.
					return this.WizardMainPanel != null;
				case "ActivityLogValue":
					// ActivityLogValue, ActivityLogItems and ActivityLogDefaultItems share one
					// rule: all three are visible only while the current ActivityLogValue is
					// contained in ActivityLogItems. If the value drops out of the items, all
					// three are hidden together.
					return this.ActivityLogItems.Contains(this.ActivityLogValue);
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					return this.ActivityLogItems.Contains(this.ActivityLogValue);
			}
			// Unhandled names fail the same way as in GetDefaultValue, with the message built from
			// the property name and the type descriptor name.
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Jalnora.SELDAZO.WebPanelBuilderGen.Constants.Constants.FailureReadingNodeProperty(propertyName, this.TypeDescriptor.Name));
		}
	}
}
