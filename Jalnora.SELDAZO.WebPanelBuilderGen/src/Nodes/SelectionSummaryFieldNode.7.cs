/*
 * Ties one selection-summary entry to a field of the enclosing grid, named by GridFieldName, and
 * renders it as a read-only grid column or into a named slot of the parent's dynamic layout.
 * GetRelatedGridField is the shared lookup that the caption, variable generation, web-form output
 * and both layout transformations rely on. When no grid field matches and the parent renders as
 * DynamicLayout, GetVariables declares an EmptyVariable typed from the slot's preferences.
 * ApplyTransformation and AddControlsToTransformationMap then bind the slot to that variable
 * instead of a summary variable. The node keeps no state of its own beyond its property values.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using LanviRa.Resources;
using Artech.Architecture.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef declares the EmptyVariable that GetVariables creates and that
	/// GetVariableNameFromId("EmptyVariable") names further down.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "GridFieldName"
		)]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.System, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		#region Properties

		/// <summary>
		/// Three outcomes, e.g. field CustomerName in slot Slot1 under DynamicLayout gives
		/// "SelectionSummary_CustomerName (Slot1)". The same field without DynamicLayout, or with
		/// an empty slot, gives "SelectionSummary_CustomerName".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem relatedGridField = GetRelatedGridField();

				if (relatedGridField == null)
				{
					// The slot name is appended even when empty, so an unset node with no slot
					// ends in " ()".
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				}
				else if ((base.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout) && !String.IsNullOrEmpty(LayoutSlotName))
				{
					return "SelectionSummary_" + relatedGridField.InternalName + " (" + LayoutSlotName + ")";
				}

				return "SelectionSummary_" + relatedGridField.InternalName;
			}
		}

		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		public string GridFieldName
		{
			get
			{
				return base.GetPropertyValue<string>("GridFieldName");
			}
			set
			{
				this.SetPropertyValue("GridFieldName", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get
			{
				return base.GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				this.SetPropertyValue("LayoutSlotName", value);
			}
		}

		#endregion

		#region Interfaces

		/// <summary>
		/// Offers names in grid order: attributes by model attribute name, plain variables by
		/// internal name, SDT variables by Field. GetRelatedGridField accepts each of these keys,
		/// so any offered value resolves back to its item. Any other property name yields nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem gridItem in this.GetParent<BaseGridNode>().GridItems)
				{
					if (gridItem is IGridAttributeNode)
					{
						IGridAttributeNode gridAttribute = gridItem as IGridAttributeNode;
						string attributeName = gridAttribute.Attribute.GetName(FormDesignerPart.Model);
						yield return new ValuesItem(attributeName, attributeName);
					}
					else if (gridItem is IGridVariableNode)
					{
						yield return new ValuesItem(gridItem.InternalName, gridItem.InternalName);
					}
					else if (gridItem is IGridSDTVariableNode)
					{
						IGridSDTVariableNode gridVariable = gridItem as IGridSDTVariableNode;
						yield return new ValuesItem(gridVariable.Field, gridVariable.Field);
					}
				}
			}
		}

		/// <summary>
		/// LayoutSlotName is shown only when the parent renders as DynamicLayout; every other
		/// property is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName != "LayoutSlotName") || (base.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
		}

		/// <summary>
		/// Yields at most one variable, and only for an unresolved field under DynamicLayout. Slot
		/// preferences are tested in order description, image, domain, and the first set one
		/// decides the variable's type. With none set, or no matching slot, nothing is yielded.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (!IsRelatedToGridField() && (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout))
			{
				// The slot is found by name among the UI elements of the dynamic layout object's
				// designer part; the first match wins.
				LayoutDefinitionVariableNode layoutNode = (LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault((n => n.InternalName == LayoutSlotName));
				if (layoutNode == null)
				{
					yield break;
				}

				if (layoutNode.PreferDescriptionAttribute)
				{
					Variable varSDTDescription = new Variable(varPart);
					varSDTDescription.Type = (eDBType)5;
					yield return new FormVariable(varSDTDescription, "EmptyVariable");
				}
				else if (layoutNode.PreferImageAttribute)
				{
					Variable varSDTImage = new Variable(varPart);
					varSDTImage.Type = (eDBType)7;
					yield return new FormVariable(varSDTImage, "EmptyVariable");
				}
				else if (layoutNode.PreferAttributesBasedOnDomain != null)
				{
					Variable varSDT = new Variable(varPart);
					// The "as Domain" cast leaves DomainBasedOn null when the resolved object is
					// not a Domain.
					varSDT.DomainBasedOn = ((BasedOnReference)layoutNode.PreferAttributesBasedOnDomain).GetTypedObject(FormDesignerPart.Model) as Domain;
					yield return new FormVariable(varSDT, "EmptyVariable");
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Searches plain variables, then SDT variables, then attributes, and returns the first
		/// match. A variable whose internal name equals an attribute's name therefore wins over
		/// that attribute. Nothing is cached, so each call walks the grid again.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode gridNode = base.GetParent<BaseGridNode>();

			foreach (IGridVariableNode gridVariable in gridNode.GridVariables)
			{
				if (gridVariable.InternalName == this.GridFieldName)
				{
					return gridVariable;
				}
			}

			foreach (IGridSDTVariableNode gridVariable in gridNode.GridSDTVariables)
			{
				if ((gridVariable.InternalName == this.GridFieldName) || (gridVariable.Field == this.GridFieldName))
				{
					return gridVariable;
				}
			}

			foreach (IGridAttributeNode gridAttribute in gridNode.GridAttributes)
			{
				if ((gridAttribute.InternalName == this.GridFieldName) || (gridAttribute.Attribute.GetName(FormDesignerPart.Model) == this.GridFieldName))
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
		/// Emits one grid-column line for the summary variable, or nothing when the field is
		/// unresolved.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem relatedGridField = this.GetRelatedGridField();
			if (relatedGridField == null)
			{
				return;
			}

			// The field's own column properties are reused, then overridden: the column is forced
			// read-only and takes its responsive classes and visibility from the field.
			Dictionary<string, object> dictionary = relatedGridField.GetPropertiesForGridControl();
			dictionary["ColReadOnly"] = true;
			string text = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, relatedGridField.ShowInExtraSmall, relatedGridField.ShowInSmall, relatedGridField.ShowInMedium, relatedGridField.ShowInLarge).ToArray());
			dictionary["ColumnClass"] = text;
			dictionary["ColVisible"] = relatedGridField.Visible;

			sb.AppendLine(WebLayoutHelper.SimpleGridVariable(relatedGridField.SelectionSummaryVariableName, relatedGridField.Theme.ToString(), relatedGridField.Description, null, dictionary));
		}

		#endregion

		#region IDynamicLayoutContentNode Members

		/// <summary>
		/// Rebinds every XML element matched by the slot's XPath to the summary variable, or to the
		/// EmptyVariable with an empty label. A node with no slot name leaves the XML untouched.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			foreach (XmlNode varNode in xml.SelectNodes(node.VariableXpathSearchExpression))
			{
				IGridItem itemByName = GetRelatedGridField();

				// labelCaption is created first so the assignments below always find the
				// attribute.
				if (varNode.Attributes["labelCaption"] == null)
				{
					XmlAttribute att = xml.OwnerDocument.CreateAttribute("labelCaption");
					varNode.Attributes.Append(att);
				}

				if (itemByName == null)
				{
					varNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
					varNode.Attributes["labelCaption"].Value = string.Empty;
				}
				else
				{
					varNode.Attributes["attribute"].Value = "&" + itemByName.SelectionSummaryVariableName;
					varNode.Attributes["labelCaption"].Value = itemByName.Description;
				}

				// The bound control is always set read-only, whichever variable it shows.
				WebLayoutHelper.SetProperty(varNode, "readonly", true.ToString());
			}
		}

		/// <summary>
		/// Intentionally leaves the HTML form unchanged for this node.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		#endregion

		#region IDynamicLayoutContentNode Members

		/// <summary>
		/// Maps the slot's own variable name to the summary variable, or, for an unresolved field
		/// under DynamicLayout, to the EmptyVariable that GetVariables declares. Dictionary.Add
		/// throws if that slot variable is already mapped.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem gridField = this.GetRelatedGridField();
				LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (gridField != null)
				{
					variableNameMap.Add("&" + node.GetVariableNameFromId("Variable"), "&" + gridField.SelectionSummaryVariableName);
				}
				else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + node.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
				}
			}
		}

		#endregion

		#region IHelpIndex Members

		/// <summary>
		/// Returns a constant that does not depend on the node's properties.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21513;
		}

		#endregion

	}
}
