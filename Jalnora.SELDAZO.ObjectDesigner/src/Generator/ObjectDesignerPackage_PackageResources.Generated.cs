/*
 * Declares a sealed descriptor attribute that a class may carry several times and that subclasses
 * inherit, exposing an internal id and an image name read-only.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    using System;
    using Jalnora.Architecture.Common.Descriptors;
    
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : BaseDescriptor
    {
        /// <summary>
        /// Get-only, so an attribute usage cannot assign it as a named argument.
        /// </summary>
        public string InternalId { get { return this._internalId; } }
        public string ImageName { get { return this._imageName; } }
    }
}
