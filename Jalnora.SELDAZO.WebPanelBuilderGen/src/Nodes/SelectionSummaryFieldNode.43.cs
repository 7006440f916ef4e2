/*
 * Defines a designer node that shows a selection summary field for one column of the parent grid,
 * chosen through GridFieldName. GetRelatedGridField resolves that column by name, and the caption,
 * variable generation, grid web form output and dynamic layout rewriting each call it again rather
 * than keeping a result. When the parent SelectionSummaryNode renders through a dynamic layout,
 * LayoutSlotName names a variable of that layout. The node binds that slot to the grid item's
 * selection summary variable or, when no column matches, to a generated read-only empty variable
 * whose type follows the slot's preferences.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Helpers;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// Class SelectionSummaryFieldNode.
    /// Implements the <see cref="Artech.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode" />
    /// Implements the <see cref="Artech.SELDAZO.ObjectDesigner.Interop.INodeGetValues" />
    /// Implements the <see cref="Artech.SELDAZO.WebPanelBuilderGen.Nodes.IDynamicLayoutContentNode" />
    /// Implements the <see cref="Artech.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty" />
    /// </summary>
    /// <seealso cref="Artech.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode" />
    /// <seealso cref="Artech.SELDAZO.ObjectDesigner.Interop.INodeGetValues" />
    /// <seealso cref="Artech.SELDAZO.WebPanelBuilderGen.Nodes.IDynamicLayoutContentNode" />
    /// <seealso cref="Artech.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty" />
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
    [ObjectDesigner.Generator.VariableDef("EmptyVariable", ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "EmptyVariable_{InternalName}", true)]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
        /// <summary>
        /// get the internalCaption to use in the dynamic layout 
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // Resolved on every read, so the caption follows later edits to GridFieldName or
                // to the grid's columns.
                IGridItem relateGridVar = GetRelatedGridField();
                if (relateGridVar == null)
                {
                    // An unmatched or empty GridFieldName lands here; the slot name is still
                    // appended, so an unset slot gives a trailing " ()".
                    return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
                }
                else
                {
                    // Example: a grid variable with InternalName Price and slot Slot1 under
                    // dynamic layout rendering gives "SelectionSummary_Price (Slot1)"; in any
                    // other render mode, or with no slot, the result is "SelectionSummary_Price".
                    if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                        if (!String.IsNullOrEmpty(LayoutSlotName))
                            return "SelectionSummary_" + ((IGridItem)relateGridVar).InternalName + " (" + LayoutSlotName + ")";
                    return "SelectionSummary_" + ((IGridItem)relateGridVar).InternalName;
                }
            }
        }

        /// <summary>
        /// Field to show, it is a property since need to show all related grid fields (attributes and variables)
        /// </summary>
        [BaseDesignerNodeValuesResolver]
        [NodePropertyDefinition]
        public string GridFieldName
        {
            // Stores the chosen entry as text rather than as a reference, so the match is redone
            // by name in GetRelatedGridField; a renamed column no longer matches and the node
            // falls back to the not-set behaviour.
            get { return GetPropertyValue<string>("GridFieldName"); }
            set { SetPropertyValue("GridFieldName", value); }
        }

        /// <summary>
        /// the name of the Attribute or variable the dynamic will be replaced for the  selected field
        /// </summary>
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            // Only takes effect under dynamic layout rendering; IsVisibleProperty hides it
            // otherwise, and an empty value makes ApplyTransformation and
            // AddControlsToTransformationMap do nothing.
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>IEnumerable&lt;ValuesItem&gt;.</returns>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Only GridFieldName has a value list; any other property name yields an empty
            // sequence.
            switch (propertyName)
            {
                case "GridFieldName":
                    // Grid items that are none of the three handled kinds are skipped, so they
                    // can't be chosen.
                    foreach (IGridItem item in this.GetParent<BaseGridNode>().GridItems)
                    {
                        if (item is IGridVariableNode)
                        {
                            yield return new ValuesItem(((IGridVariableNode)item).InternalName, ((IGridVariableNode)item).InternalName);
                        }
                        else if (item is IGridSDTVariableNode)
                        {
                            // SDT members are offered by Field rather than InternalName;
                            // GetRelatedGridField accepts either.
                            yield return new ValuesItem(((IGridSDTVariableNode)item).Field, ((IGridSDTVariableNode)item).Field);
                        }
                        else if (item is IGridAttributeNode)
                        {
                            // Attributes are offered by their model name, which
                            // GetRelatedGridField also compares against.
                            string name = ((IGridAttributeNode)item).Attribute.GetName(this.FormDesignerPart.Model);
                            yield return new ValuesItem(name, name);
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Determines whether [is visible property] [the specified property bag].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyBag">The property bag.</param>
        /// <returns><c>true</c> if [is visible property] [the specified property bag]; otherwise, <c>false</c>.</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName")
            {
                // Uses the same render mode check as InternalCaption and GetVariables, so the slot
                // is only editable when it can take effect.
                return this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
            }

            return true;
        }

        /// <summary>
        /// Gets the variables.
        /// </summary>
        /// <param name="varPart">The variable part.</param>
        /// <returns>IEnumerable&lt;FormVariable&gt;.</returns>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // A matched grid field already supplies its selection summary variable, so no extra
            // variable is created.
            if (IsRelatedToGridField())
            {
                yield break;
            }
            else
            {
                // Outside dynamic layout rendering there is no slot to fill and nothing is
                // generated.
                if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    // Opens the referenced dynamic layout object and takes its layout definition
                    // node, whose children are the slots matched here by internal name.
                    var layoutNode = ((FormDesignerPart)(this.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>())).RootElement.GetChildByType<LayoutDefinitionUIElementsNode>();
                    LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(  n => n.InternalName == LayoutSlotName);
                    // An unknown or empty slot name yields no variable.
                    if (layoutVar == null)
                        yield break;
                    // Preferences are checked in the order description, image, domain, and only
                    // the first that applies sets the type; a slot preferring both description and
                    // image gets a VARCHAR variable, and a slot with none of them gets no empty
                    // variable.
                    if (layoutVar.PreferDescriptionAttribute)
                    {
                        Variable emptyVar = new Variable(varPart);
                        emptyVar.Type = eDBType.VARCHAR;
                        // The id EmptyVariable matches the VariableDef attribute on the class,
                        // which names the variable EmptyVariable_ followed by the node's internal
                        // name.
                        yield return new FormVariable(emptyVar, "EmptyVariable");
                    }
                    else if (layoutVar.PreferImageAttribute)
                    {
                        Variable emptyVar = new Variable(varPart);
                        emptyVar.Type = eDBType.BITMAP;
                        yield return new FormVariable(emptyVar, "EmptyVariable");

                    }
                    else if (layoutVar.PreferAttributesBasedOnDomain != null)
                    {
                        Variable emptyVar = new Variable(varPart);
                        // The as cast leaves DomainBasedOn null when the referenced object is not
                        // a Domain.
                        emptyVar.DomainBasedOn = layoutVar.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
                        yield return new FormVariable(emptyVar, "EmptyVariable");
                    }

                }
            }

        }

        /// <summary>
        /// Gets the related grid field.
        /// </summary>
        /// <returns>IGridItem.</returns>
        internal IGridItem GetRelatedGridField()
        {
            // Searches variables, then SDT variables, then attributes, and returns the first
            // match, so a variable whose internal name equals an attribute's name wins over the
            // attribute.
            BaseGridNode gridParent = GetParent<BaseGridNode>();
            foreach (var item in gridParent.GridVariables)
            {
                if (item.InternalName == GridFieldName)
                    return item;
            }
            foreach (var item in gridParent.GridSDTVariables)
            {
                // Matches on either InternalName or Field, e.g. GridFieldName "Total" finds an SDT
                // item whose Field is Total.
                if (item.InternalName == GridFieldName || item.Field == GridFieldName)
                    return item;
            }
            foreach (var item in gridParent.GridAttributes)
            {
                if (item.InternalName == GridFieldName || item.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName)
                    return item;
            }
            // Null means no column matched; every caller treats it as the not-set case.
            return null;
        }

        /// <summary>
        /// Determines whether [is related to grid field].
        /// </summary>
        /// <returns><c>true</c> if [is related to grid field] [the specified item]; otherwise, <c>false</c>.</returns>
        internal bool IsRelatedToGridField()
        {         
            // Runs the full search again on each call.
            return GetRelatedGridField() != null;
        }

        /// <summary>
        /// Appends the abstract grid web form.
        /// </summary>
        /// <param name="sb">The sb.</param>
        /// <param name="webFormPart">The web form part.</param>
        internal void AppendAbstractGridWebForm(System.Text.StringBuilder sb, WebFormPart webFormPart)
        {
            IGridItem relateGridVar = GetRelatedGridField();
            Dictionary<string, object> properties = null;
            // With no matching grid field nothing is appended.
            if (relateGridVar != null)
            {
                // Starts from the grid item's own control properties, then overrides the column
                // class and visibility so the summary column follows the source column.
                properties = relateGridVar.GetPropertiesForGridControl();
                // Joins the responsive classes for the item's extra small, small, medium and large
                // flags into one space-separated class string.
                properties["ColumnClass"] = string.Join(" ", new List<string>(WebLayoutHelper.GetResponsiveColumnClasses(false, relateGridVar.ShowInExtraSmall, relateGridVar.ShowInSmall, relateGridVar.ShowInMedium, relateGridVar.ShowInLarge)).ToArray());
                properties["ColVisible"] = relateGridVar.Visible;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(relateGridVar.SelectionSummaryVariableName, relateGridVar.Theme.ToString(), relateGridVar.Description, null, properties));
            }
        }

        /// <summary>
        /// Applies the transformation.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <param name="layoutNode">The layout node.</param>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Without a slot there is nothing in the layout XML to rebind.
            if (String.IsNullOrEmpty(LayoutSlotName))
                return;
            var layoutVar = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            // Every XML node matched by the slot's XPath expression is rebound, so a slot that
            // appears more than once in the layout is handled at each place.
            foreach (XmlNode item in xml.SelectNodes((string)layoutVar.VariableXpathSearchExpression))
            {
                var relateGridVar = GetRelatedGridField();
                // labelCaption is created when missing so the indexed writes below can set it.
                if (item.Attributes["labelCaption"] == null)
                {
                    XmlAttribute labelAttr = xml.OwnerDocument.CreateAttribute("labelCaption");
                    item.Attributes.Append(labelAttr);
                }
                if (relateGridVar != null)
                {
                    // Binds the control to the grid item's selection summary variable, prefixed
                    // with & as a variable reference, and labels it with the item's description.
                    item.Attributes["attribute"].Value = "&" + relateGridVar.SelectionSummaryVariableName;
                    item.Attributes["labelCaption"].Value = relateGridVar.Description;
                }
                else
                {
                    // Falls back to the empty variable from GetVariables with a blank label, so
                    // the slot stays bound to a variable.
                    item.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
                    item.Attributes["labelCaption"].Value = string.Empty;
                }
                // Each rebound control is set read-only, whichever branch was taken.
                WebLayoutHelper.SetProperty(item, "readonly", true.ToString());
            }

        }

        /// <summary>
        /// Applies the transformation to HTML form.
        /// </summary>
        /// <param name="htmlForm">The HTML form.</param>
        /// <param name="layoutNode">The layout node.</param>
        public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        /// <summary>
        /// Adds the controls to transformation map.
        /// </summary>
        /// <param name="layoutNode">The layout node.</param>
        /// <param name="controlNameMap">The control name map.</param>
        /// <param name="variableNameMap">The variable name map.</param>
        /// <param name="varAsControlNameMap">The variable as control name map.</param>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // Maps the slot's own variable, found by its Variable id, to the variable that
            // replaces it, both with the & prefix, mirroring the rebinding in ApplyTransformation.
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                var relateGridVar = GetRelatedGridField();
                var variableXpath = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (relateGridVar != null)
                {
                    // Dictionary.Add throws if the key is already present, so two nodes naming the
                    // same slot cannot both be added to one map.
                    variableNameMap.Add("&" + ((LayoutDefinitionVariableNode)variableXpath).GetVariableNameFromId("Variable"), "&" + relateGridVar.SelectionSummaryVariableName);
                }
                else
                {
                    // The empty variable mapping is added only under dynamic layout rendering, the
                    // only mode in which GetVariables creates that variable.
                    if (base.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                        variableNameMap.Add("&" + ((LayoutDefinitionVariableNode)variableXpath).GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
                }
            }
        }

        /// <summary>
        /// Gets the help page identifier.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public override int GetHelpPageId()
        {
            // A fixed value, the same for every instance.
            return 21513;
        }
    }
}
