/*
 * Implements a grid whose rows are drawn by a dynamic layout kept in a LayoutContentNode child.
 * Almost every member looks that child up with GetChildByType and derives the grid's web form,
 * variables, attributes, actions and load code from it. Data items come from two places in the
 * content: layout variable slots, filtered through their matching layout definition, and the
 * elements nested under any AttributesNode children. Several base grid features are switched off
 * by returning false, null or empty values, or by doing nothing: standard action subroutines,
 * check-all, combo actions, order selection, runtime column selection and theme.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using Artech.Common.Collections;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Artech.Genexus.Common.Parts;
	using LanviRa.Resources;
	using Artech.Common.Helpers.Structure;

	[ChildDefinition(typeof(FiltersNode), false, true)]
	[ChildDefinition(typeof(OrdersNode), false, true)]
	[ChildDefinition(typeof(ActionsNode), false, true)]
	[ChildDefinition("Summary", typeof(AttributesNode), false, true)]
	[ChildDefinition(typeof(LayoutContentNode), false, false)]
	[ChildDefinition(typeof(CalendarViewNode), false, true)]
	[ChildDefinition(typeof(BusinessAnalysisViewNode), false, true)]
	[ChildDefinition(typeof(SelectionSummaryNode), false, true)]
	[NodeDefinition("LayoutGrid", false, "LayoutGrid", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Returns false, and StandardActionSubroutineCode returns null, so no standard-actions
		/// subroutine is emitted for this grid.
		/// </summary>
		public override bool GenerateStandardActionsSubroutine()
		{
			return false;
		}

		public override string StandardActionSubroutineCode()
		{
			return null;
		}
		protected override IGridElementContent GetMainGridView()
		{
			return GetChildByType<LayoutContentNode>();
		}

		public override string InternalCaption
		{
			get
			{
				// A non-empty InternalName takes priority; otherwise the base caption is used.
				if (!string.IsNullOrEmpty(InternalName))
					return InternalName;

				return base.InternalCaption;
			}
		}

		public override ActionsNode ActionsNode
		{
			get { return GetChildByType<ActionsNode>(); }
		}

		public override IContentPageProperties GetContentPageProperties()
		{
			return GetChildByType<LayoutContentNode>();
		}

        /// <summary>
        /// Delegates to the layout content. Without that child the grid cannot be rendered, so a
        /// WebPanelDesignerException is thrown whose message includes InternalCaption.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();
            if (layoutContent != null)
                return layoutContent.GetGridAbstractWebForm(webFormPart, orders, conditions, maxRows);

            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
        }

        /// <summary>
        /// Returns an empty string, so this node adds no markup through GridWebForm; its form
        /// markup comes from GetGridAbstractWebForm.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
			return string.Empty;
		}
		/// <summary>
		/// Builds a selection summary that reuses the content's dynamic layout, with one field for
		/// each layout variable bound to a slot. The summary gets this node as its parent but is
		/// returned without being added to Children.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();

			SelectionSummaryNode summary = new SelectionSummaryNode(this, FormDesignerPart);

			// For a grid named "Products", the candidate name is "Products_SelectionSummary". It
			// is set before SetNewInternalName receives the summary.
			summary.CandidateInternalName = InternalName + "_SelectionSummary";
			FormDesignerPart.SetNewInternalName(summary);

			summary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			summary.DynamicLayout = layoutContent.DynamicLayout;

			// Variables with an empty LayoutSlotName have no slot to map to, so they get no
			// summary field.
			foreach (LayoutVariableNode variable in layoutContent.GetChildrenByType<LayoutVariableNode>().Where((lv) => !string.IsNullOrEmpty(lv.LayoutSlotName)))
			{
				SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(summary, FormDesignerPart);
				field.GridFieldName = variable.InternalName;
				field.LayoutSlotName = variable.LayoutSlotName;
				summary.Children.Add(field);
			}

			return summary;
		}

		/// <summary>
		/// Collects Variable-sourced layout variables, then every VariableNode found by
		/// ".//Variable" under any AttributesNode child of the content.
		/// </summary>
		public override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();

				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode definitionElements = layoutContent.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// Get corresponding definition
							LayoutDefinitionVariableNode definitionVariable = (LayoutDefinitionVariableNode)definitionElements?.Children.FirstOrDefault((n) => n.InternalName == node.LayoutSlotName);
							// A variable is included unless a matching definition explicitly sets
							// UseInGridNavigation to false. A missing definitions node or a
							// missing match counts as true, so the variable stays in.
							if (definitionVariable?.UseInGridNavigation ?? true)
								variables.Add(node);
						}
					}

					foreach (VariableNode atts in layoutContent.GetChildrenByType<AttributesNode>().SelectMany((atts) => atts.SelectElements<VariableNode>(".//Variable")))
						variables.Add(atts);
				}
				return variables;
			}
		}

		/// <summary>
		/// Mirrors GridVariables for Attribute-sourced layout variables, with one difference: if
		/// the content has no layout definition elements, no layout attribute variables are added
		/// at all. Attributes under AttributesNode children are still added.
		/// </summary>
		public override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();
				LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();

				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode definitionElements = layoutContent.GetLayoutDefinitionUIElements();
					if (definitionElements != null)
					{
						foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
						{
							if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
							{
								// Get corresponding definition
								LayoutDefinitionVariableNode definitionVariable = (LayoutDefinitionVariableNode)definitionElements.Children.FirstOrDefault((n) => n.InternalName == node.LayoutSlotName);
								if (definitionVariable?.UseInGridNavigation ?? true)
									attributes.Add(node);
							}
						}
					}

					foreach (AttributeNode atts in layoutContent.GetChildrenByType<AttributesNode>().SelectMany((atts) => atts.SelectElements<AttributeNode>(".//Attribute")))
						attributes.Add(atts);
				}
				return attributes;
			}
		}

		/// <summary>
		/// Only layout actions are considered, and the default is the reverse of the variable
		/// rules: an action is added only when a matching definition exists and has
		/// UseAsInGridAction set. Without definitions, the collection stays empty.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();

				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode definitionElements = layoutContent.GetLayoutDefinitionUIElements();

					// UI actions in layout
					foreach (DynamicLayoutActionNode node in layoutContent.GetChildrenByType<DynamicLayoutActionNode>())
					{
						// Get corresponding definition
						LayoutDefinitionActionNode definitionAction = (LayoutDefinitionActionNode)definitionElements?.Children.FirstOrDefault((n) => n.InternalName == node.LayoutSlotName);
						if (definitionAction != null && definitionAction.UseAsInGridAction)
							inGridActions.Add(node);

					}
				}
				return inGridActions;
			}
		}
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		/// <summary>
		/// Same scheme as GridVariables for SDT-sourced layout variables. A missing or unmatched
		/// definition keeps the variable. It also adds every ".//SDTVariable" element under
		/// AttributesNode children.
		/// </summary>
		public override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();

				if (layoutContent != null)
				{
					LayoutDefinitionUIElementsNode definitionElements = layoutContent.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							// Get corresponding definition
							LayoutDefinitionVariableNode definitionVariable = (LayoutDefinitionVariableNode)definitionElements?.Children.FirstOrDefault((n) => n.InternalName == node.LayoutSlotName);
							if (definitionVariable?.UseInGridNavigation ?? true)
								variables.Add(node);
						}
					}
					foreach (SDTVariableNode sdtVars in layoutContent.GetChildrenByType<AttributesNode>().SelectMany((atts) => atts.SelectElements<SDTVariableNode>(".//SDTVariable")))
						variables.Add(sdtVars);
				}
				return variables;
			}
		}

		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb){}

		/// <summary>
		/// Nested grids never get a key. Otherwise a key is needed when any Action in the content
		/// has Confirm set to "Conditional", or when new row selection is generated.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;

				return (GetChildByType<LayoutContentNode>().SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any()) || ShouldGenerateNewRowSelection();
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		internal override void LoadComboActions(StringBuilder sb){}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			return new List<IGridVariableNode>();
		}

		/// <summary>
		/// Always reads as null; assigned values are discarded.
		/// </summary>
		public override ClassType Theme
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// Order of output: first the post-pill-load code for each data item with pills found among
		/// the content's successors, then the content's own Load method source.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();
			if (layoutContent != null)
			{
				// Complete data items with pills load code
				foreach (IDataItemWithPills dataItemWithPillsNode in BaseDesignerNode.GetSuccesorsOfType<IDataItemWithPills>(layoutContent))
				{
					DataItemWithPillsHelper.AppendLoadEventAfterAttributePillLoad(dataItemWithPillsNode, sb);
				}

				string loadSource = layoutContent.GetStandardMethodSource("Load");
				// Whitespace-only Load source adds nothing, so no empty marker block is written.
				if (!String.IsNullOrEmpty(loadSource.Trim()))
				{
					sb.AppendLine();
					// The copied Load code is bracketed by "//+" and "//-" comment lines that name
					// the layout.
					sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(loadSource);
					sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Only responsive forms get this code. It emits an If/Else on the ItemSelected variable
		/// that resets the item root control's Class each time the selection changes.
		/// </summary>
		internal override void AppendItemUIUpdateAfterSelectionUpdate(StringBuilder sb)
		{

			if ((((this.FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive))
			{
				LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					IEnumerable<string> currentClasses = layoutContent.GetFreeStyleGridItemRootClasses();
					sb.AppendLine("If &" + base.GetVariableNameFromId("ItemSelected"));
					// Each class is prefixed with "StyleClass:" and joined with + !" " +. For
					// current classes {"Card"}, the selected branch yields StyleClass:Card, then
					// the selectable class, then the selected class. The Else branch leaves out
					// only the selected class.
					sb.AppendLine($"{layoutContent.GetFreeStyleGridItemRootControlName()}.Class = {string.Join(" + !\" \" + ", currentClasses.Append("LanviRa_SelectableItem").Append("LanviRa_SelectedItem").Select((c) => "StyleClass:" + c))}");
					sb.AppendLine("Else");
					sb.AppendLine($"{layoutContent.GetFreeStyleGridItemRootControlName()}.Class = {string.Join(" + !\" \" + ", currentClasses.Append("LanviRa_SelectableItem").Select((c) => "StyleClass:" + c))}");
					sb.AppendLine("EndIf");
				}
			}
		}

		/// <summary>
		/// Runtime column selection is not offered here; both web form variants return empty
		/// strings.
		/// </summary>
		protected override string GetRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		public override int GetHelpPageId()
		{
			return 20894;
		}
	}
}
