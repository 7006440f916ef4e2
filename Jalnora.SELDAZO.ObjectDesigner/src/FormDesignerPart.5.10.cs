/*
 * Lazily yields the model's objects whose form designer part belongs to a given generator. It
 * walks each entity of the form designer part type, maps it to its owning object through the
 * compound key, and keeps owners whose type equals the generator manager's generated object type.
 * It then loads each kept owner and yields it when its part records the same generator guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.UI.Framework.Providers;
using Artech.Packages.Patterns;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Results are produced on demand, so the generator manager lookup and any object loading
        /// happen only once the caller starts enumerating.
        /// </summary>
        private IEnumerable<KBObject> GetObjectsToCheck(Guid genGuid, KBModel model)
        {
            IGeneratorManager gm = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

            foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
            {
                // The compound key identifies the object that owns the part entity; entities
                // without one are skipped.
                EntityKey formObjKey = model.GetCompoundKey(entity.Key);
                if (formObjKey != null && formObjKey.Type == gm.GetGeneratedObjectGuid())
                {
                    KBObject returnObj;
                    // Owners other than web panels are loaded as SD panels by id; if the cast
                    // fails, returnObj stays null and the owner is dropped.
                    if (formObjKey.Type != ObjClass.WebPanel)
                    {
                        int id = formObjKey.Id;
                        returnObj = SDPanel.Get(model, id) as KBObject;
                    }
                    else
                    {
                        returnObj = KBObject.Get(model, formObjKey);
                    }
                    if (returnObj != null)
                    {
                        FormDesignerPart fdp = returnObj.Parts.Get<FormDesignerPart>();
                        if (fdp != null)
                        {
                            // Parts with no recorded generator are skipped rather than compared.
                            if (fdp.GeneratorManagerGuid == null)
                            {
                                continue;
                            }
                            if (fdp.GeneratorManagerGuid == genGuid)
                            {
                                yield return returnObj;
                            }
                        }
                    }
                }
            }
            yield break;
        }
    }
}
