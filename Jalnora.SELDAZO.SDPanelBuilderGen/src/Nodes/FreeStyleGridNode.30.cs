/*
 * Models a free-style grid in a panel designer. Its appearance and selection settings are read and
 * written through the node's property store under string keys. The layout is produced by wrapping
 * the FreeStyleSectionNode child's layout between SDLayoutHelper.BeginGrid and EndGrid. The grid
 * also reports the variables, attributes and SDT variables found beneath that section to the base
 * grid class. Without a section child, the layout is an empty string and each reported collection
 * is empty.
 */
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using LanviRa.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        { }

        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.Grid)]
        [DefaultResolver(typeof(Genexus.Common.Resolvers.ControlClassDefaultResolver))]
        [NodePropertyDefinition]
        public ClassType Class
        {
            // The getter and setter must use the same key string, or a stored value would never be
            // read back.
            get { return this.GetPropertyValue<ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool AutoGrow
        {
            get { return GetPropertyValue<bool>("AutoGrow"); }
            set { SetPropertyValue("AutoGrow", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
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

        /// <summary>
        /// The result is an empty string when there is no FreeStyleSectionNode child. Otherwise it
        /// is the BeginGrid text, then the section's layout, then the EndGrid text, in that order.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            System.Text.StringBuilder sb;
            FreeStyleSectionNode freeStyleSection;

            Dictionary<string, object> options;

            sb = new System.Text.StringBuilder();

            freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
            if (freeStyleSection != null)
            {
                // Only optional entries go into options. "collection" is set only for SDT grids,
                // and "defaultAction" only when ShouldGenerateDefaultAction is true. For example,
                // a non-SDT grid with no default action passes an empty dictionary.
                options = new Dictionary<string, object>();

                if (this.GridType == GridType_Enum.SDTGrid)
                    options["collection"] = this.GetSDTCollection();

                if (this.ShouldGenerateDefaultAction())
                    options["defaultAction"] = GetEventNameFromId("DefaultAction");

                // BeginGrid takes positional arguments, so their order must match its parameters.
                // The two literal true values are the same for every free-style grid.
                sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"),
                                                   this.AutoGrow,
                                                   this.Class,
                                                   true,
                                                   this.InvisibleMode,
                                                   true,
                                                   this.Page,
                                                   ShowSelector,
                                                   SelectionType,
                                                   options));

                // GetLayout returns null when the section has no AttributesNode.
                // StringBuilder.Append of a null string adds nothing, so only the begin and end
                // grid text is written.
                sb.Append(freeStyleSection.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndGrid());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only VariableNode children of the section's AttributesNode are returned. The `as` cast
        /// yields null for any that do not implement IGridVariableNode.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();

                if (freeStyleSection != null)
                {
                    AttributesNode atts = freeStyleSection.GetChildByType<AttributesNode>();

                    if (atts != null)
                        return atts.GetChildrenByType<VariableNode>().Select(v => {
                            return v as IGridVariableNode;
                        });
                }
                return Enumerable.Empty<IGridVariableNode>();
            }
        }
        

        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();

                if (freeStyleSection != null)
                {
                    AttributesNode atts = freeStyleSection.GetChildByType<AttributesNode>();

                    if (atts != null)
                        return ((IEnumerable<BaseDesignerNode>)atts.SelectElements(".//Attribute")).Select(a => {
                            return a as IGridAttributeNode;
                        });
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Starting from an empty list makes the loop run zero times when there is no
                // section, so an empty collection is returned.
                IEnumerable<BaseDesignerNode> candidate = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> returnList = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();

                if (freeStyleSection != null)
                    candidate = freeStyleSection.SelectElements(".//SDTVariable");

                // Every match of ".//SDTVariable" is cast to SDTVariableNode. A node of another
                // type here would throw InvalidCastException.
                foreach (SDTVariableNode sdtVarNode in candidate)
                {
                    // SDT variables that lie inside a Grid element are left to that grid and
                    // skipped here.
                    if (sdtVarNode.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> lastAncestorGrid = sdtVarNode.SelectElements("ancestor::FreeStyleGrid");
                        // Of the ancestor::FreeStyleGrid results, only the last entry is compared
                        // with this node. A variable is kept only when that entry is this grid.
                        if (((IList<BaseDesignerNode>)lastAncestorGrid)[((ICollection<BaseDesignerNode>)lastAncestorGrid).Count - 1] == this)
                            returnList.Add(sdtVarNode);
                    }
                }
                return returnList;
            }
        }

        /// <summary>
        /// This grid type appends no extra load code, so sb is left unchanged.
        /// </summary>
        internal override void AppendSpecificLoadCode(System.Text.StringBuilder sb)
        {

        }

        /// <summary>
        /// This grid's layout never reports a selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}
