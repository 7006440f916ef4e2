/*
 * Lazily lists the knowledge-base objects whose designer part is bound to a given generator, by
 * scanning the model's designer-part entities, loading each owning object, and yielding it only
 * when both its object type and its part's stored generator id match.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {

        internal static IEnumerable<KBObject> GetGeneratedObjects(Guid genGuid, KBModel model)
        {
            // Because this is an iterator, this lookup runs when enumeration starts, not when the
            // method is called.
            Managers.IGeneratorManager generatorManager = (Managers.IGeneratorManager)Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

            foreach (Entity entity in ((Jalnora.Udm.Framework.Model)model).GetEntitiesByType(FormDesignerPart.PartGuid))
            {
                EntityKey key = ((Jalnora.Udm.Framework.Model)model).GetCompoundKey(entity.Key);
                // Entities with no compound key, or owned by a type this generator doesn't
                // produce, are skipped.
                if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
                    continue;

                KBObject obj;
                // Web panels load through the generic key lookup; any other matching type loads as
                // an SDPanel by id.
                if (key.Type == ObjClass.WebPanel)
                    obj = KBObject.Get(model, key);
                else
                    obj = SDPanel.Get(model, key.Id);

                if (obj == null)
                    continue;

                FormDesignerPart fdPatt = obj.Parts.Get<FormDesignerPart>();
                if (fdPatt == null)
                    continue;

                // A part with no generator id set is never yielded.
                if (fdPatt.GeneratorManagerGuid.HasValue && fdPatt.GeneratorManagerGuid.Value == genGuid)
                    yield return obj;
            }
        }

    }
}
