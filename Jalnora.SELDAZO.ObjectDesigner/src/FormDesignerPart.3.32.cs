/*
 * Lazily yields the model's objects whose FormDesigner part is bound to a given generator. It
 * resolves the generator manager for the guid and scans every entity of this part's type. Each
 * entity is mapped to its owning object's key, and keys not of the manager's generated-object type
 * are dropped. The object is then loaded and yielded only when its FormDesigner part stores the
 * same generator guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Storage;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Categories;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture;
using Artech.Architecture.BL.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Architecture.Common.Collections;
using System.Windows.Forms;
using System.Collections;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common;
using Artech.Architecture.Language.Entities;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        internal static IEnumerable<KBObject> GetGeneratedObjects(Guid genGuid, KBModel model)
        {
            IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
            // The model is cast to Model here and on the next call, so any other KBModel type
            // throws.
            foreach (Jalnora.Udm.Framework.Entity entity in ((Model)model).GetEntitiesByType(FormDesignerPart.PartGuid))
            {
                EntityKey key = (EntityKey)((Model)model).GetCompoundKey(entity.Key);
                if (key == null || key.Type != generatorManager.GetGeneratedObjectGuid())
                    continue;

                KBObject kBObject;
                // Web panels load by full key; every other matching type loads as an SDPanel by
                // id.
                if (key.Type == ObjClass.WebPanel)
                    kBObject = KBObject.Get(model, key);
                else
                    kBObject = SDPanel.Get(model, key.Id);

                if (kBObject == null)
                    continue;

                FormDesignerPart contentPart = kBObject.Parts.Get<FormDesignerPart>();
                if (contentPart == null)
                    continue;

                Guid? guid = contentPart.GeneratorManagerGuid;
                // A part with no stored generator guid is skipped, as is one bound to a different
                // generator.
                if (guid.HasValue && guid.Value == genGuid)
                    yield return kBObject;
            }
        }
    }
}
