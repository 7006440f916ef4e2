/*
 * Describes one grid field in a selection summary, rendered either as a read-only grid column or
 * inside a dynamic layout slot. GridFieldName names an item of the parent grid, and
 * GetRelatedGridField resolves it against the grid's variables, SDT variables and attributes. Most
 * members branch on whether that lookup succeeds. When it fails in DynamicLayout mode,
 * GetVariables generates a private EmptyVariable typed from the slot's preferences, and
 * ApplyTransformation and AddControlsToTransformationMap wire the slot to it instead of to the
 * grid item's selection-summary variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using System.Xml;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The VariableDef declares the "EmptyVariable" id that GetVariables yields and that
    /// ApplyTransformation and AddControlsToTransformationMap resolve to a name through
    /// GetVariableNameFromId.
    /// </summary>
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.PrivateGenerated, "EmptyVariable_{InternalName}", true)]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
        /// <summary>
        /// Shown caption, e.g. field "Price" in slot "Slot1" under DynamicLayout gives
        /// "SelectionSummary_Price (Slot1)"; an unresolved field gives the not-set message plus the
        /// slot in parentheses.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                IGridItem gridField = GetRelatedGridField();

                if (gridField == null)
                    return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";

                // The slot suffix is only added in DynamicLayout mode and only when a slot is set;
                // other modes never show the slot.
                if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                    return !String.IsNullOrEmpty(LayoutSlotName) ? "SelectionSummary_" + gridField.InternalName + " (" + LayoutSlotName + ")" : "SelectionSummary_" + gridField.InternalName;
                return "SelectionSummary_" + gridField.InternalName;
            }
        }

        [BaseDesignerNodeValuesResolver]
        [NodePropertyDefinition]
        public string GridFieldName
        {
            get { return GetPropertyValue<string>("GridFieldName"); }
            set
            {
                // The stored text can be an item's internal name, an attribute name or an SDT
                // field, matching the three forms GetRelatedGridField compares against.
                SetPropertyValue("GridFieldName", value);
            }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Offers the parent grid's items as choices for GridFieldName; any other property name
        /// yields nothing.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "GridFieldName":
                {
                    foreach (IGridItem node in GetParent<BaseGridNode>().GridItems)
                    {
                        String attrToAdd = null;
                        // Attribute items are offered by attribute name, SDT items by Field and
                        // variable items by InternalName; items of any other kind are skipped.
                        if (node is IGridAttributeNode)
                            attrToAdd = ((IGridAttributeNode)node).Attribute.GetName(FormDesignerPart.Model);
                        else if (node is IGridVariableNode)
                            attrToAdd = node.InternalName;
                        else if (node is IGridSDTVariableNode)
                            attrToAdd = ((IGridSDTVariableNode)node).Field;
                        else
                            continue;

                        yield return new ValuesItem(attrToAdd, attrToAdd);
                    }
                    break;
                }
            }
            yield break;
        }

        /// <summary>
        /// Every property is visible except LayoutSlotName, which is shown only while the parent
        /// summary renders through a dynamic layout.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            bool isVisible = true;

            if (propertyName == "LayoutSlotName")
                isVisible = GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;

            return isVisible;
        }

        public System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            // The variable is only generated when the field is not related to a grid field.
            if (IsRelatedToGridField())
                yield break;

            // In any other render mode an unresolved field gets no variable at all.
            if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                // The cast and the lookup by LayoutSlotName assume the dynamic layout has a
                // variable node with that name; if none matches, no variable is generated.
                LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(x => x.InternalName == this.LayoutSlotName);
                if (node == null)
                    yield break;

                // Create new attribute just for this variable. Sharing this variable could lead to bugs.
                if (node.PreferDescriptionAttribute)
                {
                    // The slot preferences are checked in order description, image, domain; the
                    // first one set decides the type, and if none is set no variable is yielded.
                    Variable newVar = new Variable(varPart); newVar.Type = eDBType.VARCHAR;
                    yield return new FormVariable(newVar, "EmptyVariable");
                }
                else if (node.PreferImageAttribute)
                {
                    Variable newVar = new Variable(varPart); newVar.Type = eDBType.BITMAP;
                    yield return new FormVariable(newVar, "EmptyVariable");
                }
                else if (node.PreferAttributesBasedOnDomain != null)
                {
                    Variable newVar = new Variable(varPart);
                    // If the referenced object is not a Domain, the cast yields null and the
                    // variable is created without a domain.
                    newVar.DomainBasedOn = node.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
                    yield return new FormVariable(newVar, "EmptyVariable");
                }
            }
            yield break;
        }

        /// <summary>
        /// Searches grid variables first, then SDT variables, then attributes, returning the first
        /// match, so a variable whose name equals an attribute's name wins over the attribute.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            foreach (IGridVariableNode node in grid.GridVariables)
            {
                if (node.InternalName == this.GridFieldName)
                    return node;
            }
            foreach (IGridSDTVariableNode node in grid.GridSDTVariables)
            {
                if (node.InternalName == this.GridFieldName || node.Field == this.GridFieldName)
                    return node;
            }
            foreach (IGridAttributeNode node in grid.GridAttributes)
            {
                if (node.InternalName == this.GridFieldName || node.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
                    return node;
            }
            return null;
        }

        internal bool IsRelatedToGridField()
        {
            return GetRelatedGridField() != null;
        }

        /// <summary>
        /// Emits one grid column for the resolved field; an unresolved field writes nothing to the
        /// builder.
        /// </summary>
        internal void AppendAbstractGridWebForm(System.Text.StringBuilder sb, WebFormPart webFormPart)
        {
            IGridItem gridField = GetRelatedGridField();

            if (gridField == null)
                return;

            Dictionary<string, object> contentParameters = gridField.GetPropertiesForGridControl();
            // The column copies the item's own grid-control properties but is always forced
            // read-only and takes the item's responsive size flags and visibility.
            contentParameters["ColReadOnly"] = true;
            contentParameters["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridField.ShowInExtraSmall, gridField.ShowInSmall, gridField.ShowInMedium, gridField.ShowInLarge).ToArray());
            contentParameters["ColVisible"] = gridField.Visible;

            // The column is bound to the item's SelectionSummaryVariableName, not to the item
            // itself, with the item's theme and description.
            sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridField.SelectionSummaryVariableName, gridField.Theme.ToString(), gridField.Description, null, contentParameters));
        }

        /// <summary>
        /// Rewrites the layout XML for this node's slot; with no slot set, or no variable node of
        /// that name in the layout, the XML is left unchanged.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (String.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (layoutVariableNode == null)
                return;

            // Each node matched by the slot's XPath expression is redirected, so one slot can
            // update several XML nodes.
            foreach (System.Xml.XmlNode varNode in xml.SelectNodes(layoutVariableNode.VariableXpathSearchExpression))
            {
                IGridItem gridItem = GetRelatedGridField();

                // An indexer lookup on a missing attribute returns null, so labelCaption is
                // created first to make the assignment below possible.
                if (varNode.Attributes["labelCaption"] == null)
                {
                    System.Xml.XmlAttribute ph1 = xml.OwnerDocument.CreateAttribute("labelCaption");
                    varNode.Attributes.Append(ph1);
                }

                // A resolved field shows its selection-summary variable with the item's
                // description; otherwise the slot points at the generated EmptyVariable with a
                // blank caption.
                if (gridItem != null)
                {
                    varNode.Attributes["attribute"].Value = "&" + gridItem.SelectionSummaryVariableName;
                    varNode.Attributes["labelCaption"].Value = gridItem.Description;
                }
                else
                {
                    varNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
                    varNode.Attributes["labelCaption"].Value = string.Empty;
                }

                // Every matched node is marked read-only whichever branch ran.
                WebLayoutHelper.SetProperty(varNode, "readonly", true.ToString());
            }
        }

        /// <summary>
        /// Nothing in the HTML form depends on this node, so it is left untouched.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        /// <summary>
        /// Records in variableNameMap which variable replaces the slot's own "Variable"
        /// placeholder; nodes with no slot set add nothing.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<String, String> varAsControlNameMap)
        {
            //the current implementation only considers the variable name, not the description.
            if (!String.IsNullOrEmpty(LayoutSlotName))
            {
                IGridItem rgField = GetRelatedGridField();
                LayoutDefinitionVariableNode layNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

                // Dictionary.Add throws if the same placeholder name is already a key, so each
                // slot should be mapped by only one node.
                if (rgField != null)
                    variableNameMap.Add("&" + layNode.GetVariableNameFromId("Variable"), "&" + rgField.SelectionSummaryVariableName);
                else // This happens when a dynamic layout is being used.
                {
                    // An unresolved field outside DynamicLayout mode adds no entry, matching
                    // GetVariables, which generates no EmptyVariable in that case.
                    if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                        variableNameMap.Add("&" + layNode.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
                }
            }
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21513;
        }
    }
}
