/*
 * Defines the designer node for a free-style grid. Its layout is the layout of its
 * FreeStyleSection child, wrapped between the grid's begin and end markup. Its variables,
 * attributes and SDT variables are all looked up under that same section child. Appearance and
 * selection settings are kept in the node's property store under string keys and are read when the
 * begin-grid markup is built.
 */
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.Collections.Generic;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
        InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
    {

        public FreeStyleGridNode(ObjectDesigner.UDM.BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        { }

        /// <summary>
        /// Like the other properties below, this reads and writes the property store under a key
        /// that matches the property's own name, so renaming the key alone would break stored
        /// values.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("K2BT_FreeStyleGrid")]
        [NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.UserControl)]
        public ClassType Class 
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition, DefaultValue(false)]
        public bool AutoGrow
        {
            get {  return GetPropertyValue<bool>("AutoGrow");}
            set { SetPropertyValue("AutoGrow", value);}
        }

        [NodePropertyDefinition, DefaultValue(InvisibleModeEnum.KeepSpace), Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");}
            set { SetPropertyValue("InvisibleMode", value);}
        }

        [DefaultValue(ShowSelectorEnum.PlatformDefault), NodePropertyDefinition(Values= "{Always;On Action;Platform Default}")]
        public ShowSelectorEnum ShowSelector 
        {
            get { return  GetPropertyValue<ShowSelectorEnum>("ShowSelector") ;}
            set { SetPropertyValue("ShowSelector", value) ;}
        }

        [NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}"), DefaultValue(SelectionTypeEnum.PlatformDefault)]
        public SelectionTypeEnum SelectionType
        {
            get { return GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
            set { SetPropertyValue("SelectionType", value); }
        }

        /// <summary>
        /// Returns an empty string when there is no FreeStyleSection child. If the section has no
        /// AttributesNode, its layout is null, and appending null adds nothing, so only the begin
        /// and end grid markup is produced.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

            if (section != null)
            {
                // Optional arguments are added only when they apply: the collection only for SDT
                // grids, and the default action only when ShouldGenerateDefaultAction allows it.
                Dictionary<string, object> args = new Dictionary<string, object>();

                if (GridType == GridType_Enum.SDTGrid)
                    args["collection"] = GetSDTCollection();

                if (ShouldGenerateDefaultAction())
                    args["defaultAction"] = GetEventNameFromId("DefaultAction");

                // Visibility and the load id flag are always passed as true here; the other
                // arguments come from this node's properties.
                sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, visible:true, 
                    invisibleMode:InvisibleMode, partOfLoadId:true, page:Page, showSelector:ShowSelector, GridSelectionType:SelectionType, optionalArgs: args));
                sb.Append(section.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndGrid());
            }
            return sb.ToString();
        }

        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            get
            {
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    AttributesNode attsNode = section.GetChildByType<AttributesNode>();
                    if (attsNode != null)
                    {
                        // Only VariableNode children of the section's AttributesNode are returned.
                        return attsNode.GetChildrenByType<VariableNode>().Select(v => v);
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
                    AttributesNode attsNode = section.GetChildByType<AttributesNode>();
                    if (attsNode != null)
                    {
                        // The path searches the AttributesNode for Attribute elements at any
                        // depth. Because of the `as` cast, any element that does not implement
                        // IGridAttributeNode comes through as null.
                        return attsNode.SelectElements(".//Attribute").Select(a => a as IGridAttributeNode);
                    }
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Starts as an empty list so that the loop below runs zero times when there is no
                // section.
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> resultVariables = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    variables = section.SelectElements(".//SDTVariable");
                }
                foreach (SDTVariableNode variable in variables)
                {
                    // Keeps a variable only if it sits under no Grid and the last FreeStyleGrid
                    // ancestor returned is this node. SDT variables that belong to a nested
                    // free-style grid are therefore left for that grid to report.
                    if (variable.SelectSingleElement("ancestor::Grid") == null && variable.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        resultVariables.Add(variable);
                    }
                }
                return resultVariables;
            }
        }

        /// <summary>
        /// This grid type adds nothing to the load code.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// The layout built above never includes a selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }

}
