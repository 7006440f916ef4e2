/*
 * Property visibility resolver that hides the properties it is attached to: IsVisible always
 * returns false and it declares no dependencies.
 */
namespace SELDAZO.Packages.SELDAZOCommonProperties
{
    public class InvisibleResolver : Artech.Common.Properties.IVisibleResolver
    {
        public InvisibleResolver() { }

        public string[] GetDependencies()
        {
            return null;
        }

        public bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
        {
            return false;
        }
    }
}
