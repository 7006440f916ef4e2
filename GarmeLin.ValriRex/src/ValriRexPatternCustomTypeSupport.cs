/*
 * Maps the pattern's one custom property type, ResponsiveSizes, to its editor and its converter,
 * which the pattern engine asks for by type id. An unknown id throws when an editor is requested,
 * but falls back to the base class when a converter is requested.
 */
using System;
using GarmeLin.ValriRex.Editor;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;

namespace GarmeLin.ValriRex
{
   class ValriRexPatternCustomTypeSupport : PatternCustomTypeSupport
   {
      #region Constants

      public const string TYPE_ResponsiveSizes = "ResponsiveSizes";

      #endregion

      #region Private Members

      /// <summary>
      /// A single shared editor-kind object, returned for every ResponsiveSizes editor request.
      /// </summary>
      static readonly PatternCustomTypeEditorKindCustom m_EditorCustom = new PatternCustomTypeEditorKindCustom();

      #endregion

      #region PatternCustomTypeSupport Members

      public override IPatternCustomTypeEditor GetTypeEditor(string typeId)
      {
         switch (typeId)
         {
            case TYPE_ResponsiveSizes:
               return m_EditorCustom;

            default:
               throw new PatternDefinitionException(String.Format(Messages.UnknownCustomType, typeId));
         }
      }

      public override IPatternCustomTypeConverter GetTypeConverter(string typeId)
      {
         switch (typeId)
         {
            case TYPE_ResponsiveSizes:
               return ValriRexResponsiveSizesTypeConverter.Instance;

            default:
               // Other type ids are passed to the base lookup rather than rejected.
               return base.GetTypeConverter(typeId);
         }
      }

      #endregion
   }
}
