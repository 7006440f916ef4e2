/*
 * Defines a designer node for one field of a grid's selection summary, which ties a grid column
 * chosen by GridFieldName to either an abstract grid web form line or a named slot of a dynamic
 * layout. GetRelatedGridField resolves that name against the parent grid, and its result drives
 * the caption, the web form output, the XML rewrite of the slot and the variable name map. When
 * nothing resolves in dynamic layout mode, the node declares and binds an "EmptyVariable" context
 * variable instead, typed from the layout slot's preferences. Which paths run depends on the
 * parent SelectionSummaryNode's GridSummaryRender setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.NodeCommands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef attribute declares the "EmptyVariable" context variable that GetVariables,
	/// ApplyTransformation and AddControlsToTransformationMap refer to by that id.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible=false, CaptionProperties="GridFieldName")]
	[VariableDef("EmptyVariable", ObjectDesigner.Generator.VariableVisibilityType_Enum.Context, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, ObjectDesigner.Interop.IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				IGridItem relatedGridField = GetRelatedGridField();
				if (relatedGridField != null)
				{
					// The slot suffix is added only in dynamic layout mode with a non-empty slot,
					// e.g. item "Price" in slot "Slot1" gives "SelectionSummary_Price (Slot1)".
					if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(this.LayoutSlotName))
					{
						return ("SelectionSummary_" + relatedGridField.InternalName + " (" + LayoutSlotName + ")");
					}
					else
					{
						return ("SelectionSummary_" + relatedGridField.InternalName);
					}
				}
				else
				{
					// When the field is unresolved, the slot name is appended in any mode, so an
					// empty slot yields empty parentheses.
					return (Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")");
				}
			}
		}

		/// <summary>
		/// Holds the name matched by GetRelatedGridField, which can be a variable's internal name,
		/// an SDT field or an attribute name; GetValues supplies the choices.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { this.SetPropertyValue("GridFieldName", value); }
		}

		/// <summary>
		/// Names a child of the dynamic layout's UI elements node; while it is empty,
		/// ApplyTransformation and AddControlsToTransformationMap change nothing.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Lists attributes by attribute name, variables by internal name and SDT variables by
		/// field, which are forms GetRelatedGridField accepts; other item kinds and other property
		/// names yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if(propertyName == "GridFieldName")
			{
				BaseGridNode grandParent = GetParent<BaseGridNode>();
				
				foreach(IGridItem gridItem in grandParent.GridItems)
				{
					if(gridItem is IGridAttributeNode)
					{
						string attName = ((IGridAttributeNode)gridItem).Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem(attName, attName);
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
		
		/// <summary>
		/// Shows LayoutSlotName only while the parent renders as a dynamic layout; every other
		/// property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "LayoutSlotName")
			{
				return this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Yields at most one variable, and only for an unresolved field in dynamic layout mode;
		/// its type follows the slot's preferences in order: description gives VARCHAR, image gives
		/// BITMAP, a domain gives a variable based on that domain, otherwise nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (!this.IsRelatedToGridField() && this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				KBObject dynamicLayout = this.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
				FormDesignerPart layoutPart = dynamicLayout.Parts.Get<FormDesignerPart>();
				// The slot is the UI element whose InternalName equals LayoutSlotName, and the
				// match is cast to a variable node; when no slot matches, nothing is yielded.
				LayoutDefinitionVariableNode variableElem = (LayoutDefinitionVariableNode) ((BaseDesignerNode)layoutPart.RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(
					n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
				if (variableElem == null)
					yield break;

				if (variableElem.PreferDescriptionAttribute)
				{
					Variable variable = new Variable(varPart);
					variable.Type = eDBType.VARCHAR;
					yield return new FormVariable(variable, "EmptyVariable");
				}
				else if (variableElem.PreferImageAttribute)
				{
					Variable variable = new Variable(varPart);
					variable.Type = eDBType.BITMAP;
					yield return new FormVariable(variable, "EmptyVariable");
				}
				else if (variableElem.PreferAttributesBasedOnDomain != null)
				{
					Variable variable = new Variable(varPart);
					variable.DomainBasedOn = variableElem.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
					yield return new FormVariable(variable, "EmptyVariable");
				}
			}
		}

		/// <summary>
		/// Searches in a fixed order: grid variables by internal name, then SDT variables by
		/// internal name or field, then attributes by internal name or attribute name. The first
		/// match wins, so a variable shadows an attribute with the same name. Returns null when
		/// none match.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			IGridItem gridItem = null;
			
			BaseGridNode grandParent = GetParent<BaseGridNode>();
			foreach (IGridVariableNode variable in grandParent.GridVariables)
			{
				if(variable.InternalName == this.GridFieldName)
				{
					gridItem = variable;
					break;
				}
			}

			if(gridItem == null)
			{
				foreach (IGridSDTVariableNode sdt in grandParent.GridSDTVariables)
				{
					if(sdt.InternalName == this.GridFieldName)
					{
						gridItem = sdt;
						break;
					}
					else if(sdt.Field == this.GridFieldName)
					{
						gridItem = sdt;
						break;
					}
				}
			}

			if(gridItem == null)
			{
				foreach (IGridAttributeNode gridAtt in grandParent.GridAttributes)
				{
					if (gridAtt.InternalName == this.GridFieldName)
					{
						gridItem = gridAtt;
						break;
					}
					else if (gridAtt.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
					{
						gridItem = gridAtt;
						break;
					}
				}
			}

			if(gridItem == null)
				return null;
			else
				return gridItem;
		}

		internal bool IsRelatedToGridField(){ return this.GetRelatedGridField() != null;}

		/// <summary>
		/// Writes one grid variable line for the item's selection summary variable and writes
		/// nothing when the field is unresolved.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem item = this.GetRelatedGridField();
			if (item != null)
			{
				Dictionary<string, object> properties = item.GetPropertiesForGridControl();

				// The column class string joins the responsive classes derived from the item's
				// four screen-size visibility flags with spaces.
				properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false ,false,
					item.ShowInExtraSmall, item.ShowInSmall,	item.ShowInMedium, item.ShowInLarge).ToArray());
				properties["ColVisible"] = item.Visible;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, item.Theme.ToString(),
					item.Description, null, properties));
			}
		}
		
		/// <summary>
		/// Nothing is rewritten while LayoutSlotName is empty. Otherwise each node matched by the
		/// slot's XPath is bound to the selection summary variable with the item's description as
		/// caption, or to EmptyVariable with an empty caption, and is then marked read-only.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionVariableNode variableElem = (LayoutDefinitionVariableNode) layoutNode.Children.FirstOrDefault(
				n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
			
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem field = GetRelatedGridField();
                foreach (XmlNode node in xml.SelectNodes(variableElem.VariableXpathSearchExpression))
				{
					if (node.Attributes["labelCaption"] == null)
					{
						// The attribute indexer returns null for a missing attribute, so
						// labelCaption is created first to let the assignments below set its
						// Value.
						XmlAttribute newAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(newAttribute);
					}

					if (field != null)
					{
						node.Attributes["attribute"].Value = "&" + field.SelectionSummaryVariableName;
						node.Attributes["labelCaption"].Value = field.Description;
					}
					else
					{
						node.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
						node.Attributes["labelCaption"].Value = string.Empty;
					}
					
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}
			}
		}

		/// <summary>
		/// This node makes no changes to the HTML form.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{			
		}

		/// <summary>
		/// Maps the slot's "Variable" name to the selection summary variable, or to EmptyVariable
		/// when the field is unresolved in dynamic layout mode. Dictionary.Add throws if the key
		/// already exists, so two fields that share a slot cannot both be added.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem relatedGridField = GetRelatedGridField();
				
				LayoutDefinitionVariableNode variableElem = (LayoutDefinitionVariableNode) layoutNode.Children.FirstOrDefault(
					n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
				
				if (relatedGridField != null)
				{
					variableNameMap.Add("&" + variableElem.GetVariableNameFromId("Variable"),
										"&" + relatedGridField.SelectionSummaryVariableName);
				}
				else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + variableElem.GetVariableNameFromId("Variable"),
										"&" + GetVariableNameFromId("EmptyVariable"));
				}
			}
		}
		
		/// <summary>
		/// Fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
        {
            return 21513;
		}
	}
}
