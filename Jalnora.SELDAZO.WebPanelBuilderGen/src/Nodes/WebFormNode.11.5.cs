/*
 * Declares, through attributes on a partial node class, the variables, controls and events a
 * generated web panel can use, and builds the matching variable objects for that panel's variables
 * part. The iterator below runs through a fixed series of sections. A few variables are always
 * produced. The rest appear only when the designer tree holds the feature that needs them, such as
 * grids that keep state or filter values, a conditional confirm, a wizard, pop-overs, activity
 * logging or a design system. Each item pairs a new Variable with either a key declared by a
 * VariableDef here or a name computed at run time. Because the method is lazy, its feature checks
 * run while the caller enumerates, and every enumeration builds new Variable objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Types.GUIDesign;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using Artech.Udm.Framework.Handlers;
using Artech.Udm.Framework.Navigation;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers.TypeProvider;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Dynamicity;
using Jalnora.SELDAZO.Common.Helpers.PopOver.Generation;
using Jalnora.SELDAZO.ObjectDesigner.Generator.XmlCompressor;
using Jalnora.SELDAZO.ObjectDesigner.Generator.XmlCompressor.XmlProcessingActions;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.TypesHelpers;
using LanviRa.Utils.UI;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Services;

using Artech.Genexus.Common.Objects.Patterns;
using Jalnora.SELDAZO.Common.Helpers.CommandsExecutor;
using Artech.Genexus.Common.Helpers.TemplateEngine;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Architecture.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Definitions

	// Each literal key that __Variables passes to FormVariable, such as "TrnContext" or
	// "GridStateKey", is the first argument of one of these VariableDef attributes. Several
	// declared keys, for example "Session", "Guid" or "CurrentColumn", are not produced by
	// __Variables. The third argument is the variable name written into generated code, and
	// "{InternalName}" is a placeholder within it. The last flag differs between entries, so copy
	// it exactly when adding a definition.
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.HiddenInternalOnly, "WizardStepCompleted", visibleInLocalGen: true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.HiddenInternalOnly, "PopOverSelectedUrl", visibleInLocalGen: true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.HiddenInternalOnly, "FoundColumn", visibleInLocalGen: true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.HiddenInternalOnly, "PopOverControlsItem", visibleInLocalGen: true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.HiddenInternalOnly, "ModalWindowOrigin", visibleInLocalGen: true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.HiddenInternalOnly, "MultipleFilterItem_{InternalName}", visibleInLocalGen: true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.HiddenInternalOnly, "GridColumns", visibleInLocalGen: true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.HiddenInternalOnly, "CurrentColumn", visibleInLocalGen: true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.HiddenInternalOnly, "AttributeName", visibleInLocalGen: true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.HiddenInternalOnly, "WizardItemInCollection", visibleInLocalGen: true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.HiddenInternalOnly, "WizardItemIndex", visibleInLocalGen: true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.HiddenInternalOnly, "SavedGridView", visibleInLocalGen: true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.HiddenInternalOnly, "ColumnTitle", visibleInLocalGen: true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.HiddenInternalOnly, "K2BFilterValuesSDTItem_{InternalName}", visibleInLocalGen: true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.HiddenInternalOnly, "WizardMainSDT", visibleInLocalGen: true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisibleAndNotReadable, "K2BT_ModalWindowComponent", visibleInLocalGen: true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.HiddenInternalOnly, "GridColumnSelectedByDefault", visibleInLocalGen: true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.HiddenInternalOnly, "GridConfiguration", visibleInLocalGen: true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.HiddenInternalOnly, "K2BFilterValuesSDT_{InternalName}", visibleInLocalGen: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.HiddenInternalOnly, "GridColumn", visibleInLocalGen: true)]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisibleAndNotReadable, "K2BT_ModalWindow", visibleInLocalGen: true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.NotVisibleWithCode, "GlobalEvents.K2BT_ModalConfirmed", visibleInLocalGen: true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.NotVisibleWithCode, "GlobalEvents.K2BT_ModalCancelled", visibleInLocalGen: true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.NotVisibleWithCode, "PopOver_UC.ClearComponent", visibleInLocalGen: true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisibleWithEventName, "'U_WizardConfirm'", visibleInLocalGen: true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.NotVisibleWithCode, "PopOver_UC.ActivateComponent", visibleInLocalGen: true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.NotVisibleWithCode, "K2BT_ModalWindow.OnClose", visibleInLocalGen: true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.VisibleAndEnabled, "ControlsList", visibleInLocalGen: true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.HiddenInternalOnly, "ControlsListItem", visibleInLocalGen: true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.HiddenInternalOnly, "ConfirmMessage", visibleInLocalGen: true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisibleAndNotReadable, "K2BT_ConfirmDialog", visibleInLocalGen: true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.VisibleAndEnabled, "ConfirmationSubId", visibleInLocalGen: true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.VisibleAndEnabled, "GlobalEvents.K2B_WizardConfirm", visibleInLocalGen: true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.HiddenInternalOnly, "ConfirmationRequired", visibleInLocalGen: true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisibleWithEventName, "'U_OpenPage'", visibleInLocalGen: false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.VisibleAndEnabled, "ActivityListItem", visibleInLocalGen: true)]
	[MethodDef("Refresh", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.NotVisibleWithCode, "Refresh", visibleInLocalGen: false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.VisibleAndEnabled, "ActivityList", visibleInLocalGen: true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisibleWithEventName, "'U_StartPage'", visibleInLocalGen: false)]
	[MethodDef("ConfirmNo", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.VisibleAndEnabled, "'ConfirmNo'", visibleInLocalGen: true)]
	[MethodDef("ConfirmYes", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.VisibleAndEnabled, "'ConfirmYes'", visibleInLocalGen: true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.VisibleAndEnabled, "K2BT_ConfirmDialog.OnCancelClicked", visibleInLocalGen: true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisibleWithEventName, "'U_RefreshPage'", visibleInLocalGen: false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.VisibleAndEnabled, "K2BT_ConfirmDialog.OnOKClicked", visibleInLocalGen: true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.VisibleAndEnabled, "LineSeparatorControlsList", visibleInLocalGen: true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisibleAndNotReadable, "PopOver_WC", visibleInLocalGen: true)]
	[MethodDef("Start", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.NotVisibleWithCode, "Start", visibleInLocalGen: false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisibleAndNotReadable, "PopOver_UC", visibleInLocalGen: true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.VisibleAndEnabled, "GridState", visibleInLocalGen: true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisibleAndNotReadable, "PopOver_Section", visibleInLocalGen: true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.HiddenInternalOnly, "ModalEventProgramName", visibleInLocalGen: true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.HiddenInternalOnly, "WizardData", visibleInLocalGen: true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.HiddenInternalOnly, "ModalEventReturnValues", visibleInLocalGen: true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.HiddenInternalOnly, "ServerNowVariable", visibleInLocalGen: true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.HiddenInternalOnly, "GridStateFilterValue", visibleInLocalGen: true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.HiddenInternalOnly, "ServerDateVariable", visibleInLocalGen: true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.HiddenInternalOnly, "GridStateKey", visibleInLocalGen: true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisibleAndNotReadable, "ContextHelpUserControl", visibleInLocalGen: true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisibleAndNotReadable, "Table_LineSeparator_ContextHelp_Container", visibleInLocalGen: true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.HiddenInternalOnly, "HttpRequest", visibleInLocalGen: false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisibleAndNotReadable, "LineSeparatorUserControl", visibleInLocalGen: true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.HiddenInternalOnly, "LineSeparatorControlsListItem", visibleInLocalGen: true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.VisibleAndEnabled, "MultiRowCurrentIndex", visibleInLocalGen: true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.HiddenInternalOnly, "TrnContext", visibleInLocalGen: false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.HiddenInternalOnly, "TrnContextAtt", visibleInLocalGen: false)]
	[VariableDef("Message", VariableVisibilityType_Enum.HiddenInternalOnly, "Message", visibleInLocalGen: false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.VisibleAndEnabled, "InCollection", visibleInLocalGen: true)]
	[VariableDef("Window", VariableVisibilityType_Enum.HiddenInternalOnly, "Window", visibleInLocalGen: false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.HiddenInternalOnly, "PopOverControls", visibleInLocalGen: true)]
	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

		// Produces, in a fixed order, one FormVariable per variable the panel needs; the caller
		// sees "Window" first and any design system options last. Each section creates a fresh
		// Variable on varPart, types it, and yields it under its key. The shared locals only carry
		// the value being yielded, so reusing them never aliases earlier results. As an iterator,
		// nothing here runs until the first MoveNext.
		IEnumerable<FormVariable> __Variables(VariablesPart varPart)
		{
			Variable variable = null;
			FormVariable formVariablePart = null;
			// The part must belong to a WebPanel: with any other object the as-cast gives null,
			// and the first webPanel.Model access below throws once enumeration starts.
			WebPanel webPanel = varPart.KBObject as WebPanel;

			#region Window

			variable = new Variable(varPart);

			// SetAttribute receives a type name string and the model, and types the variable from
			// it; the same pattern serves every attribute- or SDT-based variable below.
			CodeParseUtility.SetAttribute(webPanel.Model, "Window", variable);

			formVariablePart = new FormVariable(variable, "Window");

			yield return formVariablePart;
			#endregion
			#region Message

			variable = new Variable(varPart);

			// Message is typed by the qualified name module plus type through SetType, not through
			// SetAttribute like its neighbours.
			variable.SetType(Part.Model, "GeneXus.Common.Messages", "Message");

			formVariablePart = new FormVariable(variable, "Message");

			yield return formVariablePart;
			#endregion
			#region K2BTrnContext
			// The transaction context pair is always emitted: the collection under "TrnContext"
			// and its attribute item under "TrnContextAtt".
			variable = new Variable(varPart);

			CodeParseUtility.SetAttribute(webPanel.Model, "K2BTrnContext", variable);

			formVariablePart = new FormVariable(variable, "TrnContext");

			yield return formVariablePart;
			#endregion

			#region K2BTrnContext.Attribute
			variable = new Variable(varPart);

			CodeParseUtility.SetAttribute(webPanel.Model, "K2BTrnContext.Attribute", variable);

			formVariablePart = new FormVariable(variable, "TrnContextAtt");

			yield return formVariablePart;
			#endregion
			#region ContextualHelpControlsList

			// Contextual help variables exist only for the abstract layout generator, and only
			// when some variable node has help text.
			if (WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
			{
				// The queries keep only Variable and SDTVariable nodes whose ContextualHelpValue
				// attribute is not empty, so nodes with a blank value add no help list.
				IEnumerable<BaseDesignerNode> helpVariables = SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
				IEnumerable<BaseDesignerNode> helpSDTVariables = SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");

				// Union removes nodes found by both queries, and Any stops at the first match, so
				// one helped variable is enough to emit the list and its item together.
				if (helpVariables.Union(helpSDTVariables).Any())
				{
					variable = new Variable(varPart);

					CodeParseUtility.SetAttribute(webPanel.Model, "K2BControlsList", variable);

					formVariablePart = new FormVariable(variable, "ContextualHelpControlsList");
					yield return formVariablePart;

					variable = new Variable(varPart);

					CodeParseUtility.SetAttribute(webPanel.Model, "K2BControlsList.ControlsListItem", variable);

					formVariablePart = new FormVariable(variable, "ContextualHelpControlsListItem");
					yield return formVariablePart;
				}
			}
			#endregion
			#region HttpRequest
			// HttpRequest is unconditional, like Window, Message and the transaction context.
			variable = new Variable(varPart);

			CodeParseUtility.SetAttribute(webPanel.Model, "HttpRequest", variable);

			formVariablePart = new FormVariable(variable, "HttpRequest");

			yield return formVariablePart;
			#endregion
			#region K2BGridState
			// SelectGrids is queried again by every section, so each condition reflects the tree
			// at that moment. A single grid using grid state is enough to emit all three state
			// variables.
			if (SelectGrids().Any(UsesGridState))
			{
				// From here on most variables go through InitializeVariable before being typed,
				// unlike the earlier bare constructions.
				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				// The key is a plain VARCHAR, while the state and its filter value take their
				// types from the K2BGridState attribute paths.
				variable.Type = eDBType.VARCHAR;

				formVariablePart = new FormVariable(variable, "GridStateKey");

				yield return formVariablePart;

				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				CodeParseUtility.SetAttribute(webPanel.Model, "K2BGridState", variable);

				formVariablePart = new FormVariable(variable, "GridState");

				yield return formVariablePart;

				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				CodeParseUtility.SetAttribute(webPanel.Model, "K2BGridState.FilterValue", variable);

				formVariablePart = new FormVariable(variable, "GridStateFilterValue");

				yield return formVariablePart;
			}
			#endregion
			#region MultiRowCurrentIndex

			// One NUMERIC index is shared by the panel, emitted when any grid needs it.
			if (SelectGrids().Any(UsesMultiRowIndex))
			{
				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				variable.Type = eDBType.NUMERIC;

				formVariablePart = new FormVariable(variable, "MultiRowCurrentIndex");

				yield return formVariablePart;
			}

			#endregion
			#region K2BFilterValuesSDT
			// The filter SDT and its item always appear together; the multiple-values item is
			// added only inside this branch.
			if (SelectGrids().Any(UsesFilterValues))
			{
				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				// Description is cleared before typing on both filter variables, and only here.
				variable.Description = string.Empty;

				CodeParseUtility.SetAttribute(webPanel.Model, "K2BFilterValuesSDT", variable);

				formVariablePart = new FormVariable(variable, "K2BFilterValuesSDT");

				yield return formVariablePart;

				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				variable.Description = string.Empty;

				CodeParseUtility.SetAttribute(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem", variable);

				formVariablePart = new FormVariable(variable, "K2BFilterValuesSDTItem");

				yield return formVariablePart;

				// This is checked only when some grid already uses filter values. A panel whose
				// grids use multiple filter values but no filter values gets no
				// MultipleFilterItem.
				if (SelectGrids().Any(UsesMultipleFilterValues))
				{
					variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

					CodeParseUtility.SetAttribute(webPanel.Model, "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem", variable);

					formVariablePart = new FormVariable(variable, "MultipleFilterItem");

					yield return formVariablePart;
				}
			}
			#endregion
			#region SavedGridView
			// The attribute string passed here contains a comma and a second name, unlike the
			// other SetAttribute arguments, and it is passed as written.
			if (SelectGrids().Any(UsesSavedGridViews))
			{
				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				CodeParseUtility.SetAttribute(webPanel.Model, "SavedGridViewSDT, LanviRa.IntegrationProcedures", variable);

				formVariablePart = new FormVariable(variable, "SavedGridView");

				yield return formVariablePart;
			}
			#endregion
			#region K2BActivityList
			// The activity list and its item are emitted for every panel, independent of the
			// activity log settings further down.
			variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

			CodeParseUtility.SetAttribute(webPanel.Model, "K2BActivityList", variable);

			formVariablePart = new FormVariable(variable, "ActivityList");

			yield return formVariablePart;
			#endregion
			#region K2BActivityList.K2BActivityListItem
			variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

			CodeParseUtility.SetAttribute(webPanel.Model, "K2BActivityList.K2BActivityListItem", variable);

			formVariablePart = new FormVariable(variable, "ActivityListItem");

			yield return formVariablePart;
			#endregion
			#region ConditionalConfirm
			// The three confirm variables come as a group: a CHARACTER message, a BOOLEAN flag and
			// a CHARACTER sub-id.
			if (HasConditionalConfirm())
			{
				// The message variable skips InitializeVariable and sets its type through an
				// object initializer.
				variable = new Variable(varPart) { Type = eDBType.CHARACTER };

				formVariablePart = new FormVariable(variable, "ConfirmMessage");

				yield return formVariablePart;

				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				variable.Type = eDBType.BOOLEAN;

				formVariablePart = new FormVariable(variable, "ConfirmationRequired");

				yield return formVariablePart;

				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				variable.Type = eDBType.CHARACTER;

				formVariablePart = new FormVariable(variable, "ConfirmationSubId");

				yield return formVariablePart;
			}
			#endregion
			#region InCollection

			// Any MultipleSelection element anywhere in the tree adds the BOOLEAN "InCollection"
			// flag; null means none was found.
			if (SelectElement("//MultipleSelection") != null)
			{
				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				variable.Type = eDBType.BOOLEAN;

				formVariablePart = new FormVariable(variable, "InCollection");

				yield return formVariablePart;
			}

			#endregion
			#region K2BGridColumns
			// Column collection and item are emitted together when some grid allows columns to be
			// chosen at run time.
			if (FoundGridWithRuntimeSelection())
			{
				variable = new Variable(varPart);

				CodeParseUtility.SetAttribute(webPanel.Model, "K2BGridColumns", variable);

				formVariablePart = new FormVariable(variable, "GridColumns");

				yield return formVariablePart;

				variable = new Variable(varPart);

				CodeParseUtility.SetAttribute(webPanel.Model, "K2BGridColumns.K2BGridColumnsItem", variable);

				formVariablePart = new FormVariable(variable, "GridColumn");

				yield return formVariablePart;
			}
			#endregion
			#region GridConfiguration
			if (FoundGridWithGridConfiguration())
			{
				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				CodeParseUtility.SetAttribute(webPanel.Model, "K2BGridConfiguration", variable);

				formVariablePart = new FormVariable(variable, "GridConfiguration");

				yield return formVariablePart;
			}
			#endregion
			#region Server date variables
			// A semantic date range filter needs both the server date (DATE) and the server
			// timestamp (DATETIME).
			if (IncludesSemanticDateRangeFilter())
			{
				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				variable.Type = eDBType.DATE;

				formVariablePart = new FormVariable(variable, "ServerDateVariable");

				yield return formVariablePart;

				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				variable.Type = eDBType.DATETIME;

				formVariablePart = new FormVariable(variable, "ServerNowVariable");

				yield return formVariablePart;
			}
			#endregion
			#region Wizard
			// The wizard section always yields the CHARACTER data and BOOLEAN step flag. It then
			// yields the main SDT when one exists, a typed item per qualifying grid, and two
			// shared helpers when at least one grid qualified.
			if (IsInsideWizard())
			{
				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				variable.Type = eDBType.CHARACTER;

				formVariablePart = new FormVariable(variable, "WizardData");

				yield return formVariablePart;

				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				variable.Type = eDBType.BOOLEAN;

				formVariablePart = new FormVariable(variable, "StepCompleted");

				yield return formVariablePart;

				// When this returns null, WizardMainSDT is not yielded, but the loop below still
				// passes the value to SetType and GetSDTLevelDefinition.
				var mainWizardSDT = GetMainWizardSDT();

				if (mainWizardSDT != null)
				{
					variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

					variable.SetType(mainWizardSDT);

					formVariablePart = new FormVariable(variable, "WizardMainSDT");

					yield return formVariablePart;
				}

				BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
				BaseCollection<string> collectionFields = new BaseCollection<string>();
				// The helper fills both collections passed in; only collectionFields is read
				// afterwards, to decide which grids qualify.
				GetWizardSDTFields(wizardSDTFields, collectionFields);

				// The flag records whether the loop yielded at least one per-grid item, so the
				// shared helpers are emitted once, not once per grid.
				bool wizardItemInCollection = false;

				foreach (BaseGridNode grid in SelectGrids())
				{
					// Grids whose selection initialization is not generated from the collection
					// fields are skipped without yielding anything.
					if (!ShouldGenerateSelectionInitialization(grid, collectionFields))
						continue;

					wizardItemInCollection = true;

					// These names are computed from the grid name rather than declared by a
					// VariableDef. Example: three grids of which two qualify yield two item
					// variables, then WizardItemInCollection and WizardItemIndex.
					string itemName = GetWizardSDTItemInternalName(grid.Name);

					variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

					// The item is typed to the level of the main SDT that GetSDTLevelDefinition
					// finds for this grid's name.
					variable.SetType(mainWizardSDT, GetSDTLevelDefinition(mainWizardSDT, grid.Name));

					formVariablePart = new FormVariable(variable, itemName);

					yield return formVariablePart;
				}

				// Both helpers depend on the flag: a BOOLEAN marker and a NUMERIC index.
				if (wizardItemInCollection)
				{
					variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

					variable.Type = eDBType.BOOLEAN;

					formVariablePart = new FormVariable(variable, "WizardItemInCollection");

					yield return formVariablePart;

					variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

					variable.Type = eDBType.NUMERIC;

					formVariablePart = new FormVariable(variable, "WizardItemIndex");

					yield return formVariablePart;
				}
			}
			#endregion
			#region K2BPopOver
			// Pop-overs need three variables together: the controls collection, one item, and the
			// selected URL.
			if (HasPopOvers())
			{
				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				CodeParseUtility.SetAttribute(webPanel.Model, "K2BPopOver", variable);

				formVariablePart = new FormVariable(variable, "PopOverControlsSDT");

				yield return formVariablePart;

				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				CodeParseUtility.SetAttribute(webPanel.Model, "K2BPopOver.K2BPopOverItem", variable);

				formVariablePart = new FormVariable(variable, "PopOverControlsSDTItem");

				yield return formVariablePart;

				variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

				// The URL variable takes no attribute type; it is based on the domain named by the
				// qualified name "GeneXus"/"Url" in the model.
				variable.DomainBasedOn = Domain.Get(Part.Model, new QualifiedName("GeneXus", "Url"));

				formVariablePart = new FormVariable(variable, "PopOverSelectedUrl");

				yield return formVariablePart;
			}
			#endregion
			#region ActivityLogProperty
			// The || short-circuits, so GetActionNodes is only evaluated when the panel-level
			// setting is not Yes. Otherwise one action using the activity log is enough.
			if (ActivityLogValue == ActivityLogValue.Yes || GetActionNodes().Any(ActionUsesActivityLog))
			{
				// Each definition supplies both the variable name and the type string, so the
				// count and names follow ActivityLog.Variables() rather than this class's
				// attributes.
				foreach (VariableDefinition logVariable in ActivityLog.Variables())
				{
					variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

					CodeParseUtility.SetAttribute(webPanel.Model, logVariable.Type, variable);

					formVariablePart = new FormVariable(variable, logVariable.Name);

					yield return formVariablePart;
				}
			}
			#endregion
			#region Design system options
			// This direct cast throws InvalidCastException if the object is not a property bag,
			// and unlike the as-cast above it never yields null.
			IPropertyBag objectProperties = (IPropertyBag)Part.KBObject;

			// The design system check takes the model plus the object's design system and master
			// page property values.
			if (DesignSystemManagement.HasDesignSystem(Part.Model, ObjectProperties.DesignSystem.GetValue(objectProperties), ObjectProperties.MasterPage.GetValue(objectProperties)))
			{
				// Each option definition sets its own variable's type through SetVariableType, and
				// its Name becomes the FormVariable key.
				foreach (VariableDefinition optionVariable in DesignSystemManagement.DefineOptionsCodeVariables())
				{
					variable = CodeParseUtility.InitializeVariable(new Variable(varPart));

					optionVariable.SetVariableType(variable);

					formVariablePart = new FormVariable(variable, optionVariable.Name);

					yield return formVariablePart;
				}
			}
			#endregion
		}

	}

}
