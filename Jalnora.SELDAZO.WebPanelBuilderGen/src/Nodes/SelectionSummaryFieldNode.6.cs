/*
 * Ties a selection summary entry to one column of the enclosing grid, named by GridFieldName, and
 * optionally to a slot of a dynamic layout, named by LayoutSlotName. GetRelatedGridField finds
 * that column in the parent grid, and almost every other member starts from that lookup. When a
 * column is found, the generated output points at the column's SelectionSummaryVariableName. When
 * none is found and the parent summary renders as a dynamic layout, the "EmptyVariable" declared
 * on the class and typed in GetVariables is used instead. Layout work only happens when
 * LayoutSlotName is set and names a child of the layout node.
 */
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Validation;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.Helpers;
using Jalnora.Core.UI.Helpers.Firewall.WinForms;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Libraries;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.ToolboxEditors;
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
	/// The VariableDef declares an input variable with id "EmptyVariable" whose name pattern
	/// includes the node's InternalName; GetVariables supplies its type and the layout members
	/// refer to it by that id.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), CaptionProperties = "GridFieldName", InternalNameVisible = false)]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.Input, "EmptyVariable_{InternalName}", true)]
	public class  SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		#region InternalCaption
		/// <summary>
		/// A slot suffix is added only when a slot is set and the parent renders as DynamicLayout:
		/// column "Price" with slot "Slot1" gives "SelectionSummary_Price (Slot1)", otherwise
		/// "SelectionSummary_Price". An unbound node shows the not-set message with the slot in
		/// parentheses, even when the slot is empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem field = GetRelatedGridField();
				if (field != null)
				{
					if(string.IsNullOrEmpty(this.LayoutSlotName))
						return "SelectionSummary_" + field.InternalName;
					else
					{
						// With a slot set, the node is expected to sit beneath a
						// SelectionSummaryNode, since the result is read without a null check.
						SelectionSummaryNode parent = GetParent<SelectionSummaryNode>();
						if (parent.GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
							return "SelectionSummary_" + field.InternalName + " (" + this.LayoutSlotName + ")";
						else
							return "SelectionSummary_" + field.InternalName;
					}
				}
				else
				{
					// It's an empty node
					return LanviRa.Resources.Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
				}
			}
		}
		#endregion
		#region GridFieldName
		[BaseDesignerNodeValuesResolver,NodePropertyDefinition]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}
		#endregion GridFieldName

		#region LayoutSlotName
		[NodePropertyDefinition,DefaultValue(""),BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
		#endregion LayoutSlotName

		#region IProvideValuesForProperties Members

		/// <summary>
		/// The names offered for GridFieldName use the same forms GetRelatedGridField matches on:
		/// the model name for attributes, InternalName for variables and Field for SDT variables. A
		/// chosen value therefore resolves back to its column, and grid items of any other kind are
		/// not offered.
		/// </summary>
		public IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "GridFieldName":
					foreach (IGridItem item in GetParent<BaseGridNode>().GridItems)
					{
						if (item is IGridAttributeNode)
						{
							string name = ((IGridAttributeNode)item).Attribute.GetName(FormDesignerPart.Model);
							yield return new ValuesItem(name, name);
						}
						else if (item is IGridVariableNode)
						{
							yield return new ValuesItem(item.InternalName, item.InternalName);
						}
						else if (item is IGridSDTVariableNode)
						{
							yield return new ValuesItem(((IGridSDTVariableNode)item).Field, ((IGridSDTVariableNode)item).Field);
						}
					}
					break;
				// No choices are offered for the slot name, so it is entered by hand.
				case "LayoutSlotName":
					break;
			}
		}
		#endregion
		#region INodeIsVisibleProperty Members

		/// <summary>
		/// LayoutSlotName is shown only while the parent summary renders as DynamicLayout; every
		/// other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LayoutSlotName":
					SelectionSummaryNode selectionSummaryNode = GetParent<SelectionSummaryNode>();
					return (selectionSummaryNode.GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
				default:
					return true;
			}
		}

		#endregion
		#region GetRelatedGridField
		/* 
		 * The related field is looked up in the parent grid node: the variable, SDT field
		 * or attribute named the same as the current node's property "GridFieldName"
		 */
		internal IGridItem GetRelatedGridField()
		{
			// Variables are searched first, then SDT variables, then attributes, and the first
			// match wins. If a variable and an attribute share a name, the variable is returned.
			// Null means nothing matched.
			BaseGridNode grid = GetParent<BaseGridNode>();

			foreach (IGridVariableNode item in grid.GridVariables)
			{
				if (item.InternalName == this.GridFieldName)
				{
					return item;
				}
			}
			foreach (IGridSDTVariableNode item in grid.GridSDTVariables)
			{
				if (item.InternalName == this.GridFieldName
					|| item.Field == this.GridFieldName)
				{
					return item;
				}					
			}
			foreach (IGridAttributeNode item in grid.GridAttributes)
			{
				if (item.InternalName == this.GridFieldName
					|| item.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
				{
					return item;
				}
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Runs the full lookup again on every call.
		/// </summary>
		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		/// <summary>
		/// Writes one grid column line for the bound column and nothing when the node is unbound.
		/// The column's own grid-control properties are copied, then forced read-only, given
		/// responsive classes from its four size flags, and given its visibility.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridItem = GetRelatedGridField();
			if (gridItem != null)
			{
				Dictionary<string, object> extraProps = gridItem.GetPropertiesForGridControl();

				extraProps["ColReadOnly"] = true;
				extraProps["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridItem.ShowInExtraSmall, gridItem.ShowInSmall, gridItem.ShowInMedium, gridItem.ShowInLarge).ToArray());
				extraProps["ColVisible"] = gridItem.Visible;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, gridItem.Theme.ToString(), gridItem.Description, null, extraProps));
			}
		}

		#region ITransformWebLayout Members

		/// <summary>
		/// Every XML element matched by the slot's XPath is rebound to the column's summary
		/// variable and captioned with the column description. When unbound, it is rebound to
		/// EmptyVariable with an empty caption. Either way it is marked readonly.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (String.IsNullOrEmpty(this.LayoutSlotName))
				return;

			// The slot name is looked up among the children of the layout node; if it does not
			// match one, there is nothing to transform.
			LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((n) => { return n.InternalName == this.LayoutSlotName; });
			if (variableNode == null)
				return;

			foreach (XmlNode item in xml.SelectNodes(variableNode.VariableXpathSearchExpression))
			{
				IGridItem field = GetRelatedGridField();

				XmlAttribute labelCaption = item.Attributes["labelCaption"];
				// The caption attribute is created when missing so that the assignments below
				// always find it.
				if (labelCaption == null)
				{
					labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
					item.Attributes.Append(labelCaption);
				}

				if (field != null)
				{
					// The & prefix matches the form of the keys and values written to
					// variableNameMap.
					item.Attributes["attribute"].Value = "&" + field.SelectionSummaryVariableName;
					item.Attributes["labelCaption"].Value = field.Description;
				}
				else
				{
					item.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
					item.Attributes["labelCaption"].Value = String.Empty;
				}

				WebLayoutHelper.SetProperty(item, "readonly", true.ToString());

			}
		}
		#endregion

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the slot's own variable to the column's summary variable or, for an unbound node
		/// under DynamicLayout only, to EmptyVariable. Dictionary.Add throws if the same slot
		/// variable was already mapped, for example by a second node naming the same slot.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem field = GetRelatedGridField();
				LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (varNode == null)
					return;
				if (field != null)
				{
					variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + field.SelectionSummaryVariableName);
				}
				else
				{
					SelectionSummaryNode parent = GetParent<SelectionSummaryNode>();
					if (parent.GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
					{
						variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
					}
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}

		#region IVariablesGenerator Members

		/// <summary>
		/// Declares EmptyVariable only for an unbound node whose parent renders as DynamicLayout; a
		/// bound node uses the column's own summary variable.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			SelectionSummaryFieldNode node = this;

			if (node.IsRelatedToGridField())
				yield break;

			SelectionSummaryNode selectionSummaryNode = node.GetParent<SelectionSummaryNode>();
			if (selectionSummaryNode.GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				yield break;

			// The slot definition is read from the dynamic layout object's own designer part by
			// the same name match used elsewhere, so a missing slot yields no variable.
			LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)selectionSummaryNode.DynamicLayout.GetKBObject(node.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			if (layoutVariable != null)
			{
				// Preferences are checked in order: description gives VARCHAR, then image gives
				// BLOB, then a preferred domain gives a domain-based variable. The first one set
				// wins, and if none is set no variable is produced.
				if(layoutVariable.PreferDescriptionAttribute)
				{
					Variable description = new Variable(varPart);
					description.Type = eDBType.VARCHAR;
					yield return new FormVariable(description, "EmptyVariable");
				}
				else if (layoutVariable.PreferImageAttribute)
				{
					Variable image = new Variable(varPart);
					image.Type = eDBType.BLOB;
					yield return new FormVariable(image, "EmptyVariable");
				}
				else if(layoutVariable.PreferAttributesBasedOnDomain != null)
				{
					Variable domainBased = new Variable(varPart);
					domainBased.DomainBasedOn = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(node.FormDesignerPart.Model) as Domain;
					yield return new FormVariable(domainBased, "EmptyVariable");
				}
			}

		}
		#endregion

	}
}
