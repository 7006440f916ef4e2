/*
 * Defaults the display-page-count setting for a grid element from the model's grid settings. A
 * null setting reports no default.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class DisplayPageCountResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElementAttributes currentPatternInstanceElementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
            PatternInstance instance = currentPatternInstanceElementAttributes.Element.Instance as PatternInstance;
            // Only elements of type WorkWith use the main grid setting. Every other type, such as
            // a nested grid, uses the sub work-with grid setting.
            if (currentPatternInstanceElementAttributes.Element.Type == "WorkWith")
            {
                value = GarroTixSettings.Get(instance.Model).Grid.WorkWithGrid.DisplayPageCount;
            }
            else
            {
                value = GarroTixSettings.Get(instance.Model).Grid.SubWorkWithGrid.DisplayPageCount;
            }
            return value != null;
        }

        #endregion

        #region IResolver Members

        public string[] GetDependencies()
        {
            // Returns null, so no dependencies are declared.
            return null;
        }

        #endregion
    }
}
