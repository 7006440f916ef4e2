/*
 * Binds one slot of a selection summary to a column of the parent grid, with the column chosen by
 * GridFieldName. GetRelatedGridField matches that name against the grid's variables, then its SDT
 * variables, then its attributes, and the caption, generated variables, abstract grid markup and
 * layout rewrite all depend on its result. The match is recomputed on each call, not cached. When
 * the parent SelectionSummaryNode renders as a dynamic layout, LayoutSlotName picks a variable
 * slot in the layout definition. That slot's control is bound to the grid item's selection summary
 * variable or, when no grid field matches, to the private EmptyVariable that GetVariables types
 * from the slot's preferences.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Transformations;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.ActionGroups;
using Jalnora.SELDAZO.ObjectDesigner.K2BNavigator;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using System.Linq;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// VariableDef declares the private EmptyVariable, whose generated name is read back through
    /// GetVariableNameFromId in ApplyTransformation and AddControlsToTransformationMap.
    /// </summary>
    [NodeDefinition("SelectionSummaryField",
                    false,
                    "LanviRa.Resources.Icons, Variable",
                    typeof(LanviRa.Resources.Icons),
                    InternalNameVisible = false,
                    CaptionProperties = "GridFieldName")]
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.Private, "EmptyVariable_{InternalName}", true)]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
        /// <summary>
        /// For example, a grid field named CustomerName in slot Slot1 under a dynamic layout render
        /// gives "SelectionSummary_CustomerName (Slot1)". An unresolved field shows the resource
        /// message followed by the slot name in parentheses, even when that name is empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                IGridItem sourceField = GetRelatedGridField();
                if (sourceField == null)
                    return LanviRa.Resources.Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";

                // The slot suffix is added only for a dynamic layout render with a non-empty slot
                // name.
                if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout
                    && !string.IsNullOrEmpty(LayoutSlotName))
                {
                    return "SelectionSummary_" + sourceField.InternalName + " (" + LayoutSlotName + ")";
                }

                return "SelectionSummary_" + sourceField.InternalName;
            }
        }

        /// <summary>
        /// Choices come from GetValues, and GetRelatedGridField resolves the stored text against
        /// internal names, attribute names or SDT fields.
        /// </summary>
        [BaseDesignerNodeValuesResolver()]
        [NodePropertyDefinition()]
        public string GridFieldName
        {
            get
            {
                return GetPropertyValue<string>("GridFieldName");
            }
            set
            {
                SetPropertyValue("GridFieldName", value);
            }
        }

        /// <summary>
        /// Shown only for a dynamic layout render, as decided in IsVisibleProperty. An empty value
        /// makes ApplyTransformation and AddControlsToTransformationMap do nothing.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        [NodePropertyDefinition()]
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

        /// <summary>
        /// Lists only grid items that are attributes, variables or SDT variables, offering
        /// attributes by name, variables by internal name and SDT variables by Field. Other item
        /// kinds are skipped, and other property names yield nothing.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "GridFieldName":
                    foreach (var item in GetParent<BaseGridNode>().GridItems)
                    {
                        if (item is IGridAttributeNode)
                        {
                            string attribute = ((IGridAttributeNode)item).Attribute.GetName(this.FormDesignerPart.Model);
                            yield return new ValuesItem(attribute, attribute);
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
                    break;
            }
        }

        /// <summary>
        /// LayoutSlotName is the only property whose visibility is conditional; every other
        /// property stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LayoutSlotName":
                    return GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
            }
            return true;
        }

        /// <summary>
        /// Yields at most one variable, and only when no grid field matches and the parent renders
        /// a dynamic layout that has a layout object. The slot's first matching preference picks
        /// the type: a description gives VARCHAR, an image gives BITMAP, and a domain gives a
        /// domain-based variable. A missing slot, or one with no preference, yields nothing.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            SelectionSummaryNode parent = GetParent<SelectionSummaryNode>();
            if (!this.IsRelatedToGridField() && parent.DynamicLayout != null &&
                parent.GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                // Opens the layout object's designer root, takes its UI elements group and finds
                // the child named LayoutSlotName. The result is null when no such child exists.
                LayoutDefinitionVariableNode layoutNode = (LayoutDefinitionVariableNode)((BaseDesignerNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (layoutNode != null && layoutNode.PreferDescriptionAttribute)
                {
                    Variable v = new Variable(varPart);
                    v.Type = eDBType.VARCHAR;
                    yield return new FormVariable(v, "EmptyVariable");
                    yield break;
                }

                if (layoutNode != null && layoutNode.PreferImageAttribute)
                {
                    Variable v = new Variable(varPart);
                    v.Type = eDBType.BITMAP;
                    yield return new FormVariable(v, "EmptyVariable");
                    yield break;
                }

                if (layoutNode != null && layoutNode.PreferAttributesBasedOnDomain != null)
                {
                    Variable v = new Variable(varPart);
                    v.DomainBasedOn = layoutNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
                    yield return new FormVariable(v, "EmptyVariable");
                    yield break;
                }
            }
        }

        //Devuelve el GridAttribute o SDT o Variable que se corresponde con "Field"
        internal IGridItem GetRelatedGridField()
        {
            // The search order decides ties: a grid variable named like the field wins over an SDT
            // variable or attribute. SDT variables and attributes also match by field or attribute
            // name, so values offered by GetValues resolve. Returns null when nothing matches.
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            foreach (IGridVariableNode item in gridNode.GridVariables)
            {
                if (item.InternalName == GridFieldName)
                {
                    return item;
                }
            }
            foreach (IGridSDTVariableNode item in gridNode.GridSDTVariables)
            {
                if (item.InternalName == GridFieldName || item.Field == GridFieldName)
                {
                    return item;
                }
            }

            foreach (IGridAttributeNode item in gridNode.GridAttributes)
            {
                if (item.InternalName == GridFieldName || item.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the full search again on each call.
        /// </summary>
        internal bool IsRelatedToGridField()
        {
            return GetRelatedGridField() != null;
        }


        /// <summary>
        /// Appends nothing when no grid field matches. Otherwise it takes the item's grid control
        /// properties and overrides ColumnClass and ColVisible before writing one grid variable
        /// entry named after the selection summary variable.
        /// </summary>
        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            IGridItem gridItem = this.GetRelatedGridField();
            if (gridItem != null)
            {
                Dictionary<string, object> properties = gridItem.GetPropertiesForGridControl();

                // Responsive classes are computed for a non-editable, non-container column from
                // the item's per-size visibility flags and joined with single spaces.
                properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(
                false, //IsEditable,
                 false, //IsContainer,
                gridItem.ShowInExtraSmall, //IsVisibleInXs,
                gridItem.ShowInSmall, //IsVisibleInSm,
                gridItem.ShowInMedium, //IsVisibleInMd,
                gridItem.ShowInLarge //IsVisibleInLg
                ).ToArray());
                properties["ColVisible"] = gridItem.Visible;

                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(
                    gridItem.SelectionSummaryVariableName,
                    gridItem.Theme.ToString(),
                    gridItem.Description,
                    null,
                    properties));
            }
        }

        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// layoutNode is the group the content goes into, not the root, so the slot is looked up
        /// among its direct children. A missing slot leaves the XML unchanged.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Busco el grupo correspondiente
            // layoutNode no es la raíz, es el grupo en que se inserta
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (layoutVariable == null)
                    return;
                // The slot's XPath is evaluated against the passed XML, and every control it
                // matches is rewritten.
                System.Collections.IEnumerator controlsWithAttributes = xml.SelectNodes(layoutVariable.VariableXpathSearchExpression).GetEnumerator();
                while (controlsWithAttributes.MoveNext())
                {
                    XmlNode control = (XmlNode)controlsWithAttributes.Current;
                    // Resolved again for each control, though the result is the same each time.
                    IGridItem gridItem = this.GetRelatedGridField();
                    if (control.Attributes["labelCaption"] == null)
                    {
                        // The attribute is created when absent because both branches below assign
                        // to it by index.
                        XmlAttribute attr = xml.OwnerDocument.CreateAttribute("labelCaption");
                        control.Attributes.Append(attr);
                    }
                    if (gridItem == null)
                    {
                        //Si no hay un control asociado a esta variable, la pongo razon uno para que no se vea ningun dato y en layout no tengo ningun control.
                        control.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
                        // The empty caption keeps the placeholder control from showing a label.
                        control.Attributes["labelCaption"].Value = string.Empty;
                    }
                    else
                    {
                        control.Attributes["attribute"].Value = "&" + gridItem.SelectionSummaryVariableName;
                        control.Attributes["labelCaption"].Value = gridItem.Description;
                    }
                    //Si hay un control asociado a esta variable lo pongo solo lectura
                    WebLayoutHelper.SetProperty(control, "readonly", true.ToString());
                }
            }
        }

        /// <summary>
        /// Always throws, so callers must not take the HTML form path for this node.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only variableNameMap is filled; controlNameMap and varAsControlNameMap are left
        /// untouched. Dictionary.Add throws when the key exists, so each slot variable can be
        /// mapped only once per map.
        /// </summary>
        public  void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            //Create the map to replace the layout controls that match a grid variable with the name of a variable of grid definition
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                IGridItem gridItem = this.GetRelatedGridField();
                LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (layoutVariable == null)
                    return;
                // A matched grid field takes precedence over the empty placeholder, whatever the
                // render mode.
                if (gridItem != null)
                {
                    variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"), "&" + gridItem.SelectionSummaryVariableName);
                    return;
                }
                else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    variableNameMap.Add("&" + layoutVariable.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
                }
            }
        }

        /// <summary>
        /// Returns a fixed help page identifier.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21513;
        }


        #endregion
    }
}
