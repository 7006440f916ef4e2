/*
 * Extends the language version check for a model. When the model's language version is 0.0 and the
 * model is not a server knowledge base, order caption properties are converted first, and then the
 * base check runs. The static constructor sets Instance to a single object of this class.
 */
using System;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Language.Services;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Jalnora.SELDAZO.Common.Helpers.Package;
using Artech.Genexus.Common.CustomTypes;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.Language;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.KBFile;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
    public class LanguageImportHelper : LanviRa.Utils.Language.Versioning
    {
		static LanguageImportHelper()
		{
			Instance = new LanguageImportHelper();
		}

		public override void CheckActiveLanguagesVersions(KBModel model)
		{
			Version languageVersion = GetLanguageVersion(model, ((LanguageReference)Jalnora.Genexus.Common.Properties.KB.GetKbLanguage(model.KB.Properties)).ObjName);
			// Both conditions must hold: a server knowledge base, or any version other than 0.0,
			// skips the conversion.
			if (!LanviRa.Utils.Context.GetIsServerKnowledgeBase(model) && languageVersion == new Version(0, 0))
			{
				LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
			}
			// The base check runs in every case, after any conversion.
			base.CheckActiveLanguagesVersions(model);
		}
	}
}
