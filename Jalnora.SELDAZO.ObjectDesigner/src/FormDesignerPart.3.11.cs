/*
 * Keeps the objects and parts that a form designer generates in step with the designer when it is
 * saved. UpdateObject picks a save path by the kind of panel that owns the part. For a web panel,
 * that path rebuilds the variables, the web form and the events source, and can validate the
 * object afterwards. UpdateGeneratedObject creates, reuses, renames or queues for deletion the
 * object tied to one generator, which it links to a designer node through a GUID stored under the
 * generator's Id. RemoveGeneratedObjects and UpdateParentOfGeneratedObjects then act on the
 * removal and re-parenting queues that the part holds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;



namespace Jalnora.SELDAZO.ObjectDesigner
{

    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{

        /// <summary>
        /// Brings the object behind one generator into line with the designer node: it is created,
        /// found or recreated and then updated and saved when the generator asks for it, and
        /// otherwise it is queued for removal and its link is cleared.
        /// </summary>
        private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            BaseDesignerNode designerNode = (BaseDesignerNode)node;
            IObjectGenerator generator = (IObjectGenerator)objectGenerator;
            KBObject kbObjectFromGUID;
            if (generator.ShouldGenerateObject())
            {
                KBObject kBObject = null;
                // No GUID is recorded under this generator's Id, so a new object is made and its
                // GUID is written to the node, which links it on later saves.
                if (designerNode.GetGeneratedObjectGUIDFromId(generator.Id) == null)
                {
                    kBObject = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    kBObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(designerNode.GetGeneratedObjectGUIDFromId(generator.Id)));
                    if (kBObject == null)
                    {
                        // The recorded GUID points at nothing in the model, so a replacement is
                        // built without touching the node. It is then given the recorded GUID, so
                        // the node's stored value stays valid and no new link has to be written.
                        kBObject = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        kBObject.Guid = new Guid(designerNode.GetGeneratedObjectGUIDFromId(generator.Id));
                    }
                    // A name that no longer matches the generator's name is treated as a rename,
                    // and a message reports it. Otherwise an "updating" message is written after a
                    // blank separator line.
                    if (kBObject.Name != generator.GetObjectName())
                    {
                        CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, kBObject.TypeName, generator.GetObjectName(), kBObject.Name));
                        kBObject.Name = generator.GetObjectName();
                    }
                    else
                    {
                        CommonServices.Output.AddLine("");
                        CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, kBObject.TypeName, generator.GetObjectName()));
                    }
                    Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.SetParentObject(part, kBObject);
                }
                // The new, recreated and existing cases all meet here: the content is refreshed
                // from the generator, the object is saved, and it is collected into
                // generatedObjects for the caller.
                Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.UpdateKBObject(kBObject, objectGenerator);
                kBObject.Save();
                generatedObjects.Add(kBObject);
                return;
            }
            // The generator no longer wants an object. If one was linked and still exists, it is
            // queued on the part for deletion instead of being deleted now.
            if (designerNode.GetGeneratedObjectGUIDFromId(generator.Id) != null)
            {
                kbObjectFromGUID = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(designerNode.GetGeneratedObjectGUIDFromId(generator.Id)));
                if (kbObjectFromGUID != null)
                {
                    ((FormDesignerPart)part).AddObjectToRemove(kbObjectFromGUID);
                }
                // The link is reset even when the object was already gone, so a later save starts
                // again from the "no GUID" branch.
                designerNode.ResetGeneratedObjectGUIDFromId(generator.Id);
            }
        }

        /// <summary>
        /// Builds the object through the shared generator. The out flag chooses between the
        /// "creating" and the "regenerated updating" message. setGuidToProperty is false when the
        /// caller will overwrite the object's Guid itself, as in the recreate branch above.
        /// </summary>
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool flag;
            KBObject kBObject = Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.CreateNewObject(part, objectGenerator, out flag);
            if (setGuidToProperty)
            {
                ((BaseDesignerNode)node).SetPropertyValue(((IObjectGenerator)objectGenerator).Id, kBObject.Guid.ToString());
            }
            CommonServices.Output.AddLine("");
            if (flag)
            {
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectCreating, kBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }
            else
            {
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerReGeneratedObjectUpdating, kBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }
            return kBObject;
        }

        /// <summary>
        /// Deletes each object queued in ObjectsToRemove. A null queue means nothing was queued.
        /// </summary>
        private static void RemoveGeneratedObjects(object part)
        {
            FormDesignerPart designerPart = (FormDesignerPart)part;
            if (designerPart.ObjectsToRemove != null)
            {
                foreach (KBObject kBObject in designerPart.ObjectsToRemove)
                {
                    FormDesignerPart.RemoveGeneratedObject(part, kBObject);
                }
            }
        }

        /// <summary>
        /// Makes the designer part's own KBObject the parent of each object queued in
        /// ObjectsToUpdateAfterSave, and saves each object again so the new parent is stored. A
        /// null queue is skipped.
        /// </summary>
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            FormDesignerPart designerPart = (FormDesignerPart)part;
            if (designerPart.ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject kBObject in designerPart.ObjectsToUpdateAfterSave)
                {
                    kBObject.Parent = designerPart.KBObject;
                    kBObject.Save();
                }
            }
        }

        /// <summary>
        /// A delete that fails with GxException is reported with the object's GUID, and the object
        /// is taken off the part's removal queue. Any other exception escapes to the caller.
        /// </summary>
        private static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            KBObject kBObject = (KBObject)objectToRemove;
            try
            {
                kBObject.Delete();
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRemove, kBObject.TypeName, kBObject.Guid.ToString()), null);
            }
            catch (GxException)
            {
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectNotRemove, kBObject.Guid.ToString()), null);
                ((FormDesignerPart)part).RemoveObjectToRemove(kBObject);
            }
        }

        /// <summary>
        /// All out collections start as null. If the owning object is neither a WebPanel nor an
        /// SDPanel, they stay null, and UpdateInformationOfGeneratedItems receives the unchanged
        /// variable list with null events.
        /// </summary>
        private static void UpdateObject(object part, bool preValidate, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> newVariables, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> sameVariables, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> deleteVariables, out BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> newMethods, out BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> deleteMethods, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.ReplaceMethod> sameMethods)
        {
            FormDesignerPart designerPart = (FormDesignerPart)part;
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;
            // This list holds the variables from the previous generation. The panel handler takes
            // it by ref and may replace it, and the final list is what gets recorded.
            List<string> list = ((BaseDesignerRootNode)designerPart.RootElement).LastGeneratedVariables();
            List<string> lastEvents = null;
            if (designerPart.KBObject is WebPanel)
            {
                FormDesignerPart.OnSaveWebPanel(part, preValidate, ref list, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (designerPart.KBObject is SDPanel)
            {
                FormDesignerPart.OnSaveSDPanel(part, ref list, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            designerPart.UpdateInformationOfGeneratedItems(list, lastEvents);
        }

        /// <summary>
        /// The steps run in order: variables first, because event generation takes the deleted and
        /// unchanged variables they produce. Pending removals come next, then the form, then the
        /// events.
        /// </summary>
        private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> newVariables, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> deleteVariables, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> sameVariables, out BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> newMethods, out BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> deleteMethods, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            FormDesignerPart designerPart = (FormDesignerPart)part;
            lastVariables = FormDesignerPart.GenerateVariables(designerPart, lastVariables, out newVariables, out deleteVariables, out sameVariables);
            designerPart.SetAllPendingObjectToRemoveBeforeDelete();
            FormDesignerPart.GenerateWebForm(designerPart);
            FormDesignerPart.GenerateEvents(designerPart, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            OutputMessages outputMessages = new OutputMessages();
            // Validation runs only after the variables, form and events source have been
            // rewritten. A failure throws ValidationException carrying the collected messages, and
            // the rewritten parts are not rolled back here.
            if (preValidate)
            {
                if (!designerPart.KBObject.Validate(outputMessages))
                {
                    throw new ValidationException(string.Format(Jalnora.SELDAZO.Common.Resources.Validation.ObjectPartCannotBeSaved, designerPart.KBObject.Name), outputMessages);
                }
            }
        }

        /// <summary>
        /// Regenerates the events source from the current EventsPart text, the unchanged and
        /// deleted variables, and the part's unchanged and deleted controls. lastEvents starts as
        /// the previously generated event list and is updated by ref.
        /// </summary>
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> deleteVariables, BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> sameVariables, out BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> newMethods, out BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> deleteMethods, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<CodeFragment> orderedFragments;
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part, ((SourcePart)((KBPartCollection<KBObject, KBObjectPart>)part.KBObject.Parts).Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out orderedFragments);
            // When a handler is attached, each method fragment marked PUBLIC through its
            // MethodDefAttribute is offered to the handler. Its Source is then replaced with
            // whatever the handler leaves in Str_Source.
            if (part.eh != null)
            {
                foreach (CodeFragment codeFragment in orderedFragments)
                {
                    if (codeFragment is MethodCode)
                    {
                        MethodCode methodCode = (MethodCode)(object)codeFragment;
                        if (methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.PUBLIC)
                        {
                            Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationEventArgs e = new Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationEventArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
                            part.eh(part, e);
                            methodCode.Source = e.Str_Source;
                        }
                    }
                }
            }
            // Fragments are joined in the order the generator returned, one per line, and the
            // result replaces the whole events source. OnInvalidate then signals that the part
            // changed.
            StringBuilder stringBuilder = new StringBuilder();
            foreach (CodeFragment current in orderedFragments)
            {
                stringBuilder.AppendLine(((object)current).ToString());
            }
            EventsPart eventsPart = ((KBPartCollection<KBObject, KBObjectPart>)part.KBObject.Parts).Get<EventsPart>();
            ((SourcePart)eventsPart).Source = stringBuilder.ToString();
            ((KBObjectPart)eventsPart).OnInvalidate();
        }

        /// <summary>
        /// Wraps the web panel variable generator. The generator's out parameters come in the order
        /// new, same, delete, which differs from this method's order, so the names must be matched
        /// with care. It returns the possibly replaced last-variables list.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> newVariables, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> deleteVariables, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> sameVariables)
        {
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        /// <summary>
        /// Runs three steps on the part in a fixed order: create the tab, add the controls to the
        /// form, then set the variables.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            part.CreateTab();
            part.AddControlsOnForm();
            part.SetVariables();
        }

    }
}
