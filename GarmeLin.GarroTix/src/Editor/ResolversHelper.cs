/*
 * Static helpers for pattern-editor code: one recovers a pattern element from its property bag,
 * one picks one of three values by the knowledge base's translation language, and one finds the
 * transaction a grid element relates to.
 */
using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	public static class ResolversHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static PatternInstanceElement GetPatternElement(IPropertyBag properties)
		{
			// If the bag is not a PropertyManager or its owner is not
			// PatternInstanceElementAttributes, an `as` cast yields null and this line throws
			// NullReferenceException.
			return ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object GetLanguageResolver(KBModel model, object englishValue, object spanishValue, object portugueseValue)
		{
			string text = model.KB.Properties.GetPropertyValue<LanguageReference>("TranslateToLanguageId").ObjName;
			switch (text)
			{
			case "Spanish":
				return spanishValue;
			case "English":
				return englishValue;
			case "Portuguese":
				return portugueseValue;
			// Any other language name, such as French, falls back to the English value.
			default:
				return englishValue;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Transaction FindRelatedTransaction(PatternInstanceElement gridElement)
		{
			if (gridElement == null)
			{
				return null;
			}
			if (gridElement.Name == "workWith")
			{
				return gridElement.Instance.Parent as Transaction;
			}
			if (gridElement.Name == "subWorkWith")
			{
				// A sub work-with element holds its transaction in an attribute, not in the
				// instance's parent; any other element name yields null.
				return gridElement.Attributes["relatedTransaction"] as Transaction;
			}
			return null;
		}
	}
}
