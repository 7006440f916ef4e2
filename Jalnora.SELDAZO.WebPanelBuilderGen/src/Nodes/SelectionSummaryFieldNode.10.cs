/*
 * Defines a designer node that binds one grid field into a selection summary, either as a plain
 * grid column or as a slot of a dynamic layout. Every other member builds on GetRelatedGridField,
 * which matches GridFieldName against the parent grid's variables, SDT variables and attributes.
 * AppendAbstractGridWebForm writes a read-only column for the matched field. ApplyTransformation
 * and AddControlsToTransformationMap rebind the layout slot named by LayoutSlotName to the field's
 * summary variable. When no field matches in dynamic layout mode, GetVariables supplies a typed
 * placeholder that the slot binds to instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Web.UI;
using LanviRa.Resources;
using Variable = Artech.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef declares the EmptyVariable placeholder used when no grid field matches; its
	/// name pattern embeds the node's InternalName, so each node gets a distinct variable.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.Private, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// The slot name is appended only in dynamic layout mode with a non-empty slot, so a field
		/// CustomerName in slot Title gives "SelectionSummary_CustomerName (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem gridItem = GetRelatedGridField();
				if (gridItem == null)
				{
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				}
				else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
				{
					return "SelectionSummary_" + gridItem.InternalName + " (" + LayoutSlotName + ")";
				}
				return "SelectionSummary_" + gridItem.InternalName;
			}
		}

		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		public string GridFieldName
		{
			get
			{
				return GetPropertyValue<string>("GridFieldName");
			}
			set
			{
				this.SetPropertyValue("GridFieldName", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LayoutSlotName
		{
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				this.SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// Lists each attribute of the parent grid by attribute name, each plain variable by
		/// internal name and each SDT variable by its Field, which are keys GetRelatedGridField
		/// accepts; other item kinds and other property names yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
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
					{
						yield return new ValuesItem(item.InternalName, item.InternalName);
					}
					else if (item is IGridSDTVariableNode)
					{
						yield return new ValuesItem(((IGridSDTVariableNode)item).Field, ((IGridSDTVariableNode)item).Field);
					}
				}
			}
		}

		/// <summary>
		/// LayoutSlotName is shown only when the parent summary renders through a dynamic layout;
		/// every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName!= "LayoutSlotName") ||(GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
		}

		/// <summary>
		/// A placeholder is produced only when no grid field matches and the summary renders
		/// through a dynamic layout; otherwise the slot binds to the field's own summary variable.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (IsRelatedToGridField())
				yield break;
			SelectionSummaryNode selectionSummaryNode = GetParent<SelectionSummaryNode>();
			if (selectionSummaryNode.GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				yield break;

			// Opens the dynamic layout object's form designer root to find the slot definition
			// whose InternalName equals LayoutSlotName; if there is none, no variable is produced.
			BaseDesignerNode rootElement = (BaseDesignerNode)selectionSummaryNode.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)rootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (layoutDefinitionVariable == null)
				yield break;

			// The placeholder type follows the slot's preference, checked as description, then
			// image, then domain; if none is set, nothing is yielded. Each placeholder is tagged
			// "EmptyVariable" so it matches the class's VariableDef.
			if (layoutDefinitionVariable.PreferDescriptionAttribute)
			{
				Variable descriptionVariable = new Variable(varPart);
				descriptionVariable.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
				yield return new FormVariable(descriptionVariable, "EmptyVariable");
			}
			else if (layoutDefinitionVariable.PreferImageAttribute)
			{
				Variable imageVariable = new Variable(varPart);
				imageVariable.Type = Jalnora.Genexus.Common.eDBType.BITMAP;
				yield return new FormVariable(imageVariable, "EmptyVariable");
			}
			else if (layoutDefinitionVariable.PreferAttributesBasedOnDomain != null)
			{
				Variable formVariable = new Variable(varPart);
				formVariable.DomainBasedOn = layoutDefinitionVariable.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
				yield return new FormVariable(formVariable, "EmptyVariable");
			}
		}

		/// <summary>
		/// Order matters: a variable whose internal name matches wins over an SDT field or
		/// attribute of the same name. SDT variables match on internal name or Field, attributes on
		/// internal name or attribute name; null means nothing matched.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode baseGrid = GetParent<BaseGridNode>();

			foreach (IGridVariableNode item in baseGrid.GridVariables)
			{
				if (item.InternalName != GridFieldName)
					continue;
				return item;
			}
			foreach (IGridSDTVariableNode item in baseGrid.GridSDTVariables)
			{
				if ((item.InternalName != GridFieldName) && (item.Field != GridFieldName))
					continue;
				return item;
			}
			foreach (IGridAttributeNode item in baseGrid.GridAttributes)
			{
				if ((item.InternalName != GridFieldName) && (item.Attribute.GetName(FormDesignerPart.Model) != GridFieldName))
					continue;
				return item;
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		/// <summary>
		/// Writes nothing if no field resolves. Otherwise the field's grid control properties are
		/// overridden: forced read-only, visibility taken from the field and responsive classes
		/// from its four size flags, joined by spaces. The column binds to
		/// SelectionSummaryVariableName, not to the field itself.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridItem = GetRelatedGridField();
			if (gridItem == null)
				return;

			Dictionary<string, object> webPanelProperties = gridItem.GetPropertiesForGridControl();
			webPanelProperties["ColReadOnly"] = true;
			List<string> ctrlClasses = WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridItem.ShowInExtraSmall, gridItem.ShowInSmall, gridItem.ShowInMedium, gridItem.ShowInLarge);
			webPanelProperties["ColumnClass"] = string.Join(" ", ctrlClasses.ToArray());
			webPanelProperties["ColVisible"] = gridItem.Visible;

			sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, gridItem.Theme.ToString(), gridItem.Description, null, webPanelProperties));
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Without a slot name there is nothing in the layout to rebind.
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;
			LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (layoutDefinitionVariable == null)
				return;
			XmlNodeList nodes = xml.SelectNodes(layoutDefinitionVariable.VariableXpathSearchExpression);
			foreach (XmlNode node in nodes)
			{
				IGridItem relatedGridField = GetRelatedGridField();
				// The labelCaption attribute is created first so that both branches below have a
				// target to assign.
				if (node.Attributes["labelCaption"] == null)
				{
					XmlAttribute labelCaptionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(labelCaptionAttribute);
				}
				if (relatedGridField != null)
				{
					// Variable references in the layout carry a leading "&".
					node.Attributes["attribute"].Value = "&" + relatedGridField.SelectionSummaryVariableName;
					node.Attributes["labelCaption"].Value = relatedGridField.Description;
				}
				else
				{
					// Binds to this node's placeholder from GetVariables, so the slot is not left
					// pointing at the layout's own variable.
					node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
					//clean up the label caption
					node.Attributes["labelCaption"].Value = string.Empty;
				}
				// Every matched node is marked read-only, whichever variable it ends up bound to.
				WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// This node does not support HTML form transformation; calling this always throws.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the slot's own "Variable" name to its replacement, both prefixed with "&amp;": the
		/// field's summary variable, or the placeholder in dynamic layout mode. Dictionary.Add
		/// throws if the same key was already added.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			IGridItem gridItem = this.GetRelatedGridField();
			LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode) layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (layoutDefinitionVariable == null)
				return;

			if (gridItem != null)
			{
				variableNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), "&" + gridItem.SelectionSummaryVariableName);
			}
			else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				variableNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
