/*
 * Models a free-style grid in the panel designer. Its appearance and selection properties are read
 * and written through the base node's property store. It builds its layout by wrapping the layout
 * of its FreeStyleSectionNode child between the grid open and close markup from SDLayoutHelper.
 * The grid variables, attributes and SDT variables are all looked up under that same section
 * child, and the first two under its AttributesNode. When the section child is missing, the layout
 * is an empty string and each lookup yields an empty sequence.
 */
using Artech.Genexus.Common.Parts.SDPanel;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Resources;
using System.Text;
using System.Xml;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid",
        typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        [Category("Appearance")]
        [DefaultValue("K2BT_FreeStyleGrid")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.BusinessComponent)]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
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

        // This method overrides the original GetGridContentLayout and is adapted to the FreeStyleGrid
        // having layouts that depend on its parent node.
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The builder stays empty when there is no section child, so the caller then gets an
            // empty string rather than null.
            StringBuilder sb = new StringBuilder();
            FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
            if (section != null)
            {
                Dictionary<string, object> propDict = new Dictionary<string, object>();

                // Only SDT-based grids get a "collection" entry, so other grid types pass the
                // dictionary without it.
                if (GridType == GridType_Enum.SDTGrid)
                    propDict["collection"] = GetSDTCollection();

                // The default action entry is added only when ShouldGenerateDefaultAction allows
                // it. Its value is the event name resolved from the "DefaultAction" id.
                if (ShouldGenerateDefaultAction())
                {
                    propDict["defaultAction"] = this.GetEventNameFromId("DefaultAction");
                }

                // The opening markup combines the control name resolved from the "Grid" id, this
                // node's own property values, the page and the optional entries gathered above.
                sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, propDict));

                // The section returns null when it has no AttributesNode. Appending a null string
                // adds nothing, so the grid markers are still emitted with empty content between
                // them.
                sb.Append(section.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndGrid());
            }
            return sb.ToString();
        }

        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    AttributesNode atts = section.GetChildByType<AttributesNode>();
                    if (atts != null)
                    {
                        // The result is a deferred LINQ projection, so it reflects the
                        // VariableNode children present when the caller enumerates it.
                        return atts.GetChildrenByType<VariableNode>().Select(v => (IGridVariableNode)v);
                    }
                }
                return Enumerable.Empty<IGridVariableNode>();
            }
        }

        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    AttributesNode atts = section.GetChildByType<AttributesNode>();
                    if (atts != null)
                    {
                        // The ".//Attribute" query reaches nested Attribute elements anywhere
                        // below the AttributesNode. The as-cast yields null, rather than throwing,
                        // for any match that does not implement IGridAttributeNode.
                        return atts.SelectElements(".//Attribute").Select(a => a as IGridAttributeNode);                    
                    }
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Starting from an empty list lets the loop below run zero times when there is no
                // section.
                IEnumerable<BaseDesignerNode> nodesInSDT = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> ownedByMe = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    nodesInSDT = section.SelectElements(".//SDTVariable");
                }
                foreach (SDTVariableNode sdt in nodesInSDT)
                {
                    //Only return it if it doesn't belong to an inner grid and it's a direct descendant.
                    if (sdt.SelectSingleElement("ancestor::Grid") == null && (object)sdt.SelectElements("ancestor::FreeStyleGrid").Last() == (object)this)
                        ownedByMe.Add(sdt);
                }
                // A new collection is built on every read, so callers get a snapshot and cannot
                // change the node tree through it.
                return ownedByMe;
            }
        }

        /// <summary>
        /// Specific code that needs to be appended to the existing code.
        /// </summary>
        /// <param name="sb">String characters appended to the generator.</param>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            //Nothing to add here.
        }

        /// <summary>
        /// Answers false for every free-style grid, whatever its layout holds.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }

    }
}
