/*
 * Declares WebFormNode, a designer root node that implements a long list of generator and form
 * interfaces, and tags it with attributes that name variables, methods and controls. Alongside
 * them sits a private iterator that walks the node's LayoutContent descendants. It hands back, one
 * at a time, those whose ImplementsGrid check is false. Nothing in that iterator runs until a
 * caller enumerates it, and it keeps no state between passes.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.HelperGenerator;
using Jalnora.SELDAZO.Common.Helpers.InteractionsGenerator;
using Jalnora.SELDAZO.Common.Helpers.ItemProperties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.PropertiesDefinitionGenerator;
using Jalnora.SELDAZO.Common.Helpers.SDTValidation;
using Jalnora.SELDAZO.Common.Helpers.WebForm;
using Jalnora.SELDAZO.Common.Structures.WebForm;
using Jalnora.SELDAZO.Common.Structures.WebForm.Attributes;
using Jalnora.SELDAZO.Common.Structures.WebForm.Attributes.Variations;
using Jalnora.SELDAZO.Common.Structures.WebForm.Controls;
using Jalnora.SELDAZO.Common.Structures.WebForm.Controls.Variations;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls.Containers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Patterns;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef entry pairs a key with a visibility level and a
	// second name. That second name can differ from the key, as with SelectedByDefault and
	// GridColumnSelectedByDefault, or carry a braced placeholder, as in
	// MultipleFilterItem_{InternalName}. Many entries end with a true flag while others omit it,
	// and ActivityLogProperty and ActivityLogProperties give only the key. MethodDef entries also
	// state a kind, Event or MethodOrGxEvent, and every ControlDef entry states
	// ControlType_Enum.Table.
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("OpenPage", MethodType_Enum.MethodOrGxEvent, MethodVisibilityType_Enum.Private, "'U_OpenPage'")]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]

	[MethodDef("UserWizardConfirm", MethodType_Enum.MethodOrGxEvent, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.MethodOrGxEvent, MethodVisibilityType_Enum.Private, "'U_RefreshPage'")]
	[MethodDef("StartPage", MethodType_Enum.MethodOrGxEvent, MethodVisibilityType_Enum.Private, "'U_StartPage'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh")]

	[ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]

	[ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]

	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]

	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		/// <summary>
		/// Lazily yields the LayoutContentNode descendants of this form that are not grids, in the
		/// order the search returns them. Because it is an iterator, the search starts only when
		/// the result is first enumerated and starts over on each new enumeration. A caller that
		/// loops over the result twice therefore pays for two walks. An empty search, or one in
		/// which every item is a grid, gives an empty sequence rather than null.
		/// </summary>
		private IEnumerable<LayoutContentNode> GetNonGridLayoutContents()
		{
			// The local refers to the same object as this, so the search below is rooted at this
			// form node and not at any other node of the tree.
			WebFormNode webForm = this;
			// The path uses XPath notation: .// matches LayoutContent elements at any depth
			// beneath the form, not only its direct children. The typed foreach casts every match
			// to LayoutContentNode, so each element the search returns must be of that type. A
			// match of another type would raise InvalidCastException during enumeration, inside
			// the caller's loop rather than when this method is called.
			foreach (LayoutContentNode item in webForm.SelectElements(".//LayoutContent"))
			{
				// Items for which ImplementsGrid returns true are skipped. For example, if the
				// search finds three layout contents and the second is a grid, the caller receives
				// the first and the third, in that order.
				if (!item.ImplementsGrid())
				{
					// Each match is handed out as soon as it is found. A caller that stops early,
					// such as one using First, leaves the remaining matches unchecked and never
					// runs ImplementsGrid on them.
					yield return item;
				}
			}
		}
	}
}
