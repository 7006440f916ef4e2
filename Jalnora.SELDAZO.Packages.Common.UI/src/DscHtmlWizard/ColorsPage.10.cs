/*
 * Builds the colors step of an HTML wizard. The constructor pairs the page with a
 * JavascriptMethods bridge and a ColorsPageHtml generator, and Html simply returns that
 * generator's markup. OnActivate prepares the shared preview provider with the sample layout,
 * color variant and sample components, then pushes the stored scheme to the page through the
 * bridge before the base activation runs.
 */
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.DesignSystemOptions;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Threading;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class ColorsPage : LanviRa.Utils.UI.HtmlWizard.Page
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ColorsPage(State result) : base(result, new JavascriptMethods())
		{
			OptionsPageHtml = new ColorsPageHtml(this);
		}
		public override string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Colors";
			}
		}

		public override string Html
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return OptionsPageHtml.Html;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
			// Clearing first stops components from an earlier activation piling up next to the new
			// General and SubWW samples.
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
			base.OnActivate();
		}
	}
}
