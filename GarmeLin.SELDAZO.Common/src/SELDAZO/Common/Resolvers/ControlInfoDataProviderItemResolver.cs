/*
 * Shows the data-provider settings only when the control type is one of the three dynamic list or
 * combo box types and the data source is DataProvider. GetDependencies names the properties that
 * this check and its subclasses read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
    public class ControlInfoDataProviderItemResolver : IVisibleResolver
    {
        private static readonly string[] supportedControlTypes = new string[] { "Dynamic Combo Box LanviRa", "Dynamic Combo Box", "Dynamic List Box" };

        public virtual string[] GetDependencies()
        {
            return new string[] { "dataProviderReference", "dataSourceFrom", "controlType" };
        }

        public virtual bool IsVisible(IPropertyBag properties)
        {
            // The match is exact and case-sensitive, and a null controlType matches no entry, so
            // the result is false.
            return supportedControlTypes.Contains(properties.GetPropertyValue<string>("controlType")) && properties.GetPropertyValue<string>("dataSourceFrom") == "DataProvider";
        }
    }
}
