/*
 * Checks the active language's version when a knowledge base's languages are verified. For a
 * non-server knowledge base whose KB language reports version 0.0, order caption properties are
 * converted before the base check runs. The static constructor sets Instance to this class.
 */
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
	public class LanguageImportHelper: LanviRa.Utils.Language.Versioning
	{
		public override void CheckActiveLanguagesVersions(KBModel model)
		{
			System.Version currentVersion = GetLanguageVersion(model, ((LanguageReference)Jalnora.Genexus.Common.Properties.KB.GetKbLanguage(model.KB.Properties)).ObjName);

			if (LanviRa.Utils.Context.GetIsServerKnowledgeBase(model) == false)
			{
				// Version overloads ==, so this compares values, not references.
				if (currentVersion == new System.Version(0, 0))
				{
					LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
				}
			}
			base.CheckActiveLanguagesVersions(model);
		}

		static LanguageImportHelper()
		{
			Instance = new LanguageImportHelper();
		}

		public static string ExtensionImportDirectory = Jalnora.Common.Helpers.IO.PathHelper.PackagesPath + @"\Artech_K2B_Extensions";
	}
}
