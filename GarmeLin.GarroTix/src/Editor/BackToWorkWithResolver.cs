/*
 * Supplies editor defaults for the back-to-work-with flag and its caption, reading the flag from
 * the Template settings and the caption from the Labels settings of the model's GarroTixSettings.
 * Each resolver reaches the model by casting the property bag to PropertyManager and following
 * Owner, Element and Instance. The caption resolver is shown only while backToWorkWith is true,
 * and it declares that property as a dependency so its visibility is recomputed when the property
 * changes.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Framework.Commands;

namespace GarmeLin.GarroTix.Editor
{
	internal class BackToWorkWithResolver : IDefaultResolver
	{
		#region IDefaultResolver Members

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstance pattern = ((((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance);
			value = GarroTixSettings.Get(pattern.Model).Template.BackToWorkWithEnabled;
			// A default is reported only when the setting yields a value; a null setting means no
			// default.
			return value != null;
		}

		#endregion

		#region IResolver Members

		public string[] GetDependencies()
		{
			return null;
		}
		#endregion
	}

	internal class BackToWorkWithCaptionResolver : IDefaultResolver, IVisibleResolver
	{

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			PatternInstanceElement element = (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element;
			value = GarroTixSettings.Get(element.Instance.Model).Labels.BackToWorkWithCaption;

			return value != null;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return properties.GetPropertyValue<bool>("backToWorkWith");
		}

		public string[] GetDependencies()
		{
			return new string[] { "backToWorkWith" };
		}
	}
}
