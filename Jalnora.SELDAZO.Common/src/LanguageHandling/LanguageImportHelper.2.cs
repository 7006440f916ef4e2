/*
 * Adapts the language version check to LanviRa and registers a single instance from the static
 * constructor. The check runs only when LanviRa is Active and the base check allows it. When it
 * runs, a knowledge base that is not a server knowledge base and whose language version reads 0.0
 * first has its order caption properties converted, and then the base check runs.
 */
using Artech.Architecture.Common.Packages;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.ORC;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Services;
using LanviRa.Utils;
using LanviRa.Utils.Language;
using System;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
	public class LanguageImportHelper : Versioning
	{
		static LanguageImportHelper()
		{
			Instance = new LanguageImportHelper();
		}

		public override bool LanguageVersionCheckEnabled(Jalnora.Architecture.Common.Objects.KBModel model)
		{
			// Checks run only while LanviRa is Active and the base check is also enabled.
			return (PropertyDefinitions.LanviRaInstallationStatusProperty.Instance.GetValue(model) == PropertyDefinitions.LanviRaStatus.Active && 
            base.LanguageVersionCheckEnabled(model));
		}
		
		public override void CheckActiveLanguagesVersions(Jalnora.Architecture.Common.Objects.KBModel model)
		{
			if (LanguageVersionCheckEnabled(model))
			{
				// Reads the version recorded for the KB's language object.
				System.Version vActual = GetLanguageVersion(model, Jalnora.Genexus.Common.Properties.KB.GetKbLanguage(model.KB.Properties).ObjName);
				// Server knowledge bases skip the conversion whatever their version; a version
				// such as 1.0 skips it too.
				if (!LanviRa.Utils.Context.GetIsServerKnowledgeBase(model) && vActual == new System.Version(0,0))
				{
					LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
				}
				// Runs after any conversion, inside the enabled check.
				base.CheckActiveLanguagesVersions(model);
			}
		}
	}
}
