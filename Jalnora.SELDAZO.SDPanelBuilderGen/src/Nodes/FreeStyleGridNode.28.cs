/*
 * Represents a free-style grid in the panel designer and turns it into layout text. The grid's
 * display and selection settings live in the node's property store. Layout comes from wrapping the
 * layout of one FreeStyleSectionNode child between SDLayoutHelper.BeginGrid and EndGrid. The
 * grid's variables, attributes and SDT variables are found by walking that section child and its
 * AttributesNode child. When either child is missing, the layout and the lists come back empty.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.ContextCommands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.SchemaModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Reflection;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.MenuActions;
using Artech.Common.Collections;
using Artech.Common.Extensions;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Bases;
using Artech.Common.Helpers.Validate;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons),
        CaptionProperties = nameof(Node.InternalName),
        InternalNameVisible = true,
        InternalNameDescription = nameof(Node.ControlName))]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }


        #region Properties


        /// <summary>
        /// The new modifier hides the base class's Class member. When no value has been set,
        /// ControlClassDefaultResolver supplies the default.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.AdvancedGrid)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public new ClassType Class
        {
            get { return base.GetPropertyValue<ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }


        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool AutoGrow
        {
            get { return base.GetPropertyValue<bool>("AutoGrow"); }
            set { this.SetPropertyValue("AutoGrow", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }


        [NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
        [DefaultValue(ShowSelectorEnum.PlatformDefault)]
        public ShowSelectorEnum ShowSelector
        {
            get { return base.GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
            set { this.SetPropertyValue("ShowSelector", value); }
        }


        [NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
        [DefaultValue(SelectionTypeEnum.PlatformDefault)]
        public SelectionTypeEnum SelectionType
        {
            get { return base.GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
            set { this.SetPropertyValue("SelectionType", value); }
        }

        #endregion

        #region Not UI overrides

        /// <summary>
        /// Returns an empty string, not null, when there is no section child. Otherwise it writes
        /// the grid opening, then the section content, then the grid closing, in that order.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            FreeStyleSectionNode section = base.GetChildByType<FreeStyleSectionNode>();
            if (section != null)
            {
                // Carries optional extras to BeginGrid. "collection" is added only for SDT grids,
                // and "defaultAction" only when a default action should be generated. An absent
                // key means the feature is not emitted.
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                if (this.GridType == GridType_Enum.SDTGrid)
                {
                    dictionary["collection"] = this.GetSDTCollection();
                }
                if (this.ShouldGenerateDefaultAction())
                {
                    dictionary["defaultAction"] = GetEventNameFromId("DefaultAction");
                }
                sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, dictionary));
                // The section returns null when it has no AttributesNode. Appending a null string
                // to a StringBuilder adds nothing, so the result is then just the grid opening and
                // closing.
                sb.Append(section.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndGrid());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Takes only the VariableNode children found by GetChildrenByType on the AttributesNode.
        /// GridAttributes instead searches the whole subtree with a ".//" path.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode child = base.GetChildByType<FreeStyleSectionNode>();
                if (child != null)
                {
                    AttributesNode node2 = child.GetChildByType<AttributesNode>();
                    if (node2 != null)
                    {
                        return node2.GetChildrenByType<VariableNode>().Select<VariableNode, IGridVariableNode>(v => v);
                    }
                }
                return Enumerable.Empty<IGridVariableNode>();
            }
        }

        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                FreeStyleSectionNode child = base.GetChildByType<FreeStyleSectionNode>();
                if (child != null)
                {
                    AttributesNode node = child.GetChildByType<AttributesNode>();
                    if (node != null)
                    {
                        // The as cast yields null for any selected element that is not an
                        // IGridAttributeNode.
                        return node.SelectElements(".//Attribute").Select<BaseDesignerNode, IGridAttributeNode>(a => a as IGridAttributeNode);
                    }
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        /// <summary>
        /// Collects the SDTVariable elements anywhere under the section. It keeps one only if no
        /// Grid element lies above it and the last FreeStyleGrid in its ancestor list is this node.
        /// When free-style grids are nested, this lets just one of them claim each variable.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Starts as an empty list so that the loop below runs zero times when there is no
                // section child.
                IEnumerable<BaseDesignerNode> nodeVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode child = base.GetChildByType<FreeStyleSectionNode>();
                if (child != null)
                {
                    nodeVariables = child.SelectElements(".//SDTVariable");
                }
                // The loop variable's type casts each selected element to SDTVariableNode. This
                // relies on every ".//SDTVariable" match being that node type.
                foreach (SDTVariableNode v in nodeVariables)
                {

                    if (v.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> grids = v.SelectElements("ancestor::FreeStyleGrid");
                        if (grids[grids.Count - 1] == this)
                        {
                            result.Add(v);
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// A free-style grid adds no grid-specific load code.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Reports that this grid's layout never holds a selection variable, whatever its children
        /// are.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
         return false;
        }

        #endregion



    }
}
