/*
 * Marks a property with the theme base class that ClassTypeConverter uses to narrow its class
 * list. Because it is an IOptionAttribute, GetPropertiesDefinitions copies it into the property's
 * definition attributes.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.ObjectDesigner.Types.Options
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BaseClassTypeAttribute : Attribute, IOptionAttribute
    {
        private readonly string _BaseTypeString;

        public BaseClassTypeAttribute(BaseClassTypesEnum baseTypeEnum)
        {
            // Each listed enum member maps to the style name spelled the same way, for example Tab
            // to "Tab". Any other value leaves _BaseTypeString null, and ClassTypeConverter then
            // lists every class style.
            switch (baseTypeEnum)
            {
                case BaseClassTypesEnum.Group:
                    _BaseTypeString = "Group";
                    break;
                case BaseClassTypesEnum.Table:
                    _BaseTypeString = "Table";
                    break;
                case BaseClassTypesEnum.Grid:
                    _BaseTypeString = "Grid";
                    break;
                case BaseClassTypesEnum.Attribute:
                    _BaseTypeString = "Attribute";
                    break;
                case BaseClassTypesEnum.Image:
                    _BaseTypeString = "Image";
                    break;
                case BaseClassTypesEnum.Section:
                    _BaseTypeString = "Section";
                    break;
                case BaseClassTypesEnum.FreeStyleGrid:
                    _BaseTypeString = "FreeStyleGrid";
                    break;
                case BaseClassTypesEnum.TextBlock:
                    _BaseTypeString = "TextBlock";
                    break;
                case BaseClassTypesEnum.Tab:
                    _BaseTypeString = "Tab";
                    break;
            }
        }

        public string BaseClassType
        {
            get { return _BaseTypeString; }
        }
    }
}
