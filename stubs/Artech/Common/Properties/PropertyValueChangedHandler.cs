// Stand-in for the host IDE SDK: handler of a property change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public delegate void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e);
}
