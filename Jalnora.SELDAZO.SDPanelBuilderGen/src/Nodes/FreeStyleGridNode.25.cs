/*
 * Represents a free-style grid in the panel designer and builds its layout. Its appearance and
 * selection settings are kept in the base node's property store. The layout is the
 * FreeStyleSectionNode child's layout wrapped between SDLayoutHelper.BeginGrid and EndGrid.
 * GridVariables, GridAttributes and GridSDTVariables all search that same section for the grid's
 * variables, attributes and SDT variables. With no section child, the layout is an empty string
 * and all three collections are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types.TypeDescriptors;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Resolvers;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.ComponentModel;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.WebControl)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        {
            // Each property is read and written under a string key equal to its own name, so
            // renaming a key without renaming stored data detaches the property from its saved
            // value.
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool AutoGrow
        {
            get { return GetPropertyValue<bool>("AutoGrow"); }
            set { SetPropertyValue("AutoGrow", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        [DefaultValue(ShowSelectorEnum.PlatformDefault)]
        [NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
        public ShowSelectorEnum ShowSelector
        {
            get { return GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
            set { SetPropertyValue("ShowSelector", value); }
        }

        [NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
        [DefaultValue(SelectionTypeEnum.PlatformDefault)]
        public SelectionTypeEnum SelectionType
        {
            get { return GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
            set { SetPropertyValue("SelectionType", value); }
        }


        /// <summary>
        /// Produces nothing when there is no FreeStyleSectionNode child. Otherwise it opens the
        /// grid with the control name for id "Grid", this node's properties and an attribute
        /// dictionary, appends the section's layout, then closes the grid. The section layout has
        /// to come between those two calls to end up inside the grid element.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
            if (freeStyleSectionNode != null)
            {
                /* ATTRIBUTES for FreeStyleGrid group of flags */
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                // The dictionary can stay empty: "collection" is added only for SDT grids.
                if (GridType == GridType_Enum.SDTGrid)
                {
                    dictionary["collection"] = GetSDTCollection();
                }
                // "defaultAction" is added only when ShouldGenerateDefaultAction allows it, so a
                // grid without a default action emits no such entry.
                if (ShouldGenerateDefaultAction())
                {
                    dictionary["defaultAction"] = GetEventNameFromId("DefaultAction");

                }

                /* END ATTRIBUTES for FreeStyleGridOutsiede group of flags */
                sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, dictionary));
                // The section returns null when it has no AttributesNode, and StringBuilder.Append
                // of a null string adds nothing, so the grid is then emitted with no content.
                sb.Append(freeStyleSectionNode.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndGrid());
            }

            return sb.ToString();
        }

        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                {
                    AttributesNode attribs = freeStyleSectionNode.GetChildByType<AttributesNode>();
                    if (attribs != null)
                    {
                        // Only VariableNode children of the attributes node are returned, and the
                        // `as` conversion yields null for any of them that does not implement
                        // IGridVariableNode.
                        return attribs.GetChildrenByType<VariableNode>().Select(v => v as IGridVariableNode);
                    }
                }
                return Enumerable.Empty<IGridVariableNode>();
            }
        }


        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                {
                    AttributesNode attribs = freeStyleSectionNode.GetChildByType<AttributesNode>();
                    if (attribs != null)
                    {
                        // Unlike GridVariables, this uses the ".//Attribute" path, which also
                        // reaches Attribute elements nested below direct children of the
                        // attributes node.
                        return attribs.SelectElements(".//Attribute").Select(a => a as IGridAttributeNode);
                    }
                }

                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Both start empty, so when there is no section the loop runs zero times and an
                // empty collection is returned.
                IEnumerable<BaseDesignerNode> varNodes = new List<BaseDesignerNode>();
                IBaseCollection<IGridSDTVariableNode> nodes = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                {
                    varNodes = freeStyleSectionNode.SelectElements(".//SDTVariable");
                }

                foreach (SDTVariableNode sdtVarNode in varNodes)
                {
                    // SDT variables that sit under an ordinary Grid anywhere above them are
                    // skipped entirely.
                    if (sdtVarNode.SelectSingleElement("ancestor::Grid") == null) //No esta dentro de una grid.
                    {//Tiene que ser una freestyle grid, y tiene que ser la inmediata.
                        IBaseCollection<BaseDesignerNode> ancestorGrids = sdtVarNode.SelectElements("ancestor::FreeStyleGrid");
                        // The last ancestor FreeStyleGrid is taken as the closest one, and the
                        // variable is kept only if that grid is this node. For a variable in
                        // free-style grid B nested in free-style grid A, the list is [A, B], so
                        // only B reports the variable and A does not.
                        if (ancestorGrids[ancestorGrids.Count - 1] == this)
                        {
                            nodes.Add(sdtVarNode);
                        }
                    }
                }

                return nodes;
            }
        }

        /// <summary>
        /// Crea el codigo espeficio de la parte visible del Load.
        /// </summary>
        /// <param name="sb">El string builder en el que escribir.</param>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }
        #region Paticularidades
        /// <summary>
        /// A free-style grid always reports that its layout holds no selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
        #endregion
    }
}
