/*
 * Enumerates the objects whose designer part is bound to a given generator manager. A lazy
 * iterator walks the model's entities of the designer part type and resolves each one's parent. It
 * keeps only parents of the manager's generated object type and yields those whose designer part
 * names the requested manager GUID. The entity enumerator is held in a field and disposed in a
 * finally block.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Udm.Framework;
using GarmeLin.WorkWithDevices.Objects;
using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        class FormDesignerPartEnumerable : IEnumerable<KBObject>
        {
            IEnumerator<Entity> ee;
            Guid genGuid;
            KBModel model;

            /// <summary>
            /// Only stores the inputs; no model query runs until enumeration starts.
            /// </summary>
            public FormDesignerPartEnumerable(Guid genGuid, KBModel model)
            {
                this.genGuid = genGuid;
                this.model = model;
            }

            public IEnumerator<KBObject> GetEnumerator()
            {
                // Because iterator bodies run lazily, this lookup happens on the first MoveNext of
                // each enumeration, not when GetEnumerator is called.
                IGeneratorManager generatorMgr = (IGeneratorManager)Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid);
                ee = model.GetEntitiesByType(FormDesignerPart.PartGuid).GetEnumerator();

                try
                {
                    while (ee != null && ee.MoveNext())
                    {
                        Guid? formDesignerManagerGuid = null;
                        // The compound key gives the owning object's key; a part with no parent,
                        // or a parent of another type, is skipped.
                        EntityKey ekParent = model.GetCompoundKey(ee.Current.Key);
                        if (ekParent == null || ekParent.Type != generatorMgr.GetGeneratedObjectGuid())
                        {
                            continue;
                        }

                        KBObject objParent;
                        // Web panels load through the generic getter; any other type that passed
                        // the filter loads as an SDPanel by id.
                        if (ekParent.Type == ObjClass.WebPanel)
                        {
                            objParent = KBObject.Get(model, ekParent);
                        }
                        else
                        {
                            objParent = SDPanel.Get(model, ekParent.Id);
                        }
                        
                        if (objParent != null)
                        {
                            FormDesignerPart designer = objParent.Parts.Get<FormDesignerPart>();
                            if (designer != null)
                            {
                                formDesignerManagerGuid = designer.GeneratorManagerGuid;
                            }
                        }

                        // A parent without a designer part leaves the nullable empty, so it is not
                        // yielded.
                        if (formDesignerManagerGuid != null &&
                            formDesignerManagerGuid.Value == genGuid)
                        {
                            yield return objParent;
                        }
                    }
                }
                finally
                {
                    // The finally block runs when the loop ends and also when a caller disposes
                    // the enumerator early, such as by breaking out of a foreach.
                    if (ee != null)
                    {
                        ee.Dispose();
                    }
                    ee = null;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
