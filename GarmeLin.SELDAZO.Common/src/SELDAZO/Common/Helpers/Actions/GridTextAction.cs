/*
 * Renders one action as a read-only text column of a grid that can link to the action's object. It
 * registers a VARCHAR variable under the action's name and writes the tooltip at start. It builds
 * the column markup for the HTML form and the abstract layout, and supplies enable, disable and
 * link code to GridAction's hooks. In a standard grid the enable code fills the variable with text
 * built from the caption. DisableCode blanks the value and tooltip, then either appends
 * DisableLink or, when an event is generated, hides the control. When a condition is set,
 * EnableCode makes the control visible again.
 */
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
	public class GridTextAction : GridAction, IActionImplementation
	{
		public GridTextAction(CommonAction action) : base(action) { }

		/// <summary>
		/// Same naming rule as the image action: the base name in a standard grid outside
		/// secondary-grid generation, otherwise the action name.
		/// </summary>
		protected override string ControlName()
		{
			if ((_action as CommonAction).IsInStandardGrid() &&
				!GeneratingSecondaryGrid)
			{
				return base.ControlName();
			}
			return _action.GetName();
		}

		/// <summary>
		/// Reads the grid theme through the owning instance; its AttributeInGrid class is the
		/// default column class.
		/// </summary>
		private GarmeLin.SELDAZO.Common.SettingInterfaces.IGridTheme GetIGridTheme()
		{
			return ((_action as IK2BInstanceElement).Instance as IGetObjectTheme)
				.GetObjectTheme<GarmeLin.SELDAZO.Common.SettingInterfaces.IGridTheme>(_action as IK2BInstanceElement);
		}

		public void DefineVariable(IDictionary<string, string> varDefinitions)
		{
			Helper.AddVariable(varDefinitions, _action.GetName(),
				Variables.Basic(_action.GetName(), null, eDBType.VARCHAR));
		}

		public void InitializationCode(ref StringBuilder sb)
		{
			var control = _action as CommonAction;
			sb.AppendLine(string.Format("{0}.TooltipText = \"{1}\"", ControlName(),
				control.GetTooltip()));
		}

		public string ToHtml()
		{
			Dictionary<string, object> control = new Dictionary<string, object>();
			control.Add("ColReadOnly", true);
			// Calls base.ControlName() directly, so the HTML column name does not go through this
			// class's standard-grid rule.
			return WebForm.GridVariable(base.ControlName(), GetIGridTheme().AttributeInGrid, string.Empty, null, null, control);
		}

		public string ToAbstractLayout()
		{
			CommonAction control = _action as CommonAction;
			Dictionary<string, object> dictionaryProps = new Dictionary<string, object>();
			dictionaryProps["ColReadOnly"] = true;
			// A button class on the action wins over the theme's AttributeInGrid. The
			// null-conditional also falls back to the theme when the action is not a CommonAction.
			string buttonClass = (!string.IsNullOrEmpty(control?.GetButtonClass())) ? control.GetButtonClass() : GetIGridTheme().AttributeInGrid;
			dictionaryProps["ColumnClass"] = WebLayoutHelper.GetResponsiveColumnClassesForAction(_action.GetK2BInstance().Model,
				(_action as IActionNoInsideCombo).GetMoveToOverflowMenu(), _action.GetShowInExtraSmall(), _action.GetShowInSmall(), _action.GetShowInMedium(), _action.GetShowInLarge()).GetValueForWebFormProperty();
			return WebLayoutHelper.SimpleGridVariable(ControlName(), buttonClass, string.Empty, null, dictionaryProps);
		}

		#region Content Methods

		/// <summary>
		/// A link is written when an object is set and either it is not a Procedure, or it is a
		/// Procedure with target _blank. For example, a Procedure with the standard target gets no
		/// link, and this returns an empty string.
		/// </summary>
		protected override string EnableLink()
		{
			if (_action.GetGxobject() != null &&
				(!(_action.GetGxobject() is Procedure) ||
				(_action.GetTarget() == "_blank" && (_action.GetGxobject() is Procedure))))
			{
				return
					string.Format("{0}.Link = {1}.Link({2})", ControlName(),
						_action.GetQualifiedName(), getArgumentsHelper().GenerateArguments(false));
			}
			return string.Empty;
		}

		protected override string EnableCode()
		{
			StringBuilder sb = new StringBuilder();
			CommonAction control = (_action as CommonAction);
			// In a standard grid outside secondary-grid generation, the variable is filled with
			// the text Helper.MergeProperty builds from the caption and the name.
			if (control.IsInStandardGrid() && !GeneratingSecondaryGrid)
			{
				sb.AppendLine(ControlName() + " = \"" +
					Helper.MergeProperty(_action.GetCaption(), _action.GetName()) + "\"");
			}
			// No link is written when an event is generated.
			if (!GenerateEvent)
				sb.Append(EnableLink());
			// With a condition, the tooltip blanked by DisableCode is set again. When an event
			// exists, the control is also made visible to undo DisableCode's Visible = False.
			if (_action.GetCondition() != string.Empty)
			{
				sb.Append(Environment.NewLine);
				sb.Append(ControlName() + ".TooltipText = \"" + control.GetTooltip() + "\"");
				sb.Append(Environment.NewLine);
				if (GenerateEvent)
					sb.AppendLine(ControlName() + ".Visible = True");
			}
			if (control.GetTarget() == "_blank" && !GenerateEvent)
			{
				sb.Append(Environment.NewLine);
				sb.AppendFormat(ControlName() + ".LinkTarget = !\"_blank\"");
			}

			// Returns null rather than an empty string when nothing was written.
			if (sb.Length > 0)
				return sb.ToString();
			return null;
		}

		protected override string DisableCode()
		{
			StringBuilder sb = new StringBuilder();
			// The tooltip and the cell value both become empty strings. After that the link is
			// dropped when no event exists; otherwise the control is hidden.
			sb.AppendLine(string.Format("{0}.TooltipText = !\"\"", ControlName()));
			sb.AppendLine(ControlName() + " = !\"\"");
			if (!GenerateEvent)
				sb.Append(DisableLink());
			else
				sb.AppendLine(ControlName() + ".Visible = False");
			return sb.ToString();
		}

		#endregion Content Methods

		/// <summary>
		/// IActionImplementation asks for it, but only actions placed in an
		/// actions region are checked (CommonActions); a grid action is never in one, so, as in
		/// AttributeLinkAction, it is not supported.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			throw new NotSupportedException();
		}

		#region WebForm methods

		public override void AppendActionAbstractWebFormForLayoutGrid(StringBuilder sb, LayoutDefinitionActionsNode actDef)
		{
			var control = (_action as GarmeLin.SELDAZO.Common.CommonElements.CommonAction);
			string styleClass = actDef.DefaultButtonClass.ToString();
			// Unlike the image variant, the responsive class is joined with a space even when it
			// is empty.
			styleClass = styleClass + " " + WebLayoutHelper.GetResponsiveImageClass(control.GetShowInExtraSmall(), control.GetShowInSmall(), control.GetShowInMedium(), control.GetShowInLarge());
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add("title", control.GetTooltip());
			sb.Append(WebLayoutHelper.Button(ControlName(), styleClass, control.GetCaption(),
				EventName(), dic));
		}

		public override void AppendActionHTMLWebFormForLayoutGrid(StringBuilder sb, LayoutDefinitionActionsNode actDef)
		{
			var control = (_action as GarmeLin.SELDAZO.Common.CommonElements.CommonAction);
			string styleClass = actDef.DefaultButtonClass.ToString();
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add("title", control.GetTooltip());
			// The HTML variant adds no responsive class.
			sb.Append(WebForm.Button(ControlName(), styleClass, control.GetCaption(),
				EventName(), dic));
		}

		#endregion WebForm methods

	}
}
