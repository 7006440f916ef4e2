namespace GarmeLin.GarroTix.Editor
{
		/// <summary>
		/// Takes the default for popup autoresize straight from the general settings of the
		/// instance's model.
		/// </summary>
		internal class ActionAutoresizeResolver : Jalnora.Common.Properties.IDefaultResolver, Jalnora.Common.Properties.IResolver
		{
				public string[] GetDependencies()
				{
						return null;
				}

				public bool GetDefaultValue(Jalnora.Common.Properties.IPropertyBag properties, out object value)
				{
						Jalnora.Packages.Patterns.Objects.PatternInstanceElementAttributes paramAttri = ((Jalnora.Common.Properties.PropertyManager)(((Jalnora.Common.Properties.IPropertyBag)(properties)))).Owner as Jalnora.Packages.Patterns.Objects.PatternInstanceElementAttributes;
						Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings generalSettings = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.Get(((Jalnora.Architecture.Common.Objects.KBObject)(((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)(paramAttri.Element)).Instance as Jalnora.Packages.Patterns.Objects.PatternInstance)).Model);
						// No per-action logic applies: every action in the model gets the same
						// setting value.
						value = ((Jalnora.Common.Properties.PropertiesObject)(generalSettings)).GetPropertyValue<bool>("PopUpAutoresize");
						return true;
				}
		}
}
