/*
 * Runs the inherited language version check, first converting order caption properties when the
 * KB's own language reports version 0.0 on a non-server knowledge base; the static constructor
 * assigns the shared Instance.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.Language;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
	/// <summary>
	/// This class extends the LOcalization with some help functions specific for LanviRa
	/// </summary>
	public class LanguageImportHelper : Versioning
	{
		static LanguageImportHelper()
		{
			Instance = new LanguageImportHelper();
		}

		public override void CheckActiveLanguagesVersions(KBModel model)
		{
			Version activeKBLanguageVersion = GetLanguageVersion(model, KB.GetKbLanguage(model.KB.Properties).ObjName);
			// Both conditions must hold: a server knowledge base, or any language version other
			// than 0.0, skips the conversion and goes straight to the base check.
			if (!Context.GetIsServerKnowledgeBase(model) && activeKBLanguageVersion == new Version(0, 0))
			{
				LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
			}
			base.CheckActiveLanguagesVersions(model);
		}
	}
}
