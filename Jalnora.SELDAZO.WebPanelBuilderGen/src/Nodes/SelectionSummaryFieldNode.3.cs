/*
 * Binds one selection-summary entry to a field of its enclosing grid, found by name, and feeds
 * that field into the generated form and layout. Most members call GetRelatedGridField, and its
 * result drives the caption, the read-only column written to the abstract web form, and the
 * rewriting of a layout slot. When the parent summary renders through a dynamic layout and no grid
 * field matches, GetVariables supplies an "EmptyVariable" helper. ApplyTransformation and
 * AddControlsToTransformationMap then point the slot at that helper variable instead of a summary
 * variable.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UI;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Tree;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDefAttribute("EmptyVariable", VariableVisibilityType_Enum.InternalOnly, "EmptyVariable_{InternalName}", true)]
	public class  SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// The slot name is appended only in dynamic-layout mode with a non-empty slot, so field
		/// "CustomerName" in slot "Title" gives "SelectionSummary_CustomerName (Title)". An
		/// unresolved field shows the not-set message followed by the slot name, which may leave
		/// empty parentheses.
		/// </summary>
		public override string InternalCaption
		{
			get 
			{										
				IGridItem field = this.GetRelatedGridField();
				if (field != null) 
				{
					if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
						return  "SelectionSummary_" + field.InternalName + " (" + LayoutSlotName + ")";
					else
						return  "SelectionSummary_" + field.InternalName;
				}
				else 
					return LanviRa.Resources.Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// The stored text is matched by GetRelatedGridField against variable internal names, SDT
		/// fields or attribute names, and the choices offered come from GetValues.
		/// </summary>
		[BaseDesignerNodeValuesResolverAttribute]
		[NodePropertyDefinitionAttribute]
		public string GridFieldName
		{
			get { return this.GetPropertyValue<string>("GridFieldName"); }
			set { this.SetPropertyValue("GridFieldName", value); }
		}

		/// <summary>
		/// An empty value means no slot is used, which makes ApplyTransformation and
		/// AddControlsToTransformationMap do nothing; visibility is decided by IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[DefaultValueAttribute("")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public string LayoutSlotName
		{
			get { return this.GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Items are offered in the same form GetRelatedGridField compares against: attribute items
		/// by attribute name, variable items by internal name and SDT items by field. Grid items of
		/// any other kind and any other property name yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{							
				foreach (IGridItem gridItem in GetParent<BaseGridNode>().GridItems)
				{		
					if (gridItem is IGridAttributeNode)
					{
						string attname = (gridItem as IGridAttributeNode).Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem(attname, attname);
					}
					else if (gridItem is IGridVariableNode)
					{
						yield return new ValuesItem(gridItem.InternalName, gridItem.InternalName);						
					}	
					else if (gridItem is IGridSDTVariableNode)
					{
						yield return new ValuesItem((gridItem as IGridSDTVariableNode).Field, (gridItem as IGridSDTVariableNode).Field);
					}						
				}
				
			}
			yield break;
		}

		/// <summary>
		/// LayoutSlotName is shown only when the parent summary renders with a dynamic layout;
		/// every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "LayoutSlotName")
			{
				return GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			}
			return true;
		}

		/// <summary>
		/// Nothing is produced when the node is bound to a grid field or the parent does not use a
		/// dynamic layout.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (!this.IsRelatedToGridField() && this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				// In a dynamic layout an unbound field still fills a slot, so an empty helper
				// variable is created whose type follows the slot's preference: description first,
				// then image, then domain. If none applies, a character variable is produced.
				LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (variableNode != null)
				{
					if (variableNode.PreferDescriptionAttribute)
					{
						Variable descvar = new Variable(varPart);
						descvar.Type = eDBType.VARCHAR;
						// The "EmptyVariable" id matches the VariableDefAttribute on this class,
						// so GetVariableNameFromId("EmptyVariable") later resolves to this
						// variable's name.
						yield return new FormVariable(descvar, "EmptyVariable");
					}
					else if (variableNode.PreferImageAttribute)
					{
						Variable imgvar = new Variable(varPart);
						imgvar.Type = eDBType.BITMAP;
						yield return new FormVariable(imgvar, "EmptyVariable");
					}
					else if (variableNode.PreferAttributesBasedOnDomain != null)
					{
						Variable domvar = new Variable(varPart);
						// Here the variable takes its type from the referenced domain rather than
						// from an explicit type.
						domvar.DomainBasedOn = variableNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
						yield return new FormVariable(domvar, "EmptyVariable");
					}
					else
					{
						Variable defvar = new Variable(varPart);
						defvar.Type = eDBType.VARCHAR;
						yield return new FormVariable(defvar, "EmptyVariable");
					}
				}
			}
				
			yield break;
		}
				

		/// <summary>
		/// Grid variables are searched first by internal name, then SDT variables by internal name
		/// or field, then attributes by internal name or attribute name. The first match wins, so a
		/// variable shadows an attribute of the same name; null means the node is unbound.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			foreach (IGridVariableNode variable in grid.GridVariables)
			{
				if (variable.InternalName == this.GridFieldName)
				{
					return variable;
				}
			}
			foreach (IGridSDTVariableNode sdtvariable in grid.GridSDTVariables)
			{
				if (sdtvariable.InternalName == this.GridFieldName || sdtvariable.Field == this.GridFieldName)
					return sdtvariable;
			}
			foreach (IGridAttributeNode attribute in grid.GridAttributes)
			{
				if (attribute.InternalName == this.GridFieldName || (attribute.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName))
					return attribute;
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return this.GetRelatedGridField() != null;
		}

		/// <summary>
		/// Writes one grid column for the bound field, or nothing when unbound. The field's own
		/// grid-control properties are copied, then forced read-only, given responsive classes from
		/// its per-size visibility flags, and given its visibility; the column uses the field's
		/// selection-summary variable.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridField = this.GetRelatedGridField();
			if (gridField != null)
			{
				var properties = gridField.GetPropertiesForGridControl();
				properties["ColReadOnly"] = true;
				properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridField.ShowInExtraSmall, gridField.ShowInSmall, gridField.ShowInMedium, gridField.ShowInLarge).ToArray());
				properties["ColVisible"] = gridField.Visible;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridField.SelectionSummaryVariableName, (gridField.Theme).ToString(), gridField.Description, null, properties));
			}
		}

		/// <summary>
		/// Rewrites each XML node matched by the slot's XPath so that it shows, read-only, either
		/// the field's summary variable with its description or, when unbound, the empty variable
		/// with a blank caption. With no slot name the XML is left untouched.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return;
			LayoutDefinitionVariableNode slotDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			IEnumerator nodeListEnumerator = xml.SelectNodes(slotDef.VariableXpathSearchExpression).GetEnumerator();
			while (nodeListEnumerator.MoveNext())
			{
				XmlNode node = (XmlNode)nodeListEnumerator.Current;
				IGridItem field = this.GetRelatedGridField();
				// The labelCaption attribute is created when missing because its value is assigned
				// through the indexer below, which returns null for an absent attribute.
				if (node.Attributes["labelCaption"] == null)
				{
					XmlAttribute att = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(att);
				}
				if (field != null)
				{
					// Variable references carry the "&" prefix, the same form used for both keys
					// and values in AddControlsToTransformationMap.
					node.Attributes["attribute"].Value = "&" + field.SelectionSummaryVariableName;
					node.Attributes["labelCaption"].Value = field.Description;
				}
				else
				{
					node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
					node.Attributes["labelCaption"].Value = string.Empty;
				}
				WebLayoutHelper.SetProperty(node, "readonly", bool.TrueString);
			}
		}

		/// <summary>
		/// This node handles only the XML path of ApplyTransformation; calling this method throws
		/// NotSupportedException.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Maps the slot's own variable name to the summary variable of the bound field, or to the
		/// empty variable when unbound in dynamic-layout mode. An unbound field outside that mode,
		/// or an empty slot name, adds nothing. Because Add is used, a key already present in
		/// variableNameMap raises an exception.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				var field = this.GetRelatedGridField();
				LayoutDefinitionVariableNode slotDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (field != null)
				{
					variableNameMap.Add("&" + slotDef.GetVariableNameFromId("Variable"), "&" + field.SelectionSummaryVariableName);
				}
				else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{									
					variableNameMap.Add("&" + slotDef.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
