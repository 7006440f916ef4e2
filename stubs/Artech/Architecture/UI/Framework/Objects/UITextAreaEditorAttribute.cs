// Stand-in for the host IDE SDK: marks a text member of a pattern instance element that the IDE's instance editor
// edits as a multi-line text area (used by 009's element classes, e.g. EventElement's code).
using System;

namespace Artech.Architecture.UI.Framework.Objects
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class UITextAreaEditorAttribute : Attribute
    {
    }
}
