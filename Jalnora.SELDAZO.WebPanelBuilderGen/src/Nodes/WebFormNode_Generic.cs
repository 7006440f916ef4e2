/*
 * Builds GeneXus event code as text in StringBuilders: refresh code for SDT-based grids, and the
 * load and refresh code for wizards. CodeUpdateSDTRoutines wraps the empty-first-page handling in
 * an If/Else/EndIf block, then calls the grid's user load routine and paging update, relying on
 * the small static checks at the end. The wizard methods find the WizardMain node by searching the
 * whole node tree and take variable names from it or from this form. They also split the main
 * wizard SDT's fields into plain and collection references, which decide the load code each
 * variable or grid receives.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode
    {
        #region Generation code
        
        /// <summary>
        /// Only SDT grids get code here; other grid types append nothing. For a grid whose page
        /// variable is CurrentPage and SDT variable is Items, the first line reads "If
        /// &amp;CurrentPage = 1 and &amp;Items.Count = 0". That branch then holds the empty-result
        /// handling, and the Else branch hides the no-results table again once rows exist.
        /// </summary>
        private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                sbRefresh.AppendLine("If &" + baseGridNode.CurrentPage + " = 1 and &" + baseGridNode.SDTVariable + ".Count = 0");

                if (HasValidPagingControls(baseGridNode))
                {
                    // Inside the empty branch, paging is updated so its controls reflect a first
                    // page with no rows.
                    UpdatePagingControls(baseGridNode, sbRefresh);
                }
                if (HasFilters(baseGridNode))
                {
                    sbRefresh.AppendLine("Do " + baseGridNode.UpdateFilterSummary);
                }
                // The table is shown only for the empty case; the Else branch below hides it
                // whenever the designer setting exists, so a later refresh with rows clears it.
                if (!IsCalculatedGridTable(baseGridNode) && HasNoResultsFoundTable(baseGridNode))
                {
                    sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = True");
                }


                sbRefresh.AppendLine("Else");
                if (HasNoResultsFoundTable(baseGridNode))
                {
                    sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = False");
                }
                sbRefresh.AppendLine("EndIf");

                // A grid whose load routine name is empty gets no Do line, since the call would
                // name no subroutine.
                if (!CheckWhenAllEventsWereDeleted(baseGridNode))
                {
                    sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad);
                }
                // This paging update runs after the load, on every refresh of the grid, so the
                // controls match the rows just loaded.
                if (HasValidPagingControls(baseGridNode))
                {
                    UpdatePagingControls(baseGridNode, sbRefresh);
                }
            }
        }

        /// <summary>
        /// Gives no parameter text for any method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// No method keeps its user-edited parameters.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #region Wizard code generating
        
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            // The WizardMain node may sit anywhere in the tree, not only under this form; with
            // none, nothing is appended.
            var wizardMainNode = GetWizardMainNode();
            if (wizardMainNode != null)
            {
                wizardMainNode.AppendStartCode(sb);
            }
        }

        internal int GetWizardNodesQuantity()
        {
            // Counts every WizardMain element in the whole document, so more than one is reported
            // if the layout holds several.
            return SelectElements("//WizardMain").Count();
        }

        internal WizardMainNode GetWizardMainNode()
        {
            return SelectSingleElement("//WizardMain") as WizardMainNode;
        }


        /// <summary>
        /// Returns wizard SDT Type variable name
        /// </summary>
        private string GetWizardSDTVariableName()
        {
            // A wizard step keeps its own copy of the main SDT, so its own variable is used first.
            // Otherwise the main node's variable is used, and null comes back when neither
            // applies.
            if (IsInsideWizard())
            {
                return GetVariableNameFromId("WizardMainSDT");
            }
            if (GetWizardMainNode() != null)
            {
                return GetWizardMainNode().GetVariableNameFromId("WizardSDT");
            }
            return null;
        }

        private void AppendWizardStepStartCode(StringBuilder sb)
        {
            // Restores the step's SDT from the JSON data variable. It must come before any
            // generated code that reads the SDT, or that code would see an empty structure.
            if (IsInsideWizard())
            {
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") +
                              ".FromJSon(&" + GetVariableNameFromId("WizardData") + ")");
            }
        }

        internal void AppendWizardSDTLoad(StringBuilder sb)
        {
            // GetWizardSDTFields splits the wizard fields into plain names and grid names; the
            // appended load code follows the order of the calls below.
            var collectionFields = new BaseCollection<string>();
            BaseCollection<string> collectionGridFields = new BaseCollection<string>();
            GetWizardSDTFields(collectionFields, collectionGridFields);

            AppendPlainVariablesWizardSDTLoad(sb, collectionFields);

            var plainSDTReferences = new BaseCollection<ReferencedSDT>();
            var collectionSDTReferences = new BaseCollection<ReferencedSDT>();
            GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);

            AppendPlainAttributesSDTWizardSDTLoad(sb, plainSDTReferences);
            AppendPlainLayoutVariablesWizardSDTLoad(sb, collectionFields, plainSDTReferences);
            // Grids receive the grid-name collection and the collection-type SDT references, not
            // the plain ones.
            AppendGridsVariablesWizardSDTLoad(sb, collectionGridFields, collectionSDTReferences);
        }

        internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
        {
            var collectionFields = new BaseCollection<string>();
            BaseCollection<string> collectionGridFields = new BaseCollection<string>();
            GetWizardSDTFields(collectionFields, collectionGridFields);
            var collectionSDTReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            // Only grids whose internal name is among the wizard's grid fields are refreshed;
            // every other grid is skipped.
            foreach (BaseGridNode grid in SelectGrids())
            {
                if (!collectionGridFields.Contains(grid.InternalName))
                {
                    continue;
                }
                sb.AppendLine(grid.GetControlNameFromId("Grid") + ".Refresh()");
            }
            GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);
        }

        /// <summary>
        /// Returns Main SDT and a set of referenced SDTs (inside Main SDT) to load user attributes
        /// </summary>
        /// <param name="plainSDTReferences">Collection of references to plain SDTs</param>
        /// <param name="collectionSDTReferences">Collection of references to collection type SDTs</param>
        private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
        {
            var sdt = GetMainWizardSDT();
            // The main SDT goes first with an empty name, so its own fields are loaded without an
            // item prefix.
            plainSDTReferences.Add(new ReferencedSDT("", sdt));

            // Only top-level items are examined. An item is kept when it is a single
            // (non-collection) item of SDT type and its SDT can be resolved. Example: items
            // Customer (plain SDT), Lines (SDT whose root is a collection) and Name (character)
            // give plain [("", main), ("Customer", CustomerSDT)] and collection [("Lines",
            // LineSDT)]. Name is skipped.
            foreach (var item in sdt.SDTStructure.Root.Items.Where(item => item is SDTItem))
            {
                var sdtItem = (SDTItem) item;
                if (!sdtItem.IsCollection && sdtItem.Type == eDBType.SDT)
                {
                    SDT referencedSdt = SDTHandlingHelper.GetReferencedSDTFromSDTItem(sdtItem, FormDesignerPart.Model);
                    if (referencedSdt != null)
                    {
                        if (!referencedSdt.SDTStructure.Root.IsCollection)
                        {
                            plainSDTReferences.Add(new ReferencedSDT(sdtItem.Name, referencedSdt));
                        }
                        else
                        {
                            collectionSDTReferences.Add(new ReferencedSDT(sdtItem.Name, referencedSdt));
                        }
                    }
                }
            }
            // The returned collection is the same instance passed in, already filled.
            return plainSDTReferences;
        }

        private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb,
                                                       BaseCollection<string> collectionFields,
                                                       BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode grid in SelectGrids())
            {
                // SDT grids take the SDT path whether or not their name is listed; other grids
                // load only when listed among the wizard's grid fields.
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
        #endregion
        #endregion
    
        // The grid checks CodeUpdateSDTRoutines uses. Paging controls exist only where the grid
        // generates paging (a page size, not a nested SDT grid).
        private static bool HasValidPagingControls(BaseGridNode baseGridNode)
        {
            return baseGridNode.ShouldGeneratePaging();
        }

        // Calls the grid's paging-controls update subroutine, named per grid as the layout
        // definition names it ('UpdatePagingControls(<grid>)').
        private static void UpdatePagingControls(BaseGridNode baseGridNode, StringBuilder sbRefresh)
        {
            sbRefresh.AppendLine("Do 'UpdatePagingControls(" + baseGridNode.InternalName + ")'");
        }

        // A grid has filters when it holds a FiltersNode that includes at least one filter.
        private static bool HasFilters(BaseGridNode baseGridNode)
        {
            FiltersNode filters = baseGridNode.GetChildByType<FiltersNode>();
            return filters != null && filters.IncludesFilters();
        }

        // A calculated grid table is a grid with no base table whose rows the generated code
        // computes (GridType WithoutBaseTable); its empty state is not shown by the SDT routine.
        private static bool IsCalculatedGridTable(BaseGridNode baseGridNode)
        {
            return baseGridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable;
        }

        // The no-results table is generated when the designer settings give a no-results label
        // for it to show.
        private bool HasNoResultsFoundTable(BaseGridNode baseGridNode)
        {
            // The grid argument plays no part; the answer depends only on the designer setting, so
            // every grid of the form gets the same result.
            return !string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().NoResultsLabel);
        }

        // True when the grid has no user SDT load routine to call: its SDT's attributes node, which
        // defines the routine, is missing or its events were deleted.
        private static bool CheckWhenAllEventsWereDeleted(BaseGridNode baseGridNode)
        {
            // Null and an empty name both count as no routine.
            return string.IsNullOrEmpty(baseGridNode.UserSDTLoad);
        }
}

}
