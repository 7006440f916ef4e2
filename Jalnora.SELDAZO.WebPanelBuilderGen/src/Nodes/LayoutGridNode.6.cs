/*
 * Defines a designer node for a grid whose form, fields and actions come from its
 * LayoutContentNode child rather than from its own columns. Most overrides either forward to that
 * child or switch off base-grid features by returning false, null, empty strings or empty
 * collections. The variable, attribute, SDT variable and in-grid action lists are built from the
 * child's slot nodes, and each slot is matched by name against the child's layout definition UI
 * elements. The code-generation members append GeneXus-style source lines to a StringBuilder that
 * the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The caption comes from InternalName, which InternalCaption below mirrors, and the node
	/// manages its own set of children.
	/// </summary>
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	internal class LayoutGridNode : BaseGridNode
	{

		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Returns false, so no standard actions subroutine is generated, and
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

		public override string InternalCaption
		{
			get
			{
				// An InternalName that is null or empty falls back to the base caption; otherwise
				// the name itself is the caption.
				return String.IsNullOrEmpty(InternalName) ?
				base.InternalCaption :
				InternalName;
			}
		}

		public override ActionsNode IWebFormActionsContainer
		{
			get
			{
				// Actions are read from the ActionsNode child instead of being held by the grid
				// itself.
				return GetChildByType<ActionsNode>();
			}
		}

		public override IContentPageProperties GetContentPageProperties()
		{
			return GetChildByType<LayoutContentNode>();
		}

		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The abstract web form is produced entirely by the content child; with no such child,
			// generation stops with a WebPanelDesignerException that names this grid's caption.
			LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
			if (contentNode != null)
				return contentNode.GetGridAbstractWebForm(webFormPart, orders, conditions, maxRows);
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));
		}

		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// Returns an empty string, because this grid produces its form only through
			// GetGridAbstractWebForm.
			return String.Empty;
		}

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// The summary copies the content child's dynamic layout and gets one field per
			// variable slot that has a slot name; slots with a null or empty LayoutSlotName are
			// skipped.
			LayoutContentNode sourceNode = GetChildByType<LayoutContentNode>();
			var summaryNode = new SelectionSummaryNode(this, FormDesignerPart);
			// For a grid named Grid1 the candidate is Grid1_SelectionSummary, and
			// SetNewInternalName then settles the final name.
			summaryNode.CandidateInternalName = (InternalName + "_SelectionSummary");
			FormDesignerPart.SetNewInternalName(summaryNode);
			summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			summaryNode.DynamicLayout = sourceNode.DynamicLayout;

			#region Generate child controls
			foreach (var lv in sourceNode.GetChildrenByType<LayoutVariableNode>().Where(lv => !String.IsNullOrEmpty(lv.LayoutSlotName)))
			{
				var newSlot = new SelectionSummaryFieldNode(summaryNode, FormDesignerPart)
				{
					GridFieldName = lv.InternalName,
					LayoutSlotName = lv.LayoutSlotName
				};

				summaryNode.Children.Add(newSlot);
			}
			#endregion

			return summaryNode;
		}


		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				var result = new BaseCollection<IGridVariableNode>();
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
				if (contentNode != null)
				{
					// Slots are matched to UI elements by comparing the element's InternalName
					// with the slot's LayoutSlotName.
					var uiElementsNode = contentNode.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode variableSlot in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (variableSlot.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// A match is cast to LayoutDefinitionVariableNode, so a matching
							// element of another type throws InvalidCastException.
							LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == variableSlot.LayoutSlotName);
							// A slot with no matching element is kept; a slot whose element exists
							// is kept only when UseInGridNavigation is set.
							if (uiElement == null || uiElement.UseInGridNavigation)
								result.Add(variableSlot);
						}
					}
					// Every Variable under any AttributesNode child is added as well, with no
					// navigation filter.
					foreach (VariableNode variable in contentNode.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<VariableNode>(".//Variable")))
					{
						result.Add(variable);
					}
				}
				return result;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				var result = new BaseCollection<IGridAttributeNode>();
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
				if (contentNode != null)
				{
					var uiElementsNode = contentNode.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode variableSlot in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (variableSlot.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							// Uses the same rule as GridVariables, but for slots whose source is
							// Attribute.
							LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == variableSlot.LayoutSlotName);
							if (uiElement == null || uiElement.UseInGridNavigation)
								result.Add(variableSlot);
						}
					}
					foreach (var attribute in contentNode.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<AttributeNode>(".//Attribute")))
					{
						result.Add(attribute);
					}
				}
				return result;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> result = new BaseCollection<IInitialize>();
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
				if (contentNode != null)
				{
					var uiElementsNode = contentNode.GetLayoutDefinitionUIElements();

					// In-grid actions use a stricter rule than variables: an action slot is added
					// only when a matching element exists and has UseAsInGridAction set.
					foreach (DynamicLayoutActionNode variableSlot in contentNode.GetChildrenByType<DynamicLayoutActionNode>())
					{
						LayoutDefinitionActionNode uiElement = (LayoutDefinitionActionNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == variableSlot.LayoutSlotName);
						if (uiElement != null && uiElement.UseAsInGridAction)
							result.Add(variableSlot);
					}
				}
				return result;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				var result = new BaseCollection<IGridSDTVariableNode>();
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
				if (contentNode != null)
				{
					var uiElementsNode = contentNode.GetLayoutDefinitionUIElements();
					foreach (LayoutVariableNode variableSlot in contentNode.GetChildrenByType<LayoutVariableNode>())
					{
						if (variableSlot.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == variableSlot.LayoutSlotName);
							// Unlike the variable and attribute lists, an SDT slot with no
							// matching element is left out.
							if (uiElement != null && uiElement.UseInGridNavigation)
								result.Add(variableSlot);
						}
					}
					foreach (SDTVariableNode variable in contentNode.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<SDTVariableNode>(".//SDTVariable")))
					{
						result.Add(variable);
					}
				}
				return result;
			}
		}

		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb) { }

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never need a grid key.
				if (IsNestedGrid)
					return false;
				LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
				// Otherwise a key is needed when any Action under the content child has Confirm
				// set to Conditional, or when new row selection is generated.
				return contentNode.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any() || ShouldGenerateNewRowSelection();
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

		public override ClassType Theme
		{
			get
			{
				// The getter always returns null, and the setter discards any value it is given.
				return null;
			}
			set
			{
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();
			if (layoutContent != null)
			{
				// The content child's Load source is copied into the grid's Load code between
				// start and end marker comments that name the layout.
				string layoutLoadCode = layoutContent.GetStandardMethodSource("Load");
				// The text is trimmed first, so source that holds only whitespace adds nothing,
				// not even the blank line.
				if (!String.IsNullOrEmpty(layoutLoadCode.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(layoutLoadCode);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
		}

		internal override void AppendItemUIUpdateAfterSelectionUpdate(StringBuilder sb)
		{
			WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
			// The selection class update is written only for the NEWFORM web form generator.
			if (webForm.WebFormGenerator != WebFormGenerators_Enum.NEWFORM)
				return;

			LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();
			if (layoutContent != null)
			{
				IEnumerable<string> items = layoutContent.GetFreeStyleGridItemRootClasses();
				// The If condition tests the variable whose name is found from the id
				// ItemSelected.
				sb.AppendLine(string.Format("If &{0}", GetVariableNameFromId("ItemSelected")));
				// This builds one concatenation of the item's own classes plus the selectable and
				// selected classes. With items ["a"] it gives: StyleClass:a + !" " +
				// StyleClass:LanviRa_SelectableItem + !" " +
				// StyleClass:LanviRa_SelectedItem
				sb.AppendLine(string.Format("{0}.Class = {1}", layoutContent.GetFreeStyleGridItemRootControlName(), string.Join(" + !\" \" + ", items.Append("LanviRa_SelectableItem").Append("LanviRa_SelectedItem").Select(c => "StyleClass:" + c))));
				sb.AppendLine("Else");
				// The Else branch drops the selected class, so items ["a"] give: StyleClass:a + !"
				// " + StyleClass:LanviRa_SelectableItem
				sb.AppendLine(string.Format("{0}.Class = {1}", layoutContent.GetFreeStyleGridItemRootControlName(), string.Join(" + !\" \" + ", items.Append("LanviRa_SelectableItem").Select(c => "StyleClass:" + c))));
				sb.AppendLine("EndIf");
			}
		}


		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// This grid has no runtime column selection form, so both variants return an empty
			// string.
			return String.Empty;
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}

		public override int GetHelpPageId()
		{
			return 20894;
		}
	}
}
