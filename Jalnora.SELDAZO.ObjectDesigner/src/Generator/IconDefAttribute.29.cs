/*
 * Exposes the identifier and image name held by a class-level descriptor attribute as read-only
 * values; the attribute can be applied several times to one class and is inherited by subclasses.
 */
using System;
using System.Diagnostics;

using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    [DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : BaseDescriptor
    {

        public String InternalId
        {
            get { return _internalId; }
        }

        public String ImageName
        {
            get { return _imageName; }
        }

    }
}
