/*
 * Provides the designer node for one field of a selection summary, bound by GridFieldName to an
 * attribute, variable or SDT-variable item of the enclosing grid. GetRelatedGridField resolves
 * that binding, and the caption, XML generation and layout transformations all depend on its
 * result. When the parent SelectionSummaryNode renders as DynamicLayout, LayoutSlotName picks a
 * variable slot in the layout definition. A bound field fills that slot with the grid item's
 * selection summary variable. An unbound field fills it with the EmptyVariable that GetVariables
 * types after the slot's preferences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The EmptyVariable id declared here is the one GetVariables yields and the transformations
    /// reference through GetVariableNameFromId("EmptyVariable").
    /// </summary>
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), CaptionProperties = "GridFieldName", InternalNameVisible = false)]
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.OnlyRules, "EmptyVariable_{InternalName}", true)]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {     
        public override string InternalCaption
        {
            get
            {
                // For an unbound field, the caption is the not-set message plus the slot name. For
                // a bound item "Price" in slot "Slot1" under DynamicLayout, it is
                // "SelectionSummary_Price (Slot1)". In any other case it is
                // "SelectionSummary_Price".
                IGridItem gridField = GetRelatedGridField();
                if (gridField == null)
                {
                    return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
                }


                if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    if (!string.IsNullOrEmpty(this.LayoutSlotName))
                    {
                        return "SelectionSummary_" + gridField.InternalName + " (" + LayoutSlotName + ")";
                    }
                } 

                return "SelectionSummary_" + gridField.InternalName;

            }
        }

        [BaseDesignerNodeValuesResolver]
        [NodePropertyDefinition]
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

        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "GridFieldName")
            {
                // Offers every attribute, variable and SDT-variable item of the parent grid and
                // skips other item kinds. Attributes are listed by their model name, variables by
                // InternalName and SDT variables by Field, which are the same keys
                // GetRelatedGridField accepts. Any other property name yields nothing.
                foreach (IGridItem gridItem in this.GetParent<BaseGridNode>().GridItems)
                {
                    if (gridItem is IGridAttributeNode)
                    {
                        string attributeName = ((IGridAttributeNode)gridItem).Attribute.GetName(this.FormDesignerPart.Model);
                        yield return new ValuesItem(attributeName, attributeName);
                    }
                    else if (gridItem is IGridVariableNode)
                        yield return new ValuesItem(gridItem.InternalName, gridItem.InternalName);
                    else if (gridItem is IGridSDTVariableNode)
                        yield return new ValuesItem(((IGridSDTVariableNode)gridItem).Field, ((IGridSDTVariableNode)gridItem).Field);
                }
            }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName")
            {
                // LayoutSlotName matters only for DynamicLayout rendering, so it is hidden
                // otherwise. Every other property stays visible.
                return (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
            }
            return true;
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // An empty variable is needed only when no grid item is bound and the summary renders
            // into a dynamic layout. The slot is found by matching LayoutSlotName against the
            // InternalName of the layout definition's UI element children.
            if (!this.IsRelatedToGridField() && this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                var dynamicLayout = this.GetParent<SelectionSummaryNode>().DynamicLayout;
                LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)dynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                if (varNode != null)
                {
                    // The slot preferences are checked in order: description gives a VARCHAR
                    // variable, image gives a BITMAP variable, and a preferred domain gives a
                    // variable based on that domain. At most one variable is yielded, and none if
                    // the slot is missing or sets no preference.
                    if (varNode.PreferDescriptionAttribute)
                    {
                        Variable attrVar = new Variable(varPart);
                        attrVar.Type = eDBType.VARCHAR;
                        yield return new FormVariable(attrVar, "EmptyVariable");
                    }
                    else if (varNode.PreferImageAttribute)
                    {
                        Variable imageAttrVar = new Variable(varPart);
                        imageAttrVar.Type = eDBType.BITMAP;
                        yield return new FormVariable(imageAttrVar, "EmptyVariable");
                    }
                    else if (varNode.PreferAttributesBasedOnDomain != null)
                    {
                        Variable domainVar = new Variable(varPart);
                        domainVar.DomainBasedOn = varNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
                        yield return new FormVariable(domainVar, "EmptyVariable");

                    }
                }
            }
        }

        internal IGridItem GetRelatedGridField()
        {

            // The search runs in this order: plain variables by InternalName, then SDT variables
            // by InternalName or Field, then attributes by InternalName or model name. The first
            // match wins, so a variable whose name equals an attribute's name hides that
            // attribute.
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            foreach (IGridVariableNode gridVar in gridNode.GridVariables)
            {
                if (gridVar.InternalName == this.GridFieldName)
                    return gridVar;
            }
            foreach (IGridSDTVariableNode gridVar in gridNode.GridSDTVariables)
            {
                if (gridVar.InternalName == this.GridFieldName || gridVar.Field == this.GridFieldName)
                    return gridVar;
            }
            foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
            {
                if (gridAtt.InternalName == this.GridFieldName || gridAtt.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
                    return gridAtt;
            }
            return null;
        }

        internal bool IsRelatedToGridField()
        {
            // Repeats the full search on each call.
            return GetRelatedGridField() != null;
        }

        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            IGridItem gridField = this.GetRelatedGridField();
            if (gridField != null)
            {
                // The grid item's own control properties are the starting point. ColumnClass is
                // overwritten with the responsive classes built from its ShowIn flags, and
                // ColVisible with its Visible flag. Unbound fields write nothing.
                Dictionary<string, object> properties = gridField.GetPropertiesForGridControl();
                properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridField.ShowInExtraSmall, gridField.ShowInSmall, gridField.ShowInMedium, gridField.ShowInLarge).ToArray());
                properties["ColVisible"] = gridField.Visible;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridField.SelectionSummaryVariableName, gridField.Theme.ToString(), gridField.Description, null, properties));
            }
        }

        public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Without a slot name, or when the layout has no child with that name, the XML is left
            // untouched.
            if (string.IsNullOrEmpty(this.LayoutSlotName))
                return;

            LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            if (varNode == null)
                return;

            foreach (XmlNode node in xml.SelectNodes(varNode.VariableXpathSearchExpression))
            {
                // The binding is resolved again for each node matched by the slot's XPath
                // expression.
                IGridItem gridField = this.GetRelatedGridField();

                // labelCaption is created when missing so that both branches below can assign its
                // value.
                if (node.Attributes["labelCaption"] == null)
                {
                    XmlAttribute attr = xml.OwnerDocument.CreateAttribute("labelCaption");
                    node.Attributes.Append(attr);
                }

                if (gridField != null)
                {
                    // The "&" prefix makes the attribute value a variable reference, here to the
                    // grid item's selection summary variable, captioned with the item's
                    // description.
                    node.Attributes["attribute"].Value = "&" + gridField.SelectionSummaryVariableName;
                    node.Attributes["labelCaption"].Value = gridField.Description;
                }
                else
                { //Add an empty variable (no grid field)
                    // This is the EmptyVariable that GetVariables typed after the slot's
                    // preferences, and its caption is left blank.
                    node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
                    node.Attributes["labelCaption"].Value = "";
                }

                // The summary only displays the selected values, so every matched control is made
                // read-only.
                WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
            }
        }

        /// <summary>
        /// Nothing is done here; the HTML form is left unchanged.
        /// </summary>
        public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // Records the rename from the slot's own Variable to the field's variable.
            // Dictionary.Add throws if the same slot variable is added twice, for example when two
            // fields share a slot.
            if (!string.IsNullOrEmpty(this.LayoutSlotName))
            {
                IGridItem relatedField = this.GetRelatedGridField();
                LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                if (varNode == null)
                    return;
                // A bound item maps to its selection summary variable. An unbound field maps to
                // EmptyVariable only under DynamicLayout, which matches when GetVariables creates
                // it. Otherwise no entry is added.
                if (relatedField != null)
                {
                    variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + relatedField.SelectionSummaryVariableName);
                } 
                else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 21513;
        }
    }
}
