/*
 * Class attribute holding an image name; a class may carry several of them, and derived classes
 * inherit them.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed partial class IconDefAttribute : Attribute
    {
        public IconDefAttribute(string imageName)
        {
            ImageName = imageName;
        }

        public string ImageName { get; }
    }
}
