/*
 * Binds one slot of a selection summary to one column of the enclosing grid, found by matching
 * GridFieldName against the grid's variables, SDT variables and attributes. When the parent
 * SelectionSummaryNode renders as a dynamic layout, ApplyTransformation rewrites the layout
 * controls matched by the slot's XPath expression. The controls are pointed at the column's
 * selection summary variable, or at a private placeholder variable when no column matches.
 * GetVariables gives the placeholder a type from the slot's preferences, and
 * AddControlsToTransformationMap records the same renaming in the variable map. Most members call
 * GetParent for a BaseGridNode or a SelectionSummaryNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// EmptyVariable is the placeholder that GetVariables types and that ApplyTransformation and
    /// AddControlsToTransformationMap refer to by id when no grid column matches.
    /// </summary>
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.Private, "EmptyVariable_{InternalName}", true)]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
        public override string InternalCaption
        {
            get
            {
                // With no matching column the caption is the not-set message plus the slot name.
                // Otherwise the slot is appended only in dynamic layout mode with a non-empty
                // slot: column CustomerName in slot Slot1 gives "SelectionSummary_CustomerName
                // (Slot1)".
                IGridItem relatedField = GetRelatedGridField();
                if (relatedField == null)
                {
                    return Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
                }
                if (GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout || string.IsNullOrEmpty(this.LayoutSlotName))
                {
                    return "SelectionSummary_" + relatedField.InternalName;
                }
                return "SelectionSummary_" + relatedField.InternalName + " (" + this.LayoutSlotName + ")";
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
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }
        #region INodeGetValues Members

        /// <summary>
        /// Offers the columns of the parent grid under the same name GetRelatedGridField will
        /// match: the attribute name for attribute columns, the internal name for variables, and
        /// Field for SDT variables. Grid items of other kinds are skipped, and other property names
        /// yield nothing.
        /// </summary>
        public IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "GridFieldName")
            {
                foreach (IGridItem gridItem in this.GetParent<BaseGridNode>().GridItems)
                {
                    if (gridItem is IGridAttributeNode)
                    {
                        string addedValue = ((IGridAttributeNode)gridItem).Attribute.GetName(FormDesignerPart.Model);
                        yield return new ValuesItem(addedValue, addedValue);
                    }
                    else if (gridItem is IGridVariableNode)
                        yield return new ValuesItem(gridItem.InternalName, gridItem.InternalName);
                    else if (gridItem is IGridSDTVariableNode)
                        yield return new ValuesItem(((IGridSDTVariableNode)gridItem).Field, ((IGridSDTVariableNode)gridItem).Field);
                }
            }
        }

        #endregion

        #region INodeIsVisibleProperty Members
        /// <summary>
        /// Only LayoutSlotName has a condition; every other property stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName")
            {
                if (GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                    return false;
            }
            return true;
        }
        #endregion
        #region IVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The placeholder is needed only when no column matches, a slot is set and the layout
            // is dynamic, which is the same case in which AddControlsToTransformationMap maps to
            // it.
            if (!IsRelatedToGridField() && !String.IsNullOrEmpty(LayoutSlotName) && GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                // Opens the dynamic layout object's designer part to find the slot definition
                // whose preferences decide the placeholder's type.
                LayoutDefinitionUIElementsNode layoutNode = GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>();
                LayoutDefinitionVariableNode layoutNodeVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(new Func<BaseDesignerNode, bool>(n => n.InternalName == LayoutSlotName));
                // Preferences are checked in order: description gives VARCHAR, image gives BITMAP,
                // and a domain gives a domain-based variable. If none is set, no variable is
                // yielded.
                if (layoutNodeVariable.PreferDescriptionAttribute)
                {
                    Variable var = new Variable(varPart);
                    var.Type = eDBType.VARCHAR;
                    yield return new FormVariable(var, "EmptyVariable");
                }
                else if (layoutNodeVariable.PreferImageAttribute)
                {
                    Variable var = new Variable(varPart);
                    var.Type = eDBType.BITMAP;
                    yield return new FormVariable(var, "EmptyVariable");
                }
                else if (layoutNodeVariable.PreferAttributesBasedOnDomain != null)
                {
                    Variable var = new Variable(varPart);
                    var.DomainBasedOn = layoutNodeVariable.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
                    yield return new FormVariable(var, "EmptyVariable");
                }
            }
        }

        #endregion

        /// <summary>
        /// Searches grid variables first, then SDT variables, then attributes, and returns the
        /// first match. A variable whose internal name equals an attribute's name therefore wins
        /// over that attribute. Returns null when nothing matches.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            foreach (IGridVariableNode var in gridNode.GridVariables)
            {
                if (var.InternalName == this.GridFieldName)
                    return var;
            }
            foreach (IGridSDTVariableNode sdtVar in gridNode.GridSDTVariables)
            {
                if (sdtVar.InternalName == this.GridFieldName || sdtVar.Field == this.GridFieldName)
                    return sdtVar;
            }
            foreach (IGridAttributeNode attr in gridNode.GridAttributes)
            {
                if (attr.InternalName == GridFieldName || attr.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName)
                    return attr;
            }
            return null;
        }
        internal bool IsRelatedToGridField()
        {
            return GetRelatedGridField() != null;
        }
        /// <summary>
        /// Adds one grid-variable control for the column's selection summary variable. Its
        /// responsive column classes come from the ShowIn flags, and its visibility comes from the
        /// column's Visible flag. Nothing is appended for an unmatched field.
        /// </summary>
        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            IGridItem field = GetRelatedGridField();
            if (field == null)
                return;
            Dictionary<string, object> properties = field.GetPropertiesForGridControl();
            properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, field.ShowInExtraSmall, field.ShowInSmall, field.ShowInMedium, field.ShowInLarge).ToArray());
            properties["ColVisible"] = field.Visible;
            sb.AppendLine(WebLayoutHelper.SimpleGridVariable(field.SelectionSummaryVariableName, field.Theme.ToString(), field.Description, (ControlInfo)null, properties));
        }
        /// <summary>
        /// Each control selected by the slot's XPath expression is bound to a variable and shown
        /// read-only. A matched column supplies its selection summary variable and description as
        /// the caption. An unmatched one gets the placeholder and an empty caption. Unlike the map
        /// method, this one does not check the render mode.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!String.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

                foreach (XmlNode cntrl in xml.SelectNodes(var.VariableXpathSearchExpression))
                {
                    IGridItem gridField = GetRelatedGridField();
                    // The attribute indexer returns null for an absent attribute, so labelCaption
                    // must exist before its Value is assigned below.
                    if (cntrl.Attributes["labelCaption"] == null)
                    {
                        XmlAttribute attrCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                        cntrl.Attributes.Append(attrCaption);
                    }
                    if (gridField != null)
                    {
                        cntrl.Attributes["attribute"].Value = "&" + gridField.SelectionSummaryVariableName;
                        cntrl.Attributes["labelCaption"].Value = gridField.Description;
                    }
                    else
                    {
                        cntrl.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
                        cntrl.Attributes["labelCaption"].Value = string.Empty;
                    }
                    WebLayoutHelper.SetProperty(cntrl, "readonly", true.ToString());
                }
            }
        }
        /// <summary>
        /// This node takes no part in HTML form transformation; any call throws.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Maps the slot's own variable, as "&amp;name", to the replacement variable.
        /// Dictionary.Add throws ArgumentException if the key is already present, for example when
        /// two summary fields use the same slot.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!String.IsNullOrEmpty(LayoutSlotName))
            {
                IGridItem gridField = GetRelatedGridField();
                LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

                if (gridField != null)
                    variableNameMap.Add("&" + var.GetVariableNameFromId("Variable"), "&" + gridField.SelectionSummaryVariableName);
                else
                {
                    // The placeholder is mapped only in dynamic layout mode, because GetVariables
                    // creates it only there.
                    if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                    {
                        variableNameMap.Add("&" + var.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
                    }
                }
            }
        }


        /// <summary>
        /// Fixed help topic identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21513;
        }
    }
}
