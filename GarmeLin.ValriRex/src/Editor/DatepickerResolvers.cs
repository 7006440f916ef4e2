/*
 * Resolvers for an attribute node's date-picker properties. Both show their property only when the
 * bound attribute is of type DATE or DATETIME, and the flat-display resolver also requires the
 * datePicker flag. The enable resolver takes that flag's default from the parent object's
 * idUSE_WEB_DATEPICKER property.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using System;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.ValriRex.Editor
{
	public class EnableDatePickerResolver : IVisibleResolver, IDefaultResolver
	{
		public bool IsVisible(IPropertyBag properties)
		{
			Attribute att = properties.GetPropertyValue<Attribute>("attribute");
			return (att.Type == Artech.Genexus.Common.eDBType.DATE || att.Type == Artech.Genexus.Common.eDBType.DATETIME);
		}

        public string[] GetDependencies()
		{
			return new string[] { "attribute" };
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var trn = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
			string value_string = trn.Parent.GetPropertyValue<string>("idUSE_WEB_DATEPICKER");
			// Only the exact string "No" yields false; "Yes", null or any other text gives true,
			// and the method always reports that a default was found.
			if (value_string == "Yes")
				value = true;
			else if (value_string == "No")
				value = false;
			else
				value = true;
			return true;
		}
	}

	public class DisplayFlatResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "attribute", "datePicker"};
		}

		public bool IsVisible(IPropertyBag properties)
		{
			Attribute att = properties.GetPropertyValue<Attribute>("attribute");
			bool show = (att.Type == Artech.Genexus.Common.eDBType.DATE || att.Type == Artech.Genexus.Common.eDBType.DATETIME);
			// Because && short-circuits, the datePicker flag is read only for date-typed
			// attributes.
			show = show && properties.GetPropertyValue<bool>("datePicker");
			return show;
		}
	}
}
