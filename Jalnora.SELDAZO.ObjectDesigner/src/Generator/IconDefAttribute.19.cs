/*
 * Read-only access to the internal id and image name of an attribute that a class can carry
 * several times and that derived classes inherit.
 */
using System;
using System.Diagnostics;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : BaseDescriptor
    {
        /// <summary>
        /// There is no setter, so only code inside this class can change the backing value.
        /// </summary>
        public string InternalId
        {
            get { return _internalId; }
        }
        public string ImageName
        {
            get { return _imageName; }
        }
    }



}
