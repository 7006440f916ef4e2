using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{

    /// <summary>
    /// Enables the TextEditorAttribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class EnableTextEditorAttribute : Attribute
    {
    }
}
