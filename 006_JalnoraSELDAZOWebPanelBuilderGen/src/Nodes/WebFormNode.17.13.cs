namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using LanviRa.Utils.PropertiesDefinition;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using LanviRa.Resources;
using Genexus.Common;

	[
	ControlDef(Name = "ContextHelpUserControl"),
	ControlDef(Name = "ButtonConfirmYes", VisibilityProperty = "I_ButtonConfirmYes"),
	ControlDef(Name = "LineSeparatorUserControl"),
	MethodDef(Name = "PopOverClearComponent", VisibilityProperty = "PopOver_UC.ClearComponent", VisibilityType = MethodVisibilityType_Enum.Both, Private = true),
	ControlDef(Name = "TableConditionalConfirm"),
	ControlDef(Name = "Confirm_Hidden_ActionsTable"),
	ControlDef(Name = "Table_LineSeparator_ContextHelp_Container"),
	ControlDef(Name = "Section_CondConf_DialogInner", VisibilityProperty="Section_CondConf_Dialog_Inner"),
	ControlDef(Name = "ButtonConfirmNo", VisibilityProperty = "I_ButtonConfirmNo"),
	ControlDef(Name = "Section_CondConf_Dialog"),
	MethodDef(Name = "StartPage", VisibilityProperty="'U_StartPage'", VisibilityType =MethodVisibilityType_Enum.UserDefined),
	MethodDef(Name = "RefreshPage", VisibilityProperty="'U_RefreshPage'", VisibilityType =MethodVisibilityType_Enum.UserDefined),
	MethodDef(Name = "OpenPage", VisibilityProperty="'U_OpenPage'", VisibilityType =MethodVisibilityType_Enum.UserDefined),
	MethodDef(Name = "Start", VisibilityType = MethodVisibilityType_Enum.Both),
	MethodDef(Name = "Refresh", VisibilityType = MethodVisibilityType_Enum.Both),
	MethodDef(Name = "UserWizardConfirm", VisibilityProperty = "'U_WizardConfirm'", VisibilityType = MethodVisibilityType_Enum.UserDefined, Private = true),
	MethodDef(Name = "PopOverActivateComponent", VisibilityProperty = "PopOver_UC.ActivateComponent", VisibilityType = MethodVisibilityType_Enum.Both),
	MethodDef(Name = "GlobalWizardConfirm", VisibilityProperty = "GlobalEvents.K2B_WizardConfirm", VisibilityType = MethodVisibilityType_Enum.Standard, Private = true),
	MethodDef(Name = "ConfirmNo", VisibilityProperty = "'ConfirmNo'", VisibilityType = MethodVisibilityType_Enum.Standard, Private = true),
	MethodDef(Name = "ConfirmYes", VisibilityProperty = "'ConfirmYes'", VisibilityType = MethodVisibilityType_Enum.Standard, Private = true),
	ControlDef(Name = "PopOverSection", VisibilityProperty = "PopOver_Section"),
	NodeDefinition("WebForm", ImageType=typeof(Icons), ImageName="WebPanel", CaptionProperties="Title", InternalNameVisible = false),
	ControlDef(Name = "PopOverUserControlName", VisibilityProperty = "PopOver_UC"),
	ControlDef(Name = "PopOverWebComponent", VisibilityProperty = "PopOver_WC"),


	VariableDef(Name = "Message", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "Message", Private = false),
	VariableDef(Name = "TrnContext", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "TrnContext", Private = false),
	VariableDef(Name = "Window", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "Window", Private = false),
	VariableDef(Name = "MultiRowCurrentIndex", Type = VariableVisibilityType_Enum.Visible, VisibilityProperty = "MultiRowCurrentIndex", Private = true),
	VariableDef(Name = "InCollection", Type = VariableVisibilityType_Enum.Visible, VisibilityProperty = "InCollection", Private = true),
	VariableDef(Name = "GridStateFilterValue", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "GridStateFilterValue", Private = true),
	VariableDef(Name = "ServerDateVariable", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "ServerDateVariable", Private = true),
	VariableDef(Name = "GridState", Type = VariableVisibilityType_Enum.Visible, VisibilityProperty = "GridState", Private = true),
	VariableDef(Name = "TrnContextAtt", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "TrnContextAtt", Private = false),
	VariableDef(Name = "GridStateKey", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "GridStateKey", Private = true),
	VariableDef(Name = "HttpRequest", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "HttpRequest", Private = false),
	VariableDef(Name = "ConfirmationRequired", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "ConfirmationRequired", Private = true),
	VariableDef(Name = "ConfirmationSubId", Type = VariableVisibilityType_Enum.Visible, VisibilityProperty = "ConfirmationSubId", Private = true),
	VariableDef(Name = "ActivityListItem", Type = VariableVisibilityType_Enum.Visible, VisibilityProperty = "ActivityListItem", Private = true),
	VariableDef(Name = "ActivityList", Type = VariableVisibilityType_Enum.Visible, VisibilityProperty = "ActivityList", Private = true),
	VariableDef(Name = "LineSeparatorControlsList", Type = VariableVisibilityType_Enum.Visible, VisibilityProperty = "LineSeparatorControlsList", Private = true),
	VariableDef(Name = "LineSeparatorControlsListItem", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "LineSeparatorControlsListItem", Private = true),
	VariableDef(Name = "ContextualHelpControlsListItem", VisibilityProperty = "ControlsListItem", Type = VariableVisibilityType_Enum.Hidden, Private = true),
	VariableDef(Name = "ConfirmMessage", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "ConfirmMessage", Private = true),
	VariableDef(Name = "ContextualHelpControlsList", VisibilityProperty = "ControlsList", Type = VariableVisibilityType_Enum.Visible, Private = true),
	VariableDef(Name = "CurrentColumn", VisibilityProperty = "CurrentColumn", Type = VariableVisibilityType_Enum.Hidden, Private = true),
	VariableDef(Name = "AttributeName", VisibilityProperty = "AttributeName", Type = VariableVisibilityType_Enum.Hidden, Private = true),
	VariableDef(Name = "GridColumns", VisibilityProperty = "GridColumns", Type = VariableVisibilityType_Enum.Hidden, Private = true),
	VariableDef(Name = "PopOverSelectedUrl", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "PopOverSelectedUrl", Private = true),
	VariableDef(Name = "FoundColumn", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "FoundColumn", Private = true),
	VariableDef(Name = "ColumnTitle", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "ColumnTitle", Private = true),

	VariableDef(Name = "K2BFilterValuesSDTItem", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "K2BFilterValuesSDTItem_{InternalName}", Private = true),
	VariableDef(Name = "MultipleFilterItem", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "MultipleFilterItem_{InternalName}", Private = true),
	VariableDef(Name = "K2BFilterValuesSDT", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "K2BFilterValuesSDT_{InternalName}", Private = true),
	VariableDef(Name = "SelectedByDefault", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "GridColumnSelectedByDefault", Private = true),
	VariableDef(Name = "GridColumn", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "GridColumn", Private = true),
	VariableDef(Name = "ServerNowVariable", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "ServerNowVariable", Private = true),
	VariableDef(Name = "WizardItemInCollection", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "WizardItemInCollection", Private = true),
	VariableDef(Name = "WizardMainSDT", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "WizardMainSDT", Private = true),
	VariableDef(Name = "WizardData", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "WizardData", Private = true),
	VariableDef(Name = "StepCompleted", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "WizardStepCompleted", Private = true),

	VariableDef(Name = "PopOverControlsSDT", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "PopOverControls", Private = true),
	VariableDef(Name = "PopOverControlsSDTItem", Type = VariableVisibilityType_Enum.Hidden, VisibilityProperty = "PopOverControlsItem", Private = true),
	VariableDef(Name = "ActivityLogProperty"),
	VariableDef(Name = "WizardItemIndex", Type = VariableVisibilityType_Enum.Hidden, Private = true),
	VariableDef(Name = "ActivityLogProperties")
	]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Sets shared state once per type, before any node is created.
		static WebFormNode()
		{
			// Matches descendants that are not layout rows, cells or tables.
			NON_TABLE_XPATH_EXPRESSION = ".//*[not(self::row or self::cell or self::table)]";
			_ndt = new List<string>();
		}

		// Automatic refresh counts only when the object's AUTO_REFRESH property is exactly
		// "VARS_CHANGE"; any other value or a missing one counts as no automatic refresh.
		internal bool HasAutomaticRefresh()
		{
			return FormDesignerPart.KBObject.GetPropertyValue<string>("AUTO_REFRESH") == "VARS_CHANGE";
		}


		private IEnumerable<BaseGridNode> SelectGrids()
		{
			// Covers all three grid kinds at any depth, including grids nested in other grids.
			return this.SelectElements(".//Grid | .//FreeStyleGrid | .//LayoutGrid").ConvertEnumerable<BaseGridNode>();
		}

		private IEnumerable<BaseGridNode> SelectFirstLevelGrids()
		{
			// Nested grids are left out, since each first-level grid is expected to supply the
			// popovers of the grids inside it.
			return SelectGrids().Where(selectedGridNode => !selectedGridNode.IsInsideParentType<BaseGridNode>());
		}
		// The HTML layout generator uses LayoutObject; every other generator uses
		// ResponsiveLayoutObject.
		internal LayoutObject GetLayoutObject()
		{
			return ((this.WebFormGenerator == WebFormGenerators_Enum.HTMLLayout) ? this.LayoutObject : this.ResponsiveLayoutObject).GetFromKBModel(this.FormDesignerPart.Model);
		}

		internal bool IsInsideWizard()
		{
			if (WizardMainPanel != null)
			{
				FormDesignerPart part = WizardMainPanel.Get(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>();
				// Returns false when the main panel has no form designer part or its root is not a
				// WebFormNode, so a main panel built with another designer never counts as a
				// wizard host.
				if (part != null && part.RootNode is WebFormNode)
				{
					// The wizard's main panel is taken from WizardMainPanel, but membership is
					// decided by that panel's own list of related panels, so naming a main panel
					// alone does not put this page inside the wizard.
					return (part.RootNode as WebFormNode).GetWizardMainNode().GetWizardRelatedPanels().Contains(this.FormDesignerPart.KBObject as WebPanel);
				}
			}
			return false;
		}

		// Resolves the wizard's structure from this page's own wizard node first; only when there
		// is none does it fall back to the main panel's wizard node.
		internal SDT GetMainWizardSDT()
		{
			if (GetWizardMainNode() != null)
			{
				return GetWizardMainNode().WizardSDT.Get(this.FormDesignerPart.Model) as SDT;
			}
			// Unlike IsInsideWizard, this branch does not check WizardMainPanel for null before
			// calling Get on it, so callers should reach it only when a main panel is set.
			FormDesignerPart part = WizardMainPanel.Get(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>();
			if (part != null && part.RootNode is WebFormNode)
			{
				WebFormNode wizardNode = part.RootNode as WebFormNode;
				if (wizardNode.GetWizardMainNode() != null)
				{
					return wizardNode.GetWizardMainNode().WizardSDT.Get(this.FormDesignerPart.Model) as SDT;
				}
			}
			// Null when neither this page nor the main panel has a wizard node, or when the
			// structure resolved is not an SDT.
			return null;
		}

		public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
		{
			// Each first-level grid is cast to IPopOverGenerator, so every grid type matched by
			// SelectGrids has to implement that interface or enumeration throws.
			return this.SelectFirstLevelGrids().Cast<IPopOverGenerator>();
		}

		// The path starts with "//", so it searches from the document root rather than from this
		// node; popovers inside a grid are excluded because the grid generators report them.
		public IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{
			// Each element found is cast to IPopOverNode, so a PopOver element that does not
			// implement it makes enumeration throw.
			return base.SelectElements("//PopOver").Where(popOver => !popOver.IsInsideParentType<BaseGridNode>()).Cast<IPopOverNode>();
		}

		public string PopOverUCName
		{
			get
			{
				return (string)GetControlValue("PopOverUserControlName");
			}
		}

		public string PopOverWebComponentName
		{
			get
			{
				return (string)GetControlValue("PopOverWebComponent");
			}
		}

		public string PopOverSectionName
		{
			get
			{
				return (string)GetControlValue("PopOverSection");
			}
		}

		public string PopOverControlsSDT
		{
			get
			{
				return (string)GetVariableValue("PopOverControlsSDT");
			}
		}

		public string PopOverControlsSDTITem
		{
			get
			{
				return (string)GetVariableValue("PopOverControlsSDTItem");
			}
		}

		public string PopOverSelectedUrl
		{
			get
			{
				return (string)GetVariableValue("PopOverSelectedUrl");
			}
		}

		// The page is the root node, so it never has a parent.
		public bool HasParent { get { return false; } }

		// The root node offers only its properties and the command to add a panel event.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			return new IBaseDesignerNodeCommand[]
			{
				new CmdNodeProperties(this),
				new CmdAddPanelEvent(this)
			};
		}

		public override int GetHelpPageId() {
			return 19947;
		}

		// Adds the wizard rule only for pages that belong to a wizard; the null result means the
		// page gets no extra rule.
		public string GetRules()
		{
			if (IsInsideWizard())
			{
				// Builds the parameter rule from the WizardData variable name, e.g. a variable
				// named WizardData gives "parm(In:&WizardData);".
				return String.Concat("parm(In:&", GetVariableValue("WizardData"), ");");
			}
			return null;
		}

		public void OpenPreviewWindow()
		{
			new WebPanelDesignerPreviewProvider(this).ShowPreviewWindow();
		}
	}
}
