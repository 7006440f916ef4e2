/*
 * Defines the web panel's root designer node. Class attributes declare the variables, controls and
 * events that the node contributes. Four activity-log properties are kept in the node's property
 * bag. GetDefaultValue supplies defaults for a fixed set of property names. Those defaults are
 * read from the edited object's rules, the web panel designer settings, the object's own
 * activity-log property, or the kind of knowledge base. Any other property name makes
 * GetDefaultValue throw.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Primitives;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.TextLines;
using Jalnora.Common.Packaging;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeParser;
using Jalnora.SELDAZO.WebPanelBuilderGen.Images;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebComponents.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebComponents;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Managers.Services;
using Jalnora.SELDAZO.Common.Platform;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelMaster;
using Jalnora.SELDAZO.Common.Platform.HTML;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelReference;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Combo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Navigation;
using LanviRa.Utils;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Support;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Themes;
using System.Runtime.CompilerServices;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDefAttribute pairs a node-side name with a visibility
	// and a second name string. A few short VariableDef forms give only the name, for example
	// Session, OutFile, HttpRequest, Guid and the two ActivityLogProperty entries. Three variable
	// names contain the {InternalName} token in their second string, unlike the rest. The
	// MethodDefAttribute entries mix MethodType_Enum.Event handlers (Start, Refresh, dialog and
	// modal callbacks) with MethodType_Enum.Print entries such as 'U_OpenPage'.
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Instantiated, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Instantiated, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Instantiated, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Instantiated, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Instantiated, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Instantiated, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Instantiated, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Instantiated, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Instantiated, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "K2BT_ModalWindow.OnClose", true)]
	[MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Start", false)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Print, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Refresh", false)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("HttpRequest")]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Print, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Print, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Print, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("Guid")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	public class WebFormNode: BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, ObjectDesigner.Interop.IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, IForm
	{
        // Activity-log switch for the node. It is stored under the key "ActivityLogValue" through
        // the base class's generic property accessors. Two other activity-log properties name it
        // in their visible resolver. GetDefaultValue answers this name by reading the same
        // property from the edited object, so the node starts out matching the object's setting.
        [NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
	    [Description("Activity log")]
        [Category("SELDAZO Activity Log")]
        [BaseDesignerNodeDefaultValueResolver("")]
		public LanviRa.Utils.ActivityLogValue ActivityLogValue
		{
            // NoInlining keeps the JIT from inlining this accessor, so each accessor here stays a
            // separate method at run time; the same option is applied to every accessor and to
            // GetDefaultValue.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<LanviRa.Utils.ActivityLogValue>("ActivityLogValue"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ActivityLogValue", value); }
		}
		// Visibility is resolved against ActivityLogValue, tying this property's display to the
		// switch above. Its default comes from the "ActivityLogDefaultItems" case in
		// GetDefaultValue.
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
		[System.ComponentModel.Category("SELDAZO Activity Log")]
        [Description("Activity log default items")]
		public LanviRa.Utils.ActivityLogDefaultItems ActivityLogDefaultItems
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<LanviRa.Utils.ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ActivityLogDefaultItems", value); }
		}
		// The items collection is also shown according to ActivityLogValue. Unlike the two
		// properties above, it declares no default value resolver, so GetDefaultValue has no case
		// for "ActivityLogItems" and would throw if asked for it.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log items")]
		public LanviRa.Utils.ActivityLogItemsCollection ActivityLogItems
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<LanviRa.Utils.ActivityLogItemsCollection>("ActivityLogItems"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ActivityLogItems", value); }
		}
		// Unlike the other activity-log properties, this one is described by a separate definition
		// type, WebFormNodeActivityLogClassProperty. It reads and writes through the matching
		// typed entry in PropertiesDefinition rather than through the string-keyed accessors.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
			{
				// The definition entry is cast to Property<string> and asked for its value from
				// this node's Properties bag. If that entry is not a Property<string>, the cast
				// throws InvalidCastException in both the getter and the setter.
				return ((LanviRa.Utils.Property<string>)PropertiesDefinition.ActivityLogClass).GetValue(Properties);
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
			{
				((LanviRa.Utils.Property<string>)PropertiesDefinition.ActivityLogClass).SetValue(Properties, value);
			}
		}
		// Implements INodeGetDefaultValue by matching propertyName against exact, case-sensitive
		// strings. It returns true with value set for each listed name. It never returns false: an
		// unlisted name ends in the exception at the bottom. Every case except
		// ActivityLogDefaultItems reaches the edited object or the designer settings through the
		// designer part cast to FormDesignerPart, so that cast must succeed for those names.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Seven names are handled: IncludeInMenu, SetMasterPage, LayoutObject,
			// ActivityLogValue, WebFormGenerator, ResponsiveLayoutObject and
			// ActivityLogDefaultItems.
			switch (propertyName)
			{
				case "IncludeInMenu":
					// The designer part's object is taken as a WebPanel through an as-cast; the
					// next line dereferences it without a null check.
					WebPanel webPanel = ((FormDesignerPart)this.DesignerPart).KBObject as WebPanel;
					// Defaults to true only when the panel has no rules part, the part has no
					// signature list, or that list is empty. For example, a panel whose rules
					// define one signature gives Count == 1 and so false. The || chain
					// short-circuits left to right, so Signatures is never read on a missing rules
					// part. Count is never read on a null list.
					value = webPanel.Parts.Get<RulesPart>() == null || webPanel.Parts.Get<RulesPart>().Signatures == null || webPanel.Parts.Get<RulesPart>().Signatures.Count == 0;
					return true;
				case "SetMasterPage":
					// SetMasterPage, LayoutObject and ResponsiveLayoutObject all copy the matching
					// field of the WebPanelDesignerSettings returned for the designer part, so new
					// nodes follow those settings.
					value = ((FormDesignerPart)this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SetMasterPage;
					return true;
				case "LayoutObject":
					value = ((FormDesignerPart)this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
					return true;
				case "ActivityLogValue":
					// The edited object is cast to IPropertyBag and the typed ActivityLogValue
					// definition reads from it. The node's default therefore mirrors the object's
					// own setting rather than a fixed constant.
					value = ((LanviRa.Utils.Property<LanviRa.Utils.ActivityLogValue>)PropertiesDefinition.ActivityLogValue).GetValue((IPropertyBag)((FormDesignerPart)this.DesignerPart).KBObject);
					return true;
				case "WebFormGenerator":
					// Knowledge bases for which KB.IsDeployment returns true default to the
					// Abstract web form generator; all others default to HTML.
					bool flag = KB.IsDeployment(((FormDesignerPart)this.DesignerPart).KBObject.KB);
					value = flag ? WebFormGenerators_Enum.Abstract : WebFormGenerators_Enum.HTML;
					return true;
				case "ResponsiveLayoutObject":
					value = ((FormDesignerPart)this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					return true;
				case "ActivityLogDefaultItems":
					// default(T) gives null if ActivityLogDefaultItems is a reference type, or its
					// zero value if it is a value type.
					value = default(LanviRa.Utils.ActivityLogDefaultItems);
					return true;
			}
			// The error text is built from the PropertyNotDefined resource string, filled with the
			// requested property name and this node's type name.
			throw new WebPanelDesignerException(string.Format(Strings.PropertyNotDefined, (object)propertyName, (object)this.Node.Type.ToString()));
		}
	}
}
