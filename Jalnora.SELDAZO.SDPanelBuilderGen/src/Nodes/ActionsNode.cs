/*
 * Generates the layout XML for a designer node that groups ActionNode children, either as tables
 * inside the panel layout or as a toolbar action bar. GetLayout and ApplyTransformation both go
 * through GetInFormActions, which can drop Level1 buttons depending on the designer settings. They
 * then call GenerateTableForActions, which splits the actions by region into nested tables cloned
 * from the "Actions_Table" template in layoutRoot. GetLayoutForToolbar instead wraps the
 * ActionNode children in an action bar. ApplyTransformation and AddControlsToTransformationMap
 * both find the layout's actions slot by LayoutSlotName, so an unmatched name leaves the layout
 * and the control map unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef attributes pair each ControlsId constant with a name pattern built from
	/// InternalName; the methods below get the actual names through GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Actions", false, "Actions", InternalNameVisible = false, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ChildDefinition(typeof(ActionNode), migratable: true, indirectChild: true)]
	[ControlDef(ActionsNode.ControlsId.LeftActionsTable, ControlType_Enum.Table, ControlVisibilityType_Enum.DependsOnGenerationLevel, "{InternalName}_LeftTable", false)]
	[ControlDef(ActionsNode.ControlsId.RightActionsTable, ControlType_Enum.Table, ControlVisibilityType_Enum.DependsOnGenerationLevel, "{InternalName}_RightTable", false)]
	[ControlDef(ActionsNode.ControlsId.ActionsTable, ControlType_Enum.Table, ControlVisibilityType_Enum.DependsOnGenerationLevel, "{InternalName}_Table", false)]

	internal class ActionsNode : BaseDesignerNode, ISDLayoutGenerator, IDynamicLayoutContentNode
	{
		public ActionsNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		#region Properties

		public enum ActionsRender_Enum
		{
			/// <summary>
			/// Actions will be added in the layout.
			/// </summary>
			InLayout,
			/// <summary>
			/// Actions will be added to the toolbar of the <see cref="SDForm"/>. Must be a direct child of the <see cref="SDForm"/>.
			/// </summary>
			Toolbar
		}

		/// <summary>
		/// Chooses between layout tables and the toolbar; InternalValidateData rejects Toolbar
		/// unless the parent is an SDForm, and GetLayout returns null when Toolbar is set.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(ActionsRender_Enum.InLayout)]
		public ActionsRender_Enum Render
		{
			get { return GetPropertyValue<ActionsRender_Enum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Must equal the InternalName of a LayoutDefinitionActionsNode in the layout for
		/// ApplyTransformation and AddControlsToTransformationMap to place this node; an empty or
		/// unmatched name makes both return without changes.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
		#endregion Properties

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Toolbar rendering is only allowed for a direct SDForm child; otherwise an error is
			// reported at this node and base validation is skipped.
			if (Render == ActionsRender_Enum.Toolbar && !(Parent is SDForm))
			{
				output.Add(new OutputError(Messages.RenderToolbarOnlyInSDFormDirectChildren, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return base.InternalValidateData(output);
		}
		
		/// <summary>
		/// Returns null both for Toolbar rendering and when filtering leaves no actions, so callers
		/// get no table at all rather than an empty one.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			if (Render != ActionsRender_Enum.Toolbar)
			{
				var inFormActions = GetInFormActions();
				if (inFormActions.Any())
				{
					return GenerateTableForActions(s, layoutRoot, inFormActions);
				}
			}

			return null;
		}

		public string GetLayoutForToolbar(LayoutSize s, XmlNode layoutRoot)
		{

			// Unlike GetLayout, this does not use GetInFormActions, so Level1 buttons are included
			// whatever the settings say.
			StringBuilder sb = new StringBuilder();
			sb.Append(SDLayoutHelper.BeginActionBar(true, null));
			foreach (var child in GetChildrenByType<ActionNode>())
				sb.Append(child.GetLayout(s, layoutRoot));
			sb.Append(SDLayoutHelper.EndActionBar());
			return sb.ToString();
		}

		private string GenerateTableForActions(LayoutSize s, XmlNode layoutRoot, IEnumerable<ActionNode> actions)
		{
			StringBuilder sb = new StringBuilder();

			// An action whose Region is neither Left nor Right matches neither filter and is left
			// out.
			var leftActions = actions.Where(act => act.Region == Region_Enum.Left);
			if (leftActions.Any())
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
				AppendActionsTable(GetControlNameFromId(ControlsId.LeftActionsTable), s, layoutRoot, Region_Enum.Left, leftActions, sb);
				sb.Append(SDLayoutHelper.EndTableCell());
			}

			var rightActions = actions.Where(act => act.Region == Region_Enum.Right);
			// The right group goes in the second cell of the outer row, after an empty first cell,
			// and is right-aligned, so the row keeps a left column even when there are no left
			// actions.
			if (rightActions.Any())
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(SDLayoutHelper.EndTableCell());//empty left column
				sb.Append(SDLayoutHelper.BeginTableCell(HorizontalAlignEnum.Right));
				AppendActionsTable(GetControlNameFromId(ControlsId.RightActionsTable), s, layoutRoot, Region_Enum.Right, rightActions, sb);
				sb.Append(SDLayoutHelper.EndTableCell());
			}
			// A deep clone is taken so the template in layoutRoot stays unaltered; layoutRoot must
			// contain a table whose controlName is Actions_Table, and its first child receives the
			// generated cells.
			XmlNode actionsLayoutTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"Actions_Table\"]").CloneNode(true);
			
			SDLayoutHelper.SetProperty(actionsLayoutTable, "controlName", GetControlNameFromId(ControlsId.ActionsTable));
			actionsLayoutTable.FirstChild.InnerXml = sb.ToString();
			return actionsLayoutTable.OuterXml;
		}

		//actions can be left or right so we'll need to know that to do the calcs correctly
		private void AppendActionsTable(string controlName, LayoutSize s, XmlNode layoutRoot, Region_Enum region, IEnumerable<ActionNode> actions, StringBuilder outerSB)
		{
			// Builds the cells of one nested table and appends the finished table XML to outerSB,
			// the outer row that GenerateTableForActions is building.
			StringBuilder sb = new StringBuilder();
			
			// Right-region tables get an empty cell before the action cells and left-region tables
			// one after them. That gives n+1 cells, matching the n+1 widths in the columnsStyle.
			if (region == Region_Enum.Right)
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(SDLayoutHelper.EndTableCell());
			}
            
			foreach (var act in actions)
			{
				//each action is appended to a column of the table
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(act.GetLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
			}

			if (region == Region_Enum.Left)
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(SDLayoutHelper.EndTableCell());
			}

			// The template is cloned again for each region so the left and right tables each get
			// their own controlName and columnsStyle.
			XmlNode actionsLayoutTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"Actions_Table\"]");

			actionsLayoutTable = actionsLayoutTable.CloneNode(true);

			SDLayoutHelper.SetProperty(actionsLayoutTable, "controlName", controlName);
			SDLayoutHelper.SetProperty(actionsLayoutTable, "columnsStyle", GenerateColumnsStylePropertyForActionSet(actions, region, layoutRoot));
			actionsLayoutTable.FirstChild.InnerXml = sb.ToString();

			outerSB.Append(actionsLayoutTable.OuterXml);
		}

		private string GenerateColumnsStylePropertyForActionSet(IEnumerable<ActionNode> actions, Region_Enum region, XmlNode layoutRoot)
		{
			string[] allWidths = new string[actions.Count()];
			int i = 0;
			foreach (var act in actions)
			{
				allWidths[i] = act.GetEstimatedWidth(layoutRoot);
				i++;
			}
			// Actions with no estimated width share 100% equally, rounded to whole percent, and
			// the padding cell gets what is left. For example, three such actions get 33% each and
			// the padding cell 100 - 99 = 1%. With no null widths, the padding cell is 100%.
			var nullWidthActs = allWidths.Count(s => s == null);
			string emptyTdWidth = "100%";
			if (nullWidthActs > 0)
			{
				// Math.Round rounds halves to even, so eight null widths give 12.5 -> 12% each and
				// a padding cell of 4%.
				var defaultButtonWidth = Math.Round(100.0 / nullWidthActs, 0);
				emptyTdWidth = $"{100.0 - (nullWidthActs * defaultButtonWidth)}%";
				for (int j = 0; j < allWidths.Count(); j++)
				{
					if (allWidths[j] == null)
						allWidths[j] = $"{defaultButtonWidth}%";
				}
			}
			// The padding width goes last for Left and first for Right, matching where
			// AppendActionsTable puts the empty cell, e.g. 33%;33%;33%;1% for Left.
			if (region == Region_Enum.Left)
				return string.Join(";", allWidths) + ";" + emptyTdWidth;
			else
				return emptyTdWidth + ";" + string.Join(";", allWidths);
		}

		private IEnumerable<ActionNode> GetInFormActions()
		{
			// When GenerateLevel1ActionsInLayout is off, Level1 buttons are kept out of the layout
			// tables.
			var generateActionInLayout = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout;

			return generateActionInLayout ? GetChildrenByType<ActionNode>() : GetChildrenByType<ActionNode>().Where(a => a.ButtonType != ActionNode.ButtonTypeEnum.Level1);
		}

		#region ISDLayoutGenerator Members

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			var actions = GetInFormActions();
			XmlDocument doc = new XmlDocument();
			// The generated table is parsed only to take its inner XML, which replaces the
			// contents of each matched table while keeping that table element itself.
			doc.LoadXml(GenerateTableForActions(s, layoutRoot, actions));
			string actionsTableContents = doc.DocumentElement.InnerXml;
			// If no actions slot of the layout is named LayoutSlotName, the actions are not placed.
			LayoutDefinitionActionsNode actionsLayoutNode = layoutNode.Children.OfType<LayoutDefinitionActionsNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			if (actionsLayoutNode == null)
				return;
			foreach (XmlNode attribTable in xml.SelectNodes(actionsLayoutNode.AttributesTableXpathSearchExpression))
			{
				// The first non-empty rowHeight of the existing rows is read before the contents
				// are replaced, then written to every new row so the slot keeps its row height; if
				// none is found, the new rows keep their own.
				string frmRowHeight = attribTable.SelectNodes(".//row").Cast<XmlNode>().Select(n => n.Attributes["rowHeight"]?.Value).FirstOrDefault(v => !string.IsNullOrEmpty(v));
				SDLayoutHelper.SetProperty(attribTable, "controlName", GetControlNameFromId(ControlsId.ActionsTable));
				attribTable.InnerXml = actionsTableContents;
				if (frmRowHeight != null)
				{
					foreach (XmlNode row in attribTable.SelectNodes(".//row"))
						row.SetXmlProperty("rowHeight", frmRowHeight);
				}
				// Each rewritten table is reported to the caller through modifiedNodes.
				modifiedNodes.Add(attribTable);
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionActionsNode actionsLayoutNode = layoutNode.Children.OfType<LayoutDefinitionActionsNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			if (actionsLayoutNode == null)
				return;
			// Maps the slot's AttributesTable control name to this node's table name, the same
			// renaming ApplyTransformation applies to the matched tables' controlName.
			controlNameMap[actionsLayoutNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId(ActionsNode.ControlsId.ActionsTable);
		}

		#endregion ISDLayoutGenerator Members

		public override int GetHelpPageId()
		{
			return 19921;
		}

		/// <summary>
		/// Ids of the controls declared in the ControlDef attributes on the class; they are passed
		/// to GetControlNameFromId rather than used as control names directly.
		/// </summary>
		internal static class ControlsId
		{
			public const string ActionsTable = "ActionsTable";
			public const string RightActionsTable = "RightActionsTable";
			public const string LeftActionsTable = "LeftActionsTable";
		}
	}
}
