/*
 * Keeps the objects generated from a designer part in step with its designer tree when the part is
 * saved, and regenerates a WebPanel's variables, web form, rules and events. UpdateGeneratedObject
 * handles one generator for one node. It uses the GUID stored on the node under the generator's Id
 * to choose whether to create the object, recreate it, rename or update it, or queue it for
 * removal. RemoveGeneratedObjects later deletes the queued objects. Any object whose deletion
 * raises GxException goes to the after-save list, and UpdateParentOfGeneratedObjects then
 * reassigns its Parent and saves it. UpdateObject picks the WebPanel or SDPanel save path and then
 * records the variables and events that were generated last.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using System.Resources;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Elements;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Patterns;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Code;
using Jalnora.SELDAZO.ObjectDesigner.Generator.HTML;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Controls.Interfaces;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Parsing;
using LanviRa.Utils;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Architecture.Common.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Private Methods

        /// <summary>
        /// Gets the generated object for this node and generator in sync, then updates, saves and
        /// adds it to generatedObjects. If the generator no longer wants an object, a previously
        /// generated one is queued for deletion instead.
        /// </summary>
        private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            // When this is false nothing is saved or added to generatedObjects; only the deletion
            // branch below runs.
            if (((IObjectGenerator)(objectGenerator)).ShouldGenerateObject())
            {
                KBObject generatedObject = null;
                // A null GUID under the generator's Id means no object was ever generated here, so
                // the new object's GUID is written to the node (setGuidToProperty true).
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id) == null)
                {//creating the new object the first time
                    generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    // The stored GUID is looked up in the part's model; a null result means the
                    // object no longer exists there.
                    generatedObject = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id)));
                    if (generatedObject == null)
                    {//the object was deleted by the user after the first generation, we create it again
                        // The node already holds the GUID, so it is not stored again; instead the
                        // recreated object takes over the old GUID, so the node's reference stays
                        // valid.
                        generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        generatedObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id));
                    }
                    //renaming and updating                    
                    if (generatedObject.Name != ((IObjectGenerator)(objectGenerator)).GetObjectName())
                    {
                        //renaming the object
                        CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectRenaming, generatedObject.TypeName, ((IObjectGenerator)(objectGenerator)).GetObjectName(), generatedObject.Name));
                        // The generator's name wins, so an object renamed outside the designer
                        // gets its generated name back on the next save.
                        generatedObject.Name = ((IObjectGenerator)(objectGenerator)).GetObjectName();
                    }
                    else
                    {
                        // The blank line separates this object's messages in the output from those
                        // of the previous one.
                        CommonServices.Output.AddLine("");
                        CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, ((IObjectGenerator)(objectGenerator)).GetObjectName()));
                    }
                    // Only objects found through a stored GUID, or recreated from one, have their
                    // parent set here; this call is not made on the first-creation path.
                    Generator.Generator.SetParentObject(part, generatedObject);
                }
                // The content is updated before Save so the saved object holds the generated
                // content; the object is added to generatedObjects only after saving.
                Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.UpdateKBObject(generatedObject, objectGenerator);
                generatedObject.Save();
                generatedObjects.Add(generatedObject);
            }
            else
            { //we should delete the already generated object
                // Without a stored GUID there is nothing to delete. When a GUID is stored but the
                // object is gone, the GUID is still reset, so a later generation creates a fresh
                // object.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id) != null)
                {
                    KBObject objectToDelete = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id)));
                    if (objectToDelete != null)
                    {
                        ((FormDesignerPart)part).AddObjectToRemove(objectToDelete);
                    }
                    ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id);
                }
            }
        }

        /// <summary>
        /// Creates the object through the generator and reports it in the output. The needToDoUndo
        /// flag returned by CreateNewObject selects which of the two creation messages is written.
        /// </summary>
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool needToDoUndo;
            KBObject obj = Generator.Generator.CreateNewObject(part, objectGenerator, out needToDoUndo);

            // The caller passes false on the recreate path, because it overwrites the object's
            // Guid with the one already stored on the node.
            if (setGuidToProperty)
            {
                //creating the new object the first time, so we save the obj guid in the node.
                ((BaseDesignerNode)node).SetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id, obj.Guid.ToString());
            }
            CommonServices.Output.AddLine("");
            if (needToDoUndo)
            {
                CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectWasCreated, obj.TypeDescriptor.Name, ((IObjectGenerator)(objectGenerator)).GetObjectName()));
            }
            else
            {
                CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectNewlyCreated, obj.TypeDescriptor.Name, ((IObjectGenerator)(objectGenerator)).GetObjectName()));
            }
            return obj;
        }

        /// <summary>
        /// Remove the objects that are left in the collection of obj to delete.
        /// </summary>
        /// <param name="part">Designer Part</param>
        private static void RemoveGeneratedObjects(object part)
        {
            // A null ObjectsToRemove collection means nothing was queued, and neither the loop nor
            // the clear runs.
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    RemoveGeneratedObject(part, objectToRemove);
                }
                // The collection is cleared only after every queued object has been tried, so each
                // save processes the queue once.
                ClearGeneratedObjectsToRemove
(part);
            }
        }

        /// <summary>
        /// Sets the Parent of each object in ObjectsToUpdateAfterSave to this part's KBObject and
        /// saves it, then clears the list. Objects land in this list when their deletion failed in
        /// RemoveGeneratedObject.
        /// </summary>
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject objectToUpdate in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    ((IWithParent)objectToUpdate).Parent = ((FormDesignerPart)part).KBObject;
                    // Each object is saved one at a time, so an exception here leaves the rest
                    // unsaved and the list uncleared.
                    objectToUpdate.Save();
                }
                ClearGeneratedObjectsToUpdateAfterSave(part);
            }
        }

        /// <summary>
        /// Deletes a generated object that is no longer used.
        /// </summary>
        /// <param name="part">Designer Part</param>
        /// <param name="objectToRemove">Object to delete.</param>
        private static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            // Only GxException is caught. The object is then reported as not deletable and queued
            // to have its parent updated after save; other exceptions propagate to the caller.
            try
            {
                ((KBObject)objectToRemove).Delete();
                CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedNotUsedObjectDeleted, ((KBObject)objectToRemove).TypeDescriptor.Name, ((KBObject)objectToRemove).Name), null);
            }
            catch (Jalnora.Common.Diagnostics.GxException)
            {
                CommonServices.Output.AddLine(Messages.DesignerGeneratedNotUsedObjectCannotDelete + ((KBObject)objectToRemove).Name, null);
                AddObjectToUpdateAfterSave(part, objectToRemove);
            }
        }

        /// <summary>
        /// Regenerates the designer's output for the part's KBObject and returns the variable and
        /// method differences through out parameters.
        /// </summary>
        private static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            // All out values start as null so each path assigns them; if the KBObject is neither a
            // WebPanel nor an SDPanel, they stay null and lastEvents reaches
            // UpdateInformationOfGeneratedItems as null.
            List<string> lastVariables = null;

            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;

            // This list is passed by ref into the save path, which replaces it with the variables
            // generated this time.
            lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
            List<string> lastEvents = null;
            if (((FormDesignerPart)part).KBObject is WebPanel)
            {
                OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (((FormDesignerPart)part).KBObject is SDPanel)
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        /// <summary>
        /// Regenerates a WebPanel's variables first, because GenerateEvents needs the deleted and
        /// unchanged variables that this step produces. The web form and rules come next, then the
        /// events, and last an optional validation.
        /// </summary>
        private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            OutputMessages omesages = null;

            // GENERATES THE VARIABLES
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

            GenerateWebForm((FormDesignerPart)part);
            GenerateRules((FormDesignerPart)part);

            //GENERATES THE EVENTS
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            omesages = new OutputMessages();
            if (preValidate)
            {
                KBObject currentObject = ((FormDesignerPart)part).KBObject;
                // If validation fails, the generated changes are undone before ValidationException
                // is thrown, so the object is not left half-generated; the exception carries the
                // collected messages.
                if (!currentObject.Validate(omesages))
                {
                    UndoGeneratedChanges(part);
                    throw new ValidationException(Messages.DesignerObjectValidationFailed + currentObject.Name, omesages);
                }
            }
        }

        /// <summary>
        /// Generate the events of the WebPanel.
        /// </summary>
        /// <param name="part">Designer part.</param>
        /// <param name="deleteVariables">Delete variables.</param>
        /// <param name="sameVariables">Same variables.</param>
        /// <param name="newMethods">New methods.</param>
        /// <param name="deleteMethods">Delete methods.</param>
        /// <param name="sameMethods">Same methods.</param>
        /// <param name="lastEvents">Last events.</param>
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // The events from the previous generation seed lastEvents, which the generator updates
            // by ref.
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<CodeFragment> codeFragments;
            // Generation works from the current Events source together with the variable and
            // control differences, so hand-written code in that source can be matched against what
            // the designer produced.
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);
            // When a handler is attached, each public method that carries a MethodDefAttribute is
            // passed to it, and the source it returns through Str_Source replaces the method's
            // generated source.
            if (part.eh != null)
            {
                foreach (CodeFragment fragment in codeFragments)
                {
                    MethodCode method = fragment as MethodCode;
                    if (method != null && method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
                    {
                        UserMethodCustomizationEventArgs customizationArgs = new UserMethodCustomizationEventArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
                        part.eh.Invoke(part, customizationArgs);
                        method.Source = customizationArgs.Str_Source;
                    }
                }
            }
            // The Events source is rebuilt by joining every fragment on its own line, in the order
            // the generator returned them. Fragments changed by the handler above are included in
            // their customized form.
            StringBuilder eventsSource = new StringBuilder();
            foreach (CodeFragment fragment in codeFragments)
            {
                eventsSource.AppendLine(fragment.ToString());
            }
            EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = eventsSource.ToString();
            // OnInvalidate is called after the new source is assigned, so the Events part is
            // marked as changed.
            eventsPart.OnInvalidate();
        }

        /// <summary>
        /// Generate the variables of the WebPanel.
        /// </summary>
        /// <param name="part">Designer part.</param>
        /// <param name="lastVariables">Last variables.</param>
        /// <param name="newVariables">New variables.</param>
        /// <param name="deleteVariables">Delete variables.</param>
        /// <param name="sameVariables">Same variables.</param>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            // The list passed by ref is replaced with the variables generated now and then
            // returned, so callers can keep it as the new baseline for the next generation.
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }
        #endregion
    }
}
