/*
 * Builds the designer node for a free-style grid and turns it into layout output for a rendering
 * size. Each appearance or selection property reads and writes its value under a string key equal
 * to its own name. GetGridContentLayout wraps the layout of the FreeStyleSection child between
 * SDLayoutHelper.BeginGrid and EndGrid. The three grid-content properties look up that section and
 * its Attributes child, and return the variables, attributes or SDT variables found beneath them.
 * Without a section, layout is an empty string and each list is empty.
 */
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Common.Collections;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes

{

    /// <summary>
    /// This Node represents the Free style grids 
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {

        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        
        /// <summary>
        /// The "Class" key must match the one used by the getter and setter; if the key differs,
        /// the value is written to one stored property and read from another.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Appearance")]
        [BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.ControlClass)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }


        [NodePropertyDefinitionAttribute]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool AutoGrow
        {
            get { return GetPropertyValue<bool>("AutoGrow"); }
            set { this.SetPropertyValue("AutoGrow", value); }
        }

        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// The Values list gives the three choices shown for this property; an unset value falls
        /// back to PlatformDefault.
        /// </summary>
        [NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
        [DefaultValue(ShowSelectorEnum.PlatformDefault)]
        public ShowSelectorEnum ShowSelector
        {
            get { return GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
            set { this.SetPropertyValue("ShowSelector", value); }
        }

        [NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
        [DefaultValue(SelectionTypeEnum.PlatformDefault)]
        public SelectionTypeEnum SelectionType
        {
            get{ return GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
            set{ this.SetPropertyValue("SelectionType", value); }
        }

        /// <summary>
        /// This method returns the output XML for the grid.
        /// </summary>
        /// <param name="s">layoutSize: rendering size</param>
        /// <param name="layoutRoot">Parent XML structure</param>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Without a FreeStyleSection child the result is an empty string, so not even the
            // BeginGrid/EndGrid wrapper is emitted.
            StringBuilder sb = new StringBuilder();
            FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
            if (section == null)
                return sb.ToString();

            Dictionary<string, object> properties = new Dictionary<string, object>();
              
            // The properties dictionary passed to BeginGrid gets a "collection" entry only for SDT
            // grids and a "defaultAction" entry only when a default action is generated, so it may
            // be empty.
            if (GridType == GridType_Enum.SDTGrid)
            {
                properties["collection"] = GetSDTCollection();
            }
            if (ShouldGenerateDefaultAction())
            {
                properties["defaultAction"] = GetEventNameFromId("DefaultAction");
            }
            // The order is begin tag, section content, end tag. If the section has no Attributes
            // child, GetLayout returns null, StringBuilder.Append(null) adds nothing, and the grid
            // comes out empty.
            sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), this.AutoGrow, this.Class, true, this.InvisibleMode, true, this.Page, ShowSelector, SelectionType, properties));

            sb.Append(section.GetLayout(s, layoutRoot));
            sb.Append(SDLayoutHelper.EndGrid());

            return sb.ToString();
        }

        #region IGrid

        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    // Only the direct VariableNode children of the Attributes node are returned,
                    // unlike GridAttributes, which searches at any depth.
                    AttributesNode attributes = section.GetChildByType<AttributesNode>();
                    if (attributes != null)
                        return attributes.GetChildrenByType<VariableNode>().Select(v => v as IGridVariableNode);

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
                    AttributesNode attributes = section.GetChildByType<AttributesNode>();
                    // The ".//Attribute" query matches Attribute elements at any depth below the
                    // Attributes node, so attributes placed inside nested containers are included
                    // too.
                    if (attributes != null)
                        return ((IEnumerable<BaseDesignerNode>)attributes.SelectElements(".//Attribute")).Select(a => a as IGridAttributeNode);
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // The empty starting list makes the loop run zero times when there is no section,
                // so an empty collection is returned.
                IEnumerable<BaseDesignerNode> list = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                    list = section.SelectElements(".//SDTVariable");

                foreach (SDTVariableNode sdtVarNode in list)
                {// We need to check if the SDTVariable is direct child of the Grid or if is contained in another grid
                    // An SDT variable below an ordinary Grid belongs to that grid and is skipped
                    // here.
                    if (sdtVarNode.SelectSingleElement("ancestor::Grid") == null)
                    {// Si este grid es el inmediato superior dentro de la seccion freeStyle paso la SDT.
                        // The ancestor axis lists enclosing FreeStyleGrid nodes in document order,
                        // so the last one is the nearest. For example, with outer grid A holding
                        // inner grid B holding variable v, the list is [A, B] and only B reports
                        // v.
                        var list2 = sdtVarNode.SelectElements("ancestor::FreeStyleGrid");
                        if (list2[list2.Count - 1] == this)
                            result.Add(sdtVarNode);
                    }
                }
                return result;
            }
        }
        #endregion

        #region IGenerationContext members

        /// <summary>
        /// Free-style grids add nothing of their own to the load code.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        #endregion

        /// <summary>
        /// Returning false states that this grid's layout never holds a selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }


    }
}
