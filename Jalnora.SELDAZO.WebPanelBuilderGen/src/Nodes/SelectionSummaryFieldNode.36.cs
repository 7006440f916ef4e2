/*
 * Defines one field of a selection summary attached to a grid: the field names a grid item through
 * GridFieldName and, when the parent SelectionSummaryNode renders as a dynamic layout, a slot of
 * that layout through LayoutSlotName. GetRelatedGridField resolves the grid item, and the caption,
 * variable generation, web form output and layout transformations all branch on whether it is
 * found. When a grid item is found, layout elements are bound to its selection summary variable.
 * Otherwise, in dynamic layout mode, GetVariables supplies a placeholder variable under the id
 * "EmptyVariable", which ApplyTransformation and AddControlsToTransformationMap then reference by
 * that same id.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.UI.Framework.Properties;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using System.Text;
using Jalnora.SELDAZO.Common;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "GridFieldName"
	)]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.FormOnly, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// Builds the caption in three cases. If no grid item resolves, it uses the not-set message
		/// plus the slot name in parentheses, which are empty when no slot is set. With a grid item
		/// "Price", slot "Slot1" and dynamic layout rendering, it gives "SelectionSummary_Price
		/// (Slot1)". In any other case it gives "SelectionSummary_Price".
		/// </summary>
		public override string InternalCaption 
		{
			get
			{
				IGridItem gridField = GetRelatedGridField();
				if (gridField == null)
				{
					return LanviRa.Resources.Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
				}

				if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(this.LayoutSlotName))
				{
					return "SelectionSummary_" + gridField.InternalName + " (" + this.LayoutSlotName + ")";
				}

				return "SelectionSummary_" + gridField.InternalName;
			}
		}

		/// <summary>
		/// Stored in the property bag. The offered values come from GetValues, and the stored text
		/// is matched back to a grid item by GetRelatedGridField.
		/// </summary>
		[BaseDesignerNodeValuesResolver, NodePropertyDefinition]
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

		/// <summary>
		/// An empty value means the node is not a layout item, and both layout transformation
		/// methods then leave their input unchanged. The property is hidden by IsVisibleProperty
		/// unless the parent renders as a dynamic layout.
		/// </summary>
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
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
		/// Returns the possible values for the given property.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Only GridFieldName has a value list; for any other property name the iterator yields
            // nothing. Attributes are offered by attribute name, grid variables by internal name
            // and SDT variables by Field. GetRelatedGridField accepts each of these forms, so
            // every offered value resolves back to its item. Grid items of any other kind are
            // skipped.
            if (propertyName == "GridFieldName")
            {
                BaseGridNode grid = this.GetParent<BaseGridNode>();

                foreach (var item in grid.GridItems)
                {
                    if (item is IGridAttributeNode)
                    {
                        string attributeName = ((IGridAttributeNode)item).Attribute.GetName(this.FormDesignerPart.Model);
                        yield return new ValuesItem(attributeName, attributeName);
                    }
                    else if (item is IGridVariableNode)
                    {
                        yield return new ValuesItem(((IGridVariableNode)item).InternalName, ((IGridVariableNode)item).InternalName);
                    }
                    else if (item is IGridSDTVariableNode)
                    {
                        yield return new ValuesItem(((IGridSDTVariableNode)item).Field, ((IGridSDTVariableNode)item).Field);
                    }
                }
            }
        }

        /// <summary>
        /// This method is raised to test whether a property is visible or not.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // LayoutSlotName is hidden whenever the parent summary does not render as a dynamic
            // layout; every other property stays visible.
            if (propertyName == "LayoutSlotName" && this.GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                return false;

            return true;
        }

        /// <summary>
        /// This method is raised to get the needed variables
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // No placeholder is needed when a grid item resolves, because the layout is then bound
            // to that item's selection summary variable instead.
            if (this.IsRelatedToGridField())
            {
                yield break;
            }
                        
            if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                Variable emptyVariable;
                // The slot is looked up by LayoutSlotName in the dynamic layout's own designer
                // part; a slot name that matches no child of the layout gets no placeholder
                // variable.
                LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)this
                    .GetParent<SelectionSummaryNode>()
                    .DynamicLayout
                    .GetKBObject(this.FormDesignerPart.Model)
                    .Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>()
                    .Children
                    .FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                if (variableNode == null)
                {
                    yield break;
                }

                // The first matching preference decides the placeholder: a description preference
                // gives VARCHAR, then an image preference gives BITMAP, then a preferred domain
                // gives a variable based on that domain. A slot with none of these yields no
                // variable.
                if (variableNode.PreferDescriptionAttribute)
                {
                    emptyVariable = new Variable(varPart);
                    emptyVariable.Type = eDBType.VARCHAR;
                }
                else if (variableNode.PreferImageAttribute)
                {
                    emptyVariable = new Variable(varPart);
                    emptyVariable.Type = eDBType.BITMAP;
                }
                else if (variableNode.PreferAttributesBasedOnDomain != null)
                {
                    emptyVariable = new Variable(varPart);
                    emptyVariable.DomainBasedOn = variableNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
                }
                else
                {
                    yield break;
                }
                // The id "EmptyVariable" matches the VariableDef on this class and the lookups by
                // GetVariableNameFromId in the transformation methods.
                yield return new FormVariable(emptyVariable, "EmptyVariable");
            }
        }

        /// <summary>
        /// Searches in a fixed order and returns the first match. Grid variables are matched by
        /// internal name, SDT variables by internal name or Field, and attributes by internal name
        /// or attribute name. So a grid variable named "Price" wins over an attribute named
        /// "Price". Null means no item matches.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            foreach (IGridVariableNode item in this.GetParent<BaseGridNode>().GridVariables)
            {
                if (item.InternalName == this.GridFieldName)
                    return item;
            }
            foreach (IGridSDTVariableNode item in this.GetParent<BaseGridNode>().GridSDTVariables)
            {
                if (item.InternalName == this.GridFieldName || item.Field == this.GridFieldName)
                    return item;
            }
            foreach (var item in this.GetParent<BaseGridNode>().GridAttributes)
            {
                if (item.InternalName == this.GridFieldName || item.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
                    return item;
            }
            return null;
        }

        internal bool IsRelatedToGridField()
        {
            return this.GetRelatedGridField() != null;
        }

		/// <summary>
		/// Appends one grid variable definition for the related item's selection summary variable;
		/// nothing is appended when no item resolves.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem gridItem = this.GetRelatedGridField();
			Dictionary<string, object> properties;
			{
				if (gridItem is object)
				{
					properties = gridItem.GetPropertiesForGridControl();
					{
						var withBlock = properties;
                        // The two leading flags are passed as false, and the remaining four come
                        // from the item's extra small to large visibility. The resulting class
                        // names are joined with spaces into ColumnClass.
                        withBlock["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridItem.ShowInExtraSmall, gridItem.ShowInSmall, gridItem.ShowInMedium, gridItem.ShowInLarge).ToArray());
						properties["ColVisible"] = gridItem.Visible;
					}
					sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, gridItem.Theme.ToString(), gridItem.Description, null, properties));
				}
			}
		}

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Only nodes with a slot name touch the layout XML.
            if (!string.IsNullOrEmpty(LayoutSlotName)) //This is a layout item.
            {
                IGridItem gridField = this.GetRelatedGridField();
                LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                // Each element found by the slot's XPath gets a labelCaption attribute first, so
                // the assignments below always have an attribute to set.
                foreach (XmlNode item in xml.SelectNodes(variableNode.VariableXpathSearchExpression))
                {
                    if (item.Attributes["labelCaption"] == null)
                    {
                        XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                        item.Attributes.Append(labelCaption);
                    }

                    if (gridField != null)
                    {       
                        // The "&" prefix writes the value as a variable reference, pointing the
                        // element at the grid item's selection summary variable with its
                        // description as label.
                        item.Attributes["attribute"].Value = "&" + gridField.SelectionSummaryVariableName;
                        item.Attributes["labelCaption"].Value = gridField.Description;
                    }
                    else
                    {
                        // With no grid item, the element shows the placeholder variable created by
                        // GetVariables with an empty label.
                        item.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
                        item.Attributes["labelCaption"].Value = string.Empty;
                    }

                    // Every rewritten element is marked read-only.
                    WebLayoutHelper.SetProperty(item, "readonly", true.ToString());
                }
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        /// <summary>
        /// Maps the slot's own "Variable" name to the replacement variable, both written with
        /// "&amp;". The grid item branch applies regardless of render mode, while the placeholder
        /// branch requires dynamic layout. Dictionary.Add throws if the key is already present.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName))
            {
                IGridItem gridField = this.GetRelatedGridField();
                LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                if (gridField != null)
                {
                    variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), "&" + gridField.SelectionSummaryVariableName);
                }
                else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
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
