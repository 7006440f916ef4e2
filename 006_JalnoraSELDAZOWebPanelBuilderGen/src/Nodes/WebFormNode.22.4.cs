namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.HTMLPanelBuilder;
	using Artech.Genexus.HTMLPanelBuilder.CodeGeneration;
	using Artech.Genexus.HTMLPanelBuilder.Helper;
	using Artech.LanviRa.WebPanelBuilderGen.Nodes;
	using Microsoft.Win32;
	using Artech.Packages.ScreenBuilderEditor.Nodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Artech.Genexus.TableBuilder.Nodes;
	using Jalnora.SELDAZO.LanviRa.Conectivity;
	using Artech.LanviRa.Utils;
	using LanviRa.Resources;
	using Artech.LanviRa.PackageInterface;

	[NodeDefinition("WebForm"
		, false
		, "LanviRa.Resources.Icons, WebPanel"
		, typeof(LanviRa.Resources.Icons)
		, InternalNameVisible = false
		, CaptionProperties = "Title"
	   )]
[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "GlobalEvents.K2BT_ModalCancelled", isPublic: true)]
[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ClearComponent", isPublic: true)]
[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "GlobalEvents.K2BT_ModalConfirmed", isPublic: true)]
[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "K2BT_ModalWindow.OnClose", isPublic: true)]
[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.MobileWidgetId, ControlVisibilityType_Enum.Generated, "ContextHelpUserControl", true)]
[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.MobileWidgetId, ControlVisibilityType_Enum.Generated, "LineSeparatorUserControl", true)]
[ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.MobileWidgetId, ControlVisibilityType_Enum.Generated, "K2BT_ConfirmDialog", true)]
[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ActivateComponent", isPublic: true)]
[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "K2BT_ConfirmDialog.OnCancelClicked", isPublic: true)]
[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_RefreshPage'", isPublic: false)]
[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "K2BT_ConfirmDialog.OnOKClicked", isPublic: true)]
[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'ConfirmNo'", isPublic: true)]
[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", isPublic: true)]
[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "GlobalEvents.K2B_WizardConfirm", isPublic: true)]
[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'ConfirmYes'", isPublic: true)]
[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.MobileWidgetId, ControlVisibilityType_Enum.Generated, "PopOver_WC", true)]
[ControlDefAttribute("ModalWindow", ControlType_Enum.MobileWidgetId, ControlVisibilityType_Enum.Generated, "K2BT_ModalWindow", true)]
[ControlDefAttribute("ModalWebComponent", ControlType_Enum.MobileWidgetId, ControlVisibilityType_Enum.Generated, "K2BT_ModalWindowComponent", true)]
[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.MobileWidgetId, ControlVisibilityType_Enum.Generated, "Table_LineSeparator_ContextHelp_Container", true)]
[ControlDefAttribute("PopOverSection", ControlType_Enum.MobileWidgetId, ControlVisibilityType_Enum.Generated, "PopOver_Section", true)]
[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.MobileWidgetId, ControlVisibilityType_Enum.Generated, "PopOver_UC", true)]
[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_StartPage'", isPublic: false)]
[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OpenPage'", isPublic: false)]
[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Refresh", isPublic: false)]
[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Start", isPublic: false)]
[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Post, "ServerDateVariable", true)]
[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Post, "ServerNowVariable", true)]
[VariableDef("WizardData", VariableVisibilityType_Enum.Post, "WizardData", true)]
[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Post, "GridStateFilterValue", true)]
[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Post, "TrnContextAtt", false)]
[VariableDef("GridStateKey", VariableVisibilityType_Enum.Post, "GridStateKey", true)]
[VariableDef("GridState", VariableVisibilityType_Enum.Attribute, "GridState", true)]
[VariableDef("SavedGridView", VariableVisibilityType_Enum.Post, "SavedGridView", true)]
[VariableDef("ActivityLogProperties")]
[VariableDef("ActivityLogProperty")]
[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Post, "WizardItemIndex", true)]
[VariableDef("StepCompleted", VariableVisibilityType_Enum.Post, "WizardStepCompleted", true)]
[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Post, "WizardMainSDT", true)]
[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Post, "WizardItemInCollection", true)]
[VariableDef("TrnContext", VariableVisibilityType_Enum.Post, "TrnContext", false)]
[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Post, "ConfirmMessage", true)]
[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Attribute, "ControlsList", true)]
[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Post, "ControlsListItem", true)]
[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Attribute, "ConfirmationSubId", true)]
[VariableDef("ActivityList", VariableVisibilityType_Enum.Attribute, "ActivityList", true)]
[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Attribute, "ActivityListItem", true)]
[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Post, "ConfirmationRequired", true)]
[VariableDef("InCollection", VariableVisibilityType_Enum.Attribute, "InCollection", true)]
[VariableDef("Window", VariableVisibilityType_Enum.Post, "Window", false)]
[VariableDef("Message", VariableVisibilityType_Enum.Post, "Message", false)]
[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Attribute, "MultiRowCurrentIndex", true)]
[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Attribute, "LineSeparatorControlsList", true)]
[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Post, "LineSeparatorControlsListItem", true)]
[VariableDef("HttpRequest", VariableVisibilityType_Enum.Post, "HttpRequest", false)]
[VariableDef("Guid")]
[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Post, "K2BFilterValuesSDTItem_{InternalName}", true)]
[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Post, "MultipleFilterItem_{InternalName}", true)]
[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Post, "K2BFilterValuesSDT_{InternalName}", true)]
[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Post, "GridColumnSelectedByDefault", true)]
[VariableDef("GridColumn", VariableVisibilityType_Enum.Post, "GridColumn", true)]
[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Post, "ModalWindowOrigin", true)]
[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Post, "ModalEventReturnValues", true)]
[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Post, "ModalEventProgramName", true)]
[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Post, "GridConfiguration", true)]
[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Post, "CurrentColumn", true)]
[VariableDef("GridColumns", VariableVisibilityType_Enum.Post, "GridColumns", true)]
//POPOVER
[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Post, "PopOverSelectedUrl", true)]
[VariableDef("FoundColumn", VariableVisibilityType_Enum.Post, "FoundColumn", true)]
[VariableDef("AttributeName", VariableVisibilityType_Enum.Post, "AttributeName", true)]
[VariableDef("Session")]
[VariableDef("OutFile")]
[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Post, "ColumnTitle", true)]
[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Post, "PopOverControls", true)]
[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Post, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator
		, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator
		, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Matches every descendant that is not a row, cell or table, so layout containers are
		// skipped and only the content elements they hold are selected.
		private static readonly string NON_TABLE_XPATH_EXPRESSION = ".//*[not(self::row or self::cell or self::table)]";
		private static List<string> _ndt = new List<string>();

		// Finds the structured data type that holds a wizard's data. A wizard main node takes
		// priority. Without one, the panel marked as the wizard main panel is used, but only if it
		// is a WebFormNode with a SaveDataStructure. Returns null when neither source gives an
		// SDT, or when the structure found is not an SDT, so callers must handle null.
		internal SDT GetMainWizardSDT()
		{
			// GetWizardMainNode is called twice, once for the check and once for the lookup. Both
			// calls must return the same node for the null check to protect the second call.
			if (GetWizardMainNode() != null)
				return GetWizardMainNode().SelectSDTStructureInModel(FormDesignerPart.Model) as SDT;
			FormDesignerPart mainPart = WizardMainPanel.SelectModelParts(FormDesignerPart.Model).Get<FormDesignerPart>();
			// The part may hold a node of another type. The type test keeps the cast below from
			// giving null.
			if (mainPart != null && (mainPart.Node is WebFormNode))
			{
				WebFormNode mainNode = mainPart.Node as WebFormNode;
				if (mainNode.SaveDataStructure != null)
					return mainNode.SaveDataStructure.SelectSDTStructureInModel(FormDesignerPart.Model) as SDT;
			}
			return null;
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
				KBModel IForm.Model
		{
			get
			{
				// The explicit interface member resolves the model through this node's own
				// KBObject as seen through IForm. Any override of that KBObject therefore also
				// changes which model is returned here.
				return ((IForm)this).KBObject.Model;
			}
		}

		public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
		{
			// Every first-level grid must implement IPopOverGenerator. Cast throws
			// InvalidCastException at enumeration time if one does not. Evaluation is deferred, so
			// grids are selected when the result is enumerated, not when this method is called.
			return SelectFirstLevelGrids().Cast<IPopOverGenerator>();
		}

		public IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{
			// Popovers inside a grid are left out here because grids are already returned as
			// generators by GetPopOverGenerators. Including them here as well would list them
			// twice. An empty sequence means the form has no top-level popovers.
			return SelectElements<PopOverNode>("//PopOver").Where(popOver => !popOver.IsInsideParentType<BaseGridNode>()).Cast<IPopOverNode>();
		}
		// The first three names are read as properties and match the ControlDef entries on the
		// class. The remaining three are read as attribute values and match the VariableDef
		// entries.
		public string PopOverUCName { get { return GetPropertyValue<string>("PopOverUserControlName"); } }
		public string PopOverWebComponentName { get { return GetPropertyValue<string>("PopOverWebComponent"); } }
		public string PopOverSectionName { get { return GetPropertyValue<string>("PopOverSection"); } }
		public string PopOverControlsSDT { get { return GetAttributeValue<string>("PopOverControlsSDT"); } }
		public string PopOverControlsSDTITem { get { return GetAttributeValue<string>("PopOverControlsSDTItem"); } }
		public string PopOverSelectedUrl { get { return GetAttributeValue<string>("PopOverSelectedUrl"); } }
		// This node is the designer root, so it never reports a parent.
		public bool HasParent { get { return false; } }
		#region IGetCommands Members

		// The commands appear in the order they are yielded. Separator.Instance marks the group
		// breaks, so moving a yield line also moves that entry in the menu.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new GenerateCommand(this);
			yield return new FindReferencesCommand(this);
			yield return NavigateMenu.NavigateTo;
			yield return NewObjectMenu.NewObject;
			yield return RefactoringMenu.Clone;
			yield return new CommitCommand(this);
			yield return new UnCommitCommand(this);
			yield return new PropertiesCommand(this);
			yield return Separator.Instance;
			yield return ViewMenu.View;
			yield return new WebFormPanelBuilderPanelsMenu();
			yield return ReorderTableOrWindowMenu.Instance;
			yield return RefactoringMenu.Refactor;
			yield return RefactoringMenu.DeleteCascade;
			yield return RefactoringMenu.RenameMigration;
			yield return InsertMenu.Insert;
			yield return DynamicConfigurationMenu.Instance;
			yield return Separator.Instance;
			yield return MoreMenu.More;
			yield return new WebFormPanelBuilderCellMenu();
			yield return ToolsMenu.Instance;
		}
		#endregion
		public override int GetHelpPageId()
		{
			return 19947;
		}

		#region IRulesGenerator Members

		public string GetRules()
		{
			// Only a panel inside a wizard receives the wizard data as an input parameter. With
			// the attribute value "WizardData", the rule produced is parm(In:&WizardData);
			if (IsInsideWizard())
			{
				return String.Format("parm(In:&{0});", GetAttributeValue<string>("WizardData"));
			}
			else
			{
				// Null means no rule is contributed for this form.
				return null;
			}
		}
		#endregion
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]
		public void OpenPreviewWindow()
		{
			// A new provider is created for each call, so no preview state is kept on this node
			// between calls.
			new WebPanelDesignerPreviewProvider(this).OpenPreviewWindow();
		}
	}
}
