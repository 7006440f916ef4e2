/*
 * Validation resolver that accepts only non-blank strings and returns the dependency names given
 * at construction unchanged. A value that is not a string fails, because the cast turns it into
 * null.
 */
using Artech.Common.Properties;

namespace LanviRa.Utils
{
	public class NotEmptyStringPropertyValidResolver : IValidResolver
	{
		private readonly string[] dependencies;

		public NotEmptyStringPropertyValidResolver(string[] dependencies)
		{
			this.dependencies = dependencies;
		}

		public string[] GetDependencies()
		{
			return dependencies;
		}

		public bool IsValid(Artech.Common.Properties.IPropertyBag propertyBag, object value)
		{
			return !string.IsNullOrWhiteSpace(value as string);
		}
	}
}
