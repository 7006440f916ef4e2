/*
 * Defines a designer node that ties one selection-summary entry to a column of its ancestor grid,
 * named by GridFieldName, and optionally to a slot of a dynamic layout, named by LayoutSlotName.
 * Most members first resolve the column through GetRelatedGridField. When a column is found,
 * generated markup and layout rewrites point at that column's selection-summary variable. When
 * none is found, they point at a placeholder variable, which GetVariables yields only in
 * dynamic-layout mode. The slot is looked up by internal name among the layout's UI element nodes,
 * and an empty or unknown slot makes the layout methods do nothing.
 */
using Artech.Architecture.UI.Framework.LocationManager;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.CoNo.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeBuilders;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// VariableDef declares the placeholder variable with id EmptyVariable, the same id
	/// GetVariables yields and the layout methods resolve through GetVariableNameFromId.
	/// </summary>
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.ExternalInvisible, "EmptyVariable_{InternalName}", true)]
	[NodeDefinition("SelectionSummaryField"
		, false
		, "LanviRa.Resources.Icons, Variable"
		, typeof(Icons)
		, InternalNameVisible = false
		, CaptionProperties = "GridFieldName"
		)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// With a linked column the caption is SelectionSummary_ plus its internal name, followed
		/// by the slot in parentheses only in dynamic-layout mode with a non-empty slot; for
		/// example, column Price and slot Main give "SelectionSummary_Price (Main)". Without a
		/// link, the not-set message is followed by the slot in parentheses.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem relatedGridField = null;

				if (null != (relatedGridField = GetRelatedGridField()))
				{
					if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
					{
						return string.Concat("SelectionSummary_", relatedGridField.InternalName, " (", LayoutSlotName, ")");
					}

					return string.Concat("SelectionSummary_", relatedGridField.InternalName);
				}

				return string.Concat(Messages.SelectionSummaryFieldNotSet, " (", LayoutSlotName, ")");
			}
		}
		/// <summary>
		/// Key of the linked grid column; the choices come from GetValues, and GetRelatedGridField
		/// matches the key back against internal names, SDT fields or attribute names.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeValuesResolver]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		/// <summary>
		/// Internal name of a slot in the dynamic layout definition; when it is empty,
		/// ApplyTransformation and AddControlsToTransformationMap skip the node.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(""), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Offers the parent grid's columns in grid order: attributes by attribute name, plain
		/// variables by internal name and SDT variables by field, each a form GetRelatedGridField
		/// can match. Other property names and other item kinds yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();

				foreach (var item in gridNode.GridItems)
				{
					if (item is IGridAttributeNode)
					{
						string value = (string)(item as IGridAttributeNode).Attribute.GetName(FormDesignerPart.Model);
						yield return new ValuesItem(value, value);
					}
					else if (item is IGridVariableNode)
						yield return new ValuesItem(item.InternalName, item.InternalName);
					else if (item is IGridSDTVariableNode)
						yield return new ValuesItem((item as IGridSDTVariableNode).Field, (item as IGridSDTVariableNode).Field);
				}
					
			}
		}


		/// <summary>
		/// LayoutSlotName only matters when the parent summary renders through a dynamic layout, so
		/// it is hidden otherwise; all other properties stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "LayoutSlotName")
			{
				return (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);			
			}
			return true;
		}

		/// <summary>
		/// Yields at most one placeholder variable, and only for an unlinked node in dynamic-layout
		/// mode. Its type follows the slot's first preference that holds: description gives
		/// VARCHAR, image gives BITMAP, and a domain makes it based on that domain. No slot or no
		/// preference yields nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (IsRelatedToGridField())
				yield break;

			// The slot is read from the dynamic layout object's own designer part: its root node,
			// then that root's UI elements child, then the child whose internal name equals
			// LayoutSlotName.
			if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				//Empty Variables
				LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)((BaseDesignerNode)
					GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement
					).GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				if (node != null)
				{
					if (node.PreferDescriptionAttribute)
					{
						Variable emptyVariableFromGrid = new Variable(varPart);
						emptyVariableFromGrid.Type = eDBType.VARCHAR;
						yield return new FormVariable(emptyVariableFromGrid, "EmptyVariable");
					}
					else if (node.PreferImageAttribute)
					{
						Variable emptyVariable = new Variable(varPart);
						emptyVariable.Type = eDBType.BITMAP;
						yield return new FormVariable(emptyVariable, "EmptyVariable");
					}
					else if (node.PreferAttributesBasedOnDomain != null)
					{
						Variable emptyVariableFromMap = new Variable(varPart);
						emptyVariableFromMap.DomainBasedOn = node.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
						yield return new FormVariable(emptyVariableFromMap, "EmptyVariable");
					}
				}
			}

		}

		/// <summary>
		/// Searches grid variables by internal name, then SDT variables by internal name or field,
		/// then attributes by internal name or attribute name, and the first match wins; null means
		/// no column matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			foreach(IGridVariableNode gridVarNode in gridNode.GridVariables)
			{
				if(gridVarNode.InternalName == this.GridFieldName)
					return gridVarNode;
			}
			foreach(IGridSDTVariableNode gridVarNode in gridNode.GridSDTVariables)
			{
				if(gridVarNode.InternalName == this.GridFieldName || gridVarNode.Field == this.GridFieldName)
					return gridVarNode;
			}
			foreach (IGridAttributeNode gridAttributeNode in gridNode.GridAttributes)
			{
				if (gridAttributeNode.InternalName == GridFieldName || gridAttributeNode.Attribute.GetName(FormDesignerPart.Model) == GridFieldName)
					return gridAttributeNode;
			}
			return null;
		}
		internal bool IsRelatedToGridField()
		{
			return null != GetRelatedGridField();
		}

		/// <summary>
		/// Reuses the linked column's grid-control properties, but sets ColumnClass to its per-size
		/// responsive classes joined by spaces and ColVisible to its Visible flag. An unlinked node
		/// appends nothing.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem node;

			if (null != (node = GetRelatedGridField()))
			{
				Dictionary<string, object> properties = node.GetPropertiesForGridControl();

				properties["ColumnClass"] = string.Join(" ", new List<string>(WebLayoutHelper.GetResponsiveColumnClasses(false, false, node.ShowInExtraSmall, node.ShowInSmall, node.ShowInMedium, node.ShowInLarge)).ToArray());
				properties["ColVisible"] = node.Visible;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(node.SelectionSummaryVariableName, node.Theme.ToString(), node.Description, null, properties));
			}
		}


		/// <summary>
		/// Each XML node matched by the slot's XPath is pointed at the linked column's
		/// selection-summary variable, labelled with the column's description. When the node is
		/// unlinked, it points at the placeholder variable with an empty label. Every rewritten
		/// node is set read-only.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode lfvNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				if (lfvNode == null)
					return;

				foreach (XmlNode node in xml.SelectNodes(lfvNode.VariableXpathSearchExpression))
				{
					IGridItem gridItem = GetRelatedGridField();

					// The collection indexer returns null for a missing attribute, so labelCaption
					// is created first to make the assignments below possible.
					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute newAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");

						node.Attributes.Append(newAttribute);
					}

					if (null != gridItem)
					{
						// Prefixing & turns the variable name into a variable reference in the
						// attribute value.
						node.Attributes["attribute"].Value = string.Concat("&", gridItem.SelectionSummaryVariableName);
						node.Attributes["labelCaption"].Value = gridItem.Description;
					}
					else
					{
						node.Attributes["attribute"].Value = string.Concat("&", GetVariableNameFromId("EmptyVariable"));
						node.Attributes["labelCaption"].Value = string.Empty;
					}

					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the slot's own variable, written with &amp;, to the linked column's
		/// selection-summary variable, or to the placeholder variable when the node is unlinked in
		/// dynamic-layout mode. Dictionary.Add throws if that slot variable is already mapped, for
		/// example by a second field node using the same slot.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem gridItem = GetRelatedGridField();

				LayoutDefinitionVariableNode lfvNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				if (lfvNode == null)
					return;

				if (gridItem != null)
				{
					variableNameMap.Add(string.Concat("&", lfvNode.GetVariableNameFromId("Variable")), string.Concat("&", gridItem.SelectionSummaryVariableName));
				}
				else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add(string.Concat("&", lfvNode.GetVariableNameFromId("Variable")), string.Concat("&", GetVariableNameFromId("EmptyVariable")));
				}
			}
		}

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21513;
        }
    }
}
