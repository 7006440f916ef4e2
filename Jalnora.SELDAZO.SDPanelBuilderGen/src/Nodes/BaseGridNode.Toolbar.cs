/*
 * Builds a high-priority action bar item that shows the filters. The item's image comes from the
 * panel designer settings, and its control and event names come from the FiltersNode child's
 * ShowFilters ids.
 */
using System;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    public partial class BaseGridNode
    {
        internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings sett = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode _filterNode = GetChildByType<FiltersNode>();
            // A single Action is wrapped between the begin and end action bar markup. The
            // FiltersNode child must exist, because its control and event names are read directly.
            string actionItem = SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                                SDLayoutHelper.Action(_filterNode.GetControlNameFromId("ShowFilters"), _filterNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace,
                                    true, sett.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
                                SDLayoutHelper.EndActionBarItem();
            return actionItem;
        }
    }
}
