/*
 * Maps one column of a parent grid into a selection summary. The column is either written as a
 * simple grid variable in the abstract web form or placed into a named slot of a dynamic layout.
 * GridFieldName picks the column, and GetRelatedGridField resolves it; most other members go
 * through that lookup. When no column matches and the parent summary renders as a dynamic layout,
 * GetVariables supplies a placeholder variable shaped by the slot's preferences. The
 * transformation methods then point the slot at that placeholder instead of at the column's
 * summary variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common.Helpers;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.NotVisible, "EmptyVariable_{InternalName}", true)]
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		#region Public Override Properties

		/// <summary>
		/// Falls back to the not-set message plus the slot name. The slot suffix is added only in
		/// dynamic-layout mode with a non-empty slot, so field "Price" in slot "Col1" gives
		/// "SelectionSummary_Price (Col1)", and otherwise just "SelectionSummary_Price".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem relatedGridField = GetRelatedGridField();
				if (relatedGridField == null)
				{
					return Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
				}

				if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(this.LayoutSlotName))
					return "SelectionSummary_" + relatedGridField.InternalName + " (" + this.LayoutSlotName + ")";
				return "SelectionSummary_" + relatedGridField.InternalName;
			}
		}
		#endregion Public Override Properties
		#region Public Properties

		[BaseDesignerNodeValuesResolver()]
		[NodePropertyDefinition()]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { this.SetPropertyValue("GridFieldName", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		#endregion Public Properties

		#region INodeGetValues
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// Only GridFieldName has a value list; any other property name yields an empty
			// sequence.
			if (propertyName == "GridFieldName")
			{
				var gridFields = GetParent<BaseGridNode>().GridItems;
				
				foreach(var item in gridFields)
				{
					string fieldName = null;
					// Attribute columns are offered under their model-resolved name, which
					// GetRelatedGridField also accepts. SDT columns are offered by Field, and
					// other column kinds are left out of the list.
					if (item is IGridAttributeNode)
					{
						fieldName = (item as IGridAttributeNode).Attribute.GetName(this.FormDesignerPart.Model);
					}
					else if (item is IGridVariableNode)
					{
						fieldName = (item as IGridVariableNode).InternalName;
					}
					else if (item is IGridSDTVariableNode)
					{
						yield return new ValuesItem((item as IGridSDTVariableNode).Field, (item as IGridSDTVariableNode).Field);						
						continue;
					}
					else
					{
						// Not supported for now
						continue;
					}

					yield return new ValuesItem(fieldName, fieldName);
				}
			}
		}
		
		#endregion INodeGetValues
		#region INodeIsVisibleProperty
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{			
			// LayoutSlotName is shown only when the parent summary renders as a dynamic layout;
			// every other property stays visible.
			return propertyName != "LayoutSlotName" || this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
		}
		#endregion INodeIsVisibleProperty
		#region IVariablesGenerator
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A placeholder is produced only for an unmatched field in dynamic-layout mode. The
			// slot is found by name among the children of the dynamic layout object's UI elements
			// node.
			if (!IsRelatedToGridField() && this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				// Attempt to find Layout Slot
				LayoutDefinitionVariableNode field = (LayoutDefinitionVariableNode)((BaseDesignerNode)this.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(
					n => ((n.InternalName == this.LayoutSlotName)));
				// An unknown slot name yields no placeholder, and the later transformations still
				// run.
				if (field == null)
					yield break;

				Variable v;
				// The preferences are checked in order: description gives VARCHAR, image gives
				// BITMAP, and a domain makes the variable based on that domain. If none is set,
				// nothing is yielded, so at most one variable is produced.
				if (field.PreferDescriptionAttribute)
				{
					v = new Variable(varPart);
					v.Type = eDBType.VARCHAR;

					yield return new FormVariable(v, "EmptyVariable");
				}
				else if (field.PreferImageAttribute)
				{
					v = new Variable(varPart);
					v.Type = eDBType.BITMAP;

					yield return new FormVariable(v, "EmptyVariable");
				}
				else if (field.PreferAttributesBasedOnDomain != null)
				{
					v = new Variable(varPart);
					v.DomainBasedOn = ((field.PreferAttributesBasedOnDomain as BasedOnReference).GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Domain);
					yield return new FormVariable(v, "EmptyVariable");
				}
			}
		}
		#endregion IVariablesGenerator

		#region Internal methods
		/// <summary>
		/// Variables are searched first by internal name, then SDT variables by internal name or
		/// field, then attributes by internal name or resolved name. The first match wins, so a
		/// variable and an attribute both matching "Price" return the variable; with no match the
		/// result is null.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode relatedGrid = GetParent<BaseGridNode>();
			foreach (IGridVariableNode item in relatedGrid.GridVariables)
			{
				if (item.InternalName == GridFieldName)
				{
					return item;
				}
			}

			foreach (IGridSDTVariableNode item in relatedGrid.GridSDTVariables)
			{
				if (item.InternalName == GridFieldName || item.Field == GridFieldName)
				{
					return item;
				}
			}

			foreach (IGridAttributeNode item in relatedGrid.GridAttributes)
			{
				if (item.InternalName == GridFieldName || 
					item.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName)
				{
					return item;
				}
			}
			return null;
		}
		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}
		/// <summary>
		/// Writes nothing when the field is unresolved. Otherwise it appends one grid-variable HTML
		/// fragment built from the column's summary variable, theme, description and control
		/// properties.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem relatedGridField = GetRelatedGridField();
			if (relatedGridField != null)
			{
				var props = relatedGridField.GetPropertiesForGridControl();
				// The column class comes from the field's per-size visibility flags, joined with
				// spaces, and ColVisible mirrors the field's Visible value.
				props["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, relatedGridField.ShowInExtraSmall, relatedGridField.ShowInSmall, relatedGridField.ShowInMedium, relatedGridField.ShowInLarge).ToArray());
				props["ColVisible"] = relatedGridField.Visible;

				string html = WebLayoutHelper.SimpleGridVariable(relatedGridField.SelectionSummaryVariableName, relatedGridField.Theme.ToString(), relatedGridField.Description, null, props);

				sb.AppendLine(html);
			}
		}
		#endregion Internal methods
		#region Override methods
		/// <summary>
		/// Rewrites every XML node that the slot's XPath selects so it shows either the column's
		/// summary variable or the placeholder, and makes it read-only.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				// Try to find layout slot
				LayoutDefinitionVariableNode existingVariableMap = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				foreach (var item in xml.SelectNodes(existingVariableMap.VariableXpathSearchExpression))
				{
					// The lookup is repeated for each matched node and gives the same result each
					// time.
					IGridItem relatedGridField = GetRelatedGridField();

					var displayLabel = ((XmlNode)item).Attributes["labelCaption"];
					// A missing labelCaption is created first so the assignments below always find
					// the attribute.
					if (displayLabel == null)
					{							
						var att = xml.OwnerDocument.CreateAttribute("labelCaption");
						((XmlNode)item).Attributes.Append(att);
					}

					// A related field supplies the &-prefixed summary variable and its description
					// as the label. Otherwise the placeholder is bound and the label is emptied.
					if (relatedGridField != null)
					{
						((XmlNode)item).Attributes["attribute"].Value = "&" + relatedGridField.SelectionSummaryVariableName;
						((XmlNode)item).Attributes["labelCaption"].Value = relatedGridField.Description;
					}
					else
					{
						((XmlNode)item).Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
						// Clear label
						((XmlNode)item).Attributes["labelCaption"].Value = String.Empty;
					}

					WebLayoutHelper.SetProperty((XmlNode)item, "readonly", bool.TrueString);
				}
			}
		}
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Only the XML transformation path is supported for this node.
			throw new NotSupportedException();
		}
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// With an empty slot name nothing is mapped. Otherwise the slot's own "Variable" name
			// is mapped to the replacement, both &-prefixed.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem relatedGridField = GetRelatedGridField();
				LayoutDefinitionVariableNode existingVariableMap = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				// When no field matches and the summary is not a dynamic layout, no entry is
				// added, because GetVariables creates no placeholder in that case.
				if (relatedGridField != null)
				{
					variableNameMap.Add("&" + existingVariableMap.GetVariableNameFromId("Variable"), "&" + relatedGridField.SelectionSummaryVariableName);
				}
				else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + existingVariableMap.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}
		public override int GetHelpPageId()
		{
			return 21513;
		}
		#endregion Override methods
	}
}
