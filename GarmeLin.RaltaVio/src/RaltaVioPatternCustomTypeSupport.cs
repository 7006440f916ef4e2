/*
 * Serves the editor and converter for the only custom type it knows, ResponsiveSizes; any other id
 * makes GetTypeEditor throw, while GetTypeConverter defers to the base class.
 */
using Artech.Packages.Patterns.Custom;
using System;
using Artech.Packages.Patterns;

namespace GarmeLin.RaltaVio
{
   
    class RaltaVioPatternCustomTypeSupport : PatternCustomTypeSupport
    {
        private const string ResponsiveSizesTypeId = "ResponsiveSizes";

        /// <summary>
        /// One editor instance is shared by every call and every instance of this class.
        /// </summary>
        private static readonly PatternCustomTypeEditorKindCustom m_EditorCustom = new PatternCustomTypeEditorKindCustom();


        public override IPatternCustomTypeEditor GetTypeEditor(string typeId)
        {
            if (typeId == ResponsiveSizesTypeId)
                return m_EditorCustom;

            throw new PatternDefinitionException(String.Format(LanviRa.Resources.Messages.UnknownCustomType, typeId));
        }

        public override IPatternCustomTypeConverter GetTypeConverter(string typeId)
        {
            if (typeId == ResponsiveSizesTypeId)
                return GarmeLin.RaltaVio.Code.RaltaVioResponsiveSizesTypeConverter.Instance;

            return base.GetTypeConverter(typeId);
        }

    }
}
