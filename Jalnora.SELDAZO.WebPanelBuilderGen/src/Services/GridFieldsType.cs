using System;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Services
{
    /// <summary>
    /// Source kinds of a grid field.
    /// </summary>
    public enum GridFieldsType
    {
        Attribute,
        Variable,
        StructItem,
        // Used by part 007 (Jalnora.SELDAZO.WebPanelBuilderGen.UI).
        GenericAttributes,
        // Used by the create summary panel command of part 009 (GarmeLin.GarroTix).
        SortedByPKandAttrName
    }
}
