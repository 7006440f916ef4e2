// Stand-in for the host IDE SDK: handler run after a property value is set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IAfterSetValueHandler : IResolver
    {
        /// <summary>Run after the property's value was set.</summary>
        void OnAfterSetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e);

        /// <summary>Run after the property was reset to its default.</summary>
        void OnAfterResetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e);
    }
}
