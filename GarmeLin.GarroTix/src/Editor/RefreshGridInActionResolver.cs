/*
 * Supplies the default and the visibility for an action's grid-refresh flag, judged from the name
 * of its great-grandparent element and from model-wide general settings.
 */
namespace GarmeLin.GarroTix.Editor
{
		internal class RefreshGridInActionResolver : Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver, Artech.Common.Properties.IVisibleResolver
		{
				public bool GetDefaultValue(Artech.Common.Properties.IPropertyBag properties, out object value)
				{
						Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes patternInstanceElementAttributes = ((Artech.Common.Properties.PropertyManager)properties).Owner as Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes;
						Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings settings = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get((patternInstanceElementAttributes.Element.Instance as Artech.Packages.Patterns.Objects.PatternInstance).Model);
						// The great-grandparent is compared by Name, not Type, against the
						// lowercase "general" and "paralelTransaction". For those two, refresh
						// defaults to false.
						if (patternInstanceElementAttributes.Element.Parent.Parent.Parent.Name == "general" || patternInstanceElementAttributes.Element.Parent.Parent.Parent.Name == "paralelTransaction")
						{
								value = false;
						}
						else
						{
								// Elsewhere the model-wide DefaultActionRefreshInGridValue setting
								// decides.
								value = settings.GetPropertyValue<bool>("DefaultActionRefreshInGridValue");
						}
						return true;
				}

				public string[] GetDependencies()
				{
						return null;
				}

				public bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
				{
						Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes patternInstanceElementAttributes = ((Artech.Common.Properties.PropertyManager)properties).Owner as Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes;
						// The flag is shown only when the web user experience is Smooth and the
						// great-grandparent is neither "general" nor "paralelTransaction". These
						// are the same two names for which the default is forced to false.
						if (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get((patternInstanceElementAttributes.Element.Instance as Artech.Packages.Patterns.Objects.PatternInstance).Model).GetPropertyValue<Artech.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Artech.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth && patternInstanceElementAttributes.Element.Parent.Parent.Parent.Name != "general" && patternInstanceElementAttributes.Element.Parent.Parent.Parent.Name != "paralelTransaction")
								return true;
						return false;
				}
		}
}
