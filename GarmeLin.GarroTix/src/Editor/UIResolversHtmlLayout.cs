/*
 * Supplies default values for layout properties of pattern instance elements. Each of the eight
 * resolvers follows the same path: it starts from the property bag, goes to the owning element's
 * pattern settings, and takes the knowledge base model. It then asks DefaultInteractionHelper for
 * a layout with a fixed name in that model. Four resolvers use GetHtmlLayout and four use
 * GetResponsiveLayout. A resolver reports success only when the helper returned a non-null layout,
 * and every GetDependencies returns null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.GarroTix.Editor
{
	#region UIHTMLWorkWithLayoutResolver
	internal class UIHTMLWorkWithLayoutResolver : IDefaultResolver
	{
		/// <summary>
		/// The property bag must be a PropertyManager whose Owner is a
		/// PatternInstanceElementAttributes, and whose element instance is a PatternSettings. If
		/// any 'as' cast fails, it yields null and the next member access throws
		/// NullReferenceException.
		/// </summary>
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel currentModel = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			value = DefaultInteractionHelper.GetHtmlLayout(currentModel, "WWLayoutModern");
			// Returning false when the helper finds no layout tells the caller that no default was
			// produced. The out parameter is still assigned, with null.
			return value != null;
		}

		/// <summary>
		/// Returning null means this default names no sibling properties that it depends on.
		/// </summary>
		public string[] GetDependencies()
		{
			return null;
		}
	}
	#endregion

	#region UIHTMLSubWorkWithLayoutResolver
	internal class UIHTMLSubWorkWithLayoutResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel currentModel = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			value = DefaultInteractionHelper.GetHtmlLayout(currentModel, "SubWWLayoutModern");
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
	#endregion

	#region UIHTMLEntityManagerLayoutResolver
	internal class UIHTMLEntityManagerLayoutResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel currentModel = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			value = DefaultInteractionHelper.GetHtmlLayout(currentModel, "EntityManagerLayoutModern");
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
	#endregion

	#region UIHTMLGeneralLayoutResolver
	internal class UIHTMLGeneralLayoutResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel currentModel = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			value = DefaultInteractionHelper.GetHtmlLayout(currentModel, "GeneralLayoutModern");
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
	#endregion

	internal class UIHTMLTwoPaneSubWorkWithLayoutResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel currentModel = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			// Unlike the four resolvers above, this one calls GetResponsiveLayout instead of
			// GetHtmlLayout, so the default comes from the responsive layout lookup.
			value = DefaultInteractionHelper.GetResponsiveLayout(currentModel, "SubWWTwoPaneLayoutModern");
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}

	public class UIHTMLTwoPaneWorkWithLayoutResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel currentModel = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			value = DefaultInteractionHelper.GetResponsiveLayout(currentModel, "WWTwoPaneLayoutModern");
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}

	/// <summary>
	/// Uses the same call and the same layout name as UIHTMLTwoPaneWorkWithLayoutResolver, so both
	/// give equal defaults for a given model.
	/// </summary>
	internal class TwoPaneWorkWithLayoutRuleResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel currentModel = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			value = DefaultInteractionHelper.GetResponsiveLayout(currentModel, "WWTwoPaneLayoutModern");
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}

	/// <summary>
	/// Uses the same call and the same layout name as UIHTMLTwoPaneSubWorkWithLayoutResolver, so
	/// the two agree for any model.
	/// </summary>
	internal class TwoPaneSubWorkWithLayoutRuleResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel currentModel = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings).Model;
			value = DefaultInteractionHelper.GetResponsiveLayout(currentModel, "SubWWTwoPaneLayoutModern");
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
