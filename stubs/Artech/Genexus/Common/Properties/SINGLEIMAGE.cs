// Stand-in for the host IDE SDK: property names of single images.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class SINGLEIMAGE
    {

        public const string Options = "Options";

        /// <summary>Stores the options text ("name:value,…") of an image.</summary>
        public static void SetOptions(IPropertyBag image, string options) => image.SetPropertyValue(Options, options);

        public static string GetOptions(IPropertyBag image) => image.GetPropertyValue(Options) as string;
    }
}
