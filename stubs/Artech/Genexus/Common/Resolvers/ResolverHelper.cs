// Stand-in for the host IDE SDK: finds the model and object behind a property bag.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Resolvers
{
    public static class ResolverHelper
    {
        /// <summary>A resolver that depends on no other property.</summary>
        public static readonly string[] NoDependencies = new string[0];

        public static KBModel GetModel(IPropertyBag properties)
        {
            switch (properties)
            {
                case KBModel model: return model;
                case KBObject obj: return obj.Model;
                case KBObjectPart part: return part.Model;
                case KBModelPart modelPart: return modelPart.Model;
                case Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes element: return element.Element.Instance?.Model; // a pattern element's, its instance's
                case PropertyManager manager when manager.Owner is IPropertyBag owner && owner != manager: return GetModel(owner);
                default: return properties?.GetPropertyValue("Model") as KBModel; // a bag that carries its object's model, as a designer node's does
            }
        }

        public static KBObject GetObject(IPropertyBag properties)
        {
            switch (properties)
            {
                case KBObject obj: return obj;
                case KBObjectPart part: return part.KBObject;
                case PropertyManager manager when manager.Owner is IPropertyBag owner && owner != manager: return GetObject(owner);
                default: return properties?.GetPropertyValue("GeneXusObject") as KBObject; // a bag that carries its object, as a designer node's does
            }
        }
    }
}
