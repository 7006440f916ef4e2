// Stand-in for the host IDE SDK: arguments of a property change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class PropertyValueChangedArgs : EventArgs
    {
        public PropertyValueChangedArgs(string name, object oldValue, object newValue)
        {
            Name = name;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string Name { get; }
        public string PropertyName => Name;
        public object OldValue { get; }
        public object NewValue { get; }
        public object Value => NewValue;
    }
}
