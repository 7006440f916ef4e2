/*
 * Declares a designer node class whose behaviour is set out almost entirely as attribute metadata.
 * A node definition gives its icon and caption settings. Lists of method, variable and control
 * definitions each pair a key with a generated name, a kind, a visibility and a flag. The class
 * derives from BaseDesignerRootNode and declares many generator and editor interfaces. Its only
 * written member is the command override, which passes the base class's commands through
 * unchanged.
 */
using System.Collections.Generic;

using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Datatypes;
using Jalnora.SELDAZO.ObjectDesigner.Datatypes.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Datatypes.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Datatypes.OfflineCache;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.FactoryObjects.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Web;
using Artech.Architecture.UI.Framework.Generators;
using Artech.Architecture.UI.Framework.Web;
using Artech.Common.Framework;
using Artech.Common.Framework.Diagnostics;
using Artech.Common.Framework.EventProvider;
using Artech.Common.Framework.Output;
using Artech.Common.Framework.Shell;
using Artech.Common.Framework.StatusBar;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.ToolBox;
using Artech.Common.Framework.SolutionExplorer;
using Artech.Common.Framework.Web;
using Artech.Core.UI.Framework.Tabs;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources.Resources;
using LanviRa.Resources;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Primitives;
using Jalnora.SELDAZO.Common.XML;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Helpers.CodeEditor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The definitions that follow are plain data: eleven methods, a long list of variables and
	// twelve controls. Among the methods, the four of kind Internal are all PublicDisabled and
	// target quoted 'U_' names. The seven of kind Description split into four Private and three
	// Public. The PopOver methods target members of PopOver_UC, which is the generated name of the
	// PopOverUserControlName control, so renaming that control's third argument leaves those
	// targets pointing at the old name. Every control is a WebUserControl with Diagnostics
	// visibility and a true flag. Generated names often differ from keys: for example
	// ContextualHelpControlsList becomes ControlsList, and Section_CondConf_DialogInner becomes
	// Section_CondConf_Dialog_Inner.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	#region Generation Methods
    [MethodDef("StartPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.PublicDisabled, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.PublicDisabled, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.PublicDisabled, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Description, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Description, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.PublicDisabled, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Description, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Description, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Description, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Description, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Description, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	#endregion
	#region Generation Variables
    [VariableDef("Message", VariableVisibilityType_Enum.PublicOutput, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.PublicOutput, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.PublicOutput, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PublicInput, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.PublicInput, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PublicOutput, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PublicOutput, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.PublicInput, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PublicOutput, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.PublicOutput, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.PublicOutput, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PublicOutput, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PublicInput, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PublicInput, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PublicInput, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PublicInput, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PublicOutput, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PublicOutput, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PublicOutput, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PublicInput, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.PublicOutput, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.PublicOutput, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.PublicOutput, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PublicOutput, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.PublicOutput, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.PublicOutput, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PublicOutput, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PublicOutput, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PublicOutput, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PublicOutput, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.PublicOutput, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PublicOutput, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PublicOutput, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PublicOutput, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.PublicOutput, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.PublicOutput, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PublicOutput, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PublicOutput, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PublicOutput, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    #endregion
    #region Generation Controls
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "LineSeparatorUserControl", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverSection", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Diagnostics, "PopOver_WC", true)]
	#endregion

public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region Override members

		// Being an iterator, this method does no work when called: base.GetCommands is only
		// invoked once a caller starts enumerating, and again on every fresh enumeration. Callers
		// therefore see the same commands, in the same order, that the base class yields at that
		// moment, with nothing added, removed or reordered. A command specific to this node would
		// be yielded before or after the loop, which also fixes its position in any list built
		// from the sequence. If the override were removed entirely, the result would be the same,
		// since the loop adds nothing of its own.
		public override IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Each base command is handed to the caller as soon as the base sequence produces it,
			// so nothing is buffered and a caller that stops early never pulls the rest. Any
			// exception the base enumeration throws, including a NullReferenceException if it
			// returned null, surfaces during the caller's enumeration rather than at the call to
			// GetCommands. The element type already matches, so the foreach variable introduces no
			// cast that could fail.
			foreach(IBaseDesignerNodeCommand command in base.GetCommands())
				yield return command;
		}
		#endregion
	}
}
