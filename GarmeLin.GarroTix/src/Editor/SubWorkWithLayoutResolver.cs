/*
 * Defaults the non-responsive sub work-with layout reference to SubWorkWithLayout from the model's
 * GarroTix settings. The property is shown only when the model is not generating responsive and
 * EditMode is not Master Detail, the opposite responsive check from
 * SubWorkWithAbstractLayoutResolver. GetDependencies names EditMode, which IsVisible reads.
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
	class SubWorkWithLayoutResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			
			var attributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			// Element.Instance must be a PatternInstance; otherwise patternInstance is null and
			// reading Model below throws NullReferenceException.
			PatternInstance patternInstance = attributes.Element.Instance as PatternInstance;
			value = null;
			WebPanel dp = GarroTixSettings.Get(patternInstance.Model).Layout.SubWorkWithLayout;
			// Only a configured panel yields a reference, built from its Key; otherwise the method
			// returns false.
			if (dp != null)
				value = new KBObjectReference(dp.Key);
			return value != null;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			var attributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;

			//Check the EditMode to use the same condition as Target resolver
			if (!GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties) && 
				(attributes.Element.Attributes["EditMode"].ToString() != "Master Detail"))
				return true;
			// Responsive generation or Master Detail editing hides this property in favour of a
			// sibling resolver.
			return false;
		}

		public string[] GetDependencies()
		{
			return new string[] { "webFormDefaults", "EditMode" };
		}
	}
}
