/*
 * A wizard page for choosing a mobile design system preset. Its HTML is built once from a
 * ThemesPageHtml template and cached. A JavascriptMethods object, exposed under the
 * "mobileDSCTheme" namespace, holds a back-reference to the page. On activation it picks the
 * preset named in the container's MobileDSCOptions, or the first available one, and loads that
 * preset into those options. It then renders the preview HTML into the page's preview frame and
 * writes the preset description into the "presetDescription" element.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public partial class ThemesPage : Page
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object TransformText(object html)
		{
			return ((ThemesPageHtml)html).TransformText();
		}

		/// <summary>
		/// Each page gets its own JavascriptMethods instance, whose Page is set only through
		/// Parent; Initialize needs it to reach the container.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ThemesPage(Container container) : base(container, new JavascriptMethods())
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeMethods(object methods)
		{
			((JavascriptMethods)methods).Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			// The preset is loaded and the preview rendered before the base activation runs.
			InitializeMethods(((WebPage)this).JavascriptMethodsClass);
			base.OnActivate();
		}

		public override string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Design System";
			}
		}

		public override string Html
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The template is transformed only on first access. Later calls return the cached
				// string even if the options change.
				if (m_html == null)
				{
					m_html = (string)TransformText(new ThemesPageHtml(this));
				}
				return m_html;
			}
		}

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public JavascriptMethods()
			{
			}

			public string JsNamespace
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return "mobileDSCTheme";
				}
			}

			public WebPage Parent
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					// A WebPage that is not a ThemesPage makes this cast throw
					// InvalidCastException.
					this.Page = (ThemesPage)value;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void Initialize()
			{
				// The options come from Page.MobileDSCContainer.Result, so Parent must have been
				// set before this runs.
				string presetName = ((MobileDSCOptions)GetResult(GetContainer(this.Page))).PresetName;
				if (IsEmpty(presetName))
				{
					// With no stored name, the first preset's name is used, and SelectPreset then
					// looks it up again by name.
					this.SelectPreset(Enumerable.FirstOrDefault<Preset>(MobileDSCController.GetAllPresetOptions()).Name);
				}
				else
				{
					this.SelectPreset(presetName);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SelectPreset(string presetName)
			{
				// The match is on exact, case-sensitive name equality, and the first match wins if
				// names repeat.
				this.SelectedPreset = Enumerable.FirstOrDefault<Preset>(MobileDSCController.GetAllPresetOptions(), (Preset p) => p.Name == presetName);
				if (this.SelectedPreset == null)
				{
					// An unknown name falls back to the first preset. For example, a stored "X"
					// that is not in the list selects the first preset.
					this.SelectedPreset = Enumerable.FirstOrDefault<Preset>(MobileDSCController.GetAllPresetOptions());
				}
				// The options are overwritten from the preset before UpdateSelectedPreset builds
				// the preview, so the preview shows the newly loaded values.
				LoadFromPreset(GetResult(GetContainer(this.Page)), this.SelectedPreset);
				this.UpdateSelectedPreset();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void UpdateSelectedPreset()
			{
				// The preview is built from the current options and the KB service's current
				// model, then written into the page's PreviewFrame.
				SetHtml(this.Page, GetPreview(GetResult(GetContainer(this.Page)), GetCurrentModel(GetKBService())), GetPreviewFrame(this.Page));
				// The description comes from SelectedPreset, so this requires a preset to have
				// been selected first.
				SetText(this.Page, "presetDescription", ((Preset)this.SelectedPreset).Description);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetContainer(object page)
			{
				return ((Page)page).MobileDSCContainer;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetResult(object container)
			{
				return ((Container)container).Result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsEmpty(object text)
			{
				// Null and "" both count as empty.
				return string.IsNullOrEmpty((string)text);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void LoadFromPreset(object options, object preset)
			{
				((MobileDSCOptions)options).LoadFromPreset((Preset)preset);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetKBService()
			{
				return UIServices.KB;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetCurrentModel(object kbService)
			{
				return ((IKBService)kbService).CurrentModel;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetPreview(object options, object model)
			{
				return MobileDSCController.GetPreview((MobileDSCOptions)options, (KBModel)model);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetPreviewFrame(object page)
			{
				return ((LanviRa.Utils.UI.HtmlWizard.Page)page).PreviewFrame;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetHtml(object page, object html, object frame)
			{
				((LanviRa.Utils.UI.HtmlWizard.Page)page).SetHtml((string)html, (CefSharp.IFrame)frame);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetText(object page, object id, object text)
			{
				((WebPage)page).SetText((string)id, (string)text);
			}
		}
	}
}
