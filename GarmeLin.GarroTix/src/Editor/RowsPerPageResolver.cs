/*
 * Takes the default rows per page from the model's GarroTix grid settings.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class RowsPerPageResolver : IDefaultResolver
	{

		public bool GetDefaultValue(IPropertyBag properties, out object value)          
		{
			PatternInstanceElementAttributes owner = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			PatternInstance instance = owner.Element.Instance as PatternInstance;

			// A parent named "workWith" uses the WorkWith grid page size; any other parent uses
			// the SubWorkWith one.
			if (owner.Element.Parent.Name == "workWith")
			{			
				value = GarroTixSettings.Get(instance.Model).Grid.WorkWithGrid.Page;
			}			
			else
			{			
				value = GarroTixSettings.Get(instance.Model).Grid.SubWorkWithGrid.Page;
			}		


			// value is null only when the chosen Page setting is null.
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
