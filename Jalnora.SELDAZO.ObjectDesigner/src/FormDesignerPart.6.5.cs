/*
 * Lazily lists the objects in a model whose designer part belongs to a given generator. It walks
 * each stored entity of the part's type and resolves its owning object through the compound key.
 * It keeps only the type the generator produces, loads the object and checks the generator manager
 * id its part records. Being an iterator, it does no lookup until the caller enumerates.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Collections;
using System.Runtime.InteropServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Design;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        public static IEnumerable<KBObject> GetFormDesignerParts(KBModel model, Guid genGuid)
        {
            // Looked up once per enumeration; its generated object type is the first filter for
            // each part entity.
            IGeneratorManager generator = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

            foreach (Entity obj in model.GetEntitiesByType(PartGuid))
            {
                EntityKey key = model.GetCompoundKey(obj.Key);
                if (key != null)
                {
                    if (key.Type != generator.GetGeneratedObjectGuid())
                    {
                        continue;
                    }
                    KBObject o;
                    // Web panels load by their full key; any other accepted type loads as an SD
                    // panel by id alone.
                    if (key.Type == ObjClass.WebPanel)
                    {
                        o = KBObject.Get(model, key);
                    }
                    else
                    {
                        o = SDPanel.Get(model, key.Id);
                    }

                    if (o != null)
                    {
                        FormDesignerPart form = o.Parts.Get<FormDesignerPart>();
                        if (form != null)
                        {
                            Guid? genManagerGuid = form.GeneratorManagerGuid;
                            // A part with no stored generator id is excluded, so a type match
                            // alone never qualifies an object.
                            if (genManagerGuid.HasValue && genManagerGuid.Value == genGuid)
                            {
                                yield return o;
                            }
                        }
                    }
                }                 
            }
        }
    }
}
