/*
 * Produces the layout and the grid-member lists for a free-style grid node, all read from its
 * FreeStyleSection child. GetGridContentLayout wraps the section's layout between
 * SDLayoutHelper.BeginGrid and EndGrid markup, passing the node's appearance and selection
 * properties as arguments. GridVariables, GridAttributes and GridSDTVariables each look up the
 * same section and, where present, its AttributesNode child, and return an empty sequence when
 * either is missing. The section is looked up again on every call, so edits to the child tree show
 * up at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.Common.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        { }

        [BaseClassType(BaseClassTypesEnum.CssClass)]
        [NodePropertyDefinition()]
        [DefaultValue("K2BT_FreeStyleGrid")]
        [System.ComponentModel.Category("Appearance")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [System.ComponentModel.Category("Appearance")]
        public bool AutoGrow
        {
            get { return GetPropertyValue<bool>("AutoGrow"); }
            set { SetPropertyValue("AutoGrow", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [System.ComponentModel.Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }
        [NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
        [DefaultValue(ShowSelectorEnum.PlatformDefault)]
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


        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // With no FreeStyleSection child the method returns an empty string, so no grid markup
            // is emitted at all, not even the begin and end tags.
            StringBuilder sb = new StringBuilder();
            FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();
            if (sectionNode == null)
                return sb.ToString();
            // Extra BeginGrid arguments go in this dictionary and are added only when they apply;
            // the "collection" key is set only for SDT grids.
            Dictionary<string, object> options = new Dictionary<string, object>();
            if (GridType == GridType_Enum.SDTGrid)
                options["collection"] = GetSDTCollection();
            if (ShouldGenerateDefaultAction())
            {
                options["defaultAction"] = GetEventNameFromId("DefaultAction");
            }
            // The order matters: the section layout must sit between BeginGrid and EndGrid so that
            // its content ends up inside the grid markup.
            sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"),
                 AutoGrow, this.Class, true, InvisibleMode, true, this.Page, ShowSelector, SelectionType, options));
            sb.Append(sectionNode.GetLayout(s, layoutRoot));
            sb.Append(SDLayoutHelper.EndGrid());

            return sb.ToString();
        }


        internal override IEnumerable<IGridVariableNode> GridVariables
        {

            get
            {
                FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();
                if (sectionNode != null)
                {
                    AttributesNode attributesNode = sectionNode.GetChildByType<AttributesNode>();
                    if (attributesNode != null)
                    {
                        // Only VariableNode children placed directly under the AttributesNode are
                        // returned here, unlike GridAttributes, which searches at any depth.
                        return attributesNode.GetChildrenByType<VariableNode>().Select(v => v as IGridVariableNode);
                    }
                }
                return Enumerable.Empty<IGridVariableNode>();
            }
        }
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();
                if (sectionNode != null)
                {
                    AttributesNode attributesNode = sectionNode.GetChildByType<AttributesNode>();
                    if (attributesNode != null)
                    {
                        // The ".//Attribute" path matches descendants at any depth below the
                        // AttributesNode, so attributes nested inside other elements of the
                        // section are counted too.
                        return attributesNode.SelectElements<IGridAttributeNode>(".//Attribute");
                    }
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Starts empty so that the loop below simply adds nothing when the section is
                // missing.
                IEnumerable<SDTVariableNode> sdtAttributeNodes = Enumerable.Empty<SDTVariableNode>();
                BaseCollection<IGridSDTVariableNode> retNodes = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();
                if (sectionNode != null)
                {
                    // Searches the whole section at any depth, which can include SDT variables
                    // that belong to inner grids; the filter below removes those.
                    sdtAttributeNodes = sectionNode.SelectElements<SDTVariableNode>(".//SDTVariable");
                }
                foreach (SDTVariableNode attr in sdtAttributeNodes)
                {
                    // A variable is kept only if no Grid element is among its ancestors and the
                    // last FreeStyleGrid ancestor returned is this node. Variables claimed by an
                    // enclosing Grid or by another free-style grid are therefore not listed twice.
                    if (attr.SelectSingleElement("ancestor::Grid") == null && attr.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                    {
                        retNodes.Add(attr);
                    }
                }
                return retNodes;
            }
        }

        /// <summary>
        /// This grid adds nothing of its own to the load code, so the override is left empty.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// The layout is reported as never holding a selection variable; the selection settings go
        /// to BeginGrid as ShowSelector and SelectionType instead.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}
