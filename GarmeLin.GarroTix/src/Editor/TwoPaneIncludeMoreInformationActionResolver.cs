/*
 * Defaults a property to the model's GarroTix setting for the More Information action in
 * transactions. It shows the property only when the parent element's EditMode is TwoPane.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;


namespace GarmeLin.GarroTix.Editor
{
    internal class TwoPaneIncludeMoreInformationActionResolver : IDefaultResolver, IVisibleResolver

    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            GarroTixSettings settings = GarroTixSettings.Get(((properties as PropertyManager).Owner as  PatternInstanceElementAttributes).Element.Instance.Model);
            value = settings.Transaction.IncludeMoreInformationAction;
            // Reports that a default exists whatever the setting holds.
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }

        public bool IsVisible(IPropertyBag properties)
        {
            // Checks the parent element, not the edited element itself.
            return ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Parent.Attributes["EditMode"].ToString() == "TwoPane";
        }
    }
}
