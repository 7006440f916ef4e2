/*
 * Brings a designer part's generated artifacts into line with its design when the part is saved.
 * UpdateObject picks a path by panel kind. For a web panel it regenerates variables, then rules,
 * then re-parents queued objects, then rewrites the events source, and can optionally validate the
 * panel. Objects produced by generators are linked to designer nodes through a GUID stored per
 * generator Id. UpdateGeneratedObject uses that GUID to create, rename or refresh an object, or,
 * when the generator is switched off, puts the object in the part's removal queue, which
 * RemoveGeneratedObjects later empties by deleting each entry.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;
using System.Xml.XPath;

using System.ComponentModel;
using System.Runtime.InteropServices;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.Common.Services.CodeCompletion;

using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;

using LanviRa.Resources;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]

    /// <summary>
    /// Summary description for FormDesignerPart.
    /// </summary>
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Handles one generator on one node and follows one of four cases. With no stored GUID it
        /// creates a new object. With a stored GUID that resolves, it updates the object in place.
        /// With a stored GUID that no longer resolves, it recreates the object under that same
        /// GUID. When the generator is disabled but a GUID remains, it queues the old object for
        /// removal.
        /// </summary>
        private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
            {
                KBObject obj = null;

                // No GUID on the node means this is the first generation, so the new object's GUID
                // is written back to the node.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
                {
                    obj = CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    obj = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    // The GUID is stored but the model has no such object. The object is rebuilt
                    // and given the stored GUID, so the node's link stays valid without rewriting
                    // the node.
                    if (obj == null)
                    {
                        obj = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        obj.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                    }

                    // A name mismatch means the generator now produces a different name. The
                    // existing object is renamed instead of a second one being created, and the
                    // message records both names.
                    if (obj.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
                    {
                        ((IOutputTarget)CommonServices.Output).AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, obj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), obj.Name));
                        obj.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
                    }
                    else
                    {
                        ((IOutputTarget)CommonServices.Output).AddLine("");
                        ((IOutputTarget)CommonServices.Output).AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, obj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
                    }
                    // The parent is set here only for objects found or recreated through a stored
                    // GUID.
                    Generator.Generator.SetParentObject(part, obj);
                }
                // Every branch meets here: the generator's content is applied, the object is
                // saved, and it is added to generatedObjects so the caller receives each object
                // produced in this pass.
                Generator.Generator.UpdateKBObject(obj, objectGenerator);
                obj.Save();
                generatedObjects.Add(obj);
            }
            else
            {
                // The generator is off but the node still points at an object. The object is
                // queued for deletion if it still exists, and the node's GUID is cleared either
                // way, so re-enabling the generator later creates a fresh object.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
                {
                    KBObject kbObject = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart) part).Model, new Guid(((BaseDesignerNode) node).GetGeneratedObjectGUIDFromId(((IObjectGenerator) objectGenerator).Id)));
                    if (kbObject != null)
                    {
                        ((FormDesignerPart) part).AddObjectToRemove(kbObject);
                    }

                    ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
                }
            }
        }

        /// <summary>
        /// Gets an object from CreateNewObject, whose out flag says whether it was newly created or
        /// reused, and logs a blank line followed by a creating or updating message to match.
        /// Passing setGuidToProperty as false lets the caller impose its own GUID afterwards.
        /// </summary>
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            KBObject obj;
            bool objectCreated;

            obj = Generator.Generator.CreateNewObject(part, objectGenerator, out objectCreated);

            // Only first-time generation records the GUID on the node; the recreate path keeps the
            // GUID already stored.
            if (setGuidToProperty)
            {
                ((BaseDesignerNode)node).SetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, obj.Guid.ToString());
            }

            ((IOutputTarget)CommonServices.Output).AddLine("");
            if (objectCreated)
            {
                ((IOutputTarget)CommonServices.Output).AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectCreating, obj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }
            else
            {
                ((IOutputTarget)CommonServices.Output).AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, obj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }

            return obj;
        }

        /// <summary>
        /// Deletes each queued object and then resets the generated-object records on the root
        /// node. Nothing happens when the queue is null.
        /// </summary>
        private static void RemoveGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    // Failures are handled inside RemoveGeneratedObject, so one undeletable object
                    // does not stop the loop.
                    RemoveGeneratedObject(part, objectToRemove);
                }

                ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).ResetGeneratedObjects();
            }
        }

        /// <summary>
        /// Gives each object queued for after-save the part's own object as its parent and saves
        /// it. The queue is then cleared so the next save does not re-parent the same objects
        /// again.
        /// </summary>
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                //Update new parents
                foreach (KBObject nodeAfterSave in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    nodeAfterSave.Parent = ((KBObjectPart) part).KBObject;
                    nodeAfterSave.Save();
                }

                ((FormDesignerPart)part).ClearObjectsToUpdateAfterSave();
            }
        }

        /// <summary>
        /// The success message is written only after Delete returns. If Delete throws GxException,
        /// the object stays in the knowledge base, is dropped from the removal queue, and a message
        /// reports that it was only removed from the list.
        /// </summary>
        private static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            try
            {
                ((KBObject)objectToRemove).Delete();
                ((IOutputTarget)CommonServices.Output).AddLine(string.Format(LanviRa.Resources.Messages.DesignerRemovingObject, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).Guid.ToString()));
            }
            catch (GxException)
            {
                ((IOutputTarget)CommonServices.Output).AddLine(string.Format(LanviRa.Resources.Messages.DesignerOnlyRemovingFromList, ((KBObject)objectToRemove).Guid.ToString()));
                ((FormDesignerPart)part).RemoveFromObjectsToRemove((KBObject)objectToRemove);
            }
        }

        /// <summary>
        /// Reads the last generated variable names from the root node and passes them by ref into
        /// the panel-specific path. Whatever list results is stored back through
        /// UpdateInformationOfGeneratedItems. For a kind that is neither WebPanel nor SDPanel,
        /// every out collection is null and lastEvents stays null, so the original variable list is
        /// stored back unchanged.
        /// </summary>
        private static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            List<String> lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
            List<String> lastEvents = null;

            if (((FormDesignerPart)part).KBObject is WebPanel)
            {
                OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (((FormDesignerPart)part).KBObject is SDPanel)
            {
                // The SD panel path takes no pre-validation flag.
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else
            {
                newVariables = null;
                deleteVariables = null;
                sameVariables = null;
                newMethods = null;
                deleteMethods = null;
                sameMethods = null;
            }

            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        /// <summary>
        /// The order matters. GenerateVariables yields the deleted and unchanged variable sets that
        /// GenerateEvents needs to rewrite the event code, and parents are updated before the
        /// events are regenerated.
        /// </summary>
        private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            OutputMessages om;

            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
            GenerateRules((FormDesignerPart)part);
            UpdateParentOfGeneratedObjects(part);
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            // Validation runs only after variables, rules and events have all been rewritten. On
            // failure the queued objects are deleted first, then a ValidationException carries the
            // collected messages.
            if (preValidate)
            {
                om = new OutputMessages();
                if (!ValidateWebPanel(((FormDesignerPart)part).KBObject, om))
                {
                    RemoveGeneratedObjects(part);
                    throw new ValidationException(String.Format(LanviRa.Resources.Messages.DesignerErrorValidationPanel, ((FormDesignerPart)part).KBObject.Name), om);
                }
            }
        }

        /// <summary>
        /// Starts from the root node's last generated events. The generator merges them with the
        /// current events source and with the unchanged and deleted variables and controls, and
        /// returns code fragments along with the updated event list.
        /// </summary>
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<CodeFragment> codeFragments;

            Generator.Generator.GenerateEvents((FormDesignerPart)part, ((KBObjectPart) part).KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

            // When a customization callback is set, each public generated method is passed to it,
            // and the method's source is replaced with whatever source the callback leaves in the
            // arguments.
            if (((FormDesignerPart)part).UserMethodCustomizationFunction != null)
            {
                foreach (CodeFragment cf in codeFragments)
                {
                    if (cf is MethodCode)
                    {
                        MethodCode method = (MethodCode)cf;
                        // Methods without a definition attribute or with non-public visibility are
                        // never offered to the callback.
                        if (method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
                        {
                            UserMethodCustomizationArgs userArgs =new UserMethodCustomizationArgs(method.Name, method.Source,method.Node, method.MethodDefAttribute);
                            ((FormDesignerPart)part).UserMethodCustomizationFunction(part, userArgs);
                            method.Source = userArgs.Str_Source;
                        }
                    }
                }
            }

            // The fragments are joined in their generated order, each followed by a newline. The
            // result becomes the whole events source, and the events part is then invalidated.
            StringBuilder sb = new StringBuilder();
            foreach (CodeFragment cf in codeFragments)
            {
                sb.AppendLine(cf.ToString());
            }

            ((EventsPart)((KBObjectPart)part).KBObject.Parts.Get<EventsPart>()).Source = sb.ToString();
            ((KBObjectPart)part).KBObject.Parts.Get<EventsPart>().OnInvalidate();
        }

        /// <summary>
        /// Clears the rules source when no previous rule name is recorded or the recorded name
        /// equals the resource name. Any other recorded name leaves the rules untouched.
        /// </summary>
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            String newRuleName = LanviRa.Resources.Strings.DistinctSort;
            String lastRuleName = (string)formDesignerPart.DistSortRule;

            RulesPart rulesPart = ((KBObjectPart)formDesignerPart).KBObject.Parts.Get<RulesPart>();
            // For example, with an empty recorded name and a non-empty rules source, the source is
            // set to empty and the rules part is invalidated.
            if (String.IsNullOrEmpty(lastRuleName) || (lastRuleName == newRuleName))
            {
                // When the rules source is already empty, the method returns early and skips
                // invalidating the part.
                if (String.IsNullOrEmpty((string)rulesPart.Source))
                {
                    return;
                }

                rulesPart.Source = String.Empty;
                rulesPart.OnInvalidate();
            }
        }

        /// <summary>
        /// Wraps the web panel variable generator, which takes unchanged variables before deleted
        /// ones. The outputs are matched by name, and the updated last-variable list is returned.
        /// </summary>
        public static List<String> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            Generator.Generator.GenerateVariablesForWebPanel((FormDesignerPart)part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        /// <summary>
        /// Updates the Bootstrap and Kendo theme stylesheets before building the static form.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            UpdateBootstrapCSS(part);
            UpdateKendoThemeCSS(part);
            GenerateStaticForm(part);
        }

    }
}
