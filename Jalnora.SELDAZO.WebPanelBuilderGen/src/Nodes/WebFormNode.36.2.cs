/*
 * Part of the partial WebFormNode designer root node. The class carries a long list of attributes
 * that declare, by name, the variables, controls and methods the node registers, and it implements
 * many generator and form interfaces. This part adds ProcessTable, which inspects one XML table
 * element from a form layout. It reads the element's controlName attribute and compares it with a
 * fixed set of container names. Depending on the node's HasButtons and HasAttributesInPopOver
 * results, it then searches the element's descendants for the refresh action table and the
 * pop-over consult table. The table node comes back in every path, and this code never touches its
 * attributes or children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.IDE;
using Jalnora.Architecture.Common.Locations;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Logging;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Core.Parsers.CSharp;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.Attributes;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.ManageEvents;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.UI.Controls;
using Jalnora.SELDAZO.UI.Forms;
using Jalnora.SELDAZO.UI.Utilities;
using Jalnora.SELDAZO.UserControlsUtilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormParts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute pairs a definition name with a generated name and flags. Several generated
	// names contain an {InternalName} placeholder, so those variables get per-node names. The
	// NodeDefinition attribute sets Title as its CaptionProperties value and sets
	// InternalNameVisible to false.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.AUTO_GENERATED, "WizardStepCompleted", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.AUTO_GENERATED, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.AUTO_GENERATED, "FoundColumn", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.AUTO_GENERATED, "PopOverControlsItem", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.AUTO_GENERATED, "ModalWindowOrigin", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.AUTO_GENERATED, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.AUTO_GENERATED, "GridColumns", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.AUTO_GENERATED, "CurrentColumn", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.AUTO_GENERATED, "AttributeName", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.AUTO_GENERATED, "WizardItemInCollection", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.AUTO_GENERATED, "WizardItemIndex", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.AUTO_GENERATED, "SavedGridView", true)]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.AUTO_GENERATED, "ColumnTitle", true)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.AUTO_GENERATED, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.AUTO_GENERATED, "WizardMainSDT", true)]
	[ControlDefAttribute("ModalWebComponent", ControlType_Enum.AUTO_GENERATED, ControlVisibilityType_Enum.ANY, "K2BT_ModalWindowComponent", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.AUTO_GENERATED, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.AUTO_GENERATED, "GridConfiguration", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.AUTO_GENERATED, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.AUTO_GENERATED, "GridColumn", true)]
	[ControlDefAttribute("ModalWindow", ControlType_Enum.AUTO_GENERATED, ControlVisibilityType_Enum.ANY, "K2BT_ModalWindow", true)]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.LASTGENERATED, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.LASTGENERATED, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.LASTGENERATED, "PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.USER, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.LASTGENERATED, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.LASTGENERATED, "K2BT_ModalWindow.OnClose", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.INCOLLECTION, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.AUTO_GENERATED, "ControlsListItem", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.AUTO_GENERATED, "ConfirmMessage", true)]
	[ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.AUTO_GENERATED, ControlVisibilityType_Enum.ANY, "K2BT_ConfirmDialog", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.INCOLLECTION, "ConfirmationSubId", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.AUTO_GENERATED, "ConfirmationRequired", true)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.EVENT, MethodVisibilityType_Enum.USER, "'U_OpenPage'", false)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.INCOLLECTION, "ActivityListItem", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.LASTGENERATED, "Refresh", false)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.INCOLLECTION, "ActivityList", true)]
	[MethodDefAttribute("StartPage", MethodType_Enum.EVENT, MethodVisibilityType_Enum.USER, "'U_StartPage'", false)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.PRIVATE, "'ConfirmNo'", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.PRIVATE, "'ConfirmYes'", true)]
	[MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.EVENT, MethodVisibilityType_Enum.USER, "'U_RefreshPage'", false)]
	[MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.INCOLLECTION, "LineSeparatorControlsList", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.AUTO_GENERATED, ControlVisibilityType_Enum.ANY, "PopOver_WC", true)]
	[MethodDefAttribute("Start", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.LASTGENERATED, "Start", false)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.AUTO_GENERATED, ControlVisibilityType_Enum.ANY, "PopOver_UC", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.INCOLLECTION, "GridState", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.AUTO_GENERATED, ControlVisibilityType_Enum.ANY, "PopOver_Section", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.AUTO_GENERATED, "ModalEventProgramName", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.AUTO_GENERATED, "WizardData", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.AUTO_GENERATED, "ModalEventReturnValues", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.AUTO_GENERATED, "ServerNowVariable", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.AUTO_GENERATED, "GridStateFilterValue", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.AUTO_GENERATED, "ServerDateVariable", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.AUTO_GENERATED, "GridStateKey", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.AUTO_GENERATED, ControlVisibilityType_Enum.ANY, "ContextHelpUserControl", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.AUTO_GENERATED, ControlVisibilityType_Enum.ANY, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.AUTO_GENERATED, "HttpRequest", false)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.AUTO_GENERATED, ControlVisibilityType_Enum.ANY, "LineSeparatorUserControl", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.AUTO_GENERATED, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.INCOLLECTION, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.AUTO_GENERATED, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.AUTO_GENERATED, "TrnContextAtt", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.AUTO_GENERATED, "Message", false)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.INCOLLECTION, "InCollection", true)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.AUTO_GENERATED, "Window", false)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.AUTO_GENERATED, "PopOverControls", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Takes an XML table element and returns that same reference from all three exits, so
		// callers can use the return value and the argument interchangeably. The early exit covers
		// protected container tables. The rest of the method only runs XPath queries over the
		// subtree.
		public XmlNode ProcessTable(XmlNode table)
		{
			// Control names of layout containers for context help, line separators and the modal
			// and pop-over area. Membership is an exact, case-sensitive match, because
			// List.Contains uses default string equality.
			List<string> nonDeletableTables = new List<string>() { "Table_ContextHelp", "Table_LineSeparator_ContextHelp_Container", "Table_LineSeparator", "Table_LineSeparatorWithTitle", "Table_ModalAndPopOver" };
			
			// The null check comes first, so a table without a controlName attribute skips the
			// list lookup instead of dereferencing a missing attribute. Such tables continue on to
			// the button and pop-over checks.
			if (table.Attributes["controlName"] != null
					&& nonDeletableTables.Contains(table.Attributes["controlName"].Value))
			{
				// A protected container returns immediately, so the searches below never run for
				// it.
				return table;
			}
			// HasButtons guards the refresh lookup, so the form event chain is only queried when
			// the node reports buttons.
			if (HasButtons())
			{
				// Resolves the generated control name of the form's REFRESH event through the
				// form-event collection built for this node. This generated name is the value
				// matched against controlName in the query below.
				string controlName = FormStructureHelper.GetFormEvents(this).GetFormEvent(FormEventType.REFRESH).GetGeneratedName();
         
				// The leading .// makes the search relative to this table and recursive over every
				// descendant. A match nested several levels deep counts, but the table itself is
				// not tested. For a generated name R, the expression becomes
				// .//table[@controlName='R'].
				XmlNodeList refreshButton = table.SelectNodes(String.Format(".//table[@controlName='{0}']", controlName));
				if (refreshButton.Count > 0)
				{
					// Builds the action wrapper name by prefixing Action_, so a refresh control
					// named R yields Action_R. Only Count > 0 is tested, so one entry is added
					// however many matching tables exist.
					nonDeletableTables.Add(string.Format("Action_{0}", controlName));
				}
			}

			// Same pattern for the pop-over consult action. It runs independently of the refresh
			// check, so one table can add both entries.
			if (HasAttributesInPopOver())
			{
				// A fixed name, unlike the refresh case, which looks its name up from the form
				// events.
				string controlName = "PopOverConsultNode";

				// SelectNodes returns an empty list rather than null when nothing matches, so the
				// Count test below is enough to detect absence.
				XmlNodeList popUpConsultNode = table.SelectNodes(String.Format(".//table[@controlName='{0}']", controlName));
				if (popUpConsultNode.Count > 0)
				{
					nonDeletableTables.Add(string.Format("Action_{0}", controlName));
				}
			}
			
			// Nothing in the subtree is changed in this method, and the node goes back exactly as
			// it was received.
			return table;
		}
	}
}
