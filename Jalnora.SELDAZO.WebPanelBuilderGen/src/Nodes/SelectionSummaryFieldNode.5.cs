/*
 * Binds one selection-summary slot to a column of the parent grid and fills a dynamic layout with
 * either that column's summary variable or a placeholder variable. GetRelatedGridField matches
 * GridFieldName against the grid's items, and most other members branch on whether it finds one.
 * GetValues supplies the choices for GridFieldName. GetVariables declares the placeholder only
 * when no grid field matches and the parent renders as DynamicLayout.
 * AddControlsToTransformationMap and ApplyTransformation point the layout slot at the chosen
 * variable, and AppendAbstractGridWebForm writes a read-only grid column for the matched field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The "EmptyVariable" id declared here is the same key that GetVariables passes to
	/// FormVariable and that GetVariableNameFromId looks up.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.PublicWebComp, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// Three captions: with no match, the not-set message plus the slot; with a match
				// and a DynamicLayout parent with a slot, for example field CustomerName and slot
				// Title, "SelectionSummary_CustomerName (Title)"; otherwise just
				// "SelectionSummary_CustomerName".
				IGridItem gridItem = GetRelatedGridField();
				if (gridItem == null)
				{
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				}
				if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
				{
					return $"SelectionSummary_{gridItem.InternalName} ({LayoutSlotName})";
				}
				return "SelectionSummary_" + gridItem.InternalName;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		public string GridFieldName
		{
			get
			{
				return GetPropertyValue<string>("GridFieldName");
			}
			set
			{
				SetPropertyValue("GridFieldName", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue("")]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}

		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// Only GridFieldName has a value list; any other property name yields an empty
			// sequence.
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem gridItem in GetParent<BaseGridNode>().GridItems)
				{
					// Each choice uses the same text as value and label: attributes by model name,
					// plain variables by InternalName, SDT variables by Field. GetRelatedGridField
					// accepts each of these forms, and grid items of other kinds are not offered.
					if (gridItem is IGridAttributeNode)
					{
						string text = ((KBObjectReference)((IGridAttributeNode)gridItem).Attribute).GetName(FormDesignerPart.Model);
						yield return new ValuesItem(text, text);
					}
					else if (gridItem is IGridVariableNode)
					{
						yield return new ValuesItem(gridItem.InternalName, gridItem.InternalName);
					}
					else if (gridItem is IGridSDTVariableNode)
					{
						yield return new ValuesItem(((IGridSDTVariableNode)gridItem).Field, ((IGridSDTVariableNode)gridItem).Field);
					}
				}
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// LayoutSlotName is shown only when the parent renders as DynamicLayout; every other
			// property stays visible.
			return propertyName != "LayoutSlotName" || GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
		}

		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			// A matched grid field already has its own summary variable, so the placeholder is
			// needed only for an unmatched field.
			if (IsRelatedToGridField())
			{
				yield break;
			}
			SelectionSummaryNode selectionSummaryNode = GetParent<SelectionSummaryNode>();
			if (selectionSummaryNode.GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				yield break;
			}
			// The slot is looked up among the UI elements of the layout object that the parent's
			// DynamicLayout reference points to.
			KBObject dynamicLayoutObject = selectionSummaryNode.DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionUIElementsNode uiElementsNode = dynamicLayoutObject.Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>();
			// FirstOrDefault returns null when no layout child has the slot name, and such a slot
			// yields no variable.
			LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode)uiElementsNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (layoutVariableNode == null)
			{
				yield break;
			}
			// The placeholder's type follows the slot's preference in this order: description
			// (VARCHAR), then image (BITMAP), then domain. If the slot sets none of these, no
			// variable is declared.
			if (layoutVariableNode.PreferDescriptionAttribute)
			{
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "EmptyVariable");
			}
			else if (layoutVariableNode.PreferImageAttribute)
			{
				Variable imageVariable = new Variable(varPart);
				imageVariable.Type = eDBType.BITMAP;
				yield return new FormVariable(imageVariable, "EmptyVariable");
			}
			else if (layoutVariableNode.PreferAttributesBasedOnDomain != null)
			{
				Variable domainVariable = new Variable(varPart);
				domainVariable.DomainBasedOn = layoutVariableNode.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
				yield return new FormVariable(domainVariable, "EmptyVariable");
			}
		}

		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode parent = GetParent<BaseGridNode>();
			// Variables are matched by InternalName first, then SDT variables by InternalName or
			// Field, then attributes by InternalName or model name. The first match wins, so a
			// name shared by a variable and an attribute resolves to the variable.
			foreach (IGridVariableNode gridVariable in parent.GridVariables)
			{
				if (gridVariable.InternalName == GridFieldName)
				{
					return gridVariable;
				}
			}
			foreach (IGridSDTVariableNode gridSDTVariable in parent.GridSDTVariables)
			{
				if (gridSDTVariable.InternalName == GridFieldName || gridSDTVariable.Field == GridFieldName)
				{
					return gridSDTVariable;
				}
			}
			foreach (IGridAttributeNode gridAttribute in parent.GridAttributes)
			{
				if (gridAttribute.InternalName == GridFieldName || ((KBObjectReference)(gridAttribute.Attribute)).GetName(FormDesignerPart.Model) == GridFieldName)
				{
					return gridAttribute;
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
			IGridItem gridItem = GetRelatedGridField();
			if (gridItem == null)
			{
				return;
			}
			Dictionary<string, object> propertiesForGridControl = gridItem.GetPropertiesForGridControl();
			// These values override the grid item's own settings: the column is always read-only,
			// its CSS classes come from the item's show-in-size flags, and its visibility comes
			// from Visible.
			propertiesForGridControl["ColReadOnly"] = true;
			propertiesForGridControl["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridItem.ShowInExtraSmall, gridItem.ShowInSmall, gridItem.ShowInMedium, gridItem.ShowInLarge).ToArray());
			propertiesForGridControl["ColVisible"] = gridItem.Visible;
			sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, gridItem.Theme.ToString(), gridItem.Description, null, propertiesForGridControl));
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Without a slot name there is nothing in the layout to rewrite.
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}
			LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)(from n in layoutNode.Children
				where n.InternalName == LayoutSlotName
				select n).FirstOrDefault();
			// Each XML element selected by the slot's XPath expression is redirected to a variable
			// and marked readonly.
			foreach (XmlNode xmlNode in xml.SelectNodes(layoutDefinitionVariableNode.VariableXpathSearchExpression))
			{
				IGridItem gridItem = GetRelatedGridField();
				// An empty labelCaption attribute is added first so that both branches below can
				// simply assign its Value.
				if (xmlNode.Attributes["labelCaption"] == null)
				{
					XmlAttribute newAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
					xmlNode.Attributes.Append(newAttribute);
				}
				// An unmatched field points the element at the placeholder variable and clears the
				// caption; a matched field uses its summary variable and its Description as the
				// caption.
				if (gridItem == null)
				{
					xmlNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
					xmlNode.Attributes["labelCaption"].Value = string.Empty;
				}
				else
				{
					xmlNode.Attributes["attribute"].Value = "&" + gridItem.SelectionSummaryVariableName;
					xmlNode.Attributes["labelCaption"].Value = gridItem.Description;
				}
				WebLayoutHelper.SetProperty(xmlNode, "readonly", bool.TrueString);
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// HTML forms are not handled by this node; callers get NotSupportedException.
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Only slotted nodes take part in the name map.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem relatedGridField = GetRelatedGridField();
				LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode)(from n in layoutNode.Children
					where n.InternalName == LayoutSlotName
					select n).FirstOrDefault();
				if (relatedGridField != null)
				{
					// The layout's own "Variable" id is renamed to the grid field's summary
					// variable. Dictionary.Add throws if that key is already in the map, and the
					// return keeps this node to a single entry.
					variableNameMap.Add("&" + layoutVariableNode.GetVariableNameFromId("Variable"), "&" + relatedGridField.SelectionSummaryVariableName);
					return;
				}
				// The placeholder mapping is added only under DynamicLayout, the same condition
				// under which GetVariables declares the placeholder.
				if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + layoutVariableNode.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
				}
			}
		}

		public override int GetHelpPageId()
		{
			// Returns a fixed help page id for this node kind.
			return 21513;
		}
	}
}
