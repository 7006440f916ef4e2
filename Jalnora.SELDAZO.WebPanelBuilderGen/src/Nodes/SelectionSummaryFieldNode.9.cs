/*
 * Links one selection-summary entry to a field of its parent grid, matching the GridFieldName
 * property against the grid's variables, SDT variables and attributes. When the parent
 * SelectionSummaryNode renders as a dynamic layout, LayoutSlotName picks a
 * LayoutDefinitionVariableNode in that layout. The node then rewrites the matching XML controls
 * and the variable-name map so they point at the grid item's selection-summary variable. If no
 * grid item matches, a placeholder variable with id "EmptyVariable" is declared, typed after the
 * slot's preferences, and used in its place. AppendAbstractGridWebForm instead emits a read-only
 * grid column for a matched item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Common.Helpers.Design;
using Artech.Common.Properties.Data;
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.UI;
using IDocumentsHelper = Jalnora.SELDAZO.ObjectDesigner.Generator.IDocumentsHelper;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;

using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.IO.Properties;
using System.Text;
using Jalnora.SELDAZO.Helpers.WinControlListView.AttributesExplorer;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Collections;
using System.Xml;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef registers the "EmptyVariable" id that GetVariables yields and that the
	/// transformation methods resolve through GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = new string[] { "GridFieldName" })]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.DontDeclare, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// With a matched item "Total" and slot "Slot1" under dynamic-layout rendering, the
				// caption is "SelectionSummary_Total (Slot1)". Without a slot it is just
				// "SelectionSummary_Total".
				IGridItem gridItem = GetRelatedGridField();
				if (gridItem == null)
					return string.Format("{0} ({1})", Messages.SelectionSummaryFieldNotSet, LayoutSlotName);
				if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
					return "SelectionSummary_" + gridItem.InternalName + " (" + LayoutSlotName + ")";
				return "SelectionSummary_" + gridItem.InternalName;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				// Each offered value is a string that GetRelatedGridField can match: the attribute
				// name for attributes, InternalName for variables, and Field for SDT variables.
				// Grid items of any other kind are skipped.
				case "GridFieldName":
					//add items
					foreach (IGridItem item in GetParent<BaseGridNode>().GridItems)
					{
						if (item is IGridAttributeNode)
						{
							string attributeName = ((IGridAttributeNode)item).Attribute.GetName(FormDesignerPart.Model);
							yield return new ValuesItem(attributeName, attributeName);
						}
						else if (item is IGridVariableNode)
							yield return new ValuesItem(item.InternalName, item.InternalName);
						else if (item is IGridSDTVariableNode)
							yield return new ValuesItem(((IGridSDTVariableNode)item).Field, ((IGridSDTVariableNode)item).Field);
					}
					break;
				default:
					break;
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "LayoutSlotName")
			{
				// The slot only matters when the summary renders through a dynamic layout, so the
				// property is hidden for every other render mode.
				if (GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
					return false;
			}
			return true;
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A placeholder is needed only when nothing in the grid matches and the summary
			// renders into a dynamic layout.
			if (IsRelatedToGridField())
				yield break;
			if (GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				yield break;

			// The slot is found by InternalName among the layout object's UI-element nodes. If no
			// slot has that name, no variable is produced.
			FormDesignerPart layoutPart = GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>();
			LayoutDefinitionUIElementsNode layoutNode = ((BaseDesignerNode)layoutPart.RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
			LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (node == null)
				yield break;

			// The slot's preferences are checked in order: description gives VARCHAR, image gives
			// BITMAP, and a domain gives a domain-based variable. If none of them is set, nothing
			// is yielded.
			if (node.PreferDescriptionAttribute)
			{
				Variable v = new Variable(varPart);
				v.Type = eDBType.VARCHAR;
				yield return new FormVariable(v, "EmptyVariable");
			}
			else if (node.PreferImageAttribute)
			{
				Variable v = new Variable(varPart);
				v.Type = eDBType.BITMAP;
				yield return new FormVariable(v, "EmptyVariable");
			}
			else if (node.PreferAttributesBasedOnDomain != null)
			{
				Variable v = new Variable(varPart);
				v.DomainBasedOn = node.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
				yield return new FormVariable(v, "EmptyVariable");
			}
		}

		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			// The search order decides which item wins. Variables match on InternalName only, then
			// SDT variables on InternalName or Field, then attributes on InternalName or attribute
			// name. The first hit returns, so a variable named like an attribute shadows that
			// attribute.
			foreach (var item in grid.GridVariables)
			{
				if (item.InternalName == this.GridFieldName)
					return item;
			}
			foreach (var item in grid.GridSDTVariables)
			{
				if (item.InternalName == this.GridFieldName || item.Field == this.GridFieldName)
					return item;
			}
			foreach (var item in grid.GridAttributes)
			{
				if (item.InternalName == this.GridFieldName || item.Attribute.GetName(FormDesignerPart.Model) == this.GridFieldName)
					return item;
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		internal void AppendAbstractGridWebForm(System.Text.StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridItem = GetRelatedGridField();
			if (gridItem == null)
				return;
			Dictionary<String, Object> propGridVars;
			propGridVars = gridItem.GetPropertiesForGridControl();
			// The column is always read-only, and its CSS classes come from the item's
			// per-screen-size visibility flags.
			propGridVars["ColReadOnly"] = true;
			propGridVars["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridItem.ShowInExtraSmall, gridItem.ShowInSmall, gridItem.ShowInMedium, gridItem.ShowInLarge).ToArray());
			propGridVars["ColVisible"] = gridItem.Visible;

			sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, gridItem.Theme.ToString(), gridItem.Description, null, propGridVars));
		}

		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (node == null)
					return;
				IGridItem gridItem = GetRelatedGridField();
				foreach (XmlNode xmlNode in xml.SelectNodes(node.VariableXpathSearchExpression))
				{
					// The labelCaption attribute is created when it is missing, so the indexer
					// assignments below never see null.
					if (xmlNode.Attributes["labelCaption"] == null)
					{
						XmlAttribute attr = xml.OwnerDocument.CreateAttribute("labelCaption");
						xmlNode.Attributes.Append(attr);
					}
					if (gridItem != null)
					{
						// The leading "&" marks a variable reference. For example, a
						// SelectionSummaryVariableName of "SumTotal" becomes "&SumTotal".
						xmlNode.Attributes["attribute"].Value = "&" + gridItem.SelectionSummaryVariableName;
						xmlNode.Attributes["labelCaption"].Value = gridItem.Description;
					}
					else
					{
						// An unbound slot shows the placeholder variable with an empty caption.
						xmlNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
						xmlNode.Attributes["labelCaption"].Value = string.Empty;
					}
					// Every matched control is marked readonly, whether it is bound or not.
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(xmlNode, "readonly", true.ToString());
				}
			}
		}

		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// This node offers no HTML-form transformation, and calling this method throws
			// NotSupportedException.
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem gridItem = GetRelatedGridField();
				LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (node == null)
					return;
				if (gridItem != null)
				{
					// The slot's own variable reference is renamed to the grid item's summary
					// variable. Dictionary.Add throws ArgumentException if that key is already
					// mapped.
					variableNameMap.Add("&" + node.GetVariableNameFromId("Variable"), "&" + gridItem.SelectionSummaryVariableName);
				}
				else
				{
					// The unbound case is mapped only under dynamic-layout rendering, which is the
					// same condition under which GetVariables declares the placeholder.
					if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
					{
						variableNameMap.Add("&" + node.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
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
