/*
 * Lazily yields every object in the model whose designer part records the given generator id. It
 * walks all stored entities of this part type and keeps those whose owner has the object type that
 * generator produces. It then loads each owner and checks the id on its part.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        public static IEnumerable<KBObject> GetObjectsGeneratedBy(Guid genGuid, KBModel model)
        {
            Package package = Package.GetPackage;
            IGeneratorManagers generatorManagers = package.GetIGeneratorsManagers();
            IGeneratorManager generatorManager = generatorManagers.GetGeneratorManager(genGuid);

            foreach (Entity entity in model.GetEntitiesByType(PartGuid))
            {
                // The compound key identifies the object that owns this part entity; parts with no
                // owner are skipped.
                EntityKey parentKey = model.GetCompoundKey(entity.Key);
                if (parentKey != null && parentKey.Type == generatorManager.GetGeneratedObjectGuid())
                {
                    KBObject parentKBObject;
                    // Web panels load through the generic lookup, while every other owner type
                    // loads as an SDPanel by id.
                    if (parentKey.Type == ObjClass.WebPanel)
                        parentKBObject = KBObject.Get(model, parentKey);
                    else
                        parentKBObject = SDPanel.Get(model, parentKey.Id);

                    if (parentKBObject != null)
                    {
                        FormDesignerPart designerPart = parentKBObject.Parts.Get<FormDesignerPart>();
                        // A matching owner type is not enough; parts with no recorded generator id
                        // are skipped.
                        if (designerPart != null && designerPart.GeneratorManagerGuid.HasValue && designerPart.GeneratorManagerGuid.Value == genGuid)
                            yield return parentKBObject;
                    }
                }
            }
        }
    }
}
