/*
 * Generates GeneXus-style event source text for a web form designer node. The class-level
 * attributes declare the controls, methods and variables that the generated web panel needs. The
 * methods append lines to a StringBuilder supplied by the caller. A grid's refresh code depends on
 * its kind: multi-row list, SDT-based single-row form, or paged SDT grid. Wizard support finds the
 * first WizardMain element in the node tree and resolves the wizard SDT variable name. It then
 * emits lines that load that SDT, restore it from JSON, or refresh the grids bound to it.
 */
using Artech.Architecture.Language.Parser;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WorkWithForWeb;
using Artech.Genexus.Common.Parts.IF;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Udm.Framework.Expressions;
using Artech.Genexus.Common.Expressions.SDT;
using Artech.Genexus.Common.Objects.WorkWithForWeb;
using Jalnora.SELDAZO.Common.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Validations;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Entities;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region "Standard Controls"

	// Each ControlDef ties a designer key to a control type, a visibility and the control name
	// used in the generated form. The regions only group these declarations; every attribute here
	// applies to the WebFormNode class further down.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.I_WCUserControl, ControlVisibilityType_Enum.PublicNeeded, "ContextHelpUserControl")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.I_Button, ControlVisibilityType_Enum.PublicNeeded, "I_ButtonConfirmYes")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.I_WCUserControl, ControlVisibilityType_Enum.PublicNeeded, "LineSeparatorUserControl")]

	#endregion

	#region "Methods"

	[MethodDef("PopOverClearComponent", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]

	#endregion

	#region "Standard Controls"

	[ControlDef("TableConditionalConfirm", ap:ControlType_Enum.I_Table, sp:ControlVisibilityType_Enum.PublicNeeded, strTab:"TableConditionalConfirm")]
	[ControlDef("Confirm_Hidden_ActionsTable", ap:ControlType_Enum.I_Table, sp:ControlVisibilityType_Enum.PublicNeeded, strTab:"Confirm_Hidden_ActionsTable")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ap:ControlType_Enum.I_Table, sp:ControlVisibilityType_Enum.PublicNeeded, strTab:"Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("Section_CondConf_DialogInner", ap:ControlType_Enum.I_Section, sp:ControlVisibilityType_Enum.PublicNeeded, strTab:"Section_CondConf_Dialog_Inner")]
	[ControlDef("ButtonConfirmNo", ap:ControlType_Enum.I_Button, sp:ControlVisibilityType_Enum.PublicNeeded, strTab:"I_ButtonConfirmNo")]
	[ControlDef("Section_CondConf_Dialog", ap:ControlType_Enum.I_Section, sp:ControlVisibilityType_Enum.PublicNeeded, strTab:"Section_CondConf_Dialog")]

	#endregion

	#region "Methods"

	// these three explicit declarations are just to keep the exact order of declaration in this file
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicNeeded, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicNeeded, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicNeeded, "'U_OpenPage'", false)]
	// this explicit declaration is to keep the necessary Start method
	[MethodDef("Start", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicNeeded, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Server, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("ConfirmNo", MethodType_Enum.Server, MethodVisibilityType_Enum.Public, strMethod: "'ConfirmNo'")]
	[MethodDef("ConfirmYes", MethodType_Enum.Server, MethodVisibilityType_Enum.Public, strMethod: "'ConfirmYes'")]
	#endregion
	#region "Standard Controls"

	[ControlDef("PopOverSection", ap: ControlType_Enum.I_Section, sp: ControlVisibilityType_Enum.PublicNeeded, strTab: "PopOver_Section")]
	#endregion

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	#region "Standard Controls"

	[ControlDef("PopOverUserControlName", ap: ControlType_Enum.I_WCUserControl, sp: ControlVisibilityType_Enum.PublicNeeded, strTab: "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ap: ControlType_Enum.I_WebComponent, sp: ControlVisibilityType_Enum.PublicNeeded, strTab: "PopOver_WC")]

	#endregion
	#region "Variables"

	// Declare variables in here:

	[VariableDef("Message", VariableVisibilityType_Enum.PrivateNeeded, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PrivateNeeded, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.PrivateNeeded, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PublicNeeded, strName: "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.PublicNeeded, strName: "InCollection")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PrivateNeeded, strName: "GridStateFilterValue")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PrivateNeeded, strName: "ServerDateVariable")]
	[VariableDef("GridState", VariableVisibilityType_Enum.PublicNeeded, strName: "GridState")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PrivateNeeded, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PrivateNeeded, strName: "GridStateKey")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PrivateNeeded, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PrivateNeeded, strName: "ConfirmationRequired")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PublicNeeded, strName: "ConfirmationSubId")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.PublicNeeded, strName: "ActivityListItem")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.PublicNeeded, strName: "ActivityList")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PublicNeeded, strName: "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PrivateNeeded, strName: "LineSeparatorControlsListItem")]

	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PrivateNeeded, strName: "ControlsListItem")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PrivateNeeded, strName: "ConfirmMessage")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PublicNeeded, strName: "ControlsList")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PrivateNeeded, strName: "CurrentColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PrivateNeeded, strName: "AttributeName")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PrivateNeeded, strName: "GridColumns")]

	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PrivateNeeded, strName: "PopOverSelectedUrl")]

	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PrivateNeeded, strName: "FoundColumn")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PrivateNeeded, strName: "ColumnTitle")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.PrivateNeeded, strName: "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PrivateNeeded, strName: "MultipleFilterItem_{InternalName}")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.PrivateNeeded, strName: "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PrivateNeeded, strName: "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PrivateNeeded, strName: "GridColumn")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PrivateNeeded, strName: "ServerNowVariable")]

	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PrivateNeeded, strName: "WizardItemInCollection")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PrivateNeeded, strName: "WizardMainSDT")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PrivateNeeded, strName: "WizardData")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PrivateNeeded, strName: "WizardStepCompleted")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PrivateNeeded, strName: "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PrivateNeeded, strName: "PopOverControlsItem")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PrivateNeeded, strName: "WizardItemIndex")]
	[VariableDef("ActivityLogProperties")]
	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator
		, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator
	{
		#region !! BISTRO-INICIO !!
		// Appends the refresh-time lines for one grid to sbRefresh. Exactly one of three branches
		// runs, tested in order, so a grid that is both a multi-row list and SDT-based gets only
		// the multi-row code.
		private void CodeUpdateSDTRoutines(System.Text.StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// Multi-row lists get three parts in a fixed order: the new-row handling, then the
			// existing row lines, then the collection load.
			if (IsMultiRowList(baseGridNode))
			{
				AppendMultiRowNewRow(baseGridNode, sbRefresh);
				AppendActualMultiRowLines(baseGridNode, sbRefresh);
				AppendMultirowCollectionLoad(sbRefresh);
			}
			else if (IsSDTBasedSingleRowForm(baseGridNode))
			{
				// A single-row form backed by an SDT only needs its SDT initialized; no paging or
				// empty-result handling is emitted for it.
				InitializeSDT(sbRefresh);
			}
			else
			{
				// The default grid emits three subroutine calls in order: load the SDT, then
				// update the paging controls, then update the filter summary. The emitted If below
				// reads the SDT count, so it only works after the load has run.
				sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad);
				sbRefresh.AppendLine("Do " + baseGridNode.UpdatePagingControls);
				sbRefresh.AppendLine("Do " + baseGridNode.UpdateFilterSummary);

				// The no-results table toggle is emitted only when the grid has at least one field
				// or grid relation; a grid with zero of both gets just the three Do lines.
				if (baseGridNode.GetFieldQuantity() > 0 || baseGridNode.GetGridRelationQuantity() > 0)
				{
					// For example, with CurrentPage "CurrentPage" and SDTVariable "Rows", this
					// emits "If &CurrentPage = 1 and &Rows.Count = 0". The table therefore shows
					// only when the first page is empty. An empty later page leaves it hidden.
					sbRefresh.AppendLine("If &" + baseGridNode.CurrentPage + " = 1 and &" + baseGridNode.SDTVariable + ".Count = 0");
					sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = True");
					sbRefresh.AppendLine("Else");
					sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = False");
					sbRefresh.AppendLine("EndIf");
				}
			}
		}


		// Returns null for every method definition, whatever method is passed in.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}



		// Returns false for every method definition, whatever method is passed in.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}



		// Emits the wizard SDT load only when the tree holds a WizardMain node; with none, nothing
		// is appended.
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = GetWizardMainNode();
			if (wizardMainNode != null)
			{
				AppendWizardSDTLoad(sb);
			}
		}

		// Counts every element matched by the "//WizardMain" query on this node's tree, so zero
		// means no wizard and more than one means several.
		internal int GetWizardNodesQuantity()
		{
			return this.SelectElements("//WizardMain").Count;
		}

		// Returns the first "//WizardMain" match cast with "as", so the result is null both when
		// there is no match and when the match is not a WizardMainNode.
		internal WizardMainNode GetWizardMainNode()
		{
			return this.SelectSingleElement("//WizardMain") as WizardMainNode;
		}

		// Resolves the wizard SDT variable name. A node inside a wizard uses the WizardMainSDT
		// variable; otherwise the WizardMain node's own WizardSDT is used. Null comes back when
		// the node is not inside a wizard and the tree has no WizardMain node.
		private string GetWizardSDTVariableName()
		{
			if (this.IsInsideWizard())
			{
				return WizardMainSDT;
			}
			else 
			{
				// GetWizardMainNode runs the tree query again here, once for the test and once for
				// the read.
				if (this.GetWizardMainNode() != null)
				{ 
					return this.GetWizardMainNode().WizardSDT;
				}
			}
			return null;
		}


		// Emits nothing outside a wizard. Inside one, it emits a single line of the form "&<wizard
		// SDT>.FromJSon(&<WizardData>)", which restores the wizard SDT from the serialized wizard
		// data.
		private void AppendWizardStepStartCode(StringBuilder sb)
		{
			//-------------------------------Inside Wizard-------------------------------			
			if (this.IsInsideWizard())
			{
				//-------------------------------Get Wizard data-------------------------------
				sb.AppendLine("&" + this.GetWizardSDTVariableName() + ".FromJSon(&" + WizardData + ")");
			}
		}
		#endregion !! BISTRO-FIN !!

		#region !! BISTRO-INICIO !!
		// Builds the full wizard SDT load. It first collects the field names and referenced SDTs,
		// then appends four load sections in a fixed order: plain variables, attribute-based SDTs,
		// layout variables, and grid variables.
		internal void AppendWizardSDTLoad(StringBuilder sb)
		{
			BaseCollection<string> baseCollecion;
			BaseCollection<string> baseCollecionSDT;
			BaseCollection<ReferencedSDT> baseCollectionReferencedSDTs;
			BaseCollection<ReferencedSDT> baseCollectionReferencedSDTsAttribute;

			// The four collections start empty and are filled only by the two Get calls below; the
			// Append calls just read them.
			baseCollecion = new BaseCollection<string>();
			baseCollecionSDT = new BaseCollection<string>();
			baseCollectionReferencedSDTs = new BaseCollection<ReferencedSDT>();
			baseCollectionReferencedSDTsAttribute = new BaseCollection<ReferencedSDT>();

			// Splits the wizard SDT fields into plain field names (first collection) and SDT-typed
			// field names (second collection).
			GetWizardSDTFields(baseCollecion, baseCollecionSDT);
			// The attribute-related referenced SDTs go into the first argument and the rest into
			// the second; the Append calls below depend on this order.
			GetAllReferencedSDTs(baseCollectionReferencedSDTsAttribute, baseCollectionReferencedSDTs);

			// The layout-variable section reuses both the plain names and the attribute SDTs
			// gathered above, so it must run after the collections are filled.
			AppendPlainVariablesWizardSDTLoad(sb, baseCollecion);
			AppendPlainAttributesSDTWizardSDTLoad(sb, baseCollectionReferencedSDTsAttribute);
			AppendPlainLayoutVariablesWizardSDTLoad(sb, baseCollecion, baseCollectionReferencedSDTsAttribute);
			AppendGridsVariablesWizardSDTLoad(sb, baseCollecionSDT, baseCollectionReferencedSDTs);

		}

		// Emits a Refresh() call for each grid of this form whose BCValue is among the wizard
		// SDT's SDT-typed field names, so grids bound to wizard data redraw.
		internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
		{
			BaseCollection<string> baseCollectionVarForm;
			BaseCollection<string> baseCollectionVarFormSDT;
			BaseCollection<ReferencedSDT> baseCollectionReferencedSDTs;
			baseCollectionReferencedSDTs = new BaseCollection<ReferencedSDT>();

			BaseCollection<ReferencedSDT> baseCollectionReferencedSDTsAttribute;
			baseCollectionReferencedSDTsAttribute = new BaseCollection<ReferencedSDT>();

			baseCollectionVarForm = new BaseCollection<string>();
			baseCollectionVarFormSDT = new BaseCollection<string>();
			// Only the second collection, the SDT-typed field names, is consulted by the grid loop
			// below.
			GetWizardSDTFields(baseCollectionVarForm, baseCollectionVarFormSDT);
			GetAllReferencedSDTs(baseCollectionReferencedSDTs, baseCollectionReferencedSDTsAttribute);

			// SelectGrids yields the grids in tree order, so the Refresh lines come out in that
			// order; a grid that does not match adds nothing.
			foreach (BaseGridNode gridNode in this.SelectGrids())
			{
				// A grid whose BCValue is not in the collection gets no Refresh line.
				if (baseCollectionVarFormSDT.Contains(gridNode.BCValue()))
				{
					sb.AppendLine(gridNode.Grid + ".Refresh()");
				}
			}
		}
		#endregion !! BISTRO-FIN !!
	}
}
