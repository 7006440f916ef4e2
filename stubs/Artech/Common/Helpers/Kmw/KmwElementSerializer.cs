// Stand-in for the host IDE SDK: writes a property in export files its own way.
using System;

namespace Artech.Common.Helpers.Kmw
{
    public abstract class KmwElementSerializer
    {
        /// <summary>Writes the value; false when there is nothing to write.</summary>
        public abstract bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context);
    }
}
