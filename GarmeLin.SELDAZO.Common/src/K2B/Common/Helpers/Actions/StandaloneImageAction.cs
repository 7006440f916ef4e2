/*
 * Renders a standalone action as a clickable image, both as web form HTML and as abstract layout.
 * The image's CSS class merges the action's own image class with the theme's action class. The
 * tooltip and visibility snippets match those of the button version.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Actions;


namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
	public class StandaloneImageAction : StandaloneAction, IActionImplementation
	{
		public StandaloneImageAction(CommonAction action)
			: base(action)
		{
		}

		private IImageTheme GetIImageTheme()
		{
			// Always resolves the theme through the owning instance, with no fallback to the
			// element's own theme as the button version has.
			return ((_action as IK2BInstanceElement).Instance as IGetObjectTheme).GetObjectTheme<IImageTheme>(_action as IK2BInstanceElement);
		}

		public string ToHtml()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// The alt attribute is added only when alternate text is non-empty.
			if (!string.IsNullOrEmpty(Action.GetAlternateText()))
			{
				properties["alt"] = Action.GetAlternateText();
			}
			return WebForm.Image(
					this.ControlName(),
					GarmeLin.SELDAZO.Common.Helper.MergeProperty(Action.GetImageClass(), GetIImageTheme().Action),
					Action.GetImageName(),
					this.EventName(),
					Action.GetTooltip(),
					properties
				);
		}

		public string ToAbstractLayout()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// In the layout form, the event and tooltip travel as eventGX and title properties,
			// whereas ToHtml passes them as arguments.
			properties["eventGX"] = this.EventName();
			properties["title"] = Action.GetTooltip();
			if (!string.IsNullOrEmpty(Action.GetAlternateText()))
			{
				properties["alt"] = Action.GetAlternateText();
			}

			string imageClass = GarmeLin.SELDAZO.Common.Helper.MergeProperty(Action.GetImageClass(), GetIImageTheme().Action);

			string responsiveImageClass = WebLayoutHelper.GetResponsiveImageClass(Action.GetShowInExtraSmall(),
				Action.GetShowInSmall(), Action.GetShowInMedium(), Action.GetShowInLarge());
			// The responsive class is appended only when non-blank, so "A" plus "B" becomes "A B"
			// and "A" plus an empty string stays "A" with no trailing space.
			if (!string.IsNullOrWhiteSpace(responsiveImageClass))
			{
				imageClass = $"{imageClass} {responsiveImageClass}";
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
			// With no image object, "none" is passed as the image reference; otherwise the image's
			// key is converted to a string.
			if (Action.GetImage() == null)
			{
				sb.Append(WebLayoutHelper.Image(this.ControlName(),
												imageClass,
												"none",
												properties
											  ));
			}
			else
			{
				sb.Append(WebLayoutHelper.Image(this.ControlName(),
												imageClass,
												Action.GetImage().Key.ToString(),
												properties
											  ));
			}
			sb.Append(WebLayoutHelper.EndTableCell());

			return sb.ToString();
		}

		public void DefineVariable(IDictionary<string, string> varDefinitions)
		{
		}

		public void InitializationCode(ref StringBuilder sb)
		{
			sb.AppendLine(String.Format("{0}.TooltipText = \"{1}\"", ControlName(), Action.GetTooltip()));
		}

		protected override string EnableCode()
		{
			return ControlName() + ".Visible = True" + Environment.NewLine;
		}

		protected override string DisableCode()
		{
			// Disabling hides the image by setting Visible to False.
			return ControlName() + ".Visible = False";
		}

		protected string ControlName()
		{
			return Action.GetName();
		}

		public string GetVisibilityCheckCondition()
		{
			return ControlName() + ".Visible = True";

		}
	}
}
