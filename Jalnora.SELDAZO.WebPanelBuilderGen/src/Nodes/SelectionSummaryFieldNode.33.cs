/*
 * Ties one selection-summary entry to a field of the enclosing grid, chosen by GridFieldName, and
 * renders it either as a grid column or into a named slot of a dynamic layout. GetRelatedGridField
 * resolves that field, and nearly every other member branches on whether it found one. When no
 * field resolves and the parent summary uses a dynamic layout, GetVariables declares a typed
 * placeholder variable. ApplyTransformation and AddControlsToTransformationMap then point the
 * layout slot at that placeholder instead of a field's summary variable. LayoutSlotName selects
 * the layout element and is shown only in dynamic-layout mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Text;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// VariableDef declares the placeholder with id "EmptyVariable", named per node from its
	/// internal name. GetVariables gives it a type, and the transformations reach it through
	/// GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false
								 , CaptionProperties = new string[] 
								 {
									"GridFieldName"
								 }
								)]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.Internal, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		// With no resolved field, the caption shows a not-set message plus the slot name. The slot
		// suffix is added only in dynamic-layout mode with a non-empty slot, e.g. field CustomerId
		// in slot Title gives "SelectionSummary_CustomerId (Title)".
		public override string InternalCaption
		{
			get
			{
				IGridItem field = GetRelatedGridField();
				if (field == null)
					return LanviRa.Resources.Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";

				if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					if (!String.IsNullOrEmpty(LayoutSlotName))
						return "SelectionSummary_" + field.InternalName + " (" + LayoutSlotName + ")";
				}
				return "SelectionSummary_" + field.InternalName;
			}
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeValuesResolverAttribute]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		[NodePropertyDefinitionAttribute]
		[System.ComponentModel.DefaultValue("")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		// Offers the parent grid's items as choices for GridFieldName: attributes by attribute
		// name, variables by internal name and SDT variables by field. These are names
		// GetRelatedGridField also matches. Other item kinds are skipped, and any other property
		// name yields nothing.
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				BaseGridNode parentGrid = GetParent<BaseGridNode>();
				foreach (IGridItem variable in parentGrid.GridItems)
				{
					if (variable is IGridAttributeNode)
					{
						string attributeName = ((IGridAttributeNode)variable).Attribute.GetName(this.FormDesignerPart.Model);
						yield return (new ValuesItem(attributeName, attributeName));
					}
					else if (variable is IGridVariableNode)
					{
						yield return (new ValuesItem(variable.InternalName, variable.InternalName));
					}
					else if (variable is IGridSDTVariableNode)
					{
						yield return (new ValuesItem(((IGridSDTVariableNode)variable).Field, ((IGridSDTVariableNode)variable).Field));
					}
				}
			}
		}

		// LayoutSlotName only matters when the parent summary renders through a dynamic layout, so
		// it is hidden otherwise; all other properties stay visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "LayoutSlotName")
				return GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			return true;
		}

		// Runs only for an unresolved field in dynamic-layout mode. It looks up the slot's element
		// in the dynamic layout object's designer part and types the placeholder from that
		// element's preference: long text for a description, bitmap for an image, otherwise the
		// preferred domain. The checks run in that order, so the first preference set wins; with
		// none set, no variable is declared.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (!IsRelatedToGridField() && GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				var layoutDefNode = (LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (layoutDefNode.PreferDescriptionAttribute)
				{
					Variable summaryDummyVariable = new Variable(varPart);
					summaryDummyVariable.Type = eDBType.LONGVARCHAR;
					yield return (new FormVariable(summaryDummyVariable, "EmptyVariable"));
				}
				else if (layoutDefNode.PreferImageAttribute)
				{
					Variable summaryDummyVariable = new Variable(varPart);
					summaryDummyVariable.Type = eDBType.BITMAP;
					yield return (new FormVariable(summaryDummyVariable, "EmptyVariable"));
				}
				else if (layoutDefNode.PreferAttributesBasedOnDomain != null)
				{
					Variable summaryDummyVariable = new Variable(varPart);
					summaryDummyVariable.DomainBasedOn = layoutDefNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
					yield return (new FormVariable(summaryDummyVariable, "EmptyVariable"));
				}
			}
		}

		// Searches grid variables by internal name, then SDT variables by internal name or field,
		// then attributes by internal name or attribute name. The first match wins, so a variable
		// shadows an attribute of the same name. Returns null when nothing matches.
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode parentGrid = GetParent<BaseGridNode>();
			foreach (IGridVariableNode variable in parentGrid.GridVariables)
			{
				if (variable.InternalName == GridFieldName)
					return variable;
			}
			foreach (IGridSDTVariableNode variable in parentGrid.GridSDTVariables)
			{
				if ((variable.InternalName == GridFieldName) || (variable.Field == GridFieldName))
					return variable;
			}
			foreach (IGridAttributeNode variable in parentGrid.GridAttributes)
			{
				if ((variable.InternalName == GridFieldName) || (variable.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName))
					return variable;
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}
		
		// Writes a grid column for the field's selection-summary variable. Its responsive classes
		// come from the field's per-size visibility flags, and its visibility from the field's
		// Visible flag. An unresolved field writes nothing.
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem field = GetRelatedGridField();
			if (field != null)
			{
				Dictionary<string, object> dict = field.GetPropertiesForGridControl();

				dict["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, field.ShowInExtraSmall, field.ShowInSmall, field.ShowInMedium, field.ShowInLarge).ToArray());
				dict["ColVisible"] = field.Visible;
				
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(field.SelectionSummaryVariableName, field.Theme.ToString(), field.Description, (ControlInfo)null, dict));
			}
		}

		// For each XML node matched by the slot element's XPath expression, sets "attribute" to
		// the field's summary variable with the field's description as label. Without a field, it
		// uses the placeholder variable and an empty label. An empty slot name leaves the XML
		// untouched.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (String.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode propertyLayoutNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			foreach (XmlNode xmlMetaData in xml.SelectNodes(propertyLayoutNode.VariableXpathSearchExpression))
			{
				IGridItem field = GetRelatedGridField();
				// labelCaption may be absent from the layout markup, so it is created before
				// either branch assigns its value.
				if (xmlMetaData.Attributes["labelCaption"] == null)
				{
					XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
					xmlMetaData.Attributes.Append(labelCaption);
				}

				if (field != null)
				{
					xmlMetaData.Attributes["attribute"].Value = "&" + field.SelectionSummaryVariableName;
					xmlMetaData.Attributes["labelCaption"].Value = field.Description;
				}
				else
				{
					xmlMetaData.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
					xmlMetaData.Attributes["labelCaption"].Value = string.Empty;
				}
				WebLayoutHelper.SetProperty(xmlMetaData, "readonly", true.ToString());
			}
		}

		// Leaves the HTML form unchanged; this node's slot is handled through the XML and the name
		// maps.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		// Renames the layout element's own "Variable" to the field's summary variable, or to the
		// placeholder in dynamic-layout mode. Dictionary.Add throws if that key is already in the
		// map.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem field = GetRelatedGridField();
				var element = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				if (field != null)
				{
					variableNameMap.Add("&" + element.GetVariableNameFromId("Variable"), "&" + field.SelectionSummaryVariableName);
				}
				else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + element.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}
		
		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
