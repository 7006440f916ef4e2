/*
 * Declares a designer root node for a web form. Its attributes register the variables, controls
 * and methods the generator may emit for the page, and its members give layout, grid and pop-over
 * settings to that generator. Loading the node runs a WebFormPrewGenerationProcessor over the form
 * with the tree manager. UpdateLayout runs the same pass between two panel reloads: the reloads
 * before it use this node, and the reloads after it use the model with a true flag. The three
 * Ignore flags are read from the model root's properties on each access, so they follow the root
 * rather than this node. The node offers no pop-over sections of its own and reports pop-over type
 * None.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Managers;
using Artech.Architecture.UI.Framework.MetadataSelection;
using Artech.Architecture.UI.Framework.Packages.SmartClipboard;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Caching.Demand;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Artech.Core.UI;
using Artech.GXplorer.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Entities.DataAccess;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Forms;
using Artech.Genexus.Common.Outputs.Deployment;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Entities.PELRETEC;
using Jalnora.SELDAZO.Common.Entities.PELRETEC.Parameters;
using Jalnora.SELDAZO.Common.Entities.PELRETEC.Parameters.GridParameter;
using Jalnora.SELDAZO.Common.Entities.PELRETEC.Parameters.SearchSelect;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.GridColumns;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.SearchSelect;
using Jalnora.SELDAZO.Common.Helpers.WebPanelHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UC;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Schema;
using K2BT.Utils;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// NodeDefinition registers the node under the name WebForm with an icon from the resource type
	// and hides the internal name. It takes the caption from the Title property. Each VariableDef,
	// ControlDef and MethodDef below pairs a logical name, used by generator code, with the name
	// written into the generated page and a visibility. The logical name and the written name
	// differ in several entries, for example SelectedByDefault is written as
	// GridColumnSelectedByDefault and StepCompleted as WizardStepCompleted.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "TrnContextAtt", false)]
    [VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "GridStateKey", true)]
    [VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "TrnContext", false)]
    [VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "GridStateFilterValue", true)]
    [VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "SavedGridView", true)]
    [VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "LineSeparatorControlsListItem", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "GridColumn", true)]
    [VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "WizardData", true)]
    [VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "CurrentColumn", true)]
    [VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "FoundColumn", true)]
	[VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "AttributeName", true)]
	[VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "PopOverControlsItem", true)]
    [VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "WizardStepCompleted", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "ServerNowVariable", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "ConfirmationRequired", true)]
    [VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "Window", false)]
    [VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "Message", false)]
    [VariableDef("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "ModalEventProgramName", true)]
    [VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NotVisible, "MultipleFilterItem_{InternalName}", true)]
    [ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserObject, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotVisible, "PopOver_UC.ClearComponent", true)]
    [MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserObject, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotVisible, "Refresh", false)]
    [MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotVisible, "Start", false)]
    [MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserObject, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserObject, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotVisible, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotVisible, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotVisible, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.NotVisible, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		private WebformCommands commands;
		// Starts false. Nothing shown here sets it.
		protected bool PELRETECHasStopRecordsPartition = false;
		// Backing field for PageSize. It starts at zero.
		private int pagesize = 0;

		// The setter is private, so only the node itself can assign the grid section manager.
		// Until then the property holds null.
		public Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridSectionManager GSManager
		{
			get; private set;
		}

		// A plain accessor over pagesize. Any int, including zero or a negative number, is stored
		// as given without a check.
		public int PageSize
		{
			get
			{
				return this.pagesize;
			}
			set
			{
				this.pagesize = value;
			}
		}

		// This override and the two that follow add nothing to the base behavior.
		public override void OnInitialized()
		{
			base.OnInitialized();
		}

		public override void OnSourceSaved()
		{
			base.OnSourceSaved();
		}

		public override void CopyContentFrom(BaseNode copyFrom)
		{
			base.CopyContentFrom(copyFrom);
		}
		// The layout pass runs only after base.Load has returned, so the processor sees the node
		// as the base load left it.
		public override void Load()
		{
			base.Load();

			var newLayoutProcessor = new Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.WebFormPrewGenerationProcessor(this, this.GetTreeManager());
			newLayoutProcessor.ProcessForm();
		}
		// The order matters. The error viewer and WTPanel are first loaded from this node, then
		// the layout pass rewrites the form, and last both are reloaded from the model with the
		// true flag so they reflect the processed layout.
		public void UpdateLayout()
		{
			Jalnora.SELDAZO.Common.PanelLayoutHelper.ErrorViewerHelper.LoadXmlInErrorViewerPanel(this);
			Jalnora.SELDAZO.Common.Helpers.WTPanelHelper.LoadXmlInWTPanel(this);

			var newLayoutProcessor = new Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.WebFormPrewGenerationProcessor(this, this.GetTreeManager());
			newLayoutProcessor.ProcessForm();

			Jalnora.SELDAZO.Common.PanelLayoutHelper.ErrorViewerHelper.LoadXmlInErrorViewerPanel(null, this.Model, true);
			Jalnora.SELDAZO.Common.Helpers.WTPanelHelper.LoadXmlInWTPanel(null, this.Model, true);

		}
		// Base keywords are added first, then UC_GridSection is mapped to GridSection_ plus the
		// node name. For a node named Orders the keyword value is GridSection_Orders.
		public override void AddKeywords(Jalnora.SELDAZO.ObjectDesigner.KHTML.Control control)
		{
			base.AddKeywords(control);
			control.Keywords.Add("UC_GridSection", "GridSection_" + this.Name);
		}

		// Fixed at None, so this node does not describe a pop-over itself.
		public Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverTypeEnum PopOverType
		{
			get { return Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverTypeEnum.None; }
		}

		// Returns null, not an empty list. Code that enumerates it must check for null first.
		public IList<Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverSection> PopOverSectionList
		{
			get { return null; }
		}

		// A constant version tag that depends on neither node nor model state.
		public string PopOverVariablesVersion
		{
			get { return "V2"; }
		}

		// Reads the root property on every access, with no caching. IgnoreOnReload and
		// IgnoreOnChange follow the same pattern with their own SmartDevicesProperties keys.
		public bool IgnoreRecalculation
		{
			get
			{
				return this.Model.GetRoot().Properties.GetPropertyValue(Jalnora.SELDAZO.Common.Entities.SmartDevice.SmartDevicesProperties.IGNORE_RECALCULATION).ToBool();
			}
		}

		public bool IgnoreOnReload
		{
			get
			{
				return this.Model.GetRoot().Properties.GetPropertyValue(Jalnora.SELDAZO.Common.Entities.SmartDevice.SmartDevicesProperties.IGNORE_ON_RELOAD).ToBool();
			}
		}

		public bool IgnoreOnChange
		{
			get
			{
				return this.Model.GetRoot().Properties.GetPropertyValue(Jalnora.SELDAZO.Common.Entities.SmartDevice.SmartDevicesProperties.IGNORE_ON_CHANGE).ToBool();
			}
		}
	}
}
