// Stand-in for the host IDE SDK: the ids of the IDE's own UI packages, whose menus (such as a tree's context menu)
// other packages name.
using System;

namespace Artech.Architecture.UI.Framework.Packages
{
    public static class UIPackageGuid
    {
        public static readonly Guid Core = new Guid("5B6D2C7E-0A8F-4E21-9C3B-7D1E4F6A2B90");
    }
}
