/*
 * Holds the WebForm root designer node's lists of controls that need a line separator or
 * contextual help, walks the node's own tree to find its action nodes, and supplies the commands
 * that add grids, attributes, SDTs and multiple selection to it. The attributes on the class
 * declare the variables, controls and methods the node contributes. Callers fill the two
 * registries through the Add methods and read them back through the Get methods. Those getters
 * hand out the same live collections the node keeps, so anything a caller changes is seen by the
 * node. Both Actions and GetCommands are lazy iterators, so nothing runs until they are
 * enumerated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Runtime;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.VisualComponents;
using Artech.UDM.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Components;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Genexus.Common.Entities;
using Artech.Common.Helpers.Structure;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts.Variables;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Genexus.Common.Parts.Attributes.GridNode;
using Artech.Genexus.Common.ReservedWords;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Infrastructure.TypesDictionary;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Strings;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Enums;
using Artech.Genexus.Common.ReservedWords.Legacy;
using Artech.Architecture.Common.Exceptions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Attributes;
using Jalnora.SELDAZO.Common.Helpers.Grids;
using Jalnora.SELDAZO.Common.Helpers.Transactions;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Utils;
using Artech.Genexus.Common.Parts.Data;
using Artech.Genexus.Common.Types.TypeHandlers;
using Artech.Genexus.Common.Objects.Advanced;
using Jalnora.SELDAZO.Common.Helpers.CodeParse;
using Artech.Common;
using Artech.Architecture.UI.Framework.Services.Icons;

using Artech.Genexus.Common.Attributes;
using Artech.Genexus.Common.Compatibility;

using Artech.Common.Diagnostics.Logging;
using Jalnora.SELDAZO.Common.Constants.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridBuilder;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizards;
using Artech.Genexus.Common.Converters;
using LanviRa.JavaCommon;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizards.MultipleSelectionElements;

using Resources = Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources;
using LanviRa.Utils;
using Artech.Genexus.Common.Parts.SDT.Grid;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Scripting;
using Artech.Architecture.UI.Framework.UI.Controls;
using Artech.GXplorer.Navigation;
using Jalnora.SELDAZO.Common.Helpers.Events;
using Jalnora.SELDAZO.Common.Helpers.Helpers.Key;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers.Helpers.Variables;
using Jalnora.SELDAZO.Common.Helpers.Others;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{		
	// The variables declared here pair an identifier with an Internal or Net visibility and a
	// name. In some entries the name differs from the identifier, as ContextualHelpControlsList
	// becomes ControlsList, and three names carry an {InternalName} token. The ControlDef entries
	// below all use default(ControlType_Enum) and Internal visibility, and their actionName can
	// differ from the first string, as PopOverSection becomes PopOver_Section. Some MethodDef
	// targets are quoted, such as 'U_RefreshPage', while others are dotted, such as
	// PopOver_UC.ActivateComponent. PopOver_UC matches the actionName of the
	// PopOverUserControlName control, so renaming one of them without the other breaks that link.
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Net, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Net, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Net, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Net, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Net, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Net, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Net, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Net, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
				 InternalNameVisible = false,
				 CaptionProperties = "Title")]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "I_ButtonConfirmNo")]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "ContextHelpUserControl")]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "Section_CondConf_Dialog")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "PopOver_Section")]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "Section_CondConf_Dialog_Inner")]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "Confirm_Hidden_ActionsTable")]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "TableConditionalConfirm")]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "PopOver_UC")]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), controlVisibility: ControlVisibilityType_Enum.Internal, actionName: "PopOver_WC")]
	[MethodDef("RefreshPage", MethodType_Enum.Shared, MethodVisibilityType_Enum.Internal, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Instance, default(MethodVisibilityType_Enum), "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Shared, MethodVisibilityType_Enum.Internal, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Shared, MethodVisibilityType_Enum.Internal, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Instance, default(MethodVisibilityType_Enum), "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Instance, MethodVisibilityType_Enum.Other, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Instance, MethodVisibilityType_Enum.Other, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Instance, default(MethodVisibilityType_Enum), "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Shared, MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'", true)]
	[MethodDef("Start", MethodType_Enum.Instance, MethodVisibilityType_Enum.Other, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Instance, MethodVisibilityType_Enum.Other, "Refresh", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
              IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands,
              INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
              ILanviRaPreview, WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Maps each control name to the list of owners whose help it shows. The field is public,
		// so code can also change it directly without going through AddContextualHelpControl.
		public Dictionary<string, List<string>> contextualHelpControls = new Dictionary<string, List<string>>();
		// Dictionary.Add throws an ArgumentException when controlName is already a key, and an
		// ArgumentNullException when it is null. Registering the same control twice therefore
		// fails instead of merging the two owner lists. The helpOwners list is stored by
		// reference, so later changes the caller makes to it show up in this registry.
		public void AddContextualHelpControl(string controlName, List<string> helpOwners)
		{
			contextualHelpControls.Add(controlName, helpOwners);
		}

		// Unlike the contextual help dictionary, this list does no duplicate check. Adding "Grid1"
		// twice leaves two "Grid1" entries, and anything that walks the list will see that control
		// twice.
		public List<string> lineSeparatorControls = new List<string>();
		// Appends in call order with no validation, so null names are accepted as well.
		public void AddLineSeparatorControl(string controlName)
		{
			lineSeparatorControls.Add(controlName);
		}

		// Returns the node's own list, not a copy. A caller that clears or edits the result
		// changes what the node holds.
		public List<string> GetLineSeparatorControls()
		{
			return lineSeparatorControls;
		}

		// Returns the live dictionary, so a caller's edits through the result land directly in the
		// node's registry.
		public Dictionary<string, List<string>> GetContextualHelpControls()
		{
			return contextualHelpControls;
		}

		// Enumerates every ActionNode in this node's subtree, including the root if it were one,
		// as a depth-first walk on an explicit stack. Children are pushed in order and popped in
		// reverse, so later siblings come out first. For example, if the root has children A and B
		// and A has a child A1, the pops run root, B, A, A1. If all three children are actions,
		// the result order is B, A, A1. Callers must not assume the results follow document order.
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				// A stack instead of recursion keeps deep trees from growing the call stack. Being
				// an iterator, the walk also advances only as far as the consumer reads.
				Stack<BaseDesignerNode> baseToVisit = new Stack<BaseDesignerNode>();
				baseToVisit.Push(this);
				while (baseToVisit.Count > 0)
				{
					BaseDesignerNode visitedElement = baseToVisit.Pop();
					// The type test does not stop the descent. An action nested inside another
					// action is still returned, after its parent.
					if (visitedElement is ActionNode)
						yield return (ActionNode)visitedElement;
					// A node whose Children is null is treated as a leaf. Without this check, the
					// foreach would throw on such nodes.
					if (visitedElement.Children != null)
						foreach (BaseDesignerNode element in visitedElement.Children)
						{
							baseToVisit.Push(element);
						}
				}
			}
		}

		// Yields eight commands in a fixed order: grids from a transaction, a data provider and an
		// SDT; attributes from the same three sources; then SDT and multiple selection. Each
		// enumeration creates new instances, so enumerating twice gives distinct command objects
		// rather than shared ones. A menu built from this follows the yield order.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
			yield return new WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
			yield return new WebPanelBuilderGen.Commands.CommandAddGridFromSDT();
			yield return new WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
			yield return new WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
			yield return new WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
			yield return new WebPanelBuilderGen.Commands.CommandAddSDT();
			yield return new WebPanelBuilderGen.Commands.CommandAddMultipleSelection();
		}
	}
}
