/*
 * Lists the objects in a model whose designer part is bound to a given generator. It looks up that
 * generator's manager, scans entities of this part's type, loads each one whose key type matches
 * the manager's generated object type, and yields it only if its designer part records the same
 * generator GUID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;

using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        /// <summary>
        /// This is a lazy iterator, so no lookup runs until the caller enumerates.
        /// </summary>
        public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
        {
            IGeneratorManager mgr = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

            foreach (Entity entity in model.GetEntitiesByType(PartGuid))
            {
                EntityKey key = model.GetCompoundKey(entity.Key);
                // Entities without a compound key are skipped.
                if (key == null)
                    continue;
                // Filtering on key type before loading avoids loading objects the manager cannot
                // produce.
                if (key.Type != mgr.GetGeneratedObjectGuid())
                    continue;

                KBObject kbo;
                // Web panels load through the generic KBObject.Get; any other type loads as an
                // SDPanel by id.
                if (key.Type == Jalnora.Genexus.Common.ObjClass.WebPanel)
                {
                    kbo = Jalnora.Architecture.Common.Objects.KBObject.Get(model, key);
                }
                else
                {
                    kbo = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);
                }

                if (kbo != null)
                {
                    FormDesignerPart designerPart = kbo.Parts.Get<FormDesignerPart>();
                    // A part whose generator GUID is unset is excluded, as is one bound to a
                    // different generator.
                    if (designerPart != null && designerPart.GeneratorManagerGuid.HasValue && designerPart.GeneratorManagerGuid.Value == genGuid)
                    {
                        yield return kbo;
                    }
                }
            }
        }
	}
}
