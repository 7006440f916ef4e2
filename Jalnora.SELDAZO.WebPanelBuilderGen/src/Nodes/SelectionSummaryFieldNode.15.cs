/*
 * Represents one field of a selection summary. It binds to a column of the enclosing grid by name
 * and either writes that column as a read-only variable into the abstract web form or fills a slot
 * of a dynamic layout. GetRelatedGridField resolves GridFieldName against the parent grid, and the
 * caption, variable, form and layout members all build on its result. When no column matches and
 * the parent summary renders as a dynamic layout, GetVariables supplies an "EmptyVariable" typed
 * from the layout slot. ApplyTransformation and AddControlsToTransformationMap then point that
 * slot at the empty variable instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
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
    /// Declares the "EmptyVariable" id that GetVariables yields and that ApplyTransformation and
    /// AddControlsToTransformationMap resolve through GetVariableNameFromId.
    /// </summary>
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.ImplicityGenerateOnFormNeeded, "EmptyVariable_{InternalName}", true)]
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// Shows the slot name only in DynamicLayout mode with a non-empty slot; for grid field
		/// "CustomerName" and slot "Slot1" the caption is "SelectionSummary_CustomerName (Slot1)".
		/// An unresolved field appends the slot in every mode, even when it is empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem gridField = GetRelatedGridField();
				if (gridField == null)
				{
					return string.Concat(Messages.SelectionSummaryFieldNotSet, " (", LayoutSlotName, ")");
				}
				else
				{
					return (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName) ? string.Concat("SelectionSummary_", gridField.InternalName, " (", LayoutSlotName, ")") : string.Concat("SelectionSummary_", gridField.InternalName));
				}
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver()]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[System.ComponentModel.DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Offers the same names GetRelatedGridField accepts: the attribute name for attribute
		/// columns, the internal name for variables and the field for SDT variables. Grid items of
		/// any other kind are skipped, and any other property yields nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem item in GetParent<BaseGridNode>().GridItems)
				{
					if (item is IGridAttributeNode)
					{
						string value = (item as IGridAttributeNode).Attribute.GetName(FormDesignerPart.Model);
						yield return new ValuesItem(value, value);
					}
					else if (item is IGridVariableNode)
					{
						yield return new ValuesItem(item.InternalName, item.InternalName);
					}
					else
					{
						var sdtVariable = item as IGridSDTVariableNode;
						if (sdtVariable != null)
						{
							yield return new ValuesItem(sdtVariable.Field, sdtVariable.Field);
						}
					}
				}
			}
		}

		/// <summary>
		/// Hides LayoutSlotName unless the parent summary renders as a dynamic layout; every other
		/// property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName != "LayoutSlotName" || GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Only an unresolved field in DynamicLayout mode needs a placeholder variable, because
			// a resolved field uses the grid item's own summary variable.
			if (!IsRelatedToGridField() && GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				var selectionSummary = GetParent<SelectionSummaryNode>();
				FormDesignerPart layoutPart = selectionSummary.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>();
				LayoutDefinitionUIElementsNode uiElements = layoutPart.RootElement.GetChildByType<LayoutDefinitionUIElementsNode>();
				// Finds the layout element whose internal name equals LayoutSlotName among the UI
				// elements of the layout object's form.
				LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);

				// The slot's preferences are checked in order: description, then image, then
				// domain. The first that holds sets the variable's type, and if none holds nothing
				// is yielded.
				if (uiElement.PreferDescriptionAttribute)
				{
					Variable variable = new Variable(varPart);
					variable.Type = eDBType.VARCHAR;
					yield return new FormVariable(variable, "EmptyVariable");
				}
				else if (uiElement.PreferImageAttribute)
				{
					Variable variable = new Variable(varPart);
					variable.Type = eDBType.BITMAP;
					yield return new FormVariable(variable, "EmptyVariable");
				}
				else if (uiElement.PreferAttributesBasedOnDomain != null)
				{
					Variable variable = new Variable(varPart);
					variable.DomainBasedOn = uiElement.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
					yield return new FormVariable(variable, "EmptyVariable");
				}
			}
		}

		/// <summary>
		/// Searches variables by internal name, then SDT variables by internal name or field, then
		/// attributes by internal name or attribute name. The first match wins, so a name shared by
		/// a variable and an attribute resolves to the variable. Each call rescans the grid, and it
		/// returns null when nothing matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			var gridNode = GetParent<BaseGridNode>();

			foreach (IGridVariableNode gridVariable in gridNode.GridVariables)
			{
				if (gridVariable.InternalName == GridFieldName)
				{
					return gridVariable;
				}
			}

			foreach (IGridSDTVariableNode gridSDTVariable in gridNode.GridSDTVariables)
			{
				if (gridSDTVariable.InternalName == GridFieldName || gridSDTVariable.Field == GridFieldName)
				{
					return gridSDTVariable;
				}
			}

			foreach (IGridAttributeNode gridAttribute in gridNode.GridAttributes)
			{
				if (gridAttribute.InternalName == GridFieldName || gridAttribute.Attribute.GetName(FormDesignerPart.Model) == GridFieldName)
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

		/// <summary>
		/// Writes a column only for a resolved field. Its responsive column classes come from the
		/// ShowIn flags and its visibility from Visible; an unresolved field adds nothing to the
		/// builder.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			var gridItem = GetRelatedGridField();
			if (gridItem != null)
			{
				Dictionary<string, object> propertyValues = gridItem.GetPropertiesForGridControl();
				propertyValues["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridItem.ShowInExtraSmall, gridItem.ShowInSmall, gridItem.ShowInMedium, gridItem.ShowInLarge).ToArray());
				propertyValues["ColVisible"] = gridItem.Visible;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, gridItem.Theme.ToString(), gridItem.Description, null, propertyValues));
			}
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Without a slot name the layout XML is left untouched.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
				// Every node matched by the slot's XPath expression is rewired to this field.
				foreach (XmlNode xmlNode in xml.SelectNodes(uiElement.VariableXpathSearchExpression))
				{
					var gridItem = GetRelatedGridField();
					// Creates labelCaption when absent so the assignments below have an attribute
					// to write to.
					if (xmlNode.Attributes["labelCaption"] == null)
					{
						var attr = xml.OwnerDocument.CreateAttribute("labelCaption");
						xmlNode.Attributes.Append(attr);
					}

					if (gridItem != null)
					{
						// The "&" prefix makes the attribute refer to a variable by name.
						xmlNode.Attributes["attribute"].Value = "&" + gridItem.SelectionSummaryVariableName;
						xmlNode.Attributes["labelCaption"].Value = gridItem.Description;
					}
					else
					{
						// Falls back to the generated empty variable with a blank caption.
						xmlNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
						xmlNode.Attributes["labelCaption"].Value = string.Empty;
					}
					// Marks every rewired node read-only, whether or not the field resolved.
					WebLayoutHelper.SetProperty(xmlNode, "readonly", true.ToString());
				}
			}
		}

		/// <summary>
		/// The HTML form needs no changes for this node.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the slot's own variable to the field's summary variable, or to the empty variable
		/// in DynamicLayout mode. Dictionary.Add throws when the key already exists, so each slot
		/// variable can be mapped once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem item = GetRelatedGridField();
				LayoutDefinitionVariableNode uiElement = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
				if (item != null)
				{
					variableNameMap.Add("&" + uiElement.GetVariableNameFromId("Variable"), "&" + item.SelectionSummaryVariableName);
				}
				else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + uiElement.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
