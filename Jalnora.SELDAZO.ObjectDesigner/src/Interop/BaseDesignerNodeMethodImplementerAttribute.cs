/*
 * Tags a method as the implementation of a designer method identified by an internal id.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    /// <summary>
    /// AllowMultiple lets one method implement several internal ids.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple=true)]
    public class BaseDesignerNodeMethodImplementerAttribute : Attribute
    {
        public BaseDesignerNodeMethodImplementerAttribute(string methodInternalId)
        {
            MethodInternalId = methodInternalId;
        }

        internal string MethodInternalId { get; set; }
    }
}
