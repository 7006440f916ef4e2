// Stand-in for the host IDE SDK: helpers for type converters working on a property grid context.
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;

namespace Artech.Architecture.Common.Converters
{
    public static class ConverterHelper
    {
        /// <summary>The model of the object whose properties are edited, if the context gives one.</summary>
        public static KBModel GetModelFromContext(ITypeDescriptorContext context)
        {
            object instance = context?.Instance;
            if (instance is KBObject obj) return obj.Model;
            if (instance is KBModel model) return model;
            return null;
        }
    }
}
