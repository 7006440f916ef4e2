/*
 * Links one slot of a parent selection summary to a field of the enclosing grid, matched by the
 * text in GridFieldName. GetRelatedGridField resolves that text against the grid's variables, SDT
 * variables and attributes, and most other members branch on whether it finds a match. With a
 * match, the field's selection summary variable is used: emitted as a grid control by
 * AppendAbstractGridWebForm, or wired into a dynamic layout slot by ApplyTransformation and
 * AddControlsToTransformationMap. Without a match in dynamic layout mode, GetVariables supplies a
 * hidden EmptyVariable typed after the slot, and the layout points at it instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;

using LanviRa.Resources;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each instance declares a hidden variable with id EmptyVariable, whose name pattern includes
	/// the node's InternalName, so every node gets its own placeholder.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.HiddenVariable, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// For example, field Price under a DynamicLayout summary with slot S1 gives
		/// "SelectionSummary_Price (S1)". An unresolved field shows the not-set message plus the
		/// slot name in parentheses, even when the slot name is empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem gridField = GetRelatedGridField();
				if (gridField != null)
				{
					if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout &&
						!string.IsNullOrEmpty(LayoutSlotName))
						return "SelectionSummary_" + gridField.InternalName + " (" + LayoutSlotName + ")";
					else
						return "SelectionSummary_" + gridField.InternalName;
				}
				return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
			}
		}

		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Offers GridFieldName choices from the parent grid's items, in grid order: attributes by
		/// model name, variables by internal name and SDT variables by field name. Other item kinds
		/// are skipped, and other property names yield nothing. These are the same keys
		/// GetRelatedGridField matches on.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem gridField in GetParent<BaseGridNode>().GridItems)
				{
					if (gridField is IGridAttributeNode)
					{
						string name = (gridField as IGridAttributeNode).Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem(name, name);
					}
					else if (gridField is IGridVariableNode)
					{
						yield return new ValuesItem(gridField.InternalName, gridField.InternalName);
					}
					else if (gridField is IGridSDTVariableNode)
					{
						IGridSDTVariableNode sdtVariableNode = gridField as IGridSDTVariableNode;
						yield return new ValuesItem(sdtVariableNode.Field, sdtVariableNode.Field);
					}
				}
			}
		}

		/// <summary>
		/// LayoutSlotName is hidden unless the parent summary renders as a dynamic layout; every
		/// other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "LayoutSlotName" &&
				GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				return false;

			return true;
		}

		/// <summary>
		/// Yields at most one variable, and only when no grid field resolves, the parent uses
		/// dynamic layout and the slot is a LayoutDefinitionVariableNode. If the slot sets none of
		/// the three preferences, nothing is yielded.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (IsRelatedToGridField())
				yield break;

			var summaryNode = GetParent<SelectionSummaryNode>();
			if (summaryNode.GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				yield break;

			// Resolves the parent's DynamicLayout reference to its object, takes that object's
			// designer root, finds its first LayoutDefinitionUIElementsNode, then the first child
			// whose InternalName equals LayoutSlotName.
			var dynLayoutNode = summaryNode.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
			if (dynLayoutNode == null)
				yield break;

			// The preferences are checked in order, so description (character) wins over image
			// (blob), which wins over a domain.
			if (((LayoutDefinitionVariableNode)dynLayoutNode).PreferDescriptionAttribute)
			{
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.CHARACTER }, "EmptyVariable");
			}
			else
			if (((LayoutDefinitionVariableNode)dynLayoutNode).PreferImageAttribute)
			{
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.BLOB }, "EmptyVariable");
			}
			else
			if (((LayoutDefinitionVariableNode)dynLayoutNode).PreferAttributesBasedOnDomain != null)
			{
				var variable = new Variable(varPart);
				variable.DomainBasedOn = ((LayoutDefinitionVariableNode)dynLayoutNode).PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
				yield return new FormVariable(variable, "EmptyVariable");
			}
		}

		/// <summary>
		/// Searches grid variables by InternalName, then SDT variables by InternalName or Field,
		/// then attributes by InternalName or attribute name. The first match wins, so a name found
		/// in an earlier collection hides later ones. Returns null when nothing matches, including
		/// when GridFieldName is empty and no item has an empty name.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			foreach (IGridVariableNode variableNode in grid.GridVariables)
			{
				if (variableNode.InternalName == GridFieldName)
				{
					return variableNode;
				}
			}
			foreach (IGridSDTVariableNode variableNode in grid.GridSDTVariables)
			{
				if (variableNode.InternalName == GridFieldName ||
					variableNode.Field == GridFieldName)
				{
					return variableNode;
				}
			}
			foreach (IGridAttributeNode attributeNode in grid.GridAttributes)
			{
				if (attributeNode.InternalName == GridFieldName ||
					attributeNode.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName)
				{
					return attributeNode;
				}
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		/// <summary>
		/// Appends one grid control for the field's selection summary variable. It reuses the
		/// field's grid control properties but overrides column classes and visibility, and appends
		/// nothing when the field is unresolved.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridField = GetRelatedGridField();
			if (gridField != null)
			{
				Dictionary<string, object> properties = gridField.GetPropertiesForGridControl();
				// The responsive classes come from the field's per-size show flags and are joined
				// by single spaces.
				properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false,
					gridField.ShowInExtraSmall,
					gridField.ShowInSmall,
					gridField.ShowInMedium,
					gridField.ShowInLarge).ToArray());
				properties["ColVisible"] = gridField.Visible;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridField.SelectionSummaryVariableName,
					gridField.Theme.ToString(),
					gridField.Description,
					null,
					properties));
			}
		}

		/// <summary>
		/// For each XML node matched by the slot's XPath, points its attribute at the summary
		/// variable or at EmptyVariable, sets the caption and marks the node readonly. It does
		/// nothing when LayoutSlotName is empty.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode defaultNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
				if (defaultNode == null)
					return;

				// Expects the slot named by LayoutSlotName to exist in layoutNode and be a
				// LayoutDefinitionVariableNode; a missing slot or another node type leaves
				// defaultNode null and nothing is transformed.
				var nodes = xml.SelectNodes(defaultNode.VariableXpathSearchExpression).GetEnumerator();
				while (nodes.MoveNext())
				{
					XmlNode node = (XmlNode)nodes.Current;
					var gridField = GetRelatedGridField();
					// The caption attribute is created when missing, so the assignments below
					// always find it.
					if (node.Attributes["labelCaption"] == null)
					{
						var labelCaptionProp = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(labelCaptionProp);
					}
					if (gridField != null)
					{
						node.Attributes["attribute"].Value = "&" + gridField.SelectionSummaryVariableName;
						node.Attributes["labelCaption"].Value = gridField.Description;
					}
					else
					{
						// The placeholder shows no caption, since there is no grid field to
						// describe.
						node.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
						node.Attributes["labelCaption"].Value = string.Empty;
					}
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// HTML forms are not handled; calling this always throws.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Registers one rename from the slot's own Variable to either the summary variable or
		/// EmptyVariable. Dictionary.Add throws on a duplicate key, so a slot's variable can be
		/// mapped only once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				var gridField = GetRelatedGridField();
				LayoutDefinitionVariableNode defaultNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
				if (defaultNode == null)
					return;
				if (gridField != null)
				{
					variableNameMap.Add("&" + defaultNode.GetVariableNameFromId("Variable"),
						"&" + gridField.SelectionSummaryVariableName);
				}
				else
				if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + defaultNode.GetVariableNameFromId("Variable"),
						"&" + GetVariableNameFromId("EmptyVariable"));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
