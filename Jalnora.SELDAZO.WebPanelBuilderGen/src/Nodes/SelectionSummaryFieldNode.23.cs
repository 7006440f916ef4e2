/*
 * Binds one grid field to a selection-summary entry and, when the parent summary renders through a
 * dynamic layout, to a named slot of that layout. The grid field is resolved by name against the
 * parent grid, and that single lookup drives the caption, the generated grid web form, the
 * variable name map and the XML rewrite of the layout. When no grid field matches under a dynamic
 * layout, a placeholder variable declared as "EmptyVariable" is generated, typed after the layout
 * slot, and used wherever the grid field's selection summary variable would go.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;

using LanviRa.Resources;

using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The VariableDef below declares the "EmptyVariable" id that GetVariables yields and that
    /// ApplyTransformation and AddControlsToTransformationMap turn into a concrete name through
    /// GetVariableNameFromId.
    /// </summary>
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, CaptionProperties = "GridFieldName")]
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.Protected, "EmptyVariable_{InternalName}", true)]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
        /// <summary>
        /// With a grid field "Price" and slot "Slot1" under a dynamic layout the caption is
        /// "SelectionSummary_Price (Slot1)"; in any other mode it is "SelectionSummary_Price". An
        /// unresolved field shows the not-set message followed by the slot name in parentheses.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                IGridItem gridField = GetRelatedGridField();

                if (gridField == null)
                    return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
                else
                {
                    // The slot suffix is added only when both conditions hold, so an empty slot
                    // name never produces an empty pair of parentheses here.
                    if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
                        return "SelectionSummary_" + gridField.InternalName + " (" + LayoutSlotName + ")";
                    else
                        return "SelectionSummary_" + gridField.InternalName;
                }
            }
        }

        /// <summary>
        /// GetValues supplies the candidate names for this property; each one it offers is a name
        /// that GetRelatedGridField can match.
        /// </summary>
        [BaseDesignerNodeValuesResolver]
        [NodePropertyDefinition]
        public string GridFieldName
        {
            get { return GetPropertyValue<string>("GridFieldName"); }
            set { SetPropertyValue("GridFieldName", value); }
        }

        /// <summary>
        /// The empty default means no slot, in which case ApplyTransformation and
        /// AddControlsToTransformationMap do nothing; IsVisibleProperty hides this property unless
        /// the summary uses a dynamic layout.
        /// </summary>
        [DefaultValue("")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Attributes are offered by their model name, plain variables by internal name and SDT
        /// variables by their Field, matching the comparisons in GetRelatedGridField. Grid items of
        /// other kinds are skipped, and any other property name yields an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "GridFieldName")
            {
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                foreach (IGridItem gridItem in gridNode.GridItems)
                {
                    if (gridItem is IGridAttributeNode)
                    {
                        string attributeName = ((IGridAttributeNode)gridItem).Attribute.GetName(this.FormDesignerPart.Model);
                        yield return new ValuesItem(attributeName, attributeName);
                    }
                    else if (gridItem is IGridVariableNode)
                        yield return new ValuesItem(gridItem.InternalName, gridItem.InternalName);
                    else if (gridItem is IGridSDTVariableNode)
                        yield return new ValuesItem(((IGridSDTVariableNode)gridItem as IGridSDTVariableNode).Field, ((IGridSDTVariableNode)gridItem as IGridSDTVariableNode).Field);
                }
            }

        }

        /// <summary>
        /// Only LayoutSlotName depends on the parent summary's render mode; every other property
        /// stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName")
                return this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;

            return true;
        }

        /// <summary>
        /// Yields at most one variable, and only when no grid field resolves and the summary uses a
        /// dynamic layout. Its type comes from the slot's node in the layout object; if that node
        /// sets none of the three preferences checked below, nothing is yielded.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            SelectionSummaryNode summary = this.GetParent<SelectionSummaryNode>();

            if (!IsRelatedToGridField() &&
                summary.GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                // The layout object is loaded from the summary's DynamicLayout reference, and its
                // layout definition node is taken from that object's form designer root.
                KBObject layoutObject = summary.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
                var layout = layoutObject.Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>();
                // A slot that names no variable node in the layout yields no variable.
                var variableNode = layout.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
                if (variableNode == null)
                    yield break;

                // The checks run in order, so a slot preferring a description gets a long varchar
                // even if it also prefers an image or a domain.
                if (variableNode.PreferDescriptionAttribute)
                {
                    Jalnora.Genexus.Common.Variable variable = new Variable(varPart);
                    variable.Type = Genexus.Common.eDBType.LONGVARCHAR;
                    yield return new FormVariable(variable, "EmptyVariable");
                }
                else if(variableNode.PreferImageAttribute)
                {
                    Jalnora.Genexus.Common.Variable variable = new Variable(varPart);
                    variable.Type = Genexus.Common.eDBType.BITMAP;
                    yield return new FormVariable(variable, "EmptyVariable");
                }
                else if(variableNode.PreferAttributesBasedOnDomain != null)
                {
                    Jalnora.Genexus.Common.Variable variable = new Variable(varPart);
                    variable.DomainBasedOn = variableNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model)
                                                as Genexus.Common.Objects.Domain;
                    yield return new FormVariable(variable, "EmptyVariable");
                }

            }

        }

        /// <summary>
        /// Searches plain variables by internal name, then SDT variables by internal name or Field,
        /// then attributes by internal name or attribute name, returning the first match. A
        /// variable whose name equals an attribute's name therefore wins over that attribute; null
        /// means no match.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode gridParent = this.GetParent<BaseGridNode>();

            foreach (IGridVariableNode gridVar in gridParent.GridVariables)
            {
                if (gridVar.InternalName == this.GridFieldName)
                {
                    return gridVar;
                }
            }

            foreach (IGridSDTVariableNode gridSDT in gridParent.GridSDTVariables)
            {
                if (gridSDT.InternalName == this.GridFieldName)
                    return gridSDT;
                else if (gridSDT.Field == this.GridFieldName)
                    return gridSDT;
            }

            foreach (IGridAttributeNode gridSDT in gridParent.GridAttributes)
            {
                if (gridSDT.InternalName == this.GridFieldName)
                    return gridSDT;
                else if (gridSDT.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
                    return gridSDT;
            }

            return null;
        }

        internal bool IsRelatedToGridField()
        {
            return GetRelatedGridField() != null;
        }

        /// <summary>
        /// Appends one grid variable line for the field's selection summary variable, starting from
        /// the field's own grid-control properties; nothing is written when the field does not
        /// resolve.
        /// </summary>
        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            IGridItem gridField = GetRelatedGridField();

            if (gridField != null)
            {
                Dictionary<string, object> attrValues = gridField.GetPropertiesForGridControl();
                // The column classes come from the field's per-size visibility flags and are
                // joined with spaces into one class string.
                attrValues["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
                    false, false, gridField.ShowInExtraSmall, gridField.ShowInSmall, gridField.ShowInMedium, gridField.ShowInLarge).ToArray());

                attrValues["ColVisible"] = gridField.Visible;

                sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(
                                        gridField.SelectionSummaryVariableName, gridField.Theme.ToString(),
                                        gridField.Description, null, attrValues));
            }
        }

        /// <summary>
        /// For each XML node found by the slot's XPath expression, points its "attribute" at the
        /// selection summary variable, or at the placeholder variable when no grid field resolves,
        /// sets its label caption and marks it readonly.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            /* If there is a layout, set the selection summary variable */
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode variableNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
                IEnumerator xmlNodes = xml.SelectNodes(variableNode.VariableXpathSearchExpression).GetEnumerator();

                IGridItem gridField = GetRelatedGridField();

                try
                {
                    while (xmlNodes.MoveNext())
                    {
                        XmlNode node = (XmlNode)xmlNodes.Current;

                        // The attribute is created when missing because the caption is written by
                        // indexer below, which would otherwise return null.
                        if (node.Attributes["labelCaption"] == null)
                        {
                            XmlAttribute attribute = xml.OwnerDocument.CreateAttribute("labelCaption");

                            node.Attributes.Append(attribute);
                        }

                        if (gridField != null)
                        {
                            // The "&" prefix makes the value a variable reference rather than an
                            // attribute name.
                            node.Attributes["attribute"].Value = "&" + gridField.SelectionSummaryVariableName;
                            node.Attributes["labelCaption"].Value = gridField.Description;
                        }
                        else
                        {
                            node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
                            node.Attributes["labelCaption"].Value = string.Empty;
                        }

                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
                    }
                }
                finally
                {
                    // The enumerator is disposed by hand, as a foreach loop would do, since it is
                    // walked with MoveNext directly.
                    if (xmlNodes is IDisposable)
                        ((IDisposable)xmlNodes).Dispose();
                }
            }
        }

        /// <summary>
        /// Maps the slot variable's name, taken from its "Variable" id, to the name that replaces
        /// it. Dictionary.Add throws if the same source name is already in the map, as happens when
        /// two nodes name the same slot.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
                                                   Dictionary<string, string> controlNameMap,
                                                   Dictionary<string, string> variableNameMap,
                                                   Dictionary<string, string> varAsControlNameMap)
        {
            if (!String.IsNullOrEmpty(LayoutSlotName))
            {
                IGridItem gridItem = GetRelatedGridField();

                LayoutDefinitionVariableNode variableNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

                if (gridItem != null)
                    variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), "&" + gridItem.SelectionSummaryVariableName);
                else
                {
                    // Outside dynamic layout mode nothing is mapped, which matches GetVariables
                    // creating the placeholder variable only in that mode.
                    if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                    {
                        variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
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
