/*
 * Defines the designer nodes for a free-style grid: a section node that holds an attributes node,
 * and the grid node that owns the section. InferGridContentFromAttributes fills a new attributes
 * node from candidate attributes and attaches it to the section. When layout is generated, the
 * grid looks up its first section child and wraps the section's layout between begin-grid and
 * end-grid markup from SDLayoutHelper. The variable, attribute and SDT-variable properties walk
 * the same path, from grid to section to attributes node, to list the controls the grid holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Section inside a free-style grid; its content lives in a single attributes child node that
    /// it builds and lays out.
    /// </summary>
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    class FreeStyleSectionNode : BaseDesignerNode
    {
        /// <summary>
        /// Returns null when the section has no attributes node yet; the grid appends this result
        /// to a StringBuilder, where a null string adds nothing.
        /// </summary>
        internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            AttributesNode attsNode = GetChildByType<AttributesNode>();
            return attsNode != null ? attsNode.GetLayout(s, layoutRoot) : null;
        }


        /// <summary>
        /// A null or empty candidate list leaves the section untouched; otherwise every candidate
        /// goes into one new attributes node, which is attached only after it has been filled.
        /// </summary>
        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode attsNode = new AttributesNode(this, FormDesignerPart);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, attsNode, useAttributes);
                }
                AddNewChild(attsNode);
            }
        }
        /// <summary>
        /// The node type is chosen in a fixed order: an SDT-based parent grid always gets SDT
        /// variable nodes, whatever useAttributes says; otherwise useAttributes picks attribute
        /// nodes, and its absence picks variable nodes. The parent is expected to be a
        /// BaseGridNode.
        /// </summary>
        void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode newSdtVariableNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                // The SDT reference comes from the parent grid, and each candidate supplies only
                // the field and name.
                newSdtVariableNode.SDT = (this.Parent as BaseGridNode).GridSDT as KBObjectReference;
                newSdtVariableNode.CandidateInternalName = att.CandidateInternalName;
                newSdtVariableNode.Field = att.Field;
                atts.AddNewChild(newSdtVariableNode);
            }
            else if (useAttributes)
            {
                // In attribute mode, a candidate based on anything other than an attribute
                // produces no child and is skipped without notice.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode newAttributeNode = new AttributeNode(atts, atts.FormDesignerPart);
                    newAttributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    newAttributeNode.Visible = att.VisibleDefault;
                    newAttributeNode.CandidateInternalName = att.CandidateInternalName;

                    atts.AddNewChild(newAttributeNode);
                }
            }
            else
            {
                VariableNode newVariableNode = new VariableNode(atts, atts.FormDesignerPart);
                // A variable keeps the candidate's BasedOn, so it takes its type from the same
                // source as the attribute.
                newVariableNode.BasedOn = att.BasedOn;
                newVariableNode.Visible = att.VisibleDefault;
                newVariableNode.CandidateInternalName = att.CandidateInternalName;

                atts.AddNewChild(newVariableNode);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }

    }


    /// <summary>
    /// Grid control whose rows are laid out freely by its FreeStyleSection child.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode (BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base (parent, formDesignerPart) { }

        /// <summary>
        /// Each property is read and written through the node's property store under its own name,
        /// and the DefaultValue attribute gives the value used when nothing is set.
        /// </summary>
        [NodePropertyDefinitionAttribute, DefaultValue("K2BT_FreeStyleGrid")]
        [BaseClassType(BaseClassTypesEnum.CONTROL)]
        [Category("Appearance")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinitionAttribute, DefaultValue(false), Category("Appearance")]
        public bool AutoGrow
        {
            get { return GetPropertyValue<bool>("AutoGrow"); }
            set { SetPropertyValue("AutoGrow", value); }
        }

        [NodePropertyDefinitionAttribute, DefaultValue(InvisibleModeEnum.KeepSpace), Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }


        [NodePropertyDefinition(Values = "{Always;On Action;Platform Default}"), DefaultValue(ShowSelectorEnum.PlatformDefault)]
        public ShowSelectorEnum ShowSelector
        {
            get { return GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
            set { SetPropertyValue("ShowSelector", value); }
        }

        [NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}"), DefaultValue(SelectionTypeEnum.PlatformDefault)]
        public SelectionTypeEnum SelectionType
        {
            get { return GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
            set { SetPropertyValue("SelectionType", value); }
        }

        /// <summary>
        /// Without a section child the result is an empty string and no grid markup is emitted. The
        /// optional arguments are added only when needed: the collection only for SDT grids, and
        /// the default action only when one should be generated.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
            if (section != null)
            {
                Dictionary<string, object> args = new Dictionary<string, object>();
                if (GridType == GridType_Enum.SDTGrid) args["collection"] = GetSDTCollection();
                if (ShouldGenerateDefaultAction()) args["defaultAction"] = this.GetEventNameFromId("DefaultAction");

                sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, this.Page, ShowSelector, SelectionType, args));
                sb.Append(section.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndGrid());
            }
            return sb.ToString();
        }
        /// <summary>
        /// Lists only the VariableNode children taken directly from the section's attributes node;
        /// an empty sequence means there is no section or no attributes node.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    AttributesNode atts = section.GetChildByType<AttributesNode>();
                    if (atts != null)
                    {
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
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    AttributesNode atts = section.GetChildByType<AttributesNode>();
                    if (atts != null)
                    {
                        // Unlike the variable list, this uses a descendant XPath search, and the
                        // "as" cast yields null for any matched element that does not implement
                        // IGridAttributeNode.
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
                // Starts as an empty list, so the loop runs zero times when there is no section.
                IEnumerable<BaseDesignerNode> elements = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    elements = section.SelectElements(".//SDTVariable");
                }
                // The foreach casts each match to SDTVariableNode, so an element of another type
                // would throw an InvalidCastException.
                foreach (SDTVariableNode element in elements)
                {
                    // Keeps a variable only if it is not inside a Grid and the last FreeStyleGrid
                    // ancestor returned for it is this node, so variables that belong to another
                    // grid are left out.
                    if ((element.SelectSingleElement("ancestor::Grid") == null) && element.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        variables.Add(element);
                    }
                }

                return variables;
            }
        }

        /// <summary>
        /// Free-style grids add no grid-specific load code.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Reports that the layout never contains a selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}
