/*
 * Binds one field of a selection summary to a field of the enclosing grid, or to a placeholder
 * variable when no grid field matches. GridFieldName is resolved against the parent grid's
 * variables, SDT variables and attributes, and GetValues offers the same names as choices. When
 * the parent SelectionSummaryNode renders as DynamicLayout, LayoutSlotName picks a slot in the
 * layout definition. GetVariables, ApplyTransformation and AddControlsToTransformationMap then
 * point that slot either at the grid field's SelectionSummaryVariableName or at the variable
 * declared under the id "EmptyVariable".
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Nodes;
using System.Collections.Generic;
using System.Xml;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM.CoreElements;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using System.Linq;
using Jalnora.SELDAZO.Common.Extension.Composite;
using System.Text;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts.UC;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef attribute declares the "EmptyVariable" id whose name is built from
	/// InternalName; GetVariables supplies its type, and the transformation methods resolve it with
	/// GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.External, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// The caption has three cases. With no matched grid field it shows the not-set message
		/// plus the slot. In DynamicLayout mode with a slot, a field named Amount in slot S1 gives
		/// "SelectionSummary_Amount (S1)". Otherwise only "SelectionSummary_Amount" is shown.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem relatedGridField = GetRelatedGridField();

				if (relatedGridField == null)
					return Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
				if ((GetParent<SelectionSummaryNode>() as SelectionSummaryNode).GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(this.LayoutSlotName))
					return "SelectionSummary_" + relatedGridField.InternalName + " (" + this.LayoutSlotName + ")";
				return "SelectionSummary_" + relatedGridField.InternalName;
			}
		}
		
		/// <summary>
		/// The stored text is matched by GetRelatedGridField against an item's InternalName, an SDT
		/// item's Field or an attribute's name.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeValuesResolver]
		public string GridFieldName
		{
			get
			{
				return GetPropertyValue<string>("GridFieldName");
			}
			set
			{
				SetPropertyValue("GridFieldName", value);
			}
		}
		
		/// <summary>
		/// Names a child of the layout definition's UI elements and is shown only when the parent
		/// renders as DynamicLayout.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LayoutSlotName
		{
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}
		
		/// <summary>
		/// Attribute items are offered by attribute name, variables by InternalName and SDT
		/// variables by Field. Other item kinds and other property names yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				BaseGridNode baseGridNode = GetParent<BaseGridNode>();
				foreach(IGridItem gridItem in baseGridNode.GridItems)
				{
					if (gridItem is IGridAttributeNode)
					{
						string gridItemName = (gridItem as IGridAttributeNode).Attribute.GetName(FormDesignerPart.Model);
						yield return new ValuesItem(gridItemName, gridItemName);
					}
					else if (gridItem is IGridVariableNode)
						yield return new ValuesItem(gridItem.InternalName, gridItem.InternalName);
					else if (gridItem is IGridSDTVariableNode)
						yield return new ValuesItem((gridItem as IGridSDTVariableNode).Field, (gridItem as IGridSDTVariableNode).Field);
				}
			}
		}
		
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "LayoutSlotName")
			{
				return (GetParent<SelectionSummaryNode>() as SelectionSummaryNode).GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;	
			}
			return true;
		}
		
		/// <summary>
		/// Yields a variable only when no grid field matches and the parent uses DynamicLayout. Its
		/// type follows the slot's preferences in this order: description gives VARCHAR, image
		/// gives BITMAP, then a domain. If the slot sets none of them, nothing is yielded.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (IsRelatedToGridField())
				yield break;

			if ((GetParent<SelectionSummaryNode>() as SelectionSummaryNode).GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				yield break;

			// Finds the slot by InternalName among the UI elements of the dynamic layout object's
			// designer part.
			LayoutDefinitionVariableNode layoutVarNode = GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
			if (layoutVarNode.PreferDescriptionAttribute)
			{
				Variable txtVar = new Variable(varPart) { Type = eDBType.VARCHAR };
				yield return new FormVariable(txtVar, "EmptyVariable");
			}
			else if (layoutVarNode.PreferImageAttribute)
			{
				Variable imgVar = new Variable(varPart) { Type = eDBType.BITMAP };
				yield return new FormVariable(imgVar, "EmptyVariable");
			}
			else if (layoutVarNode.PreferAttributesBasedOnDomain != null)
			{
				Variable domainBasedVar = new Variable(varPart);
				domainBasedVar.DomainBasedOn = layoutVarNode.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
				yield return new FormVariable(domainBasedVar, "EmptyVariable");
			}
		}
		
		/// <summary>
		/// The search runs over plain variables first (by InternalName), then SDT variables (by
		/// InternalName or Field), then attributes (by InternalName or attribute name). The first
		/// match wins, so a variable sharing a name with an attribute is chosen over it. Returns
		/// null when nothing matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			
			foreach(IGridVariableNode gridVariable in gridNode.GridVariables)
			{
				if (gridVariable.InternalName == this.GridFieldName)
					return gridVariable as IGridItem;
			}
			foreach(IGridSDTVariableNode gridSDTVariable in gridNode.GridSDTVariables)
			{
				if (gridSDTVariable.InternalName == this.GridFieldName || (gridSDTVariable as IGridSDTVariableNode).Field == this.GridFieldName)
					return gridSDTVariable as IGridItem;
			}
			foreach(IGridAttributeNode gridAttribute in gridNode.GridAttributes)
			{
				if (gridAttribute.InternalName == this.GridFieldName || (gridAttribute as IGridAttributeNode).Attribute.GetName(FormDesignerPart.Model) == this.GridFieldName)
					return gridAttribute as IGridItem;
			}
			return null;
		}
		
		internal bool IsRelatedToGridField()
		{
			return this.GetRelatedGridField() != null;
		}
		
		/// <summary>
		/// Writes nothing when the grid field is unresolved. Otherwise it writes one grid variable
		/// line for the field's SelectionSummaryVariableName, using the field's own grid properties
		/// with column class and visibility set as below.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem relatedGridField = GetRelatedGridField();
			Dictionary<string, object> props = null;

			if (relatedGridField != null)
			{
				props = relatedGridField.GetPropertiesForGridControl();

				// The responsive classes come from the field's extra-small to large flags and are
				// joined with single spaces into one class string.
				props["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, relatedGridField.ShowInExtraSmall, relatedGridField.ShowInSmall, relatedGridField.ShowInMedium, relatedGridField.ShowInLarge).ToArray());
				props["ColVisible"] = relatedGridField.Visible;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(relatedGridField.SelectionSummaryVariableName, relatedGridField.Theme.ToString(), relatedGridField.Description, null, props));
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}
		
		/// <summary>
		/// Does nothing when LayoutSlotName is empty. Each XML node matched by the slot's XPath
		/// expression is bound to the grid field's summary variable with its description as
		/// caption. Without a match it is bound to the EmptyVariable with an empty caption. Either
		/// way the node is marked readonly.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutVarNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
				foreach (XmlNode current in xml.SelectNodes(layoutVarNode.VariableXpathSearchExpression))
				{
					IGridItem relatedGridField = GetRelatedGridField();

					// The labelCaption attribute is created when missing so the assignments below
					// always have a target. The "attribute" attribute must already exist on the
					// node.
					if (current.Attributes["labelCaption"] == null)
					{
						XmlAttribute xmlAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						current.Attributes.Append(xmlAttribute);
					}

					if (relatedGridField != null)
					{
						current.Attributes["attribute"].Value = "&" + relatedGridField.SelectionSummaryVariableName;
						current.Attributes["labelCaption"].Value = relatedGridField.Description;
					}
					else
					{
						current.Attributes["attribute"].Value = "&" + base.GetVariableNameFromId("EmptyVariable");
						current.Attributes["labelCaption"].Value = string.Empty;
					}

					WebLayoutHelper.SetProperty(current, "readonly", true.ToString());
				}
			}
		}
		
		/// <summary>
		/// Calling this always throws NotSupportedException.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the slot's "Variable" name to the grid field's summary variable, or to the
		/// EmptyVariable in DynamicLayout mode. With no match outside DynamicLayout, no entry is
		/// added. Dictionary.Add throws if the key is already in the map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem relatedGridField = GetRelatedGridField();
				LayoutDefinitionVariableNode varLayoutDefinitionNode = layoutNode.Children.FirstOrDefault(n=>n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
				
				if (relatedGridField != null)
					variableNameMap.Add("&" + varLayoutDefinitionNode.GetVariableNameFromId("Variable"), "&" + relatedGridField.SelectionSummaryVariableName);
				else if ((GetParent<SelectionSummaryNode>() as SelectionSummaryNode).GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
					variableNameMap.Add("&" + varLayoutDefinitionNode.GetVariableNameFromId("Variable"), "&" + base.GetVariableNameFromId("EmptyVariable"));
			}
		}
	}
}
