/*
 * A designer node that binds one selection summary entry to a column of the enclosing grid, chosen
 * by name in GridFieldName. GetValues offers the grid's columns as choices, and
 * GetRelatedGridField resolves the stored name back to a grid item. When the parent
 * SelectionSummaryNode renders as a dynamic layout, LayoutSlotName picks a variable slot of that
 * layout. ApplyTransformation then rewrites the slot's XML to show the related item's selection
 * summary variable, and AddControlsToTransformationMap records the same renaming. When no column
 * matches, both fall back to the node's own "EmptyVariable", which GetVariables creates with a
 * type taken from the slot.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Xml;

using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Abstractions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extensibility;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Utils.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{   
	/// <summary>
	/// The VariableDef id "EmptyVariable" is the same id that GetVariables yields and that
	/// GetVariableNameFromId looks up in ApplyTransformation and AddControlsToTransformationMap.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), CaptionProperties = "GridFieldName", InternalNameVisible=false)]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.HTMLTable, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		public override string InternalCaption 
        {
            get
            {
				// The caption has three forms. With no related item it is the not-set message plus
				// the slot name in parentheses, which shows "()" when the slot is empty. With item
				// "Price" in dynamic layout and slot "Slot1" it is "SelectionSummary_Price
				// (Slot1)". In any other case it is just "SelectionSummary_Price".
				IGridItem relatedNode = this.GetRelatedGridField();
				if (relatedNode == null)
				{
					return Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
				}
				if (base.GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout || String.IsNullOrEmpty(this.LayoutSlotName))
				{
					return "SelectionSummary_" + relatedNode.InternalName;
				}
				return "SelectionSummary_" + relatedNode.InternalName + " (" + LayoutSlotName + ")";
            }
        }       
		
		/// <summary>
		/// The stored text may be a grid variable's internal name, an SDT field or an attribute
		/// name, which is what GetValues offers; GetRelatedGridField accepts each of these forms.
		/// </summary>
		[BaseDesignerNodeValuesResolver()]
        [NodePropertyDefinition()]		
        public string GridFieldName
        {
            get { return GetPropertyValue<string>("GridFieldName"); }
            set { SetPropertyValue("GridFieldName", value); }
        }

        /// <summary>
        /// Only meaningful in dynamic layout rendering; IsVisibleProperty hides it otherwise, and
        /// an empty value turns off both layout transformations.
        /// </summary>
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public string LayoutSlotName	
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
		}


        #region INodeGetValues Members

        /// <summary>
        /// Only "GridFieldName" gets values. Attribute columns are listed by attribute name,
        /// variables by InternalName and SDT variables by Field. Grid items of any other kind are
        /// skipped, and any other property name yields an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem item in this.GetParent<BaseGridNode>().GridItems)
				{
					if (item is IGridAttributeNode)
					{
						IGridAttributeNode gridAttributeNode = (IGridAttributeNode)item;
						string attName = gridAttributeNode.Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem(attName, attName);
					}
					else if (item is IGridVariableNode)
					{
						IGridVariableNode gridVariableNode = (IGridVariableNode)item;
						yield return new ValuesItem(gridVariableNode.InternalName, gridVariableNode.InternalName);
					}
					else if (item is IGridSDTVariableNode)
					{
						IGridSDTVariableNode gridSDTVariableNode = (IGridSDTVariableNode)item;
						yield return new ValuesItem(gridSDTVariableNode.Field, gridSDTVariableNode.Field);
					}
				}				
			}
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Only LayoutSlotName is ever hidden, and only when the parent summary does not render as
        /// a dynamic layout; every other property stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName" && this.GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                return false;
            }
            return true;
        }

        #endregion
		
		#region IVariablesGenerator Members

        /// <summary>
        /// Yields at most one variable, and only for a node with no related grid column whose
        /// parent renders as a dynamic layout. The slot's preferences are tested in order:
        /// description gives VARCHAR, then image gives BITMAP, then domain gives a domain-based
        /// variable. A missing slot, or a slot with none of these preferences, yields nothing.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.IsRelatedToGridField())
            {
                yield break;
            }
            if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                // Loads the parent's dynamic layout object and takes the child of its UI elements
                // node whose InternalName equals LayoutSlotName; a non-variable child becomes null
                // through the "as" cast.
                LayoutDefinitionVariableNode variableSkin = this.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
                if (variableSkin != null)
                {
                    if (variableSkin.PreferDescriptionAttribute)
                    {
                        Variable variable = new Variable(varPart);
                        variable.Type = eDBType.VARCHAR;
                        yield return new FormVariable(variable, "EmptyVariable");
                    }
                    else if (variableSkin.PreferImageAttribute)
                    {
                        Variable variable = new Variable(varPart);
                        variable.Type = eDBType.BITMAP;
                        yield return new FormVariable(variable, "EmptyVariable");
                    }
                    else if (variableSkin.PreferAttributesBasedOnDomain != null)
                    {
                        Variable variable = new Variable(varPart);
                        variable.DomainBasedOn = variableSkin.PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model) as Domain;
                        yield return new FormVariable(variable, "EmptyVariable");
                    }
                }
            }
        }

        #endregion

		/// <summary>
		/// Search order decides ties: grid variables first by InternalName, then SDT variables by
		/// InternalName or Field, then attributes by InternalName or attribute name. The first
		/// match wins, and null is returned when nothing matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			foreach (IGridVariableNode item in gridNode.GridVariables)
			{
				if (item.InternalName == this.GridFieldName)
				{
					return item;
				}
			}
			foreach (IGridSDTVariableNode item in gridNode.GridSDTVariables)
			{
				if (item.InternalName == this.GridFieldName || item.Field == this.GridFieldName)
				{
					return item;
				}
			}
			foreach (IGridAttributeNode item in gridNode.GridAttributes)
			{
				if (item.InternalName == this.GridFieldName || item.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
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

		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			// Appends exactly one line for the related column, or nothing when GridFieldName
			// resolves to no item.
			IGridItem item = this.GetRelatedGridField();
			if (item != null)
			{
				var extProperties = item.GetPropertiesForGridControl();
                // The column classes come from the item's per-screen-size show flags, joined with
                // single spaces.
                extProperties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, item.ShowInExtraSmall, item.ShowInSmall,  item.ShowInMedium, item.ShowInLarge).ToArray());
				extProperties["ColVisible"] = item.Visible;
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, item.Theme.ToString(), item.Description, null, extProperties));
            }
        }

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// For each node matched by the slot's XPath, points the node at a variable, sets its
			// caption and marks it read-only.
			if (!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem relatedNode = this.GetRelatedGridField();

				// The slot lookup matches by InternalName and casts with "as"; a slot name not
				// found in the layout, or found on a non-variable node, leaves slotNode null and
				// nothing is rewritten.
				LayoutDefinitionVariableNode slotNode = layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
				if (slotNode == null)
				{
					return;
				}

				var variableNodes = xml.SelectNodes(slotNode.VariableXpathSearchExpression);
				foreach (XmlNode item in variableNodes)
				{
					// The attribute indexer returns null for a missing attribute, so labelCaption
					// is created first; otherwise the Value writes below would have nothing to
					// write to.
					if (item.Attributes["labelCaption"] == null)
					{
						XmlAttribute attribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						item.Attributes.Append(attribute);
					}
					if (relatedNode != null)
					{
						item.Attributes["labelCaption"].Value = relatedNode.Description;

						// The "&" prefix matches the form of the keys and values that
						// AddControlsToTransformationMap writes.
						item.Attributes["attribute"].Value = "&" + relatedNode.SelectionSummaryVariableName;
					}
					else
					{
						// With no related column, the slot shows this node's own empty variable,
						// whose type GetVariables chose from the same slot, and the caption is
						// blanked.
						item.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
						item.Attributes["labelCaption"].Value = String.Empty;
					}

					// Every matched node ends up read-only, whether or not a column was found.
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(item, "readonly", true.ToString());
				}
            }
        }		

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Any call fails; this node offers no transformation for the HTML form.
            throw new NotSupportedException();
		}

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap, Dictionary<String, String> varAsControlNameMap)
        {
            // Maps the slot's "&"-prefixed "Variable" name to the variable that
            // ApplyTransformation writes into the slot. Dictionary.Add throws when the key already
            // exists, so only one node can map a given slot.
            if (!String.IsNullOrEmpty(this.LayoutSlotName))
            {
                IGridItem relatedNode = this.GetRelatedGridField();

                LayoutDefinitionVariableNode slotNode = layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
                if (slotNode == null)
                {
                    return;
                }

                if (relatedNode != null)
                {
                    variableNameMap.Add("&" + slotNode.GetVariableNameFromId("Variable"), "&" + relatedNode.SelectionSummaryVariableName);
                }
                else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                {
                    variableNameMap.Add("&" + slotNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
                }
            }
        }

		public override int GetHelpPageId()
		{
			// A fixed help page id, the same for every instance of this node.
			return 21513;
		}
	}
}
