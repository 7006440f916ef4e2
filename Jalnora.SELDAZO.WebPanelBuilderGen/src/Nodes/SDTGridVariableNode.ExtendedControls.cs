/*
 * Emits generated-language source text into a caller-supplied StringBuilder for this SDT
 * variable's grid column classes, its dynamic-combo create-item event and its modal-confirmed
 * handling. The column-class methods choose their base classes by the root form's generator: HTML
 * column classes unless the generator is Angular2, which instead uses responsive classes built
 * from the parent grid node and the ShowIn* size flags. Class items are chained into one generated
 * expression joined by `+ !" " +`.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class SDTVariableNode
	{
		#region Conditional Row and Column Classes
		/// <summary>
		/// Writes a single header assignment, e.g. base classes ["A","B"] become
		/// `Var.ColumnHeaderClass = A + !" " + B`, where Var is the name behind the "Variable"
		/// control key.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string variable;
			List<string> classes;
			string classesCode;

			variable = (string)GetControlName("Variable");
			if ((GetInstance().GetRootNode() as WebFormNode).GetWebFormGenerator() != WebFormGenerators_Enum.Angular2)
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetResponsiveDisplayClassesForColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			// Each item goes into the generated code verbatim, so each must already be a valid
			// expression there.
			classesCode = string.Join(" + !\" \" + ", classes.Select(c => c).ToArray());
			sb.AppendLine($@"{variable}.ColumnHeaderClass = {classesCode}");
		}

		/// <summary>
		/// With conditional classes, emits a Do Case block in which each case sets ColumnClass to
		/// the base classes plus that case's StyleClass. The Otherwise branch, and the path with no
		/// conditions, use the base classes plus rowClass.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{

			string variable;
			List<string> classes;
			string classesCode;

			variable = (string)GetControlName("Variable");
			if ((GetInstance().GetRootNode() as WebFormNode).GetWebFormGenerator() != WebFormGenerators_Enum.Angular2)
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetResponsiveDisplayClassesForColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// Joined before rowClass is added, so the Case branches never carry rowClass; only
				// the Otherwise assignment does.
				classesCode = string.Join(" + !\" \" + ", classes.Select(c => c).ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass rowClassConfCase in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + rowClassConfCase.ConditionCode);
					sb.AppendLine($@"{variable}.ColumnClass = {classesCode} + !"" "" + StyleClass:{rowClassConfCase.ThemeClassName}");
				}
				sb.AppendLine("Otherwise");
				// Adding to classes here changes the list returned by the helper call above.
				if (!string.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);
				classesCode = string.Join(" + !\" \" + ", classes.Select(c => c).ToArray());
				sb.AppendLine($@"{variable}.ColumnClass = {classesCode}");
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);
				classesCode = string.Join(" + !\" \" + ", classes.Select(c => c).ToArray());
				sb.AppendLine($@"{variable}.ColumnClass = {classesCode}");
			}
		}
		#endregion Conditional Row and Column Classes

		#region LanviRa CreateItem
		/// <summary>
		/// Bound to the "LanviRaDynamicComboCreateItem" method key. It yields code only when the
		/// control is a dynamic combo, a ControlInfoNode child exists and EnableAddItem is set; in
		/// every other case it returns null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (HasDynamicComboboxLanviRaControlType())
			{
				if (controlInfo != null)
				{
					if (controlInfo.EnableAddItem)
					{
						WebFormNode panel = GetInstance().GetRootNode() as WebFormNode;
						StringBuilder sb = new StringBuilder();
						// The category argument is null when no category attribute is configured.
						BasicControlsHelper.AddCreateItem(sb, panel.GetVariableName("ModalWindowOrigin"), GetVariableFullName(), panel.GetControlName("ModalWindow"), panel.GetControlName("ModalWebComponent"), controlInfo.AtCategoryAttribute?.GetObject(GetKBModel()), controlInfo.AllowedAddForm.Name);
						return sb.ToString();
					}
				}
			}
			return null;
		}
		#endregion LanviRa CreateItem

		#region Modal confirmed code
		/// <summary>
		/// Passes the root form's modal variable and control names, together with this node's
		/// "LanviRaDynamicComboSetValues" method name, into the confirmed-mode generator. The
		/// control info is dereferenced directly, so this requires a ControlInfoNode child.
		/// </summary>
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{
			WebFormNode webform;
			ControlInfoNode controlInfo;

			webform = GetInstance().GetRootNode() as WebFormNode;

			controlInfo = GetChildByType<ControlInfoNode>();
			sb.GenerateModalWindowConfirmedModeCode(controlInfo.GetLanviRaControlType(), webform.GetVariableName("ModalEventProgramName"), webform.GetVariableName("ModalEventReturnValues"),
			 webform.GetVariableName("ModalWindowOrigin"), controlInfo.AtCategoryAttribute?.GetObject(GetKBModel()),
			 GetMethodName("LanviRaDynamicComboSetValues"), webform.GetControlName("ModalWindow"), webform.GetControlName("ModalWebComponent"), GetControlName("Variable"), GetVariableFullName());
		}
		#endregion
	}
}
