/*
 * Classifies a grid by its data source and derives from that class its conditions text, its paging
 * and search needs, the grid-data part of the layout, the SDT collection expression and its
 * validation. GridType is recomputed on every read from the node's current properties and
 * children, so each method here sees the latest state. AppendGridData combines
 * GenerateGridConditionsPropertyValue with the order options and the on-demand filters into one
 * block on a shared StringBuilder. GetMainSDT, GridDefinesSDT and GetSDTCollection work out which
 * SDT variable holds the grid's items, climbing to an enclosing grid or attributes node when this
 * grid defines none.
 */
using System.Text;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using System.Collections.Generic;
using System;
using Artech.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    public partial class BaseGridNode
    {
        #region Local properties

        #region GridType

        /// <summary>
        /// Return the grid type. Based on properties is determined if its a SDT, DataProvider, WithBase, WithoutBase...
        /// </summary>
        public GridType_Enum GridType
        {
            // The checks run in a fixed precedence: a GridSDT wins over a DataProvider, which wins
            // over grid attributes, so a grid with both an SDT and a provider is an SDTGrid. A
            // grid with no attributes counts as an inferred for-each grid only when at least one
            // variable is based on an attribute and loads from it; with no variables, or no such
            // variable, it has no base table.
            get
            {
                if (this.GridSDT != null)
                {
                    return GridType_Enum.SDTGrid;
                }
                if (DataProvider != null)
                {
                    return GridType_Enum.DataProviderGrid;
                }
                if (!GridAttributes.IsEmpty())
                {
                    return GridType_Enum.WithBaseTable;
                }
                if (GridVariables.IsEmpty())
                {
                    return GridType_Enum.WithoutBaseTable;
                }
                else
                {
                    if (!GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
                    {
                        return GridType_Enum.WithoutBaseTable;
                    }

                }
                return GridType_Enum.WithoutBaseTableForEachInfered;
            }
        }
        #endregion

        #region Grid Conditions
        /// <summary>
        /// Returns null for every type but WithBaseTable. Each non-empty filter condition becomes
        /// its own line ending in a semicolon, then Conditions is appended as written, with no
        /// semicolon added, and with neither the result is an empty string. Example: filter
        /// conditions A &gt; 1 and B = 2 give the lines "A &gt; 1;" and "B = 2;".
        /// </summary>
        public string GenerateGridConditionsPropertyValue()
        {
            if (GridType != GridType_Enum.WithBaseTable)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
            {
                foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
                {
                    if (!string.IsNullOrEmpty(filter.Condition.Data))
                    {
                        sb.AppendLine(filter.Condition.Data + ";");
                    }
                }
            }

            if ((Conditions != null) && (!string.IsNullOrEmpty(Conditions.Data)))
            {
                sb.AppendLine(Conditions.Data);
            }
            return sb.ToString();
        }
        #endregion

        #endregion

        /// <summary>
        /// True only for grids without a base table, inferred for-each grids and data-provider
        /// grids; base-table and SDT grids never need these variables.
        /// </summary>
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = GridType;
            return gridType == GridType_Enum.WithoutBaseTable ||
                gridType == GridType_Enum.WithoutBaseTableForEachInfered ||
                gridType == GridType_Enum.DataProviderGrid;
        }

        /// <summary>
        /// Needs a filters child in on-demand mode with at least one FilterNode, while
        /// RequiresSearchAction asks only for on-demand mode, so an on-demand filters node with no
        /// filters needs the action but not the variables.
        /// </summary>
        public bool RequiresSearchVariables()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode == null || filtersNode.VisualizationMode != VisualizationModeEnum.OnDemand)
            {
                return false;
            }
            return !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
        }

        public bool RequiresSearchAction()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        /// <summary>
        /// The Begin and End calls must stay paired and in this order, since they open and close
        /// nested sections. The orders section is always written, even when empty, and the search
        /// section lists filters only when the filters node is on demand and has children.
        /// </summary>
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

            var ordersNode = GetChildByType<OrdersNode>();

            // The conditions argument is null for every grid type except WithBaseTable.
            sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));

            sb.Append(SDLayoutHelper.BeginGridDataOrders());

            if (ordersNode != null)
            {
                foreach (var orderOption in ordersNode.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
                    foreach (var attribute in orderOption.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute.Item1, attribute.Item2));
                    }

                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());

            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            if (filtersNode != null && !filtersNode.Children.IsEmpty() &&
                filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
                {
                    // Each search entry pairs the filter's variable, prefixed with & to mark a
                    // variable reference, with the filter's name.
                    sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());

            sb.Append(SDLayoutHelper.EndGridData());
        }

        /// <summary>
        /// Example: a main SDT of Products_SDT with level Items gives &amp;Products_SDT.Items, and
        /// with no level gives &amp;Products_SDT.
        /// </summary>
        internal String GetSDTCollection()
        {
            String collection = "&" + this.GetMainSDT();
            if (!string.IsNullOrEmpty(this.LevelGridSDT))
            {
                collection = collection + "." + this.LevelGridSDT;
            }

            return collection;
        }

        // Devuelve el SDT que representa el tipo de dato de la collection de items que retorna el grid.
        // Si es un grid basado en un SDT: seria el GridSDT.
        // Si es un grid basado no un SDT pero derivado de uno de un trn o de un DP optimizado: seria 
        // el SDT definido por el nivel principal de la transaccion.
        internal String GetMainSDT()
        {
            // A grid that defines its own SDT ends the search with its own variable. Otherwise the
            // lookup recurses through enclosing grids until one defines an SDT, or an attributes
            // node supplies its level SDT, and any other definer raises an exception naming this
            // grid and its SDT element.
            if (this.GridDefinesSDT())
            {
                return this.GridSDTVariableName();
            }

            BaseDesignerNode parentNode = SDTHandlingHelper.GetSDTDefinerNode(this);

            if (parentNode is BaseGridNode)
            {
                return ((BaseGridNode)parentNode).GetMainSDT();
            }
            else if (parentNode is AttributesNode)
            {
                return ((AttributesNode)parentNode).GetLevelSDT();
            }
            else
            {
                throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, LevelGridSDT)));
            }
        }

        /// <summary>
        /// True only for an SDT grid with no LevelGridSDT; an SDT grid with a level reads a
        /// collection inside another SDT, so GetMainSDT looks outward instead.
        /// </summary>
        internal bool GridDefinesSDT()
        {
            if(this.GridType != GridType_Enum.SDTGrid)
            {
                return false;
            }
            else
            {
                if (string.IsNullOrEmpty(this.LevelGridSDT))
                {
                    // Quiere decir que define el SDT basado en el SDT propiedad de la GridSDT.
                    return true;
                }
            }

            return false;
        }

        /// Retorna el nombre de la variable SDT del grid
        internal String GridSDTVariableName()
        {
            return ((BaseGridNode)this).GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Data-provider grids are checked against the provider's SDT, and base-table grids pass.
        /// Every other type fails only when it has an OrdersNode child, because orders are allowed
        /// only on grids with a base table.
        /// </summary>
        protected override bool InternalValidateData(Artech.Common.Diagnostics.OutputMessages output)
        {
            switch (GridType)
            {
                case GridType_Enum.DataProviderGrid:
                    return ValidateDataProviderGrid(output);
                case GridType_Enum.WithBaseTable:
                    break;
                default:
                {
                    if (HasChildNodeType(typeof(OrdersNode)))
                    {
                        output.Add(new Artech.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, Artech.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                }
                break;
            };
            return true;
        }

        private bool ValidateDataProviderGrid(Artech.Common.Diagnostics.OutputMessages output)
        {
            // Reports every mismatching variable instead of stopping at the first one. Only
            // variables marked LoadFromDataProvider are checked, and the match is case-sensitive
            // because List<string>.Contains uses the default string equality.
            bool isValid = true;
            List<string> validNames = GetValidNamesFromDataProvider();
            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                if (varNode.LoadFromDataProvider)
                {
                    if (!validNames.Contains(varNode.InternalName))
                    {
                        output.Add(new Artech.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
                        isValid = false;
                    }
                }
            }
            return isValid;
        }

        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> validNames = new List<string>();

            // Follows the provider's OutputSDT property to its SDT and keeps only the names of
            // leaf items under the root, so items that only group other items are never valid
            // variable names.
            var model = this.FormDesignerPart.Model;
            // Obtengo que varaibles que se han de inicializar

            foreach (var item in (DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root.GetItems<Artech.Genexus.Common.Parts.SDT.SDTItem>().Where(i => i.IsLeafItem))
            {
                validNames.Add(item.Name);
            }
            return validNames;
        }

        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
