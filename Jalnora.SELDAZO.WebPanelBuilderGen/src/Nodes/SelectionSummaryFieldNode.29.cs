/*
 * Represents one field of a selection summary that is tied by name to a column of its parent grid.
 * Each member looks up that column again on every call, using the GridFieldName and LayoutSlotName
 * properties. When a column matches, the node writes a grid column line for the column's selection
 * summary variable and points the layout slot's XML and variable map at that variable. When
 * nothing matches and the parent summary renders as a dynamic layout, the node declares an
 * optional empty variable, typed from the slot's preferences, and binds the slot to it instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using LanviRa.Resources;
using Artech.Common.Helpers.Encoding;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Navigation;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Constants;

using TheUO = Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Management;
using Jalnora.SELDAZO.Common.UITypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	/// <summary>
	/// The "EmptyVariable" id declared here is the one GetVariables yields, and the one
	/// ApplyTransformation and AddControlsToTransformationMap resolve through
	/// GetVariableNameFromId.
	/// </summary>
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.Optional, "EmptyVariable_{InternalName}", true)]
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), CaptionProperties = "GridFieldName", InternalNameVisible = false)]
	public class SelectionSummaryFieldNode: BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// With no matching column, the caption is the not-set message followed by the slot name in
		/// parentheses, which gives " ()" when the slot is empty. For a column "Total" and slot
		/// "Slot1" under dynamic-layout rendering, the caption is "SelectionSummary_Total (Slot1)".
		/// In every other case the slot suffix is dropped.
		/// </summary>
		public override string InternalCaption
		{
			get 
			{ 
				IGridItem relatedGridField = GetRelatedGridField();
				if (relatedGridField == null)
				{
					return LanviRa.Resources.Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				}

				if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					if (!string.IsNullOrEmpty(LayoutSlotName))
					{
						return "SelectionSummary_" + relatedGridField.InternalName + " (" + LayoutSlotName + ")";
					}
				}

				return "SelectionSummary_" + relatedGridField.InternalName;
			}
		}
		
		/// <summary>
		/// The value may be a variable's internal name, an SDT field or an attribute name, and
		/// GetRelatedGridField accepts any of these forms.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeValuesResolver()]
		public string GridFieldName
		{
			get { return base.GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value);}
		}
		
		/// <summary>
		/// Names the InternalName of a child of the layout definition's UI elements node, so it
		/// only matters under dynamic-layout rendering.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return base.GetPropertyValue <string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
		
		/// <summary>
		/// Yields one choice for each grid item of the parent grid. Attribute items are listed by
		/// attribute name, variable items by internal name and SDT variable items by field. Other
		/// item kinds, and every other property name, yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem gridItem in (this.GetParent<BaseGridNode>()).GridItems)
				{
					if (gridItem is IGridAttributeNode)
					{
						string attributeName = (gridItem as IGridAttributeNode).Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem(attributeName, attributeName);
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
		}

		/// <summary>
		/// LayoutSlotName is the only property that is conditionally shown: it is visible only when
		/// the parent summary renders as a dynamic layout.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if ((propertyName != "LayoutSlotName")||(GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout))
			{
				return true;
			}

			return false;

		}

		/// <summary>
		/// Runs only when no grid column matches and the rendering is a dynamic layout. The first
		/// matching preference of the slot decides the type: description gives VARCHAR, image gives
		/// BITMAP, and a domain gives a variable based on that domain. At most one variable is
		/// yielded, and none when the slot is missing or sets no preference.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (!IsRelatedToGridField() && GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				// The slot is searched in the form designer root of the dynamic layout object
				// itself. With no child named LayoutSlotName, FirstOrDefault returns null and
				// nothing is yielded.
				var layoutVar = (LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (layoutVar != null)
				{
					if (layoutVar.PreferDescriptionAttribute)
					{
						Variable var = new Variable(varPart);
						var.Type = eDBType.VARCHAR;
						yield return new FormVariable(var, "EmptyVariable");
					}
					else if (layoutVar.PreferImageAttribute)
					{
						Variable var = new Variable(varPart);
						var.Type = eDBType.BITMAP;
						yield return new FormVariable(var, "EmptyVariable");
					}
					else if (layoutVar.PreferAttributesBasedOnDomain != null)
					{
						Variable var = new Variable(varPart);
						var.DomainBasedOn = layoutVar.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
						yield return new FormVariable(var, "EmptyVariable");
					}
				}
			}
		}

		/// <summary>
		/// Searches grid variables by internal name first, then SDT variables by internal name or
		/// field, then attributes by internal name or attribute name. The first match wins, so a
		/// variable named like an attribute shadows that attribute. Returns null when nothing
		/// matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>() as BaseGridNode;

			foreach (IGridVariableNode gridVariable in gridNode.GridVariables)
			{
				if (gridVariable.InternalName == this.GridFieldName)
				{
					return gridVariable;
				}
			}
			//Get Grid SDTVariables
			foreach (IGridSDTVariableNode gridSDTVariable in gridNode.GridSDTVariables)
			{
				if (gridSDTVariable.InternalName == this.GridFieldName || gridSDTVariable.Field == this.GridFieldName)
				{
					return gridSDTVariable;
				}
			}
			foreach (IGridAttributeNode gridAttribute in gridNode.GridAttributes)
			{
				if (gridAttribute.InternalName == this.GridFieldName || gridAttribute.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
				{
					return gridAttribute;
				}
			}

			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		/// <summary>
		/// Appends nothing when no column matches. Otherwise the line reuses the column's own grid
		/// control properties, so the summary cell follows the column's responsive breakpoints and
		/// visibility.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem relatedGridField = GetRelatedGridField();
			if (relatedGridField != null)
			{
				Dictionary<string, object> properties = relatedGridField.GetPropertiesForGridControl();
				// The responsive classes are joined with single spaces into one class string.
				properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, relatedGridField.ShowInExtraSmall, relatedGridField.ShowInSmall, relatedGridField.ShowInMedium, relatedGridField.ShowInLarge).ToArray());
				properties["ColVisible"] = relatedGridField.Visible;
				
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(relatedGridField.SelectionSummaryVariableName, relatedGridField.Theme.ToString(), relatedGridField.Description, null, properties));
			}			
		}

		/// <summary>
		/// Does nothing when the slot name is empty or no slot child has that name. Each XML node
		/// matched by the slot's XPath is made read-only and bound either to the column's selection
		/// summary variable with its description as caption, or to the empty variable with a blank
		/// caption.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem relatedGridField = GetRelatedGridField();
				LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode) layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (layoutVariableNode == null)
					return;

				foreach (XmlNode node in xml.SelectNodes(layoutVariableNode.VariableXpathSearchExpression))
				{
					// The attribute must exist before its Value is set below, so it is created
					// when absent.
					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute att = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(att);
					}

					if (relatedGridField != null)
					{
						node.Attributes["labelCaption"].Value = relatedGridField.Description;
						// Unlike labelCaption, "attribute" is not created here, so matched nodes
						// must already carry it.
						node.Attributes["attribute"].Value = "&" + relatedGridField.SelectionSummaryVariableName;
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
		/// Does nothing: this node changes only the layout XML and the variable map.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the slot's "&amp;" variable name to the column's selection summary variable, or to
		/// the empty variable under dynamic layout. Dictionary.Add throws if that key is already
		/// present.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem relatedGridField = GetRelatedGridField();
				LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode) layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				if (relatedGridField != null)
				{
					variableNameMap.Add("&" + layoutVariableNode.GetVariableNameFromId("Variable"), "&" + relatedGridField.SelectionSummaryVariableName);
				}
				else
				{
					if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
					{
						variableNameMap.Add("&" + layoutVariableNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
					}
				}
			}
		}

		/// <summary>
		/// Returns a fixed help page id.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
