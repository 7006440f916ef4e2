/*
 * A designer node that ties one selection summary entry to a field of its enclosing grid, found by
 * matching GridFieldName against the grid's variables, SDT variables and attributes. When the
 * parent SelectionSummaryNode renders as a dynamic layout, LayoutSlotName names a variable slot in
 * the layout definition. ApplyTransformation and AddControlsToTransformationMap point that slot at
 * the matched item's selection summary variable, or at a generated EmptyVariable when nothing
 * matches. GetVariables creates that EmptyVariable, typed after the slot's preferences, and
 * AppendAbstractGridWebForm appends a grid variable definition for a matched item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Variable = Artech.Genexus.Common.Variable;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// EmptyVariable is the placeholder that GetVariables yields and that ApplyTransformation and
    /// AddControlsToTransformationMap refer to through GetVariableNameFromId when no grid field
    /// matches.
    /// </summary>
    [VariableDef("EmptyVariable",VariableVisibilityType_Enum.ExclusiveLocalControls,"EmptyVariable_{InternalName}", true)]
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
        /// <summary>
        /// Holds one of the keys GetValues offers, and GetRelatedGridField resolves it to a grid
        /// item.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValuesResolver]
        public string GridFieldName
        {
            get { return GetPropertyValue<string>("GridFieldName"); }
            set { SetPropertyValue("GridFieldName", value); }
        }

        /// <summary>
        /// Empty by default, and then ApplyTransformation and AddControlsToTransformationMap do
        /// nothing; IsVisibleProperty shows it only for dynamic layout rendering.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        public override string InternalCaption
        {
            get
            {
                // Example: a matched field with internal name X, slot S and dynamic layout gives
                // "SelectionSummary_X (S)"; with no slot it gives "SelectionSummary_X".
                IGridItem field = GetRelatedGridField();
                if (field == null)
                {
                    return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
                }
                else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(LayoutSlotName))
                {
                    return "SelectionSummary_" + field.InternalName + " (" + LayoutSlotName + ")";
                }
                return "SelectionSummary_" + field.InternalName;
            }
        }
        /// <summary>
        /// Offers the attribute name for attributes, the internal name for variables and Field for
        /// SDT variables, which are keys GetRelatedGridField accepts; other grid item kinds and
        /// other property names yield nothing.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "GridFieldName")
            {
                foreach (IGridItem item in GetParent<BaseGridNode>().GridItems)
                {
                    if (item is IGridAttributeNode)
                    {
                        string value = (item as IGridAttributeNode).Attribute.GetName(this.FormDesignerPart.Model);
                        yield return new ValuesItem(value, value);
                    }
                    else if (item is IGridVariableNode)
                        yield return new ValuesItem(item.InternalName, item.InternalName); 
                    else if (item is IGridSDTVariableNode)
                        yield return new ValuesItem((item as IGridSDTVariableNode).Field, (item as IGridSDTVariableNode).Field);
                }
            }
            yield break;

        }
        /// <summary>
        /// Only LayoutSlotName depends on the parent's render mode; every other property stays
        /// visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
         
            if (propertyName == "LayoutSlotName")
            {
                return GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
            }
            return true;
        }
        /// <summary>
        /// A variable is produced only when no grid field matches and the parent renders as a
        /// dynamic layout, so the slot still has something to bind to.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (!IsRelatedToGridField() && GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                // Reads the layout definition object referenced by the parent, down to the UI
                // elements node of its FormDesigner part.
                LayoutDefinitionUIElementsNode layoutNode = GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>();
                // The slot is matched by internal name. A missing slot, or one that is not a
                // variable node, leaves varNode null and no variable is yielded.
                LayoutDefinitionVariableNode varNode = layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName)) as LayoutDefinitionVariableNode;
                if (varNode == null)
                    yield break;
                // Preferences are tested in order (description, then image, then domain), so only
                // the first that applies picks the type; if none applies, no variable is yielded.
                if (varNode.PreferDescriptionAttribute)
                {
                    Variable var = new Variable(varPart);
                    var.Type = eDBType.VARCHAR;
                    yield return new FormVariable(var, "EmptyVariable");
                }
                else if (varNode.PreferImageAttribute)
                {
                    Variable var = new Variable(varPart);
                    var.Type = eDBType.BITMAP;
                    yield return new FormVariable(var, "EmptyVariable");
                }
                else if (varNode.PreferAttributesBasedOnDomain != null)
                {
                    Variable var = new Variable(varPart);
                    // The variable takes its type from the preferred domain instead of a fixed
                    // database type.
                    var.DomainBasedOn = varNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Domain;
                    yield return new FormVariable(var, "EmptyVariable");
                }
            }
        }
        /// <summary>
        /// Search order is grid variables by internal name, then SDT variables by internal name or
        /// Field, then attributes by internal name or attribute name; the first hit wins, so a
        /// variable named like an attribute shadows it. Returns null when nothing matches.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            foreach (IGridVariableNode var in grid.GridVariables)
            {
                if (var.InternalName == GridFieldName)
                    return var;
            }
            foreach (IGridSDTVariableNode sdt in grid.GridSDTVariables)
            {
                if (sdt.InternalName == GridFieldName || sdt.Field == GridFieldName)
                    return sdt;
            }
            foreach (IGridAttributeNode att in grid.GridAttributes)
            {
                if (att.InternalName == GridFieldName || att.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName)
                    return att;
            }
            return null;
        }
        internal bool IsRelatedToGridField()
        {
            return GetRelatedGridField() != null;
        }
        /// <summary>
        /// Appends nothing when GridFieldName matches no grid item.
        /// </summary>
        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
           
            IGridItem item = GetRelatedGridField();
            Dictionary<string, object> properties = null;
            if (item != null)
            {
                properties = item.GetPropertiesForGridControl();
                // The responsive column classes built from the item's per-size visibility flags
                // are joined with single spaces into one class string.
                properties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, item.ShowInExtraSmall, item.ShowInSmall, item.ShowInMedium, item.ShowInLarge).ToArray());
                properties["ColVisible"] = item.Visible;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName,item.Theme.ToString(),item.Description, null, properties));                
            }
        }
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
            {
                return;
            }
            IGridItem item = GetRelatedGridField();
            LayoutDefinitionVariableNode varNode = layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName)) as LayoutDefinitionVariableNode;
            // The slot's XPath expression selects the controls in the form XML that this node
            // rewrites.
            XmlNodeList nodes = xml.SelectNodes(varNode.VariableXpathSearchExpression);
            foreach (XmlNode node in nodes)
            {
                // Creates labelCaption when absent so the caption assignments below always have an
                // attribute to set.
                if (node.Attributes["labelCaption"] == null)
                {
                    var att = xml.OwnerDocument.CreateAttribute("labelCaption");
                    node.Attributes.Append(att);
                }
                if (item != null)
                {
                    // Binds the control to the matched item's selection summary variable, with the
                    // "&" prefix used for variable references, and shows the item's description.
                    node.Attributes["attribute"].Value = "&" + item.SelectionSummaryVariableName;
                    node.Attributes["labelCaption"].Value = item.Description;

                }
                else
                {
                    // With no matching field the control is bound to the EmptyVariable from
                    // GetVariables and its caption is blanked.
                    node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
                    node.Attributes["labelCaption"].Value = String.Empty;
                }
                // Every rewritten control is marked read-only, whichever variable it shows.
                WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
            }
        }
        /// <summary>
        /// Leaves the HTML form unchanged; only the XML form is rewritten.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
        }  
        /// <summary>
        /// Maps the slot's own variable reference to the one ApplyTransformation bound, so later
        /// renaming stays consistent; Dictionary.Add throws ArgumentException if that key is
        /// already present.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                IGridItem item = GetRelatedGridField();
                if (item != null)
                {
                    LayoutDefinitionVariableNode varNode = layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName)) as
                        LayoutDefinitionVariableNode;
                    // Example: slot variable V and selection summary variable W add the entry "&V"
                    // to "&W".
                    variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + item.SelectionSummaryVariableName);
                }
                else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    // Without a matching field the slot is mapped to EmptyVariable only under
                    // dynamic layout rendering; otherwise nothing is added.
                    LayoutDefinitionVariableNode varNode = layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName)) as
                    LayoutDefinitionVariableNode;
                    variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
                }
            }
        }
        
        /// <summary>
        /// Returns a fixed help page id for this node kind.
        /// </summary>
        public override int GetHelpPageId() { return 21513; }
    }
}
