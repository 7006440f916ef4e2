/*
 * Builds a grid whose columns, actions and load code come from its LayoutContentNode child instead
 * of its own column definitions. The abstract web form, content page properties and the variable,
 * attribute, SDT variable and in-grid action collections are read from that child. Layout
 * variables and actions are filtered against the layout definition element whose InternalName
 * equals their LayoutSlotName. Several base-grid features are switched off here by returning
 * false, null, an empty string or an empty list, or by leaving the body empty. Code generation
 * appends the layout's Load source and, for the V1 web form generator, the item class switch that
 * follows a selection change.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Encoding;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The caption is built from InternalName, which is shown to the user under the label "Name".
	/// </summary>
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons),
						 CaptionProperties = "InternalName",
						 InternalNameVisible = true, InternalNameDescription = "Name",
						 ManagesChildrenSet = true)]
	internal class LayoutGridNode : BaseGridNode
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LayoutGridNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GenerateStandardActionsSubroutine()
		{
			// Returning false means no standard actions subroutine is generated for this grid,
			// which matches StandardActionSubroutineCode returning null.
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string StandardActionSubroutineCode()
		{
			return null;
		}

		public override string InternalCaption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The base caption is used only when no internal name is set, so a grid named
				// "Orders" is captioned "Orders".
				if (string.IsNullOrEmpty(base.InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return base.InternalName;
				}
			}
		}

		public override ActionsNode IWebFormActionsContainer
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The actions container is looked up among the children each time the property is
				// read, so it follows later edits to the child set.
				return GetChildByType<ActionsNode>();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IContentPageProperties GetContentPageProperties()
		{
			// The layout content child serves as the content page properties; the null checks
			// elsewhere in this class expect this lookup to return null when there is no such
			// child.
			return GetChildByType<LayoutContentNode>();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();

			// The content node produces the whole abstract web form, so a layout grid without one
			// cannot be rendered and fails with a message naming the grid by InternalCaption.
			if (contentNode != null)
				return contentNode.GetGridAbstractWebForm(webFormPart, orders, conditions, maxRows);
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// This path contributes nothing; the grid's form comes only from
			// GetGridAbstractWebForm.
			return string.Empty;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
			SelectionSummaryNode summary = new SelectionSummaryNode(this, this.FormDesignerPart);
			// The candidate name is the grid name plus a suffix, for example grid "Products" gives
			// "Products_SelectionSummary", and SetNewInternalName then assigns the final name from
			// it.
			summary.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(summary);
			summary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			// The summary is rendered with the same dynamic layout object as the grid content, so
			// its fields are placed in the same named slots.
			summary.DynamicLayout = contentNode.DynamicLayout;

			//Add Selection Summaries to a GridLayout
			var nonEmptyVariables = contentNode.GetChildrenByType<LayoutVariableNode>().Where(lv => !string.IsNullOrEmpty(lv.LayoutSlotName));
			// One summary field is added for each layout variable that has a slot name; for
			// example, three variables with one unslotted yield two fields.
			foreach (var variable in nonEmptyVariables)
			{
				var fieldNode = new SelectionSummaryFieldNode(summary, this.FormDesignerPart);
				fieldNode.GridFieldName = variable.InternalName;
				fieldNode.LayoutSlotName = variable.LayoutSlotName;
				summary.Children.Add(fieldNode);
			}
			return summary;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// With no LayoutContentNode child, the collection comes back empty rather than
				// null.
				BaseCollection<IGridVariableNode> result = new BaseCollection<IGridVariableNode>();
				LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutUIElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// The cast requires the matching slot element to be a
							// LayoutDefinitionVariableNode; an element of another type with that
							// name would raise InvalidCastException.
							LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							// A variable whose slot name matches no layout definition element is
							// still included; only a matched slot with UseInGridNavigation off
							// excludes it.
							if (layoutVariable == null || layoutVariable.UseInGridNavigation)
							{
								result.Add(node);
							}
						}
					}
					var attributesNodes = layoutContentNode.GetChildrenByType<AttributesNode>();
					// Variable elements at any depth under each AttributesNode child are added
					// after the layout variables, with no UseInGridNavigation filter.
					foreach (VariableNode node in attributesNodes.SelectMany(atts => atts.SelectElements(".//Variable")))
					{
						result.Add(node);
					}
				}
				return result;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridAttributeNode> result = new BaseCollection<IGridAttributeNode>();
				LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutUIElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						// Same selection as GridVariables, but for layout variables whose source
						// is Attribute, followed by Attribute elements under the AttributesNode
						// children.
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (layoutVariable == null || layoutVariable.UseInGridNavigation)
							{
								result.Add(node);
							}
						}
					}
					var attributesNodes = layoutContentNode.GetChildrenByType<AttributesNode>();
					foreach (AttributeNode node in attributesNodes.SelectMany(atts => atts.SelectElements(".//Attribute")))
					{
						result.Add(node);
					}
				}
				return result;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				var result = new BaseCollection<IInitialize>();
				var layoutContentNode = GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					var layoutUIElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (var node in layoutContentNode.GetChildrenByType<DynamicLayoutActionNode>())
					{
						// An action is kept only when its slot resolves to a layout action with
						// UseAsInGridAction set; an action whose slot matches nothing is dropped.
						var layoutAction = (LayoutDefinitionActionNode)layoutUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
						if (layoutAction != null && layoutAction.UseAsInGridAction)
						{
							result.Add(node);
						}
					}
				}
				return result;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			// Returning false leaves order selection out of this grid's generated code.
			return false;
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layoutContentNode = GetChildByType<LayoutContentNode>();
				if (layoutContentNode != null)
				{
					LayoutDefinitionUIElementsNode layoutUIElements = layoutContentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							// Unlike the variable and attribute collections, an SDT variable needs
							// a matching slot with UseInGridNavigation set; an unmatched slot
							// excludes it.
							if (layoutVariable != null && layoutVariable.UseInGridNavigation)
							{
								result.Add(node);
							}
						}
					}
					var attributesNodes = layoutContentNode.GetChildrenByType<AttributesNode>();
					// SDTVariable elements under the AttributesNode children are added unfiltered,
					// after the layout SDT variables.
					foreach (SDTVariableNode node in attributesNodes.SelectMany(atts => atts.SelectElements(".//SDTVariable")))
					{
						result.Add(node);
					}
				}
				return result;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			//layout grid doesnt support the deprecated checkall anymore
		}

		internal override bool NeedGenerateGridKey
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// A nested grid never gets a grid key, whatever its actions are.
				if (this.IsNestedGrid)
					return false;

				//in case the actions confirm with the row selected we need the gridkey to be generated.
				return GetChildByType<LayoutContentNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Any() || //has in grid action with confirm conditional
					ShouldGenerateNewRowSelection();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			// Returning false means no new check-all code is generated for this grid.
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// A new empty list is returned on each call, so a layout grid reports no multirow SDT
			// variables.
			return new List<IGridVariableNode>();
		}
		public override ClassType Theme
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// A layout grid reports no theme class.
				return null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
			if (contentNode == null)
				return;

			// The Load method source of the layout content is reused; code that is empty or only
			// whitespace adds nothing, not even a blank line.
			string loadCode = contentNode.GetStandardMethodSource("Load");
			if (string.IsNullOrEmpty(loadCode.Trim()))
				return;

			sb.AppendLine();
			// The inherited code is wrapped in start and end marker comments naming the layout,
			// for example layout "Card" gives "//+ Code inherited form layout Card start".
			sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			sb.AppendLine(loadCode);
			sb.AppendLine(string.Format("//- Code inherited form layout {0} end", contentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendItemUIUpdateAfterSelectionUpdate(StringBuilder sb)
		{
			// Only the V1 web form generator gets this class switch; any other generator returns
			// without appending.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.V1)
				return;

			var contentNode = GetChildByType<LayoutContentNode>();

			if (contentNode != null)
			{
				// Append here is the LINQ operator, which yields a new sequence each time, so both
				// branches start from the same unmodified root classes.
				var classes = contentNode.GetFreeStyleGridItemRootClasses();

				// The selected branch appends both LanviRa_SelectableItem and
				// LanviRa_SelectedItem after the item's own classes, while the Else branch drops
				// only LanviRa_SelectedItem. With classes "A" it emits StyleClass:A + !" " +
				// StyleClass:LanviRa_SelectableItem + !" " + StyleClass:LanviRa_SelectedItem.
				sb.AppendLine("If &" + GetVariableNameFromId("ItemSelected"));
				sb.AppendLine(string.Format("{0}.Class = {1}", contentNode.GetFreeStyleGridItemRootControlName(),
							string.Join(" + !\" \" + ", classes.Append("LanviRa_SelectableItem").Append("LanviRa_SelectedItem").Select(c => (string)("StyleClass:" + c)))));

				sb.AppendLine("Else");
				sb.AppendLine(string.Format("{0}.Class = {1}", contentNode.GetFreeStyleGridItemRootControlName(),
									string.Join(" + !\" \" + ", classes.Append("LanviRa_SelectableItem").Select(c => (string)("StyleClass:" + c)))));
				sb.AppendLine("EndIf");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// Runtime column selection produces no web form for a layout grid.
			return string.Empty;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Runtime column selection produces no abstract web form either.
			return string.Empty;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// A fixed help page identifier is returned for every layout grid.
			return 20894;
		}
	}
}
