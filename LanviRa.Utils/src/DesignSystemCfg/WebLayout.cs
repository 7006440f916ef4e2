/*
 * A design-system reference to a WebPanel, with optional names of form and grid component samples.
 * Each sample is fetched through a RefToWebPanel that is created on first request and cached. Get
 * narrows the base lookup to WebPanel.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Helpers;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class WebLayout : RefToXpz
	{
		public WebLayout() :
			base(typeof(WebPanel).GUID)
		{
		}

		[XmlAttribute("formComponentSample")]
		public string FormComponentSampleName;
		[XmlAttribute("gridComponentSample")]
		public string GridComponentSampleName;

		RefToWebPanel formComponentLayout = null;
		RefToWebPanel gridComponentLayout = null;

		/// <summary>
		/// Returns null when no sample name is set. The cached reference is built from the name at
		/// the first call, so changing FormComponentSampleName later does not change what this
		/// returns.
		/// </summary>
		public WebPanel FormComponentSample(KBModel model)
		{
			if (this.FormComponentSampleName == null)
				return null;
			if (this.formComponentLayout == null)
				this.formComponentLayout = new RefToWebPanel(this.FormComponentSampleName);
			return this.formComponentLayout.Get(model);
		}
		/// <summary>
		/// Follows the same rules as FormComponentSample, using GridComponentSampleName and its own
		/// cache.
		/// </summary>
		public WebPanel GridComponentSample(KBModel model)
		{
			if (this.GridComponentSampleName == null)
				return null;
			if (this.gridComponentLayout == null)
				this.gridComponentLayout = new RefToWebPanel(this.GridComponentSampleName);
			return this.gridComponentLayout.Get(model);
		}

		/// <summary>
		/// This hides the base Get instead of overriding it. A caller holding a RefToXpz reference
		/// gets the KBObject version. The cast yields null if the object is not a WebPanel.
		/// </summary>
		public new WebPanel Get(KBModel model)
		{
			return base.Get(model) as WebPanel;
		}
	}
}
