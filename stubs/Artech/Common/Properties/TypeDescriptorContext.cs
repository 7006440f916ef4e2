// Stand-in for the host IDE SDK: a type-descriptor context that carries the model values are read in.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Common.Properties
{
    public class TypeDescriptorContext : System.ComponentModel.ITypeDescriptorContext
    {
        public TypeDescriptorContext(object instance, KBModel model)
        {
            Instance = instance;
            Model = model;
        }

        public KBModel Model { get; }
        public object Instance { get; }
        public System.ComponentModel.IContainer Container => null;
        public System.ComponentModel.PropertyDescriptor PropertyDescriptor => null;
        public void OnComponentChanged() { }
        public bool OnComponentChanging() => true;
        public object GetService(Type serviceType) => null;
    }
}
