/*
 * Represents a free-style grid in the panel designer and turns it into layout text. Its appearance
 * and selection settings are kept in the node's property store under keys that match the property
 * names. The layout is built from the single child FreeStyleSectionNode: the grid-open markup
 * comes first, then the section's own layout, then the grid-close markup. The same section's
 * AttributesNode supplies the variables, attributes and SDT variables that the base grid class
 * asks for. Without a section child, the layout is empty and every collection comes back empty.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Text;
using Jalnora.Didi.SD.MetadataModel.Renderers;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.ControlProperties;
using Jalnora.Genexus.Common.ControlProperties.Didi.Exportable;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Entities.Expressions;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Collections;
using System.Linq;
using Jalnora.Genexus.Common.Types.Attributes;
using System.Xml;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The value is stored under the key "Class", as each property below is stored under its
        /// own name. Unlike AutoGrow or InvisibleMode, it has no DefaultValue; the resolver
        /// attribute supplies its default instead.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.Grid)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        {
            get
            {
                return (this.GetPropertyValue<ClassType>("Class"));
            }
            set
            {
                SetPropertyValue("Class", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool AutoGrow
        {
            get
            {
                return (this.GetPropertyValue<bool>("AutoGrow"));
            }
            set
            {
                SetPropertyValue("AutoGrow", value);
            }
        }
        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get
            {
                return (this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"));
            }
            set
            {
                SetPropertyValue("InvisibleMode", value);
            }
        }

        /// <summary>
        /// The Values list gives the three display choices in enum order, and the default is
        /// PlatformDefault.
        /// </summary>
        [NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
        [DefaultValue(ShowSelectorEnum.PlatformDefault)]
        public ShowSelectorEnum ShowSelector
        {
            get
            {
                return (this.GetPropertyValue<ShowSelectorEnum>("ShowSelector"));
            }
            set
            {
                SetPropertyValue("ShowSelector", value);
            }
        }
        [NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
        [DefaultValue(SelectionTypeEnum.PlatformDefault)]
        public SelectionTypeEnum SelectionType
        {
            get
            {
                return (this.GetPropertyValue<SelectionTypeEnum>("SelectionType"));
            }
            set
            {
                SetPropertyValue("SelectionType", value);
            }
        }

        /// <summary>
        /// Returns an empty string when there is no FreeStyleSectionNode child, so no grid markup
        /// is produced. Otherwise the section's layout is wrapped between BeginGrid and EndGrid, so
        /// the section's controls nest inside the grid element. The section returns null when it
        /// has no AttributesNode, and appending null adds nothing, which leaves only the open and
        /// close markup.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
            if (freeStyleSectionNode != null)
            {
                // Extra grid settings are added only when they apply. An SDT grid gets
                // "collection", and a grid that has a default action gets "defaultAction". A plain
                // grid with no default action passes an empty dictionary.
                Dictionary<string, object> gridProperties = new Dictionary<string, object>();
                if (this.GridType == GridType_Enum.SDTGrid)
                    gridProperties["collection"] = GetSDTCollection();
                if (this.ShouldGenerateDefaultAction())
                    gridProperties["defaultAction"] = GetEventNameFromId("DefaultAction");
                sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), this.AutoGrow, this.Class, true, this.InvisibleMode, true, this.Page, this.ShowSelector, this.SelectionType, gridProperties));
                sb.Append(freeStyleSectionNode.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndGrid());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only VariableNode elements that are direct children of the section's AttributesNode are
        /// returned. Variables nested deeper are not included here.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    AttributesNode atts = freeStyleSection.GetChildByType<AttributesNode>();
                    if (atts != null)
                        return (IEnumerable<IGridVariableNode>)atts.GetChildrenByType<VariableNode>().Select(v => v as IGridVariableNode);
                }
                return Enumerable.Empty<IGridVariableNode>();
            }
        }

        /// <summary>
        /// Unlike GridVariables, this uses a descendant search (".//Attribute"), so Attribute
        /// elements at any depth under the AttributesNode are included.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    AttributesNode atts = freeStyleSection.GetChildByType<AttributesNode>();
                    if (atts != null)
                        return (IEnumerable<IGridAttributeNode>)atts.SelectElements(".//Attribute").Select(a => a as IGridAttributeNode);
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        /// <summary>
        /// Every SDTVariable below the section is considered. A variable that sits under an
        /// ordinary Grid ancestor is skipped. Otherwise it is kept only when the last FreeStyleGrid
        /// in its ancestor list is this node, which decides which grid claims a variable when
        /// free-style grids are nested. That list always holds at least this grid, because the
        /// search starts inside this grid's own section.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> sdt = new List<BaseDesignerNode>();
                IBaseCollection<IGridSDTVariableNode> response = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                    sdt = freeStyleSection.SelectElements(".//SDTVariable");
                foreach (SDTVariableNode node in sdt)
                {
                    if (node.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> parent = node.SelectElements("ancestor::FreeStyleGrid");
                        if (parent[parent.Count - 1] == this)
                            response.Add((IGridSDTVariableNode)node);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Adds nothing to the load code for this grid type.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Always reports that the layout contains no selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}
