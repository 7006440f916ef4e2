/*
 * Models one field of a selection summary, bound by name to a column of the enclosing grid.
 * GetValues offers the grid's attributes, variables and SDT fields as choices for GridFieldName,
 * and GetRelatedGridField resolves the chosen name back to a grid item. The caption, the web form
 * output and both layout transformation methods rely on that resolution. When no grid item matches
 * and the parent summary renders as a dynamic layout, GetVariables supplies an "EmptyVariable" and
 * the transformations point the layout slot at it instead. LayoutSlotName only matters in that
 * dynamic layout mode, which is also the only mode where IsVisibleProperty shows it.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Jalnora.Architecture.Common.Descriptors;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;


using Jalnora.SELDAZO.ObjectDesigner.Generator;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The VariableDef declares the "EmptyVariable" id, whose name template includes InternalName;
    /// GetVariables yields variables under this id and GetVariableNameFromId reads the name back.
    /// </summary>
    [NodeDefinition(
        "SelectionSummaryField", //name
        false, //persistent
        "LanviRa.Resources.Icons, Variable", //iconUrl
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        CaptionProperties = "GridFieldName")]
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.ConsiderVisible, "EmptyVariable_{InternalName}", true)]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
		#region BaseDesignerNode Members

		/// <summary>
		/// Three outcomes. An unbound node shows the not-set message plus the slot name. A bound
		/// node in dynamic layout mode with a slot gets, for grid item Price and slot Slot1,
		/// "SelectionSummary_Price (Slot1)". Any other bound node gets just
		/// "SelectionSummary_Price".
		/// </summary>
		public override string InternalCaption
		{
			get 
			{
                IGridItem gridItem = GetRelatedGridField();

                if (gridItem == null)
                    return LanviRa.Resources.Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
                else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(this.LayoutSlotName))
                    return "SelectionSummary_" + gridItem.InternalName + " (" + this.LayoutSlotName + ")";

                return "SelectionSummary_" + gridItem.InternalName;
			}
        }
		#endregion
		

		#region Properties

        [BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		public string GridFieldName
		{
			// The stored text may match an attribute's name or InternalName, a variable's
			// InternalName, or an SDT item's Field or InternalName; GetRelatedGridField tries them
			// in that order.
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { this.SetPropertyValue("GridFieldName", value); }
        }

        /// <summary>
        /// Holds the InternalName of the layout definition child this node fills. When it is empty,
        /// ApplyTransformation and AddControlsToTransformationMap do nothing.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        #endregion

        #region Get Values
        
        /// <summary>
        /// Only GridFieldName gets choices; any other property name yields an empty sequence. Each
        /// choice uses the same string for value and text.
        /// </summary>
        public IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(string propertyName)
        {
            if(propertyName == "GridFieldName")
            {
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();

                foreach (IGridItem gridItem in gridNode.GridItems)
                {
                    // Attributes are offered by attribute name, variables by InternalName and SDT
                    // items by Field, so each offered value is one that GetRelatedGridField can
                    // match. Grid items of any other kind are skipped.
                    if (gridItem is IGridAttributeNode)
                    {
                        string attributeName = ((IGridAttributeNode)gridItem).Attribute.GetName(this.FormDesignerPart.Model);
                        yield return new Jalnora.Common.Properties.ValuesItem(attributeName, attributeName);
                    }
                    else if (gridItem is IGridVariableNode)
                    {
                        yield return new Jalnora.Common.Properties.ValuesItem(gridItem.InternalName, gridItem.InternalName);
                    }
                    else if (gridItem is IGridSDTVariableNode)
                    {
                        string field = ((IGridSDTVariableNode)gridItem).Field;
                        yield return new Jalnora.Common.Properties.ValuesItem(field, field);
                    }
                }
            }
        }

        #endregion

        #region INodeIsVisibleProperty

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Every property except LayoutSlotName is always visible. LayoutSlotName is shown only
            // when the parent summary renders through a dynamic layout.
            if (propertyName == "LayoutSlotName")
            {
                SelectionSummaryNode selectionSummaryNode = GetParent<SelectionSummaryNode>();
                return selectionSummaryNode.GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
            }

            return true;
        }

        #endregion

        #region IVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            // The 'EmptyVariable' is only needed when the node is not bound to a grid field and
            // the summary is drawn in a dynamic layout, so that the empty slot still gets a variable
            if (IsRelatedToGridField())
                yield break;

            if (GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                yield break;

            // Find the layout variable definition related to this node, to see which kind of attribute it prefers
            LayoutNodes.LayoutDefinitionVariableNode varLayoutNode = (LayoutNodes.LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutNodes.LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(b => b.InternalName == LayoutSlotName);
            if (varLayoutNode == null)
                yield break;

            // The preferences are checked in order: description, then image, then domain. At most
            // one variable is yielded, and if none of the preferences is set, none is.
            if (varLayoutNode.PreferDescriptionAttribute)
            {
                Variable emptyVariable = new Variable(varPart);
                emptyVariable.Type = eDBType.VARCHAR;
                yield return new FormVariable(emptyVariable, "EmptyVariable");
            }
            else if (varLayoutNode.PreferImageAttribute)
            {
                Variable imageVariable = new Variable(varPart);
                imageVariable.Type = eDBType.BITMAP;
                yield return new FormVariable(imageVariable, "EmptyVariable");
            }
            else if (varLayoutNode.PreferAttributesBasedOnDomain != null)
            {
                Variable domVariable = new Variable(varPart);
                // Because of the as cast, DomainBasedOn ends up null when the referenced object is
                // not a Domain.
                domVariable.DomainBasedOn = varLayoutNode.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Domain;
                yield return new FormVariable(domVariable, "EmptyVariable");
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// The first match wins, in this order: variables, then SDT items, then attributes. A
        /// variable named Total therefore shadows an attribute also named Total. Returns null when
        /// nothing matches.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();

            foreach (IGridVariableNode variable in gridNode.GridVariables)
                if (variable.InternalName == this.GridFieldName)
                    return variable;

            foreach (IGridSDTVariableNode sdt in gridNode.GridSDTVariables)
            {
                // For SDT items the Field name is tried before the item's InternalName.
                if (sdt.Field == this.GridFieldName)
                    return sdt;
                else if (sdt.InternalName == this.GridFieldName)
                    return sdt;
            }

            foreach (IGridAttributeNode attribute in gridNode.GridAttributes)
            {
                if (attribute.InternalName == this.GridFieldName)
                    return attribute;

                // Attributes are compared by their model name as well as by InternalName, since
                // GetValues offers the model name.
                if (attribute.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
                    return attribute;
            }

            return null;
        }

        internal bool IsRelatedToGridField()
        {
            return (GetRelatedGridField() != null);
        }

        internal void AppendAbstractGridWebForm(StringBuilder sb, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            IGridItem gridItem = GetRelatedGridField();
            // An unbound node appends nothing to the web form.
            if (gridItem != null)
            {
                Dictionary<string, object> additionalProperties = gridItem.GetPropertiesForGridControl();
                // The responsive show-in flags become CSS classes joined by spaces. ColVisible
                // copies the item's own Visible flag into the grid control properties.
                additionalProperties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridItem.ShowInExtraSmall,
                    gridItem.ShowInSmall, gridItem.ShowInMedium, gridItem.ShowInLarge).ToArray());
                additionalProperties["ColVisible"] = gridItem.Visible;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, gridItem.Theme.ToString(), gridItem.Description, null, additionalProperties));
            }
        }

        #endregion

        #region INodeDesignerTransformation Members

        /// <summary>
        /// Rewrites every control that the slot's XPath expression finds. A bound control shows the
        /// grid item's selection summary variable with its description as the label. An unbound
        /// control shows this node's EmptyVariable with an empty label. Every rewritten control is
        /// made read-only.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutNodes.LayoutDefinitionVariableNode printBlockVariableNode = (LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            foreach (XmlNode outputControl in xml.SelectNodes(printBlockVariableNode.VariableXpathSearchExpression))
            {
                IGridItem gridItem = GetRelatedGridField();
                // The labelCaption attribute is created when it is missing, because the Attributes
                // indexer returns null for absent attributes and setting Value below would fail.
                if (outputControl.Attributes["labelCaption"] == null)
                {
                    XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                    outputControl.Attributes.Append(labelCaption);
                }

                if (gridItem != null)
                {
                    outputControl.Attributes["attribute"].Value = "&" + gridItem.SelectionSummaryVariableName;
                    outputControl.Attributes["labelCaption"].Value = gridItem.Description;
                }
                else
                {
                    // This name matches the variable that GetVariables yields under the same
                    // "EmptyVariable" id.
                    outputControl.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
                    outputControl.Attributes["labelCaption"].Value = string.Empty;
                }

                WebLayoutHelper.SetProperty(outputControl, "readonly", true.ToString());
            }
        }

        /// <summary>
        /// Maps the slot's "Variable" placeholder name to the variable that really feeds it, using
        /// the same choice as ApplyTransformation. Dictionary.Add throws on a duplicate key, so
        /// each slot placeholder can be mapped only once per map.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                IGridItem gridItem = GetRelatedGridField();

                //generate a variable map for the base nodes
                LayoutNodes.LayoutDefinitionVariableNode printBlockVariableNode = (LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (gridItem != null)
                {
                    variableNameMap.Add("&" + printBlockVariableNode.GetVariableNameFromId("Variable"), "&" + gridItem.SelectionSummaryVariableName);
                }
                else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    variableNameMap.Add("&" + printBlockVariableNode.GetVariableNameFromId("Variable"), "&" + GetVariableNameFromId("EmptyVariable"));
                }
            }
        }

        #endregion

        #region Help

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21513;
        }

        #endregion
    }
}
