/*
 * Binds one slot of a selection summary to a field of the enclosing grid, then uses that binding
 * to build the designer caption, declare variables, write the abstract grid XML and rewrite a
 * dynamic layout. Every step relies on GetRelatedGridField, which matches GridFieldName against
 * the parent grid's fields. When the parent SelectionSummaryNode renders as a dynamic layout,
 * LayoutSlotName picks one UI element of that layout. If no grid field matches, a class-level
 * "EmptyVariable" is declared and put into the slot instead, so the slot still points at a
 * variable. AddControlsToTransformationMap records the variable renaming for the slot, and
 * ApplyTransformation rewrites the matching layout XML nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlNodes;
using Jalnora.SELDAZO.Common.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The id "EmptyVariable" declared here is the same id that GetVariables yields and that
    /// GetVariableNameFromId resolves later in this class.
    /// </summary>
    [NodeDefinition("SelectionSummaryField", false, @"LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.ClassOnly, "EmptyVariable_{InternalName}", true)]
    public class SelectionSummaryFieldNode: BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
        /// <summary>
        /// Has three shapes: with field "Price" and slot "Slot1" under dynamic layout it gives
        /// "SelectionSummary_Price (Slot1)", and in other render modes or with an empty slot it
        /// gives "SelectionSummary_Price".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                IGridItem gridField = GetRelatedGridField();
                if (gridField == null)
                {
                    // Also used when the field is unmatched and the slot is empty, which produces
                    // an empty pair of parentheses after the message.
                    return Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
                }
                else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(this.LayoutSlotName))
                {
                    return "SelectionSummary_" + gridField.InternalName + " (" + this.LayoutSlotName + ")";               
                }
                else
                {
                    return "SelectionSummary_" + gridField.InternalName;
                }
            }
        }

        #region NodeProperties

        /// <summary>
        /// GetValues supplies the candidate names for this property, and those are the same names
        /// GetRelatedGridField can match.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeValuesResolverAttribute]
        public String GridFieldName
        {
	        get 
	        {
                return GetPropertyValue<String>("GridFieldName");
	        }
	        set 
	        { 
                SetPropertyValue("GridFieldName", value); 
	        }
        }

        /// <summary>
        /// An empty slot name makes ApplyTransformation and AddControlsToTransformationMap do
        /// nothing.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [DefaultValue("")]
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

        #endregion NodeProperties

        /// <summary>
        /// Yields one entry per grid item of a known kind, in grid order: the model name for an
        /// attribute, the internal name for a variable and the Field for an SDT variable. Items of
        /// any other kind are skipped, and any other property name yields nothing.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "GridFieldName")
            {
                foreach (IGridItem child in this.GetParent<BaseGridNode>().GridItems)
                {
                    if (child is IGridAttributeNode)
                    {
                        string attributeName = ((child as IGridAttributeNode).Attribute).GetName(this.FormDesignerPart.Model);
                        yield return new ValuesItem(attributeName, attributeName);
                    }
                    else if (child is IGridVariableNode)
                    {
                        yield return new ValuesItem(child.InternalName, child.InternalName);
                    }
                    else if (child is IGridSDTVariableNode)
                    {
                        yield return new ValuesItem((child as IGridSDTVariableNode).Field, (child as IGridSDTVariableNode).Field);
                    }
                }
            }
        }

        /// <summary>
        /// Every property is visible except LayoutSlotName, which shows only when the parent
        /// summary renders as a dynamic layout.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return (!String.Equals(propertyName, "LayoutSlotName") || this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (!this.IsRelatedToGridField() && this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                // Loads the designer part of the parent's dynamic layout object, whose UI elements
                // hold the slots.
                FormDesignerPart layoutPart = this.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>();
                // The slot is found by matching LayoutSlotName against the internal names of the
                // layout's UI elements. When the slot name is empty or matches no element, no
                // variable is declared.
                LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutPart.RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => String.Equals(n.InternalName, LayoutSlotName));
                if (layoutVariable == null)
                    yield break;

                if (layoutVariable.PreferDescriptionAttribute)
                {
                    Variable emptyVariable = new Variable(varPart);
                    emptyVariable.Type = eDBType.LONGVARCHAR;
                    yield return new FormVariable(emptyVariable, "EmptyVariable");
                }
                else if (layoutVariable.PreferImageAttribute)
                {
                    Variable emptyImageVariable = new Variable(varPart);
                    emptyImageVariable.Type = eDBType.BITMAP;
                    yield return new FormVariable(emptyImageVariable, "EmptyVariable");
                }
                else if (layoutVariable.PreferAttributesBasedOnDomain != null)
                {
                    Variable emptyVariableBasedOnDomain = new Variable(varPart);
                    // The "as" cast leaves DomainBasedOn null when the referenced object is not a
                    // Domain.
                    emptyVariableBasedOnDomain.DomainBasedOn = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
                    yield return new FormVariable(emptyVariableBasedOnDomain, "EmptyVariable");
                }
            }
        }

        /// <summary>
        /// Searches in a fixed order and returns the first match: variables by internal name, then
        /// SDT variables by internal name or Field, then attributes by internal name or model name.
        /// For example, if a variable and an attribute are both named "Price", the variable is
        /// returned. Returns null when nothing matches.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            IGridItem gridFieldFound = null;
            foreach (IGridVariableNode child in gridNode.GridVariables)
            {
                if (child.InternalName == GridFieldName)
                {
                    gridFieldFound = child;
                    return gridFieldFound;
                }
            }

            foreach (IGridSDTVariableNode child in gridNode.GridSDTVariables)
            {
                if (child.InternalName == GridFieldName || String.Equals(child.Field, GridFieldName))
                {
                    gridFieldFound = child;
                    return gridFieldFound;
                }
            }

            foreach (IGridAttributeNode child in gridNode.GridAttributes)
            {
                if (child.InternalName == GridFieldName || String.Equals(child.Attribute.GetName(this.FormDesignerPart.Model), GridFieldName))
                {
                    gridFieldFound = child;
                    return gridFieldFound;
                }
            }
            return gridFieldFound;
        }

        /// <summary>
        /// Runs the full lookup again on every call, so the result follows the current grid
        /// contents.
        /// </summary>
        internal bool IsRelatedToGridField()
        {
            return (this.GetRelatedGridField() != null);
        }

        /// <summary>
        /// Generates the XML line of the Abstract Grid that has this field.
        /// </summary>
        /// <param name="sb">StringBuilder where the XML line is append.</param>
        /// <param name="webFormPart">FormPart of the webpanem where the grid is defined</param>
        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            // Appends nothing when the field is unmatched.
            IGridItem gridField = GetRelatedGridField();
            if (gridField != null)
            {
                // Starts from the field's own grid control properties and overrides three of them,
                // so the summary column is read-only and keeps the field's visibility and
                // responsive classes.
                Dictionary<string, object> properties = gridField.GetPropertiesForGridControl();
                properties["ColReadOnly"] = true;
                // The responsive classes come from the field's per-size show flags and are joined
                // with spaces into one class string.
                properties["ColumnClass"] = (String.Join(" " , WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridField.ShowInExtraSmall, gridField.ShowInSmall, gridField.ShowInMedium, gridField.ShowInLarge).ToArray()));
                properties["ColVisible"] = gridField.Visible;
                // Binds the column to the field's SelectionSummaryVariableName rather than to the
                // field itself.
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridField.SelectionSummaryVariableName, gridField.Theme.ToString(), gridField.Description, null, properties));
            }
        }

        /// <summary>
        /// Applies to every node selected by the slot's XPath expression, and each one gets the
        /// same variable name, caption and readonly flag.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!String.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => String.Equals(n.InternalName, LayoutSlotName));

                foreach (XmlNode selection in xml.SelectNodes(layoutVariable.VariableXpathSearchExpression))
                {
                    IGridItem variable = GetRelatedGridField();
                    // The labelCaption attribute is created before it is written, because indexing
                    // a missing attribute returns null and assigning its Value would then throw.
                    if (selection.Attributes["labelCaption"] == null)
                    {
                        // The attribute is created by the document that owns the layout XML, so
                        // that it can be appended to that document's nodes.
                        XmlAttribute labelCaptionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
                        selection.Attributes.Append(labelCaptionAttribute);
                    }

                    XmlAttribute nameAttribute = selection.Attributes["attribute"];
                    // An unmatched field gets the empty variable declared by GetVariables and a
                    // blank caption. A matched field whose summary variable is "SelPrice" gets
                    // "&SelPrice" and the field's description as caption.
                    if (variable == null)
                    {
                        nameAttribute.Value = "&" + this.GetVariableNameFromId("EmptyVariable");
                        selection.Attributes["labelCaption"].Value = string.Empty;
                    }
                    else
                    {
                        nameAttribute.Value = "&" + variable.SelectionSummaryVariableName;
                        selection.Attributes["labelCaption"].Value = variable.Description;
                    }

                    // true.ToString() writes the value "True".
                    WebLayoutHelper.SetProperty(selection, "readonly", true.ToString());
                }
            }
        }

        /// <summary>
        /// Makes no changes to the HTML form.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        /// <summary>
        /// Maps the layout element's "Variable" name to the summary variable, or to the empty
        /// variable under dynamic layout. An unmatched field under any other render mode adds no
        /// entry. Dictionary.Add throws if the same layout variable is already mapped.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!String.IsNullOrEmpty(this.LayoutSlotName))
            {
                IGridItem variable = GetRelatedGridField();
                LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => String.Equals(n.InternalName, LayoutSlotName));
                if (variable != null)
                {
                    variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"), "&" + variable.SelectionSummaryVariableName);
                }
                else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
                }
            }
        }

        /// <summary>
        /// A fixed constant, independent of node state.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21513; //Selection Summary Field
        }
    }
}
