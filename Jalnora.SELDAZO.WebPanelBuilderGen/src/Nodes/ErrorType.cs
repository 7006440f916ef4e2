// Its caller (WebFormNode.GetWebForm) raises a designer exception with the description of ErrorType.LayoutError when the layout template does not have the sections the web form is built from.
using System;
using System.ComponentModel;
using System.Reflection;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public enum ErrorType
    {
        [Description("The layout object does not have the web form sections the designer expects.")]
        LayoutError
    }

    public static class ErrorTypeExtensions
    {
        // The text of the value's Description attribute, or the value's name when it has none.
        public static string GetDescription(this ErrorType errorType)
        {
            FieldInfo field = typeof(ErrorType).GetField(errorType.ToString());
            DescriptionAttribute description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description != null ? description.Description : errorType.ToString();
        }
    }
}
