/*
 * Binds a selection summary slot to one field of the parent grid (an attribute, variable or SDT
 * variable) through the name held in GridFieldName. When the parent SelectionSummaryNode renders
 * through a dynamic layout, LayoutSlotName picks a LayoutDefinitionVariableNode among the layout's
 * UI elements. That slot's variable is then mapped to the grid field's selection summary variable.
 * If no grid field matches, the slot instead gets an internal "EmptyVariable" typed after the
 * slot's preferences. GetRelatedGridField is the shared lookup: the caption, variable generation,
 * abstract grid form output and XML transformation all call it and branch on whether it finds a
 * field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Variable=Jalnora.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares the "EmptyVariable" id, named from the pattern EmptyVariable_{InternalName};
    /// GetVariables yields a FormVariable under this id, and both transformation methods resolve
    /// its name with GetVariableNameFromId.
    /// </summary>
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.Internal, "EmptyVariable_{InternalName}", true)]
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
        #region Overriden methods

        public override System.String InternalCaption
        {
            get
            {
                // With grid field InternalName "Price", DynamicLayout render and slot "Slot1", the
                // caption is "SelectionSummary_Price (Slot1)"; with an empty slot or another
                // render mode it is "SelectionSummary_Price". An unmatched field shows the not-set
                // message plus the slot in parentheses, even when the slot is empty.
                IGridItem gridRelatedField = GetRelatedGridField();
                if (gridRelatedField == null)
                    return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";

                // The parent SelectionSummaryNode result is dereferenced directly, so this node
                // expects to sit under one.
                if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    if (!string.IsNullOrEmpty(LayoutSlotName))
                        return "SelectionSummary_" + gridRelatedField.InternalName + " (" + LayoutSlotName + ")";
                }

                return ("SelectionSummary_" + gridRelatedField.InternalName);
            }
        }
        #endregion

        #region Properties

        [NodePropertyDefinition()]
        [BaseDesignerNodeValuesResolver()]
        public string GridFieldName
        {
            get { return GetPropertyValue<string>("GridFieldName"); }
            set { SetPropertyValue("GridFieldName", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Only GridFieldName gets values; any other property name yields an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "GridFieldName")
            {
                // Each value offered here resolves in GetRelatedGridField, which matches SDT
                // variables by Field and attributes by their name. Grid items of any other kind
                // are skipped.
                foreach (var node in GetParent<BaseGridNode>().GridItems)
                {
                    if (node is IGridAttributeNode)
                    {
                        string fieldName = ((IGridAttributeNode)node).Attribute.GetName(FormDesignerPart.Model);
                        yield return new ValuesItem(fieldName, fieldName);
                    }
                    else if (node is IGridVariableNode)
                    {
                        yield return new ValuesItem(((IGridVariableNode)node).InternalName, ((IGridVariableNode)node).InternalName);
                    }
                    else if (node is IGridSDTVariableNode)
                    {
                        yield return new ValuesItem(((IGridSDTVariableNode)node).Field, ((IGridSDTVariableNode)node).Field);
                    }

                }
            }

        }

        /// <summary>
        /// LayoutSlotName is shown only in DynamicLayout mode, where it is used; every other
        /// property stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName")
                return GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;

            return true;
        }

        /// <summary>
        /// Yields at most one variable, and only when no grid field matches and the parent renders
        /// through a dynamic layout; that is the only case where the slot needs a stand-alone
        /// EmptyVariable.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (IsRelatedToGridField())
                yield break;

            if (GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                yield break;

            // Loads the dynamic layout's KB object and its form designer root so the slot can be
            // found among its UI elements.
            KBObject dynamicLayout = GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model);
            BaseDesignerNode rootElement = (BaseDesignerNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement;
            // Takes the first UI element whose InternalName equals LayoutSlotName; if there is
            // none, no variable is produced.
            var layoutNodeV = (LayoutDefinitionVariableNode)rootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (layoutNodeV == null)
                yield break;

            // Preferences are checked in order: description gives a VARCHAR, then image gives a
            // BITMAP, then a preferred domain. If none is set, nothing is yielded.
            if (layoutNodeV.PreferDescriptionAttribute)
            {
                var varDescription = new Variable(varPart);
                varDescription.Type = eDBType.VARCHAR;
                yield return new FormVariable(varDescription, "EmptyVariable");
            }
            else if (layoutNodeV.PreferImageAttribute)
            {
                var varImage = new Variable(varPart);
                varImage.Type = eDBType.BITMAP;
                yield return new FormVariable(varImage, "EmptyVariable");
            }
            else if (layoutNodeV.PreferAttributesBasedOnDomain != null)
            {
                var varAttribute = new Variable(varPart);
                // The "as" cast leaves DomainBasedOn null when the typed object is not a Domain.
                varAttribute.DomainBasedOn = layoutNodeV.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
                yield return new FormVariable(varAttribute, "EmptyVariable");
            }
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Searches variables by InternalName, then SDT variables by InternalName or Field, then
        /// attributes by InternalName or attribute name. The first match wins, so a variable named
        /// like an attribute takes precedence.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode mainGridNode = GetParent<BaseGridNode>();
            
            foreach (IGridVariableNode item in mainGridNode.GridVariables) {
                if (item.InternalName == GridFieldName)
                    return item;
            }
            
            foreach (IGridSDTVariableNode item2 in mainGridNode.GridSDTVariables) {
                if (item2.InternalName == GridFieldName || item2.Field == GridFieldName)
                    return item2;
            }
            
            foreach (IGridAttributeNode item3 in mainGridNode.GridAttributes) {
                if (item3.InternalName == GridFieldName || item3.Attribute.GetName(FormDesignerPart.Model) == GridFieldName)
                    return item3;
            }
            return null;
        }

        /// <summary>
        /// Re-runs the full lookup on each call, so callers that then call GetRelatedGridField
        /// search twice.
        /// </summary>
        internal bool IsRelatedToGridField()
        {
            return GetRelatedGridField() != null;
        }

        /// <summary>
        /// Writes one grid variable line for the field's selection summary variable, with the
        /// field's theme and description; it writes nothing when no grid field matches.
        /// </summary>
        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            if (!IsRelatedToGridField()) 
                return;

            IGridItem gridRelatedField = GetRelatedGridField();
                        
            Dictionary<string, object> gridProperties = new Dictionary<string, object>();
            if (gridRelatedField != null)
            {
                gridProperties = gridRelatedField.GetPropertiesForGridControl();
                
                // Column classes come from the field's per-size visibility flags and are joined
                // with spaces, so ["a","b"] becomes "a b". This replaces any ColumnClass already
                // returned by GetPropertiesForGridControl.
                string[] classes = WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridRelatedField.ShowInExtraSmall, gridRelatedField.ShowInSmall, gridRelatedField.ShowInMedium, gridRelatedField.ShowInLarge).ToArray();
                gridProperties["ColumnClass"] = string.Join(" ", classes);
                gridProperties["ColVisible"] = gridRelatedField.Visible;
            }

            sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridRelatedField.SelectionSummaryVariableName, gridRelatedField.Theme.ToString(), gridRelatedField.Description, null, gridProperties));
        }
        #endregion

        #region Transformation members

        /// <summary>
        /// For every XML node matched by the slot's XPath expression, points its "attribute" at
        /// either the summary variable or the empty variable, and makes it read-only. It does
        /// nothing when the slot is empty or not found.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            var layoutNodeV = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (layoutNodeV == null)
                return;
            foreach (XmlNode transformationNode in xml.SelectNodes(layoutNodeV.VariableXpathSearchExpression))
            {
                IGridItem gridRelatedField = GetRelatedGridField();
                // labelCaption is created when missing so the assignments below have a target.
                // "attribute" is not created, so matched nodes are expected to carry it already.
                if (transformationNode.Attributes["labelCaption"] == null)
                {
                    XmlAttribute lblNode = xml.OwnerDocument.CreateAttribute("labelCaption");
                    transformationNode.Attributes.Append(lblNode);
                }

                if (gridRelatedField != null)
                {
                    // The "&" prefix turns the name into a variable reference, for example "&" +
                    // "SelectionSummary_X" gives "&SelectionSummary_X".
                    transformationNode.Attributes["attribute"].Value = "&" + gridRelatedField.SelectionSummaryVariableName;
                    transformationNode.Attributes["labelCaption"].Value = gridRelatedField.Description;
                }
                else
                {
                    transformationNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
                    transformationNode.Attributes["labelCaption"].Value = string.Empty;
                }

                // true.ToString() stores the string "True".
                WebLayoutHelper.SetProperty(transformationNode, "readonly", true.ToString());
            }
        }

        /// <summary>
        /// This node has no HTML form transformation; callers always get NotSupportedException.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps the slot's "Variable" name to the summary variable or to the empty variable, with
        /// "&amp;" on both sides. Dictionary.Add throws if the key is already present, so each slot
        /// can be added only once per map.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                var layoutNodeV = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (layoutNodeV == null)
                    return;
                IGridItem gridRelatedField = GetRelatedGridField();
                if (gridRelatedField != null)
                {
                    variableNameMap.Add("&" + layoutNodeV.GetVariableNameFromId("Variable"), "&" + gridRelatedField.SelectionSummaryVariableName);                    
                }
                else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    variableNameMap.Add("&" + layoutNodeV.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21513;
        }
    }
}
