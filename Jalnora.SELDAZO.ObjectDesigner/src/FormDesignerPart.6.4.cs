/*
 * Enumerates the knowledge-base objects whose designer part is bound to a given generator manager:
 * it walks the stored designer-part entities, resolves each owning object and lazily yields it
 * when the owner type and the part's recorded manager guid both match.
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
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        public static IEnumerable<KBObject> GetObjectsByGeneratorManager(KBModel model, Guid genGuid)
        {
            IGeneratorManager manager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

            foreach (Entity entity in ((Model)model).GetEntitiesByType(FormDesignerPart.PartGuid))
            {
                EntityKey key = (EntityKey)((Model)model).GetCompoundKey(entity.Key);

                // Parts whose owner key cannot be resolved, or whose owner type differs from the
                // type the manager generates, are skipped before any object is loaded.
                if (key != null && key.Type == manager.GetGeneratedObjectGuid())
                {
                    KBObject obj;

                    // Web panels are loaded through the generic key lookup, and any other matching
                    // type is loaded as an SD panel by id alone.
                    if (key.Type == ObjClass.WebPanel)
                    {
                        obj = KBObject.Get(model, key);
                    }
                    else
                    {
                        obj = SDPanel.Get(model, key.Id);
                    }

                    if (obj != null)
                    {
                        FormDesignerPart part = obj.Parts.Get<FormDesignerPart>();

                        if (part != null)
                        {
                            Guid? generatorGuid = part.GeneratorManagerGuid;

                            // The owner type alone is not enough, so a part is yielded only when
                            // its stored manager guid is set and equals genGuid.
                            if (generatorGuid.HasValue && generatorGuid.Value == genGuid)
                            {
                                yield return obj;
                            }
                        }
                    }
                }
            }
        }
    }
}
