/*
 * Finds which enclosing designer node supplies the SDT or BC that a node's data comes from.
 * GetParentSDTNode climbs the parent chain recursively until it finds a grid, layout content or
 * attributes node with an SDT set, or runs out of parents; IsInsideSDT reduces that to a yes or
 * no. A node whose parent is a free-style section inherits its SDT instead of using its own.
 * ReferencedSDT pairs an SDT with an item path.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Objects;
using System;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    class ReferencedSDT
    {
        public string Path { get; }
        public SDT SDT { get; }

        public ReferencedSDT(string path, SDT sdt)
        {
            Path = path;
            SDT = sdt;
        }

        /// <summary>
        /// E.g. Path "Items" gives ".Items"; null or empty gives empty, so the result can be
        /// appended directly.
        /// </summary>
        public string ItemPath()
        {
            if (string.IsNullOrEmpty(Path))
                return string.Empty;

            return "." + Path;
        }
    }

    internal static class SDTHandlingHelper
    {
        /// <summary>
        /// Only a free-style section parent makes a node inherit; the overload below also requires
        /// a non-null SDT reference.
        /// </summary>
        internal static bool MustInheritedSDT(BaseDesignerNode parentNode)
        {
            return parentNode is FreeStyleSectionNode;
        }

        internal static bool MustInheritedSDT(BaseDesignerNode parentNode, KBObjectReference sdt)
        {
            return sdt != null && MustInheritedSDT(parentNode);
        }

        /// <summary>
        /// The free-style grid found by IsChildOf is checked first, then the attributes node. The
        /// out parent is set only when its SDT reference equals sdt, and stays null when sdt is
        /// null or neither matches.
        /// </summary>
        internal static bool MustUseParentSDT(BaseDesignerNode designerNode, KBObjectReference sdt, out BaseDesignerNode parent)
        {
            parent = null;

            if (sdt == null)
                return false;
            if (designerNode.IsChildOf(out FreeStyleGridNode freeStyleGrid) && freeStyleGrid.SdtOrBC == sdt)
                parent = freeStyleGrid;
            else if (designerNode.IsChildOf(out AttributesNode attributesNode) && attributesNode.BasedOnSDT == sdt)
                parent = attributesNode;

            return parent != null;
        }

        internal static BaseDesignerNode GetParentSDTNode(BaseDesignerNode node)
        {
            if (node == null)
                return null;
            var parent = node.Parent;
            // Inside a base grid, the grid is returned only if it has an SDT or BC; otherwise the
            // search continues from the parent.
            if (node.IsChildOf<BaseGridNode>(out BaseGridNode baseGrid))
            {
                if (baseGrid?.SdtOrBC != null)
                    return baseGrid;
            }
            else if (parent is LayoutContentNode layoutContent)
            {
                if (layoutContent.BasedOnSDT != null)
                    return layoutContent;

                if (layoutContent.Parent is BaseGridNode grid && grid.SdtOrBC != null)
                    return grid;
            }
            else if (parent is AttributesNode attributes)
            {
                // An attributes node with an SDT qualifies only when its own parent is not a
                // free-style section, since in that case the SDT is inherited.
                if (attributes.BasedOnSDT != null && !MustInheritedSDT(attributes.Parent, attributes.BasedOnSDT))
                    return attributes;
                else if (parent is FreeStyleSectionNode)
                {
                    BaseGridNode grid = parent.Parent as BaseGridNode;
                    if (grid.SdtOrBC != null)
                        return grid;
                }
            }

            // The recursion ends when a null node is reached, giving null.
            return GetParentSDTNode(parent);
        }

        internal static bool IsInsideSDT(BaseDesignerNode node)
        {
            return GetParentSDTNode(node) != null;
        }

        /// <summary>
        /// Reads the item's ATTCUSTOMTYPE property and loads the object with that key; the result
        /// is null when there is no custom type or the object is not an SDT.
        /// </summary>
        internal static SDT GetReferencedSDTFromSDTItem(SDTItem item, Artech.Architecture.Common.Objects.KBModel model)
        {
            AttCustomType cType = item.GetPropertyValue<AttCustomType>("ATTCUSTOMTYPE");
            if (cType != null)
                return KBObject.Get(model, AttCustomType.GetEntityKey(model, cType)) as SDT;
            return null;
        }
    }
}
