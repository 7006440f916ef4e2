/*
 * Language versioning hook that upgrades order caption properties before the base version checks
 * run. The upgrade is limited to knowledge bases whose language version reads as 0.0. The static
 * constructor creates the instance the base class exposes.
 */
using System;
using Artech.Common.PackageManagement;
using Artech.Common.Helpers.IO;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Genexus = Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using LanviRa.Utils.Language;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
    public class LanguageImportHelper: Versioning
    {
        static LanguageImportHelper()
        {
            Instance = new LanguageImportHelper();
        }

        public override void CheckActiveLanguagesVersions(KBModel model)
        {
            Version version = GetLanguageVersion(model, ((LanguageReference)Jalnora.Genexus.Common.Properties.KB.GetKbLanguage(model.KB.Properties)).ObjName);
            // The conversion runs only for non-server knowledge bases with a version of exactly
            // 0.0; the base checks then run in every case.
            if (!LanviRa.Utils.Context.GetIsServerKnowledgeBase(model) && version == new Version(0, 0))
                LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
            base.CheckActiveLanguagesVersions(model);
        }
    }
}
