/*
 * Defines the designer node for a free-style grid, which renders the grid's layout and exposes the
 * variables, attributes and SDT variables placed inside it. Each grid property is stored through
 * GetPropertyValue and SetPropertyValue under a key equal to its own name. The layout and the
 * three code-generation collections all start from the FreeStyleSectionNode child and then from
 * that section's AttributesNode. When the section is missing, the layout is an empty string and
 * each collection is empty. The content layout is the section's own layout, wrapped between
 * SDLayoutHelper.BeginGrid and SDLayoutHelper.EndGrid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Variables;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid",
                    false,
                    "LanviRa.Resources.Icons, FreeStyleGrid",
                    typeof(Icons),
                    InternalNameVisible = true,
                    InternalNameDescription = "ControlName",
                    CaptionProperties = "InternalName"
        )
    ]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        #region Common Grid Properties
        /// <summary>
        /// Gets or sets the type of support class for the current Grid.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("K2BT_FreeStyleGrid")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.SDPanel)]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Indicates if the Grid should be allowed to extend infinitely.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool AutoGrow
        {
            get { return GetPropertyValue<bool>("AutoGrow"); }
            set { SetPropertyValue("AutoGrow", value); }
        }

        /// <summary>
        /// Gets or sets the invisible mode of the Grid.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [NodePropertyDefinition]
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

        [DefaultValue(SelectionTypeEnum.PlatformDefault)]
        [NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
        public SelectionTypeEnum SelectionType
        {
            get { return GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
            set { SetPropertyValue("SelectionType", value); }
        }
        #endregion

        #region Layout Generation
        /// <summary>
        /// Gets a SD layout string for the content of the Grid.
        /// </summary>
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder sb = new StringBuilder();
            // All of the grid's content comes from this section, so without it nothing at all is
            // written.
            FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

            // With no section the builder stays empty, so the method returns an empty string
            // rather than null.
            if (section != null)
            {
                // Grid Layout
                Dictionary<string, object> customProperties = new Dictionary<string, object>();
                // The collection entry is added only for SDT grids, so for every other grid type
                // the dictionary passed to BeginGrid has no "collection" key.
                if (this.GridType == GridType_Enum.SDTGrid)
                {
                    customProperties["collection"] = GetSDTCollection();
                }

                // The defaultAction entry is present only when ShouldGenerateDefaultAction returns
                // true, and it holds the event name resolved from the "DefaultAction" id.
                if (ShouldGenerateDefaultAction())
                {
                    customProperties["defaultAction"] = GetEventNameFromId("DefaultAction");
                }

                // The opening text must come before the section's layout and be closed by EndGrid,
                // so these three appends have to stay in this order.
                sb.Append(SDLayoutHelper.BeginGrid(
                    GetControlNameFromId("Grid"),
                    AutoGrow,
                    Class,
                    true,
                    InvisibleMode,
                    true,
                    Page,
                    ShowSelector,
                    SelectionType,
                    customProperties));

                // If the section has no AttributesNode, its GetLayout returns null; appending a
                // null string to a StringBuilder adds nothing, so only the begin and end of the
                // grid are emitted.
                sb.Append(section.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndGrid());
            }

            return sb.ToString();
        }
        #endregion

        #region Code Generation
        /// <summary>
        /// Gets the grid variables used in the grid.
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
                        // Only the VariableNode children of the AttributesNode are returned, each
                        // one seen as an IGridVariableNode.
                        return atts.GetChildrenByType<VariableNode>().Select(v => v as IGridVariableNode);
                    }
                }

                return Enumerable.Empty<IGridVariableNode>();
            }
        }

        /// <summary>
        /// Gets the grid attributes used in the grid.
        /// </summary>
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
                        // The descendant query ".//Attribute" picks up Attribute elements at any
                        // depth below the attributes node, whereas the variable list above is
                        // built with GetChildrenByType.
                        return atts.SelectElements(".//Attribute").Select(a => a as IGridAttributeNode);
                    }
                }

                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        /// <summary>
        /// Gets the SDT variables used in the grid.
        /// </summary>
        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Starts as an empty list, so when there is no section the loop below runs zero
                // times and the result is empty.
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

                if (section != null)
                {
                    variables = section.SelectElements(".//SDTVariable");
                }

                foreach (SDTVariableNode variable in variables)
                {
                    // A variable is kept only if it has no Grid ancestor and the last element
                    // returned by its ancestor::FreeStyleGrid query is this very node; variables
                    // whose last match is some other free-style grid are skipped.
                    if ((variable.SelectSingleElement("ancestor::Grid") == null) && (variable.SelectElements("ancestor::FreeStyleGrid").Last() == this))
                    {
                        result.Add(variable);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Appends the SD code that is specific for the Grid Type.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Tells the Templates whether or not the Grid contains (in the generated layout)
        /// the object that can display the Grid's selection variable.
        /// </summary>
        protected override bool ContainsSelectionVariableInLayout()
        {
            // Returns false for every free-style grid, whatever values its properties hold.
            return false;
        }
        #endregion
    }
}
