/*
 * Declares the WebForm root node of a web panel designer. The class attributes list the variables,
 * events and controls this node contributes to the generated panel, and each entry pairs a
 * designer-side key with the name written into generated code, plus a visibility level and a flag.
 * The node implements many generator and designer interfaces, so one object takes part in
 * generating variables, methods, rules, forms, dynamic variables and popovers, and also answers
 * commands, previews, default-value and visibility queries. The activity log settings shown here
 * are kept in the node's property store. Three of them read and write it by string key, and the
 * class setting goes through a dedicated property helper.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.GeneratorClasses;
using Jalnora.SELDAZO.ActivityDesigner.Generator.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeClasses.GenexusDinamicGridRows;
using Jalnora.SELDAZO.WebPanelBuilderGen.GenerationLibrary.JSONElements;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Newtonsoft.Json.Linq;
using Jalnora.SELDAZO.GeneXus;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Indexing;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.GeneXus.CodeParserABS;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.SupportPatternSDTDefinitions;
using Artech.Udm.Framework.Sources;
using Jalnora.SELDAZO.Common.ParametersHandler;
using Jalnora.SELDAZO.Common.RefreshGenerationEngine;
using Artech.Genexus.Common.CoreServices;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.DynamicSDT;
using LanviRa.Framework;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.ToolWindows;
using LanviRa.ToolWindow.ProjectExplorer;
using Artech.Core.UI;
using LanviRa.Core.UI;
using LanviRa.Common.ToolwindowsHelper;
using Artech.Common;
using LanviRa.Utils.ContextComparison;
using Jalnora.SELDAZO.GeneXus.CodeParserABS.ABS;
using Jalnora.SELDAZO.Common.RenderMode;
using LanviRa.Utils.WebBrowser;
using JetBrains.Annotations;
using Artech.Packages.Editors.Web;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The key and the emitted name can differ, for example SelectedByDefault becomes
    // GridColumnSelectedByDefault and ContextualHelpControlsList becomes ControlsList. Code must
    // use the key, while generated source uses the second name. K2BFilterValuesSDT,
    // K2BFilterValuesSDTItem and MultipleFilterItem embed an {InternalName} token in their emitted
    // names, and the rest are fixed strings. ActivityLogProperty and ActivityLogProperties pass
    // only the key. Quoted method names such as 'U_RefreshPage' use the GeneXus user-event form.
    // Dotted names such as PopOver_UC.ActivateComponent name events on controls, and
    // GlobalEvents.* names global events. NodeDefinition hides the internal name and takes the
    // caption from the Title property.
    [VariableDef("ColumnTitle", VariableVisibilityType.Protected, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Protected, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.Protected, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Protected, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Protected, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Protected, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType.Protected, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Protected, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Protected, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Protected, "PopOverSelectedUrl", true)]
    [MethodDef("Refresh", MethodType.Standard, MethodVisibilityType.Private, "Refresh", false)]
	[MethodDef("Start", MethodType.Standard, MethodVisibilityType.Private, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Protected, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", MethodType.WebPanelEvent, MethodVisibilityType.Public, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType.WebPanelEvent, MethodVisibilityType.Public, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType.WebPanelEvent, MethodVisibilityType.Public, "'U_OpenPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Protected, "ModalEventReturnValues", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType.Protected, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType.Protected, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Protected, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Protected, "ModalWindowOrigin", true)]
    [MethodDef("ConfirmNo", MethodType.Standard, MethodVisibilityType.None, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Private, "ActivityListItem", true)]
	[ControlDef("ModalWebComponent", ControlType.Generic, ControlVisibilityType.Private, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Protected, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Protected, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType.Protected, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Private, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Private, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.Protected, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType.Private, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Protected, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Protected, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType.Protected, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Protected, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Protected, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Protected, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Protected, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Protected, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Protected, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType.Protected, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType.Protected, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Protected, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType.Private, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Protected, "GridStateKey", true)]
	[MethodDef("ConfirmYes", MethodType.Standard, MethodVisibilityType.None, "'ConfirmYes'", true)]
	[ControlDef("TableConditionalConfirm", ControlType.Generic, ControlVisibilityType.Private, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Generic, ControlVisibilityType.Private, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Generic, ControlVisibilityType.Private, "LineSeparatorUserControl", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("UserWizardConfirm", MethodType.WebPanelEvent, MethodVisibilityType.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Standard, MethodVisibilityType.None, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Standard, MethodVisibilityType.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Standard, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType.Standard, MethodVisibilityType.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Standard, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType.Standard, MethodVisibilityType.Private, "PopOver_UC.ClearComponent", true)]
    [ControlDef("PopOverSection", ControlType.Generic, ControlVisibilityType.Private, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Generic, ControlVisibilityType.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType.Generic, ControlVisibilityType.Private, "PopOver_UC", true)]
    [ControlDef("ModalWindow", ControlType.Generic, ControlVisibilityType.Private, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType.Generic, ControlVisibilityType.Private, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmNo", ControlType.Generic, ControlVisibilityType.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType.Generic, ControlVisibilityType.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType.Generic, ControlVisibilityType.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType.Generic, ControlVisibilityType.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType.Generic, ControlVisibilityType.Private, "Section_CondConf_Dialog_Inner", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, 
        INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        // Master activity log setting in the K2B Activity Log category. Its visibility and
        // default-value resolvers get an empty name, so unlike the two collections below, it does
        // not depend on another property.
        [Category("K2B Activity Log"), Description("Activity log")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public LanviRa.Utils.ActivityLogValue ActivityLogValue
        {
            // Reads the stored value under the literal key "ActivityLogValue". That string must
            // stay equal to the one the setter uses and to the name the visibility resolvers of
            // ActivityLogDefaultItems and ActivityLogItems pass.
            get { return GetPropertyValue<LanviRa.Utils.ActivityLogValue>("ActivityLogValue"); }
            // Writes under the same key. Renaming the property without changing this string would
            // leave values that were already stored under the old key, where the getter no longer
            // finds them.
            set { SetPropertyValue("ActivityLogValue", value); }
        }

        // Default activity log items. Its visibility resolver is given ActivityLogValue, so
        // whether the editor shows this setting is decided from the master setting rather than
        // from this value.
        [Category("K2B Activity Log"), Description("Activity log default items")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public LanviRa.Utils.ActivityLogDefaultItems ActivityLogDefaultItems
        {
            // The key string matches the property name, like the other string-keyed settings in
            // this class.
            get { return GetPropertyValue<LanviRa.Utils.ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
            // Stores the whole ActivityLogDefaultItems value under its key. Getter and setter must
            // use the identical string, or a value written here would not be read back.
            set { SetPropertyValue("ActivityLogDefaultItems", value); }
        }

        // User-defined activity log items, also made visible through the ActivityLogValue setting.
        // Unlike the two settings above, it carries no default-value resolver attribute.
        [Category("K2B Activity Log"), Description("Activity log items")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        public LanviRa.Utils.ActivityLogItemsCollection ActivityLogItems
        {
            // Returns the collection stored under "ActivityLogItems".
            get { return GetPropertyValue<LanviRa.Utils.ActivityLogItemsCollection>("ActivityLogItems"); }
            // Replaces the stored collection reference under the same key the getter reads.
            set { SetPropertyValue("ActivityLogItems", value); }
        }


        // Unlike the three settings above, this one is declared with a Definition type,
        // WebFormNodeActivityLogClassProperty. Its accessors go through the
        // ActivityLogClassProperty singleton acting on the node's Properties, not through the
        // string-keyed GetPropertyValue and SetPropertyValue. The definition type and the accessor
        // type have different names, so a change to how this value is stored has to be checked
        // against both.
        [NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
        public string ActivityLogClass
        {
            // Lets the shared ActivityLogClassProperty instance read the value from this node's
            // property collection. The instance holds no per-node data here, because the
            // collection is passed in on each call.
            get { return ActivityLogClassProperty.Instance.GetValue(Properties); }
            // Writes through the same instance into this node's Properties, so a value set here is
            // read back by the getter above.
            set { ActivityLogClassProperty.Instance.SetValue(Properties, value); }
        }

	}
}
