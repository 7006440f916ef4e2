/*
 * Binds one entry of a grid's selection summary to a field of the enclosing grid, chosen by name.
 * GetRelatedGridField resolves that name against the grid's variables, SDT variables and
 * attributes. The result drives the caption, the read-only column written into an abstract grid
 * web form, and the variable placed into a dynamic layout slot. When no field matches and the
 * parent summary renders as a dynamic layout, GetVariables supplies an "EmptyVariable" typed after
 * the slot's preference, so the slot still has a variable to bind. Most members read the enclosing
 * BaseGridNode and SelectionSummaryNode through GetParent.
 */
using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The "EmptyVariable" id declared here is the one GetVariables yields and that
    /// ApplyTransformation and AddControlsToTransformationMap turn into a concrete name through
    /// GetVariableNameFromId.
    /// </summary>
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = Constants.GRID_FIELD_NAME),
    VariableDef("EmptyVariable", VariableVisibilityType_Enum.WhenParentIsDynamicLayout, "EmptyVariable_{InternalName}", true)
    ]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
        /// <summary>
        /// An unresolved field shows the not-set message with the slot name. A resolved one shows
        /// its internal name, and adds the slot only in dynamic layout mode with a non-empty slot:
        /// field "Price" in slot "Slot1" gives "SelectionSummary_Price (Slot1)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                IGridItem related;
                related = GetRelatedGridField();
                if (related == null)
                    return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
                if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
                {
                    return "SelectionSummary_" + related.InternalName + " (" + LayoutSlotName + ")";
                }
                else
                {
                    return "SelectionSummary_" + related.InternalName;
                }
            }
        }

        /// <summary>
        /// Its choices come from GetValues, and GetRelatedGridField matches it against variable
        /// names, SDT fields or internal names, and attribute internal or model names.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValuesResolver]
        public string GridFieldName
        {
            get { return GetPropertyValue<string>(Constants.GRID_FIELD_NAME); }
            set { SetPropertyValue(Constants.GRID_FIELD_NAME, value); }
        }

        /// <summary>
        /// Names a child of the dynamic layout's definition elements; an empty value makes
        /// ApplyTransformation and AddControlsToTransformationMap do nothing.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        [BaseDesignerNodeVisibleResolver(Constants.ON_PARENT_CHANGE)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>(Constants.LAYOUT_SLOT_NAME); }
            set { SetPropertyValue(Constants.LAYOUT_SLOT_NAME, value); }
        }

        /// <summary>
        /// Offers candidates only for the grid field property: attribute items by their model name,
        /// variables by internal name, SDT variables by their Field. Grid items of any other kind
        /// are skipped, and any other property name yields an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == Constants.GRID_FIELD_NAME)
            {
                foreach (IGridItem gridFields in this.GetParent<BaseGridNode>().GridItems)
                {
                    if (gridFields is IGridAttributeNode)
                    {
                        string attribute = ((IGridAttributeNode)gridFields).Attribute.GetName(this.FormDesignerPart.Model);
                        yield return new ValuesItem(attribute, attribute);
                    }
                    else if (gridFields is IGridVariableNode)
                    {
                        yield return new ValuesItem(gridFields.InternalName, gridFields.InternalName);
                    }
                    else if (gridFields is IGridSDTVariableNode)
                    {
                        yield return new ValuesItem(((IGridSDTVariableNode)gridFields).Field, ((IGridSDTVariableNode)gridFields).Field);
                    }
                }
            }
        }

        /// <summary>
        /// Only the layout slot property is ever hidden, and only while the parent summary is not
        /// rendered as a dynamic layout.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return propertyName != Constants.LAYOUT_SLOT_NAME ||
                   GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
        }

        /// <summary>
        /// Declares at most one variable, and only when no grid field matches and the summary
        /// renders as a dynamic layout. The slot's preferences are checked in order: description
        /// gives a VARCHAR, image gives a BITMAP, otherwise a preferred domain becomes its base. A
        /// slot that is not found or has no preference yields nothing.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (!IsRelatedToGridField() && (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout))
            {
                // Walks from the parent's dynamic layout object to its designer root and looks up
                // the slot by name among the layout definition elements; no match gives null.
                LayoutDefinitionVariableNode layout = (LayoutDefinitionVariableNode)this.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (layout != null)
                {
                    if (layout.PreferDescriptionAttribute)
                    {
                        Variable emptyVariable = new Variable(varPart);
                        emptyVariable.Type = eDBType.VARCHAR;
                        yield return new FormVariable(emptyVariable, "EmptyVariable");
                    }
                    else if (layout.PreferImageAttribute)
                    {
                        Variable emptyVariable = new Variable(varPart);
                        emptyVariable.Type = eDBType.BITMAP;
                        yield return new FormVariable(emptyVariable, "EmptyVariable");
                    }
                    else if (layout.PreferAttributesBasedOnDomain != null)
                    {
                        Variable emptyVariable = new Variable(varPart);
                        // The "as" cast leaves DomainBasedOn null when the resolved object is not
                        // a Domain.
                        emptyVariable.DomainBasedOn = layout.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
                        yield return new FormVariable(emptyVariable, "EmptyVariable");
                    }
                }
            }
            yield break;
        }
        /// <summary>
        /// Searches variables first, then SDT variables, then attributes, and returns the first
        /// match. A variable named "Total" therefore wins over an attribute named "Total". Returns
        /// null when nothing matches, which callers treat as the unbound case.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            foreach (IGridVariableNode var in grid.GridVariables)
            {
                if (var.InternalName == GridFieldName)
                {
                    return var;
                }
            }
            foreach (IGridSDTVariableNode var in grid.GridSDTVariables)
            {
                if (var.Field == GridFieldName || var.InternalName == GridFieldName)
                {
                    return var;
                }
            }
            foreach (IGridAttributeNode att in grid.GridAttributes)
            {
                if (att.InternalName == GridFieldName || att.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName)
                {
                    return att;
                }
            }
            return null;
        }
        internal bool IsRelatedToGridField()
        {
            return (GetRelatedGridField() != null);
        }

        /// <summary>
        /// Appends nothing for an unbound field. Otherwise it starts from the field's own grid
        /// control properties and overrides read-only, column classes and visibility before
        /// emitting the selection summary variable.
        /// </summary>
        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            IGridItem related = GetRelatedGridField();
            if (related != null)
            {
                Dictionary<string, object> props = related.GetPropertiesForGridControl();
                props["ColReadOnly"] = true;
                // The two leading false flags are passed unchanged, and the field's four size
                // flags decide the remaining classes, joined by single spaces.
                props["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, related.ShowInExtraSmall, related.ShowInSmall, related.ShowInMedium, related.ShowInLarge).ToArray());
                props["ColVisible"] = related.Visible;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(related.SelectionSummaryVariableName, related.Theme.ToString(), related.Description, null, props));
            }
        }
        
        /// <summary>
        /// For each XML node matched by the slot's XPath expression, points its "attribute" at the
        /// bound or empty variable and sets its label caption. Each matched node is expected to
        /// already carry an "attribute" attribute, since that one is written without being created.
        /// </summary>
        public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode layout = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                System.Xml.XmlNodeList xmlVar = xml.SelectNodes(layout.VariableXpathSearchExpression);
                foreach (System.Xml.XmlNode itemVar in xmlVar)
                {
                    IGridItem related = GetRelatedGridField();
                    // The label caption is created empty first so that the indexer assignments
                    // below always find an attribute to write.
                    if (itemVar.Attributes["labelCaption"] == null)
                    {
                        System.Xml.XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                        itemVar.Attributes.Append(labelCaption);
                    }
                    if (related != null)
                    {
                        itemVar.Attributes["attribute"].Value = "&" + related.SelectionSummaryVariableName;
                        itemVar.Attributes["labelCaption"].Value = related.Description;
                    }
                    else
                    {
                        // Without a bound field the slot shows this node's own empty variable with
                        // no label.
                        itemVar.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
                        itemVar.Attributes["labelCaption"].Value = String.Empty;
                    }
                    WebLayoutHelper.SetProperty(itemVar, "readonly", "True"); //the variables are always readonly no matter what data comes from the grid.
                }
            }
        }
        
        /// <summary>
        /// Maps the slot's own "Variable" name to the variable that replaces it. An unbound field
        /// adds a mapping only in dynamic layout mode, where GetVariables has declared the empty
        /// variable. Dictionary.Add throws if the same slot variable name is already mapped.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                IGridItem related = GetRelatedGridField();
                LayoutDefinitionVariableNode layout = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (related != null)
                {
                    variableNameMap.Add("&" + layout.GetVariableNameFromId("Variable"), "&" + related.SelectionSummaryVariableName);
                }
                else
                {
                    if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                    {
                        variableNameMap.Add("&" + layout.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
                    }
                }
            }
        }

        public override int GetHelpPageId()
        {
		    return 21513;
        }
    }
}
