/*
 * Binds one entry of a grid selection summary to a column of the parent grid, named by
 * GridFieldName, and optionally to a slot of a dynamic layout, named by LayoutSlotName.
 * GetRelatedGridField resolves the column, and most other members branch on whether it succeeds.
 * When a column is bound, its SelectionSummaryVariableName is emitted into the abstract web form
 * and substituted into the layout XML and variable map. When no column is bound and the parent
 * renders as a dynamic layout, a hidden EmptyVariable takes its place, typed from the slot's
 * preferences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents a customizable selection summary variable applied to a field of the grid.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible= false, CaptionProperties = "GridFieldName")]
	[VariableDefAttribute("EmptyVariable", VariableVisibilityType_Enum.HideAtDesignTime, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// Unbound nodes show the not-set message with the slot name. Bound nodes show
		/// "SelectionSummary_" plus the column's internal name.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem gridControl = this.GetRelatedGridField();

				if (gridControl == null)
				{
					return Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
				}
				// The slot suffix appears only in DynamicLayout mode with a non-empty slot, so
				// "SelectionSummary_Total (Slot1)" there, and plain "SelectionSummary_Total"
				// otherwise.
				if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(this.LayoutSlotName))
				{
					return "SelectionSummary_" + gridControl.InternalName + " (" + this.LayoutSlotName + ")";
				}
				return "SelectionSummary_" + gridControl.InternalName;
			}
		}

		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		public string GridFieldName
		{
			get
			{ return GetPropertyValue<string>("GridFieldName"); }
			set
			{ SetPropertyValue("GridFieldName", value); }
		}

		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinitionAttribute]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Lists the parent grid's columns by the same names GetRelatedGridField compares: the
		/// attribute name for attributes, InternalName for variables, and Field for SDT variables.
		/// Grid items of any other kind are skipped, and any other property name yields nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem item in GetParent<BaseGridNode>().GridItems)
				{
					if (item is IGridAttributeNode)
					{
						string value = (string)(item as IGridAttributeNode).Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem(value, value);
					}
					else if (item is IGridVariableNode)
					{
						yield return new ValuesItem((item as IGridVariableNode).InternalName, (string)(item as IGridVariableNode).InternalName);
					}
					else if (item is IGridSDTVariableNode)
					{
						yield return new ValuesItem((item as IGridSDTVariableNode).Field, (string)(item as IGridSDTVariableNode).Field);
					}
				}
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is visible except LayoutSlotName, which shows only while the parent
			// summary renders as a dynamic layout.
			return propertyName != "LayoutSlotName" || this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
		}

		/// <summary>
		/// Yields at most one variable, and only for an unbound node in DynamicLayout mode. The
		/// first matching preference of the layout slot decides its type: description gives
		/// VARCHAR, image gives BITMAP, otherwise a domain gives a domain-based variable. A missing
		/// slot or a slot with none of these preferences yields nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (!this.IsRelatedToGridField())
			{
				if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					// The slot definitions live in the dynamic layout object's own form designer
					// part, so it is loaded from the model here.
					var layoutPart = this.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>();
					LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)layoutPart.RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
					if (varNode != null && varNode.PreferDescriptionAttribute)
					{
						Variable var = new Variable(varPart);
						var.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
						yield return new FormVariable(var, "EmptyVariable");
					}
					else if (varNode != null && varNode.PreferImageAttribute)
					{
						Variable var = new Variable(varPart);
						var.Type = Jalnora.Genexus.Common.eDBType.BITMAP;
						yield return new FormVariable(var, "EmptyVariable");
					}
					else if (varNode != null && varNode.PreferAttributesBasedOnDomain != null) //The summary variable will be used to fill an attribute that already has its type defined
					{
						Variable var = new Variable(varPart);
						var.DomainBasedOn = varNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
						yield return new FormVariable(var, "EmptyVariable");
					}
				}
			}
		}

		/// <summary>
		/// Searches grid variables by InternalName, then SDT variables by InternalName or Field,
		/// then attributes by InternalName or attribute name, and returns the first match. If a
		/// variable and an attribute are both named "Total", the variable wins. Returns null when
		/// nothing matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			var parentGrid = base.GetParent<BaseGridNode>();
			foreach (IGridVariableNode item in parentGrid.GridVariables)
			{
				if (item.InternalName == this.GridFieldName)
				{
					return item;
				}
			}

			foreach (IGridSDTVariableNode item in parentGrid.GridSDTVariables)
			{
				if (item.InternalName == this.GridFieldName || (string)item.Field == this.GridFieldName)
				{
					return item;
				}
			}

			foreach (IGridAttributeNode item in parentGrid.GridAttributes)
			{
				if (item.InternalName == this.GridFieldName || item.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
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
		/// Appends nothing for an unbound node. For a bound one, it starts from the column's own
		/// grid-control properties and overrides only ColumnClass and ColVisible. The summary cell
		/// therefore follows the column's responsive visibility and its Visible flag.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridItem = this.GetRelatedGridField();

			if (gridItem != null)
			{
				Dictionary<string, object> properties = gridItem.GetPropertiesForGridControl();
				// Each responsive class is derived from the column's per-size ShowIn flags and
				// joined with single spaces.
				properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false,
					gridItem.ShowInExtraSmall, gridItem.ShowInSmall,
					gridItem.ShowInMedium, gridItem.ShowInLarge).ToArray());
				properties["ColVisible"] = gridItem.Visible;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, gridItem.Theme.ToString(), gridItem.Description, null, properties));
			}
		}

		/// <summary>
		/// Rewrites every XML node matched by the slot's XPath expression. Each one is pointed at
		/// the column's summary variable, or at EmptyVariable when unbound, and marked read-only.
		/// It returns without changes when the slot name is empty or no variable slot of that name
		/// exists.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				var varNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
				if (varNode == null)
				{
					return;
				}
				System.Collections.IEnumerator en = xml.SelectNodes(varNode.VariableXpathSearchExpression).GetEnumerator();
				while (en.MoveNext())
				{
					XmlNode subNode = (XmlNode)en.Current;
					IGridItem relatedControl = this.GetRelatedGridField();
					// The attribute indexer yields null for a missing attribute, so labelCaption
					// is created first; the assignments below would otherwise fail.
					if (subNode.Attributes["labelCaption"] == null)
					{
						XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
						subNode.Attributes.Append(labelCaption);
					}
					if (relatedControl != null)
					{
						// The "&" prefix makes the attribute value a variable reference. The
						// column's description becomes the label.
						subNode.Attributes["attribute"].Value = "&" + relatedControl.SelectionSummaryVariableName;
						subNode.Attributes["labelCaption"].Value = relatedControl.Description;
					}
					else
					{
						// An unbound slot still needs a target, so it gets this node's hidden
						// EmptyVariable with an empty label.
						subNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
						subNode.Attributes["labelCaption"].Value = string.Empty;
					}
					WebLayoutHelper.SetProperty(subNode, "readonly", true.ToString());
				}
			}
		}

		/// <summary>
		/// Only the XML form transformation is implemented; this HTML-form variant always throws.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the slot's "Variable" reference to the summary variable, or to EmptyVariable in
		/// DynamicLayout mode. An unbound node outside that mode adds no entry. Dictionary.Add
		/// throws if the same key was already mapped.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem gridControl = this.GetRelatedGridField();
				var varNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
				if (varNode == null)
				{
					return;
				}
				if (gridControl != null)
				{
					variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + gridControl.SelectionSummaryVariableName);
				}
				else
				{
					if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
					{
						variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
					}
				}
			}
		}

		/// <summary>
		/// Returns this node type's fixed help page identifier.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
