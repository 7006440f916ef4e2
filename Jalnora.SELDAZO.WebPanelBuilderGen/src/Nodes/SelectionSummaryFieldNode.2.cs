/*
 * Ties one selection-summary entry to a column of the enclosing grid and produces the read-only
 * markup that shows it. GridFieldName names the column, and GetRelatedGridField resolves that name
 * to a grid item. Every output path goes through that lookup. When a column resolves, its
 * SelectionSummaryVariableName is used. When none resolves and the parent SelectionSummaryNode
 * renders through a dynamic layout, the node's own EmptyVariable is used instead, typed from the
 * layout slot named by LayoutSlotName. GetVariables, ApplyTransformation and
 * AddControlsToTransformationMap each make that same choice, so their results agree for a given
 * node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;

using Artech.GXplorer.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares the EmptyVariable slot as invisible, with its name built from the node's
    /// InternalName. GetVariables supplies its type, and ApplyTransformation and
    /// AddControlsToTransformationMap read its name through GetVariableNameFromId("EmptyVariable").
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("EmptyVariable", VariableVisibilityType_Enum.Invisible, "EmptyVariable_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("SelectionSummaryField", false, "Variable", InternalNameVisible = false, CaptionProperties="GridFieldName")]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
        /// <summary>
        /// The caption takes one of three forms. With no resolved column it is a not-set message
        /// plus the slot. For example, column Price with slot Slot1 under a dynamic layout gives
        /// "SelectionSummary_Price (Slot1)", and otherwise just "SelectionSummary_Price".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                IGridItem gridField = GetRelatedGridField();
                if (gridField == null)
                    return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";

                // The slot name is appended only when the parent renders through a dynamic layout
                // and a slot is set. Otherwise the slot has no effect on output, so it is left out
                // of the caption.
                if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
                {
                    return "SelectionSummary_" + gridField.InternalName + " (" + LayoutSlotName + ")";
                }
                return "SelectionSummary_" + gridField.InternalName;
            }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValuesResolver]
        public string GridFieldName
        {
            get { return GetPropertyValue<string>("GridFieldName"); }
            set
            {
                SetPropertyValue("GridFieldName", value);
            }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        [DefaultValue("")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }

        /// <summary>
        /// Lists the choices for GridFieldName from the parent grid's items. Attributes are offered
        /// by attribute name, plain variables by InternalName and SDT variables by Field, all of
        /// which GetRelatedGridField accepts. Other item kinds, and any other property name, yield
        /// nothing.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "GridFieldName")
            {
                foreach (IGridItem gridItem in this.GetParent<BaseGridNode>().GridItems)
                {
                    if (gridItem is IGridAttributeNode)
                    {
                        string sName = (gridItem as IGridAttributeNode).Attribute.GetName(FormDesignerPart.Model);

                        yield return new ValuesItem(sName, sName);
                    }
                    else if (gridItem is IGridVariableNode)
                    {
                        yield return new ValuesItem(gridItem.InternalName, gridItem.InternalName);
                    }
                    else if (gridItem is IGridSDTVariableNode)
                    {
                        IGridSDTVariableNode gridSDTVariableNode = gridItem as IGridSDTVariableNode;
                        yield return new ValuesItem(gridSDTVariableNode.Field, gridSDTVariableNode.Field);
                    }
                }
            }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only LayoutSlotName is conditional: it shows only when the parent's render mode is
            // DynamicLayout, and every other property is visible.
            return (propertyName != "LayoutSlotName") || (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
        }

        /// <summary>
        /// Yields at most one variable, and only when no grid column resolves and the parent uses a
        /// dynamic layout. A resolved column already has its own summary variable, so the fallback
        /// is not needed then.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.IsRelatedToGridField())
                yield break;

            SelectionSummaryNode gridParent = this.GetParent<SelectionSummaryNode>();
            if (gridParent.GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                // Finds the layout slot by matching LayoutSlotName against the InternalName of the
                // UI elements in the layout object's designer part. A matching child must be a
                // LayoutDefinitionVariableNode for the cast to succeed.
                Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode var = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)gridParent.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement.GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

                if (var == null)
                    yield break;

                // The slot's preferences are checked in a fixed order: description gives VARCHAR,
                // then image gives BITMAP, then a domain gives a domain-based variable. If none is
                // set, no variable is produced.
                if (var.PreferDescriptionAttribute)
                {
                    Variable variable = new Variable(varPart);
                    variable.Type = eDBType.VARCHAR;
                    yield return new FormVariable(variable, "EmptyVariable");
                }
                else
                if (var.PreferImageAttribute)
                {
                    Variable variable = new Variable(varPart);
                    variable.Type = eDBType.BITMAP;
                    yield return new FormVariable(variable, "EmptyVariable");
                }
                else
                if (var.PreferAttributesBasedOnDomain != null)
                {
                    Variable variable = new Variable(varPart);
                    variable.DomainBasedOn = var.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Domain;
                    yield return new FormVariable(variable, "EmptyVariable");
                }
            }
        }

        /// <summary>
        /// Searches in a fixed order and returns the first match. Plain variables match by
        /// InternalName, SDT variables by InternalName or Field, and attributes by InternalName or
        /// attribute name. For example, GridFieldName "CustomerName" can match an attribute whose
        /// node has a different InternalName.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            foreach (IGridVariableNode gridVarNode in grid.GridVariables)
            {
                if (gridVarNode.InternalName == this.GridFieldName)
                    return gridVarNode;
            }

            foreach (IGridSDTVariableNode gridvar in grid.GridSDTVariables)
            {
                if (gridvar.InternalName == this.GridFieldName)
                    return gridvar;
                if (gridvar.Field == this.GridFieldName)
                    return gridvar;
            }

            foreach (IGridAttributeNode gridVarNode in grid.GridAttributes)
            {
                string sName = gridVarNode.Attribute.GetName(this.FormDesignerPart.Model);
                if ((gridVarNode.InternalName == this.GridFieldName) || (sName == this.GridFieldName))
                    return gridVarNode;
            }

            return null;
        }

        internal bool IsRelatedToGridField()
        {
            return (GetRelatedGridField() != null);
        }

        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            IGridItem gridField = GetRelatedGridField();

            // The body ends in a return, so the loop runs at most once and acts as a null check.
            while (gridField != null)
            {
                Dictionary<string, object> properties = gridField.GetPropertiesForGridControl();
                // The summary column is always read-only. Its responsive classes and its
                // visibility are copied from the source column's ShowIn* flags and Visible, so
                // both columns appear under the same screen sizes.
                properties["ColReadOnly"] = true;
                properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridField.ShowInExtraSmall, gridField.ShowInSmall, gridField.ShowInMedium, gridField.ShowInLarge).ToArray());
                
                properties["ColVisible"] = gridField.Visible;
                // The column is bound to the column's SelectionSummaryVariableName rather than the
                // original variable, and it keeps the original's theme and description.
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridField.SelectionSummaryVariableName, gridField.Theme.ToString(), gridField.Description, null, properties));
                return;
            }
        }

        /// <summary>
        /// Rewrites every XML node matched by the slot's XPath so that it points at the summary
        /// variable and is read-only. Without a slot name, nothing is changed.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName))
                return;

            LayoutDefinitionVariableNode var = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            IGridItem gridField = this.GetRelatedGridField();

            foreach (XmlNode varNode in xml.SelectNodes(var.VariableXpathSearchExpression))
            {
                // labelCaption is created first because both branches below index it, and indexing
                // an absent attribute would give null.
                if (varNode.Attributes["labelCaption"] == null)
                {
                    XmlAttribute labelAtt = xml.OwnerDocument.CreateAttribute("labelCaption");
                    varNode.Attributes.Append(labelAtt);
                }

                if (gridField == null)
                {
                    // With no resolved column, the node shows the EmptyVariable with a blank
                    // caption, matching the variable GetVariables yields in this case.
                    varNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
                    varNode.Attributes["labelCaption"].Value = string.Empty;
                }
                else
                {
                    varNode.Attributes["attribute"].Value = "&" + gridField.SelectionSummaryVariableName;
                    varNode.Attributes["labelCaption"].Value = gridField.Description;
                }

                // Read-only is set on every matched node, whichever variable it now shows.
                WebLayoutHelper.SetProperty(varNode,"readonly", true.ToString());
            }
        }

        /// <summary>
        /// This node only supports XML-based transformation through ApplyTransformation, so the
        /// HTML-form path always throws.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps the slot's generic "Variable" name to the variable this node shows, using the same
        /// choice as ApplyTransformation. Dictionary.Add throws on a duplicate key, so two nodes
        /// that add the same slot to one map will fail.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                IGridItem gridField = GetRelatedGridField();

                LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

                if (gridField != null)
                {
                    variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + gridField.SelectionSummaryVariableName);
                }
                else
                {
                    // With no resolved column, a mapping is added only under a dynamic layout, the
                    // one case in which the EmptyVariable exists.
                    if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                    {
                        variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
                    }
                }
            }
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21513;
        }
    }
}
