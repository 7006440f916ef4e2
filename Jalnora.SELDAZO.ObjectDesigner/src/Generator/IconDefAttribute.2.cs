using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed partial class IconDefAttribute : BaseDescriptor
    {
        /// <summary>
        /// Id of the image in the repository.
        /// </summary>
        public string InternalId
        {
            // Repository id of the image, kept alongside its display name.
            get { return _internalId; }
        }

         /// <summary>
        /// The name of the Image.
        /// </summary>
        public string ImageName
        {
            get { return _imageName; }
        }
    }
}
