/*
 * Before the base version check, order caption properties are converted for models whose KB
 * language version is exactly 0.0, except on server knowledge bases.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
	public class LanguageImportHelper : LanviRa.Utils.Language.Versioning
	{
		public override void CheckActiveLanguagesVersions(KBModel model)
		{
			Version languageVersion = GetLanguageVersion(model, Jalnora.Genexus.Common.Properties.KB.GetKbLanguage(model.KB.Properties).ObjName);
			if (!LanviRa.Utils.Context.GetIsServerKnowledgeBase(model))
			{
				// new Version(0, 0) has undefined build and revision, so a stored 0.0.0 does not
				// match.
				if (Version.Equals(languageVersion, new Version(0, 0)))
				{
					LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
				}
			}
			base.CheckActiveLanguagesVersions(model);
		}

		public static readonly LanguageImportHelper Instance = new LanguageImportHelper();
	}
}
