/*
 * Models a free-style grid in the panel designer and produces its layout text. Its appearance
 * settings are kept in the node's property store under string keys. GetGridContentLayout wraps the
 * layout of the FreeStyleSectionNode child between SDLayoutHelper.BeginGrid and EndGrid. The
 * variable, attribute and SDT-variable lists are all read from that section's AttributesNode
 * subtree, so a grid with no section child reports nothing for any of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Xml;
using System.Text;
using System.Linq;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid",
                false,
                "LanviRa.Resources.Icons, FreeStyleGrid",
                typeof(Icons),
                InternalNameVisible = true,
                InternalNameDescription = "ControlName",
                CaptionProperties = "InternalName"

            )]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        #region Properties

        /// <summary>
        /// Each property reads and writes the property store under a key spelled like the property
        /// itself, with its default declared by DefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("K2BT_FreeStyleGrid")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.PanelBuilder)]
        public ClassType Class
        {
            get
            {
                return GetPropertyValue<ClassType>("Class");
            }
            set
            {
                SetPropertyValue("Class", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Appearance")]
        public bool AutoGrow
        {
            get
            {
                return GetPropertyValue<bool>("AutoGrow");
            }
            set
            {
                SetPropertyValue("AutoGrow", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get
            {
                return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
            set
            {
                SetPropertyValue("InvisibleMode", value);
            }
        }

        [DefaultValue(ShowSelectorEnum.PlatformDefault)]
        [NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
        public ShowSelectorEnum ShowSelector
        {
            get
            {
                return GetPropertyValue<ShowSelectorEnum>("ShowSelector");
            }
            set
            {
                SetPropertyValue("ShowSelector", value);
            }
        }

        [DefaultValue(SelectionTypeEnum.PlatformDefault)]
        [NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
        public SelectionTypeEnum SelectionType
        {
            get
            {
                return GetPropertyValue<SelectionTypeEnum>("SelectionType");
            }
            set
            {
                SetPropertyValue("SelectionType", value);
            }
        }
        #endregion
        /// <summary>
        /// Returns an empty string when there is no FreeStyleSectionNode child, so no grid open or
        /// close is emitted at all.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            var layoutContent = new StringBuilder();
            var layoutContentNode = GetChildByType<FreeStyleSectionNode>();

            if (layoutContentNode != null)
            {
                // Extra BeginGrid options are added only when they apply: the collection only for
                // SDT grids, and defaultAction only when ShouldGenerateDefaultAction allows it.
                var customProps = new Dictionary<string, object>();
                if (GridType == GridType_Enum.SDTGrid)
                    customProps["collection"] = GetSDTCollection();//As it has a fixed controler structure, the collection is needed.
                if (ShouldGenerateDefaultAction())
                    customProps["defaultAction"] = GetEventNameFromId("DefaultAction");
                // BeginGrid, the section body and EndGrid must be appended in this order so the
                // section's controls sit inside the grid. If the section has no AttributesNode,
                // its GetLayout returns null, and appending null adds nothing, which leaves an
                // empty grid.
                layoutContent.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, this.Class, true, this.InvisibleMode, true, this.Page, ShowSelector, SelectionType, customProps));
                layoutContent.Append(layoutContentNode.GetLayout(s, layoutRoot));//append from our "protected" layout
                layoutContent.Append(SDLayoutHelper.EndGrid());//End of the free style grid 
            }

            return layoutContent.ToString();
        }

        /// <summary>
        /// Each null-conditional step turns a missing section or AttributesNode into an empty
        /// sequence instead of null; only the AttributesNode's VariableNode children returned by
        /// GetChildrenByType are listed.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables => GetChildByType<FreeStyleSectionNode>()?.GetChildByType<AttributesNode>()?.GetChildrenByType<VariableNode>()?.Select(v => v) ?? Enumerable.Empty<IGridVariableNode>();
        /// <summary>
        /// Unlike GridVariables, the ".//Attribute" XPath matches Attribute elements at any depth
        /// below the AttributesNode.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes => GetChildByType<FreeStyleSectionNode>()?.GetChildByType<AttributesNode>()?.SelectElements<IGridAttributeNode>(".//Attribute") ?? Enumerable.Empty<IGridAttributeNode>();
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Starts empty, so a grid with no section returns an empty collection.
                var sdtVariables = Enumerable.Empty<SDTVariableNode>();
                BaseCollection<IGridSDTVariableNode> gridSDT = new BaseCollection<IGridSDTVariableNode>();
                var layoutContent = GetChildByType<FreeStyleSectionNode>();
                if (layoutContent != null)
                    sdtVariables = layoutContent.SelectElements<SDTVariableNode>(".//SDTVariable");
                foreach (var variable in sdtVariables)
                {
                    // Keeps a variable only if it is not under a Grid and the last FreeStyleGrid
                    // returned by the ancestor query is this node, so SDT variables inside a grid
                    // nested in this one are left to that grid.
                    if (variable.SelectSingleElement("ancestor::Grid") == null && variable.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                        gridSDT.Add(variable);
                }
                return gridSDT;
            }

        }

        /// <summary>
        /// This grid type adds no load code of its own.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {

        }

        /// <summary>
        /// Reports that the layout holds no selection variable, whatever the children are.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }

    }
}
