/*
 * A designer node that links one field of the enclosing grid to a selection-summary display. The
 * field appears either as a plain grid variable in the generated web form or inside a slot of a
 * dynamic layout. GridFieldName is picked from the values offered by GetValues, and
 * GetRelatedGridField resolves it back to a grid item. When the parent SelectionSummaryNode
 * renders with a dynamic layout, LayoutSlotName names a child of the layout's UI elements node.
 * The transformation methods then rewrite that slot's XML controls and variable names to point at
 * the field's summary variable. When no field matches, they point at the empty variable that
 * GetVariables declares instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Helpers;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using SELDAZOPackages.Editors.UI.Controls;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
	[VariableDef("EmptyVariable", VariableVisibilityType_Enum.Hidden, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		/// <summary>
		/// With no matching grid field the caption is a not-set message. The slot name is appended
		/// only in dynamic-layout mode with a non-empty slot, so field "Price" in slot "Slot1"
		/// gives "SelectionSummary_Price (Slot1)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				IGridItem field = GetRelatedGridField();
				if (field == null)
					return LanviRa.Resources.Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
				if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					if (!String.IsNullOrEmpty(this.LayoutSlotName))
						return "SelectionSummary_" + field.InternalName + " (" + this.LayoutSlotName + ")";
				}
				return "SelectionSummary_" + field.InternalName;

			}
		}

		[BaseDesignerNodeValuesResolver, NodePropertyDefinition]
		public string GridFieldName
		{
			get { return GetPropertyValue<string>("GridFieldName"); }
			set { SetPropertyValue("GridFieldName", value); }
		}

		/// <summary>
		/// Shown only in dynamic-layout mode, through IsVisibleProperty. The empty default makes
		/// ApplyTransformation and AddControlsToTransformationMap do nothing.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Attributes offer their model name, variables their internal name and SDT variables their
		/// Field, which are keys GetRelatedGridField also matches. Other grid item kinds and other
		/// property names yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "GridFieldName")
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				foreach (IGridItem item in grid.GridItems)
				{
					if (item is IGridAttributeNode)
					{
						string name = ((IGridAttributeNode)item).Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem(name, name);
					}
					else if (item is IGridVariableNode)
						yield return new ValuesItem(((IGridVariableNode)item).InternalName, ((IGridVariableNode)item).InternalName);
					else if (item is IGridSDTVariableNode)
						yield return new ValuesItem(((IGridSDTVariableNode)item).Field, ((IGridSDTVariableNode)item).Field);
				}
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "LayoutSlotName")
			{
				if (this.GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Declares the hidden empty variable only when no grid field matches and the parent uses a
		/// dynamic layout. Its type follows the slot's first set preference: description gives
		/// VARCHAR, image gives BITMAP, and a domain makes it domain-based. A missing slot or a
		/// slot with no preference declares nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			SelectionSummaryFieldNode node = this;
			if (!node.IsRelatedToGridField() && node.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				// Loads the layout object referenced by the parent and takes its designer root, so
				// the slot definition named by LayoutSlotName can be found among its UI elements.
				BaseDesignerNode layoutRoot = node.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(node.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
				LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutRoot.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
				if (variableNode == null)
					yield break;
				if (variableNode.PreferDescriptionAttribute)
				{
					Variable var = new Variable(varPart);
					var.Type = eDBType.VARCHAR;
					// The id "EmptyVariable" matches the VariableDef on the class and the
					// GetVariableNameFromId lookups in the transformation methods.
					yield return new FormVariable(var, "EmptyVariable");
				}
				else if (variableNode.PreferImageAttribute)
				{
					Variable var = new Variable(varPart);
					var.Type = eDBType.BITMAP;
					yield return new FormVariable(var, "EmptyVariable");
				}
				else if (variableNode.PreferAttributesBasedOnDomain != null)
				{
					Variable var = new Variable(varPart);
					var.DomainBasedOn = variableNode.PreferAttributesBasedOnDomain.GetTypedObject(node.FormDesignerPart.Model) as Domain;
					yield return new FormVariable(var, "EmptyVariable");
				}
			}
		}

		/// <summary>
		/// Searches grid variables by internal name, then SDT variables by internal name or Field,
		/// then attributes by internal name or model name. The first match wins, and null means the
		/// field is not set.
		/// </summary>
		internal IGridItem GetRelatedGridField()
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			foreach (IGridVariableNode item in grid.GridVariables)
			{
				if (item.InternalName == this.GridFieldName)
					return item;
			}
			foreach (IGridSDTVariableNode item in grid.GridSDTVariables)
			{
				if (item.InternalName == this.GridFieldName || item.Field == this.GridFieldName)
					return item;
			}
			foreach (IGridAttributeNode item in grid.GridAttributes)
			{
				if (item.InternalName == this.GridFieldName || item.Attribute.GetName(this.FormDesignerPart.Model) == this.GridFieldName)
					return item;
			}
			return null;
		}

		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		/// <summary>
		/// Appends one grid variable line for the related field and nothing when no field matches.
		/// Its column classes come from the field's per-size visibility flags, and ColVisible comes
		/// from its Visible flag.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem field = this.GetRelatedGridField();
			if (field != null)
			{
				Dictionary<string, object> dictionaryControlProperties = field.GetPropertiesForGridControl();
				#region GridPropertiesCode
				dictionaryControlProperties["ColumnClass"] = string.Join(" ",
								WebLayoutHelper.GetResponsiveColumnClasses(false, false,
								field.ShowInExtraSmall,
								field.ShowInSmall,
								field.ShowInMedium,
								field.ShowInLarge).
								ToArray());
				dictionaryControlProperties["ColVisible"] = field.Visible;
				#endregion GridPropertiesCode
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(field.SelectionSummaryVariableName, field.Theme.ToString(), field.Description, null, dictionaryControlProperties));
			}
		}

		/// <summary>
		/// Every control matched by the slot's XPath is bound to the field's summary variable with
		/// its description as label. Without a match it is bound to the empty variable with a blank
		/// label, and in both cases it is marked readonly.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				foreach (XmlNode controlXml in xml.SelectNodes(((LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).VariableXpathSearchExpression))
				{
					IGridItem item = GetRelatedGridField();
					// The attribute is created first because the labelCaption indexer below
					// returns null when the attribute is missing.
					if (controlXml.Attributes["labelCaption"] == null)
					{
						XmlAttribute labelCaptionXml = xml.OwnerDocument.CreateAttribute("labelCaption");
						controlXml.Attributes.Append(labelCaptionXml);
					}

					if (item != null)
					{
						// The "&" prefix is written on every variable reference here and in the
						// name map.
						controlXml.Attributes["attribute"].Value = "&" + item.SelectionSummaryVariableName;
						controlXml.Attributes["labelCaption"].Value = item.Description;
					}
					else
					{
						controlXml.Attributes["attribute"].Value = "&" + GetVariableNameFromId("EmptyVariable");
						controlXml.Attributes["labelCaption"].Value = string.Empty;
					}
					WebLayoutHelper.SetProperty(controlXml, "readonly", true.ToString());
				}
			}
		}

		/// <summary>
		/// Maps the slot's own variable to the field's summary variable. Without a match it maps to
		/// the empty variable, and only in dynamic-layout mode. Dictionary.Add throws if that slot
		/// variable name is already a key in the map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				IGridItem gridItem = this.GetRelatedGridField();
				LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (gridItem != null)
					variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), "&" + gridItem.SelectionSummaryVariableName);
				else
				{
					if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
						variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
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
