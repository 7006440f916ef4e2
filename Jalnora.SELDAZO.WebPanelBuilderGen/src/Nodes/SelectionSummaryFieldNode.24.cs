/*
 * Binds one field of the enclosing grid to the selection summary, matching GridFieldName against
 * the grid's variables, SDT variables and attributes. When the parent SelectionSummaryNode renders
 * as a dynamic layout, LayoutSlotName picks a variable slot in the layout definition.
 * ApplyTransformation rewrites the slot's XML elements to point at the matched field's selection
 * summary variable, or at the EmptyVariable placeholder when nothing matches.
 * AddControlsToTransformationMap records the same renaming in the variable name map. GetVariables
 * types the placeholder from the slot's preferences, and AppendAbstractGridWebForm emits a grid
 * column for a matched field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// EmptyVariable, named from InternalName, is the placeholder that GetVariables types and that
	/// both transformations target when GridFieldName matches no grid field.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName"),
	 VariableDef("EmptyVariable", VariableVisibilityType_Enum.UsedForLayout, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <inheritdoc />
		public override string InternalCaption
		{
			get
			{
				IGridItem gridSummaryField = GetRelatedGridField();

				if (gridSummaryField == null)
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";

				// The slot name is appended only for dynamic layout rendering with a non-empty
				// slot, so the same field shows as "SelectionSummary_X (Slot)" there and
				// "SelectionSummary_X" otherwise.
				if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					if (!string.IsNullOrEmpty(LayoutSlotName))
						return "SelectionSummary_" + gridSummaryField.InternalName + " (" + LayoutSlotName + ")";
				}

				return "SelectionSummary_" + gridSummaryField.InternalName;
			}
		}

		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// Only GridFieldName gets a value list; any other property name yields nothing.
			if (propertyName != "GridFieldName")
				yield break;

			BaseGridNode la = GetParent<BaseGridNode>();

			foreach (var item in la.GridItems)
			{
				// Attributes are offered by attribute name, variables by internal name and SDT
				// variables by Field, which are names GetRelatedGridField accepts; other grid item
				// kinds are skipped.
				if (item is IGridAttributeNode)
				{
					string attributeName = (item as IGridAttributeNode).Attribute.GetName(FormDesignerPart.Model);
					yield return new ValuesItem(attributeName, attributeName);
				}
				else if (item is IGridVariableNode)
				{
					yield return new ValuesItem(item.InternalName, item.InternalName);
				}
				else if (item is IGridSDTVariableNode)
				{
					var variable = (item as IGridSDTVariableNode);
					yield return new ValuesItem(variable.Field, variable.Field);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// LayoutSlotName is shown only when the parent renders as a dynamic layout; every
			// other property is always visible.
			return (propertyName != "LayoutSlotName" || GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A matched grid field uses its own selection summary variable, so no placeholder is
			// needed.
			if (IsRelatedToGridField())
				yield break;

			if (GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				yield break;

			// The slot is looked up by internal name among the children of the UI elements node in
			// the dynamic layout object's form designer part.
			List<BaseDesignerNode> childrenLayout = GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.ToList();
			var layoutVariable = (LayoutDefinitionVariableNode)childrenLayout.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (layoutVariable == null)
				yield break;

			// Preferences are checked in order: description gives VARCHAR, then image gives
			// BITMAP, then a domain gives a domain-based variable. At most one variable is
			// returned, and none when no preference is set.
			if (layoutVariable.PreferDescriptionAttribute)
			{
				var variableExt = new Variable(varPart);
				variableExt.Type = eDBType.VARCHAR;
				yield return new FormVariable(variableExt, "EmptyVariable");
				yield break;
			}

			if (layoutVariable.PreferImageAttribute)
			{
				var variableImage = new Variable(varPart);
				variableImage.Type = eDBType.BITMAP;
				yield return new FormVariable(variableImage, "EmptyVariable");
				yield break;
			}

			if (layoutVariable.PreferAttributesBasedOnDomain != null)
			{
				var varDomain = new Variable(varPart);
				varDomain.DomainBasedOn = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
				yield return new FormVariable(varDomain, "EmptyVariable");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal IGridItem GetRelatedGridField()
		{
			var la = GetParent<BaseGridNode>();

			// Search order is grid variables by internal name, then SDT variables by internal name
			// or Field, then attributes by internal name or attribute name; the first match wins.
			// For example, if a variable and an attribute are both named "Total", the variable is
			// returned.
			foreach (var item in la.GridVariables)
			{
				if (item.InternalName != GridFieldName)
					continue;

				return item;
			}

			foreach (var item in la.GridSDTVariables)
			{
				if (item.InternalName != GridFieldName && item.Field != GridFieldName)
					continue;
				return item;
			}

			foreach (var item in la.GridAttributes)
			{
				if (item.InternalName != GridFieldName && item.Attribute.GetName(FormDesignerPart.Model) != GridFieldName)
					continue;

				return item;
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsRelatedToGridField()
		{
			return (GetRelatedGridField() != null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem genItem = GetRelatedGridField();
			if (genItem != null)
			{
				// Starts from the item's own grid control properties, then overrides the
				// responsive column classes and column visibility before emitting a column bound
				// to SelectionSummaryVariableName. Nothing is emitted when no grid field matches.
				Dictionary<string, object> propertiesForGridControl = genItem.GetPropertiesForGridControl();
				propertiesForGridControl["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, genItem.ShowInExtraSmall, genItem.ShowInSmall, genItem.ShowInMedium, genItem.ShowInLarge).ToArray());
				propertiesForGridControl["ColVisible"] = genItem.Visible;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(genItem.SelectionSummaryVariableName, genItem.Theme.ToString(), genItem.Description, null, propertiesForGridControl));
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{ 
			// Without a slot name there is nothing to bind, so the XML is left untouched.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem gridSummaryField = GetRelatedGridField();

				var layoutVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				if (layoutVariable == null)
					return;

				// Every element matched by the slot's XPath expression is rebound, not just the
				// first.
				foreach (XmlNode node in xml.SelectNodes(layoutVariable.VariableXpathSearchExpression))
				{
					// labelCaption is created when absent so both branches below can assign it.
					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute attrAnchor = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(attrAnchor);
					}

					if (gridSummaryField != null)
					{
						// The "&" prefix marks the value as a variable reference.
						node.Attributes["attribute"].Value = "&" + gridSummaryField.SelectionSummaryVariableName;
						
						node.Attributes["labelCaption"].Value = gridSummaryField.Description;
					}
					else
					{
						// With no matching grid field, the slot shows the EmptyVariable
						// placeholder with a blank caption.
						node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");

						node.Attributes["labelCaption"].Value = string.Empty;
					}
					// Each rebound element is made read-only.
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// HTML form transformation is not supported by this node; any call throws
			// NotSupportedException.
			throw new NotSupportedException();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem gridSummaryField = GetRelatedGridField();

				var layoutVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				if (layoutVariable == null)
					return;

				if (gridSummaryField != null)
				{
					// Maps the slot's "Variable" name to the grid field's summary variable.
					// Dictionary.Add throws ArgumentException if that key is already in the map.
					variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"), "&" + gridSummaryField.SelectionSummaryVariableName);
					return;
				}
				// The placeholder mapping is added only for dynamic layout rendering, matching the
				// case where GetVariables can create the EmptyVariable.
				if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
