/*
 * Base for resolvers whose default is a label in three languages. Subclasses supply the English,
 * Spanish and Portuguese text, and GetDefaultValue passes all three, with the owner's model, to
 * DefaultInteractionHelper.GetLanguageResolver, always reporting that a value was found.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	public abstract class GenericLabelResolver : IDefaultResolver
	{
		protected abstract string EnglishLabel { get; }

		protected abstract string SpanishLabel { get; }

		protected abstract string PortugueseLabel { get; }

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			value = DefaultInteractionHelper.GetLanguageResolver(model, EnglishLabel, SpanishLabel, PortugueseLabel);
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
