/*
 * Provides a grid designer node whose columns, actions and load code come from its
 * LayoutContentNode child rather than from its own columns. The GridVariables, GridAttributes and
 * GridSDTVariables collections each pick the layout's LayoutVariableNode children of one source
 * kind that their matching slot definition allows, then add the matching elements found under the
 * layout's AttributesNode children. InGridActions and NeedGenerateGridKey scan the same child.
 * Generated code is appended to a caller's StringBuilder. Standard action subroutines, check-all,
 * combo actions, theme, order selection and runtime column selection are switched off by returning
 * false, null, empty values or doing nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.XmlTags;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node as LayoutGrid, with InternalName shown, labelled Name and used as the
	/// caption property.
	/// </summary>
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons),
					InternalNameVisible = true,
					InternalNameDescription = "Name",
					CaptionProperties = "InternalName",
					ManagesChildrenSet =true)]
	internal class LayoutGridNode : BaseGridNode
	{
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
			base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Turns off the standard actions subroutine, so StandardActionSubroutineCode below has no
		/// code to supply and returns null.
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
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		/// still shows a label.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty( InternalName) ? base.InternalCaption : InternalName;
			}
		}

		public override ActionsNode IWebFormActionsContainer
		{
			get
			{
				return base.GetChildByType<ActionsNode>();
			}
		}

		/// <summary>
		/// The layout content child serves as the content page properties.
		/// </summary>
		public override IContentPageProperties GetContentPageProperties()
		{
			return base.GetChildByType<LayoutContentNode>();
		}

		/// <summary>
		/// Delegates the whole abstract form to the layout content child. Without that child
		/// generation stops with a designer exception whose message includes this grid's caption.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			LayoutContentNode content = GetChildByType<LayoutContentNode>();
			if (content != null)
				return content.GetGridAbstractWebForm(webFormPart, orders, conditions, maxRows);
			else
				throw new WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
		}

		/// <summary>
		/// The concrete grid web form is left empty for this node.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			return string.Empty;
		}

		/// <summary>
		/// Requires a LayoutContentNode child, since layout is dereferenced without a check. For a
		/// grid named Grid1 the candidate name is Grid1_SelectionSummary, which SetNewInternalName
		/// then assigns to the summary. The summary renders with the same dynamic layout as the
		/// content.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			LayoutContentNode layout = GetChildByType<LayoutContentNode>();
			SelectionSummaryNode summary = new SelectionSummaryNode(this, FormDesignerPart);
			summary.CandidateInternalName = $"{InternalName}_SelectionSummary";
			FormDesignerPart.SetNewInternalName(summary);
			summary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			
			summary.DynamicLayout = layout.DynamicLayout;

			// Only variables bound to a slot become summary fields. Each field pairs the
			// variable's internal name with its slot name.
			IEnumerable<LayoutVariableNode> layoutVariables = layout.GetChildrenByType<LayoutVariableNode>().Where(lv => !string.IsNullOrEmpty( lv.LayoutSlotName));
			foreach (LayoutVariableNode node in layoutVariables)
			{
				var field = new SelectionSummaryFieldNode(summary, FormDesignerPart);
				field.GridFieldName = node.InternalName;
				field.LayoutSlotName = node.LayoutSlotName;
				summary.Children.Add(field);
			}
			return summary;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
				LayoutContentNode layout = GetChildByType<LayoutContentNode>();
				if (layout != null)
				{
					LayoutNodes.LayoutDefinitionUIElementsNode contentUIElements = layout.GetLayoutDefinitionUIElements();
					foreach (var node in layout.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// The slot definition is found by matching its InternalName to the
							// variable's LayoutSlotName. When no definition matches, the value
							// defaults to true and the variable is kept. A matching child of
							// another type makes the explicit cast throw.
							bool useInGridNavigation =
								((LayoutNodes.LayoutDefinitionVariableNode)contentUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName))?.UseInGridNavigation
													?? true;
							if (useInGridNavigation)
								gridVariables.Add(node);
						}
					}
					// Variable elements at any depth under AttributesNode children are added with
					// no slot filter, after the layout variables.
					IEnumerable<VariableNode> mm = layout.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<VariableNode>(".//Variable"));
					foreach (VariableNode n in mm)
					{
						gridVariables.Add(n);
					}
				}
				return gridVariables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
				LayoutContentNode layout = GetChildByType<LayoutContentNode>();
				if (layout != null)
				{
					LayoutNodes.LayoutDefinitionUIElementsNode contentUIElements = layout.GetLayoutDefinitionUIElements();
					foreach (var node in layout.GetChildrenByType<LayoutVariableNode>())
					{
						// Same selection as GridVariables, but for layout variables whose source
						// is Attribute.
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							bool useInGridNavigation =
								((LayoutNodes.LayoutDefinitionVariableNode)contentUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName))?.UseInGridNavigation
													?? true;
							if (useInGridNavigation)
								gridAttributes.Add(node);

						}
					}
					// Attribute elements at any depth under AttributesNode children are added
					// after the filtered layout attributes.
					IEnumerable<AttributeNode> mm = layout.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<AttributeNode>(".//Attribute"));
					foreach (AttributeNode n in mm)
					{
						gridAttributes.Add(n);
					}
				}
				return gridAttributes;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> gridAttributes = new BaseCollection<IInitialize>();
				LayoutContentNode layout = GetChildByType<LayoutContentNode>();
				if (layout != null)
				{
					LayoutNodes.LayoutDefinitionUIElementsNode contentUIElements = layout.GetLayoutDefinitionUIElements();
					// Unlike variables, an action with no matching slot definition is left out. It
					// is added only when its definition sets UseAsInGridAction.
					foreach (var node in layout.GetChildrenByType<DynamicLayoutActionNode>())
					{
						LayoutNodes.LayoutDefinitionActionNode layoutDefinitionActionNode =
							(LayoutNodes.LayoutDefinitionActionNode)contentUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
						if (layoutDefinitionActionNode != null && layoutDefinitionActionNode.UseAsInGridAction)
							gridAttributes.Add(node);
					}
				}
				return gridAttributes;
			}
		}


		/// <summary>
		/// Order selection inside the grid is not handled by this node.
		/// </summary>
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode layout = GetChildByType<LayoutContentNode>();
				if (layout != null)
				{
					LayoutNodes.LayoutDefinitionUIElementsNode contentUIElements = layout.GetLayoutDefinitionUIElements();
					foreach (var node in layout.GetChildrenByType<LayoutVariableNode>())
					{
						// Same selection as GridVariables, but for layout variables whose source
						// is SDT.
						if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							bool useInGridNavigation =
								((LayoutNodes.LayoutDefinitionVariableNode)contentUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName))?.UseInGridNavigation
													?? true;
							if (useInGridNavigation)
								gridSDTVariables.Add(node);
						}
					}
					IEnumerable<SDTVariableNode> mm = layout.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<SDTVariableNode>(".//SDTVariable"));
					foreach (SDTVariableNode n in mm)
					{
						gridSDTVariables.Add(n);
					}
				}
				return gridSDTVariables;
			}
		}

		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Nested grids never generate a key. Otherwise a key is needed when any Action below the
		/// layout has Confirm set to Conditional, or when new row selection applies. Requires a
		/// content child, since layout is used unchecked.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;
				LayoutContentNode layout = GetChildByType<LayoutContentNode>();
				return layout.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any() || ShouldGenerateNewRowSelection();
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			return new List<IGridVariableNode>();
		}

		/// <summary>
		/// The theme cannot be set on this node; the setter throws NotSupportedException and the
		/// getter returns null.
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

		/// <summary>
		/// Copies the layout's Load method source into the grid's load code. Nothing is emitted
		/// when there is no layout or the source is only whitespace.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layout = GetChildByType<LayoutContentNode>();

			if (layout != null)
			{
				string loadCode = layout.GetStandardMethodSource("Load");
				if (!string.IsNullOrWhiteSpace(loadCode.Trim()))
				{
					sb.AppendLine();
					// The start and end marker lines name the layout, so the copied block can be
					// told apart in the generated code.
					sb.AppendLine($"//+ Code inherited form layout {layout.DynamicLayout.GetName(FormDesignerPart.Model)} start");
					sb.AppendLine(loadCode);
					sb.AppendLine($"//- Code inherited form layout {layout.DynamicLayout.GetName(FormDesignerPart.Model)} end");
				}
			}
		}
		#region GridControl implementation

		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
		}

		internal override void AppendItemUIUpdateAfterSelectionUpdate(StringBuilder sb)
		{
			// Emits styling only when the root form uses the default generator value. Any other
			// generator or a missing layout leaves sb unchanged.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
				return;

			LayoutContentNode layout = GetChildByType<LayoutContentNode>();
			if (layout == null)
				return;

			IEnumerable<string> classes = layout.GetFreeStyleGridItemRootClasses();
			// Opens a conditional on the generated ItemSelected variable, which picks between the
			// two class assignments below.
			sb.AppendLine($"If &{GetVariableNameFromId("ItemSelected")}");
			// While the item is selected the root control keeps the layout's own classes plus
			// LanviRa_SelectableItem and LanviRa_SelectedItem, joined with a space;
			// for classes "a" this emits StyleClass:a + !" " +
			// StyleClass:LanviRa_SelectableItem + !" " +
			// StyleClass:LanviRa_SelectedItem.
			sb.AppendLine($"{layout.GetFreeStyleGridItemRootControlName()}.Class = {string.Join(" + !\" \" + ", classes.Append("LanviRa_SelectableItem").Append("LanviRa_SelectedItem").Select(c => $"StyleClass:{c}"))}");
			sb.AppendLine("Else");
			// The unselected branch drops only LanviRa_SelectedItem, so both branches must
			// list the same base classes or deselecting would lose styling.
			sb.AppendLine($"{layout.GetFreeStyleGridItemRootControlName()}.Class = {string.Join(" + !\" \" + ", classes.Append("LanviRa_SelectableItem").Select(c => $"StyleClass:{c}"))}");
			sb.AppendLine("EndIf");
		}

		#endregion

		/// <summary>
		/// Runtime column selection produces no concrete web form for this node.
		/// </summary>
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Runtime column selection also produces no abstract web form.
		/// </summary>
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20894;
		}
	}
}
