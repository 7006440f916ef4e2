/*
 * Finds the objects in a model whose designer part records a given generator manager. It scans the
 * entities of type PartGuid and resolves the key of each one's owning object. It keeps only
 * objects of the type that manager generates, loads each as a web panel or SD panel, and yields
 * those whose part stores the same manager guid. Results are produced lazily, so the scan runs
 * only as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, ISource, IOptionalPart, System.Xml.XPath.IXPathNavigable
    {
        public static IEnumerable<KBObject> GetSameGeneratorManger(Guid genGuid, KBModel model)
        {
            // The manager is needed only for the object type it generates, which filters every
            // candidate below.
            IGeneratorManager manager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

            foreach (Entity en in model.GetEntitiesByType(PartGuid))
            {
                // Entities with no compound key have no owning object to load and are skipped.
                EntityKey key = model.GetCompoundKey(en.Key);
                if (key == null)
                    continue;

                Guid type = key.Type;
                if (type != manager.GetGeneratedObjectGuid())
                    continue;

                // Web panels load through the general KBObject lookup by full key; any other
                // matching type loads as an SDPanel by id alone.
                KBObject obj = (type == ObjClass.WebPanel) ? KBObject.Get(model, key) : (KBObject)SDPanel.Get(model, key.Id);
                if (obj == null)
                    continue;

                FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
                if (part != null)
                {
                    Guid? guid = part.GeneratorManagerGuid;
                    // Parts that never recorded a manager guid cannot match and are skipped.
                    if (!guid.HasValue)
                        continue;

                    if (part.GeneratorManagerGuid.Value != genGuid)
                        continue;

                    yield return obj;
                }
            }
        }
    }
}
