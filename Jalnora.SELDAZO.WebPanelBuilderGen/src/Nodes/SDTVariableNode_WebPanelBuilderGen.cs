/*
 * Generates source text for an SDT variable node placed in a grid: a set-values subroutine, a
 * create-item event, code for a modal window being confirmed or cancelled, and column header and
 * cell class assignments. Each generator fills a StringBuilder and hands most of the work to
 * WebFormNodeHelper. The inputs come from this node's properties, its ControlInfoNode child and
 * the web form node under the root block. The two attribute-bound generators return null when the
 * node's control type does not call for their code. The column methods choose a responsive or a
 * plain HTML class list through WebLayoutHelper and join it into a string-concatenation expression
 * in the generated language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// SDT
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required", InternalNameVisible = false, InternalNameDescription = "Name")]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlockWebControl, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ReadOnly, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ReadOnly, "IsVisibleSDTVar_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.SubMethod, MethodVisibilityType_Enum.ReadOnly, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "&{InternalName}.CreateItem", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlockWebControl, ControlVisibilityType_Enum.ReadOnly, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlockWebControl, ControlVisibilityType_Enum.ReadOnly, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlockWebControl, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlockWebControl, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlockWebControl, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_Required_{InternalName}", true)]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ReadOnly, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ReadOnly, "SelectionSummary_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_SourceDPItem", true)]
	[ControlDef("Label", ControlType_Enum.TextBlockWebControl, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlockWebControl, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlockWebControl, ControlVisibilityType_Enum.ReadOnly, "SDTVar_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_MatchCount", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlockWebControl, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_RightText", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region IMethodsGenerator Members

		// The attribute key matches the MethodDef "LanviRaDynamicComboSetValues" declared on the
		// class, which binds this generator to that sub method.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			// Either control-type check is enough here, whereas the create-item event below needs
			// both checks to pass.
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
				// These are names taken from the node's own properties, several of them declared
				// by the VariableDef attributes on the class. They are passed to the helper as
				// they are.
				string seldaZoDynamicComboValues = (String)GetProperty("SELDAZODynamicComboValues");
				string seldaZoDynamicComboCategoryValue = (String)GetProperty("SELDAZODynamicComboCategoryValue");
				string seldaZoDynamicComboValue = (String)GetProperty("SELDAZODynamicComboValue");
				string seldaZoDynamicComboSourceDPItem = (String)GetProperty("SELDAZODynamicComboSourceDPItem");
				string domainElement = (String)GetProperty("DomainElement");
				string matchCount = (String)GetProperty("MatchCount");
				string iterator = (String)GetProperty("Iterator");

				StringBuilder sb = new StringBuilder();
				// The fixed null and false arguments sit at positions in the helper's parameter
				// list, so any new argument must keep this order.
				WebFormNodeHelper.GenerateLanviRaDynamicComboSetValuesSubroutine(sb, InternalName, TableContainerControlName, controlInfo, seldaZoDynamicComboValues, seldaZoDynamicComboCategoryValue, seldaZoDynamicComboValue, null, seldaZoDynamicComboSourceDPItem, ControlName, false, TypeInfo, domainElement, null, matchCount, iterator);
				return sb.ToString();
			}

			return null;
		}

		#endregion // IMethodsGenerator Members

		#region Column Initialization Methods

		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{
			// controlInfo is fetched before the branch so the null test below can guard the
			// overload of HasToggleLanviRaControlType that takes it.
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();

			if (HasDynamicComboboxLanviRaControlType())
			{
				// The event is produced only when the combobox check and the toggle check on
				// controlInfo both pass. In every other case the method falls through to null.
				if (controlInfo != null && HasToggleLanviRaControlType(controlInfo))
				{
					// The root block must supply a WebFormNode, because the property reads in the
					// call below are made on webForm.
					WebFormNode webForm = RootBlockNode.GetWebFormNode() as WebFormNode;

					StringBuilder sb = new StringBuilder();
					// Parent is cast directly to GridNode, so this node must sit under a grid. The
					// "ModalWindow" property is unboxed to bool, so it must hold a bool value.
					WebFormNodeHelper.GenerateLanviRaDynamicComboCreateItemSubroutine(sb, InternalName, (GridNode)Parent, ValueFromInternalControl,
						controlInfo.ComponentID, ControlName, IsHidden, controlInfo.IsReadOnly, (bool)webForm.GetProperty("ModalWindow"),
						webForm.GetPropertyValue("ModalWebComponent"), webForm.GetPropertyValue("ModalWindowOrigin"));
					return sb.ToString();
				}
			}

			return null;
		}

		// Writes the code that runs after the modal window is confirmed. It passes the resolved
		// name of the set-values sub method so that code can refresh the values. The node must
		// have a ControlInfoNode child, because its control type and component ID are read without
		// a null check.
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{
			WebFormNode webForm = RootBlockNode.GetWebFormNode() as WebFormNode;
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			WebFormNodeHelper.AppendModalConfirmedCode(sb, controlInfo.LanviRaControlType, false, webForm.GetPropertyValue("ModalEventProgramName"),
				webForm.GetPropertyValue("ModalEventReturnValues"), webForm.GetPropertyValue("ModalWindowOrigin"), controlInfo.ComponentID,
				GetMethod("LanviRaDynamicComboSetValues").Name, webForm.GetPropertyValue("ModalWindow"),
				webForm.GetPropertyValue("ModalWebComponent"), ValueExpression, null, GetProperty("Variable"), IsHidden);
		}

		// Counterpart to the confirmed case for a cancelled modal window. It needs only the
		// program name, origin, component ID and modal settings, and has the same ControlInfoNode
		// requirement.
		internal void AppendModalCancelledCode(StringBuilder sb)
		{
			WebFormNode webForm = RootBlockNode.GetWebFormNode() as WebFormNode;
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			WebFormNodeHelper.AppendModalCancelledCode(sb, webForm.GetPropertyValue("ModalEventProgramName"), webForm.GetPropertyValue("ModalWindowOrigin"), controlInfo.ComponentID, webForm.GetPropertyValue("ModalWindow"), webForm.GetPropertyValue("ModalWebComponent"), IsHidden);
		}

		// The header gets only the layout classes and never a row class. The false argument to the
		// class-list helpers is the same one used for cells.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string thisElementVarName;
			List<string> columnClasses;
			string columnsClassCode;

			thisElementVarName = (string)GetProperty("Variable");

			if (WebFormNodeHelper.IsResponsiveLayout())
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(Parent as GridNode, this, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}

			// Each class is wrapped in quotes and joined with  + !" " +  so the generated code
			// concatenates them with a space. For example, ["a","b"] becomes "a" + !" " + "b",
			// which gives &V.ColumnHeaderClass = "a" + !" " + "b". An empty list leaves nothing
			// after the equals sign.
			columnsClassCode = string.Join(" + !\" \" + ", columnClasses.Select(cssClass => "\"" + cssClass + "\"").ToArray());
			sb.AppendLine(thisElementVarName + ".ColumnHeaderClass = " + columnsClassCode);
		}

		// rowClass is optional. A null or empty value adds nothing, and a non-empty value is
		// appended as the last quoted class in the default assignment.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string thisElementVarName;
			List<string> columnClasses;
			string columnClassExpr;

			thisElementVarName = (string)GetProperty("Variable");

			if (WebFormNodeHelper.IsResponsiveLayout())
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(Parent as GridNode, this, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}

			// With at least one conditional class, the method emits a Do Case block. Otherwise it
			// writes a single unconditional assignment in the else branch.
			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// This expression is built before rowClass is added, so the Case branches never
				// carry the row class.
				columnClassExpr = string.Join(" + !\" \" + ", columnClasses.Select(cssClass => "\"" + cssClass + "\"").ToArray());

				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass cond in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + cond.Expression);
					// The conditional class goes unquoted after the StyleClass: prefix. For
					// cond.Expression &Qty > 10, cond.Class Red and classes ["col"], the line is
					// &V.ColumnClass = "col" + !" " + StyleClass:Red.
					sb.AppendLine(thisElementVarName + ".ColumnClass = " + columnClassExpr + " + !\" \" + StyleClass:" + cond.Class);
				}
				sb.AppendLine("Otherwise");

				// rowClass is added to the same list only after every Case line is written, so it
				// reaches only the Otherwise branch.
				if (!string.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);

				// The expression is rebuilt because the list may have grown by the row class.
				columnClassExpr = string.Join(" + !\" \" + ", columnClasses.Select(cssClass => "\"" + cssClass + "\"").ToArray());
				sb.AppendLine(thisElementVarName + ".ColumnClass = " + columnClassExpr);
				sb.AppendLine("EndCase");
			}
			else
			{
				// With no conditions, the row class joins the layout classes in the single
				// assignment, the same way it does in the Otherwise branch above.
				if (!string.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);

				columnClassExpr = string.Join(" + !\" \" + ", columnClasses.Select(cssClass => "\"" + cssClass + "\"").ToArray());
				sb.AppendLine(thisElementVarName + ".ColumnClass = " + columnClassExpr);
			}
		}
		#endregion
	}
}
