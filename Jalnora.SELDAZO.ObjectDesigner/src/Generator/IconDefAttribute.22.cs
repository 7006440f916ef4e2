/*
 * Describes an icon by an identifier and an image name; a class may carry several, and subclasses
 * inherit them.
 */
using Artech.Architecture.Common.Descriptors;
using System;
using System.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : BaseDescriptor
    {
        /// <summary>
        /// Getter-only, so the value can change only through its backing field.
        /// </summary>
        public string InternalId
        {
            get { return this._internalId; }
        }
        public string ImageName
        {
            get { return this._imageName; }
        }
    }
}
