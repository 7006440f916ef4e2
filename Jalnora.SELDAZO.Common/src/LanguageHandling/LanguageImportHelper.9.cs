/*
 * Extends the language version check so that, on a non-server knowledge base whose language
 * version is 0.0, order caption properties are converted first. The base check always runs
 * afterwards.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.Language;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
	public class LanguageImportHelper : Versioning
	{
		public override void CheckActiveLanguagesVersions(KBModel model)
		{
			// The version is looked up by the object name of the knowledge base's own language.
			Version version = GetLanguageVersion(model, ((LanguageReference)KB.GetKbLanguage(model.KB.Properties)).ObjName);
			if (!Context.GetIsServerKnowledgeBase(model) && version == new Version(0, 0))
			{
				LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
			}
			base.CheckActiveLanguagesVersions(model);
		}

		static LanguageImportHelper()
		{
			Instance = new LanguageImportHelper();
		}
	}
}
