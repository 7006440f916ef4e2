/*
 * Binds one column of the parent grid to a slot of a selection summary, so the grid's
 * selection-summary variable for that column can be shown. GetRelatedGridField finds the column by
 * the stored GridFieldName, and the caption, the generated variables, the web form markup and both
 * layout transformations all depend on that lookup. When the parent SelectionSummaryNode renders
 * with a dynamic layout, the named LayoutSlotName slot is pointed at the column's summary
 * variable. If no column matches, the slot is pointed at the private EmptyVariable that the class
 * attribute declares, and GetVariables gives that variable its type from the slot's preferences.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.Framework.Controls;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Procedural;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Jalnora.Genexus.Common;
using LanviRa.Resources;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef( "EmptyVariable", VariableVisibilityType_Enum.Private,"EmptyVariable_{InternalName}",true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode , INodeGetValues, IDynamicLayoutContentNode,INodeIsVisibleProperty, IVariablesGenerator
	{
		#region Properties

		public override string InternalCaption
		{
			get
			{
				// If the stored name matches no column, the caption reads as not set and names the
				// slot. For example, with a matched InternalName "CustomerName", dynamic layout
				// and slot "Left", the caption is "SelectionSummary_CustomerName (Left)"; in any
				// other render mode it is "SelectionSummary_CustomerName".
				IGridItem relatedField = GetRelatedGridField();

				if (relatedField == null)
					 return Messages.SelectionSummaryFieldNotSet  + " (" + LayoutSlotName + ")";

				if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{				
					if (!string.IsNullOrEmpty(LayoutSlotName))
						return "SelectionSummary_" + relatedField.InternalName + " (" + LayoutSlotName + ")";
				}				
				
				return "SelectionSummary_" + relatedField.InternalName;
			}
		}

		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { this.SetPropertyValue("GridFieldName", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		#endregion

		#region IPropertyValuesGenerator Members

		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// Each offered value uses the same form that GetRelatedGridField compares against: the
			// attribute name, the variable's internal name or the SDT field. Grid items of other
			// kinds are skipped, and other property names yield no values.
			if (propertyName == "GridFieldName")
			{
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
			}
		}
		#endregion

		#region IProperty -> property visibility

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only LayoutSlotName is conditional, and it appears just in dynamic layout mode.
			return propertyName != "LayoutSlotName" || GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
		}


		#endregion

		#region IVariablesGenerator Members	

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The placeholder is produced only when no column matches and the summary uses a
			// dynamic layout. The slot is found by name among the UI elements of the layout
			// object's designer part.
			if (!IsRelatedToGridField() && GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement
					.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				if (var != null)
				{
					// The preferences are checked in order: description gives VARCHAR, then image
					// gives BITMAP, then a preferred domain sets DomainBasedOn. If none is set, or
					// no slot has that name, no variable is yielded.
					if (var.PreferDescriptionAttribute)
					{
						Variable v = new Variable(varPart);
						v.Type = eDBType.VARCHAR;
						yield return new FormVariable(v, "EmptyVariable");
					}
					else if (var.PreferImageAttribute)
					{
						Variable v = new Variable(varPart);
						v.Type = eDBType.BITMAP;
						yield return new FormVariable(v, "EmptyVariable");
					}
					else if (var.PreferAttributesBasedOnDomain != null)
					{
						Variable v = new Variable(varPart);
						v.DomainBasedOn = var.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
						yield return new FormVariable(v, "EmptyVariable");
					}
				}
			}
		}
		#endregion

		#region Methods
		internal IGridItem GetRelatedGridField()
		{
			// The search runs over plain variables first, then SDT variables, then attributes, and
			// the first match wins. So a variable and an attribute that share a name resolve to
			// the variable.
			BaseGridNode grid = GetParent<BaseGridNode>();

			foreach (IGridVariableNode item in grid.GridVariables)
			{
				if (item.InternalName == GridFieldName)
					return item;	
			}

			foreach (IGridSDTVariableNode item in grid.GridSDTVariables)
			{
				if (item.InternalName == GridFieldName || item.Field == GridFieldName)
					return item;
			}

			foreach (IGridAttributeNode item in grid.GridAttributes)
			{
				if (item.InternalName == GridFieldName || item.Attribute.GetName(FormDesignerPart.Model) == GridFieldName)
					return item;				
			}

			return null;
		}

		internal bool IsRelatedToGridField()
		{			
			return GetRelatedGridField() != null;
		}

		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem relatedField = GetRelatedGridField();

			Dictionary<string, object> properties; ;

			// Nothing is appended when no column matches.
			if (relatedField != null)
			{
				properties = relatedField.GetPropertiesForGridControl();

				// The column classes come from the field's four responsive visibility flags, with
				// the first two helper arguments fixed to false.
				properties["ColumnClass"] = string.Join(" ",
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false,
					relatedField.ShowInExtraSmall, relatedField.ShowInSmall, relatedField.ShowInMedium, relatedField.ShowInLarge).ToArray());

				properties["ColVisible"] = relatedField.Visible;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(relatedField.SelectionSummaryVariableName, relatedField.Theme.ToString(), relatedField.Description, null, properties));
			}			
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(c => c.InternalName == LayoutSlotName);

				// Every XML node that matches the slot's XPath expression is rewritten to show the
				// summary variable as a read-only field.
				foreach (XmlNode n in xml.SelectNodes(var.VariableXpathSearchExpression))
				{
					IGridItem relatedGridField = GetRelatedGridField();

					XmlAttribute labelCaptionAtt = n.Attributes["labelCaption"];
					// labelCaption is created first when it is absent, so the assignment of the
					// caption after the if/else always finds the attribute.
					if (labelCaptionAtt == null)
					{
						labelCaptionAtt = xml.OwnerDocument.CreateAttribute("labelCaption");
						n.Attributes.Append(labelCaptionAtt);
					}

					// An unmatched column falls back to this node's EmptyVariable placeholder,
					// which only has a type when GetVariables produced one in dynamic layout mode.
					if (relatedGridField == null)
					{
						n.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");											
					}
					else
					{						
						n.Attributes["attribute"].Value = "&"+relatedGridField.SelectionSummaryVariableName;
					}
						
					// When no column matches, the label is blank.
					n.Attributes["labelCaption"].Value = (relatedGridField != null ? relatedGridField.Description: string.Empty);

					n.SetProperty("readonly", true.ToString());
				}
			}

		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// This node only supports the XML layout path and has no HTML form transformation.
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// The key is the slot's own "Variable" name and the value is the variable that
			// replaces it, both prefixed with "&" as in ApplyTransformation.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem relatedGridField = GetRelatedGridField();
				LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				
				if (relatedGridField != null)
				{					
					variableNameMap.Add("&" + var.GetVariableNameFromId( "Variable"), "&" + relatedGridField.SelectionSummaryVariableName);
				}else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{						
						variableNameMap.Add("&" + var.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
				}
			}
		}
		#endregion

		#region IHelpTopicProvider
		public override int GetHelpPageId()
		{
			return 21513;
		}
		#endregion

	}
}
