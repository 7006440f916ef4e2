/*
 * Defines the designer node for a free-style grid and how it feeds layout and load generation. Its
 * appearance and selection properties are stored and read through GetPropertyValue and
 * SetPropertyValue under string keys. GetGridContentLayout wraps the layout of the child
 * FreeStyleSectionNode between SDLayoutHelper.BeginGrid and EndGrid. GridVariables, GridAttributes
 * and GridSDTVariables collect their nodes from that section's AttributesNode, or from the section
 * itself for SDT variables. Both the layout and the collections depend on that child section and
 * come back empty when it is missing.
 */
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Parts.SD;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        #region Style for grid

        [NodePropertyDefinition]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.ExtStyle)]
        public ClassType Class
        {
            // The string key must match the property name exactly, or the getter and setter would
            // read and write a different stored value than the designer shows.
            get { return this.GetPropertyValue<ClassType>("Class"); }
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

        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [NodePropertyDefinition]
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
        #endregion Style for grid

        #region Layout

        /// <summary>
        /// Returns an empty string when there is no FreeStyleSectionNode child, so no grid element
        /// is emitted at all.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            FreeStyleSectionNode freeStyleSection;
            Dictionary<string, Object> dictionary;
            freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
            if (freeStyleSection != null)
            {
                // Extra options for BeginGrid: "collection" is added only for SDT grids and
                // "defaultAction" only when a default action is generated, so a plain grid without
                // one passes an empty dictionary.
                dictionary = new Dictionary<string, object>();
                if (this.GridType == GridType_Enum.SDTGrid)
                {
                    dictionary["collection"] = GetSDTCollection();
                }
                if (ShouldGenerateDefaultAction())
                {
                    dictionary["defaultAction"] = GetEventNameFromId("DefaultAction");
                }
                sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, dictionary));
                // The section returns null when it has no AttributesNode, and appending a null
                // string adds nothing, so the result is then a grid element with no content.
                sb.Append(freeStyleSection.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndGrid());
            }
            return sb.ToString();
        }

        #endregion Layout

        #region Load

        /// <summary>
        /// Returns the VariableNode children of the section's AttributesNode, or an empty sequence
        /// when either the section or the attributes node is missing.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode freeStyleSection;
                AttributesNode atts;
                freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    atts = freeStyleSection.GetChildByType<AttributesNode>();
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
                FreeStyleSectionNode freeStyleSection;
                AttributesNode atts;
                freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    atts = freeStyleSection.GetChildByType<AttributesNode>();
                    if (atts != null)
                    {
                        // The ".//Attribute" selection reaches Attribute elements at any depth
                        // below the attributes node, not just its children. The `as` cast yields
                        // null for any element that does not implement IGridAttributeNode.
                        return ((IEnumerable<BaseDesignerNode>)atts.SelectElements(".//Attribute")).Select(a => a as IGridAttributeNode);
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
                // section, returning an empty collection.
                IEnumerable<BaseDesignerNode> allSDTVar = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> SDTVars = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                    allSDTVar = freeStyleSection.SelectElements(".//SDTVariable");

                foreach (SDTVariableNode sdtVariable in allSDTVar)
                {
                    // SDT variables nested inside a regular Grid belong to that grid and are
                    // skipped here.
                    if (sdtVariable.SelectSingleElement("ancestor::Grid") == null)
                    {
                        // Every variable found lies under this node's section, so this grid is
                        // among its FreeStyleGrid ancestors and the collection is never empty.
                        // Ancestors selected in document order put the nearest enclosing
                        // free-style grid last. A variable inside a nested free-style grid is
                        // therefore left to that inner grid.
                        IBaseCollection<BaseDesignerNode> ancestorCollection = sdtVariable.SelectElements("ancestor::FreeStyleGrid");
                        if (ancestorCollection[ancestorCollection.Count - 1] == this)
                        {
                            SDTVars.Add(sdtVariable);
                        }
                    }
                }
                return SDTVars;
            }
        }

        /// <summary>
        /// Free-style grids add no grid-specific statements to the load code.
        /// </summary>
        internal override void AppendSpecificLoadCode(System.Text.StringBuilder sb)
        {
        }
        /// <summary>
        /// Always reports that the layout holds no selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
        #endregion
    }
}
