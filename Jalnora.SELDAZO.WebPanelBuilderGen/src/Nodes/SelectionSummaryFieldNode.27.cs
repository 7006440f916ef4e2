/*
 * Binds one entry of a selection summary to a column of the enclosing grid, with the column chosen
 * by GridFieldName. GetRelatedGridField resolves that name against the grid's variables, SDT
 * variables and attributes, and most other members branch on whether it found a match. When the
 * parent SelectionSummaryNode renders through a dynamic layout, the node attaches to the layout
 * slot named by LayoutSlotName. There it rewrites the layout XML and the variable name map to
 * point at the field's selection summary variable, or at the hidden EmptyVariable placeholder when
 * no field matches. AppendAbstractGridWebForm instead writes the matched field as a simple grid
 * variable into a StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Interop.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares the hidden EmptyVariable placeholder, named per node from its InternalName.
    /// GetVariables gives it a type, and the transformation methods bind a slot to it when
    /// GridFieldName matches no grid column.
    /// </summary>
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.Hidden, "EmptyVariable_{InternalName}", true)]
	[NodeDefinitionAttribute("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {

		/// <summary>
		/// Takes one of three forms. With no matching field it is the not-set message plus the slot
		/// name. In dynamic layout mode with a slot, field CustomerName and slot Slot1 give
		/// "SelectionSummary_CustomerName (Slot1)". Otherwise it is just
		/// "SelectionSummary_CustomerName".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem gridField = this.GetRelatedGridField();
				if (gridField == null)
					return string.Format("{0} ({1})", Messages.SelectionSummaryFieldNotSet, this.LayoutSlotName);
				if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(this.LayoutSlotName))
					return "SelectionSummary_" + gridField.InternalName +" ("+ this.LayoutSlotName+")";
				return "SelectionSummary_" + gridField.InternalName;
			}
		}
		
		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Supplies the choices for GridFieldName: the model name for attribute columns,
		/// InternalName for variable columns and Field for SDT variable columns. Other grid item
		/// kinds are skipped, and other property names yield nothing. These are the same strings
		/// GetRelatedGridField matches back.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "GridFieldName":
					foreach (IGridItem gridItem in this.GetParent<BaseGridNode>().GridItems)
					{
						if (gridItem is IGridAttributeNode)
						{
							string desc = ((IGridAttributeNode)gridItem).Attribute.GetName(this.FormDesignerPart.Model);
							yield return new ValuesItem(desc, desc);
						}
						else if (gridItem is IGridVariableNode)
						{
							yield return new ValuesItem(gridItem.InternalName, gridItem.InternalName);
						}
						else if (gridItem is IGridSDTVariableNode)
						{
							IGridSDTVariableNode gridSdtVariable = (IGridSDTVariableNode)gridItem;
							yield return new ValuesItem(gridSdtVariable.Field, gridSdtVariable.Field);
						}
					}
					break;
			}
		}


		/// <summary>
		/// LayoutSlotName is shown only when the parent summary renders through a dynamic layout;
		/// every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LayoutSlotName":
					return (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
				default:
					return true;
			}
		}

		/// <summary>
		/// Yields a typed placeholder only for an unmatched node in dynamic layout mode. It finds
		/// the slot by walking from the parent's DynamicLayout object to its FormDesignerPart, then
		/// to the UI elements node whose child InternalName equals LayoutSlotName. The slot's
		/// preferences are checked in order: description gives VARCHAR, then image gives IMAGE,
		/// then a preferred domain. If the slot is missing or states no preference, nothing is
		/// yielded.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (!IsRelatedToGridField() && this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				LayoutDefinitionVariableNode layoutNode = (LayoutDefinitionVariableNode)this.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (layoutNode != null)
				{
					if (layoutNode.PreferDescriptionAttribute)
					{
						Variable varAttribute = new Variable(varPart);
						varAttribute.Type = eDBType.VARCHAR;
						yield return new FormVariable(varAttribute, "EmptyVariable");
					}
					else if (layoutNode.PreferImageAttribute)
					{
						Variable varAttribute = new Variable(varPart);
						varAttribute.Type = eDBType.IMAGE;
						yield return new FormVariable(varAttribute, "EmptyVariable");
					}
					else if (layoutNode.PreferAttributesBasedOnDomain != null)
					{
						Variable varAttribute = new Variable(varPart);
						varAttribute.DomainBasedOn = layoutNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
						yield return new FormVariable(varAttribute, "EmptyVariable");
					}
				}
			}
		}

		/// <summary>
		/// Searches variables by InternalName first, then SDT variables by InternalName or Field,
		/// then attributes by InternalName or model name. The first match wins, so a variable whose
		/// name equals an attribute's name shadows that attribute. Returns null when nothing
		/// matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			foreach (IGridVariableNode gridVariable in grid.GridVariables)
			{

				if (gridVariable.InternalName == this.GridFieldName)
				{
					return gridVariable;
				}
			}
			foreach (IGridSDTVariableNode gridSDTVariable in grid.GridSDTVariables)
			{

				if (gridSDTVariable.InternalName == this.GridFieldName || gridSDTVariable.Field == this.GridFieldName)
				{
					return gridSDTVariable;
				}
			}
			foreach (IGridAttributeNode gridAttribute in grid.GridAttributes)
			{
				if (gridAttribute.InternalName == this.GridFieldName || gridAttribute.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName )
				{
					return gridAttribute;
				}
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
            return this.GetRelatedGridField() != null;
		}


		/// <summary>
		/// Writes nothing for an unmatched node. Otherwise it starts from the field's grid control
		/// properties and forces ColVisible to the field's Visible flag. ColumnClass becomes the
		/// space-joined responsive classes built from the ShowIn flags.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridField = this.GetRelatedGridField();
            if (gridField != null)
            {
                Dictionary<string, object> propertiesForGridControl = gridField.GetPropertiesForGridControl();
                propertiesForGridControl["ColVisible"] = gridField.Visible;
                propertiesForGridControl["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridField.ShowInExtraSmall, gridField.ShowInSmall, gridField.ShowInMedium, gridField.ShowInLarge).ToArray());
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridField.SelectionSummaryVariableName, gridField.Theme.ToString(), gridField.Description, null, propertiesForGridControl));
            }
		}


		/// <summary>
		/// Does nothing without a slot name. For each XML node the slot's XPath selects, it points
		/// the attribute at the summary variable or the placeholder, sets the caption from the
		/// field or empties it, and marks the node readonly.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem gridField = this.GetRelatedGridField();
				LayoutDefinitionVariableNode layoutVarNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				XmlNodeList variables = xml.SelectNodes(layoutVarNode.VariableXpathSearchExpression);
				foreach (XmlNode variable in variables)
				{
					if (variable.Attributes["labelCaption"] != null)
					{
						if (gridField != null)
						{
							variable.Attributes["labelCaption"].Value = gridField.Description;
						}
					}
					else
					{
						// The attribute is created even when no field matched, so the unmatched
						// branch below can clear its value without a null check.
						XmlAttribute labelCaptionAtt = xml.OwnerDocument.CreateAttribute("labelCaption");
						variable.Attributes.Append(labelCaptionAtt);

						if (gridField != null)
						{
							labelCaptionAtt.Value = gridField.Description;
						}
					}
					if (gridField != null)
					{
						variable.Attributes["attribute"].Value = "&" + gridField.SelectionSummaryVariableName;
					}
					else
					{
						variable.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
						variable.Attributes["labelCaption"].Value = string.Empty;
					}

					WebLayoutHelper.SetProperty(variable, "readonly", true.ToString());
				}
			}
		}
		/// <summary>
		/// Leaves the HTML form unchanged; only the XML form is rewritten.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the slot's own variable, prefixed with "&amp;", to the summary variable or, in
		/// dynamic layout mode only, to the placeholder. Dictionary.Add throws ArgumentException if
		/// another node already mapped the same slot variable.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem gridField = this.GetRelatedGridField();
				LayoutDefinitionVariableNode layoutVarNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (gridField != null)
				{
					variableNameMap.Add("&" + layoutVarNode.GetVariableNameFromId("Variable"), "&" + gridField.SelectionSummaryVariableName);
				}
				else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + layoutVarNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}
		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
