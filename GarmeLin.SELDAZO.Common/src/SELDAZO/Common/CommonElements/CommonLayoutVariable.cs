/*
 * Describes a variable used by a layout: whether it comes from an attribute or a variable, its
 * name, its base typed object and an attribute value.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using System;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonLayoutVariable
    {
        public enum LayoutVariableSource { Attribute, Variable }

        public abstract LayoutVariableSource GetSource();

        public abstract string GetName();

        public abstract ITypedObject GetBasedOn();

        public abstract string GetAttributeValue();
    }
}
