/*
 * Extends language version checking. When a local knowledge base's language version reads as 0.0,
 * order caption properties are converted before the inherited version check runs.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.Language;
namespace Jalnora.SELDAZO.Common.LanguageHandling
{

	public class LanguageImportHelper : LanviRa.Utils.Language.Versioning
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static LanguageImportHelper()
		{
			// Instance is assigned once, when the type is first used.
			Instance = new LanguageImportHelper();
		}

		/// <summary>
		/// Updates the languages version according to current installed version.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CheckActiveLanguagesVersions(KBModel model)
		{
			// The version is read for the knowledge base's own language. A reading of 0.0 selects
			// the conversion.
			Version v = this.GetLanguageVersion(model, KB.GetKbLanguage(model.KB.Properties).ObjName);
			// Server knowledge bases skip the conversion even at version 0.0.
			if (!Context.GetIsServerKnowledgeBase(model) && v == new Version(0, 0))
			{
				LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
			}
			// The inherited check runs last, so the conversion always sees the version as it was
			// before that call.
			base.CheckActiveLanguagesVersions(model);
		}
	}
}
