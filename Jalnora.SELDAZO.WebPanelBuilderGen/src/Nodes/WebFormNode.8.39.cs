/*
 * Generates event-code text for a web form designer node by appending lines to caller-supplied
 * StringBuilders, so text appears in the order the calls are made. One part emits the refresh
 * steps for a grid that the generator fills from an SDT variable. The wizard part finds a
 * WizardMain element below this node and resolves the wizard SDT variable name. It also splits the
 * main wizard SDT's fields and referenced SDTs into plain and collection groups, so the load code
 * can assign plain values and fill or refresh grids separately. Apart from the node tree and its
 * properties, the methods keep no state of their own.
 */
using System;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Artech.Architecture.UI.Framework.Services;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using LanviRa.Utils;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Storage;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Services;
using Artech.Architecture.UI.Framework.Designer;
using System.Windows.Forms;
using Artech.Common.Framework;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Attributes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the events, method definitions, controls and variables that this node
	// contributes to the generated object, each with its visibility and generated name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.MethodDefinition, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.MethodDefinition, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.MethodDefinition, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.MethodDefinition, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	
	[ControlDef("Section_CondConf_Dialog",  ControlType_Enum.Table, ControlVisibilityType_Enum.Container, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Container, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Container, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Container, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Container, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Container, "TableConditionalConfirm", true)]

	[VariableDef("Window", VariableVisibilityType_Enum.OmitGeneration, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.OmitGeneration, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.OmitGeneration, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.OmitGeneration, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.OmitGeneration, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.OmitGeneration, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.OmitGeneration, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.OmitGeneration, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.OmitGeneration, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Container, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Container, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.OmitGeneration, "LineSeparatorControlsListItem", true)]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Container, "ContextHelpUserControl", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.OmitGeneration, "ControlsListItem", true)]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.OmitGeneration, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.OmitGeneration, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.OmitGeneration, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.OmitGeneration, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.OmitGeneration, "GridColumnSelectedByDefault", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.OmitGeneration, "K2BFilterValuesSDTItem_{InternalName}", true)]
	
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.OmitGeneration, "MultipleFilterItem_{InternalName}", true)]

	[VariableDef("AttributeName", VariableVisibilityType_Enum.OmitGeneration, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.OmitGeneration, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.OmitGeneration, "WizardMainSDT", true)]


    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.OmitGeneration, "ServerNowVariable", true)]

    [VariableDef("WizardData", VariableVisibilityType_Enum.OmitGeneration, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.OmitGeneration, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.OmitGeneration, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.OmitGeneration, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.OmitGeneration, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.OmitGeneration, "FoundColumn", true)]



    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
		// Compared with the integer value of SDTItem.Type in GetAllReferencedSDTs to pick out
		// top-level items that are then resolved as references to another SDT.
		private const int SDTReferenceItemType = 254;

		// Writes nothing unless the grid is an SDT grid that the user does not load. The emitted
		// lines run in the order they are appended, so orders and filter summaries are updated
		// before the UserSDTLoad call, and the summary, no-results and paging steps run after it,
		// against the freshly loaded collection.
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
			{
				return;
			}

			if (baseGridNode.IsLoadedByUser)
			{
				return;
			}

			// Keeps the block on its own line, apart from whatever the caller appended before it.
			sbRefresh.AppendLine();

			// Order updates come before the load call so the load sees the current sort.
			if (baseGridNode.HasOrders)
			{
				AppendOrderUpdateForSDTGrid(baseGridNode, sbRefresh);
			}

			if (baseGridNode.HasFilters)
			{
				sbRefresh.AppendLine($"Do {baseGridNode.GetPropertyValueString("UpdateFilterSummary")}");
			}

			sbRefresh.AppendLine($"Do {baseGridNode.GetPropertyValueString("UserSDTLoad")}");

			if (baseGridNode.HasFilterSummary && !baseGridNode.HasCustomFilterSummary)
			{
				AppendDefaultFilterSummaryUpdateForSDTGrid(baseGridNode, sbRefresh);
			}

			if (baseGridNode.HasMessagesBehindGrid)
			{
				sbRefresh.AppendLine();
				AppendMessagesBehindGridRefresh(baseGridNode, sbRefresh);
			}

			if (baseGridNode.HasNoResultsFoundTable)
			{
				// Example: with CurrentPage "CurrentPage_Grid1" and SDTVariable "Items", this
				// emits "If &CurrentPage_Grid1 = 1 and &Items.Count = 0". The no-results table
				// shows only when the first page is empty, not when a later page happens to be
				// empty.
				sbRefresh.AppendLine($"If &{(string)baseGridNode.GetPropertyValue("CurrentPage")} = 1 and &{(string)baseGridNode.GetPropertyValue("SDTVariable")}.Count = 0");
				sbRefresh.AppendLine($"{baseGridNode.GetPropertyValueString("NoResultsFoundTableName")}.Visible = True");
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendLine($"{baseGridNode.GetPropertyValueString("NoResultsFoundTableName")}.Visible = False");
				sbRefresh.AppendLine("EndIf");
			}

			// With RowsPerPage at zero or below, no paging-control update is emitted.
			if (baseGridNode.RowsPerPage > 0)
			{
				sbRefresh.AppendLine($"Do {baseGridNode.GetPropertyValueString("UpdatePagingControls")}");
			}
		}

		// For every method definition this returns null, whatever the method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// For every method definition this returns false.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}



        #region WIZARDS



        // Writes nothing when no WizardMain element exists; otherwise it hands off to the overload
        // that takes that node.
        private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = GetWizardMainNode();
			if (wizardMainNode != null)
			{
				AppendWizardMainStartCode(wizardMainNode, sb);
			}
		}

        internal int GetWizardNodesQuantity()
        {
            // Counts every element matched by the //WizardMain path, so a result above one means
            // several wizard mains were found.
            return this.SelectElements("//WizardMain").Count;
        }

        internal WizardMainNode GetWizardMainNode()
        {
            // Returns the first match, or null when there is no match or the match is not a
            // WizardMainNode.
            return this.SelectSingleElement("//WizardMain") as WizardMainNode;
        }


        // A node inside a wizard uses its own WizardMainSDT property first. Otherwise it falls
        // back to the WizardMain node's WizardSDT. When neither applies it returns null, which
        // callers must allow for.
        private string GetWizardSDTVariableName()
        {
            if (this.IsInsideWizard())
            {
                return (string)this.GetPropertyValue("WizardMainSDT");
            }
            else if (this.GetWizardMainNode() != null)
            {
                return (string)this.GetWizardMainNode().GetPropertyValue("WizardSDT");
            }
            else
            {
                return null;
            }
        }

        private void AppendWizardStepStartCode(StringBuilder sb)
        {
            if (this.IsInsideWizard())
            {
                // Example: with WizardMainSDT "WizardMainSDT" and WizardData "WizardData", this
                // emits "&WizardMainSDT.FromJSon(&WizardData)". That rebuilds the step's SDT from
                // the serialized text held in the data variable.
                sb.AppendLine("&" + (string)this.GetPropertyValue("WizardMainSDT") + ".FromJSon(&" + (string)this.GetPropertyValue("WizardData") + ")");
            }
        }

        // The four collections are filled in place by the two helper calls, and the return value
        // of GetAllReferencedSDTs is not needed. Emission order is plain variables, then the main
        // and referenced plain SDTs, then layout variables, then grids, so grid loading comes
        // last.
        internal void AppendWizardSDTLoad(StringBuilder sb)
        {
            BaseCollection<string> plainFields = new BaseCollection<string>();
            BaseCollection<string> collectionFields = new BaseCollection<string>();

            GetWizardSDTFields(plainFields, collectionFields);

            this.AppendPlainVariablesWizardSDTLoad(sb, plainFields);

            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> insideCollectionSDTReferences = new BaseCollection<ReferencedSDT>();
            GetAllReferencedSDTs(plainSDTReferences, insideCollectionSDTReferences);

            this.AppendPlainAttributesSDTWizardSDTLoad(sb, plainSDTReferences);
            this.AppendPlainLayoutVariablesWizardSDTLoad(sb, plainFields, plainSDTReferences);
            this.AppendGridsVariablesWizardSDTLoad(sb, collectionFields, insideCollectionSDTReferences);
        }

        // Refreshes only grids whose internal name appears among the wizard SDT's collection
        // fields; other grids get no Refresh line.
        internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
        {
            BaseCollection<string> plainFields = new BaseCollection<string>();
            BaseCollection<string> collectionFields = new BaseCollection<string>();

            GetWizardSDTFields(plainFields, collectionFields);

            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> insideCollectionSDTReferences = new BaseCollection<ReferencedSDT>();
            GetAllReferencedSDTs(plainSDTReferences, insideCollectionSDTReferences);

            foreach (BaseGridNode grid in SelectGrids())
            {
                if (collectionFields.Contains(grid.InternalName))
                {
                    // Example: a grid whose Grid property is "Grid1" produces "Grid1.Refresh()".
                    sb.AppendLine(grid.GetPropertyValueString("Grid") + ".Refresh()");
                }
            }
        }

        // Fills both lists and returns the same plain list instance it was given. The main SDT is
        // always first in the plain list. Only direct children of the root are inspected, so a
        // reference nested deeper is not collected. A referenced SDT is placed by whether its own
        // root is a collection, not by the item's collection flag.
        private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
        {
            SDT wizardStructureSDT = GetMainWizardSDT();

            // We add the main SDT with an empty name for the variable (just SDT_Name)
            plainSDTReferences.Add(new ReferencedSDT("", wizardStructureSDT));

            // The Where filter drops structure items that are not SDTItem, so the cast on the next
            // line cannot fail.
            foreach (IStructureItem item in wizardStructureSDT.SDTStructure.Root.Items.Where(item => item is SDTItem))
            {
                SDTItem sdtItem = (SDTItem)item;

                // Items marked as collections are skipped even when they have the reference type.
                if (!sdtItem.IsCollection && (int)sdtItem.Type == SDTReferenceItemType)
                {
                    // The type pattern skips any item whose reference does not resolve to an SDT,
                    // including a null result.
                    if (CommonHelpers.GetReferencedSDTFromSDTItem(sdtItem, FormDesignerPart.Model) is SDT referencedSDT)
                    {
                        if (referencedSDT.SDTStructure.Root.IsCollection)
                        {
                            collectionSDTReferences.Add(new ReferencedSDT(sdtItem.Name, referencedSDT));
                        }
                        else
                        {
                            plainSDTReferences.Add(new ReferencedSDT(sdtItem.Name, referencedSDT));
                        }
                    }
                }
            }
            return plainSDTReferences;
        }

        // The SDT grid check comes first, so an SDT grid is always loaded from the referenced
        // collection SDTs, even when its name also matches a collection field. Any other grid is
        // loaded only when its internal name is one of the collection fields; otherwise it is left
        // out.
        private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode grid in SelectGrids())
            {
                if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    this.AppendGridsBasedOnSDTWizardSDTLoad(sb, grid, referenceCollectionSDT);
                }
                else if (collectionFields.Contains(grid.InternalName))
                {
                    this.AppendGridsAttVarsWizardSDTLoad(sb, grid, collectionFields);
                }
            }
        }
        #endregion
    }
}
