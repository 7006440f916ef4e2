/*
 * Links one field of a selection summary to a column of the grid that contains it, and supplies
 * what that field needs in generated web forms. GetRelatedGridField resolves the GridFieldName
 * property against the grid's variables, SDT variables and attributes, and almost every other
 * member calls it. When a column is found, its selection summary variable is shown. When none is
 * found and the parent renders as a dynamic layout, the hidden "EmptyVariable" declared on the
 * class is used instead, and GetVariables picks its type from the layout slot's preferences. The
 * layout transformations act only when LayoutSlotName is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutDefinition;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The "EmptyVariable" id declared here is the one GetVariableNameFromId and the FormVariable
	/// entries below refer to, and the name pattern embeds the node's InternalName.
	/// </summary>
	[NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = false,
	CaptionProperties = "GridFieldName")]
[VariableDef("EmptyVariable", VariableVisibilityType_Enum.HiddenField, "EmptyVariable_{InternalName}", true)]
	public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
                // If no column is resolved, the caption reports that the field is not set and adds
                // the slot name, even when the slot name is empty.
                IGridItem gridField = GetRelatedGridField();

				if (gridField == null)
					return LanviRa.Resources.Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";

                // The slot name is appended only in dynamic layout mode with a slot chosen. For
                // example, column "Total" in slot "Slot1" gives "SelectionSummary_Total (Slot1)".
                if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout
                    && !string.IsNullOrEmpty(LayoutSlotName))
                {
					return "SelectionSummary_" + gridField.InternalName + " (" + LayoutSlotName + ")";
                }
				return "SelectionSummary_" + gridField.InternalName;

			}
		}

		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		public string GridFieldName
		{
			get
			{
				return GetPropertyValue<string>("GridFieldName");
			}
			set
			{
				this.SetPropertyValue("GridFieldName", value);
			}
		}

		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LayoutSlotName
		{
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				this.SetPropertyValue("LayoutSlotName", value);
			}
		}

		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "GridFieldName":

					// Each choice is offered in the form GetRelatedGridField matches on: the
					// attribute name taken from the model, the variable's InternalName, or the SDT
					// Field. Grid items of any other kind are skipped, and any other property name
					// yields no values.
					foreach (IGridItem item in this.GetParent<BaseGridNode>().GridItems)
					{
						if (item is IGridAttributeNode)
						{
							string name = ((IGridAttributeNode)item).Attribute.GetName(this.FormDesignerPart.Model);

							yield return new ValuesItem(name, name);
						}
						else if (item is IGridVariableNode)
							yield return new ValuesItem(item.InternalName, item.InternalName);
						else if (item is IGridSDTVariableNode)
						{
							yield return new ValuesItem(((IGridSDTVariableNode)item).Field, ((IGridSDTVariableNode)item).Field);
						}
					}

					yield break;
			}

			yield break;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LayoutSlotName":
					// The slot only matters when the parent renders through a dynamic layout, so
					// it is hidden in every other mode. All other properties stay visible.
					return this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
			}

			return true;
		}

		/// <summary>
		/// Devuelve el campo grilla que relaciona el summary
		/// </summary>
		/// <returns>null si no lo encuentra</returns>
		internal IGridItem GetRelatedGridField()
		{
			// Search order is variables, then SDT variables, then attributes, and the first match
			// wins. If a variable and an attribute are both named "Amount", "Amount" resolves to
			// the variable.
			BaseGridNode baseGrid = this.GetParent<BaseGridNode>();
			foreach (IGridVariableNode gridvar in baseGrid.GridVariables)
			{
				if (gridvar.InternalName == this.GridFieldName)
					return gridvar;
			}

			// SDT items match on either Field or InternalName.
			foreach (IGridSDTVariableNode gridsdt in baseGrid.GridSDTVariables)
			{
				//Pueden existir más de una fila (gridsdt.Field)
				if (gridsdt.Field == this.GridFieldName)
					return gridsdt;

				//Usado para escanear campos
				if (gridsdt.InternalName == this.GridFieldName)
					return gridsdt;
			}

			// Attributes match on their model name first, then on InternalName.
			foreach (IGridAttributeNode gridattr in baseGrid.GridAttributes)
			{
				string name = gridattr.Attribute.GetName(this.FormDesignerPart.Model);

				if (name == this.GridFieldName)
					return gridattr;

				//Usado para escanear campos
				if (gridattr.InternalName == this.GridFieldName)
					return gridattr;

			}


			// Callers read null as "no related column" and fall back to the empty variable or
			// produce nothing.
			return null;

		}

		/// <summary>
		/// Indica si un summary está relacionado con un campo de grilla
		/// </summary>
		internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}


		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
            IGridItem gridField = GetRelatedGridField();
            if (gridField != null)
            {
                // The column's own grid-control properties are taken, and the visibility-related
                // entries are then overwritten so the summary follows the column.
                Dictionary<string, object> _props = gridField.GetPropertiesForGridControl();
                // The two leading false flags are passed before the column's four screen-size
                // flags, and the resulting classes are joined with spaces.
                _props["ColumnClass"] = string.Join(" ",
                    WebLayoutHelper.GetResponsiveColumnClasses(
                        false, false,
                        gridField.ShowInExtraSmall,
                        gridField.ShowInSmall,
                        gridField.ShowInMedium,
                        gridField.ShowInLarge).ToArray());
                _props["ColVisible"] = gridField.Visible;

                // One grid variable line is emitted for the summary, using the column's theme and
                // description.
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(
                    gridField.SelectionSummaryVariableName,
                    gridField.Theme.ToString(),
                    gridField.Description,
                    null, _props));
            }

		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				// The slot is expected to name a variable child of the layout's UI elements node,
				// since the result is cast and used without a check.
				LayoutDefinitionVariableNode vrbNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				foreach (XmlNode node in xml.SelectNodes(vrbNode.VariableXpathSearchExpression))
				{
					IGridItem gridField = GetRelatedGridField();

					// labelCaption is created when missing so that both branches below can assign
					// it by index.
					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute attr;

						attr = (XmlAttribute)xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(attr);
					}

					if (gridField != null)
					{
						// The & prefix gives the same variable-reference form that
						// AddControlsToTransformationMap puts into the name map.
						node.Attributes["attribute"].Value = "&" + gridField.SelectionSummaryVariableName;
						node.Attributes["labelCaption"].Value = gridField.Description;
					}
					else
					{
						// The related grid does not exist, create an empty variable
						node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
						node.Attributes["labelCaption"].Value = string.Empty;
					}

					// Summary slots are always marked read-only, whether or not a column was
					// found.
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				IGridItem gridField = GetRelatedGridField();
				LayoutDefinitionVariableNode vrbNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				// The layout's own "Variable" is renamed to the summary variable. Dictionary.Add
				// throws on a repeated key, so each slot can be mapped only once per map.
				if (gridField != null)
					variableNameMap.Add("&" + vrbNode.GetVariableNameFromId("Variable"), "&" + gridField.SelectionSummaryVariableName);
				else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender==SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
					// The related grid does not exist, create an empty variable
					variableNameMap.Add("&" + vrbNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
             
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			SelectionSummaryFieldNode node = this;

			// The empty variable is declared only when no column is resolved and the parent uses a
			// dynamic layout. Otherwise the sequence is empty.
			if (!node.IsRelatedToGridField()
				&& node.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				// The slot definition is read from the dynamic layout object's form designer part
				// to decide the variable's type.
				KBObject dynamicLayout = node.GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(node.FormDesignerPart.Model);
				LayoutDefinitionVariableNode vdNode = (LayoutDefinitionVariableNode)(dynamicLayout.Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);

				// Preferences are checked in this order: description gives VARCHAR, image gives
				// BITMAP, and domain gives a domain-based variable. If none is set, no variable is
				// yielded, even though ApplyTransformation still refers to it.
				if (vdNode.PreferDescriptionAttribute)
				{
					Variable emptyVar = new Variable(varPart);
					emptyVar.Type = eDBType.VARCHAR;
					yield return new FormVariable(emptyVar, "EmptyVariable");
				}
				else if (vdNode.PreferImageAttribute)
				{
					Variable imageVar = new Variable(varPart);
					imageVar.Type = eDBType.BITMAP;
					yield return new FormVariable(imageVar, "EmptyVariable");
				}
				else if (vdNode.PreferAttributesBasedOnDomain != null)
				{
					Variable domainVar = new Variable(varPart);
					domainVar.DomainBasedOn = vdNode.PreferAttributesBasedOnDomain.GetTypedObject(node.FormDesignerPart.Model) as Domain;
					yield return new FormVariable(domainVar, "EmptyVariable");
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21513;
		}

	}
}
