/*
 * Resolves the required-field message property. Its default is the required-message label from the
 * model's ValriRexSettings. It is shown only for nodes marked Required and not readOnly, for which
 * RequiredResolver also says the Required property applies.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{	
	public class RequiredMessageResolver : IDefaultResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstance instance = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
            value = ValriRexSettings.Get(instance.Model).Labels.RequiredMessage;
            return value != null;
        }

		public bool IsVisible(IPropertyBag properties)
		{
			return (properties.GetPropertyValue<bool>("Required") && 
				!properties.GetPropertyValue<bool>("readOnly") &&
				RequiredResolver.RequiredPropertyIsVisible(properties));
		}

		/// <summary>
		/// Built once from "Required" plus RequiredResolver's list, so it follows any change made
		/// there.
		/// </summary>
		private static readonly string[] dependencies = new string[] { "Required" }.Concat(RequiredResolver.GetRequiredPropertyDependencies()).ToArray();
		public string[] GetDependencies()
        {
			return dependencies;
		}
	}
}
