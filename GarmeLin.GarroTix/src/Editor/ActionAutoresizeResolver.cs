/*
 * Defaults the popup autoresize flag to the model-wide PopUpAutoresize general setting, and always
 * reports a value.
 */
namespace GarmeLin.GarroTix.Editor
{
		internal class ActionAutoresizeResolver : Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver
		{
				public string[] GetDependencies()
				{
						return null;
				}

				public bool GetDefaultValue(Artech.Common.Properties.IPropertyBag properties, out object value)
				{
						// Requires a PropertyManager owned by pattern element attributes, so that
						// the element's model can be reached.
						Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes paramAttri = ((Artech.Common.Properties.PropertyManager)properties).Owner as Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes;
						Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings generalSettings = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get((paramAttri.Element.Instance as Artech.Packages.Patterns.Objects.PatternInstance).Model);
						value = generalSettings.GetPropertyValue<bool>("PopUpAutoresize");
						return true;
				}
		}
}
