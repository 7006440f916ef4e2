/*
 * A designer node that binds one selection summary entry to a field of the enclosing grid, or to a
 * slot of the parent's dynamic layout. GetRelatedGridField resolves the grid field by name, and
 * the caption, web form output, XML transformation and variable-map methods all call it. When the
 * parent renders through a dynamic layout and no grid field matches, GetVariables may supply an
 * EmptyVariable typed after the layout slot. ApplyTransformation and
 * AddControlsToTransformationMap then point the slot at that variable instead of a grid field.
 * LayoutSlotName is shown only in dynamic-layout mode.
 */
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Attributes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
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
	/// The VariableDef attribute declares the "EmptyVariable" id that GetVariables yields and that
	/// GetVariableNameFromId("EmptyVariable") resolves, with its name built from the pattern
	/// containing InternalName.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.LocalResource, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{

		public override string InternalCaption
		{
			get
			{
				IGridItem gridItem = GetRelatedGridField();
				// An unmatched field shows the not-set message plus the slot. The slot suffix is
				// added for matched fields only in dynamic-layout mode with a non-empty slot, e.g.
				// field CustomerName in slot Title gives "SelectionSummary_CustomerName (Title)".
				if (gridItem == null)
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !String.IsNullOrEmpty(LayoutSlotName))
					return "SelectionSummary_" + gridItem.InternalName + " (" + LayoutSlotName + ")";
				else
					return "SelectionSummary_" + gridItem.InternalName;
			}
		}

		[BaseDesignerNodeValuesResolver()]
		[NodePropertyDefinition()]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Choices come from the parent grid's items. Attributes are offered by attribute name,
		/// plain variables by internal name and SDT variables by field. Other item kinds are
		/// skipped, and other property names yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem item in GetParent<BaseGridNode>().GridItems)
				{
					if (item is IGridAttributeNode)
					{
						string attName = ((IGridAttributeNode)item).Attribute.GetName(FormDesignerPart.Model);
						yield return new ValuesItem(attName, attName);
					}
					else if (item is IGridVariableNode)
					{
						yield return new ValuesItem(item.InternalName, item.InternalName);
					}
					else if (item is IGridSDTVariableNode)
					{
						string field = ((IGridSDTVariableNode)item).Field;
						yield return new ValuesItem(field, field);
					}
				}
			}
		}

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Only LayoutSlotName is conditional: it is hidden unless the parent summary renders
			// through a dynamic layout.
			return (propertyName != "LayoutSlotName" || GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A bound grid field already has its own summary variable, and outside dynamic-layout
			// mode no slot needs filling, so no variable is produced.
			if (this.IsRelatedToGridField() || this.GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				yield break;
			// Opens the parent's dynamic layout object, reads its designer part's UI elements node
			// and takes the child named like LayoutSlotName. A missing or non-variable child
			// leaves designerNode null, so nothing is yielded.
			LayoutDefinitionVariableNode designerNode = this.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
			// The preferences are checked in order (description, then image, then domain), so at
			// most one EmptyVariable is yielded, typed by the first preference set.
			if (designerNode != null && designerNode.PreferDescriptionAttribute)
			{
				Variable var = new Variable(varPart);
				var.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(var, "EmptyVariable");
			}
			else if (designerNode != null && designerNode.PreferImageAttribute)
			{
				Variable var = new Variable(varPart);
				var.Type = eDBType.BLOB;
				yield return new FormVariable(var, "EmptyVariable");
			}
			else if (designerNode != null && designerNode.PreferAttributesBasedOnDomain != null)
			{
				Variable var = new Variable(varPart);
				var.DomainBasedOn = designerNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
				yield return new FormVariable(var, "EmptyVariable");
			}
		}

		/// <summary>
		/// The search runs over grid variables by internal name, then SDT variables by internal
		/// name or field, then attributes by internal name or attribute name. The first match wins,
		/// so a variable sharing an attribute's name takes precedence. Returns null when nothing
		/// matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
			foreach (IGridVariableNode item in baseGridNode.GridVariables)
			{
				if (item.InternalName == this.GridFieldName)
				{
					return item;
				}
			}
			foreach (IGridSDTVariableNode item in baseGridNode.GridSDTVariables)
			{
				if (item.InternalName == GridFieldName || item.Field == GridFieldName)
				{
					return item;
				}
			}
			foreach (IGridAttributeNode item in baseGridNode.GridAttributes)
			{
				if (item.InternalName == this.GridFieldName || item.Attribute.GetName(FormDesignerPart.Model) == this.GridFieldName)
				{
					return item;
				}
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return this.GetRelatedGridField() != null;
		}

		/// <summary>
		/// Writes one grid column for the field's selection summary variable; an unmatched node
		/// writes nothing. ColumnClass joins the responsive classes with spaces, and ColVisible
		/// mirrors the grid item's visibility.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridItem = GetRelatedGridField();
			if (gridItem != null)
			{
				Dictionary<string, object> properties = gridItem.GetPropertiesForGridControl();
				properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, gridItem.ShowInExtraSmall, gridItem.ShowInSmall, gridItem.ShowInMedium, gridItem.ShowInLarge).ToArray());
				properties["ColVisible"] = gridItem.Visible;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, gridItem.Theme.ToString(), gridItem.Description, null, properties));
			}
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Without a slot, or when the slot has no variable definition, the layout XML is left
			// unchanged.
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutNodeDef = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
				if (layoutNodeDef == null)
					return;
				foreach (XmlNode item in xml.SelectNodes(layoutNodeDef.VariableXpathSearchExpression))
				{
					// labelCaption is created when absent so the assignments below always have an
					// attribute to set.
					if (item.Attributes["labelCaption"] == null)
					{
						XmlAttribute attribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						item.Attributes.Append(attribute);
					}
					var relatedField = GetRelatedGridField();
					if (relatedField != null)
					{
						// Binds the slot to the summary variable with the "&" variable prefix and
						// captions it with the field description. Otherwise the EmptyVariable is
						// used with an empty caption. Either way the control is made readonly.
						item.Attributes["attribute"].Value = "&" + relatedField.SelectionSummaryVariableName;
						item.Attributes["labelCaption"].Value = relatedField.Description;
					}
					else
					{
						item.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
						item.Attributes["labelCaption"].Value = string.Empty;
					}
					WebLayoutHelper.SetProperty(item, "readonly", true.ToString());
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem gridItem = GetRelatedGridField();
				LayoutDefinitionVariableNode layoutNodeDef = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
				if (layoutNodeDef == null)
					return;
				if (gridItem != null)
				{
					// Maps the slot's own "Variable" name to the summary variable. Dictionary.Add
					// throws if that key is already in the map.
					variableNameMap.Add("&" + layoutNodeDef.GetVariableNameFromId("Variable"), "&" + gridItem.SelectionSummaryVariableName);
				}
				else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + layoutNodeDef.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}

	}

}
