/*
 * A designer node inside a selection summary that ties one summary slot to a field of the
 * enclosing grid, matched by name. It offers the grid's attributes, variables and SDT fields as
 * choices for GridFieldName, then resolves the chosen name back to a grid item. That item's
 * selection-summary variable is used when writing a plain grid web form entry or when rewriting a
 * dynamic layout. When the parent renders through a dynamic layout and no grid item matches, the
 * node declares an EmptyVariable typed after the layout slot's preferences and binds the slot to
 * it instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using System.ComponentModel;
using System.Xml;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), CaptionProperties = "GridFieldName", InternalNameVisible = false)]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.None, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// Gives one of three captions. Example: if the grid item "Price" matches and the slot is
		/// "Slot1" under a dynamic layout, the caption is "SelectionSummary_Price (Slot1)". With no
		/// match, the not-set message still appends the slot in parentheses, even when the slot is
		/// empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem relatedGridField = GetRelatedGridField();
				if (relatedGridField == null)
				{
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				}

				if (base.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout &&
					!string.IsNullOrEmpty(LayoutSlotName))
				{
					return "SelectionSummary_" + relatedGridField.InternalName + " (" + LayoutSlotName + ")";
				}

				return "SelectionSummary_" + relatedGridField.InternalName;
			}
		}

		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition()]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Yields names in the same forms GetRelatedGridField matches against: the attribute's
		/// name, the variable's internal name, or the SDT field. Grid items of any other kind, and
		/// any other property name, yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem gridItem in GetParent<BaseGridNode>().GridItems)
				{
					if (gridItem is IGridAttributeNode)
					{
						string attName = ((KBObjectReference)((IGridAttributeNode)gridItem).Attribute).GetName(this.FormDesignerPart.Model);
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
		/// LayoutSlotName is shown only when the parent summary renders as DynamicLayout; every
		/// other property is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName != "LayoutSlotName" ||
				this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
		}

		#region Variables

		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			// The flag only records whether a grid field resolved. An EmptyVariable is declared
			// just when none resolved under dynamic layout rendering, so the slot still has
			// something to bind to.
			bool isATransaction = this.IsRelatedToGridField();
			if (!isATransaction && GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				// Finds the slot by LayoutSlotName among the UI elements of the dynamic layout
				// object's own designer part. The checks run in a fixed order: description
				// preferred gives VARCHAR, then image gives BITMAP, then a preferred domain. If
				// none applies, or the slot is missing, no variable is produced.
				LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)
					((KBObjectReference)GetParent<SelectionSummaryNode>().DynamicLayout).GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>()
						.RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children
						.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (layoutVariable != null && layoutVariable.PreferDescriptionAttribute)
				{
					Variable varEmptyVariable = new Variable(varPart);
					varEmptyVariable.Type = eDBType.VARCHAR;
					// The id "EmptyVariable" matches the class's VariableDef, so the generated
					// name follows EmptyVariable_{InternalName}.
					yield return new FormVariable(varEmptyVariable, "EmptyVariable");
				}
				else if (layoutVariable != null && layoutVariable.PreferImageAttribute)
				{
					Variable varEmptyVariable = new Variable(varPart);
					varEmptyVariable.Type = eDBType.BITMAP;
					yield return new FormVariable(varEmptyVariable, "EmptyVariable");
				}
				else if (layoutVariable != null && layoutVariable.PreferAttributesBasedOnDomain != null)
				{
					Variable varEmptyVariable = new Variable(varPart);
					varEmptyVariable.DomainBasedOn = ((BasedOnReference)layoutVariable.PreferAttributesBasedOnDomain).GetTypedObject(this.FormDesignerPart.Model) as Domain;
					yield return new FormVariable(varEmptyVariable, "EmptyVariable");
				}
			}
		}
		#endregion

		/// <summary>
		/// Searches in a fixed order: plain variables by internal name, then SDT variables by
		/// internal name or field, then attributes by internal name or attribute name. The first
		/// match wins, so a variable whose name equals an attribute's name takes precedence.
		/// Returns null when nothing matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode baseGrid = GetParent<BaseGridNode>();
			foreach (IGridVariableNode gridVariable in baseGrid.GridVariables)
			{
				if (gridVariable.InternalName == this.GridFieldName)
				{
					return gridVariable;
				}
			}
			foreach (IGridSDTVariableNode gridVariable in baseGrid.GridSDTVariables)
			{
				if (gridVariable.InternalName == this.GridFieldName || gridVariable.Field == this.GridFieldName)
				{
					return gridVariable;
				}
			}
			foreach (IGridAttributeNode gridVariable in baseGrid.GridAttributes)
			{
				if (gridVariable.InternalName == this.GridFieldName ||
					((KBObjectReference)gridVariable.Attribute).GetName(this.FormDesignerPart.Model) == this.GridFieldName)
				{
					return gridVariable;
				}
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		/// <summary>
		/// Writes nothing when GridFieldName resolves to no grid item.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem attOrVarHoldingGridField = this.GetRelatedGridField();
			if (attOrVarHoldingGridField != null)
			{
				Dictionary<string, object> propsDict = attOrVarHoldingGridField.GetPropertiesForGridControl();

				// Column classes come from the item's per-screen-size visibility flags, joined
				// with spaces into one class string.
				propsDict["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false,
					attOrVarHoldingGridField.ShowInExtraSmall, attOrVarHoldingGridField.ShowInSmall,
					attOrVarHoldingGridField.ShowInMedium, attOrVarHoldingGridField.ShowInLarge).ToArray());
				propsDict["ColVisible"] = attOrVarHoldingGridField.Visible;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(attOrVarHoldingGridField.SelectionSummaryVariableName, attOrVarHoldingGridField.Theme.ToString(), attOrVarHoldingGridField.Description, null, propsDict));
			}
		}

		#region IDynamicLayoutContentNode Members

		/// <summary>
		/// Each XML node matched by the slot's XPath expression is pointed at a variable, given a
		/// caption and marked read-only. A slot name that is empty or not found leaves the XML
		/// untouched.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)
					layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (layoutVariable == null)
					return;
				foreach (XmlNode node in xml.SelectNodes(layoutVariable.VariableXpathSearchExpression))
				{
					IGridItem attOrVarHoldingGridField = this.GetRelatedGridField();
					// The labelCaption attribute is created first because the later Value
					// assignment needs an existing attribute to write to.
					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute attribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(attribute);
					}

					//Change the attribute
					if (attOrVarHoldingGridField != null)
					{
						node.Attributes["attribute"].Value = "&" + attOrVarHoldingGridField.SelectionSummaryVariableName;
						node.Attributes["labelCaption"].Value = attOrVarHoldingGridField.Description;
					}
					else
					{
						// With no matching grid field, the slot shows the EmptyVariable with a
						// blank caption.
						node.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
						node.Attributes["labelCaption"].Value = string.Empty;
					}

					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}
			}
		}

		/// <summary>
		/// The HTML form is left unchanged; slot binding happens through ApplyTransformation and
		/// the variable name map.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the layout slot's own "Variable" name to the replacement variable, both prefixed
		/// with "&amp;". Dictionary.Add throws if that key is already in the map. The EmptyVariable
		/// fallback is added only under dynamic layout rendering; otherwise an unmatched field adds
		/// no entry.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem attOrVarHoldingGridField = this.GetRelatedGridField();
				LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)
					layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (layoutVariable == null)
					return;
				if (attOrVarHoldingGridField != null)
				{
					variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"),
						"&" + attOrVarHoldingGridField.SelectionSummaryVariableName);
				}
				else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"),
						"&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}

		#endregion
	}
}
