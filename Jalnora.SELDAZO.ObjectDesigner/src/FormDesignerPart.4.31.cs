/*
 * Lazily lists the panel objects in a model whose designer part is bound to a given generator
 * manager. It walks the entities stored as this part type and maps each to its owning object's
 * key. It keeps keys whose type matches what the manager generates, loads that object, and yields
 * it only if its designer part records the same manager guid.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Objects;
using System.Runtime.InteropServices;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]

	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        /// <summary>
        /// Being an iterator, nothing here runs until the result is enumerated, and each
        /// enumeration repeats every lookup.
        /// </summary>
        public static IEnumerable<KBObject> FetchPanels(Guid genGuid, KBModel model)
        {
            Package package = Package.GetPackage;

            IGeneratorManager m = package.GetIGeneratorsManagers().GetGeneratorManager(genGuid);


            foreach (Entity entity in model.GetEntitiesByType(FormDesignerPart.PartGuid))
            {
                //Reading designers part of model.
                EntityKey key = model.GetCompoundKey(entity.Key);

                // A null key, or a part owned by another object type, is skipped before any object
                // is loaded.
                if (key != null && key.Type == m.GetGeneratedObjectGuid())
                {
                    KBObject kbObject;
                    // Web panels load through the general lookup by key, and any other matching
                    // type loads as an SDPanel by id.
                    if (key.Type == ObjClass.WebPanel)
                    {
                        kbObject = KBObject.Get(model, key);
                    }
                    else
                    {
                        kbObject = SDPanel.Get(model, key.Id);
                    }

                    if (kbObject != null)
                    {
                        FormDesignerPart formDesignerPart = kbObject.Parts.Get<FormDesignerPart>();

                        if (formDesignerPart != null)
                        {

                            // The type check alone is not enough, because the guid is nullable and
                            // may be unset or name another manager.
                            if (formDesignerPart.GeneratorManagerGuid.HasValue &&
                                formDesignerPart.GeneratorManagerGuid.Value == genGuid)
                            { 
                                yield return kbObject;
                            }
                        }
                    }
                }
            }
        }
    }
}
