/*
 * Binds one field of the parent grid to a selection-summary display. The field is found by
 * matching GridFieldName against the grid's items, and the match drives the caption, the offered
 * property values and the output. In a grid web form the node appends one grid variable line. When
 * the parent SelectionSummaryNode renders through a dynamic layout, the slot named LayoutSlotName
 * is rewritten to show the field's selection-summary variable. If no field matches, the slot shows
 * the placeholder EmptyVariable that GetVariables declares instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Properties;
using System.Xml;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.Common.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.ReferencedInForm, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// Three cases. No matching field gives the not-set message plus the slot name. In dynamic
		/// layout mode with a slot set, e.g. field Price and slot Slot1, the caption is
		/// "SelectionSummary_Price (Slot1)". Otherwise the slot part is dropped.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem relatedGridField = GetRelatedGridField();

				if (relatedGridField == null)
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				else if ((GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout) && (!String.IsNullOrEmpty(LayoutSlotName)))
					return "SelectionSummary_" + relatedGridField.InternalName + " (" + LayoutSlotName + ")";
				else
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

		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
	

		/// <summary>
		/// For GridFieldName this yields one entry per attribute, variable or SDT variable item of
		/// the parent grid, using the attribute's name resolved through the model, the variable's
		/// internal name or the SDT field. These are the names GetRelatedGridField matches on.
		/// Other item kinds are skipped, and any other property yields nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "GridFieldName":
					foreach (IGridItem node in GetParent<BaseGridNode>().GridItems)
					{
						if (node is IGridAttributeNode)
						{
							String attName = ((IGridAttributeNode)node).Attribute.GetName(FormDesignerPart.Model);
							yield return new ValuesItem(attName, attName);
						}
						else if (node is IGridVariableNode)
						{
							yield return new ValuesItem(node.InternalName, node.InternalName);
						}
						else if (node is IGridSDTVariableNode)
						{
							IGridSDTVariableNode gridSDTVariable = (IGridSDTVariableNode)node;
							yield return new ValuesItem(gridSDTVariable.Field, gridSDTVariable.Field);
						}
					}
					break;
				default:
					yield break;
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// LayoutSlotName is shown only when the parent renders through a dynamic layout; every
			// other property stays visible.
			if (propertyName == "LayoutSlotName")
				return GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			return true;
		}

		/// <summary>
		/// Declares the placeholder only when no grid field matches and the parent uses a dynamic
		/// layout. The id "EmptyVariable" ties it to the VariableDef on the class, whose name
		/// pattern includes InternalName.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (IsRelatedToGridField() == false)
			{
				SelectionSummaryNode ssNode = this.GetParent<SelectionSummaryNode>();
				if (ssNode.GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					// The slot is looked up by name in the dynamic layout's own designer part. If
					// no child matches, node is null and no placeholder variable is made.
					LayoutDefinitionVariableNode node = ssNode.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).
															Parts.Get<FormDesignerPart>().RootElement.
															GetChildByType<LayoutDefinitionUIElementsNode>().
															Children.
															FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

					if (node == null)
						yield break;

					// The slot's preferences are checked in this order: description gives VARCHAR,
					// image gives BLOB, and a domain gives a domain-based variable. If none is
					// set, no variable is yielded.
					if (node.PreferDescriptionAttribute)
					{
						Jalnora.Genexus.Common.Variable variable = new Variable(varPart);
						variable.Type = eDBType.VARCHAR;
						yield return new FormVariable(variable, "EmptyVariable");
					}

					else if (node.PreferImageAttribute)
					{
						Jalnora.Genexus.Common.Variable variable = new Variable(varPart);
						variable.Type = eDBType.BLOB;
						yield return new FormVariable(variable, "EmptyVariable");
					}
					else if (node.PreferAttributesBasedOnDomain != null)
					{
						//Variable has a domain
						Jalnora.Genexus.Common.Variable variable = new Variable(varPart);
						// The "as" cast leaves DomainBasedOn null when the resolved object is not
						// a Domain.
						variable.DomainBasedOn = (node.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain);
						yield return new FormVariable(variable, "EmptyVariable");
					}
				}

			}

			yield break;
		}

		/// <summary>
		/// Searches plain variables first, then SDT variables by internal name or field, then
		/// attributes by internal name or resolved attribute name. The first hit wins, so a
		/// variable takes precedence over an attribute with the same name. Returns null when
		/// nothing matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();

			foreach (IGridVariableNode variable in grid.GridVariables)
			{
				if (variable.InternalName == GridFieldName)
					return variable;
			}

			foreach (IGridSDTVariableNode variable in grid.GridSDTVariables)
			{
				if (variable.InternalName == GridFieldName)
					return variable;
				if (variable.Field == GridFieldName)
					return variable;
			}

			foreach (IGridAttributeNode attribute in grid.GridAttributes)
			{
				if (attribute.InternalName == GridFieldName)
					return attribute;
				String attName = attribute.Attribute.GetName(this.FormDesignerPart.Model);
				if (attName == GridFieldName)
					return attribute;
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		/// <summary>
		/// Does nothing when no field matches. The item's own control properties are reused, except
		/// that ColumnClass is replaced by responsive classes built from its four show flags and
		/// joined with spaces, and ColVisible is replaced by its visibility.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridItem = GetRelatedGridField();
			if (gridItem != null)
			{
				Dictionary<string, object> properties = gridItem.GetPropertiesForGridControl();
				properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridItem.ShowInExtraSmall, gridItem.ShowInSmall, 
							gridItem.ShowInMedium, gridItem.ShowInLarge).ToArray());
				properties["ColVisible"] = gridItem.Visible;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, 
					gridItem.Theme.ToString(),
					gridItem.Description, null, properties));
			} 
		}

		/// <summary>
		/// Returns without changes when no slot name is set or the layout has no slot with that
		/// name.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (String.IsNullOrEmpty(LayoutSlotName))
				return;

			IGridItem gridItem = GetRelatedGridField();
			LayoutDefinitionVariableNode variableNode = layoutNode.Children.
										FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
		
			if (variableNode == null)
				return;

			// Every node that matches the slot's search expression is rewritten, so one slot can
			// map to several controls. If no slot has a name equal to LayoutSlotName, the method
			// returns above.
			foreach (XmlNode node in xml.SelectNodes(variableNode.VariableXpathSearchExpression))
			{
				// The labelCaption attribute is created first so the assignments below always find
				// it.
				if (node.Attributes["labelCaption"] == null)
				{
					XmlAttribute attr = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(attr);
				}

				// With no matching field, the control points to this node's placeholder variable
				// and gets an empty label.
				if (gridItem == null)
				{
					node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
					node.Attributes["labelCaption"].Value = String.Empty;
				}
				else
				{
					node.Attributes["attribute"].Value = "&" + gridItem.SelectionSummaryVariableName;
					node.Attributes["labelCaption"].Value = gridItem.Description;
				}
				// Every rewritten control is made read-only.
				node.SetProperty("readonly", true.ToString());
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// HTML forms are not handled by this node; only the XML transformation above rewrites
			// slots.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the slot's own "Variable" name to the replacement variable. Dictionary.Add throws
		/// ArgumentException if that slot variable is already a key.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, 
			Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem gridItem = GetRelatedGridField();
				LayoutDefinitionVariableNode variableNode = layoutNode.Children.
											FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

				if (variableNode == null)
					return;

				if (gridItem != null)
					variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), "&" + gridItem.SelectionSummaryVariableName);
				else
				{
					// The placeholder is mapped only in dynamic layout mode, the same mode in
					// which GetVariables may declare it.
					if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
						variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
