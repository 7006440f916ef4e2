/*
 * Represents a designer node for a variable bound to a field of an SDT, and produces the form
 * variables and generated statements that this variable needs. The class attributes declare the
 * controls and variables the node may create, each named from a template built on the node's
 * internal name. GetVariables yields the variables to declare, and several lookups walk up
 * InternalParent to find the SDT reference and level that apply to the node. The Append methods
 * write statements into a caller-owned StringBuilder. What they write depends on the parent web
 * form's generator type (WorkWith or WorkWithPlus) and on whether the node sits in a grid column
 * or a free-style section.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.SELDAZOContextHelp.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template contains {InternalName}, so each instance of this node gets its own
	// control and variable names.
	[NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false,
	   InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.FORM, ControlVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.FORM, ControlVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.FORM, ControlVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("Label", ControlType_Enum.FORM, ControlVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("Variable", ControlType_Enum.FORM, ControlVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "SDTVar_{InternalName}", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.FORM, ControlVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "{InternalName}_var_LeftText", true)]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.FORM, ControlVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDefAttribute("RightText", ControlType_Enum.FORM, ControlVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDefAttribute("GridSettingsContainer", ControlType_Enum.FORM, ControlVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.FORM, ControlVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.VISIBLE_WHEN_NEEDED, "GridKey_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		// Copies properties from the SDT item selected by FieldSpecifier onto the given variable,
		// so SDT must resolve to an SDT object before this is called.
		public void DefineVariableBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			var myitem = GetSDTFromReference(SDT).GetItem<SDTItem>(FieldSpecifier);
			Utils.SetVariableProperties(var, myitem);
		}

		// The variables are yielded lazily in a fixed order: the node's own form variable first,
		// then the auto variable tied to its control if one exists, then the IsVisible flag only
		// when NeedsIsVisibleVariable allows it.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			yield return this.GetFormVariable();

			Variable autoVarAssociatedWithControl = this.GetAutoVarAssociatedWithControl();
			if (autoVarAssociatedWithControl != null)
			{
				yield return autoVarAssociatedWithControl.ToFormVariable();
			}

			if (NeedsIsVisibleVariable())
			{
				yield return
					new FormVariable(this, "IsVisibleSDTVariable", false);
			}
		}

		// Returns false unless the node is under a GridColumnsNode and has a GridNode ancestor; in
		// that case the parent grid decides through IsParentGridNodeAGridOrRemoveFilledGrid.
		private bool NeedsIsVisibleVariable()
		{
			//Para optimizar, generamos la variable de visible sólo cuando es necesario, es decir, o está en una grilla o dentro de una sección
			//de tipo Caption superior que sea grilla.
			if (IsInsideParentType<GridColumnsNode>())
			{
				var parentGrid = GetParent<GridNode>();
				if (parentGrid != null)
				{
					return IsParentGridNodeAGridOrRemoveFilledGrid(parentGrid);
				}
			}
			return false;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return this.GetControlName("ColumnsFilterSection");
		}

		// Being under grid columns is not enough: the enclosing grid is returned only if its
		// GridSDTVariables list contains this node, otherwise the result is null.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			if (IsInsideParentType<GridColumnsNode>())
			{
				BaseGridNode parentGrid = GetParent<BaseGridNode>();
				if ((parentGrid != null) && parentGrid.GridSDTVariables.Contains(this))
					return parentGrid;
			}
			return null;
		}

		/// <summary>
		/// Devuelve el SDT para el campo asociado
		/// </summary>
		/// <returns>El SDT asociado</returns>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			// A null reference, an object that does not resolve, and an object that is not an SDT
			// all return null.
			if (objref == null)
				return null;

			KBObject withoutParsing = objref.GetKBObject(Model);

			if (withoutParsing != null && withoutParsing is SDT)
				return (SDT)withoutParsing;

			return null;
		}

		/// <summary>
		/// Obtiene el sdt del nodo Variable
		/// </summary>
		/// <returns></returns>
		public string GetVariableSDT()
		{
			// Only the immediate parent is used, and a parent that is missing or not a
			// BaseDesignerNode raises a designer exception.
			BaseDesignerNode node = InternalParent as BaseDesignerNode;
			if (node == null)
			{
				throw new WebPanelDesignerException(HtmlGridGenerator.GetResource("WebGrid_DescFieldParent", Field));
			}
			return GetVariableSDT(node);
		}

		/// <summary>
		/// Obtiene el sdt del nodo dado
		/// </summary>
		/// <param name="baseDesignerNode"></param>
		/// <returns></returns>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			//grilla
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
				if (!string.IsNullOrEmpty(gridNode.SDT))
					return gridNode.SDT;

				return GetVariableSDT(gridNode.InternalParent as BaseDesignerNode);
			}

			// An AttributesNode returns its SDT as is, even when empty, without climbing further.
			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode atNode = baseDesignerNode as AttributesNode;
				if (atNode != null)
				{
					return atNode.SDT;
				}
			}

			//nivel
			if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode container = baseDesignerNode as LayoutContentNode;
				if (container.SDTReference != null)
				{
					return container.SDT;
				}
			}
			// Any other node type, or a layout container without a reference, ends the search with
			// an empty string, because only grids recurse upward.
			return string.Empty;
		}

		/// <summary>
		/// Obtiene el KBObjectReference que representa el SDT de la seccion o grilla del nodo en cuestion.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// At the root there is no SDT, so the level is empty and the reference is null.
			if (node.InternalParent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			//grilla
			if (node.InternalParent is GridColumnsNode)
			{
				// A GridColumnsNode is treated as sitting directly under its grid, and the grid
				// supplies both the level and the reference.
				BaseGridNode grid = node.InternalParent.InternalParent as BaseGridNode;
				levelSDT = grid.SDT;
				return grid.SDTReference;
			}

			//nivel
			if (node.InternalParent is AttributesNode)
			{
				AttributesNode at = node.InternalParent as AttributesNode;
				if (at != null && at.SDTReference != null)
				{
					levelSDT = at.SDT;
					return at.SDTReference;
				}

				// An attributes section without its own reference borrows from the grid two levels
				// up, either through a free-style section or through a layout container that has
				// no reference.
				if (node.InternalParent.InternalParent is FreeStyleSectionNode)
				{
					BaseGridNode grid = node.InternalParent.InternalParent.InternalParent as BaseGridNode;
					levelSDT = grid.SDT;
					return grid.SDTReference;
				}
				else if (node.InternalParent.InternalParent is LayoutContentNode)
				{
					LayoutContentNode container = node.InternalParent.InternalParent as LayoutContentNode;
					if (container.SDTReference != null)
					{
						// A layout container with its own reference gives that reference with an
						// empty level, unlike the grid cases, which pass their SDT as the level.
						levelSDT = string.Empty;
						return container.SDTReference;
					}
					BaseGridNode grid = node.InternalParent.InternalParent.InternalParent as BaseGridNode;
					levelSDT = grid.SDT;
					return grid.SDTReference;
				}
			}

			// No match at this level, so the search repeats from the parent, one ancestor at a
			// time.
			return GetParentSDTAndLevel((BaseDesignerNode)node.InternalParent, out levelSDT);
		}

		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// Contextual help is added in the load event only for WorkWith forms with a non-empty
			// help value.
			if (!String.IsNullOrEmpty(ContextualHelpValue)
				&& ((this.GetParentWebformOrCurrentWorkPanel() as WebFormNode).GetWebFormGeneratorType() == WebFormGenerators_Enum.WorkWith))
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		internal void AppendInitializationCode(StringBuilder sb)
		{
			// Visibility statements are written before contextual help statements.
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Visible nodes and grid columns need no hiding statement.
			if (Visible)
				return;

			if (InternalParent is GridColumnsNode)
				return;

			// On WorkWithPlus forms a checkbox is hidden through its whole table container rather
			// than only the variable control.
			if ((this.GetParentWebformOrCurrentWorkPanel() as WebFormNode).GetWebFormGeneratorType() == WebFormGenerators_Enum.WorkWithPlus
				&& Control_Type == DynamicControl_Type.CHECKBOX)
			{
				AppendStatement(sb, GetTableContainerControlName() + ".Visible = False");
				return;
			}

			AppendStatement(sb, this.GetControlName("Variable") + ".Visible = False");
		}

		private bool ContextHelpIsInitializedInLoadEvent()
		{
			// In these two placements the WorkWith help code is written by the load-event path, so
			// the normal initialization path skips it.
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Hidden nodes and empty help values produce nothing, and generator types other than
			// WorkWithPlus and WorkWith also produce nothing.
			if (!String.IsNullOrEmpty(ContextualHelpValue) && Visible)
			{
				WebFormGenerators_Enum formType = (this.GetParentWebformOrCurrentWorkPanel() as WebFormNode).GetWebFormGeneratorType();
				if (formType == WebFormGenerators_Enum.WorkWithPlus)
				{
					if (InternalParent is GridColumnsNode)
					{
						// In a WorkWithPlus grid column the help is placed in the column title as
						// HTML, using title format 3. Outside a grid it becomes the tooltip of the
						// help image.
						AppendStatement(sb, this.GetControlName("Variable") + ".TitleFormat = 3");
						// The help value is encoded for an HTML attribute inside the generated
						// expression, so the encoding runs when the generated code runs.
						AppendStatement(sb, this.GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div>" + "<div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
						return;
					}
					AppendStatement(sb, this.GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
					return;
				}
				if (ContextHelpIsInitializedInLoadEvent())
				{
					return;
				}
				if (formType == WebFormGenerators_Enum.WorkWith)
				{
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}


		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			string strContextHelpControl;
			WebFormNode webFormNode = this.GetParentWebformOrCurrentWorkPanel() as WebFormNode;
			strContextHelpControl = webFormNode.GetObjectVariableName("ContextualHelpControlsListItem");
			// The list item must be created before its properties are set, and it is added to the
			// web form's list last, after it is fully populated.
			AppendStatement(sb, "&" + strContextHelpControl + " = new SELDAZOControlsList.ControlsListItem()"); 
			AppendStatement(sb, "&" + strContextHelpControl + ".AttachedControl = " + this.GetControlName("Variable") + ".InternalName");
			if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.INHERITED_CONTROL))
			{
				// Dynamic controls and inherited controls ask for the help to be positioned "up".
				AppendStatement(sb, "&" + strContextHelpControl + ".Position = \"up\"");
			}
			AppendStatement(sb, "&" + strContextHelpControl + ".Html = " + ContextualHelpValue);
			AppendStatement(sb, "&" + webFormNode.GetObjectVariableName("ContextualHelpControlsList") + ".Add(&" + strContextHelpControl + ")");
		}

		internal bool IsDynamicControlInfo
		{
			get
			{
				// Dynamic combos and radios always count as dynamic.
				if (IsControlInfo(LanviRaControlType_Enum.DYNAMIC_COMBO)
					|| IsControlInfo(LanviRaControlType_Enum.RADIO))
				{
					return true;
				}
				else if (IsControlInfo(LanviRaControlType_Enum.HIDDEN))
				{
					// For a hidden control, a child ControlInfoNode decides by its InputType.
					// Without one, the InputType property of the SDT item decides, so the node's
					// SDT must then resolve.
					ControlInfoNode c = GetChildByType<ControlInfoNode>();
					if (c != null)
					{
						return (c.InputType == ATT.InputType_Enum.Descriptions);
					}
					var sdt = GetSDTFromReference(SDT).GetItem<SDTItem>(FieldSpecifier);
					return (sdt.GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions);
				}
				return false;
			}
		}
	}
}
