// The resolvers RaltaVioCustomProperties gives the properties it adds
// (an action's position and overflow menu, a filter's condition attributes, the generic filter's attributes), like
// their siblings in 009 and 006's generic filter: a standard action's position is the settings' one, any other
// action's "Bottom", and the positions offered are the action regions of the prompt's layout object.
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Types;

namespace GarmeLin.RaltaVio.Editor
{
	internal abstract class ElementResolver : IResolver
	{
		protected static PatternInstanceElement Element(IPropertyBag properties) => (((PropertyManager)properties).Owner as PatternInstanceElementAttributes)?.Element;

		public virtual string[] GetDependencies() => null;
	}

	internal class ActionLayoutResolver : ElementResolver, IDefaultResolver, IValuesResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElement action = Element(properties);
			string name = action?.Attributes.GetPropertyValue<string>("name");
			value = name == "Insert" ? RaltaVioSettings.Get(action.Instance.Model).StandardActions.Insert.Layout : "Bottom";
			return true;
		}

		public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
		{
			PatternInstanceElement element = Element(properties);
			while (element != null && element.Type != "Prompt")
				element = element.Parent;
			KBObjectReference layout = (element?.Attributes)?.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
			IEnumerable<string> regions = layout == null ? Enumerable.Empty<string>() : Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(layout.EntityKey, element.Instance.Model).AvailableActionsRegions;
			return regions.Select(r => new ValuesItem(r, r));
		}

		public string GetNameFromValue(object value) => (string)value;
		public object GetValueFromName(string name) => name;
		public bool GetNonExclusiveValuesSupported() => false;
	}

	internal class MoveToOverflowMenuValuesResolver : ElementResolver, IDefaultResolver, IValuesResolver, IVisibleResolver
	{
		public override string[] GetDependencies() => new[] { "layout" };
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = "Never";
			return true;
		}

		public IEnumerable<ValuesItem> GetValues(IPropertyBag properties) => Jalnora.SELDAZO.Common.CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(v => new ValuesItem(v, v));
		public bool IsVisible(IPropertyBag properties) => properties.GetPropertyValue<string>("layout") == "InGrid";
		public string GetNameFromValue(object value) => (string)value;
		public object GetValueFromName(string name) => name;
		public bool GetNonExclusiveValuesSupported() => false;
	}

	// A string search filter matches on its based-on attribute when it is a string.
	internal class ConditionAttributesResolver : ElementResolver, IDefaultResolver, IVisibleResolver
	{
		public override string[] GetDependencies() => new[] { "filterType", "basedOn" };
		public bool IsVisible(IPropertyBag properties) => properties.GetPropertyValue<string>("filterType") == "StringSearch";

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			AttributeReferenceList list = new AttributeReferenceList();
			if (IsVisible(properties) && properties.GetPropertyValue<KBObject>("basedOn") is Attribute attribute && Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringITypedObject(attribute))
				list.ReferencedAttributes.Add(new KBObjectReference(attribute.Key));
			value = list;
			return true;
		}
	}

	// The generic filter searches the prompt's visible grid attributes that hold text.
	internal class GenericFilterConditionAttributesResolver : ElementResolver, IDefaultResolver, IVisibleResolver
	{
		public override string[] GetDependencies() => new[] { "includeGenericFilter" };
		public bool IsVisible(IPropertyBag properties) => properties.GetPropertyValue<bool>("includeGenericFilter");

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			AttributeReferenceList list = new AttributeReferenceList();
			PatternInstanceElement filter = Element(properties);
			foreach (PatternInstanceElement column in filter?.Parent?.Children.Where(c => c.Name == "attributes").SelectMany(a => a.Children) ?? Enumerable.Empty<PatternInstanceElement>())
			{
				if (column.Attributes.GetPropertyValue<KBObject>("attribute") is Attribute attribute && AddAttributeToGenericFilter(attribute) && list.ReferencedAttributes.All(r => r.EntityKey != attribute.Key))
					list.ReferencedAttributes.Add(new KBObjectReference(attribute.Key));
			}
			value = list;
			return true;
		}

		// Only stored (non-formula) text attributes, as the generic filter does a string search.
		public static bool AddAttributeToGenericFilter(Attribute attribute) =>
			!attribute.GetPropertyValue<bool>("idATTISFORMULA") && (attribute.Type == eDBType.CHARACTER || attribute.Type == eDBType.VARCHAR || attribute.Type == eDBType.LONGVARCHAR || attribute.Type == eDBType.GUID);
	}
}
