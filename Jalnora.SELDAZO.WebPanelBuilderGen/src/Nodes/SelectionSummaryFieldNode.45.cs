/*
 * A designer node that ties one entry of a selection summary to a field of the enclosing grid.
 * When the summary renders through a dynamic layout, the entry is also tied to a named slot of
 * that layout. GetRelatedGridField resolves GridFieldName against the grid's items, and nearly
 * every other member branches on whether it finds one. With a match, the entry shows the field's
 * selection summary variable. Without one, an empty variable is generated, typed from the slot's
 * preferences, and wired in instead. The layout methods find the slot by LayoutSlotName and use it
 * to rewrite the layout XML and the variable name map.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects.Images;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDefAttribute("EmptyVariable", VariableVisibilityType_Enum.NoVisible, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				IGridItem field = GetRelatedGridField();
				if (field != null)
				{
					// The slot name is appended only in dynamic layout mode with a non-empty slot,
					// e.g. field "CustomerName" with slot "Slot1" gives
					// "SelectionSummary_CustomerName (Slot1)".
					if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !String.IsNullOrEmpty(LayoutSlotName))
					{
						return "SelectionSummary_" + field.InternalName + " (" + LayoutSlotName + ")";
					}
					return "SelectionSummary_" + field.InternalName;
				}
				// When no field matches, the slot name is shown even if it is empty, which leaves
				// a trailing " ()".
				return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";
			}
		}

		[BaseDesignerNodeValuesResolver()]
		[NodePropertyDefinition()]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { this.SetPropertyValue("GridFieldName", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("")]
		[NodePropertyDefinition()]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		#region INodeGetValues Members

		/// <summary>
		/// Candidate values are the grid's items: attributes by model name, variables by internal
		/// name and SDT variables by Field. Other item kinds are skipped, and other property names
		/// yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				foreach (IGridItem field in GetParent<BaseGridNode>().GridItems)
				{
					string value;
					if (field is IGridAttributeNode)
					{
						value = ((IGridAttributeNode)field).Attribute.GetName(FormDesignerPart.Model);
						yield return new ValuesItem(value, value);
						continue;
					}
					if (field is IGridVariableNode)
					{
						yield return new ValuesItem(((IGridVariableNode)field).InternalName, ((IGridVariableNode)field).InternalName);
						continue;
					}
					if (field is IGridSDTVariableNode)
					{
						yield return new ValuesItem(((IGridSDTVariableNode)field).Field, ((IGridSDTVariableNode)field).Field);
						continue;
					}
				}
			}
		}

		#endregion

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only LayoutSlotName is ever hidden, and only when the parent summary does not render
			// through a dynamic layout.
			return !(propertyName == "LayoutSlotName") || (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout);
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// A variable is produced only when no grid field matches and the summary uses a dynamic
		/// layout. Its type follows the slot's preferences in order: description gives VARCHAR,
		/// otherwise image gives BITMAP, otherwise the preferred domain. It is emitted under the
		/// "EmptyVariable" id declared on the class. If the slot is missing or sets none of these
		/// preferences, nothing is yielded.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (IsRelatedToGridField())
			{
				yield break;
			}

			SelectionSummaryNode sumParent = GetParent<SelectionSummaryNode>();

			if (sumParent.GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				yield break;
			}

			// The slot is looked up among the UI elements of the layout object's form designer
			// part, matching internal name against LayoutSlotName. The cast expects the matching
			// child to be a LayoutDefinitionVariableNode.
			LayoutDefinitionVariableNode theLayoutNode = (LayoutDefinitionVariableNode)sumParent.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement
													.GetChildByType<LayoutDefinitionUIElementsNode>().Children
													.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (theLayoutNode != null)
			{
			if (theLayoutNode.PreferDescriptionAttribute)
			{
				Variable _var = new Variable(varPart);
				_var.Type = eDBType.VARCHAR;
				yield return new FormVariable(_var, "EmptyVariable");
				yield break;
			}
			else
			{
				if (theLayoutNode.PreferImageAttribute)
				{
					Variable _var = new Variable(varPart);
					_var.Type = eDBType.BITMAP;
					yield return new FormVariable(_var, "EmptyVariable");
					yield break;
				}
				else if (theLayoutNode.PreferAttributesBasedOnDomain != null)
				{
					Variable _var = new Variable(varPart);
					_var.DomainBasedOn = theLayoutNode.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Genexus.Common.Objects.Domain;
					yield return new FormVariable(_var, "EmptyVariable");
					yield break;
				}
			}
		}
		}

		#endregion

		/// <summary>
		/// Search order decides ties, so a variable with a given internal name wins over an SDT
		/// variable or attribute of the same name. Variables match only on InternalName. SDT
		/// variables also match on Field and attributes on their model name, the same forms
		/// GetValues offers.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode node = GetParent<BaseGridNode>();
			foreach (IGridVariableNode field in node.GridVariables)
			{
				if (field.InternalName == GridFieldName)
				{
					return field;
				}
			}

			foreach (IGridSDTVariableNode field in node.GridSDTVariables)
			{
				if (field.InternalName == GridFieldName || field.Field == GridFieldName)
				{
					return field;
				}
			}

			foreach (IGridAttributeNode field in node.GridAttributes)
			{
				if (field.InternalName == GridFieldName || field.Attribute.GetName(FormDesignerPart.Model) == GridFieldName)
				{
					return field;
				}
			}

			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return (GetRelatedGridField() != null);
		}

		/// <summary>
		/// Writes one grid column for the related field's selection summary variable, or nothing
		/// when no field matches. It starts from the field's own grid control properties and then
		/// overrides them.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem field = GetRelatedGridField();
			if (field != null)
			{
				Dictionary<string, object> properties = field.GetPropertiesForGridControl();

				// Responsive column classes are built from the field's per-size show flags and
				// joined with spaces.
				properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, field.ShowInExtraSmall, field.ShowInSmall, field.ShowInMedium, field.ShowInLarge).ToArray());
				properties["ColVisible"] = field.Visible;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(field.SelectionSummaryVariableName, field.Theme.ToString(), field.Description, null, properties));
			}
		}

		/// <summary>
		/// Rewrites every XML node matched by the slot's XPath expression so that it shows the
		/// summary value read-only. Returns with no change when the slot name is empty or no slot
		/// has that name.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (String.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode theLayoutNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (theLayoutNode == null)
			{
				return;
			}
			foreach (XmlNode node in xml.SelectNodes(theLayoutNode.VariableXpathSearchExpression))
			{
				IGridItem field = GetRelatedGridField();

				// The caption attribute is created when absent, because it is assigned
				// unconditionally further down.
				if (node.Attributes["labelCaption"] == null)
				{
					XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(labelCaption);
				}

				if (field != null)
				{
					node.Attributes["attribute"].Value = "&" + field.SelectionSummaryVariableName;
				}
				else
				{
					node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
				}
				// With no related field, the caption is cleared rather than left as it was.
				node.Attributes["labelCaption"].Value = (field == null) ? "" : field.Description;

				WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
			}
		}

		/// <summary>
		/// Leaves the HTML form unchanged; this node alters only the layout XML.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the slot's own "&amp;"-prefixed variable to the variable the summary shows: the
		/// field's summary variable, or the empty variable in dynamic layout mode. Nothing is added
		/// when the slot is empty or not found. Dictionary.Add throws if the key is already
		/// present.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode theLayoutNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (theLayoutNode == null)
				{
					return;
				}

				IGridItem field = GetRelatedGridField();
				if (field != null)
				{
					variableNameMap.Add("&" + theLayoutNode.GetVariableNameFromId("Variable"), "&" + field.SelectionSummaryVariableName);
				}
				else if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					variableNameMap.Add("&" + theLayoutNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
				}
			}
		}
		
		public override int GetHelpPageId()
		{
			return 21513;
		}
	}
}
