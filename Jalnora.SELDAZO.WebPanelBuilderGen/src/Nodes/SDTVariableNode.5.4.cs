/*
 * Generates source text for an SDT variable node in a web panel: the set-values subroutine and
 * create-item event for toggle or dynamic-combobox controls, the class assignments for the node's
 * grid column header and cells, and the handlers for a confirmed or cancelled modal. Each
 * generator either returns a string or appends lines to a caller's StringBuilder. The combo and
 * modal code is produced by ComboBoxOrToggleCommonKeyHelper, fed with names from the node's
 * declared variables and controls and with modal settings read from the owning WebFormNode. The
 * confirmed-modal handler is given the LanviRaDynamicComboSetValues value, which ties it to the
 * subroutine generated here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Framework.Properties;
using LanviRa.Resources;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers.ExtensionMethods;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare generated variables, controls, methods and icons by name patterns in
	// which {InternalName} stands for the node's internal name; for an internal name Customer, the
	// Variable control pattern yields SDTVar_Customer.
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Private, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Private, "{InternalName}_MatchCount", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Builds the set-values subroutine body, bound by the attribute to the
		// LanviRaDynamicComboSetValues method definition; it returns null unless the control type
		// is toggle or dynamic combobox.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{


			{
				// seldazoValue starts as null. The other locals are assigned only inside the
				// branch below.
				string seldazoValue = null, categoryValue, seldazoValues, prefix, variable, iterator, matchCount;

				if (HasToggleLanviRaControlType() || HasDynamicComboboxLanviRaControlType())
				{
					// Reads each declared name of the combo's value, category, values, source
					// item, match count and iterator variables, so the generated code uses the
					// same identifiers the node declares.
					ControlInfoNode control = GetChildByType<ControlInfoNode>();
					categoryValue = SELDAZODynamicComboCategoryValue;
					seldazoValue = SELDAZODynamicComboValue;
					seldazoValues = SELDAZODynamicComboValues;
					string sourceDPItem = SELDAZODynamicComboSourceDPItem;
					matchCount = MatchCount;
					prefix = DomainElement;
					variable = Variable;
					iterator = Iterator;

					StringBuilder sb = new StringBuilder();
					// The helper writes into sb; IsAddingItemWhenCreatingList is passed along with
					// the names, and the literal false and ControlName are fixed for this node
					// type.
					new ComboBoxOrToggleCommonKeyHelper(new WebDisplayingPanelHelper()).GenerateSELDAZODynaicComboCreateItemSetValuesCode(
					sb, control.IsAddingItemWhenCreatingList(), TypeInfo.DomainElementProvider, variable, prefix,
						seldazoValues, categoryValue, seldazoValue, ControlName, false, 
						sourceDPItem, matchCount, iterator);
					return sb.ToString();
				}
			}
			return null;
		}

		// Emits one ColumnHeaderClass assignment for the column variable, only when SDT columns
		// are generated and the grid's settings for this column are not a
		// ResponsiveValuesDefinition.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string columnVariable = (string)GetPropertyValue("Variable");

			if (TypeInfo.GenerateSDTColumn && !(GetParent<GridNode>().GetGridSettingsDefinition(this) is ResponsiveValuesDefinition))
			{
				List<string> columnClasses;
				// A Bootstrap-layout web form takes responsive classes from the grid's responsive
				// settings and the four ShowIn flags; any other generator takes the plain HTML
				// column classes.
				if (WebPanelGenerators.BootstrapLayoutMask == (GetGeneration() as WebFormNode).GetWebFormGenerator())
				{
					columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(
						GetParent<GridNode>().GetGridResponsiveSettings(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
				}
				else
				{
					columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
				}
				// The join builds a generated-code concatenation: for classes a and b it gives a +
				// !" " + b, so the class names end up space-separated when the emitted code runs.
				string columnClassString = string.Join(" + !\" \" + ", columnClasses.Select(p => p).ToArray());
				sb.AppendLine(columnVariable + ".ColumnHeaderClass = " + columnClassString);
			}
		}

		// Emits the ColumnClass assignment for the column, appending rowClass to the base classes
		// when it is non-empty, and wraps it in a Do Case block when conditional cell classes
		// exist.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string columnVariable = (string)GetPropertyValue("Variable");

			if (TypeInfo.GenerateSDTColumn)
			{
				List<string> columnClasses;
				if (WebPanelGenerators.BootstrapLayoutMask == (GetGeneration() as WebFormNode).GetWebFormGenerator())
				{

					columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(
						GetParent<GridNode>().GetGridResponsiveSettings(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					if (!string.IsNullOrEmpty(rowClass))
						columnClasses.Add(rowClass);
				}
				else
				{
					columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
					if (!string.IsNullOrEmpty(rowClass))
						columnClasses.Add(rowClass);
				}

				string columnClassString = string.Join(" + !\" \" + ", columnClasses.Select(p => p).ToArray());
				// With ConditionalCellClasses null or holding no entries, a single unconditional
				// assignment is written and the method returns before any Do Case.
				if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
				{
					if (!string.IsNullOrEmpty(rowClass))
						columnClassString = string.Join(" + !\" \" + ", columnClasses.Select(p => p).ToArray());
					sb.AppendLine(columnVariable + ".ColumnClass = " + columnClassString);
					return;
				}
				else
					columnClassString = string.Join(" + !\" \" + ", columnClasses.Select(p => p).ToArray());
				// Each conditional class becomes a Case on its member expression that adds
				// StyleClass:<class> to the base string; for base col, expression &Qty > 0 and
				// class Red the lines are Case &Qty > 0 and Var.ColumnClass = col + !" " +
				// StyleClass:Red. Otherwise assigns the base string alone.
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass cls in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + cls.MemberExpression);
					sb.AppendLine(columnVariable + ".ColumnClass = " + columnClassString + " + !\" \" + StyleClass:" + cls.ConditionalClass);
				}
				sb.AppendLine("Otherwise");
				sb.AppendLine(columnVariable + ".ColumnClass = " + columnClassString);
				sb.AppendLine("EndCase");
			}
		}


		// Builds the create-item event body only for toggle or dynamic-combobox controls whose
		// ControlInfoNode exists and adds items when creating the list; every other case returns
		// null.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
			{
				if (HasToggleLanviRaControlType() || HasDynamicComboboxLanviRaControlType())
				{
					ControlInfoNode control = GetChildByType<ControlInfoNode>();
					if (control != null && control.IsAddingItemWhenCreatingList())
					{
						WebFormNode parent = GetGeneration() as WebFormNode;
						StringBuilder sb = new StringBuilder();
						// The modal origin, window and web-component flags come from the owning
						// web form, and the program name and parameter XML come from the control's
						// ChangedAjax event, so the modal opens the program that event configures.
						new ComboBoxOrToggleCommonKeyHelper(new WebDisplayingPanelHelper()).AppendModalCreateItemCode(
							sb, (ModalWindowOrigin_Enum)parent.GetPropertyValue("ModalWindowOrigin"),
							ValueExpression, (WebComponentNode)GetParent(),
							(bool)parent.GetPropertyValue("ModalWindow"),
							(bool)parent.GetPropertyValue("ModalWebComponent"),
							control.Description, control.GetEvent(Constants.ControlEvent.Items.ChangedAjax).ExecuteProgramName,
							control.GetEvent(Constants.ControlEvent.Items.ChangedAjax).Parameters.Xml);
						return sb.ToString();
					}
				}
				return null;
			}
		
		// Appends the handler run when the modal is confirmed, passing the control type, the web
		// form's modal program name and return values, and the set-values subroutine so the combo
		// can be refilled with the returned value.
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{
			WebFormNode parent = GetGeneration() as WebFormNode;
			ControlInfoNode control = GetChildByType<ControlInfoNode>();

			new ComboBoxOrToggleCommonKeyHelper(new WebDisplayingPanelHelper()).AppendModalConfirmedCode(
			sb, control.GetLanviRaControlType(), false,
			(string)parent.GetPropertyValue("ModalEventProgramName"),
					(string)parent.GetPropertyValue("ModalEventReturnValues"),
					(ModalWindowOrigin_Enum)parent.GetPropertyValue("ModalWindowOrigin"), (WebComponentNode)GetParent(),
					LanviRaDynamicComboSetValues,
					(bool)parent.GetPropertyValue("ModalWindow"),
					(bool)parent.GetPropertyValue("ModalWebComponent"),
					ValueExpression, null, Variable, ControlName);
		}

		// Appends the handler run when the modal is cancelled; unlike the confirmed handler it
		// takes no return values, value expression or set-values subroutine, only the modal
		// settings and ControlName.
		internal void AppendModalCancelledCode(StringBuilder sb)
		{
			WebFormNode parent = GetGeneration() as WebFormNode;
			ControlInfoNode control = GetChildByType<ControlInfoNode>();

			new ComboBoxOrToggleCommonKeyHelper(new WebDisplayingPanelHelper()).AppendModalCancelledCode(sb,
				(string)parent.GetPropertyValue("ModalEventProgramName"),
					(ModalWindowOrigin_Enum)parent.GetPropertyValue("ModalWindowOrigin"), (WebComponentNode)GetParent(),
					(bool)parent.GetPropertyValue("ModalWindow"),
					(bool)parent.GetPropertyValue("ModalWebComponent"),
					ControlName);
		}
	}
}
