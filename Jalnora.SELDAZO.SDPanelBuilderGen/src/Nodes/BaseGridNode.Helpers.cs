/*
 * Writes the grid data block for the layout and resolves which SDT variable a grid reads its rows
 * from. AppendGridData writes the grid control together with its base-table conditions and Lapse,
 * every order with its attributes, and, for filters not in fixed position, each filter variable as
 * a search attribute. GetMainSDT climbs to the node that defines the SDT. A grid that owns its SDT
 * returns its own variable, while any other grid asks its definer. GetSDTCollection then adds
 * LevelGridSDT to that name.
 */
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    public partial class BaseGridNode
    {
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            OrdersNode orders = GetChildByType<OrdersNode>();
            sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue(), this.Lapse));
            // The orders section is always opened and closed, so it is written empty when there is
            // no OrdersNode.
            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (orders != null)
            {
                var list = orders.GecyviLorptions();
                foreach (var item in list)
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(item.Description));
                    foreach (var att in item.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(att.Item1,att.Item2));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());
            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            // Fixed-position filters contribute no search attributes here, because GetLayout
            // places them in their own table row instead.
            if (filters != null && !filters.Children.IsEmpty())
            {
                if (filters.VisualizationMode != VisualizationModeEnum.FixedPosition)
                {
                    var filtersList = filters.GetChildrenByType<FilterNode>();
                    foreach (var item in filtersList)
                    {
                        sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", item.GetVariableNameFromId("FilterVariable")), item.Name));
                    }
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        internal string GetSDTCollection()
        {
            // With a main SDT variable Orders_SDT and level Items, the result is
            // "&Orders_SDT.Items". With no level, it is "&Orders_SDT".
            string varName = "&" + GetMainSDT();
            if (!string.IsNullOrEmpty(this.LevelGridSDT))
                return varName + "." + this.LevelGridSDT;
            return varName;
        }

        internal string GetMainSDT()
        {
            BaseDesignerNode owner;
            if (GridDefinesSDT())
                return GridSDTVariableName();
            else
                owner = SDTHandlingHelper.GetSDTDefinerNode(this);
            // A grid definer resolves in turn, so the chain is followed until a grid that owns its
            // SDT or an AttributesNode gives the name.
            if (owner is BaseGridNode)
                return (owner as BaseGridNode).GetMainSDT();
            if (owner is AttributesNode)
                return (owner as AttributesNode).GetLevelSDT();

            // Reached when the definer is neither a grid nor an AttributesNode, including when
            // none is found. The exception names this grid and its SDT element.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
        }

        /// <summary>
        /// True only for an SDT grid with no LevelGridSDT. A grid on a sub-level borrows its
        /// collection from the definer instead.
        /// </summary>
        internal bool GridDefinesSDT()
        {
            if (GridType != GridType_Enum.SDTGrid)
                return false;
            if (string.IsNullOrEmpty(LevelGridSDT))
                return true;
            return false;
        }

        internal string GridSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }
    }
}
