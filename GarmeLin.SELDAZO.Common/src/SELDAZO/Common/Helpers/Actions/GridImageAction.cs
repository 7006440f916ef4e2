/*
 * Turns one action into an image column of a grid. It registers a BITMAP variable under the
 * action's name and writes start-up code that loads the image and sets the tooltip. It supplies
 * enable and disable code to GridAction's hooks and builds the column markup for both the HTML
 * form and the abstract layout. ControlName gives the control name for every generated line, so
 * all of them target the same control. The enable and disable code work as a pair: DisableCode may
 * swap in the disabled image, and EnableCode may load the normal image back.
 */
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Item;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
	public class GridImageAction : GridAction, IActionImplementation
	{
		public GridImageAction(GarmeLin.SELDAZO.Common.CommonElements.CommonAction action) : base(action) { }

		/// <summary>
		/// Inside a standard grid, except while the secondary grid is being generated, the column
		/// keeps the name GridAction chooses. Otherwise the action's own name is used, which is the
		/// variable DefineVariable registers. SELDAZOActionElement always reports IsInStandardGrid
		/// as false, so its image actions always take the action name.
		/// </summary>
		protected override string ControlName()
		{
			if ((_action as GarmeLin.SELDAZO.Common.CommonElements.CommonAction).IsInStandardGrid() &&
				!GeneratingSecondaryGrid)
			{
				return base.ControlName();
			}
			return _action.GetName();
		}

		/// <summary>
		/// Registers a BITMAP variable under the action's name; the column shows this variable.
		/// </summary>
		public void DefineVariable(IDictionary<string, string> varDefinitions)
		{
			Helper.AddVariable(varDefinitions, _action.GetName(),
				Variables.Basic(_action.GetName(), null, eDBType.BITMAP));
		}

		/// <summary>
		/// Writes the image load first and the tooltip second. The image comes straight from
		/// GetImage and LoadBitmap reads its Name, so the action needs an image by this point.
		/// </summary>
		public void InitializationCode(ref StringBuilder sb)
		{
			var control = _action as GarmeLin.SELDAZO.Common.CommonElements.CommonAction;

			sb.AppendLine(LoadBitmap(control.GetImage()));
			sb.AppendLine(string.Format("{0}.TooltipText = \"{1}\"", ControlName(),
				control.GetTooltip()));
		}

		public string ToHtml()
		{
			GarmeLin.SELDAZO.Common.CommonElements.CommonAction control = _action as GarmeLin.SELDAZO.Common.CommonElements.CommonAction;
			Dictionary<string, object> dictionaryProps = new Dictionary<string, object>();
			// ColAutoResize is always false, while ColWidth is set only for a non-zero width.
			// SELDAZOActionElement reports a fixed width of 14, so its column gets ColWidth 14.
			dictionaryProps["ColAutoResize"] = false;
			if (control.GetColumnWidth() != 0)
			{
				dictionaryProps["ColWidth"] = control.GetColumnWidth();
			}
			return WebForm.GridVariable(ControlName(), null, string.Empty, true, null, dictionaryProps);
		}

		/// <summary>
		/// Finds the image theme through the instance that owns the action. The action must be an
		/// IK2BInstanceElement whose instance implements IGetObjectTheme.
		/// </summary>
		private GarmeLin.SELDAZO.Common.SettingInterfaces.IImageTheme GetIImageTheme()
		{
			return ((_action as IK2BInstanceElement).Instance as IGetObjectTheme)
				.GetObjectTheme<GarmeLin.SELDAZO.Common.SettingInterfaces.IImageTheme>(_action as IK2BInstanceElement);
		}

		public string ToAbstractLayout()
		{
			GarmeLin.SELDAZO.Common.CommonElements.CommonAction control = _action as GarmeLin.SELDAZO.Common.CommonElements.CommonAction;
			Dictionary<string, object> dictionaryProps = new Dictionary<string, object>();
			// An image class set on the action wins; the theme's GridAction class applies only
			// when that class is null or empty.
			if (!String.IsNullOrEmpty(control.GetImageClass()))
				dictionaryProps["Class"] = control.GetImageClass();
			else
				dictionaryProps["Class"] = GetIImageTheme().GridAction;
			// The responsive column classes are computed from the overflow-menu setting and the
			// four screen-size flags.
			dictionaryProps["ColumnClass"] = WebLayoutHelper.GetResponsiveColumnClassesForAction(_action.GetK2BInstance().Model,
				(_action as IActionNoInsideCombo).GetMoveToOverflowMenu(), _action.GetShowInExtraSmall(), _action.GetShowInSmall(), _action.GetShowInMedium(), _action.GetShowInLarge()).GetValueForWebFormProperty();
			return WebLayoutHelper.SimpleGridVariable(ControlName(), null, string.Empty, null, dictionaryProps);
		}

		#region Content Methods

		protected override string EnableCode()
		{
			var control = (_action as GarmeLin.SELDAZO.Common.CommonElements.CommonAction);
			StringBuilder sb = new StringBuilder();
			// The link code comes first, then the image and the tooltip.
			sb.Append(EnableLink());
			// The normal image is loaded again only when a condition exists and a disabled image
			// is set, because only then can DisableCode have replaced it.
			if (_action.GetCondition() != string.Empty && control.GetDisabledImage() != null)
				sb.AppendLine(LoadBitmap(control.GetImage()));
			sb.AppendLine(ControlName() + ".TooltipText = \"" + control.GetTooltip() + "\"");
			// A _blank target is written onto the link only when no event is generated.
			if (control.GetTarget() == "_blank" && !GenerateEvent)
				sb.AppendLine(ControlName() + ".LinkTarget = !\"_blank\"");
			return sb.ToString();
		}

		protected override string DisableCode()
		{
			var control = (_action as GarmeLin.SELDAZO.Common.CommonElements.CommonAction);
			StringBuilder sb = new StringBuilder();
			// With no disabled image the normal image stays in place, and only the tooltip is
			// cleared and the control disabled.
			if (control.GetDisabledImage() != null)
				sb.AppendLine(LoadBitmap(control.GetDisabledImage()));
			sb.AppendLine(ControlName() + ".TooltipText = \"\"");
			sb.AppendLine(ControlName() + ".Enabled = False");
			sb.Append(DisableLink());
			return sb.ToString();
		}

		private string LoadBitmap(Artech.Genexus.Common.Objects.Image image)
		{
			// Produces a line such as Img.FromImage(Pic) for a control named Img and an image
			// named Pic.
			return string.Format("{0}.FromImage({1})", ControlName(), image.Name);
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
			// The responsive class is added only when it is not blank. For example, default class
			// A with responsive class B gives "A B", while an empty responsive class leaves just
			// "A".
			string imgClass = actDef.DefaultImageClass.ToString();
			string responseImageClass = WebLayoutHelper.GetResponsiveImageClass(control.GetShowInExtraSmall(), control.GetShowInSmall(), control.GetShowInMedium(), control.GetShowInLarge());
			if (!string.IsNullOrWhiteSpace(responseImageClass))
				imgClass = imgClass + " " + responseImageClass;
			Artech.Genexus.Common.Objects.Image img = control.GetImage();
			// With no image the key stays an empty string, so no image key is read.
			string imgNameKey = string.Empty;
			if (img != null)
				imgNameKey = img.Key.ToString();
			Dictionary<string, object> dic = new Dictionary<string, object>();
			// The tooltip goes in as title and the event name as eventGX; the action name is added
			// as alt only when it is not null.
			dic.Add("title", _action.GetTooltip());
			dic.Add("eventGX", EventName());
			if (_action.GetName() != null)
				dic.Add("alt", _action.GetName());
			sb.Append(WebLayoutHelper.Image(ControlName(), imgClass, imgNameKey, dic));
		}

		public override void AppendActionHTMLWebFormForLayoutGrid(StringBuilder sb, LayoutDefinitionActionsNode actDef)
		{
			var control = (_action as GarmeLin.SELDAZO.Common.CommonElements.CommonAction);
			// The HTML variant adds no responsive class and passes the tooltip as an argument of
			// WebForm.Image instead of as a title entry.
			string imgClass = actDef.DefaultImageClass.ToString();
			Artech.Genexus.Common.Objects.Image img = control.GetImage();
			string imgNameKey = string.Empty;
			if (img != null)
				imgNameKey = img.Key.ToString();
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add("eventGX", EventName());
			if (_action.GetName() != null)
				dic.Add("alt", _action.GetName());
			sb.Append(WebForm.Image(ControlName(), imgClass, imgNameKey, null, control.GetTooltip(), dic));
		}
		#endregion WebForm methods

	}
}
