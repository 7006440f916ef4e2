/*
 * Builds layout XML for a group of action nodes, either as an action bar for toolbar rendering or
 * as a table that holds separate left and right tables of actions, each cloned from a template
 * table in the layout root. GetLayout and ApplyTransformation both pick actions through
 * GetInFormActions and build markup with GenerateTableForActions. That method calls
 * AppendActionsTable once per non-empty region, which asks
 * GenerateColumnsStylePropertyForActionSet for the column widths. ApplyTransformation rewrites
 * matching tables in an existing layout and keeps their row height, while
 * AddControlsToTransformationMap records which control name replaces the layout slot's table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Objects.Patterns;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Definition;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Operations;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "{InternalName}_Table", false)]
    [ControlDef("RightActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "{InternalName}_RightTable", false)]
    [ControlDef("LeftActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "{InternalName}_LeftTable", false)]
    [NodeDefinition("Actions", false, "Actions", InternalNameVisible = false, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    internal partial class ActionsNode : BaseDesignerNode, ISDLayoutGenerator, IDynamicLayoutContentNode
    {
        /// <summary>
        /// When set to Toolbar, GetLayout returns null, and validation requires the parent to be an
        /// SDForm.
        /// </summary>
        [NodePropertyDefinition]
        public ActionsRender_Enum Render { get { return GetPropertyValue<ActionsRender_Enum>("Render"); } set { SetPropertyValue("Render", value); } }

        /// <summary>
        /// Looked up as the InternalName of a child of the layout definition node in
        /// ApplyTransformation and AddControlsToTransformationMap, so those methods expect a child
        /// with this name to exist.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Toolbar rendering is rejected for any parent that is not an SDForm, and base
            // validation is then skipped.
            if ((Render == ActionsRender_Enum.Toolbar) && !(Parent is SDForm))
            {
                output.Add(new OutputError((Messages.RenderToolbarOnlyInSDFormDirectChildren), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return base.InternalValidateData(output);
        }

        /// <summary>
        /// Returns null when no action qualifies or when rendering is Toolbar, so callers must
        /// handle a null layout.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            IEnumerable<ActionNode> inFormActions = GetInFormActions();
            if (inFormActions.Any() && Render != ActionsRender_Enum.Toolbar)
            {
                return GenerateTableForActions(s, layoutRoot, inFormActions);
            }
            return null;
        }

        /// <summary>
        /// Takes every ActionNode child directly, so unlike the table layout it also includes
        /// actions whose ButtonType is None.
        /// </summary>
        public string GetLayoutForToolbar(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append((SDLayoutHelper.BeginActionBar(true, null)));
            foreach (ActionNode act in base.GetChildrenByType<ActionNode>())
            {
                builder.Append((act.GetLayout(s, layoutRoot)));
            }
            builder.Append((SDLayoutHelper.EndActionBar()));
            return builder.ToString();
        }

        /// <summary>
        /// Only actions in the Left or Right region are placed, so actions in any other region are
        /// left out of the table.
        /// </summary>
        private string GenerateTableForActions(LayoutSize s, XmlNode layoutRoot, IEnumerable<ActionNode> actions)
        {
            StringBuilder innerSB = new StringBuilder();

            IEnumerable<ActionNode> lActions = actions.Where((act) => act.Region == Region_Enum.Left);

            if (lActions.Any())
            {
                // Add a table for the left column actions
                innerSB.Append(SDLayoutHelper.BeginTableCell());
                AppendActionsTable(GetControlNameFromId("LeftActionsTable"), s, layoutRoot, Region_Enum.Left, lActions, innerSB);
                innerSB.Append(SDLayoutHelper.EndTableCell());
            }

            IEnumerable<ActionNode> rActions = actions.Where((act) => act.Region == Region_Enum.Right);
            if (rActions.Any())
            {
                // Add a table for the right column actions
                innerSB.Append(SDLayoutHelper.BeginTableCell());
                // An empty cell sits between the left table and the right-aligned cell that holds
                // the right table.
                innerSB.Append((SDLayoutHelper.EndTableCell()));
                innerSB.Append((SDLayoutHelper.BeginTableCell(HorizontalAlignEnum.Right)));
                AppendActionsTable(GetControlNameFromId("RightActionsTable"), s, layoutRoot, Region_Enum.Right, rActions, innerSB);
                innerSB.Append((SDLayoutHelper.EndTableCell()));
            }

            // The layout root must contain a table whose controlName is Actions_Table. It is
            // cloned so the template stays unchanged while the copy is renamed and filled.
            XmlNode items = layoutRoot.SelectSingleNode(".//table[@controlName=\"Actions_Table\"]").CloneNode(true);
            SDLayoutHelper.SetProperty(items, "controlName", GetControlNameFromId("ActionsTable"));
            // The template's first child is taken as the row that receives the generated cells.
            items.FirstChild.InnerXml = innerSB.ToString();
            return items.OuterXml;
        }

        /// <summary>
        /// Right-region tables get an empty leading cell and left-region tables an empty trailing
        /// cell. These line up with the margin column that GenerateColumnsStylePropertyForActionSet
        /// puts first or last.
        /// </summary>
        private void AppendActionsTable(string controlName, LayoutSize s, XmlNode layoutRoot, Region_Enum region, IEnumerable<ActionNode> actions, StringBuilder outerSB)
        {
            StringBuilder innerSB = new StringBuilder();

            if (region == Region_Enum.Right)
            {
                innerSB.Append(SDLayoutHelper.BeginTableCell());
                innerSB.Append((SDLayoutHelper.EndTableCell()));
            }

            foreach (ActionNode act in actions)
            {
                innerSB.Append(SDLayoutHelper.BeginTableCell());
                innerSB.Append((act.GetLayout(s, layoutRoot)));
                innerSB.Append((SDLayoutHelper.EndTableCell()));
            }

            if (region == Region_Enum.Left)
            {
                innerSB.Append(SDLayoutHelper.BeginTableCell());
                innerSB.Append((SDLayoutHelper.EndTableCell()));
            }

            XmlNode items = layoutRoot.SelectSingleNode(".//table[@controlName=\"Actions_Table\"]").CloneNode(true);
            SDLayoutHelper.SetProperty(items, "controlName", controlName);
            SDLayoutHelper.SetProperty(items, "columnsStyle", GenerateColumnsStylePropertyForActionSet(actions, region, layoutRoot));
            items.FirstChild.InnerXml = innerSB.ToString();
            outerSB.Append(items.OuterXml);
        }

        private string GenerateColumnsStylePropertyForActionSet(IEnumerable<ActionNode> actions, Region_Enum region, XmlNode layoutRoot)
        {
            // Generate columnsStyle property of the table
            // Try to get widths first
            int i = 0;
            // The widths array follows the enumeration order of actions, which is also the order
            // of the cells in AppendActionsTable.
            string[] widths = new string[actions.Count()];
            foreach (ActionNode act in actions)
            {
                widths[i] = act.GetEstimatedWidth(layoutRoot);
                i++;
            }
            // Get the number of actions without a width
            int missingWidths = widths.Count((s) => s == null);

            // Distribute remaining width equally
            string marginWidth = "100%";
            // If every action reports a width, the margin column stays at "100%".
            if (missingWidths > 0)
            {
                // Math.Round with zero digits rounds half to even. For example, 8 actions without
                // a width give 100/8 = 12.5, which rounds to 12, so each gets "12%" and the margin
                // is 100 - 96 = "4%". With 3 missing widths each gets "33%" and the margin is
                // "1%".
                double estimateWidth = Math.Round(100.0 / missingWidths, 0);
                marginWidth = string.Format("{0}%", (100.0 - (missingWidths * estimateWidth)));
                for (int j = 0; j < widths.Count(); j++)
                {
                    if (widths[j] == null)
                    {
                        widths[j] = string.Format("{0}%", estimateWidth);
                    }
                }
            }

            // Return result
            if (region == Region_Enum.Left)
            {
                // With widths ["40px", null] the left result is "40px;100%;0%": one missing width
                // gets 100%, which leaves a 0% margin.
                return string.Join(";", widths) + ";" + marginWidth;
            }
            else
            {
                // The margin comes first for the right region, which matches the empty leading
                // cell in AppendActionsTable.
                return marginWidth + ";" + string.Join(";", widths);
            }
        }

        /// <summary>
        /// The designer setting GenerateLevel1ActionsInLayout decides whether actions whose
        /// ButtonType is None are also placed in the layout.
        /// </summary>
        private IEnumerable<ActionNode> GetInFormActions()
        {
            // If the option of generating actions with level 1 or by default in the layout is enabled, we generate all actions assigned to the form
            // In other case, we filter those whose Button Type is None
            return FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout
                       ? base.GetChildrenByType<ActionNode>()
                       : base.GetChildrenByType<ActionNode>().Where((a) => a.ButtonType != ActionNode.ButtonTypeEnum.None);
        }

        #region Implementation of IDynamicLayoutContentNode

        /// <summary>
        /// Each table in xml that the slot's XPath finds gets this node's generated content and
        /// control name. The changed tables are reported through modifiedNodes.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            IEnumerable<ActionNode> inFormActions = GetInFormActions();

            XmlDocument actionsLayoutDoc = new XmlDocument();
            // The generated table is parsed and only its inner XML is kept, so each target table
            // keeps its own element and attributes while its content is replaced.
            actionsLayoutDoc.LoadXml(GenerateTableForActions(s, layoutRoot, inFormActions));
            string actionsLayout = actionsLayoutDoc.DocumentElement.InnerXml;

            // The cast requires the matching child to be a LayoutDefinitionActionsNode. If no
            // child matches LayoutSlotName, the lookup yields null.
            LayoutDefinitionActionsNode actionsAttributesNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == this.LayoutSlotName);

            foreach (XmlNode actionsTable in xml.SelectNodes(actionsAttributesNode.AttributesTableXpathSearchExpression))
            {
                // Try to get the table row height before changing the xml
                string rowHeight = actionsTable.SelectNodes(".//row").Cast<XmlNode>().Select((n) =>
                {
                    // Rows without a rowHeight attribute yield null and are skipped by the
                    // non-empty filter, so the first row that has a height wins.
                    XmlNode heightAttribute = n.Attributes["rowHeight"];
                    if (heightAttribute == null)
                    {
                        return null;
                    }
                    return (string)heightAttribute.Value;
                }).FirstOrDefault((v) => !string.IsNullOrEmpty(v));

                // Replace the control name (it could have changed) and the content
                SDLayoutHelper.SetProperty(actionsTable, "controlName", GetControlNameFromId("ActionsTable"));
                // Replacing InnerXml drops the old rows, which is why the row height is read
                // first.
                actionsTable.InnerXml = actionsLayout;

                // Restore the row height if needed
                if (rowHeight != null)
                {
                    // The saved height is written to every new row, even when the old table had
                    // several rows with different heights.
                    foreach (XmlNode row in actionsTable.SelectNodes(".//row"))
                    {
                        XmlHelpers.SetXmlProperty(row, "rowHeight", rowHeight);
                    }
                }

                // Each target table is added once for each table the XPath matches.
                modifiedNodes.Add(actionsTable);
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionActionsNode actionsAttributesNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == this.LayoutSlotName);
            // Maps the slot's AttributesTable control name to this node's ActionsTable name, the
            // same name that ApplyTransformation writes into the tables. An existing entry for
            // that key is overwritten.
            controlNameMap[actionsAttributesNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsTable");
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 19921;
        }
    }
}
