/*
 * Partial definition of the root designer node for a web panel form. The attribute block declares
 * the variables, events and controls the node exposes, and the members below look those
 * declarations up by key through RequestVariable and RequestProperty. This part decides whether
 * the panel belongs to a wizard by loading the wizard main panel's form and checking its related
 * panels, and finds the wizard's SDT the same way. It also reports where pop-overs come from,
 * builds the context command list, emits a parm rule for wizard data and opens the device preview.
 * The wizard checks and GetMainWizardSDT each load objects from the knowledge base design model on
 * every call rather than caching them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.GXplorer.Common.Framework;
using Jalnora.Common.Helpers.Refactoring;
using Jalnora.Core.Utils;
using Jalnora.Genexus.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner.WysiwygComponent;
using Jalnora.SELDAZO.WebPanelBuilderGen.EventContainers;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.ActivityLog;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each declaration is the key used by RequestVariable and
	// RequestProperty in this class; for example, GetRules asks for "WizardData" and the PopOver
	// properties ask for "PopOverControlsSDT" and "PopOverUserControlName", all of which are
	// declared here.
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Public, @"ColumnTitle", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Public, @"AttributeName", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Public, @"GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Public, @"GridConfiguration", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Public, @"CurrentColumn", true)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Public, @"PopOverControls", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Public, @"SavedGridView", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Public, @"FoundColumn", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Public, @"GridColumns", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, @"PopOverControlsItem", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, @"PopOverSelectedUrl", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"Refresh", false)]
	[MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"Start", false)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Public, @"ModalEventProgramName", true)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.Protected, @"'U_RefreshPage'", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.Protected, @"'U_StartPage'", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.Protected, @"'U_OpenPage'", false)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Public, @"ModalEventReturnValues", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, @"SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, @"SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Public, @"GridColumn", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Public, @"ModalWindowOrigin", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"'ConfirmNo'", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Public, @"MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Private, @"ActivityListItem", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Public, @"ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Public, @"ConfirmMessage", true)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Public, @"Window", false)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Private, @"ConfirmationSubId", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Private, @"ActivityList", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, @"ControlsList", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Public, @"HttpRequest", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, @"MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Private, @"InCollection", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, @"ControlsListItem", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, @"LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, @"LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Public, @"WizardStepCompleted", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Public, @"WizardData", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Public, @"ServerNowVariable", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Public, @"WizardItemIndex", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Public, @"WizardItemInCollection", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Public, @"WizardMainSDT", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Public, @"ServerDateVariable", true)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Public, @"TrnContextAtt", false)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Public, @"TrnContext", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Public, @"Message", false)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Public, @"GridStateFilterValue", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Private, @"GridState", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Public, @"GridStateKey", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"'ConfirmYes'", true)]
	[ControlDefAttribute("ModalWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"K2BT_ModalWindowComponent", true)]
    [NodeDefinitionAttribute(@"WebForm", false, @"LanviRa.Resources.Icons, WebPanel", 
		typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = @"Title")]
	[MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"K2BT_ModalWindow.OnClose", true)]
	[MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"TableConditionalConfirm", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"ContextHelpUserControl", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"LineSeparatorUserControl", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Protected, MethodVisibilityType_Enum.Protected, @"'U_WizardConfirm'", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"PopOver_UC.ClearComponent", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"PopOver_Section", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"PopOver_UC", true)]
	[ControlDefAttribute("ModalWindow", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"K2BT_ModalWindow", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"PopOver_WC", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"I_ButtonConfirmNo", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"I_ButtonConfirmYes", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"Section_CondConf_Dialog", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Private, ControlVisibilityType_Enum.Protected, @"Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue,
		IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
	{
		// Selects every descendant element except row, cell and table elements, so layout
		// scaffolding is skipped and only the content nodes inside it match.
		private static readonly string NON_TABLE_XPATH_EXPRESSION = ".//*[not(self::row or self::cell or self::table)]";
		// Static, so a single list is shared by every WebFormNode instance rather than held per
		// form.
		private static List<string> _ndt = new List<string>();

		// Returns true only when all three conditions hold: WizardMainPanel names an object, that
		// object's form root is a WebFormNode, and that root's wizard main node lists this node's
		// KBObject (as a WebPanel) among its related panels. Any other case returns false.
		internal bool IsInsideWizard()
		{
			// No wizard main panel is configured, so the panel cannot belong to a wizard and no
			// lookup is attempted.
			if (WizardMainPanel == null)
			{
				return false;
			}

			// The wizard main panel is fetched by name with Guid.Empty, and its form designer part
			// supplies the root node that owns the wizard definition.
			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart part = base.KB.DesignModel.Objects.Get(WizardMainPanel, Guid.Empty).Parts.Get<FormDesignerPart>();
			if (part != null && part.Root is WebFormNode)
			{
				// The root's wizard main node is cast to WizardMainNode so its list of related
				// panels can be searched for this panel.
				if (((WizardMainNode)((WebFormNode)part.Root).GetWizardMainNode()).GetWizardRelatedPanels().Contains(this.KBObject as WebPanel))
				{
					return true;
				}
			}
			return false;
		}

		// Resolves the SDT that holds the wizard's data. The node's own wizard main node is
		// checked first, so a panel that defines the wizard uses its own node. Otherwise the
		// wizard main panel's form is used. Returns null when neither path yields a node, or when
		// the object named by the node's InternalName is not an SDT.
		internal SDT GetMainWizardSDT()
		{

			if (this.GetWizardMainNode() != null)
			{
				// The wizard main node's InternalName doubles as the name of the SDT object in the
				// design model.
				return base.KB.DesignModel.Objects.Get(this.GetWizardMainNode().InternalName, Guid.Empty) as SDT;
			}

			// Fallback for a panel that is a step of a wizard defined elsewhere: the SDT comes
			// from the wizard main panel's root form.
			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart part = base.KB.DesignModel.Objects.Get(WizardMainPanel, Guid.Empty).Parts.Get<FormDesignerPart>();
			if (part != null && part.Root is WebFormNode)
			{
				WebFormNode inc = part.Root as WebFormNode;
				if (inc !=null && inc.GetWizardMainNode() != null)
					return base.KB.DesignModel.Objects.Get(inc.GetWizardMainNode().InternalName, Guid.Empty) as SDT;
			}
			return null;

		}

		
		// Each first-level grid acts as a pop-over generator for the pop-overs it contains; the
		// sequence is lazy, so grids are selected only when it is enumerated.
		public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
		{
			return this.SelectFirstLevelGrids().Cast<IPopOverGenerator>();
		}

		// Pop-overs placed directly on the form. "//PopOver" matches at any depth, so pop-overs
		// inside a BaseGridNode are filtered out here; those are reached through the grids
		// returned by GetPopOverGenerators.
		public IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{
			
			return base.SelectElements(@"//PopOver")
				.Where(popOver => !popOver.IsInsideParentType<BaseGridNode>())
				.Cast<IPopOverNode>();
		}

		// These names are requested again on every access. Control names come from RequestProperty
		// and variable names from RequestVariable, using the keys declared in the attributes
		// above.
		public string PopOverUCName { get { return (string)this.RequestProperty("PopOverUserControlName"); } }
		public string PopOverWebComponentName { get { return (string)this.RequestProperty("PopOverWebComponent"); } }
		public string PopOverSectionName { get { return (string)this.RequestProperty("PopOverSection"); } }
		public string PopOverControlsSDT { get { return (string)this.RequestVariable("PopOverControlsSDT"); } }
		public string PopOverControlsSDTITem { get { return (string)this.RequestVariable("PopOverControlsSDTItem"); } }
		public string PopOverSelectedUrl { get { return (string)this.RequestVariable("PopOverSelectedUrl"); } }
		


		// The form is the root of the designer tree, so it never reports a parent.
		public bool HasParent
		{
			get
			{
				return false;
			}
		}


		// Builds the context menu: a General separator with the default command, then a
		// RelatedElements separator followed by export, rename, generate template, security and
		// properties. The final sort by group type means the displayed order follows the groups,
		// not the order of the Add calls.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{

			return new CommandCollectionBuilder()
				.AddSeparator(CommandCollectionBuilder.ElementGroupType.General)
				.AddDefault()
				.AddSeparator(CommandCollectionBuilder.ElementGroupType.RelatedElements)
				.AddExport()
				.AddRename()
				.AddGenerateTemplate()
				.AddSecurity()
				.AddProperties()
				.GenerateDescriptors()
				.SortedBySelector(CommandCollectionBuilder.SortMethod_Enum.ByGroupType);

		}

		public override int GetHelpPageId()
		{
			return 19947;
		}

		// Produces the form's rule text. For a panel inside a wizard, the rule declares the wizard
		// data variable as an input parameter. For example, if the "WizardData" key resolves to
		// WizardData, the result is "parm(In:&WizardData);". Outside a wizard the result is null,
		// meaning the panel gets no rule.
		public string GetRules()
		{
			if (IsInsideWizard())
				return "parm(In:&" + RequestVariable("WizardData") + ");";
			return null;
		}


		// Wraps this node in a WebPanelDesignerPreviewProvider and passes it to
		// CustomPreview.PreviewDevice, which shows the device preview of the form.
		public void OpenPreviewWindow()
		{
			CustomPreview.PreviewDevice(new WebPanelDesignerPreviewProvider(this));
		}

    }
	

}
