/*
 * Supplies the headers and footers step of the Design System wizard: on activation it points the
 * preview at the selected layout set's non-grid sample layout and its form and grid samples before
 * the base page activates, and it offers only the Headers item groups of the shared wizard state.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.UI.HtmlWizard;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Objects ;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using K2B = Jalnora.SELDAZO.Common ;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.UI;
using Artech.Genexus.Common.Parts.Layout;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Artech.Common.Diagnostics;
using System.Collections;
using LanviRa.Utils.DesignSystemCfg;
using Json = Newtonsoft.Json.Linq;
using LanviRa.KBUtilities.DesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	/// <summary>
	/// Works on the same State object as the other wizard pages, passing it unchanged to
	/// SpacingPage.
	/// </summary>
	public class HeadersAndFootersPage : SpacingPage
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HeadersAndFootersPage(State result) : base(result) { }
		public override string Description { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return "Headers and footers"; } }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			// The master page check runs before any preview setup below.
			LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.CheckMasterPage(Result);		
			// The non-grid sample layout fills the content placeholder. It may be null here,
			// as in the two calls below.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);				

			// Clearing first means this activation sets its own two samples.
			Result.PreviewProvider.ClearSampleComponents();

			// "General" gets the form sample and "SubWW" the grid sample, both taken from the same
			// non-grid layout.
			Result.PreviewProvider.AddSampleComponent("General", 
				Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model)); 
			Result.PreviewProvider.AddSampleComponent("SubWW", 
				Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model)); 
			
			// Base activation comes last, once the preview provider is set up for this page.
			base.OnActivate();
		}

        public override IEnumerable<ItemsGroup> ItemsGroups
        {
            // Where is lazy, so Result.ItemsGroups is filtered again on every enumeration.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Headers); }
        }
    }
}
