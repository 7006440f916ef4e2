/*
 * Binds one slot of a selection summary to a field of the parent grid, resolving the field by
 * matching GridFieldName against the grid's items through GetRelatedGridField. The property editor
 * offers the grid's items as choices. The caption, the abstract grid web form output and the
 * dynamic layout transformation all go through that same lookup. When the parent summary renders
 * as a dynamic layout, LayoutSlotName picks a variable node of the layout definition, and that
 * slot is pointed either at the grid item's selection summary variable or, when no grid item
 * matches, at a generated EmptyVariable whose type follows the slot's preferences.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.FrameworkClasses.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.Output, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// Example: a matched grid item with InternalName "CustomerId", under a dynamic
				// layout with slot "Slot1", gives "SelectionSummary_CustomerId (Slot1)".
				IGridItem relatedGridItem = GetRelatedGridField();

				// When nothing matches, the slot suffix is added even if LayoutSlotName is empty,
				// giving a trailing " ()".
				if (relatedGridItem == null)
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";

				// The slot suffix appears only in dynamic layout mode and only when a slot name is
				// set.
				bool isDynamicLayout = GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
				if (isDynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
					return "SelectionSummary_" + relatedGridItem.InternalName + " (" + LayoutSlotName + ")";

				return "SelectionSummary_" + relatedGridItem.InternalName;
			}
		}

		[BaseDesignerNodeValuesResolver, NodePropertyDefinition]
		public string GridFieldName
		{
			get
			{
				return GetPropertyValue<String>("GridFieldName");
			}
			set
			{
				SetPropertyValue("GridFieldName", value);
			}
		}

		[NodePropertyDefinition,
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		DefaultValue("")]
		public string LayoutSlotName
		{
			get
			{
				return this.GetPropertyValue<String>("LayoutSlotName");
			}
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}


		/// <summary>
		/// Each choice uses a form that GetRelatedGridField accepts: attribute items by attribute
		/// name, variables by InternalName and SDT variables by Field. As a result, a picked value
		/// resolves back to its item, and grid items of any other kind are not offered.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if ((propertyName == "GridFieldName"))
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				foreach (IGridItem gridItem in grid.GridItems)
				{
					if (gridItem is IGridAttributeNode)
					{
						string attName = ((IGridAttributeNode)gridItem).Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem(attName, attName);
					}
					else if (gridItem is IGridVariableNode)
					{
						yield return new ValuesItem(((IGridVariableNode)gridItem).InternalName, ((IGridVariableNode)gridItem).InternalName);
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
			// Only LayoutSlotName is conditional; it is shown just when the parent summary renders
			// as a dynamic layout.
			return (propertyName != "LayoutSlotName") || this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			SelectionSummaryFieldNode thisNode = this;
			// A matched grid field brings its own selection summary variable, so no empty variable
			// is produced; outside dynamic layout nothing is produced either.
			if (thisNode.IsRelatedToGridField())
			{
				yield break;
			}
			else if (thisNode.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				// Finds the slot among the layout definition's UI element children by InternalName
				// equal to LayoutSlotName; an unknown slot yields no variable.
				LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)thisNode.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(thisNode.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement
					.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(n => n.InternalName == thisNode.LayoutSlotName).FirstOrDefault<BaseDesignerNode>();
				if (layoutVariable == null)
					yield break;
				// The preferences are tested in this order, so a description preference wins over
				// image and domain; if none is set, no variable is yielded.
				if (layoutVariable.PreferDescriptionAttribute)
					yield return new FormVariable(new Variable(varPart) { Type = eDBType.VARCHAR }, "EmptyVariable");
				else if (layoutVariable.PreferImageAttribute)
					yield return new FormVariable(new Variable(varPart) { Type = eDBType.BITMAP }, "EmptyVariable");
				else if (layoutVariable.PreferAttributesBasedOnDomain != null)
				{
					Domain domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(thisNode.FormDesignerPart.Model) as Domain;
					yield return new FormVariable(new Variable(varPart) { DomainBasedOn = domain }, "EmptyVariable");
				}

				yield break;
			}
		}



		/// <summary>
		/// Outputs the code of an Abstract Grid Web Form.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem relatedGridItem = GetRelatedGridField();
			if (relatedGridItem != null)
			{
				Dictionary<string, object> properties = relatedGridItem.GetPropertiesForGridControl();
				// Overrides the item's own ColumnClass with the responsive classes built from its
				// four size flags, joined by spaces, and copies Visible into ColVisible.
				properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, relatedGridItem.ShowInExtraSmall, relatedGridItem.ShowInSmall, relatedGridItem.ShowInMedium, relatedGridItem.ShowInLarge).ToArray());
				properties["ColVisible"] = relatedGridItem.Visible;

				// Emits one grid variable bound to the item's selection summary variable; nothing
				// is appended when no grid item matches.
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(relatedGridItem.SelectionSummaryVariableName, relatedGridItem.Theme.ToString(), relatedGridItem.Description, properties: properties));
			}
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlNodeList controlNodes = null;
			// Without a slot name there is no target in the layout, so the XML is left untouched.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutNode.Children.Where(n => n.InternalName == LayoutSlotName).FirstOrDefault<BaseDesignerNode>();
				// The layout variable's XPath expression selects every control that renders this
				// slot.
				controlNodes = xml.SelectNodes(layoutVariable.VariableXpathSearchExpression);
			}
			else
				return;

			foreach (XmlNode controlNode in controlNodes)
			{
				IGridItem relatedGridItem = GetRelatedGridField();
				// The caption attribute is created when missing so both branches below can assign
				// it.
				if (controlNode.Attributes["labelCaption"] == null)
				{
					XmlAttribute captionAtt = xml.OwnerDocument.CreateAttribute("labelCaption");
					controlNode.Attributes.Append(captionAtt);
				}

				// Unmatched slots show the node's EmptyVariable with a blank caption; matched ones
				// show the summary variable captioned with the item's description. Both end
				// read-only.
				if (relatedGridItem == null)
				{
					controlNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
					controlNode.Attributes["labelCaption"].Value = string.Empty;
				}
				else
				{
					controlNode.Attributes["attribute"].Value = "&" + relatedGridItem.SelectionSummaryVariableName;
					controlNode.Attributes["labelCaption"].Value = relatedGridItem.Description;
				}
				WebLayoutHelper.SetProperty(controlNode, "readonly", true.ToString());
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Only the XML layout path is handled, so every call here throws
			// NotSupportedException.
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Map keys are the layout variable's "Variable" name prefixed with "&". Dictionary.Add
			// throws ArgumentException if another node has already mapped the same slot.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem relatedGridItem = GetRelatedGridField();
				LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutNode.Children.Where(n => n.InternalName == LayoutSlotName).FirstOrDefault<BaseDesignerNode>();

				if (relatedGridItem != null)
				{
					// Variable is to be used, let's specify the name.
					variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"), "&" + relatedGridItem.SelectionSummaryVariableName);
				}
				else
				{
					// Grid Attribute not found, we'll need to empty the dynamic layout node
					if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
						variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
				}
			}			
		}
		
		public override int GetHelpPageId()
		{
			return 21513;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		internal IGridItem GetRelatedGridField()
		{
			// Searches variables by InternalName, then SDT variables by InternalName or Field,
			// then attributes by InternalName or attribute name. The first match wins, so a name
			// shared by a variable and an attribute resolves to the variable. Null means no item
			// matched.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			foreach (IGridVariableNode var in grid.GridVariables)
			{
				if (var.InternalName == this.GridFieldName)
				{
					return var;
				}
			}
			foreach (IGridSDTVariableNode sdtVar in grid.GridSDTVariables)
			{
				if (sdtVar.InternalName == this.GridFieldName || sdtVar.Field == this.GridFieldName)
				{
					return sdtVar;
				}
			}
			foreach (IGridAttributeNode att in grid.GridAttributes)
			{
				if (att.InternalName == this.GridFieldName || att.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
				{
					return att;
				}
			}
			return null;
		}
	}
}
