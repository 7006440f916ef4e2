/*
 * Defines the range selector control property for filter attributes as a shared, singleton enum
 * property. Its default depends on where the filter is displayed. Its visibility depends on the
 * filter type together with the matching date or numeric range type. Each resolver lists, in
 * GetDependencies, exactly the properties it reads.
 */
using System;
using System.Collections.Generic;

using Artech.Common.Properties;

using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
    public class FilterAttributeRangeSelectorControlProperty
        : LanviRa.Utils.Property<Jalnora.SELDAZO.Common.RangeSelectorControl_Enum>
    {

        #region Singleton

		/// <summary>
		/// Built once at static initialization; Instance and PropertyDefinition always hand back
		/// this object and its Definition.
		/// </summary>
		private static FilterAttributeRangeSelectorControlProperty instance = new FilterAttributeRangeSelectorControlProperty();

        public static FilterAttributeRangeSelectorControlProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }
        private class LocalDefaultResolver : IDefaultResolver
        {
            #region IDefaultResolver Members

            public bool GetDefaultValue(Jalnora.Common.Properties.IPropertyBag properties, out object value)
            {
                // Only Dialogs_FilterArea gives DropDown; Dialog or any other display-in value
                // falls through to List. Both branches return true, so a default is always
                // supplied.
                if (properties.GetPropertyValue< Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>("displayIn") == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Dialogs_FilterArea)
                {
                    value = Jalnora.SELDAZO.Common.RangeSelectorControl_Enum.DropDown;
                }
                else
				{
                    value = Jalnora.SELDAZO.Common.RangeSelectorControl_Enum.List;
                }
                return true;
            }

            #endregion

            #region IResolver Members

            public string[] GetDependencies()
            {
                return new string[] { "displayIn" };
            }

            #endregion
        }

        private class LocalVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
        {
            #region IResolver Members

            public string[] GetDependencies()
            {
                return new string[] { "filterType", "dateRangeType", "numericRangeType" };
            }

            #endregion

            #region IVisibleResolver Members

            public bool IsVisible(Jalnora.Common.Properties.IPropertyBag properties)
            {
                System.String filterType = properties.GetPropertyValue<string>("filterType");
                System.String dateRangeType = properties.GetPropertyValue<string>("dateRangeType");
                System.String numericRangeType = properties.GetPropertyValue<string>("numericRangeType");
                // Visible in two cases only: filterType "DateRange" with dateRangeType equal to
                // the name of DateRangeType_Enum.UserDefined, or filterType "NumericRange" with
                // numericRangeType equal to NumericRangeType_Enum.UserDefined's name. These are
                // exact string comparisons. So "DateRange" paired with a UserDefined numeric range
                // type, and no date range type, returns false.
                if (filterType == "DateRange" &&
                    dateRangeType == Jalnora.SELDAZO.Common.DateRangeType_Enum.UserDefined.ToString())
                {
                    return true;
                }
                return (filterType == "NumericRange" &&
                    numericRangeType == Jalnora.SELDAZO.Common.NumericRangeType_Enum.UserDefined.ToString());
            }

            #endregion
        }
    }
}
