/*
 * Specializes Versioning for the LanviRa language packages and exposes a single shared instance.
 * Version checks run only while the module is Active, and a local KB with language version 0.0
 * gets its order captions converted first.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;
using LanviRa.Utils.Language;
using System;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
  public class LanguageImportHelper : Versioning
  {
    private LanguageImportHelper() : base(typeof(LanguageImportHelper), $@"{PathHelper.PackagesPath}\LanviRa", "LanviRa_Language_{0}_Version", "LanviRa")
    {
    }

    public static readonly LanguageImportHelper Instance = new LanguageImportHelper();

    public override bool LanguageVersionCheckEnabled(KBModel model)
    {
      return (LanviRaInstallationStatusProperty.Instance.GetValue(model) == LanviRaStatus.Active && base.LanguageVersionCheckEnabled(model));
    }

    public override void CheckActiveLanguagesVersions(KBModel model)
    {
      if (!this.LanguageVersionCheckEnabled(model))
        return;
      Version version = GetLanguageVersion(model, KB.GetKbLanguage(model.KB.Properties).ObjName);
      // The caption conversion runs only for a non-server KB whose KB-language version reads 0.0;
      // the base check at the end runs in both cases.
      if (!Context.GetIsServerKnowledgeBase(model) && version == new Version(0, 0))
      {
        LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
      }
      base.CheckActiveLanguagesVersions(model);
    }
  }
}
