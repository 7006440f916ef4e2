/*
 * Runs language-version checks only when the LanviRa installation status is Active, and otherwise
 * reports them as disabled. Before the base Versioning check runs, a non-server knowledge base
 * whose language version reads 0.0 first has its order caption properties converted.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Language;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
	public class LanguageImportHelper : Versioning
	{
		public override bool LanguageVersionCheckEnabled(KBModel model)
		{
			if (LanviRaInstallationStatusProperty.Instance.GetValue(model) == LanviRaStatus.Active)
			{
				return base.LanguageVersionCheckEnabled(model);
			}
			return false;
		}

		public override void CheckActiveLanguagesVersions(KBModel model)
		{
			if (LanguageVersionCheckEnabled(model))
			{
				// Looks up the version of the knowledge base's own language by the language
				// reference's object name.
				Version version = GetLanguageVersion(model, ((LanguageReference)model.KB.Properties.GetKbLanguage()).ObjName);
				if (!Context.GetIsServerKnowledgeBase(model) && version == new Version(0, 0))
				{
					// This runs before the base check, so the base version handling sees the
					// converted caption properties.
					LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
				}
				base.CheckActiveLanguagesVersions(model);
			}
		}

		static LanguageImportHelper()
		{
			Instance = new LanguageImportHelper();
		}
	}
}
