/*
 * Models the free style grid node of the panel designer: stored design properties, a layout
 * generator and the queries that list the grid's variables, attributes and SDT variables. The
 * layout and every query start from the grid's FreeStyleSectionNode child. Variables and
 * attributes also need that section's AttributesNode child, and each yields an empty result when
 * either node is missing. GetGridContentLayout wraps the section's own layout between
 * SDLayoutHelper.BeginGrid and EndGrid, passing the current property values. The properties keep
 * their values in the node's property store under their own names through GetPropertyValue and
 * SetPropertyValue, so no fields are shared between them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Packages.Patterns.Interop;
using GarmeLin.WorkWithDevices.Genexus.BusinessRules;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Grid node whose content comes from its FreeStyleSectionNode child; it overrides the
    /// BaseGridNode hooks for layout and for listing the controls bound to grid data.
    /// </summary>
    [global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {
#pragma warning disable CS0108, CS0114
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FreeStyleGridNode(global::Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, global::Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Stored under the key "Class" like the other properties here; the DefaultValue attribute
        /// names the class assumed when none is set, and the value is handed to BeginGrid when the
        /// layout is built.
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.FreeStyleGridClass)]
        [global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
        [System.ComponentModel.DefaultValue("K2BT_FreeStyleGrid")]
        [global::System.ComponentModel.Category("Appearance")]
        public global::Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<global::Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class");
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Class", value);
            }
        }

        /// <summary>
        /// Read by GetGridContentLayout, which passes it to BeginGrid; false unless the designer
        /// sets it.
        /// </summary>
        [global::System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        [global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
        public bool AutoGrow
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<bool>("AutoGrow");
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("AutoGrow", value);
            }
        }

        [global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
        [System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
        [global::System.ComponentModel.Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("InvisibleMode", value);
            }
        }

        /// <summary>
        /// The Values list holds the labels the designer offers for this enum, and PlatformDefault
        /// applies when nothing is set; like SelectionType below, it is passed straight to
        /// BeginGrid.
        /// </summary>
        [global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(Values = "{Always;On Action;Platform Default}")]
        [System.ComponentModel.DefaultValue(ShowSelectorEnum.PlatformDefault)]
        public ShowSelectorEnum ShowSelector
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<ShowSelectorEnum>("ShowSelector");
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("ShowSelector", value);
            }
        }

        [global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
        [System.ComponentModel.DefaultValue(SelectionTypeEnum.PlatformDefault)]
        public SelectionTypeEnum SelectionType
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<SelectionTypeEnum>("SelectionType");
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("SelectionType", value);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetGridContentLayout(global::Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, global::System.Xml.XmlNode layoutRoot)
        {
            FreeStyleSectionNode freeStyleSectionNode;
            // Nothing is appended when the grid has no FreeStyleSectionNode child, so the result
            // is then an empty string rather than null.
            StringBuilder sb = new StringBuilder();
            freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
            if (freeStyleSectionNode != null)
            {
                // A key is added only when its condition holds, so BeginGrid gets no "collection"
                // entry for grids that aren't SDT grids and no "defaultAction" entry when
                // ShouldGenerateDefaultAction returns false.
                Dictionary<string, object> gridProperties = new Dictionary<string, object>();
                if (this.GridType == GridType_Enum.SDTGrid)
                {
                    gridProperties["collection"] = GetSDTCollection();
                }
                if (ShouldGenerateDefaultAction())
                {
                    gridProperties["defaultAction"] = GetEventNameFromId("DefaultAction");
                }
                // The opening from BeginGrid, the section's layout and EndGrid must be appended in
                // this order so the section content lands inside the grid; the control name is
                // derived from the "Grid" id.
                sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, gridProperties));
                // When the section has no AttributesNode its GetLayout returns null, which
                // StringBuilder.Append adds as nothing, leaving the begin and end parts with no
                // content between them.
                sb.Append(freeStyleSectionNode.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndGrid());
            }
            return sb.ToString();
        }

        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                FreeStyleSectionNode childByType = this.GetChildByType<FreeStyleSectionNode>();
                if (childByType != null)
                {
                    AttributesNode childByType2 = childByType.GetChildByType<AttributesNode>();
                    if (childByType2 != null)
                    {
                        // Only VariableNode children sitting directly under the AttributesNode are
                        // listed, whereas GridAttributes searches all descendants; the select just
                        // changes the element type to IGridVariableNode.
                        return from v in childByType2.GetChildrenByType<VariableNode>()
                               select (IGridVariableNode)v;
                    }
                }
                return global::System.Linq.Enumerable.Empty<IGridVariableNode>();
            }
        }

        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                FreeStyleSectionNode childByType = this.GetChildByType<FreeStyleSectionNode>();
                if (childByType != null)
                {
                    AttributesNode child = childByType.GetChildByType<AttributesNode>();
                    if (child != null)
                    {
                        // The ".//Attribute" XPath matches Attribute elements at any depth under
                        // the AttributesNode, not only its direct children.
                        return child.SelectElements<IGridAttributeNode>(".//Attribute");
                    }
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Starting from an empty sequence lets the loop run zero times when there's no
                // section child, so an empty collection is returned instead of null.
                IEnumerable<SDTVariableNode> first = Enumerable.Empty<SDTVariableNode>();
                BaseCollection<IGridSDTVariableNode> baseCol = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode childByType = this.GetChildByType<FreeStyleSectionNode>();
                if (childByType != null)
                {
                    // Matches SDT variables at any depth in the section, including ones inside
                    // nested grids, which the check below sorts out.
                    first = childByType.SelectElements<SDTVariableNode>(".//SDTVariable");
                }
                foreach (SDTVariableNode item in first)
                {
                    //Add only if the SDT index do not have a grid associated and the
                    // last grid that contains the SDT is the current one
                    if (item.SelectSingleElement("ancestor::Grid") == null && item.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                    {
                        baseCol.Add(item);
                    }
                }
                return baseCol;
            }
        }

        /// <summary>
        /// This grid contributes no grid-specific load code, so nothing is appended to sb.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Reports false whatever the section contains, so no layout inspection is done for this
        /// grid.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
#pragma warning restore CS0108, CS0114
    }
}
