// Stand-in for the host IDE SDK: a property bag that knows the object owning it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class PropertyManager : PropertiesObject
    {
        public object Owner { get; set; }

        /// <summary>The property bag whose properties are being resolved.</summary>
        public PropertiesObject PropertiesObject { get; set; }

        /// <summary>A manager over another bag reads and writes that bag's properties.</summary>
        private PropertiesObject Managed => PropertiesObject != null && PropertiesObject != this ? PropertiesObject : null;

        public override PropertiesDefinition GetPropertiesDefinition() => Managed?.GetPropertiesDefinition() ?? base.GetPropertiesDefinition();
        public override PropDefinition GetPropertyDefinition(string name) => Managed != null ? Managed.GetPropertyDefinition(name) : base.GetPropertyDefinition(name);
        public override object GetPropertyValue(string name) => Managed != null ? Managed.GetPropertyValue(name) : base.GetPropertyValue(name);
        public override bool IsPropertyDefault(string name) => Managed != null ? Managed.IsPropertyDefault(name) : base.IsPropertyDefault(name);

        public override void SetPropertyValue(string name, object value)
        {
            if (Managed != null) Managed.SetPropertyValue(name, value);
            else base.SetPropertyValue(name, value);
        }

        public override void SilentSetPropertyValue(string name, object value)
        {
            if (Managed != null) Managed.SilentSetPropertyValue(name, value);
            else base.SilentSetPropertyValue(name, value);
        }

        public override void ResetProperty(string name)
        {
            if (Managed != null) Managed.ResetProperty(name);
            else base.ResetProperty(name);
        }
    }
}
