// Stand-in for the host IDE SDK: a bag of named property values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IPropertyBag
    {
        object GetPropertyValue(string name);
        T GetPropertyValue<T>(string name);
        void SetPropertyValue(string name, object value);
        bool IsPropertyDefault(string name);
        void ResetProperty(string name);
        PropDefinition GetPropertyDefinition(string name);
        PropertiesDefinition GetPropertiesDefinition();
    }
}
