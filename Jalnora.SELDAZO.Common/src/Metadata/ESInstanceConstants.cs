/*
 * String keys for instance metadata. Property_ values are lower case or camel case property names,
 * and Element_ values are PascalCase element names. Property_Attribute and Element_Attribute
 * differ only in case, so a case-insensitive comparison cannot tell them apart. As consts, the
 * values are compiled into callers, so a change reaches them only after a rebuild.
 */
using System;

namespace Jalnora.SELDAZO.Common.Metadata
{
    public static class ESInstanceConstants
    {
        public const string Property_Transaction = "transaction";
        public const string Property_Name = "name";
        public const string Property_Description = "description";
        public const string Property_ObjectName = "objectName";
        public const string Property_Caption = "caption";
        public const string Property_Gxobject = "gxobject";
        public const string Property_Attribute = "attribute";
        public const string Property_BasedOn = "basedOn";
        public const string Property_AttributeReference = "attributeReference";
        public const string Property_BasedOnReference = "basedOnReference";

        public const string Element_Parameters = "Parameters";
        public const string Element_Action = "Action";

        public const string Element_Attribute = "Attribute";
        public const string Element_Variable = "Variable";
        public const string Element_VariableInFormSection = "VariableInFormSection";
    }
}
