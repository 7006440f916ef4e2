/*
 * Models a free-style grid in a panel designer and builds its layout text. Each property keeps its
 * value in the node's property store under the key written in its getter and setter. The grid's
 * content lives in a FreeStyleSectionNode child, and the layout and the variable, attribute and
 * SDT-variable lists are all read from that child. The layout writer wraps the section's layout
 * between SDLayoutHelper.BeginGrid and EndGrid. With no section child, the layout is an empty
 * string and the lists are empty.
 */
using Jalnora.Architecture.BL.Framework.EventHandlers;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Environment;
using Jalnora.Common.Collections;
using Jalnora.Common.Controls;
using Jalnora.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Metadata;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons),InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {
        [Category("Appearance"), DefaultValue("K2BT_FreeStyleGrid")]
        [NodePropertyDefinitionAttribute(), BaseClassType(BaseClassTypesEnum.GxSDControl)]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
        {
            get { return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        public bool AutoGrow
        {
            get { return this.GetPropertyValue<bool>("AutoGrow"); }
            set { this.SetPropertyValue("AutoGrow", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// The Values text lists the designer's display labels, and the default value corresponds
        /// to the "Platform Default" label.
        /// </summary>
        [NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
        [DefaultValue(ShowSelectorEnum.PlatformDefault)]
        public ShowSelectorEnum ShowSelector
        {
            get { return this.GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
            set { this.SetPropertyValue("ShowSelector", value); }
        }

        [NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
        [DefaultValue(SelectionTypeEnum.PlatformDefault)]
        public SelectionTypeEnum SelectionType
        {
            get { return this.GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
            set { this.SetPropertyValue("SelectionType", value); }
        }

        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Returns an empty string when there is no section child, so BeginGrid and EndGrid are not
        /// written for it either.
        /// </summary>
        protected override string GetGridContentLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            FreeStyleSectionNode contentNode = this.GetChildByType<FreeStyleSectionNode>();
            if (contentNode == null)
            {
                return sb.ToString();
            }
            // misc only gains keys when they apply, so BeginGrid receives an empty dictionary for
            // a plain grid that has no default action.
            Dictionary<string, object> misc = new Dictionary<string, object>();
            // The collection entry is only added for SDT grids; other grid types pass no
            // collection.
            if (GridType == GridType_Enum.SDTGrid)
            {
                misc["collection"] = GetSDTCollection();
            }
            // Add the default action info
            if (ShouldGenerateDefaultAction())
            {
                misc["defaultAction"] = this.GetEventNameFromId("DefaultAction");
            }
            // The order matters: BeginGrid first, then the section content, then EndGrid, so the
            // content ends up nested inside the grid element.
            sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, misc));
            // The section returns null when it has no AttributesNode; appending a null string adds
            // nothing, so the output is then just the begin and end parts.
            sb.Append(contentNode.GetLayout(s, layoutRoot));
            sb.Append(SDLayoutHelper.EndGrid());
            return sb.ToString();
        }

        /// <summary>
        /// Only VariableNode children placed directly under the section's AttributesNode are
        /// listed; deeper variables are not searched.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode contentNode = this.GetChildByType<FreeStyleSectionNode>();
                if (contentNode != null)
                {
                    AttributesNode A = contentNode.GetChildByType<AttributesNode>();
                    if (A != null)
                    {
                        var B = A.GetChildrenByType<VariableNode>();
                        return from v in B select v as IGridVariableNode;
                    }
                }
                return Enumerable.Empty<IGridVariableNode>();
            }
        }

        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                FreeStyleSectionNode contentNode = this.GetChildByType<FreeStyleSectionNode>();
                if (contentNode != null)
                {
                    var attributes = contentNode.GetChildByType<AttributesNode>();
                    if (attributes != null)
                    {
                        // ".//Attribute" searches at any depth below the AttributesNode, unlike
                        // GridVariables, which only takes direct children.
                        return from a in attributes.SelectElements(".//Attribute") select a as IGridAttributeNode;
                    }
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Starts as an empty list, so the loop adds nothing when there is no section
                // child.
                IEnumerable<BaseDesignerNode> baseSDTNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> collectionResult = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode contentNode = this.GetChildByType<FreeStyleSectionNode>();
                if (contentNode != null)
                {
                    baseSDTNodes = contentNode.SelectElements(".//SDTVariable");
                }
                foreach (SDTVariableNode sdtvariable in baseSDTNodes)
                {
                    // A variable is kept only if it has no Grid ancestor and the last node
                    // returned for the FreeStyleGrid ancestor query is this node. This keeps it
                    // from being counted for a different grid that also contains it.
                    if (sdtvariable.SelectSingleElement("ancestor::Grid") == null && sdtvariable.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        collectionResult.Add(sdtvariable);
                    }
                }
                return collectionResult;
            }
        }

        /// <summary>
        /// Free-style grids add no code of their own to the load code.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// In freestyle grid, the only place for vars and attributes is the layout, so this case is not needed
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}
