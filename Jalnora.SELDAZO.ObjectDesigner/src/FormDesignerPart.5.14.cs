/*
 * Lazily yields knowledge-base objects whose designer part is bound to a given generator,
 * filtering part entities by owning object type, then by the part's stored generator id.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        public static IEnumerable<KBObject> GetObjectsForGenerator(KBModel model, Guid genGuid)
        {
            // Resolved once; every entity is checked against this manager's generated object type.
            IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
            foreach (Entity entity in ((Model)model).GetEntitiesByType(FormDesignerPart.PartGuid))
            {
                EntityKey key = model.GetCompoundKey(entity.Key);
                // Entities without a compound key, or owned by a type the generator doesn't
                // produce, are skipped.
                if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
                {
                    continue;
                }

                // Web panels load by full key; any other type loads as a panel by id alone.
                KBObject current = key.Type == ObjClass.WebPanel ? KBObject.Get(model, key) : SDPanel.Get(model, key.Id);
                if (current == null)
                {
                    continue;
                }

                FormDesignerPart designerPart = current.Parts.Get<FormDesignerPart>();
                // A matching type isn't enough: the part must record this exact generator id, so
                // parts with none set are excluded.
                if (designerPart != null && designerPart.GeneratorManagerGuid.HasValue && designerPart.GeneratorManagerGuid.Value == genGuid)
                {
                    yield return current;
                }
            }
        }
    }
}
