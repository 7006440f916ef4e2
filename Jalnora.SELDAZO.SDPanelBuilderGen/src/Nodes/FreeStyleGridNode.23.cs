/*
 * Represents a free-style grid in the panel designer. Its appearance and selection settings are
 * stored and read through GetPropertyValue and SetPropertyValue under keys matching the property
 * names. Its content comes from its first FreeStyleSectionNode child. Layout generation wraps that
 * section's layout between the BeginGrid and EndGrid markup, and the variable, attribute and
 * SDT-variable enumerations search the same section. If there is no section child, the layout is
 * an empty string and every enumeration is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Metadata;
using Jalnora.SELDAZO.ObjectDesigner.Operations;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Factories;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.Validations;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Operations;
using LanviRa.DevTools;
using LanviRa.Resources;
using LanviRa.WebDevTools;
using Properties = LanviRa.Resources.Properties;
using LanviRa.Utils;
using LanviRa.DevTools.Factories;
using System.Xml;

using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
	{
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        { }

        #region Properties

        /// <summary>
        /// When no value has been set, the default class is supplied by ControlClassDefaultResolver
        /// rather than by a DefaultValue attribute.
        /// </summary>
        [NodePropertyDefinition(), Category("Appearance"), BaseClassType(BaseClassTypesEnum.ITable)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition()]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool AutoGrow
        {
            get { return GetPropertyValue<bool>("AutoGrow"); }
            set { SetPropertyValue("AutoGrow", value); }
        }

        [NodePropertyDefinition(), Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// The Values list gives the display names offered in the designer, in the order the
        /// options are shown.
        /// </summary>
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

        #endregion Properties

        /// <summary>
        /// Returns an empty string when no section child exists. The extra-properties dictionary
        /// only gets a "collection" entry for SDT grids and a "defaultAction" entry when
        /// ShouldGenerateDefaultAction allows it, so BeginGrid receives an empty dictionary for a
        /// plain grid with no default action.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder layoutBuilder = new StringBuilder();
            FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
            if (section != null)
            {
                Dictionary<string, object> gridControlAdditionalProperties = new Dictionary<string, object>();
                if (GridType == GridType_Enum.SDTGrid)
                    gridControlAdditionalProperties["collection"] = GetSDTCollection();
                if (ShouldGenerateDefaultAction())
                    gridControlAdditionalProperties["defaultAction"] = this.GetEventNameFromId("DefaultAction");
                layoutBuilder.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, gridControlAdditionalProperties));
                // The section content must be appended between BeginGrid and EndGrid so it nests
                // inside the grid element. If the section has no AttributesNode, GetLayout returns
                // null and Append adds nothing.
                layoutBuilder.Append(section.GetLayout(s, layoutRoot));
                layoutBuilder.Append(SDLayoutHelper.EndGrid());
            }
            return layoutBuilder.ToString();
        }

        /// <summary>
        /// Only VariableNode children directly under the section's AttributesNode are returned. A
        /// child that does not implement IGridVariableNode comes through as null because of the
        /// `as` cast.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    AttributesNode attributes = section.GetChildByType<AttributesNode>();
                    if (attributes != null)
                        return attributes.GetChildrenByType<VariableNode>().Select(v=>v as IGridVariableNode);
                }
                return Enumerable.Empty<IGridVariableNode>();
            }
        }


        /// <summary>
        /// Unlike GridVariables, this searches ".//Attribute" and so finds Attribute elements at
        /// any depth below the AttributesNode.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            get
            {
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    AttributesNode attributes = section.GetChildByType<AttributesNode>();
                    if (attributes != null)
                        return attributes.SelectElements(".//Attribute").Select(a=>a as IGridAttributeNode);
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Starting with an empty list lets the loop below run harmlessly when there is no
                // section child.
                IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> collection = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    // This selects every SDTVariable below the section, including those inside
                    // nested grids, so the loop filters them.
                    nodes = section.SelectElements(".//SDTVariable");
                }

                foreach (SDTVariableNode a in nodes)
                {
                    // Variables that sit inside an ordinary Grid are skipped entirely.
                    if (a.SelectSingleElement("ancestor::Grid") == null)
                    {
                        //Only get the ones that belongs to the immediate ancestor FreeStyleGrid
                        var ancestors = a.SelectElements("ancestor::FreeStyleGrid");
                        // The last entry of the FreeStyleGrid ancestor list is compared with this
                        // node. For example, with ancestors listed outermost first, a variable in
                        // grid B nested inside grid A yields [A, B], so only B claims it and A
                        // does not list it twice.
                        if (ancestors[ancestors.Count - 1] == this)
                        {
                            collection.Add((IGridSDTVariableNode)a);
                        }
                    }
                }

                return collection;
            }
        }
        /// <summary>
        /// A free-style grid contributes no extra load code of its own.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// A free-style grid layout never reports a selection variable to the base class.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}
