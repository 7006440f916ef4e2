/*
 * Binds one slot of a selection summary to a field of the enclosing grid, named by the
 * GridFieldName property. GetRelatedGridField resolves that name against the grid's variables, SDT
 * variables and attributes, and its result drives the caption, the generated grid column markup
 * and the dynamic layout rewriting. When the parent summary renders through a dynamic layout,
 * LayoutSlotName picks a variable slot in the layout object. If no grid field matches,
 * GetVariables supplies a placeholder variable typed after that slot, and the transformation
 * methods point the slot's control at that placeholder. Visibility and value lists are recomputed
 * from the parent nodes on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "GridFieldName")]
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.Hidden, "EmptyVariable_{InternalName}", true)]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
        /// <summary>
        /// For example, with grid field CustomerName, dynamic layout rendering and slot Slot1, the
        /// caption is "SelectionSummary_CustomerName (Slot1)". In other render modes, or when the
        /// slot is empty, the parenthesised part is dropped. An unresolved field gives the not-set
        /// message followed by the slot in parentheses, even when the slot is empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                IGridItem relatedAttribute = GetRelatedGridField();

                if (relatedAttribute != null)
                {
                    if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                    {
                        if (string.IsNullOrEmpty(LayoutSlotName))
                            return "SelectionSummary_" + relatedAttribute.InternalName;
                        else
                            return "SelectionSummary_" + relatedAttribute.InternalName + " (" + LayoutSlotName + ")";
                    }
                    else
                        return "SelectionSummary_" + relatedAttribute.InternalName;
                }
                else
                {
                    return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
                }
            }
        }

        [BaseDesignerNodeValuesResolver()]
        [NodePropertyDefinition()]
        public string GridFieldName
        {
            get { return GetPropertyValue<string>("GridFieldName"); }
            set
            {
                SetPropertyValue("GridFieldName", value);
            }
        }


        /// <summary>
        /// Matched against the InternalName of the children of the layout object's
        /// LayoutDefinitionUIElementsNode; IsVisibleProperty shows it only under dynamic layout
        /// rendering.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }

        #region INodeGetValues Members

        /// <summary>
        /// For GridFieldName, yields one entry per attribute, variable or SDT variable item of the
        /// parent grid, using the same text for display and value. Attributes offer their attribute
        /// name and SDT variables their Field, both of which GetRelatedGridField accepts. Other
        /// grid items are skipped, and any other property name yields nothing.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "GridFieldName":
                    foreach (IGridItem item in GetParent<BaseGridNode>().GridItems)
                    {
                        if (item is IGridAttributeNode)
                        {
                            string attributeName = (string)(item as IGridAttributeNode).Attribute.GetName(this.FormDesignerPart.Model);
                            yield return new ValuesItem(attributeName, attributeName);
                        }
                        else if (item is IGridVariableNode)
                            yield return new ValuesItem(item.InternalName, (string)item.InternalName);
                        else if (item is IGridSDTVariableNode)
                            yield return new ValuesItem((item as IGridSDTVariableNode).Field, (string)(item as IGridSDTVariableNode).Field);
                    }

                    break;
            }
        }

        #endregion

        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName")
                return GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;

            return true;
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Yields at most one variable. It yields none when the field resolves to a grid item, when
        /// rendering is not dynamic layout, when no slot matches LayoutSlotName, or when the slot
        /// states none of the three preferences.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (IsRelatedToGridField())
            {
                yield break;
            }

            if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                // Loads the layout object referenced by the parent summary, walks into its form
                // designer root, and takes the first UI-element child whose InternalName equals
                // LayoutSlotName.
                var layoutNode = (LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>()
                    .DynamicLayout
                    .GetKBObject(this.FormDesignerPart.Model)
                    .Parts.Get<FormDesignerPart>()
                    .RootElement
                    .GetChildByType<LayoutDefinitionUIElementsNode>()
                    .Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (layoutNode == null)
                {
                    yield break;
                }

                // The preferences are checked in order and the first true one wins: description
                // gives VARCHAR, image gives BITMAP, otherwise a domain gives a variable based on
                // that domain.
                if (layoutNode.PreferDescriptionAttribute)
                {
                    Variable v = new Variable(varPart);
                    v.Type = eDBType.VARCHAR;

                    var fv = new FormVariable(v, "EmptyVariable");
                    yield return fv;
                }
                else if (layoutNode.PreferImageAttribute)
                {
                    Variable v = new Variable(varPart);
                    v.Type = eDBType.BITMAP;

                    var fv = new FormVariable(v, "EmptyVariable");
                    yield return fv;
                }
                else if (layoutNode.PreferAttributesBasedOnDomain != null)
                {
                    Variable v = new Variable(varPart);
                    v.DomainBasedOn = layoutNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Domain;

                    var fv = new FormVariable(v, "EmptyVariable");
                    yield return fv;
                }
            }

        }

        #endregion

        /// <summary>
        /// The first match wins in this order: variables by InternalName only, then SDT variables
        /// by InternalName or Field, then attributes by InternalName or attribute name. A variable
        /// named like an attribute therefore shadows it. Returns null when nothing matches.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();

            foreach (IGridVariableNode v in grid.GridVariables)
            {
                if (v.InternalName == GridFieldName)
                    return v;
            }

            foreach (IGridSDTVariableNode v in grid.GridSDTVariables)
            {
                if (v.InternalName == GridFieldName || v.Field == GridFieldName)
                    return v;
            }

            foreach (IGridAttributeNode a in grid.GridAttributes)
            {
                if (a.InternalName == GridFieldName || a.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName)
                    return a;
            }


            return null;
        }

        internal bool IsRelatedToGridField()
        {
            return GetRelatedGridField() != null;
        }

        #region Code Generator

        /// <summary>
        /// Writes one grid column line for the related field's selection summary variable, or
        /// nothing when the field does not resolve.
        /// </summary>
        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            Dictionary<string, object> additionalProperties;

            IGridItem item = GetRelatedGridField();
            if (item != null)
            {
                // Starts from the field's own grid-control properties, then sets ColumnClass and
                // ColVisible so the summary column follows the field's per-size visibility flags
                // and its Visible flag.
                additionalProperties = item.GetPropertiesForGridControl();

                additionalProperties["ColumnClass"] = string.Join(" ",
                    WebLayoutHelper.GetResponsiveColumnClasses(false, false, item.ShowInExtraSmall, item.ShowInSmall, item.ShowInMedium, item.ShowInLarge).ToArray());

                additionalProperties["ColVisible"] = item.Visible;

                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, item.Theme.ToString(), item.Description, null, additionalProperties));
            }
        }

        #endregion

        #region Code Generator Dynamic Layout

        /// <summary>
        /// Rewrites every control in the layout XML that the slot's XPath expression selects, so
        /// that it displays either the related field's summary variable or the placeholder, always
        /// read-only.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionVariableNode vn = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (string.IsNullOrEmpty(LayoutSlotName))
            {
                return;
            }
            foreach (XmlNode controlXml in xml.SelectNodes(vn.VariableXpathSearchExpression))
            {
                // Because the field is resolved inside the loop, GetRelatedGridField runs once per
                // matched control.
                var relatedField = GetRelatedGridField();
                // The assignments below index labelCaption directly, so the attribute is created
                // first on controls that lack it.
                if (controlXml.Attributes["labelCaption"] == null)
                {
                    XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                    controlXml.Attributes.Append(labelCaption);
                }
                if (relatedField != null)
                {
                    controlXml.Attributes["attribute"].Value = "&" + relatedField.SelectionSummaryVariableName;
                    controlXml.Attributes["labelCaption"].Value = relatedField.Description;
                }
                else
                {
                    // Names the same EmptyVariable that GetVariables yields, so the control binds
                    // to a variable that is declared for this form.
                    var emptyVariableName = GetVariableNameFromId("EmptyVariable");
                    controlXml.Attributes["attribute"].Value = "&" + emptyVariableName;
                    // The placeholder has no label, so the caption is blanked rather than left
                    // with the layout's text.
                    controlXml.Attributes["labelCaption"].Value = string.Empty;
                }
                WebLayoutHelper.SetProperty(controlXml, "readonly", true.ToString());

            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        /// <summary>
        /// Maps the slot's own variable, found by its "Variable" id, to the related field's summary
        /// variable; under dynamic layout rendering an unresolved field maps it to the placeholder
        /// instead. Nothing is added when no slot is set. Dictionary.Add throws if the same slot
        /// variable key is already present in the map.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                var relatedField = GetRelatedGridField();
                LayoutDefinitionVariableNode vn = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (relatedField != null)
                {
                    variableNameMap.Add("&" + vn.GetVariableNameFromId("Variable"), "&" + relatedField.SelectionSummaryVariableName);
                }
                else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    variableNameMap.Add("&" + vn.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
                }
            }
        }

        #endregion

        #region Help
        public override int GetHelpPageId()
        {
            return 21513;
        }
        #endregion
    }
}
