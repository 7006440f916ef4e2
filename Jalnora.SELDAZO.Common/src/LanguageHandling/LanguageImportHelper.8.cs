/*
 * Runs a language data conversion during the knowledge base's language version check. The static
 * constructor sets the shared Instance to a new helper. The check reads the version of the KB's
 * language and, on non-server KBs at version 0.0 only, converts order caption properties before
 * the base check runs.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils.Language;
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.IO;
using Jayrock.Json;
using System;
using Artech.Architecture.Common.Packages;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
	public class LanguageImportHelper : Versioning
	{
		static LanguageImportHelper()	
		{
			Instance = new LanguageImportHelper();
		}
		public override void CheckActiveLanguagesVersions(KBModel model)
		{
			Version currentVersion = GetLanguageVersion(model, Jalnora.Genexus.Common.Properties.KB.GetKbLanguage(model.KB.Properties).ObjName);
			if (!Context.GetIsServerKnowledgeBase(model))
			{
				if (currentVersion == new Version(0, 0))
				{
					LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
				}
			}
			// The base check runs on server and local KBs alike, and always after any conversion
			// above.
			base.CheckActiveLanguagesVersions(model);
		}
	}
}
