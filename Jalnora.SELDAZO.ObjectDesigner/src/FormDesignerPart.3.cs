/*
 * Holds the save-time steps of the form designer part: it keeps the objects built by node
 * generators in step with the design, regenerates a web panel's variables, events, rules and web
 * form from the designer tree, and finishes queued removals and re-parenting. Each node stores a
 * map from generator Id to the GUID of the object that generator produced, and that map decides
 * whether an object is created, reattached, renamed or queued for removal. Objects to remove and
 * objects to re-parent after save are collected on the part and later processed and cleared.
 * Progress is written line by line to the output service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;

using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Services;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Validation;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Services;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Validation;
using Jalnora.SELDAZO.Common;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    /// <summary>
    /// Describes a FormDesigner part
    /// </summary>
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region SaveMember

        /// <summary>
        /// Syncs the one object owned by a generator on a node. If the generator still applies, the
        /// object is created or found by its recorded GUID, then updated and saved, and it is added
        /// to generatedObjects only when the save succeeds. If the generator no longer applies, the
        /// object is queued on the part for removal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
            {
                KBObject generatedObj;
                // No GUID is recorded for this generator Id yet, so a fresh object is built.
                // Passing true also logs that the GUID was stored on the node.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
                {
                    generatedObj = CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    generatedObj = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));

                    // A GUID is recorded but the model has no object with it, so the object is
                    // rebuilt.
                    if (generatedObj == null)
                    {
                        generatedObj = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        // Sets the rebuilt object's Guid to the GUID the node now reports for this
                        // generator Id.
                        generatedObj.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                    }

                    // A name change in the designer shows up here as a mismatch and renames the
                    // object. Otherwise only an update is logged, after a blank line.
                    if (generatedObj.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
                    {
                        CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, generatedObj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), generatedObj.Name));
                        generatedObj.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
                    }
                    else
                    {
                        CommonServices.Output.AddLine(String.Empty);
                        CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, generatedObj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
                    }

                    // Re-parenting runs only on this branch, for objects that already had a
                    // recorded GUID.
                    Generator.Generator.SetParentObject(part, generatedObj);
                }

                // Both branches end here. The generator's content is applied before the save, and
                // a failed save leaves the object out of generatedObjects.
                Generator.Generator.UpdateKBObject(generatedObj, objectGenerator);
                if (KBObjectUtils.Save(generatedObj))
                    generatedObjects.Add(generatedObj);
            }
            else if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
            {
                // The generator no longer applies. The object is queued for removal if it still
                // exists, and the recorded GUID is reset either way, so a later save does not look
                // it up again.
                KBObject objectToDelete = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                if (objectToDelete != null)
                {
                    ((FormDesignerPart)part).AddObjectToRemove(objectToDelete);
                }

                ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
            }
        }

        /// <summary>
        /// Creates the object through the generator and records its GUID on the node under the
        /// generator Id. When the generator asks for pre-save generation through preSaveGeneration,
        /// it saves the object at once and logs whether that save worked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            KBObject obj = Generator.Generator.CreateNewObject(part, objectGenerator, out bool preSaveGeneration);
            ((BaseDesignerNode)node).AddGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, ((Entity)obj).Guid.ToString());

            CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectCreating, obj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));

            // The GUID message is logged only for a first creation, not when a missing object is
            // rebuilt.
            if (setGuidToProperty)
            {
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectPropertyGUIDCreating, ((IObjectGenerator)objectGenerator).MethodName, obj.TypeName));
            }

            if (preSaveGeneration)
            {
                bool saved = KBObjectUtils.Save(obj);
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectCreated, obj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), saved ? Messages.Saved : Messages.NotSaved));
            }

            return obj;
        }

        /// <summary>
        /// Deletes every object the part has queued for removal and then empties the
        /// _deletedObjects list. A null queue is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    RemoveGeneratedObject(part, objectToRemove);
                }

                ((FormDesignerPart)part)._deletedObjects.Clear();
            }
        }

        /// <summary>
        /// Sets the parent of each queued object to the designer form taken from _rootElement,
        /// saves it, and then empties the _updateObjectParent list. A null list is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject objToUpdate in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    objToUpdate.Source.SetParent(SELDAZOFormUtils.GetSELDAZOFormFromForm(((FormDesignerPart)part)._rootElement));
                    KBObjectUtils.Save(objToUpdate);
                }

                ((FormDesignerPart)part)._updateObjectParent.Clear();
            }
        }

        /// <summary>
        /// Removes one generated object from the repository and logs the removal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            try
            {
                KBObjectUtils.RemoveFromRepository(objectToRemove);
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectDelete, ((Entity)objectToRemove).Name, ((KBObject)objectToRemove).TypeName));
            }
            catch (Jalnora.Common.Diagnostics.GxException)
            {
                // If the object could not be deleted, we mark it as deleted but we leave it in the KB.
                CommonServices.Output.AddLine(Messages.FailedToDeleteGeneratedObject + ((KBObject)objectToRemove).TypeName);
                // When the repository refuses the delete with a GxException, the object stays in
                // the KB and is handed to RemoveRelationAndStoreToSelfRemove. Other exception
                // types are not caught here.
                RemoveRelationAndStoreToSelfRemove(part, objectToRemove);
            }
        }

        /// <summary>
        /// Regenerates code for the part's object by its type and returns the changed, unchanged
        /// and deleted variables and methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            // The names generated by the last save are read first, so the generators can tell new
            // items from stale ones and pass back an updated list.
            List<string> lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
            List<string> lastEvents;

            // Only web panels take preValidate. The SD panel path is never pre-validated here.
            if (((FormDesignerPart)part).KBObject is WebPanel)
            {
                OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (((FormDesignerPart)part).KBObject is SDPanel)
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else
            {
                // Any other object type generates nothing: every out collection and lastEvents is
                // null, and lastVariables keeps the list read above.
                deleteMethods = newMethods = null;
                deleteVariables = newVariables = sameVariables = null;
                sameMethods = null;
                lastEvents = null;
            }

            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        /// <summary>
        /// Runs the web panel generators in a fixed order: optional validation, variables, events,
        /// rules, and finally the web form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // When preValidate is set, a failed validation throws a ValidationException that
            // carries the collected messages, before anything is generated.
            if (preValidate)
            {
                OutputMessages outputMessage = new OutputMessages();
                if (((FormDesignerPart)part).KBObject.Validate(outputMessage) == false)
                    throw new ValidationException(Messages.ObjectValidateErrors + ((FormDesignerPart)part).KBObject.Name, outputMessage);
            }

            // Variables must come first, because their deleted and unchanged lists are inputs to
            // event generation.
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            GenerateRules(((FormDesignerPart)part));

            GenerateWebForm((FormDesignerPart)part);
        }

        /// <summary>
        /// Rebuilds the Events part source from the code fragments the generator returns and
        /// updates lastEvents by ref.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<CodeFragment> list;

            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out list);

            // When the ea handler is set, each public method fragment that has a method definition
            // is passed to it, and the fragment's source is replaced with whatever Str_Source the
            // handler leaves.
            if (part.ea != null)
            {
                foreach (CodeFragment frag in list)
                {
                    MethodCode mcFrag = frag as MethodCode;
                    if (mcFrag != null && mcFrag.MethodDefAttribute != null && mcFrag.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
                    {
                        UserMethodCustomizationEventArgs customArgs = new UserMethodCustomizationEventArgs(mcFrag.Name, mcFrag.Source, mcFrag.Node, mcFrag.MethodDefAttribute);
                        part.ea(part, customArgs);
                        mcFrag.Source = customArgs.Str_Source;
                    }
                }
            }
            // Every fragment is written with AppendLine, so the new source ends in a line break.
            // OnInvalidate then marks the Events part as changed.
            StringBuilder sb = new StringBuilder();
            foreach (CodeFragment frag in list)
                sb.AppendLine(frag.ToString());
            EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = sb.ToString();
            eventsPart.OnInvalidate();
        }

        /// <summary>
        /// Keeps the root node's PProp text between the start and end marker strings in the Rules
        /// part. Text outside the markers is preserved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string ppropsRoot = formDesignerPart.RootElement.PProp;
            RulesPart part = formDesignerPart.KBObject.Parts.Get<RulesPart>();
            string fullSource = (string)part.Source;
            // With no PProp, the source is written back unchanged and saved.
            if (ppropsRoot == null)
            {
                part.UpdateSource(fullSource);
                part.Save();
                return;
            }
            string startText = Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.START_OF_PP_RULES;
            string endText = Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.END_OF_PP_RULES;
            // If either marker is missing, a new marked block is appended to the end of the
            // source.
            if (!fullSource.Contains(startText) || !fullSource.Contains(endText))
            {
                part.UpdateSource(fullSource + startText + ppropsRoot + endText);
                part.Save();
                return;
            }

            // Example: the source "A"+start+"x"+end+"B" with PProp "y" has "x" between the first
            // start marker and the first end marker. That differs from "y", so it becomes
            // "A"+start+"y"+end+"B". Because Substring(end) begins at the end marker, the marker
            // and the text after it are kept.
            int start = fullSource.IndexOf(startText);
            int end = fullSource.IndexOf(endText);
            // When the block already equals PProp, nothing is written or saved.
            if (fullSource.Substring(start + startText.Length, end - (start + startText.Length)) != ppropsRoot)
            {
                part.UpdateSource(fullSource.Substring(0, start) + startText + ppropsRoot + fullSource.Substring(end));
                part.Save();
            }
        }

        /// <summary>
        /// Delegates to the web panel variable generator. It returns the updated list of last
        /// generated variable names and fills the new, same and delete collections.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        /// <summary>
        /// The SELDAZOForm is cast to WebForm, so a form of any other type throws here. The updated
        /// form is then validated at the default level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateWebForm(FormDesignerPart part)
        {
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.UpdateWebFormWebpanel((WebForm)part.SELDAZOForm, part);
            Jalnora.SELDAZO.ObjectDesigner.UDM.Validation.DesignerValidator.Validate((Entity)part.SELDAZOForm, ValidationLevel.Default);
        }

        #endregion SaveMember
    }
}
