/*
 * Binds one entry of a selection summary to a field of the enclosing grid, named by GridFieldName.
 * GetRelatedGridField resolves that name against the grid's variables, SDT variables and
 * attributes, and most other members branch on whether it finds a match. When the enclosing
 * SelectionSummaryNode renders as a dynamic layout, LayoutSlotName picks a variable of the layout
 * definition. ApplyTransformation and AddControlsToTransformationMap point that slot at the bound
 * field's selection summary variable, or at the EmptyVariable that GetVariables produces when no
 * field matches. AppendAbstractGridWebForm instead emits a read-only grid column for the bound
 * field.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.Common.Properties;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// The "EmptyVariable" id declared here is the same id GetVariables tags its variable with and
    /// GetVariableNameFromId is asked for when no grid field is bound.
    /// </summary>
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.Internal, "EmptyVariable_{InternalName}", true)]
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
    {
		/// <summary>
		/// Picks one of three captions. Unbound gives the not-set message plus the slot name in
		/// parentheses, even when the slot is empty. Bound in dynamic layout mode with a slot
		/// gives, for example, "SelectionSummary_Price (Slot1)" for an item whose InternalName is
		/// Price. In any other case the slot suffix is dropped.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem relatedGridField = GetRelatedGridField();
				if (relatedGridField == null)
				{
					return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
				}
				else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !String.IsNullOrEmpty(LayoutSlotName))
				{
					return "SelectionSummary_" + relatedGridField.InternalName + " (" + LayoutSlotName + ")";
				}
				else
				{
					return "SelectionSummary_" + relatedGridField.InternalName;
				}
			}
		}
		/// <summary>
		/// The choices offered for this property come from GetValues, and each one is a name that
		/// GetRelatedGridField accepts.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeValuesResolver]
        public string GridFieldName
        {
            get { return GetPropertyValue<string>("GridFieldName"); }
            set { SetPropertyValue("GridFieldName", value); }
        }

        /// <summary>
        /// Only shown while the enclosing summary uses dynamic layout rendering, as decided in
        /// IsVisibleProperty.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
		[DefaultValue("")]
		public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Lists the grid items that can be bound: attributes under their attribute name, variables
        /// under their internal name and SDT variables under their Field. Grid items of any other
        /// kind are skipped, and other property names yield an empty list.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "GridFieldName")
            {
                BaseGridNode grid = GetParent<BaseGridNode>();
                foreach (IGridItem item in grid.GridItems)
                {
                    if (item is IGridAttributeNode)
                    {
                        string attributeName = ((IGridAttributeNode)item).Attribute.GetName(FormDesignerPart.Model);
                        yield return new ValuesItem(attributeName, attributeName);
                    }
                    else if (item is IGridVariableNode)
                    {
                        yield return new ValuesItem(item.InternalName, item.InternalName);
                    }
                    else if (item is IGridSDTVariableNode)
                    {
                        yield return new ValuesItem(((IGridSDTVariableNode)item).Field, ((IGridSDTVariableNode)item).Field);
                    }
                }
            }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName")
            {
                return GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
            }
            return true;
        }

        /// <summary>
        /// Declares the EmptyVariable only for an unbound entry in dynamic layout mode. The slot is
        /// looked up by InternalName in the dynamic layout object's layout definition. The first
        /// slot preference that holds decides the variable's type, checked in this order:
        /// description attribute, then image attribute, then domain. If none holds, no variable is
        /// produced.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (!IsRelatedToGridField() && GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                // A slot name with no matching layout variable produces no variable instead of
                // failing.
                if (layoutDefinitionVariable == null)
                    yield break;

                if (layoutDefinitionVariable.PreferDescriptionAttribute)
                {
                    Variable eVar;
                    eVar = new Variable(varPart);
                    eVar.Type = eDBType.CHARACTER;
                    yield return new FormVariable(eVar, "EmptyVariable");
                }
                else if (layoutDefinitionVariable.PreferImageAttribute)
                {
                    Variable eVar = new Variable(varPart);
                    eVar.Type = eDBType.VARCHAR;
                    yield return new FormVariable(eVar, "EmptyVariable");
                }
                else if (layoutDefinitionVariable.PreferAttributesBasedOnDomain != null)
                {
                    Variable eVar = new Variable(varPart);
                    eVar.DomainBasedOn = layoutDefinitionVariable.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;
                    yield return new FormVariable(eVar, "EmptyVariable");
                }
            }
        }

        /// <summary>
        /// Searches in a fixed order and returns the first match: variables by internal name, then
        /// SDT variables by internal name or Field, then attributes by internal name or attribute
        /// name. A variable whose internal name equals an attribute's name therefore wins over the
        /// attribute. Returns null when nothing matches.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();

            foreach (IGridVariableNode item in grid.GridVariables)
            {
                if (this.GridFieldName == item.InternalName)
                {
                    return item;
                }
            }

            foreach (IGridSDTVariableNode item in grid.GridSDTVariables)
            {
                if (this.GridFieldName == item.InternalName || this.GridFieldName == item.Field)
                {
                    return item;
                }
            }

            foreach (IGridAttributeNode item in grid.GridAttributes)
            {
                if (this.GridFieldName == item.InternalName || this.GridFieldName == item.Attribute.GetName(FormDesignerPart.Model))
                {
                    return item;
                }
            }

            return null;
        }

        internal bool IsRelatedToGridField()
        {
            return this.GetRelatedGridField() != null;
        }

        /// <summary>
        /// Appends nothing for an unbound entry. Otherwise it writes one column bound to the item's
        /// selection summary variable, reusing the item's own grid control properties.
        /// </summary>
        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            IGridItem item = GetRelatedGridField();

            if (item != null)
            {
                Dictionary<string, object> properties = item.GetPropertiesForGridControl();

                // These overrides are applied after the item's properties are read, so the summary
                // column is always read-only and follows the item's visibility and per-screen-size
                // flags.
                properties["ColReadOnly"] = true;
                properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, item.ShowInExtraSmall, item.ShowInSmall, item.ShowInMedium, item.ShowInLarge).ToArray());
                properties["ColVisible"] = item.Visible;

                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, item.Theme.ToString(), item.Description, null, properties));
            }
        }

        /// <summary>
        /// Runs only when a slot is set. Every element matched by the slot's XPath is rebound to
        /// the field's selection summary variable with the field description as caption. An unbound
        /// entry is bound to the EmptyVariable with an empty caption instead. Each element is then
        /// marked read-only.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

                foreach (XmlNode label in xml.SelectNodes(layoutDefinitionVariable.VariableXpathSearchExpression))
                {
                    IGridItem relatedGridField = this.GetRelatedGridField();

                    // The labelCaption attribute is created first when it is missing, because the
                    // indexer returns null for an absent attribute and the assignments below would
                    // then have no target.
                    if (label.Attributes["labelCaption"] == null)
                    {
                        XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                        label.Attributes.Append(labelCaption);
                    }

                    if (relatedGridField == null)
                    {
                        // The "&" prefix writes the value as a variable reference rather than a
                        // plain name.
                        label.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
                        label.Attributes["labelCaption"].Value = string.Empty;
                    }
                    else
                    {
                        label.Attributes["attribute"].Value = "&" + relatedGridField.SelectionSummaryVariableName;
                        label.Attributes["labelCaption"].Value = relatedGridField.Description;
                    }

                    WebLayoutHelper.SetProperty(label, "readonly", true.ToString());
                }
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        /// <summary>
        /// Maps the slot's layout variable, under the name it gets from the "Variable" id, to the
        /// bound field's selection summary variable. An unbound entry maps to the EmptyVariable
        /// only in dynamic layout mode, which matches the condition under which GetVariables
        /// declares it. Otherwise no entry is added. Dictionary.Add throws if the same key is
        /// already present in variableNameMap.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                IGridItem relatedGridField = this.GetRelatedGridField();

                LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

                if (relatedGridField != null)
                {
                    variableNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), "&" + relatedGridField.SelectionSummaryVariableName);
                }
                else
                {
                    if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                    {
                        variableNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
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
