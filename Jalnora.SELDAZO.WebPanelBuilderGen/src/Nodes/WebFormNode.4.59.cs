/*
 * Generates code for a web form node and the SDT variables of a wizard. It adds refresh code for
 * grids that use SDT data and the code that starts a wizard step. It also generates code that
 * loads the wizard SDT and refreshes wizard grids. Wizard lookups go through the WizardMain node
 * found by selection. Loading the wizard SDT works in two stages: the SDT's fields and referenced
 * SDTs are first sorted into plain and grid or collection sets, and then one append routine runs
 * for each kind. All output is GeneXus-style source text appended to a caller-owned StringBuilder,
 * so the order of the calls fixes the order of the generated statements.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the variables, events and controls this node can emit, each with a
	// visibility setting and a generated name. Names holding {InternalName} are templated per
	// node.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.DoNotGenerateAlways, "Window",false)]
	[VariableDef("Message", VariableVisibilityType_Enum.DoNotGenerateAlways, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.AlwaysGenerate, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.AlwaysGenerate, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.DoNotGenerateAlways, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.AlwaysGenerate, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.DoNotGenerateAlways, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.DoNotGenerateAlways, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.DoNotGenerateAlways, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.DoNotGenerateAlways, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.DoNotGenerateAlways, "ConfirmationRequired",true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.AlwaysGenerate, "ActivityListItem",true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.DoNotGenerateAlways, "ConfirmMessage",true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.AlwaysGenerate, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.AlwaysGenerate, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.AlwaysGenerate, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.DoNotGenerateAlways, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.AlwaysGenerate, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.DoNotGenerateAlways, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.DoNotGenerateAlways, "ServerDateVariable", true)]
	[VariableDef("GridColumn",VariableVisibilityType_Enum.DoNotGenerateAlways, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.DoNotGenerateAlways, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.DoNotGenerateAlways, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.DoNotGenerateAlways, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.DoNotGenerateAlways, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.NeverGenerate,"Refresh",false)]
	[MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.GenerateNotImplemented, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.DoNotGenerateAlways, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.NeverGenerate, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.DoNotGenerateAlways, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.DoNotGenerateAlways, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.DoNotGenerateAlways, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.DoNotGenerateAlways, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.DoNotGenerateAlways, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.DoNotGenerateAlways, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.DoNotGenerateAlways, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.DoNotGenerateAlways, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.DoNotGenerateAlways, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.DoNotGenerateAlways, "FoundColumn", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.AlwaysGenerateFromForm, "Section_CondConf_Dialog",true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.AlwaysGenerateFromForm, "Section_CondConf_Dialog_Inner",true)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.AlwaysGenerateFromForm, "I_ButtonConfirmYes",true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.AlwaysGenerateFromForm, "I_ButtonConfirmNo",true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.AlwaysGenerateFromForm, "Confirm_Hidden_ActionsTable",true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, default(MethodVisibilityType_Enum), "'ConfirmNo'",true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, default(MethodVisibilityType_Enum), "'ConfirmYes'",true)]
	[MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.GenerateNotImplemented, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.GenerateNotImplemented, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, default(MethodVisibilityType_Enum), "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.GenerateNotImplemented, "'U_WizardConfirm'", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.AlwaysGenerateFromForm, "TableConditionalConfirm", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.AlwaysGenerateFromForm, "Table_LineSeparator_ContextHelp_Container",true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.AlwaysGenerateFromForm, "ContextHelpUserControl",true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.AlwaysGenerateFromForm, "LineSeparatorUserControl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid && !baseGridNode.IsSDTLoadedExternally())
			{
				// Inside the enabled branch the steps keep this order in the generated text:
				// paging variables and the filter summary come before the user load call, and
				// state saving and the empty check come after it, so they see the freshly loaded
				// collection.
				sbRefresh.AppendLine();
				if (baseGridNode.IsPagingEnabled())
				{
					baseGridNode.CodeUpdatePagingVariables(sbRefresh);
				}
				if (baseGridNode.IsFilteringControlsGenerated())
				{
					sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdateFilterSummary"));
				}
				// The load call is emitted unconditionally within this branch, even when paging
				// and filtering are off.
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UserSDTLoad"));
				// Filters are appended here only when some are saved but not all of the filter
				// state is, so a fully saved state adds nothing at this point.
				if (baseGridNode.HasSavedFilters() && !baseGridNode.IsFilterStateSavedCompletely())
				{
					baseGridNode.AppendPartiallySavedFilters(sbRefresh);
				}
				if (baseGridNode.IsGridStateSaved())
				{
					sbRefresh.AppendLine();
					baseGridNode.CodeSaveGridState(sbRefresh);
				}
				if (baseGridNode.IsNoResultsTableGenerated())
				{
					// The no-results table shows only on the first page when the SDT collection is
					// empty. For example, with property values Page and Items this emits "If &Page
					// = 1 and &Items.Count = 0", so an empty page 2 keeps the table hidden.
					sbRefresh.AppendLine("If &" + (string)baseGridNode.GetProperty("CurrentPage") + " = 1 and &" + (string)baseGridNode.GetProperty("SDTVariable") + ".Count = 0");
					sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = True");
					sbRefresh.AppendLine("Else");
					sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = False");
					sbRefresh.AppendLine("EndIf");
				}
				// A RecordsPerPage value of zero or less skips the paging control update.
				if ((int)baseGridNode.RecordsPerPage > 0)
				{
					sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdatePagingControls"));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			// When the form has no WizardMain node, nothing is appended.
			WizardMainNode wizardMainNode = this.GetWizardMainNode();
			if (wizardMainNode != null)
			{
				wizardMainNode.CodeWizardMainSDTInstance(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetWizardNodesQuantity()
		{
			return base.SelectElements("//WizardMain").Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal WizardMainNode GetWizardMainNode()
		{
			return SelectNode("//WizardMain") as WizardMainNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetWizardSDTVariableName()
		{
			if (IsInsideWizard())
			{
				return (string)this.GetProperty("WizardMainSDT");
			}
			// GetWizardMainNode runs its selection again on the next line instead of reusing this
			// result.
			if (GetWizardMainNode() != null)
			{
				return (string)GetWizardMainNode().GetProperty("WizardSDT");
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardStepStartCode(StringBuilder sb)
		{
			if (IsInsideWizard())
			{
				//Que se desenvuelva cargando el SDT maestro del wizard
				sb.AppendLine("&" + (string)this.GetProperty("WizardMainSDT") + ".FromJSon(&" + (string)this.GetProperty("WizardData") + ")");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendWizardSDTLoad(StringBuilder sb)
		{
			BaseCollection<string> collectionFields = new BaseCollection<string>();
			BaseCollection<string> collectionGridFields = new BaseCollection<string>();
			this.GetWizardSDTFields(collectionFields, collectionGridFields);
			this.AppendPlainVariablesWizardSDTLoad(sb, collectionFields);
			BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> referenceCollectionSDT = new BaseCollection<ReferencedSDT>();
			// The return value is ignored here because both collections are filled in place.
			this.GetAllReferencedSDTs(collectionSDTReferences, referenceCollectionSDT);
			this.AppendPlainAttributesSDTWizardSDTLoad(sb, collectionSDTReferences);
			this.AppendPlainLayoutVariablesWizardSDTLoad(sb, collectionFields, collectionSDTReferences);
			this.AppendGridsVariablesWizardSDTLoad(sb, collectionGridFields, referenceCollectionSDT);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
		{
			BaseCollection<string> collectionFields = new BaseCollection<string>();
			BaseCollection<string> collectionGridFields = new BaseCollection<string>();
			this.GetWizardSDTFields(collectionFields, collectionGridFields);
			BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> referenceCollectionSDT = new BaseCollection<ReferencedSDT>();
			this.GetAllReferencedSDTs(collectionSDTReferences, referenceCollectionSDT);
			foreach (BaseGridNode grid in this.SelectGrids())
			{
				if (!collectionGridFields.Contains(grid.InternalName))
				{
					continue;
				}
				sb.AppendLine(grid.GetControlName("Grid") + ".Refresh()");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
		{
			SDT mainWizardSDT = GetMainWizardSDT();
			// The main wizard SDT is always the first plain entry and has an empty name. Each
			// entry that follows is named after the SDT item that references it.
			plainSDTReferences.Add(new ReferencedSDT("", mainWizardSDT));
			// Only the direct items of the root are scanned, so SDT references nested deeper are
			// not collected.
			foreach (SDTItem item in mainWizardSDT.SDTStructure.Root.Items.Where(item => item is SDTItem))
			{
				// Items that are collections themselves, and items whose type is not SDT, are
				// skipped.
				if (!item.IsCollection && item.Type == eDBType.GX_SDT)
				{
					SDT referencedSDT = CommonHelpers.GetReferencedSDTFromSDTItem(item, FormDesignerPart.Model);
					// A reference that does not resolve to an SDT in the model is dropped
					// silently.
					if (referencedSDT != null)
					{
						// The referenced SDT's root decides the list. For example, an item Address
						// pointing to a non-collection SDT becomes a plain entry named Address,
						// while one pointing to an SDT whose root is a collection goes to the
						// collection list.
						if (!referencedSDT.SDTStructure.Root.IsCollection)
						{
							plainSDTReferences.Add(new ReferencedSDT(item.Name, referencedSDT));
						}
						else
						{
							collectionSDTReferences.Add(new ReferencedSDT(item.Name, referencedSDT));
						}
					}
				}
			}
			return plainSDTReferences;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				// SDT grids are always processed against the referenced collection SDTs, whether
				// or not their name is in the field list. Other grids are processed only when
				// their internal name is listed.
				if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					AppendGridsBasedOnSDTWizardSDTLoad(sb, grid, referenceCollectionSDT);
				}
				else if (collectionFields.Contains(grid.InternalName))
				{
					AppendGridsAttVarsWizardSDTLoad(sb, grid, collectionFields);
				}
			}
		}
	}
}
