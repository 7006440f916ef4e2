/*
 * Produces the web form markup, variable declarations and initialization code for a designer node
 * that shows one field of an SDT variable in a web panel. This happens either as a grid column or
 * as a standalone control. The node finds its SDT, level and owning variable name by walking up
 * its ancestors: grids, attribute groups and layout contents. Grid markup is built as a property
 * dictionary and handed to WebLayoutHelper. Initialization code is appended as text lines to a
 * StringBuilder, with the output chosen per web form generator. For the design system generator,
 * contextual help inside grid columns or free-style sections is left to the load event code.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WinForms;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using Jalnora.Genexus.Common.Parts;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using static Jalnora.SELDAZO.Common.CommonHelpers;
using static Jalnora.SELDAZO.Common.ColumnHelpers;
using Jalnora.Architecture.Common.Objects;
using LanviRaResources = global::LanviRa.Resources.Properties.Resources;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DatePickerFunctions;
using static Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef and VariableDef is the key used elsewhere; the keys
	// "Variable", "ContextHelpImage" and "ColumnsFilterSection" passed to
	// GetControlRequiredProperty in this class match these declarations. The last argument is a
	// name template containing the {InternalName} placeholder.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Declare, ControlVisibilityType_Enum.VisibleToInherit, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Declare, ControlVisibilityType_Enum.VisibleToInherit, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Declare, ControlVisibilityType_Enum.VisibleToInherit, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Declare, ControlVisibilityType_Enum.VisibleToInherit, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Declare, ControlVisibilityType_Enum.VisibleToInherit, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Declare, ControlVisibilityType_Enum.VisibleToInherit, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Declare, ControlVisibilityType_Enum.VisibleToInherit, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Declare, ControlVisibilityType_Enum.VisibleToInherit, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleToInherit, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.VisibleToInherit, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Declare, ControlVisibilityType_Enum.VisibleToInherit, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleToInherit, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Declare, ControlVisibilityType_Enum.VisibleToInherit, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.VisibleToInherit, "GridKey_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode,
		IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		// Starts from the dictionary and class filled by GetPropertiesForGridVariable, then
		// overwrites or adds column classes, visibility, invite message, tooltip, alt text and
		// date picker flags before rendering. The invite message is set only for editable columns.
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string class_;
			GetPropertiesForGridVariable(out properties, out class_);
			properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), this, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			properties["ColVisible"] = Visible;
			if (!Readonly)
			{
				if (!string.IsNullOrEmpty(InviteMessage))
				{
					properties["invitemsg"] = InviteMessage;
				}
			}

			if (!string.IsNullOrEmpty(Tooltip))
			{
				// Add is used here rather than the indexer, so a "title" key already put in by
				// GetPropertiesForGridVariable would raise an ArgumentException.
				properties.Add("title", Tooltip);
			}

			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = AlternateText;
			}

			AppendDatePickerProperties(properties);
			// The caption is Description with " *" appended only when the field is required and
			// editable; for example, Description "Amount", Required true and Readonly false give
			// "Amount *".
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), class_, String.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), null, properties);
		}

		// Date-based SDT items with DatePicker turned off get USE_DATEPICKER set to false. Every
		// other case gets FLAT_DATEPICKER set to DisplayFlat, whether or not the node sits inside
		// a grid columns node.
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			// GetSDTFromReference returns null when the SDT reference is missing or does not
			// resolve to an SDT object.
			var sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			if (sdtItem.BasedOn != null && DatePickerFunctions.IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) && !DatePicker)
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("USE_DATEPICKER", false);
				}
				else
				{
					properties.Add("USE_DATEPICKER", false);
				}
			}
			else
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
				else
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
			}
		}

		// Copies the type definition of the SDT item selected by FieldSpecifier onto the given
		// variable.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			sdtItem.DefineVariable(var);
		}

		// Emits an extra Boolean variable only when the WCAG 2.0 AA preference is on. Because this
		// is an iterator, nothing is checked until the result is enumerated.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (!Core.Preferences.WCAG_20_AA)
				yield break;

			// Date variables are checked by their original edit attribute, all others by the
			// based-on one; only the codes DVB, CTR and DVE lead to a variable.
			string controlTypeCode = IsDateVariable() ? CommonHelpers.GetOriginalEditAttribute(varParts, VariableName) : CommonHelpers.GetBasedOnEditAttribute(varParts, VariableName);
			switch (controlTypeCode)
			{
				case "DVB":
				case "CTR":
				case "DVE":
					yield return new FormVariable
					{
						Name = "GX_AND_Var" + Variable.ReplaceIfEndsWithAmpersand(VariableName),
						BasedOn = "Boolean",
						Description = (varParts.FormDesignerPart as IGxIndexedObject)?.GetPropertyValue("NAME") + " " + VariableName + " Variable with __AND__ in the end",
						Visibility = VariableVisibilityType_Enum.Global,
						HasInitializationValue = true,
						InitializationValue = "False"
					};
					// At most one variable is yielded per node.
					yield break;
			}
		}

		// Only the nearest GridNode ancestor is consulted, since the loop body returns on its
		// first pass. A node outside any GridNode gives false.
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridNode = GetParent<GridNode>();
			while (gridNode != null)
			{
				return gridNode.NeedsIsVisibleSDTVariable(Level);
			}

			return false;
		}

		// Returns the control name declared under the ColumnsFilterSection key.
		public string GetColumnFiltersSectionControlName()
		{
			return (string)this.GetControlRequiredProperty("ColumnsFilterSection");
		}

		// Returns the nearest BaseGridNode ancestor only if that grid lists this node in
		// GridSDTVariables; setting gridNode to null ends the loop after that single check, so
		// grids further up are not examined.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			while (gridNode != null)
			{
				if (gridNode.GridSDTVariables.Contains(this)) //Check is necessary because BaseGridNode.Content can include more than one grid.
				{
					return gridNode;
				}
				gridNode = null;
			}
			return null;
		}
		// Resolves the reference against the design model; a null reference, an unresolved object
		// or an object that is not an SDT all give null.
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject obj = objref.GetObject(Model.Environment.KBModel.DesignModel);
				if (obj != null && obj is Jalnora.Genexus.Common.Objects.SDT)
				{
					return (Jalnora.Genexus.Common.Objects.SDT)obj;
				}
			}
			return null;
		}

		// Throws when the node has no designer-node parent; otherwise resolves the variable name
		// starting from that parent.
		public string GetVariableSDT()
		{
			BaseDesignerNode baseNodeObject = this.GetParent<BaseDesignerNode>();
			if (baseNodeObject == null)
			{
				throw new WebPanelDesignerException(String.Format(LanviRaResources.NoSDTSpecified, Field));
			}
			return GetVariableSDT(baseNodeObject);
		}

		// Recurses upward until an ancestor supplies a name. A grid with its own SDTVariable gives
		// that node's Variable control name, and a grid without one defers to its parent. An
		// attributes node with an empty Level gives its SDTVariableName; one with a Level defers
		// upward. A layout content with a BindKey gives its SDTVariableName. Any other node, a
		// layout content without a BindKey, or a null parent past the root yields an empty string.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode gridNode = (BaseGridNode)baseDesignerNode;
				if (gridNode.SDTVariable != null)
				{
					return (string)gridNode.SDTVariable.GetControlRequiredProperty("Variable");
				}
				return GetVariableSDT(gridNode.GetParent<BaseDesignerNode>());
			}
			else if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributesNode = (AttributesNode)baseDesignerNode;
				if (string.IsNullOrEmpty(attributesNode.Level))
				{
					return (string)attributesNode.SDTVariableName;
				}
				return GetVariableSDT(baseDesignerNode.GetParent<BaseDesignerNode>());
			}
			else if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutContentNode = (LayoutContentNode)baseDesignerNode;
				if (layoutContentNode.BindKey != null)
				{
					return (string)layoutContentNode.SDTVariableName;
				}
			}
			return string.Empty;
		}

		// Finds the SDT reference and level from the closest context, recursing through parents
		// when none of the listed shapes match. Under grid columns, the grid is two levels up. An
		// attributes node with an SDT supplies its own SDT and level. An attributes node without
		// one, sitting in a free-style section or an unbound layout content, takes the grid three
		// levels up. A bound layout content returns its BindKey with an empty level.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// Reaching the root ends the recursion with a null reference and an empty level.
			if (node.GetParent<BaseDesignerNode>() == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			else if (node.GetParent<BaseDesignerNode>() is GridColumnsNode)
			{
				BaseGridNode gridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
				levelSDT = (string)gridNode.Level;
				return (KBObjectReference)gridNode.SDT;
			}
			else if (node.GetParent<BaseDesignerNode>() is AttributesNode)
			{
				AttributesNode attributesNode = node.GetParent<BaseDesignerNode>() as AttributesNode;
				if (attributesNode.SDT != null)
				{
					levelSDT = (string)attributesNode.Level;
					return (KBObjectReference)attributesNode.SDT;
				}
				else if (node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is FreeStyleSectionNode)
				{
					BaseGridNode gridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
					levelSDT = (string)gridNode.Level;
					return (KBObjectReference)gridNode.SDT;
				}
				else if (node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is LayoutContentNode)
				{
					LayoutContentNode layoutContentNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as LayoutContentNode;
					if (layoutContentNode.BindKey == null)
					{
						BaseGridNode gridNode = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
						levelSDT = (string)gridNode.Level;
						return (KBObjectReference)gridNode.SDT;
					}
					else
					{
						levelSDT = string.Empty;
						return (KBObjectReference)layoutContentNode.BindKey;
					}
				}
			}

			return GetParentSDTAndLevel((BaseDesignerNode)node.GetParent<BaseDesignerNode>(), out levelSDT);
		}

		/// <summary>
		/// AppendLoadEventInitializationCode
		/// </summary>
		/// <param name="grid_type">BaseGridNode.GridType_Enum</param>
		/// <param name="gridNode">PanelWithGridNode</param>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			// Only contextual help code is appended during the load event.
			AppendContextualHelpLoadEventInitializationCode(sb);
		}

		/// <summary>
		/// AppendContextualHelpLoadEventInitializationCode.
		/// </summary>
		/// <param name="sb">StringBuilder.</param>
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// Runs only for the design system generator with help text. Unlike
			// AppendContextualHelpInitializationCode, it does not require the node to be visible.
			if (!string.IsNullOrEmpty(ContextualHelpValue) && this.GetWebFormGenerator() == WebFormGenerators_Enum.DesignSystem)
			{
				this.AppendContextHelpUserControlLoadCode(sb);
			}
		}

		/// <summary>
		/// AppendInitializationCode.
		/// </summary>
		/// <param name="sb">StringBuilder.</param>
		internal void AppendInitializationCode(StringBuilder sb)
		{
			// Visibility lines are appended before contextual help lines.
			this.AppendVisibilityInitializationCode(sb);
			this.AppendContextualHelpInitializationCode(sb);
		}

		/// <summary>
		/// AppendVisibilityInitializationCode.
		/// </summary>
		/// <param name="sb"></param>
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Only hidden nodes outside grid columns emit a hide statement. For the SELDAZO
			// generator, the variable control is hidden when the grid needs an IsVisible variable,
			// otherwise the whole table container is. Other generators hide the variable control.
			if (!this.Visible && !this.IsInsideParentType<GridColumnsNode>())
			{
				if (this.GetWebFormGenerator() == WebFormGenerators_Enum.SELDAZO)
				{
					if (this.NeedsIsVisibleVariable())
					{
						sb.AppendLine(String.Format("{0}.Visible = False", GetControlRequiredProperty("Variable")));
					}
					else
					{
						sb.AppendLine(String.Format("{0}.Visible = False", this.GetTableContainerControlName()));
					}
				}
				else
				{
					sb.AppendLine(String.Format("{0}.Visible = False", GetControlRequiredProperty("Variable")));
				}
			}
		}

		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return
				this.IsInsideParentType<GridColumnsNode>() || // Grid column contextual help must be initialized in Event('Load').
				this.IsInsideParentType<FreeStyleSectionNode>(); // contextual help inside something's customizable control must be initialized in Event('Load').
		}

		/// <summary>
		/// AppendContextualHelpInitializationCode.
		/// </summary>
		/// <param name="sb">StringBuilder.</param>
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Requires help text and a visible node.
			if (!string.IsNullOrEmpty(this.ContextualHelpValue) && this.Visible)
			{
				WebFormGenerators_Enum webFormGenerator = this.GetWebFormGenerator();
				if (webFormGenerator == WebFormGenerators_Enum.SELDAZO)
				{
					if (IsInsideParentType<GridColumnsNode>())
					{
						// Title format 3 is set before a Title that holds HTML markup.
						sb.AppendLine(String.Format("{0}.TitleFormat = 3", GetControlRequiredProperty("Variable")));
						// ContextualHelpValue is spliced into the generated code as an expression
						// passed to LanviRaEncodeForHtmlAttribute.Udp, so it is encoded when the
						// generated code runs, while the description is embedded as literal text.
						sb.AppendLine(String.Format("{0}.Title = '<div class=\"LanviRaSection_FloatLeft\">{1}</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({2}) + '\"/>'",
							GetControlRequiredProperty("Variable"), GetDescriptionValue(), ContextualHelpValue));
					}
					else
					{
						// Outside grid columns, the help becomes the tooltip of the separate
						// context help image control.
						sb.AppendLine(String.Format("{0}.TooltipText = {1}", GetControlRequiredProperty("ContextHelpImage"), ContextualHelpValue));
					}
				}
				else if (!this.ContextHelpIsInitializedInLoadEvent() && webFormGenerator == WebFormGenerators_Enum.DesignSystem)
				{
					// Load-event cases are skipped here because
					// AppendContextualHelpLoadEventInitializationCode emits the same user control
					// code for them.
					this.AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}
	}
}
