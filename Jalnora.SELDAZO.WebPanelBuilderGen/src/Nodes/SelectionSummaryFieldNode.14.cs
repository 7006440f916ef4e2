/*
 * Represents one field of a selection summary in the designer and ties it to a column of the
 * enclosing grid through GridFieldName. GetRelatedGridField resolves that name, and most other
 * members branch on whether it found a grid item. When the parent SelectionSummaryNode renders as
 * a dynamic layout, LayoutSlotName picks a child of the layout definition. ApplyTransformation and
 * AddControlsToTransformationMap then point that slot at the grid item's selection-summary
 * variable, or at this node's own empty variable, which GetVariables supplies only when no grid
 * field matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Common.Properties;

using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.WebPanelBuilderGen.Export;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Genexus.Common.Nodes;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef attribute declares the "EmptyVariable" id that GetVariables,
	/// ApplyTransformation and AddControlsToTransformationMap resolve through
	/// GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.Node, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// For a grid field named CustomerName, a dynamic-layout parent and slot Slot1, the caption
		/// is "SelectionSummary_CustomerName (Slot1)". An unresolved field shows the not-set
		/// message with the slot in parentheses, even when the slot is empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem gridField = GetRelatedGridField();
				if (gridField == null)
				{
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				}
				else
				{
					if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
					{
						return "SelectionSummary_" + gridField.InternalName + " (" + LayoutSlotName + ")";
					}
					else
					{
						return "SelectionSummary_" + gridField.InternalName;
					}
				}
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Offers the candidate names in grid order: attributes by attribute name, plain variables
		/// by internal name, SDT variables by field. These are forms that GetRelatedGridField
		/// accepts. Other item types are skipped, and any other property name yields nothing.
		/// </summary>
		public System.Collections.Generic.IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				foreach (IGridItem item in grid.GridItems)
				{
					if (item is IGridAttributeNode)
					{
						string attributeName = (item as IGridAttributeNode).Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem(attributeName, attributeName);
					}
					else if (item is IGridVariableNode)
					{
						yield return new ValuesItem(item.InternalName, item.InternalName);
					}
					else if (item is IGridSDTVariableNode)
					{
						yield return new ValuesItem((item as IGridSDTVariableNode).Field, (item as IGridSDTVariableNode).Field);
					}
				}
			}
		}

		/// <summary>
		/// Hides only LayoutSlotName, and only when the parent summary does not render as a dynamic
		/// layout. Every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "LayoutSlotName" && (GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A grid field that resolves supplies its own selection-summary variable, so the empty
		/// variable is generated only for an unmatched slot. Its type follows the slot's first
		/// preference that is set: description gives VARCHAR, image gives BITMAP, and otherwise the
		/// preferred domain is used. With no preference set, nothing is yielded.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.IsRelatedToGridField())
			{
				yield break;
			}

			if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				// Opens the dynamic layout object's designer root and finds the layout slot whose
				// InternalName equals LayoutSlotName.
				LayoutDefinitionVariableNode sliceVariable = (LayoutDefinitionVariableNode)(((BaseDesignerNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName));
				if (sliceVariable != null)
				{
					if (sliceVariable.PreferDescriptionAttribute)
					{
						Variable var = new Variable(varPart);
						var.Type = eDBType.VARCHAR;
						yield return new FormVariable(var, "EmptyVariable");
					}
					else if (sliceVariable.PreferImageAttribute)
					{
						Variable var = new Variable(varPart);
						var.Type = eDBType.BITMAP;
						yield return new FormVariable(var, "EmptyVariable");
					}
					else if (sliceVariable.PreferAttributesBasedOnDomain != null)
					{
						Variable var = new Variable(varPart);
						Domain domain = sliceVariable.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
						var.DomainBasedOn = domain;
						yield return new FormVariable(var, "EmptyVariable");
					}
				}
			}
		}

		/// <summary>
		/// Checks grid variables by internal name, then SDT variables by internal name or field,
		/// then attributes by internal name or attribute name. The first match wins, so a variable
		/// whose name equals an attribute's name hides that attribute.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode grid = null;
			grid = GetParent<BaseGridNode>();
			foreach (IGridVariableNode variable in grid.GridVariables)
			{
				if (variable.InternalName == GridFieldName)
				{
					return variable;
				}
			}
			foreach (IGridSDTVariableNode variable in grid.GridSDTVariables)
			{
				if (variable.InternalName == GridFieldName || variable.Field == GridFieldName)
				{
					return variable;
				}
			}
			foreach (IGridAttributeNode attribute in grid.GridAttributes)
			{
				if (attribute.InternalName == GridFieldName || attribute.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName)
				{
					return attribute;
				}
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		/// <summary>
		/// Emits one grid column bound to the item's selection-summary variable, using its theme
		/// and description. An unresolved field appends nothing.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridItem = GetRelatedGridField();

			if (gridItem != null)
			{
				Dictionary<string, object> properties = gridItem.GetPropertiesForGridControl();
				// Overrides the grid item's properties with responsive classes built from its four
				// size flags, joined by spaces, and with its own visibility.
				properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridItem.ShowInExtraSmall, gridItem.ShowInSmall, gridItem.ShowInMedium, gridItem.ShowInLarge).ToArray());
				properties["ColVisible"] = gridItem.Visible;

				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, gridItem.Theme.ToString(), gridItem.Description, null, properties));
			}
		}

		/// <summary>
		/// Does nothing when LayoutSlotName is empty or names no slot. Otherwise it rewrites each
		/// XML node that matches the slot's XPath so that it shows a value in read-only mode. For
		/// example, a grid item whose selection-summary variable is SumTotal gives attribute
		/// "&amp;SumTotal", with the item's description as the label.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName));
				if (layoutVariableNode == null)
					return;
				foreach (System.Xml.XmlNode node in xml.SelectNodes(layoutVariableNode.VariableXpathSearchExpression))
				{
					IGridItem gridItem = GetRelatedGridField();

					// A missing attribute makes the indexer return null, so labelCaption is
					// created first and the Value assignments below can run.
					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute labelCaptionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(labelCaptionAttribute);
					}

					if (gridItem != null)
					{
						node.Attributes["attribute"].Value = "&" + gridItem.SelectionSummaryVariableName;
						node.Attributes["labelCaption"].Value = gridItem.Description;
					}
					else
					{
						// With no matching grid field, the slot shows this node's empty variable
						// with a blank label.
						node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
						node.Attributes["labelCaption"].Value = string.Empty;
					}

					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}
			}

		}

		/// <summary>
		/// This node has no HTML-form transformation, so calling this always throws
		/// NotSupportedException.
		/// </summary>
		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the layout slot's own "Variable" name to the same replacement that
		/// ApplyTransformation writes. Unlike that method, it adds the empty-variable mapping only
		/// under a dynamic-layout parent. Dictionary.Add throws if another node has already mapped
		/// the same slot variable.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem gridItem = GetRelatedGridField();
				LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName));
				if (layoutVariableNode == null)
					return;
				if (gridItem != null)
				{
					variableNameMap.Add("&" + layoutVariableNode.GetVariableNameFromId("Variable"), "&" + gridItem.SelectionSummaryVariableName);
				}
				else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + layoutVariableNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}
		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
