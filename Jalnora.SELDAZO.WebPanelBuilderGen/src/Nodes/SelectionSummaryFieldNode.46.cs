/*
 * Binds one selection-summary slot to a field of the enclosing grid, found by matching
 * GridFieldName against the grid's variables, SDT variables and attributes in that order.
 * GetValues fills the GridFieldName editor from the same grid items. LayoutSlotName is only shown
 * when the parent SelectionSummaryNode renders through a dynamic layout. When no field matches in
 * that mode, GetVariables supplies a typed "EmptyVariable". ApplyTransformation and
 * AddControlsToTransformationMap then point the layout slot either at the field's
 * selection-summary variable or at that empty variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Factories;
using Jalnora.Common.Properties;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Parts.WebForm;
using Jalnora.Elderen.Common.Types;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.AlwaysNameBased, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// The caption has three forms. With no bound field it shows the not-set message plus the
		/// slot. In dynamic-layout mode with a slot it shows field and slot: field Total in slot
		/// Left gives "SelectionSummary_Total (Left)". Otherwise it shows the field alone.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem iGridItem = GetRelatedGridField();
				if (iGridItem == null)
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
					return "SelectionSummary_" + iGridItem.InternalName + " (" + LayoutSlotName + ")";
				else
					return "SelectionSummary_" + iGridItem.InternalName;
			}
		}

		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>(nameof(GridFieldName)); }
			set { SetPropertyValue(nameof(GridFieldName), value); }
		}


		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>(nameof(LayoutSlotName)); }
			set { SetPropertyValue(nameof(LayoutSlotName), value); }
		}

		/// <summary>
		/// Only GridFieldName gets choices, and each one uses the same text for display and value.
		/// Attribute items offer the attribute's model name, SDT items their Field, and variables
		/// their InternalName. Other grid item kinds are skipped.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == nameof(GridFieldName))
			{
				foreach (IGridItem item in GetParent<BaseGridNode>().GridItems)
				{
					if (item is IGridAttributeNode gridAttribute)
					{
						var attr = gridAttribute.Attribute.GetName(FormDesignerPart.Model);
						yield return new ValuesItem(attr, attr);
					}
					else if (item is IGridVariableNode gridVariable)
					{
						yield return new ValuesItem(gridVariable.InternalName, gridVariable.InternalName);
					}
					else if (item is IGridSDTVariableNode gridSDT)
					{
						yield return new ValuesItem(gridSDT.Field, gridSDT.Field);

					}
				}
			}
		}

		/// <summary>
		/// Hides LayoutSlotName unless the parent renders through a dynamic layout; every other
		/// property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return propertyName != nameof(LayoutSlotName) || GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// An empty variable is only needed when no grid field is bound but the dynamic layout
			// still expects a value in the slot.
			if (!IsRelatedToGridField() && GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				FormDesignerPart layoutPart = GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>();
				// Finds the layout slot by matching LayoutSlotName against the InternalName of
				// each UI element in the dynamic layout's form.
				LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)((BaseDesignerNode)layoutPart.RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				// The slot's preferences are checked in order: description, then image, then
				// domain. The first one set decides the variable's type. If none is set, no
				// variable is yielded.
				if (layoutVariable.PreferDescriptionAttribute)
				{
					Variable v = new Variable(varPart);
					v.Type = eDBType.LONGVARCHAR;
					yield return new FormVariable(v, "EmptyVariable");
				}
				else if (layoutVariable.PreferImageAttribute)
				{
					Variable v = new Variable(varPart);
					v.Type = eDBType.BITMAP;
					yield return new FormVariable(v, "EmptyVariable");
				}
				else if (layoutVariable.PreferAttributesBasedOnDomain != null)
				{
					Variable v = new Variable(varPart);
					v.DomainBasedOn = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
					yield return new FormVariable(v, "EmptyVariable");
				}
			}
		}

		/// <summary>
		/// Order matters: a grid variable whose InternalName equals GridFieldName wins over SDT
		/// variables and attributes. SDT variables also match by Field, and attributes by their
		/// model name. Returns null when nothing matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode parentGridNode = (BaseGridNode)GetParent<BaseGridNode>();
			foreach (IGridVariableNode gridVar in parentGridNode.GridVariables)
				if (gridVar.InternalName == GridFieldName)
					return gridVar;

			foreach (IGridSDTVariableNode gridSDT in parentGridNode.GridSDTVariables)
				if (gridSDT.InternalName == GridFieldName || gridSDT.Field == GridFieldName)
					return gridSDT;

			foreach (IGridAttributeNode gridAttr in parentGridNode.GridAttributes)
				if (gridAttr.InternalName == GridFieldName || gridAttr.Attribute.GetName(FormDesignerPart.Model) == GridFieldName)
					return gridAttr;

			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		/// <summary>
		/// Writes one grid variable for the bound field's selection-summary variable; an unbound
		/// node appends nothing.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem field = GetRelatedGridField();
			if (field != null)
			{
				Dictionary<string, object> propertiesForControl = field.GetPropertiesForGridControl();
				// Replaces any ColumnClass from the field's own properties with the responsive
				// classes built from its per-size visibility flags, joined by spaces.
				propertiesForControl["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, field.ShowInExtraSmall, field.ShowInSmall, field.ShowInMedium, field.ShowInLarge).ToArray());
				propertiesForControl["ColVisible"] = field.Visible;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(
					field.SelectionSummaryVariableName, field.Theme.ToString(), field.Description, null,
					propertiesForControl
					)
				);
			}
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Without a slot name, no layout node is touched.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode v = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(c => c.InternalName == LayoutSlotName);
				// Every XML node matched by the slot's XPath expression is rewritten.
				foreach (XmlNode n in xml.SelectNodes(v.VariableXpathSearchExpression))
				{
					IGridItem field = GetRelatedGridField();

					// labelCaption may be absent, so it is created before being assigned; the
					// "attribute" value is written directly.
					if (n.Attributes["labelCaption"] == null)
					{
						XmlAttribute labelCaptionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						n.Attributes.Append(labelCaptionAttribute);
					}

					if (field != null)
					{
						// The "&" prefix matches the form of the keys and values added to the
						// variable name map.
						n.Attributes["attribute"].Value = "&" + field.SelectionSummaryVariableName;
						n.Attributes["labelCaption"].Value = field.Description;
					}
					else
					{
						// Uses the name registered for the "EmptyVariable" id, the same id
						// GetVariables yields.
						n.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
						n.Attributes["labelCaption"].Value = string.Empty;
					}
					// The slot only displays the summary, so it is marked readonly.
					WebLayoutHelper.SetProperty(n, "readonly", true.ToString());
				}
			}
		}
		/// <summary>
		/// Leaves the HTML form untouched; the slot is rewritten only through the XML in
		/// ApplyTransformation.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem field = GetRelatedGridField();
				LayoutDefinitionVariableNode v = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (field != null)
				{
					// Maps the slot's own "Variable" name to the field's selection-summary
					// variable. Dictionary.Add throws if that slot name is already mapped.
					variableNameMap.Add("&" + v.GetVariableNameFromId("Variable"), "&" + field.SelectionSummaryVariableName);
				}
				else
				{
					// Unlike ApplyTransformation, an unbound slot is only mapped to the empty
					// variable in dynamic-layout mode. Otherwise no entry is added.
					if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
					{
						variableNameMap.Add("&" + v.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
					}
				}

			}
		}
		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
