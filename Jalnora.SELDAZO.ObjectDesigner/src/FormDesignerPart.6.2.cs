/*
 * Lazily lists the knowledge base objects whose designer part belongs to a given generator. It
 * looks up the generator manager for the GUID, walks the entities stored with this part's type,
 * and keeps those whose compound key has the manager's generated object type. Each kept object is
 * loaded and yielded only when its own designer part records that same generator GUID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.BL.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;


namespace Jalnora.SELDAZO.ObjectDesigner
{
    /// <summary>
    /// Represents a form design part .
    /// </summary>
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer"),
    Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {      
        /// <summary>
        /// Because it uses yield return, nothing runs until the caller enumerates the result, and
        /// objects are loaded one at a time as enumeration proceeds.
        /// </summary>
        private static IEnumerable<KBObject> GetGeneratedObjects(KBModel model, Guid genGuid)
        {
            IGeneratorManager genManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);

            foreach (Entity entity in model.GetEntitiesByType(PartGuid))
            {
                EntityKey key = model.GetCompoundKey(entity.Key);

                if (key != null && key.Type == genManager.GetGeneratedObjectGuid())
                {
                    KBObject kbo;

                    // Web panels load through the generic KBObject lookup; any other matching type
                    // is loaded as an SDPanel by its id alone.
                    if (key.Type == ObjClass.WebPanel)
                        kbo = KBObject.Get(model, key);
                    else
                        kbo = SDPanel.Get(model, key.Id);

                    if (kbo != null)
                    {
                        FormDesignerPart formpart = kbo.Parts.Get<FormDesignerPart>();

                        if (formpart != null)
                        {
                            Guid? guid = formpart.GeneratorManagerGuid;

                            // The key check only narrows by object type, so the part's stored
                            // GeneratorManagerGuid must also equal genGuid; a part with no GUID
                            // set is skipped.
                            if (guid.HasValue && guid.Value == genGuid)
                                yield return kbo;
                        }
                    }
                }
            }
        }
    }
}
