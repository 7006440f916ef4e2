/*
 * Date-picker property resolvers for variable nodes, which decide by the object in the basedOn
 * property rather than by an attribute property. The shared base shows these properties only when
 * basedOn is an attribute or a domain of type DATE or DATETIME; anything else, including an empty
 * basedOn, hides them. The enable resolver takes its default from the parent object's
 * idUSE_WEB_DATEPICKER property, and the flat-display resolver also requires datePicker to be set.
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
	public abstract class DatepickerPropertiesBase
	{
		protected static bool ShouldDisplayDatepickerProperties(IPropertyBag properties)
		{
			KBObject basedOn = properties.GetPropertyValue<KBObject>("basedOn");
			if (basedOn == null)
				return false;

			if (basedOn is Attribute)
			{
				Attribute att = basedOn as Attribute;
				return (att.Type == Artech.Genexus.Common.eDBType.DATE || att.Type == Artech.Genexus.Common.eDBType.DATETIME);
			}

			if (basedOn is Domain)
			{
				Domain att = basedOn as Domain;
				return (att.Type == Artech.Genexus.Common.eDBType.DATE || att.Type == Artech.Genexus.Common.eDBType.DATETIME);
			}

			return false;
		}
	}

	public class EnableDatePickerVariableResolver : DatepickerPropertiesBase, IVisibleResolver, IDefaultResolver
	{
		public bool IsVisible(IPropertyBag properties)
		{
			return ShouldDisplayDatepickerProperties(properties);
		}

        public string[] GetDependencies()
		{
			return new string[] { "basedOn" };
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var trn = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
			// Only "No" turns the default off; "Yes", null and any other text give true.
			string value_string = trn.Parent.GetPropertyValue<string>("idUSE_WEB_DATEPICKER");
			if (value_string == "Yes")
				value = true;
			else if (value_string == "No")
				value = false;
			else
				value = true;
			return true;
		}
	}

	public class DisplayFlatVariableResolver : DatepickerPropertiesBase, IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "basedOn", "datePicker" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			bool show = ShouldDisplayDatepickerProperties(properties);
			// datePicker is read only when the base is date-typed.
			show = show && properties.GetPropertyValue<bool>("datePicker");
			return show;
		}
	}
}
