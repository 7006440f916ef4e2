/*
 * Base for resolvers whose default is a label in one of three languages. Subclasses supply
 * English, Spanish and Portuguese text, and GetDefaultValue passes all three, with the model, to a
 * helper that produces the value. No dependencies are declared.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.RaltaVio.Editor
{
	internal abstract class GenericLabelResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			// The three abstract properties are read on every call, so subclasses may compute them
			// instead of storing them.
			value = DefaultInteractionHelper.GetLanguageResolver(model, EnglishLabel, SpanishLabel, PortugueseLabel);
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}

		protected abstract string EnglishLabel { get; }
		protected abstract string SpanishLabel { get; }
		protected abstract string PortugueseLabel { get; }
	}
}
