/*
 * Lazily yields the model's objects whose designer part belongs to a given generator. It scans
 * every entity of the designer-part type and resolves its owning object's key. It keeps only
 * owners of the type that generator produces, then loads each one and reads its FormDesignerPart.
 * An object is returned only when that part records the same generator guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;



namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Because this is an iterator, nothing runs until enumeration starts, including the
        /// generator lookup.
        /// </summary>
        public static IEnumerable<KBObject> GetPartsDesignerWithGenerator(KBModel model, Guid genGuid)
        {
            IGeneratorManager generatorManager = Package.GetPackage().GetIGeneratorsManagers().GetGeneratorManager(genGuid);
            foreach (Entity entity in model.GetEntitiesByType(PartGuid))
            {
                EntityKey key = model.GetCompoundKey(entity.Key);
                // Entities whose compound key cannot be resolved are skipped, as are owners of a
                // type other than the generator's output.
                if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
                    continue;

                object item = null;
                // Web panels load through the general KBObject lookup; any other matching type
                // loads through SDPanel by id.
                if (key.Type == ObjClass.WebPanel)
                    item = KBObject.Get(model, key);
                else
                    item = SDPanel.Get(model, key.Id);
                KBObject currentItem = item as KBObject;
                if (currentItem == null)
                    continue;

                FormDesignerPart part = currentItem.Parts.Get<FormDesignerPart>();
                if (part != null)
                {
                    Guid? gen = part.GeneratorManagerGuid;
                    // Matching the object type alone is not enough, so a part with no stored
                    // generator guid, or a different one, is skipped.
                    if (gen.HasValue && gen.Value == genGuid)
                    {
                        yield return currentItem;
                    }
                }
            }
        }
    }
}
