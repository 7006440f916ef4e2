/*
 * Lazily lists a model's objects whose designer part is tied to a given generator manager. It
 * looks up that manager once, then walks the entities stored under PartGuid. Each entity is mapped
 * to its owner's key, filtered by the object type the manager generates, loaded, and kept only if
 * its part records the same generator GUID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Udm.Framework;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        // Yields the objects whose designer part is bound to the given generator.
        private static IEnumerable<KBObject> GetDesignedObjects(KBModel model, Guid genGuid)
        {
            // Because the method is an iterator, this lookup runs on the first MoveNext, not at
            // the call.
            IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
            foreach (Entity entity in model.GetEntitiesByType(PartGuid))
            {
                // Maps the part entity to the key of the object that owns it; a null key skips the
                // entity.
                EntityKey key = model.GetCompoundKey(entity.Key);
                // Filtering by type before loading avoids loading objects of other kinds.
                if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
                {
                    continue;
                }

                KBObject obj;
                // Web panels load through the generic getter with the full key, while every other
                // type loads as an SDPanel by id.
                if (key.Type == ObjClass.WebPanel)
                {
                    obj = KBObject.Get(model, key);
                }
                else
                {
                    obj = SDPanel.Get(model, key.Id);
                }

                if (obj == null)
                {
                    continue;
                }

                FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();
                // A part with no stored GUID is excluded, so a matching object type alone is not
                // enough.
                if (part != null && part.GeneratorManagerGuid.HasValue && part.GeneratorManagerGuid.Value == genGuid)
                {
                    yield return obj;
                }
            }
        }
    }
}
