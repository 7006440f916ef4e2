/*
 * A designer node that binds one entry of a selection summary to a field of the enclosing grid,
 * matched through the GridFieldName string. GetRelatedGridField resolves that string against the
 * parent grid's variables, SDT variables and attributes, and most other members branch on whether
 * it finds a match. When there is a match, the node writes a grid variable cell into the abstract
 * web form and points its layout slot at the field's selection summary variable. When there is no
 * match and the parent summary renders as a dynamic layout, the node generates an "EmptyVariable"
 * typed from the slot's preferences and points the slot at that instead. LayoutSlotName picks a
 * child of the dynamic layout's UI elements node by internal name, and that choice drives both the
 * transformation map and the HTML rewrite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The "EmptyVariable" id declared on the next line is the same string that GetVariables yields
	/// and that GetVariableNameFromId looks up, so all three must stay in step.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.Hidden, "EmptyVariable_{InternalName}", true)]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// Holds one of the captions offered by GetValues, and GetRelatedGridField matches it back
		/// against the grid's items.
		/// </summary>
		[BaseDesignerNodeValuesResolver()]
		[NodePropertyDefinition()]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

        /// <summary>
        /// Names a child of the dynamic layout's UI elements node; IsVisibleProperty shows it only
        /// when the parent renders as DynamicLayout.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// For example, if GridFieldName matches a grid variable named "Price" under DynamicLayout
        /// with slot "Slot1", the caption is "SelectionSummary_Price (Slot1)". With no match, the
        /// caption is the not-set message plus the slot in parentheses, even when the slot is
        /// empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {

                // GetRelatedGridField rescans the grid on every call, so this getter scans it up
                // to three times.
                if (GetRelatedGridField() == null)
                {
                    return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
                }
                else 
                {

                    if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !String.IsNullOrEmpty(LayoutSlotName))
                    {
                        return "SelectionSummary_"+ GetRelatedGridField().InternalName + " (" + LayoutSlotName + ")";
                    }
                    else
                    {
                        return "SelectionSummary_" + GetRelatedGridField().InternalName;
                    }
                }
            }
        }

        /// <summary>
        /// Offers the grid's items in grid order: attributes by their model name, variables by
        /// internal name and SDT variables by Field. Other kinds of grid item, and any other
        /// property name, yield nothing.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
                if (propertyName == "GridFieldName")
                {
                    BaseGridNode parentGridNode = GetParent<BaseGridNode>();
                    foreach (IGridItem item in parentGridNode.GridItems)
                    {
                        if (item is IGridAttributeNode)
                        {
                            string caption = ((IGridAttributeNode)item).Attribute.GetName(this.FormDesignerPart.Model);
                            yield return new ValuesItem(caption, caption);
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
                }            
        }

        #region Visible Resolvers
        /// <summary>
        /// Every property stays visible except LayoutSlotName, which is hidden unless the parent
        /// renders as DynamicLayout.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return !(propertyName == "LayoutSlotName" && GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
        }
        #endregion

        /// <summary>
        /// Yields a variable only when the field is unmatched and the summary uses a dynamic
        /// layout. The slot's preferences are tested in order: description gives VARCHAR, then
        /// image gives BITMAP, then a preferred domain gives a domain-based variable. The first
        /// that applies wins, and if none applies nothing is yielded.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            
            if (!IsRelatedToGridField() && GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                // Walks from the parent's DynamicLayout object to its form designer root and takes
                // the first UI element child whose InternalName equals LayoutSlotName.
                LayoutDefinitionVariableNode layoutPart = (LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (layoutPart.PreferDescriptionAttribute)
                {
                    Variable var = new Variable(varPart);
                    var.Type = eDBType.VARCHAR;
                    yield return new FormVariable(var, "EmptyVariable");
                }
                else if (layoutPart.PreferImageAttribute)
                {
                    Variable var = new Variable(varPart);
                    var.Type = eDBType.BITMAP;
                    yield return new FormVariable(var, "EmptyVariable");
                }
                else if (layoutPart.PreferAttributesBasedOnDomain != null)
                {
                    Variable var = new Variable(varPart);
                    // The domain reference is resolved against the current model, and the "as"
                    // cast leaves DomainBasedOn null if the object is not a Domain.
                    var.DomainBasedOn = layoutPart.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
                    yield return new FormVariable(var, "EmptyVariable");
                }
            }
            yield break;
        }

        /// <summary>
        /// Searches grid variables by InternalName, then SDT variables by InternalName or Field,
        /// then attributes by InternalName or model name. The first hit wins, so a variable shadows
        /// an attribute with the same name; the method returns null when nothing matches.
        /// </summary>
        internal IGridItem GetRelatedGridField()
        {
            BaseGridNode parentGridNode = GetParent<BaseGridNode>();
            foreach (IGridVariableNode d in parentGridNode.GridVariables)
            {
                if (d.InternalName == GridFieldName)
                    return d;
            }
            foreach (IGridSDTVariableNode g in parentGridNode.GridSDTVariables)
            {
                if (g.InternalName == GridFieldName || g.Field == GridFieldName)
                    return g;
            }
            foreach (IGridAttributeNode a in parentGridNode.GridAttributes)
            {
                if (a.InternalName == GridFieldName || a.Attribute.GetName(FormDesignerPart.Model) == GridFieldName)
                    return a;
            }
            return null;
        }
        internal bool IsRelatedToGridField()
        {
            return GetRelatedGridField() != null;
        }
        /// <summary>
        /// Appends nothing for an unmatched field. Otherwise it starts from the item's grid control
        /// properties, overrides ColumnClass with the responsive classes built from the show flags
        /// and joined by spaces, and overrides ColVisible with Visible. It then writes one cell
        /// named by the field's selection summary variable.
        /// </summary>
        internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            IGridItem style = GetRelatedGridField();
            if (style != null)
            {
                Dictionary<string, object> dictionary = style.GetPropertiesForGridControl();
                dictionary["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, style.ShowInExtraSmall, style.ShowInSmall, style.ShowInMedium, style.ShowInLarge).ToArray());
                dictionary["ColVisible"] = style.Visible;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(style.SelectionSummaryVariableName, style.Theme.ToString(), style.Description, null, dictionary));
            }

        }

        /// <summary>
        /// Rewrites every node matched by the slot's XPath expression so that it shows the related
        /// field's summary variable and description, or the EmptyVariable with an empty caption.
        /// Either way the node is marked readonly.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // This lookup runs before the empty-slot check below; with an empty slot name, its
            // result is never used.
            LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                IEnumerator HtlmFormNodes = xml.SelectNodes(variableNode.VariableXpathSearchExpression).GetEnumerator();
                
                #region HtlmFormNodes
                while (HtlmFormNodes.MoveNext())
                {
                    XmlNode HtmlFormNode = (XmlNode)HtlmFormNodes.Current;

                    IGridItem relatedGridField = GetRelatedGridField();                    

                    // Creating the attribute first lets the assignments below index it by name.
                    if (HtmlFormNode.Attributes["labelCaption"] == null)
                    {
                        XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                        HtmlFormNode.Attributes.Append(labelCaption);
                    }

                    if (relatedGridField != null)
                    {
                        // Uses the same "&" prefix as the variable names mapped in
                        // AddControlsToTransformationMap.
                        HtmlFormNode.Attributes["attribute"].Value = "&" + relatedGridField.SelectionSummaryVariableName;
                        HtmlFormNode.Attributes["labelCaption"].Value = relatedGridField.Description;
                    }
                    else
                    {
                        HtmlFormNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
                        HtmlFormNode.Attributes["labelCaption"].Value = string.Empty;
                    }

                    // The value is the string "True", because that is what bool.ToString produces.
                    WebLayoutHelper.SetProperty(HtmlFormNode, "readonly", true.ToString());

                }
                #endregion

            }
        }

        /// <summary>
        /// Left empty; this node changes only its slot's nodes, in ApplyTransformation.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        
        /// <summary>
        /// Adds at most one variableNameMap entry, from the slot's "Variable" to either the summary
        /// variable or the EmptyVariable; the other two maps are left unchanged. Unlike
        /// ApplyTransformation, an unmatched field outside DynamicLayout adds nothing.
        /// Dictionary.Add throws if the same slot variable is already a key.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
                                                   Dictionary<string, string> controlNameMap,
                                                   Dictionary<string, string> variableNameMap,
                                                   Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                IGridItem relatedGridField = GetRelatedGridField();
                LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n=>n.InternalName == LayoutSlotName);

                if (relatedGridField != null)
                {
                    variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), "&" + relatedGridField.SelectionSummaryVariableName);                    
                }
                else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));                    
                }
            }
        }


        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21513;
        }

    }

}
