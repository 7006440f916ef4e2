/*
 * Builds a grid designer node whose content, navigation variables and generated code all come from
 * one LayoutContentNode child, which each member looks up again through GetChildByType. The
 * members that build collections return an empty collection when that child is missing. Web-form
 * generation throws instead, and selection summary generation reads the child directly. Variables,
 * attributes and SDT variables are gathered in two steps: first from layout variable children,
 * filtered by their source and by the matching slot in the layout definition, then from elements
 * nested under AttributesNode children. The standard actions, check-all, combo, theme and runtime
 * column selection hooks are turned off with fixed results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Identifiers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutGrid", false, "LayoutGrid", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	internal class LayoutGridNode : BaseGridNode
	{
		#region Constructors
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
		#endregion

		/// <summary>
		/// No standard actions subroutine is generated for this grid, so
		/// StandardActionSubroutineCode returns null to match.
		/// </summary>
		public override bool GenerateStandardActionsSubroutine()
		{
			return false;
		}

		public override string StandardActionSubroutineCode()
		{
			return null;
		}

		/// <summary>
		/// The LayoutContentNode child serves as the main grid view and is null when the grid has
		/// none.
		/// </summary>
		protected override IGridElementContent GetMainGridView()
		{
			return GetChildByType<LayoutContentNode>();
		}

		public override string InternalCaption
		{
			get
			{
				// A grid named Orders shows Orders, while an unnamed grid falls back to the base
				// caption.
				if (string.IsNullOrEmpty((string)InternalName))
					return base.InternalCaption;
				else
					return (string)InternalName;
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
		/// The same orders, conditions and row limit are passed to the layout content. Without that
		/// child there is nothing to render, so a designer exception naming the grid's caption is
		/// thrown.
		/// </summary>
		protected override string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			var layoutContent = GetChildByType<LayoutContentNode>();
			if (layoutContent != null)
				return layoutContent.GetGridAbstractWebForm(webFormPart, orders, conditions, maxRows);
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
		}

		/// <summary>
		/// Returns an empty string, unlike GetGridAbstractWebForm, which delegates to the layout
		/// content.
		/// </summary>
		protected override string GridWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			return string.Empty;
		}

		/// <summary>
		/// The summary renders with the content's dynamic layout. The LayoutContentNode child must
		/// exist, because its DynamicLayout and children are read without a check.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();

			var summary = new SelectionSummaryNode(this, FormDesignerPart);
			// A grid named Orders gives the candidate Orders_SelectionSummary, which
			// SetNewInternalName then receives through the summary.
			summary.CandidateInternalName = (string)InternalName + "_SelectionSummary";

			FormDesignerPart.SetNewInternalName(summary);

			summary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;

			summary.DynamicLayout = layoutContent.DynamicLayout;

			SelectionSummaryFieldNode variableSummary = null;

			// Variables with no slot name are skipped. Each remaining variable becomes a field
			// that pairs its internal name with its slot, so the summary shows the same value in
			// the same layout slot.
			foreach (var lv in layoutContent.GetChildrenByType<LayoutVariableNode>().Where(lv => !String.IsNullOrEmpty(lv.LayoutSlotName)))
			{
				var summaryField = new SelectionSummaryFieldNode(summary, FormDesignerPart);
				summaryField.GridFieldName = lv.InternalName;
				summaryField.LayoutSlotName = lv.LayoutSlotName;
				variableSummary = summaryField;


				summary.Children.Add(variableSummary);
			}

			return summary;
		}

		public override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					var layoutDefinition = layoutContent.GetLayoutDefinitionUIElements();
					foreach (var node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// A slot absent from the layout definition yields null, and ?? true
							// keeps the variable. It is dropped only when its slot exists and has
							// UseInGridNavigation set to false.
							if (((LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName))?.UseInGridNavigation ?? true)
							{
								variables.Add(node);
							}
						}
					}
					// Variables nested at any depth under AttributesNode children are added after
					// the layout variables, with no slot filtering.
					foreach (VariableNode variable in layoutContent.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<VariableNode>(".//Variable")))
					{
						variables.Add(variable);
					}
				}
				return variables;
			}
		}

		public override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> variables = new BaseCollection<IGridAttributeNode>();
				LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					var layoutDefinition = layoutContent.GetLayoutDefinitionUIElements();
					// When the layout definition is null, the layout attribute slots are skipped,
					// but the nested attributes below are still collected.
					if (layoutDefinition != null)
					{
						foreach (var node in layoutContent.GetChildrenByType<LayoutVariableNode>())
						{
							if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
							{
								if (((LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName))?.UseInGridNavigation ?? true)
								{
									variables.Add((IGridAttributeNode)node);
								}
							}
						}
					}
					foreach (AttributeNode variable in layoutContent.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<AttributeNode>(".//Attribute")))
					{
						variables.Add(variable);
					}
				}
				return variables;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> initializables = new BaseCollection<IInitialize>();
				LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();

				if (layoutContent != null)
				{
					var layoutDefinition = layoutContent.GetLayoutDefinitionUIElements();
					foreach (var node in layoutContent.GetChildrenByType<DynamicLayoutActionNode>())
					{
						// An action counts as in-grid only when its slot exists and is flagged
						// UseAsInGridAction. Unlike the variable filters, a missing slot excludes
						// the action.
						var layoutV = (LayoutDefinitionActionNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
						if (layoutV != null && layoutV.UseAsInGridAction)
						{
							initializables.Add(node);
						}
					}
				}

				return initializables;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		public override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();
				if (layoutContent != null)
				{
					var layoutDefinition = layoutContent.GetLayoutDefinitionUIElements();
					foreach (var node in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							// The slot rule is the same as in GridVariables, here applied to
							// SDT-sourced layout variables.
							if (((LayoutDefinitionVariableNode)layoutDefinition.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName))?.UseInGridNavigation ?? true)
							{
								variables.Add((IGridSDTVariableNode)node);
							}
						}
					}
					foreach (SDTVariableNode variable in layoutContent.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<SDTVariableNode>(".//SDTVariable")))
					{
						variables.Add(variable);
					}
				}
				return variables;
			}
		}

		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never need the key. Otherwise it is needed when any action at any
				// depth under the content has Confirm set to Conditional, or when new row
				// selection is generated.
				if (IsNestedGrid)
					return false;
				return GetChildByType<LayoutContentNode>().SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any() || ShouldGenerateNewRowSelection();
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
		}

		/// <summary>
		/// Always empty, since layout grids expose no multirow SDT variables.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			return new List<IGridVariableNode>();
		}

		/// <summary>
		/// Theme always reads as null, and assigning it throws NotSupportedException.
		/// </summary>
		public override ClassType Theme
		{
			get
			{
				return null;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			var layoutContent = GetChildByType<LayoutContentNode>();
			if (layoutContent != null)
			{
				// The layout's own Load source is copied into the grid load code between start and
				// end marker comments that name the layout. Source that is null, empty or
				// whitespace adds nothing, not even the blank line.
				string load = layoutContent.GetStandardMethodSource("Load");
				if (!string.IsNullOrWhiteSpace(load))
				{
					sb.AppendLine();
					sb.AppendLine("//+ Code inherited form layout " + layoutContent.DynamicLayout.GetName(FormDesignerPart.Model) + " start");
					sb.AppendLine(load);
					sb.AppendLine("//- Code inherited form layout " + layoutContent.DynamicLayout.GetName(FormDesignerPart.Model) + " end");
				}
			}
		}

		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
		}

		internal override void AppendItemUIUpdateAfterSelectionUpdate(StringBuilder sb)
		{
			var content = GetChildByType<LayoutContentNode>();
			if(content != null)
			{
				IEnumerable<string> freeStyleClass = null;

				// Item classes are updated only under the default web form generator; any other
				// generator gets no code from this method.
				if((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum))
				{
					freeStyleClass = content.GetFreeStyleGridItemRootClasses();

					//Select
					{
						// The emitted If tests the ItemSelected variable, whose name is resolved
						// through GetVariableNameFromId and prefixed with &.
						sb.AppendLine("If " + "&" + GetVariableNameFromId("ItemSelected"));
						// The class expression joins StyleClass references with a space literal.
						// For example, the root class Card gives StyleClass:Card + !" " +
						// StyleClass:LanviRa_SelectableItem + !" " +
						// StyleClass:LanviRa_SelectedItem.
						sb.AppendLine(string.Format("{0}.Class = {1}", content.GetFreeStyleGridItemRootControlName(),
							string.Join(" + !\" \" + ", freeStyleClass.Append("LanviRa_SelectableItem").Append("LanviRa_SelectedItem").Select(c => "StyleClass:" + c))));
						sb.AppendLine("Else");
						// Append yields a new sequence and leaves freeStyleClass unchanged, so
						// this branch gets only LanviRa_SelectableItem, without the selected
						// class.
						sb.AppendLine(string.Format("{0}.Class = {1}", content.GetFreeStyleGridItemRootControlName(),
							string.Join(" + !\" \" + ", freeStyleClass.Append("LanviRa_SelectableItem").Select(c => "StyleClass:" + c))));
						sb.AppendLine("EndIf");
					}
				}
			}
		}

		protected override string GetRuntimeColumnSelectionWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return string.Empty;
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return string.Empty;
		}

		public override int GetHelpPageId()
		{
			return 20894;
		}
	}
}
