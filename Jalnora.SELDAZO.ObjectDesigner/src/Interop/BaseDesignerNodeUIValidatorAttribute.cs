/*
 * Marker attribute with no members, allowed once per property and inherited.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BaseDesignerNodeUIValidatorAttribute : Attribute
    {

    }

}
