/*
 * Defaults the responsive two-pane sub work-with layout reference to
 * ResponsiveSubWorkWithTwoPaneLayout from the model's GarroTix settings. The property is shown
 * only when generating responsive and EditMode is exactly Master Detail. That is the Master Detail
 * counterpart of SubWorkWithAbstractLayoutResolver, which needs EditMode to differ from it.
 * GetDependencies names EditMode, which IsVisible reads.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using System.Windows.Forms;
using GarmeLin.SELDAZO.Common.Helpers;
using System.ComponentModel;
using Artech.Common.Framework;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Descriptors;
using System.Drawing.Design;
using Artech.Architecture.Common.Objects;
using PropertyManager = Artech.Common.Properties.PropertyManager;

namespace GarmeLin.GarroTix.Editor
{
	class SubWorkWithMasterDetailAbstractLayoutResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			var attributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			// Uses the responsive two-pane layout from the model's GarroTix settings.
			WebPanel dp = GarroTixSettings.Get((attributes.Element.Instance as PatternInstance).Model).Layout.ResponsiveSubWorkWithTwoPaneLayout;
			// A null panel leaves value null and the method returns false; otherwise the panel's
			// Key becomes the reference.
			if (dp != null)
				value = new KBObjectReference(dp.Key);
			return value != null;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			var attributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;

			//Check the EditMode to use the same condition as Target resolver
			if ((GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties)) &&
				(attributes.Element.Attributes["EditMode"].ToString() == "Master Detail"))
				return true;

			// Hidden whenever generation is not responsive or EditMode is any other text than
			// Master Detail.
			return false;
		}

		public string[] GetDependencies()
		{
			return new string[] { "webFormDefaults", "EditMode" };
		}
	}
}
