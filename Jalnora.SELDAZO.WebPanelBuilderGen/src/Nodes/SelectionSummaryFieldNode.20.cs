/*
 * Binds one selection-summary entry to a field of the enclosing grid, or stands in with a
 * placeholder variable when no grid field matches GridFieldName. GetRelatedGridField resolves that
 * binding, and the caption, the variable generation, the web form output and the layout
 * transformation all depend on its result. When the parent SelectionSummaryNode renders through a
 * dynamic layout, LayoutSlotName picks a variable slot in that layout. The node then rewrites the
 * slot's XML and maps the slot's variable either to the field's selection summary variable or to
 * its own EmptyVariable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable",typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.Private, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode , INodeIsVisibleProperty, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				IGridItem gridField = this.GetRelatedGridField();
				// An unbound node still shows its slot, e.g. the not-set message followed by "
				// (SlotA)".
				if (gridField == null)
				{
					return Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
				}
				// The slot suffix is added only for dynamic layout rendering with a non-empty
				// slot, e.g. field CustomerName in SlotA gives "SelectionSummary_CustomerName
				// (SlotA)".
				if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(this.LayoutSlotName))
				{
					return "SelectionSummary_" + gridField.InternalName + " (" + this.LayoutSlotName + ")";
				}
				return "SelectionSummary_" + gridField.InternalName;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		public string GridFieldName
		{
			get { return base.GetPropertyValue<string>("GridFieldName"); }
			set { base.SetPropertyValue("GridFieldName", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue("")]
		public string LayoutSlotName
		{
			get { return base.GetPropertyValue<string>("LayoutSlotName"); }
			set { base.SetPropertyValue("LayoutSlotName", value); }
		}

		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// The offered values use the same name forms that GetRelatedGridField matches: the
			// attribute name for attributes, the internal name for variables and Field for SDT
			// variables. Other grid item kinds, and any other property name, yield nothing.
			if (string.Equals(propertyName, "GridFieldName"))
			{
				BaseGridNode gridParent = this.GetParent<BaseGridNode>();
				foreach (IGridItem gridItem in gridParent.GridItems)
				{
					if (gridItem is IGridAttributeNode)
					{
						string attributeName = (string)(gridItem as IGridAttributeNode).Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem((object)attributeName, attributeName);
					}
					else if (gridItem is IGridVariableNode)
					{
						yield return new ValuesItem((object)gridItem.InternalName, (string)gridItem.InternalName);
					}
					else if (gridItem is IGridSDTVariableNode)
					{
						yield return new ValuesItem((object)(gridItem as IGridSDTVariableNode).Field, (String)((gridItem as IGridSDTVariableNode).Field));
					}
				}
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// LayoutSlotName is hidden unless the parent renders through a dynamic layout; every
			// other property stays visible.
			return !string.Equals(propertyName, "LayoutSlotName") || this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			SelectionSummaryFieldNode node = this;
			// A bound node needs no variable of its own, because the output uses the grid field's
			// SelectionSummaryVariableName instead.
			if (node.IsRelatedToGridField())
			{
				yield break;
			}
			if (node.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				// Looks up the slot by LayoutSlotName among the UI element children of the dynamic
				// layout object's designer root.
				Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode layoutVariable = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)((BaseDesignerNode)node.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(node.FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement).GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => string.Equals(n.InternalName, this.LayoutSlotName));
				if (layoutVariable != null)
				{
					// The slot preferences are checked in this order: description gives VARCHAR,
					// image gives BITMAP, otherwise the preferred domain is used. When none is
					// set, no variable is produced.
					if (layoutVariable.PreferDescriptionAttribute)
					{
						Variable variable = new Variable(varPart);
						variable.Type = eDBType.VARCHAR;
						yield return new FormVariable(variable, "EmptyVariable");
					}
					else if (layoutVariable.PreferImageAttribute)
					{
						Variable variable2 = new Variable(varPart);
						variable2.Type = eDBType.BITMAP;
						yield return new FormVariable(variable2, "EmptyVariable");
					}
					else if (layoutVariable.PreferAttributesBasedOnDomain != null)
					{
						Variable variable2 = new Variable(varPart);
						Domain domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(node.FormDesignerPart.Model) as Domain;
						variable2.DomainBasedOn = domain;
						yield return new FormVariable(variable2, "EmptyVariable");
					}
				}
			}
		}

		internal IGridItem GetRelatedGridField()
		{
			// The first match wins, searching variables, then SDT variables, then attributes.
			// Variables match only on InternalName, while SDT variables also match on Field and
			// attributes also match on their attribute name.
			BaseGridNode gridParent = this.GetParent<BaseGridNode>();
			foreach (IGridVariableNode variable in gridParent.GridVariables)
			{
				if (string.Equals(variable.InternalName, this.GridFieldName))
				{
					return variable;
				}
			}
			foreach (IGridSDTVariableNode variable in gridParent.GridSDTVariables)
			{
				if (string.Equals(variable.InternalName, this.GridFieldName) ||
					string.Equals(variable.Field, this.GridFieldName))
				{
					return variable;
				}
			}
			foreach (IGridAttributeNode gridAttributeNode in gridParent.GridAttributes)
			{
				if (string.Equals(gridAttributeNode.InternalName, this.GridFieldName) ||
					string.Equals(gridAttributeNode.Attribute.GetName(this.FormDesignerPart.Model), this.GridFieldName))
				{
					return gridAttributeNode;
				}
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return this.GetRelatedGridField() != null;
		}

		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			Dictionary<string, object> fieldProperties;
			IGridItem gridField = this.GetRelatedGridField();
			if (gridField == null)
			{
				return;
			}
			// ColumnClass and ColVisible overwrite whatever the field's own grid properties held
			// for those keys.
			fieldProperties = gridField.GetPropertiesForGridControl();
			fieldProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false,
																		gridField.ShowInExtraSmall,
																		gridField.ShowInSmall,
																		gridField.ShowInMedium,
																		gridField.ShowInLarge).ToArray());
			fieldProperties["ColVisible"] = gridField.Visible;

			// Emits one grid column bound to the field's selection summary variable, captioned
			// with its description.
			sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridField.SelectionSummaryVariableName, gridField.Theme.ToString(), gridField.Description, null, fieldProperties));
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Without a slot name the layout XML is left untouched.
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode layoutVariable = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => string.Equals(n.InternalName, this.LayoutSlotName));
				if (layoutVariable == null)
				{
					// When the slot is not found in this layout, nothing is rewritten.
					return;
				}
				XmlNodeList xmlSlots = xml.SelectNodes(layoutVariable.VariableXpathSearchExpression);
				IGridItem gridField = this.GetRelatedGridField();
				foreach (XmlNode xmlNode in xmlSlots)
				{
					// The attribute is created first so that the caption assignments below always
					// find it.
					if (xmlNode.Attributes["labelCaption"] == null)
					{
						XmlAttribute attribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						xmlNode.Attributes.Append(attribute);
					}
					if (gridField == null)
					{
						// Unbound nodes point the slot at their EmptyVariable with an empty
						// caption, which matches the variable GetVariables yields for the dynamic
						// layout case.
						xmlNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
						xmlNode.Attributes["labelCaption"].Value = string.Empty;
					}
					else
					{
						xmlNode.Attributes["attribute"].Value = "&" + gridField.SelectionSummaryVariableName;
						xmlNode.Attributes["labelCaption"].Value = gridField.Description;
					}
					// Every rewritten slot is made read-only.
					WebLayoutHelper.SetProperty(xmlNode, "readonly", true.ToString());
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Mirrors ApplyTransformation: the slot's "Variable" is renamed to whichever variable
			// the XML slot was pointed at.
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{

				IGridItem gridField = this.GetRelatedGridField();
				Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode layoutVariable = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => string.Equals(n.InternalName, this.LayoutSlotName));
				// Dictionary.Add throws if the key is already present, so each slot variable can
				// be mapped only once per map.
				if (gridField != null)
					variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"), "&" + gridField.SelectionSummaryVariableName);
				else
				{
					// The EmptyVariable mapping is added only for dynamic layout rendering, the
					// only case in which GetVariables creates that variable.
					if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
						variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
