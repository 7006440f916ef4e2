/*
 * Renders a standalone action as a button, both as web form HTML and as abstract layout, and emits
 * code snippets that set its tooltip and toggle its visibility. GetPropertiesForControl computes
 * the caption, CSS class and title attribute that both renderers share. When the action has no
 * explicit button class, the theme supplies a normal or a big button class depending on the
 * caption's length. The control is named after the action.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Actions;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
	public class StandaloneButtonAction : StandaloneAction, IActionImplementation
	{
		public StandaloneButtonAction(CommonAction action)
			: base(action)
		{
		}

		/// <summary>
		/// Prefers the theme resolved through the owning instance; a SELDAZOActionElement's own theme
		/// is used only when the instance cannot supply one. Returns null otherwise.
		/// </summary>
		private ISettingsThemeElement GetSettingsThemeElement()
		{
			IGetObjectTheme getObjectTheme = (_action as IK2BInstanceElement).Instance as IGetObjectTheme;
			if (getObjectTheme != null)
			{
				return getObjectTheme.GetObjectTheme<ISettingsThemeElement>(_action as IK2BInstanceElement);
			}
			else if (_action is SELDAZOActionElement)
			{
				return (_action as SELDAZOActionElement).ISettingsThemeElement;
			}
			return null;
		}

		public void GetPropertiesForControl(out Dictionary<string, object> properties, out string validTheme, out string validCaption)
		{
			// The caption comes from MergeProperty over the action's caption and its name.
			validCaption = GarmeLin.SELDAZO.Common.Helper.MergeProperty(this._action.GetCaption(), this._action.GetName());

			validTheme = Action.GetButtonClass();
			if (string.IsNullOrEmpty(validTheme))
			{
				ISettingsThemeElement settingsTheme = GetSettingsThemeElement();
				validTheme = (settingsTheme as IButtonTheme).Button;
				// The comparison uses >=, so with BigButtonLength 10 a 12-character caption such
				// as "Save changes" gets BigButton, exactly 10 characters also gets BigButton, and
				// "Save" keeps Button.
				if (validCaption.Length >= (settingsTheme as IButtonTheme).BigButtonLength)
				{
					validTheme = (settingsTheme as IButtonTheme).BigButton;
				}
			}

			properties = new Dictionary<string, object>();
			// The tooltip becomes the HTML title attribute.
			properties.Add("title", this._action.GetTooltip());
		}

		public string ToHtml()
		{
			Dictionary<string, object> properties;
			string nVarTheme, nVarCaption;
			this.GetPropertiesForControl(out properties, out nVarTheme, out nVarCaption);

			return WebForm.Button(
				this.ControlName(),
				nVarTheme,
				nVarCaption,
				this.EventName(), properties);
		}
		public string ToAbstractLayout()
		{
			Dictionary<string, object> properties;
			string nVarTheme, nVarCaption;
			this.GetPropertiesForControl(out properties, out nVarTheme, out nVarCaption);
			// Appends the responsive visibility classes. Trim removes the trailing space left when
			// the helper returns an empty string.
			nVarTheme = nVarTheme + " " + WebLayoutHelper.GetResponsiveImageClass(Action.GetShowInExtraSmall(), Action.GetShowInSmall(), Action.GetShowInMedium(), Action.GetShowInLarge());
			nVarTheme = nVarTheme.Trim();
			StringBuilder sb = new StringBuilder();
			// The button is wrapped in a table cell carrying the action-container class.
			sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
			sb.Append(WebLayoutHelper.Button(
				this.ControlName(),
				nVarTheme,
				nVarCaption,
				this.EventName(), properties));
			sb.Append(WebLayoutHelper.EndTableCell());

			return sb.ToString();
		}

		/// <summary>
		/// Buttons need no extra variables, so nothing is added.
		/// </summary>
		public void DefineVariable(IDictionary<string, string> varDefinitions)
		{
		}

		public void InitializationCode(ref StringBuilder sb)
		{
			// The tooltip is inserted between quotes as is.
			sb.AppendLine(string.Format("{0}.TooltipText = \"{1}\"", ControlName(), Action.GetTooltip()));
		}

		protected string ControlName()
		{
			return this._action.GetName();
		}

		/// <summary>
		/// Enabling and disabling toggle Visible, so a disabled button is hidden rather than greyed
		/// out.
		/// </summary>
		protected override string EnableCode()
		{
			return ControlName() + ".Visible = True" + Environment.NewLine;
		}

		protected override string DisableCode()
		{
			return ControlName() + ".Visible = False";
		}

		public string GetVisibilityCheckCondition()
		{
			// Uses the same text as EnableCode, minus the newline, so it can serve as a condition
			// expression.
			return ControlName() + ".Visible = True";
		}
	}
}
