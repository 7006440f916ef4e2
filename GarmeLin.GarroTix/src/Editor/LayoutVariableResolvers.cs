/*
 * Holds three visibility resolvers keyed on the element's source property. The based-on and
 * load-from-attribute properties show only when source is Variable, and the attribute property
 * only when source is Attribute.
 */
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
	public class LayoutVariableBasedOnResolver : IVisibleResolver
	{
		/// <summary>
		/// Each class shares one static array across its instances, naming source as the only
		/// dependency.
		/// </summary>
		static string[] dependencies = new string[] { "source" };
		public string[] GetDependencies()
		{
			return dependencies;
		}
		public bool IsVisible(IPropertyBag properties)
		{
			return (properties.GetPropertyValue<string>("source") == "Variable");
		}
	}
	public class LayoutVariableLoadFromAttributeResolver : IVisibleResolver
	{
		static string[] dependencies = new string[] { "source" };
		public string[] GetDependencies()
		{
			return dependencies;
		}
		public bool IsVisible(IPropertyBag properties)
		{
			return (properties.GetPropertyValue<string>("source") == "Variable");
		}
	}
	public class LayoutVariableAttributeResolver : IVisibleResolver
	{
		static string[] dependencies = new string[] { "source" };
		public string[] GetDependencies()
		{
			return dependencies;
		}
		public bool IsVisible(IPropertyBag properties)
		{
			return (properties.GetPropertyValue<string>("source") == "Attribute");
		}
	}
}
