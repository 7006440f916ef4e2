/*
 * Binds one slot of a selection summary to a column of the enclosing grid: the GridFieldName
 * property is matched against the grid's variables, SDT variables and attributes.
 * GetRelatedGridField drives the rest, deciding the caption, whether a placeholder variable is
 * needed and what gets emitted. When the parent SelectionSummaryNode renders as a dynamic layout,
 * GetVariables types a placeholder for an unmatched slot. ApplyTransformation and
 * AddControlsToTransformationMap then point the slot's XML nodes and variable map at either the
 * grid item's summary variable or that placeholder. AppendAbstractGridWebForm writes a grid column
 * for a matched item into the web form text.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.ApiObjects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using LanviRa.Resources;
using System;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The EmptyVariable declared here is the placeholder that GetVariables types and that the
	/// transformation methods reference by id when no grid column matches; its name is built from
	/// the node's internal name.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible=false, CaptionProperties="GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.Shared, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// With no matching grid item the caption is the not-set message plus the slot.
				// Otherwise it is the prefix plus the item name, with the slot appended only in
				// dynamic layout mode. For example, item CustomerName in slot Left gives
				// "SelectionSummary_CustomerName (Left)".
				const string PREFIX = "SelectionSummary_";
				IGridItem gridItem = GetRelatedGridField();
				if (gridItem == null)
				{
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				}
				string caption = PREFIX + gridItem.InternalName;
				if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
				{
					caption += " (" + LayoutSlotName + ")";
				}
				return caption;
			}
		}

		//// -------------------------- Properties section ----------------------------

		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition()]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		//// -------------------------- Property section ----------------------------

		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// Only GridFieldName has a value list; any other property yields nothing. Attributes
			// are offered by attribute name, variables by internal name and SDT variables by
			// field, which are the names GetRelatedGridField accepts. Grid items of any other kind
			// are skipped.
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem gridItem in GetParent<BaseGridNode>().GridItems)
				{
					if (gridItem is IGridAttributeNode)
					{
						string name = (gridItem as IGridAttributeNode).Attribute.GetName(FormDesignerPart.Model);
						yield return new ValuesItem(name, name);
					}
					else if (gridItem is IGridVariableNode)
					{
						yield return new ValuesItem(gridItem.InternalName, gridItem.InternalName);
					}
					else if (gridItem is IGridSDTVariableNode)
					{
						yield return new ValuesItem((gridItem as IGridSDTVariableNode).Field, (string)(gridItem as IGridSDTVariableNode).Field);
					}
				}
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// LayoutSlotName is shown only in dynamic layout mode; every other property is always
			// visible.
			return propertyName != "LayoutSlotName" || GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
		}

		#region IVariablesGenerator
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A placeholder is only needed when no grid column matches and the summary renders
			// through the dynamic layout. The slot is looked up by name among the layout
			// definition's UI elements, and an unknown slot yields no variable.
			if (!IsRelatedToGridField() && GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().
					RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (layoutVar == null)
				{
					yield break;
				}
				// The slot's preferences are checked in this order: description gives a VARCHAR,
				// image gives a BITMAP, and a preferred domain gives a variable based on that
				// domain. If none is set, no variable is produced.
				if (layoutVar.PreferDescriptionAttribute)
				{
					Variable vartext = new Variable(varPart);
					vartext.Type = eDBType.VARCHAR;
					yield return new FormVariable(vartext, "EmptyVariable");
				}
				else if (layoutVar.PreferImageAttribute)
				{
					Variable varimage = new Variable(varPart);
					varimage.Type = eDBType.BITMAP;
					yield return new FormVariable(varimage, "EmptyVariable");
				}
				else if (layoutVar.PreferAttributesBasedOnDomain != null)
				{
					Variable vardomain = new Variable(varPart);
					vardomain.DomainBasedOn = layoutVar.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
					yield return new FormVariable(vardomain, "EmptyVariable");
				}
			}
		}

//// -------------------------- Methods for this Node section ----------------------------

		/// <summary>
		/// Get the grid item (variable, sd type variable or attribute) whose name matches the GridFieldName property.
		/// </summary>
		/// <returns>The related grid item, or null if there is none.</returns>
		internal IGridItem GetRelatedGridField()
		{
			// Matching stops at the first hit: variables by internal name, then SDT variables by
			// internal name or field, then attributes by internal name or attribute name. A
			// variable therefore wins over an attribute with the same name.
			BaseGridNode sdtGrid = GetParent<BaseGridNode>();
			foreach (IGridVariableNode gridVariableNode in sdtGrid.GridVariables)
			{
				if (gridVariableNode.InternalName == this.GridFieldName)
				{
					return gridVariableNode as IGridItem;
				}
			}
			foreach (IGridSDTVariableNode gridSDTVariableNode in sdtGrid.GridSDTVariables)
			{
				if (gridSDTVariableNode.InternalName == this.GridFieldName || gridSDTVariableNode.Field == this.GridFieldName)
				{
					return gridSDTVariableNode;
				}
			}
			foreach (IGridAttributeNode gridAttributeNode in sdtGrid.GridAttributes)
			{
				if (gridAttributeNode.InternalName == this.GridFieldName || gridAttributeNode.Attribute.GetName(FormDesignerPart.Model) == this.GridFieldName)
				{
					return gridAttributeNode;
				}
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem item = GetRelatedGridField();
			if (item != null)
			{
				// An unmatched node writes nothing. The item's control properties are used as
				// given, except that the column class is replaced by the space-joined responsive
				// classes built from its per-size visibility flags, and ColVisible is taken from
				// the item.
				Dictionary<string, object> ctrlProps = item.GetPropertiesForGridControl();
				ctrlProps["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, item.ShowInExtraSmall, item.ShowInSmall, item.ShowInMedium, item.ShowInLarge).ToArray());
				ctrlProps["ColVisible"] = item.Visible;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, item.Theme.ToString(), item.Description, null, ctrlProps));
			}
		}
		#endregion
		#region INodeApplyTransformation for Dynamic Form Layout
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// An empty slot name leaves the XML untouched. Otherwise the slot's XPath expression
			// selects every node to rewrite.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode mainVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				IEnumerator iter = xml.SelectNodes(mainVariableNode.VariableXpathSearchExpression).GetEnumerator();
				IGridItem item = GetRelatedGridField();
				while (iter.MoveNext())
				{
					XmlNode node = (XmlNode)iter.Current;
					// The labelCaption attribute is created when absent so that both branches
					// below can assign it.
					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute attrLC = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(attrLC);
					}
					// The "&" prefix makes the attribute a variable reference. A matched item
					// shows its summary variable with its description as label, while an unmatched
					// one shows the placeholder with an empty label.
					if (item != null)
					{
						node.Attributes["attribute"].Value = "&" + item.SelectionSummaryVariableName;
						node.Attributes["labelCaption"].Value = item.Description;
					}
					else
					{
						node.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
						node.Attributes["labelCaption"].Value = string.Empty;
					}
					// Each rewritten node is made read-only.
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}
			}
		}

		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// This node supports no HTML form transformation and always throws.
			throw new NotSupportedException();
		}
		#endregion
		#region INodeAddControlsToTransformationMap for Dynamic Form Layout
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem item = GetRelatedGridField();
				LayoutDefinitionVariableNode mainVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (item != null)
				{
					// Maps the layout's own variable for this slot to the summary variable.
					// Dictionary.Add throws if that key is already present.
					variableNameMap.Add("&" + mainVariableNode.GetVariableNameFromId("Variable"), "&" + item.SelectionSummaryVariableName);
				}
				else
				{
					// For an unmatched item the placeholder is mapped only in dynamic layout mode;
					// in any other mode nothing is added.
					if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
					{
						variableNameMap.Add("&" + mainVariableNode.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
					}
				}
			}
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
