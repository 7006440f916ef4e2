/*
 * Binds one selection-summary field to a column of the enclosing grid, matched by GridFieldName,
 * and renders it either as a read-only grid column or inside a slot of a dynamic layout.
 * GetRelatedGridField is the shared lookup that the caption, web form, variable and layout members
 * all call. When that lookup finds nothing and the parent SelectionSummaryNode renders through
 * DynamicLayout, GetVariables supplies an EmptyVariable typed after the slot's preferences.
 * ApplyTransformation rewrites the slot's XML to bind either the grid field's
 * SelectionSummaryVariableName or that empty variable, and AddControlsToTransformationMap records
 * the same substitution in the variable name map. Most members read GetParent results directly, so
 * the node is expected to sit under both a BaseGridNode and a SelectionSummaryNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using ControlInfo = Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef declares the EmptyVariable id used by GetVariables and
	/// GetVariableNameFromId; its name template includes InternalName, so each node instance gets a
	/// distinct variable.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "Variable",
		InternalNameVisible = false,
		CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.Protected, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
		public static class VariablesId
		{
			public const string EmptyVariable = "EmptyVariable";
		}

		public SelectionSummaryFieldNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart) { }

		/// <summary>
		/// Yields one of three forms: a not-set message with the slot name,
		/// "SelectionSummary_&lt;field&gt;" plus " (&lt;slot&gt;)" in DynamicLayout with a slot
		/// set, or the bare form; for example field Price with slot Slot1 gives
		/// "SelectionSummary_Price (Slot1)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem relatedField = GetRelatedGridField();
				if (relatedField == null)
				{
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				}
				else
                {
					if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
					{
						return "SelectionSummary_" + relatedField.InternalName + " (" + LayoutSlotName + ")";
					}
					return "SelectionSummary_" + relatedField.InternalName;
				}
			}
		}

		[NodePropertyDefinition, BaseDesignerNodeValuesResolver()]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		[NodePropertyDefinition, DefaultValue(""), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }

		}

		/// <summary>
		/// Supplies the choices for GridFieldName from the parent grid's items, using the same text
		/// as display and stored value: attributes by attribute name, variables by InternalName and
		/// SDT variables by Field. Other item kinds and other property names yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem gridItem in GetParent<BaseGridNode>().GridItems)
				{
					if (gridItem is IGridAttributeNode)
					{
						string item = (gridItem as IGridAttributeNode).Attribute.GetName(FormDesignerPart.Model);
						yield return new ValuesItem(item, item);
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
		/// LayoutSlotName is only shown while the parent summary renders through a dynamic layout;
		/// every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "LayoutSlotName")
			{
				return (GetParent<SelectionSummaryNode>()).GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			}
			return true;
		}

		/// <summary>
		/// Yields at most one variable, and only when GetRelatedGridField finds nothing, the parent
		/// renders through DynamicLayout and a DynamicLayout object is set.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
			if (!IsRelatedToGridField() && (GetParent<SelectionSummaryNode>()).GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && GetParent<SelectionSummaryNode>().DynamicLayout != null)
            {
				// Runs only when no grid field matches and the parent renders through a dynamic
				// layout. The slot is looked up by LayoutSlotName among the layout object's UI
				// elements. The load code clears this variable, so a slot that is missing or prefers
				// nothing gets a character variable too.
				LayoutDefinitionVariableNode layoutSlotNode = GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>()
						.RootElement.GetChildByType<LayoutDefinitionUIElementsNode>()
							.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

				// Because && binds tighter than ||, this reads as null, or description preferred,
				// or (no image preferred and no domain); a slot with PreferImageAttribute false
				// and a domain set therefore falls to the domain branch.
				if (layoutSlotNode == null || layoutSlotNode.PreferDescriptionAttribute || !layoutSlotNode.PreferImageAttribute && layoutSlotNode.PreferAttributesBasedOnDomain == null)
				{
					var outputVariable = new Variable(varPart);
					outputVariable.Type = eDBType.VARCHAR;
					yield return new FormVariable(outputVariable, VariablesId.EmptyVariable);
				}
				else if (layoutSlotNode.PreferImageAttribute)
				{
					var outputVariable = new Variable(varPart);
					outputVariable.Type = Artech.Genexus.Common.eDBType.IMAGE;
					yield return new FormVariable(outputVariable, VariablesId.EmptyVariable);
				}
				else if (layoutSlotNode.PreferAttributesBasedOnDomain != null)
				{
					var outputVariable = new Variable(varPart);
					outputVariable.DomainBasedOn = layoutSlotNode.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
					yield return new FormVariable(outputVariable, VariablesId.EmptyVariable);
				}
			}
		}

		/// <summary>
		/// Searches in a fixed order, variables by InternalName, then SDT variables by InternalName
		/// or Field, then attributes by InternalName or attribute name, and returns the first
		/// match, so a variable named like an attribute takes precedence. Returns null when nothing
		/// matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
        {
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			foreach (IGridVariableNode gridVariableNode in gridNode.GridVariables)
			{
				if (gridVariableNode.InternalName == GridFieldName)
				{
					return gridVariableNode;
				}
			}
			foreach (IGridSDTVariableNode gridSDTVariableNode in gridNode.GridSDTVariables)
			{
				if (gridSDTVariableNode.InternalName == GridFieldName || gridSDTVariableNode.Field==GridFieldName)
				{
					return gridSDTVariableNode;
				}
			}
			foreach (IGridAttributeNode gridAttributeNode in gridNode.GridAttributes)
			{
				if (gridAttributeNode.InternalName == GridFieldName || gridAttributeNode.Attribute.GetName(FormDesignerPart.Model) == GridFieldName)
				{
					return gridAttributeNode;
				}
			}
			return null;
		}

		internal bool IsRelatedToGridField()
        {
			return GetRelatedGridField() != null;
		}

		/// <summary>
		/// Writes nothing when no grid field matches. Otherwise takes the item's own grid control
		/// properties and forces the column read-only, gives it responsive classes from the item's
		/// ShowIn flags and copies its visibility, then binds the column to
		/// SelectionSummaryVariableName.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem item = GetRelatedGridField();
			if (item != null)
			{
				Dictionary<string, object> gridControlProperties = item.GetPropertiesForGridControl();
				gridControlProperties["ColReadOnly"] = true;
				gridControlProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, item.ShowInExtraSmall, item.ShowInSmall, item.ShowInMedium, item.ShowInLarge).ToArray());
				gridControlProperties["ColVisible"] = item.Visible;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, item.Theme.ToString(), item.Description, (ControlInfo)null, gridControlProperties));
			}
		}

		/// <summary>
		/// Acts only when LayoutSlotName is set and names a variable slot in the layout; every XML
		/// node matched by the slot's XPath expression is rebound and marked read-only.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutSlotNode = layoutNode.Children
					.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
				if (layoutSlotNode == null)
					return;

				foreach (XmlNode variableNode in xml.SelectNodes(layoutSlotNode.VariableXpathSearchExpression))
				{
					var relatedGridField = GetRelatedGridField();
					// labelCaption is created when absent so the caption assignment below has an
					// attribute to write to.
					if (variableNode.Attributes["labelCaption"] == null)
					{
						XmlAttribute att = xml.OwnerDocument.CreateAttribute("labelCaption");
						variableNode.Attributes.Append(att);
					}
					if (relatedGridField != null)
					{
						variableNode.Attributes["attribute"].Value = "&" + relatedGridField.SelectionSummaryVariableName;
						variableNode.Attributes["labelCaption"].Value = relatedGridField.Description;
					}
					else
					{
						// Without a grid field the slot binds the per-node empty variable and gets
						// an empty caption.
						variableNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId(VariablesId.EmptyVariable);
						variableNode.Attributes["labelCaption"].Value = string.Empty;
					}
					WebLayoutHelper.SetProperty(variableNode, "readonly", true.ToString());
				}
			}
		}

        /// <summary>
        /// HTML form transformation is not supported for this node; any call throws
        /// NotSupportedException.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps the slot's own "Variable" name, prefixed with &amp;, to the grid field's summary
        /// variable, or to the empty variable only in DynamicLayout. Dictionary.Add throws
        /// ArgumentException if that key is already in the map.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem relatedField = GetRelatedGridField();
				LayoutDefinitionVariableNode layoutSlotNode = layoutNode.Children
					.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
				if (layoutSlotNode == null)
					return;
				if (relatedField != null)
				{
					variableNameMap.Add("&" + layoutSlotNode.GetVariableNameFromId("Variable"), "&" + relatedField.SelectionSummaryVariableName);
				}
				else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{ 
					variableNameMap.Add("&" + layoutSlotNode.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId(VariablesId.EmptyVariable));
				}
			}
		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
