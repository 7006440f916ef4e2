/*
 * Binds one selection-summary slot to a field of the enclosing grid. The field is found by name
 * among the grid's variables, SDT variables and attributes. GetValues offers the choices for
 * GridFieldName, and GetRelatedGridField resolves that name again each time it is needed. When no
 * field resolves and the parent summary renders as a dynamic layout, GetVariables declares a typed
 * "EmptyVariable" placeholder shaped by the chosen layout slot. ApplyTransformation and
 * AddControlsToTransformationMap then point the slot at either the field's selection-summary
 * variable or that placeholder. AppendAbstractGridWebForm writes a read-only grid column for the
 * field instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef registers the "EmptyVariable" id that GetVariables, ApplyTransformation and
	/// AddControlsToTransformationMap reach through GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName" )]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.None, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// Example: field "Price" with slot "Main" under a dynamic-layout parent gives
				// "SelectionSummary_Price (Main)"; with any other render mode it gives
				// "SelectionSummary_Price".
				IGridItem field = GetRelatedGridField();
				// An unresolved field always shows the slot name, even when the slot name is
				// empty.
				if (field == null)
					return Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
				if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(this.LayoutSlotName))
					return "SelectionSummary_" + field.InternalName + " (" + this.LayoutSlotName + ")";
				return "SelectionSummary_" + field.InternalName;
			}
		}

		/// <summary>
		/// Matched by GetRelatedGridField against variable internal names, SDT internal names or
		/// fields, and attribute internal names or model names; the offered values come from
		/// GetValues.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { this.SetPropertyValue("GridFieldName", value); }
		}
		
		/// <summary>
		/// Names a child of the dynamic layout's UI elements node; IsVisibleProperty hides it
		/// unless the parent renders as a dynamic layout.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver( "OnParentChange")]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}
		
	   
		/// <summary>
		/// Yields lazily and only for "GridFieldName"; any other property name yields nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				using (IEnumerator<IGridItem> fields = gridNode.GridItems.GetEnumerator())
				{
					while (fields.MoveNext())
					{
						IGridItem f = fields.Current;
						
						// Attributes are offered by their model name and SDT variables by Field
						// rather than InternalName; grid items of any other kind are skipped.
						if (f is IGridAttributeNode)
						{
							string internalName = ((IGridAttributeNode)f).Attribute.GetName(this.FormDesignerPart.Model);
							yield return new ValuesItem(internalName, internalName);
						}
						else if (f is IGridVariableNode)
							yield return new ValuesItem(((IGridVariableNode)f).InternalName, (string)((IGridVariableNode)f).InternalName);
						else if (f is IGridSDTVariableNode)
							yield return new ValuesItem(((IGridSDTVariableNode)f).Field, (string)((IGridSDTVariableNode)f).Field);
					}
				}
			}
		}
		
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The slot name only matters for dynamic-layout rendering, so it is hidden otherwise;
			// every other property stays visible.
			if ("LayoutSlotName" == propertyName)
				return this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			
			return true;
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Yields at most one variable, and only for an unresolved field under dynamic-layout
			// rendering, which is the case where the slot needs a placeholder.
			if (!this.IsRelatedToGridField() && this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				// Finds the layout slot whose InternalName equals LayoutSlotName in the dynamic
				// layout's UI elements; FirstOrDefault gives null when no slot matches, and then
				// no variable is yielded.
				LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)this.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
				if (varNode == null)
					yield break;
				// The slot's preferences are checked in this order: description gives VARCHAR,
				// image gives BITMAP, a domain gives a variable based on that domain. If none is
				// set, nothing is yielded.
				if(varNode.PreferDescriptionAttribute)
				{
					Jalnora.Genexus.Common.Variable selVar = new Jalnora.Genexus.Common.Variable(varPart);
					selVar.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
					yield return new FormVariable(selVar, "EmptyVariable");
				}
				else if (varNode.PreferImageAttribute)
				{
					Jalnora.Genexus.Common.Variable selVar = new Jalnora.Genexus.Common.Variable(varPart);
					selVar.Type = Jalnora.Genexus.Common.eDBType.BITMAP;
					yield return new FormVariable(selVar, "EmptyVariable");
				}
				else if (varNode.PreferAttributesBasedOnDomain != null)
				{
					Jalnora.Genexus.Common.Variable selVar = new Jalnora.Genexus.Common.Variable(varPart);
					// The as cast leaves DomainBasedOn null when the resolved object is not a
					// Domain.
					selVar.DomainBasedOn = ((Jalnora.SELDAZO.Common.Types.BasedOnReference)varNode.PreferAttributesBasedOnDomain).GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Domain;
					yield return new FormVariable(selVar, "EmptyVariable");
				}

			}
		}
		
		/// <summary>
		/// Searches variables first, then SDT variables, then attributes, and returns the first
		/// match. A variable therefore wins over an attribute with the same name. Returns null when
		/// nothing matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			using (IEnumerator<IGridVariableNode> varEnum = GetParent<BaseGridNode>().GridVariables.GetEnumerator())
			{
				while (varEnum.MoveNext())
				{
					IGridVariableNode var = varEnum.Current;
					if (var.InternalName == this.GridFieldName)
						return var;
				}
			}
			
			using (IEnumerator<IGridSDTVariableNode> varEnum2 = GetParent<BaseGridNode>().GridSDTVariables.GetEnumerator())
			{
				while (varEnum2.MoveNext())
				{
					IGridSDTVariableNode var = varEnum2.Current;
					if (var.InternalName == this.GridFieldName || var.Field == this.GridFieldName)
						return var;
				}
			}
			
			using (IEnumerator<IGridAttributeNode> attEnum = GetParent<BaseGridNode>().GridAttributes.GetEnumerator())
			{
				while (attEnum.MoveNext())
				{
					IGridAttributeNode att = attEnum.Current;
					if (att.InternalName == this.GridFieldName || att.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
						return att;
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
			IGridItem field = GetRelatedGridField();
			
			// Writes nothing when the field does not resolve.
			if (field != null) 
			{
				Dictionary<string,object> propsGridControl = field.GetPropertiesForGridControl();
				// The summary column is forced read-only, takes responsive classes from the
				// field's per-size flags, and copies the field's visibility.
				propsGridControl["ColReadOnly"] = true;
				propsGridControl["ColumnClass"] = string.Join(" ", Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false,
				                                                                                                   field.ShowInExtraSmall, field.ShowInSmall, field.ShowInMedium, field.ShowInLarge).ToArray());
				propsGridControl["ColVisible"] = field.Visible;
			
				sb.AppendLine(Common.Helpers.WebLayoutHelper.SimpleGridVariable(field.SelectionSummaryVariableName, field.Theme.ToString(), field.Description, null, propsGridControl));
			}
		}

		
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Runs only when a slot is named; the slot is looked up among layoutNode's children by
			// internal name.
			if ( this.LayoutSlotName != null && this.LayoutSlotName != string.Empty)
			{
			    LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode) layoutNode.Children.FirstOrDefault( (BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
				// Each XML node matched by the slot's XPath expression is rewritten in place.
				XmlNodeList xmlNodes = xml.SelectNodes(varNode.VariableXpathSearchExpression);
				
				foreach (XmlNode xmlChildNode in xmlNodes)
				{
					XmlAttribute attrCaption = xmlChildNode.Attributes["labelCaption"];
					if ( attrCaption == null)
					{
					    // The attribute is created by the owner document so it can be appended to
					    // a node of that document.
					    attrCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
						xmlChildNode.Attributes.Append(attrCaption);
					}
					
					if (this.GetRelatedGridField() == null)
					{
						// An unresolved field gets an empty caption and is bound to this node's
						// placeholder variable, the one GetVariables declares.
						attrCaption.Value = string.Empty;
						xmlChildNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
					}
					else
					{
						IGridItem field = this.GetRelatedGridField();
						attrCaption.Value = field.Description;
						xmlChildNode.Attributes["attribute"].Value = "&" + field.SelectionSummaryVariableName;
					}
					
					// Every rewritten node is marked read-only, whichever variable it is bound to.
					Common.Helpers.WebLayoutHelper.SetProperty(xmlChildNode, "readonly", true.ToString());
				}
				
			}

		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Always throws, so callers must not route this node through the HTML form
			// transformation.
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// With no slot name, no mapping is added.
			if ( !String.IsNullOrEmpty(LayoutSlotName) )
			{
				IGridItem field = GetRelatedGridField();
				LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode) layoutNode.Children.FirstOrDefault( (BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
				if (field != null)
				{
					// Maps the slot's own "Variable" name to the field's selection-summary
					// variable; Dictionary.Add throws ArgumentException if that key is already
					// mapped.
					variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + field.SelectionSummaryVariableName);
				}
				else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}		
	}
}
