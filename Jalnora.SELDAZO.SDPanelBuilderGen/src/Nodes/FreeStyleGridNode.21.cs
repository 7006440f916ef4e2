/*
 * Defines the designer node for a free-style grid, whose content comes from a single
 * FreeStyleSectionNode child. The appearance and selection settings are stored by name through the
 * base node's property accessors, not in fields. GetGridContentLayout places the section's layout
 * between grid begin and end markup and passes these settings along with optional extras. The
 * GridVariables, GridAttributes and GridSDTVariables properties all start from the same section
 * child and return an empty sequence when it is absent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common.Resolvers;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Page = Jalnora.SELDAZO.ObjectDesigner.Interop.Controls.Page;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Panel)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        {
            get
            {
                // The getter and setter must use the same key string, or a value that is set would
                // never be read back.
                return GetPropertyValue<ClassType>("Class");
            }
            set
            {
                SetPropertyValue("Class", value);
            }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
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

        [Category("Appearance")]
        [NodePropertyDefinition]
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

        /// <summary>
        /// Values gives the labels offered for each choice, in the same order as listed.
        /// </summary>
        [NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
        [DefaultValue(ShowSelectorEnum.PlatformDefault)]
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

        [NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
        [DefaultValue(SelectionTypeEnum.PlatformDefault)]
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

        /// <summary>
        /// Returns an empty string when there is no FreeStyleSectionNode child, so no grid markup
        /// at all is emitted in that case.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            var result = new StringBuilder();
            FreeStyleSectionNode child = this.GetChildByType<FreeStyleSectionNode>();
            if (child != null)
            {
                // Only keys that apply are added: "collection" only for SDT-based grids, and
                // "defaultAction" only when the base reports that a default action should be
                // generated.
                Dictionary<string, object> options = new Dictionary<string, object>();
                if (GridType == GridType_Enum.SDTGrid)
                    options["collection"] = GetSDTCollection();
                if (ShouldGenerateDefaultAction())
                    options["defaultAction"] = GetEventNameFromId("DefaultAction");

                // The order is begin markup, then the section content, then end markup, so the
                // section's layout is nested inside the grid element.
                result.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, options));
                // When the section has no AttributesNode, GetLayout returns null, and appending a
                // null string adds nothing.
                result.Append(child.GetLayout(s, layoutRoot));
                result.Append(SDLayoutHelper.EndGrid());
            }
            return result.ToString();
        }

        /// <summary>
        /// Unlike GridAttributes, this takes only VariableNode children that sit directly under the
        /// AttributesNode, so variables nested deeper are not listed.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode child = this.GetChildByType<FreeStyleSectionNode>();
                if (child != null)
                {
                    AttributesNode atts = child.GetChildByType<AttributesNode>();
                    if (atts != null)
                        //  Getting direct children
                        return atts.GetChildrenByType<VariableNode>().Select(v => v as IGridVariableNode);
                }
                return Enumerable.Empty<IGridVariableNode>();
            }
        }

        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                FreeStyleSectionNode child = this.GetChildByType<FreeStyleSectionNode>();
                if (child != null)
                {
                    AttributesNode atts = child.GetChildByType<AttributesNode>();
                    // The ".//Attribute" path matches Attribute elements at any depth below the
                    // AttributesNode, so nested attributes are included.
                    if (atts != null)
                        return atts.SelectElements(".//Attribute").Select(a => a as IGridAttributeNode);
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // This starts as an empty list, so the loop below runs zero times when there is no
                // section.
                IEnumerable<BaseDesignerNode> gridSDTVariables = new List<BaseDesignerNode>();
                IBaseCollection<IGridSDTVariableNode> gridSDTVariableCollection = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode child = this.GetChildByType<FreeStyleSectionNode>();
                if (child != null)
                {
                    gridSDTVariables = child.SelectElements(".//SDTVariable");
                }

                foreach (SDTVariableNode vrbl in gridSDTVariables)
                {
                    // SDT variables that have a Grid ancestor are skipped, so they are not counted
                    // for this free-style grid.
                    if (vrbl.SelectSingleElement("ancestor::Grid") == null)
                    {
                        // A variable is kept only when the last FreeStyleGrid ancestor in the
                        // returned collection is this node, so when free-style grids are nested,
                        // each variable is claimed by just one of them.
                        IBaseCollection<BaseDesignerNode> freeStyleGridAncestor = vrbl.SelectElements("ancestor::FreeStyleGrid");
                        if (freeStyleGridAncestor[freeStyleGridAncestor.Count - 1] == this)
                        {
                            gridSDTVariableCollection.Add((IGridSDTVariableNode)vrbl);
                        }

                    }
                }
                return (gridSDTVariableCollection);
            }
        }

        /// <summary>
        /// This grid type adds nothing to the generated load code.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Always reports that no selection variable is present in this grid's layout.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}
