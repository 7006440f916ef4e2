/*
 * Provides the shared base for the integer property "K2BT_ReportFiltersByRow". It defaults to 3
 * and uses a private validator that accepts only values 1 through 5.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;

namespace LanviRa.Utils.PropertiesDefinition
{
    public  abstract class FilterColumnsByRowPropertyBase : Property<int>
    {
        public const string Name = "K2BT_ReportFiltersByRow";

        public FilterColumnsByRowPropertyBase() : base(Name, DisplayName: "Report filter columns by row")
        {
            DefaultValue = 3;
            ValidResolver = new LocalResolvers();
        }

        private class LocalResolvers : IValidResolver
        {
            public string[] GetDependencies()
            {
                // Validity does not depend on any other property, so no dependencies are listed.
                return EmptyStringArray;
            }

            public bool IsValid(IPropertyBag propertyBag, object value)
            {

       
                bool result;
                // A boxed value of any other type, including null or a long, is rejected.
                if (value is int)
                {
                    var intValue = (int)value;
                    // The bounds are exclusive: 1 and 5 pass, 0 and 6 fail, and the default 3
                    // passes.
                    result = intValue > 0 && intValue < 6;
                }
                else
                    result = false;

                return result;
            }
        }
    }
}
