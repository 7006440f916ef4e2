/*
 * Binds one field of the enclosing grid to a selection summary and, when the parent summary
 * renders through a dynamic layout, puts that field into a named layout slot. GetRelatedGridField
 * resolves GridFieldName against the parent grid's fields. The caption, the generated variables,
 * the web form text and the layout transformations all branch on whether it finds a match. When
 * nothing matches under a dynamic layout, GetVariables declares a placeholder "EmptyVariable", and
 * both layout methods point the slot at it instead. Both layout methods find the slot among the
 * layout node's children by LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node of the designer for the element of the &lt;b&gt;selection summary field&lt;/b&gt;.
	/// <para>It is used to define the grid field (attribute or variable) that must be rendered as a selection summary field.</para> 
	/// <para>Within a layout, it also allows you to replace a variable of the layout slot with the selection summary field. </para>
	/// </summary>	
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof (global::LanviRa.Resources.Icons), CaptionProperties =		"GridFieldName", InternalNameVisible = false)]
[VariableDef("EmptyVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GenerateAsPrivate, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INodeGetValues
		, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{

		#region Methods

		#region RunTime


		/// <summary>
		///  Builds a string that is displayed next to the icon, which sums up the current configuration of the node.
		/// </summary>
		public override string InternalCaption
		{
			// With field Amount, dynamic layout rendering and slot Total, the caption is
			// "SelectionSummary_Amount (Total)". Without a slot, or under another rendering, it is
			// "SelectionSummary_Amount". An unresolved field gives the not-set message followed by
			// the slot name, even when the slot is empty.
			get {
				IGridItem gridFieldReferences = GetRelatedGridField();
				if (gridFieldReferences == null)
					return LanviRa.Resources.Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
				if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					if (!String.IsNullOrEmpty(this.LayoutSlotName))
						return "SelectionSummary_" + gridFieldReferences.InternalName + " (" + this.LayoutSlotName + ")";
				}
				return "SelectionSummary_" + gridFieldReferences.InternalName;
			}
		}
		#endregion // RunTime

		#endregion // Methods

		#region Properties

		#region Visual Studio UI

		/// <summary>
		/// Stored in the property bag as free text. GetRelatedGridField compares it with internal
		/// names, SDT fields and attribute names, so it must hold one of the values GetValues
		/// offers.
		/// </summary>
		[BaseDesignerNodeValuesResolver()]
		[NodePropertyDefinition()]
		public string GridFieldName
		{
			set
			{
				SetPropertyValue("GridFieldName", value);
			}
			get
			{
				return GetPropertyValue<string>("GridFieldName");
			}
		}

        /// <summary>
        /// Names a child of the layout definition's UI elements node. While it is empty,
        /// ApplyTransformation and AddControlsToTransformationMap do nothing.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue("")]
		[NodePropertyDefinition()]
		public string LayoutSlotName
		{
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
		}

		#endregion // Visual Studio UI

		#endregion // Properties


		#region INodeGetValues Members

		/// <summary>
		/// Lists GridFieldName choices from the parent grid's items in grid order. Attributes are
		/// offered by attribute name, variables by internal name and SDT variables by field. Other
		/// item kinds and any other property name yield nothing.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				BaseGridNode baseGrid = GetParent<BaseGridNode>();
				foreach (IGridItem gridItem in baseGrid.GridItems)
				{
					if (gridItem is IGridAttributeNode)
					{
						string var = ((IGridAttributeNode)gridItem).Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem(var, var);
					}
					else if (gridItem is IGridVariableNode)
					{
						yield return new ValuesItem(((IGridVariableNode)gridItem).InternalName, ((IGridVariableNode)gridItem).InternalName);
					}
					else if (gridItem is IGridSDTVariableNode)
					{
						yield return new ValuesItem(((IGridSDTVariableNode)gridItem).Field, ((IGridSDTVariableNode)gridItem).Field);
					}
				}
			}
		}
		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Hides LayoutSlotName unless the parent summary renders as a dynamic layout, since the
		/// slot is only used in that mode.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "LayoutSlotName")
				return GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			return true;
		}

		#endregion
		#region IVariablesGenerator Members
		/// <summary>
		/// Yields at most one placeholder variable. It yields none when the field resolves, when
		/// rendering is not a dynamic layout, or when no slot matches.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			if (this.IsRelatedToGridField())
				yield break;

			if (GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				yield break;
			}

			// Opens the designer part of the parent's dynamic layout object and looks up the slot
			// among its UI elements by LayoutSlotName.
			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart layoutPart = GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
			var relatedVariableNameToReplace = (LayoutDefinitionVariableNode)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)layoutPart.RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (relatedVariableNameToReplace == null)
				yield break;

			// Preferences are checked in order: description gives VARCHAR, image gives BITMAP,
			// then a domain gives a domain-based variable. If none is set, no placeholder is
			// yielded. The id "EmptyVariable" matches the class's VariableDef and the
			// GetVariableNameFromId calls below.
			if (relatedVariableNameToReplace.PreferDescriptionAttribute)
			{
				Variable varEmptyDesc = new Variable(varPart);
				varEmptyDesc.Type = eDBType.VARCHAR;
				FormVariable fvEmptyDesc = new FormVariable(varEmptyDesc, "EmptyVariable");
				yield return fvEmptyDesc;
			}
			else if (relatedVariableNameToReplace.PreferImageAttribute)
			{
				Variable varEmptyImage = new Variable(varPart);
				varEmptyImage.Type = eDBType.BITMAP;
				FormVariable fvEmptyImage = new FormVariable(varEmptyImage, "EmptyVariable");
				yield return fvEmptyImage;
			}
			else if (relatedVariableNameToReplace.PreferAttributesBasedOnDomain != null)
			{
				Variable varEmpty = new Variable(varPart);
				varEmpty.DomainBasedOn = relatedVariableNameToReplace.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Domain;
				FormVariable fvEmpty = new FormVariable(varEmpty, "EmptyVariable");
				yield return fvEmpty;
			}
		}

		#endregion
		#region RenderingDataBinding


		#region IDynamicLayoutContentNode Members

		/// <summary>
		/// Searches variables by internal name first, then SDT variables by internal name or field,
		/// then attributes by internal name or attribute name. The first match wins, so a variable
		/// named like an attribute shadows it. Returns null when nothing matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode baseGrid = GetParent<BaseGridNode>();
			foreach (IGridVariableNode gridVariable in baseGrid.GridVariables)
			{
				if (gridVariable.InternalName == GridFieldName)
					return gridVariable;
			}
			foreach (IGridSDTVariableNode gridSDTVariable in baseGrid.GridSDTVariables)
			{
				if (gridSDTVariable.InternalName == GridFieldName || gridSDTVariable.Field == GridFieldName)
					return gridSDTVariable;
			}
			foreach (IGridAttributeNode gridAttribute in baseGrid.GridAttributes)
			{
				if (gridAttribute.InternalName == GridFieldName || gridAttribute.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName)
					return gridAttribute;
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return this.GetRelatedGridField() != null;
		}

		/// <summary>
		/// Writes one grid column for the resolved field's selection summary variable, and nothing
		/// when the field is unresolved. The field's own grid control properties are reused, with
		/// ColumnClass rebuilt from its per-screen-size flags (joined by spaces) and ColVisible
		/// taken from its visibility.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridFieldReferences = GetRelatedGridField();
			if (gridFieldReferences != null)
			{
				var props = gridFieldReferences.GetPropertiesForGridControl();
				props["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridFieldReferences.ShowInExtraSmall, gridFieldReferences.ShowInSmall, gridFieldReferences.ShowInMedium, gridFieldReferences.ShowInLarge).ToArray());
				props["ColVisible"] = gridFieldReferences.Visible;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridFieldReferences.SelectionSummaryVariableName, gridFieldReferences.Theme.ToString(), gridFieldReferences.Description, null, props));
			}
		}


		#endregion


		/// <summary>
		/// Every XML node matched by the slot's XPath is rebound to the selection summary variable,
		/// labelled with the field description, and made read-only. If the field does not resolve,
		/// the node is rebound to EmptyVariable with an empty label instead.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem gridFieldReferences = GetRelatedGridField();
				var relatedVariableNameToReplace = (LayoutDefinitionVariableNode)((LayoutDefinitionUIElementsNode)layoutNode).Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);


				XmlNodeList nodesToModify = xml.SelectNodes(relatedVariableNameToReplace.VariableXpathSearchExpression);
				foreach (XmlNode node in nodesToModify)
				{
					// Creates labelCaption when it is missing, because the assignments below index
					// it by name.
					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute labelAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");

						node.Attributes.Append(labelAttribute);
					}

					if (gridFieldReferences != null)
					{
						node.Attributes["attribute"].Value = "&" + gridFieldReferences.SelectionSummaryVariableName;
						node.Attributes["labelCaption"].Value = gridFieldReferences.Description;
					}
					else
					{
						node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
						node.Attributes["labelCaption"].Value = string.Empty;
					}
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}

			}
		}

		/// <summary>
		/// HTML forms are not handled here, so any call throws NotSupportedException.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the slot's "&amp;"-prefixed variable name to the summary variable, or, under
		/// dynamic layout rendering only, to EmptyVariable. Dictionary.Add throws ArgumentException
		/// if that slot variable is already mapped.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem gridFieldReferences = GetRelatedGridField();
				var relatedVariableNameToReplace = (LayoutDefinitionVariableNode)((LayoutDefinitionUIElementsNode)layoutNode).Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (gridFieldReferences != null)
				{
					variableNameMap.Add("&" + relatedVariableNameToReplace.GetVariableNameFromId("Variable"), "&" + gridFieldReferences.SelectionSummaryVariableName);
				}
				else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + relatedVariableNameToReplace.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}

			}
		}

		#endregion
		/// <summary>
		/// Returns a constant help page identifier for this node kind.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
