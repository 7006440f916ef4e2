// Stand-in for the host IDE SDK: marks a member of a pattern instance element that the IDE's instance editor does not
// show (used by 009's element classes, e.g. EventElement).
using System;

namespace Artech.Architecture.UI.Framework.Objects
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class UIIgnoreAttribute : Attribute
    {
    }
}
