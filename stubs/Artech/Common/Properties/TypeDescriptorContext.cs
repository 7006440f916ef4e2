// Stand-in for the host IDE SDK: a type-descriptor context that carries the model values are read in.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Common.Properties
{
    public class TypeDescriptorContext : System.ComponentModel.ITypeDescriptorContext
    {
        public TypeDescriptorContext(System.ComponentModel.PropertyDescriptor propertyDescriptor, object instance)
        {
            PropertyDescriptor = propertyDescriptor;
            Instance = instance;
        }

        /// <summary>The model of the instance (the instance itself when it is a model).</summary>
        public KBModel Model => Instance as KBModel ?? (Instance as KBObject)?.Model ?? (Instance as Artech.Genexus.Common.ITypedObject)?.Model;
        public object Instance { get; }
        public System.ComponentModel.IContainer Container => null;
        public System.ComponentModel.PropertyDescriptor PropertyDescriptor { get; }
        public void OnComponentChanged() { }
        public bool OnComponentChanging() => true;
        public object GetService(Type serviceType) => null;
    }
}
