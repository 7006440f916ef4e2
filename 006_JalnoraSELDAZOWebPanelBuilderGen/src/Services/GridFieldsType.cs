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
        // Added for part 007 (Jalnora.SELDAZO.WebPanelBuilderGen.UI), whose code uses this value.
        GenericAttributes,
        // Added for part 009 (GarmeLin.GarroTix), whose create summary panel command uses this value.
        SortedByPKandAttrName
    }
}
