/*
 * Before the inherited language version check runs for a model, converts order caption properties
 * when the KB's language reports version 0.0 and the KB is not a server knowledge base. The static
 * constructor assigns a single LanguageImportHelper to the static Instance, so callers reach this
 * override through that shared object.
 */
#region USING
using System;
using System.Windows.Forms;

using Artech.Common.Framework.Packages;
using Artech.Common.Helpers.Packages;
using Artech.Common.Properties;
using Artech.Common.Helpers.IO;
using Artech.Common.ComponentModel;
using Artech.Common.Helpers;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Packages;

using LanviRa.Utils.Language;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Collections;

using GarmeLin.WorkWithDevices.Objects;
#endregion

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
                        // The language name comes from the KB language property, cast to
                        // LanguageReference, so a property value of another type throws here.
                        Version languageVersion = GetLanguageVersion(model, ((LanguageReference)Jalnora.Genexus.Common.Properties.KB.GetKbLanguage(model.KB.Properties)).ObjName);
                        // Both checks must hold: a server KB or any nonzero version, such as 1.0,
                        // skips the conversion.
                        if (!LanviRa.Utils.Context.GetIsServerKnowledgeBase(model) && languageVersion == new Version(0, 0))
                        {
                                LanguageUpgradeHelper.ConvertOrderCaptionProperties(model);
                        }
                        // Runs in every case, after any conversion above.
                        base.CheckActiveLanguagesVersions(model);
                }
        }
}
