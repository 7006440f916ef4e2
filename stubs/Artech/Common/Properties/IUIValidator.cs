// Stand-in for the host IDE SDK: validator of a property value that may ask the user.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IUIValidator
    {
        /// <summary>Whether the value may be given to the property of the instance.</summary>
        bool Validate(object instance, string propName, object value);
    }
}
