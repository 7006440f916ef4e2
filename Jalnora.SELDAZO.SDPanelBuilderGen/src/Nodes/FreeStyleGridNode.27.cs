/*
 * Describes a free-style grid as a designer node and turns it into layout text and lists of grid
 * members. The child FreeStyleSectionNode holds the content: GetGridContentLayout wraps that
 * section's layout between SDLayoutHelper.BeginGrid and EndGrid. The Grid* properties also read
 * the section's Attributes child. With no section, the layout is an empty string and every member
 * list is empty. The designer properties are stored by name through GetPropertyValue and
 * SetPropertyValue, and BeginGrid reads them when it writes the grid header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.Genexus.Common.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Actions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
       [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }


        /// <summary>
        /// Stored under the key "Class", which must match the name passed to GetPropertyValue. When
        /// unset, ControlClassDefaultResolver supplies the default, restricted to grid classes.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.Grid)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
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

        /// <summary>
        /// Passed straight into BeginGrid, as are InvisibleMode, ShowSelector and SelectionType.
        /// Each one is read by its string key at layout time.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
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

        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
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
        /// The Values list gives the designer's display names, which are expected to line up with
        /// the ShowSelectorEnum members.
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
        /// Builds nothing when there is no free-style section, so a grid without content gives an
        /// empty string rather than an empty begin/end pair.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder layout = new StringBuilder();

            var freeStyleSection = GetChildByType<FreeStyleSectionNode>();
            if (freeStyleSection != null)
            {
                // Holds optional header attributes, and keys are added only when their conditions
                // hold. For example, a non-SDT grid with no default action passes an empty
                // dictionary.
                var sb = new Dictionary<string, object>();
                if (GridType == GridType_Enum.SDTGrid)
                {
                    sb["collection"] = GetSDTCollection();
                }
                if (ShouldGenerateDefaultAction())
                {
                    sb["defaultAction"] = GetEventNameFromId("DefaultAction");
                }
                // Begin, content and end are appended in this order, so the section's markup sits
                // inside the grid element. A null section layout appends nothing, so the result is
                // then just begin plus end.
                layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, sb));
                layout.Append(freeStyleSection.GetLayout(s, layoutRoot));
                layout.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndGrid());
            }
           
            return layout.ToString();
        }

        /// <summary>
        /// Returns only VariableNode children placed directly under the section's Attributes node.
        /// The identity Select gives the sequence the IGridVariableNode element type.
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
                        return atts.GetChildrenByType<VariableNode>().Select(v => v);
                    }
                }
                return Enumerable.Empty<IGridVariableNode>();

            }
        }

        /// <summary>
        /// Unlike GridVariables, this searches the whole subtree below Attributes with
        /// ".//Attribute", so attributes nested deeper are also included. Each match is cast with
        /// as, so an element not implementing IGridAttributeNode would come through as null.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {

                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    var atts = section.GetChildByType<AttributesNode>();
                    if (atts != null)
                    {

                        return atts.SelectElements(".//Attribute").Select(a => (a as IGridAttributeNode));
                    }
                }
                return Enumerable.Empty<IGridAttributeNode>();

            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Starts as an empty list so that, without a section, the loop runs zero times and
                // an empty collection is returned.
                IEnumerable<BaseDesignerNode> sdts = new List<BaseDesignerNode>();
                IBaseCollection<IGridSDTVariableNode> sdtsToRender = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    // Matches SDT variables at any depth, including ones inside grids nested in
                    // this grid. The loop below filters those out.
                    sdts = section.SelectElements(".//SDTVariable");
                }
                foreach (SDTVariableNode sdt in sdts)
                {
                    // We need to exlude other sdts because of nested grids
                    // They would be rendered for other grids
                    if (sdt.SelectSingleElement("ancestor::Grid") != null) continue;

                    var ancestors = sdt.SelectElements("ancestor::FreeStyleGrid");
                    // Keeps a variable only when the last entry in its list of FreeStyleGrid
                    // ancestors is this very node, compared by reference. This assigns each
                    // variable to exactly one free-style grid when such grids are nested.
                    if (!object.ReferenceEquals(ancestors[ancestors.Count - 1], this)) continue;

                    sdtsToRender.Add(sdt);
                }
                return sdtsToRender;
            }
        }

        /// <summary>
        /// Adds no load code for this grid type and leaves sb unchanged.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {

        }

        /// <summary>
        /// Reports that the layout never holds a selection variable, whatever the section contains.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }

}
