/*
 * Keeps the objects generated from a form designer part in step with its nodes, and regenerates
 * the owning panel's variables, events and rules from the part. For each node and generator pair,
 * UpdateGeneratedObject creates, relinks, renames or updates the generated KB object, or queues
 * the linked one for deletion when it should no longer be generated. RemoveGeneratedObjects then
 * deletes the queued objects and re-parents and saves any that failed to delete, before clearing
 * that list. UpdateObject chooses the SD panel or web panel path, and both feed the variable and
 * event diffs into the generator and then record the last generated variables and events on the
 * part. GenerateEvents rewrites the events part source from the generated code fragments, and
 * GenerateRules derives the rules target from the designer root node.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Framework;
using Artech.Common.Framework.MessageBox;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.UI.Framework.Output;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.BL.Framework;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects.UI;
using Artech.Architecture.UI.Framework.Composition;
using Artech.Architecture.BL.Framework.Composition;

using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Utilities;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Composition;
using Artech.Genexus.Common.Parts.WorkWithDevices;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Composition;
using Jalnora.SELDAZO.Common.DataSelectors;
using Jalnora.SELDAZO.Common.DataTransferObjects;

using Jalnora.SELDAZO.ObjectDesigner.Native.COM;
using Jalnora.SELDAZO.ObjectDesigner.ApiSource;
using Jalnora.SELDAZO.ObjectDesigner.Composition;
using Jalnora.SELDAZO.ObjectDesigner.EventWizard;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.MidChange;
using Jalnora.SELDAZO.ObjectDesigner.Object;
using Jalnora.SELDAZO.ObjectDesigner.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Reader;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes.Methods;
using Jalnora.SELDAZO.ObjectDesigner.UI.SubTypes;
using Jalnora.SELDAZO.ObjectDesigner.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.UI.Dialogs.NewEvent;
using Artech.K2BDesigner.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UI.Dialogs.NewVariable;
using Artech.Architecture.UI.Framework.Helpers;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            // Parameters arrive typed as object, so each is cast to its concrete type; a caller
            // that passes another type gets an InvalidCastException here.
            FormDesignerPart formDesignerPart = (FormDesignerPart)part;
            BaseDesignerNode designerNode = (BaseDesignerNode)node;
            IObjectGenerator generatorObject = (IObjectGenerator)objectGenerator;

            // When the generator should produce an object, it is created or refreshed, saved and
            // added to generatedObjects; otherwise any object already linked to this generator's
            // Id is unlinked.
            if (generatorObject.ShouldGenerateObject())
            {
                KBObject kbObject;

                // A null GUID for this generator Id means the node has never been linked. The new
                // object's GUID is recorded on the node because true is passed.
                if (designerNode.GetGeneratedObjectGUIDFromId(generatorObject.Id) == null)
                {
                    //there is not generated object related to this node, then it needs to create a new one:
                    kbObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    //there is related object, then is needed to retrive it to update it
                    kbObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(designerNode.GetGeneratedObjectGUIDFromId(generatorObject.Id)));

                    // The node holds a GUID but the model has no object with it. A fresh object is
                    // created without recording a GUID, and the stored GUID is then assigned to it
                    // so the node's link points at it again.
                    if (kbObject == null)
                    {
                        //the relater object has been deleted, then we create a new one and re-create the link
                        kbObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        kbObject.Guid = new Guid(designerNode.GetGeneratedObjectGUIDFromId(generatorObject.Id));
                    }

                    // A stored object whose name differs from the generator's name is renamed and
                    // the rename is logged. Otherwise an empty line and an updating message are
                    // written.
                    if (kbObject.Name != generatorObject.GetObjectName())
                    {
                        CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, kbObject.TypeName, generatorObject.GetObjectName(), kbObject.Name));
                        kbObject.Name = generatorObject.GetObjectName();
                    }
                    else
                    {
                        CommonServices.Output.AddLine("");
                        CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, kbObject.TypeName, generatorObject.GetObjectName()));
                    }

                    // Only objects reached through a stored GUID have their parent set here; newly
                    // created objects get none at this point.
                    Generator.Generator.SetParentObject(part, kbObject);
                }

                // The generator's content is applied on every generating path before the save, so
                // created, relinked and renamed objects all end up saved with the current content.
                Generator.Generator.UpdateKBObject(kbObject, objectGenerator);
                kbObject.Save();

                generatedObjects.Add(kbObject);
            }
            else
            {
                // With no stored GUID there is nothing to unlink, so nothing happens.
                if (designerNode.GetGeneratedObjectGUIDFromId(generatorObject.Id) != null)
                {
                    // If the linked object still exists it is only queued on the part, to be
                    // deleted later by RemoveGeneratedObjects.
                    KBObject objectToRemove = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(designerNode.GetGeneratedObjectGUIDFromId(generatorObject.Id)));

                    if (objectToRemove != null)
                    {
                        formDesignerPart.AddObjectToRemove(objectToRemove);
                    }

                    // The GUID is cleared even when the object was already gone, so the node holds
                    // no link after this branch.
                    designerNode.ResetGeneratedObjectGUIDFromId(generatorObject.Id);
                }
            }
        }

        /// <summary>
        /// Asks the generator to create the object; found reports that an existing object was
        /// returned instead, which selects the updating message rather than the creation one.
        /// setGuidToProperty decides whether the node records the object's GUID against the
        /// generator Id.
        /// </summary>
        static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool found;
            KBObject kbObject = Generator.Generator.CreateNewObject((KBObjectPart)part, (IObjectGenerator)objectGenerator, out found);

            // Skipped when relinking a deleted object, because its GUID is replaced by the stored
            // one afterwards and recording the new GUID would be wrong.
            if (setGuidToProperty)
            {
                (node as BaseDesignerNode).AddGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, kbObject.Guid.ToString());
            }

            // The empty line separates this object's messages in the output from the previous
            // ones.
            CommonServices.Output.AddLine("");

            if (found)
            {
                //if we are updating an existing object, return it.
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, kbObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }
            else
            {
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectCreation, kbObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }

            return kbObject;
        }

        static void RemoveGeneratedObjects(object part)
        {
            // Nothing runs when no objects were queued, including the re-parenting pass below.
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                foreach (KBObject toRemove in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    // A failed delete does not stop the loop; RemoveGeneratedObject logs it and
                    // queues the object for the re-parenting pass below.
                    RemoveGeneratedObject(part, toRemove);
                }

                //after all objects are deleted, there is a last update of contained objects
                UpdateParentOfGeneratedObjects(part);
            }
        }

        /// <summary>
        /// Objects that could not be deleted are given this part's KB object as parent and saved,
        /// then the list is cleared so the next save does not repeat the work.
        /// </summary>
        static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject toUpdate in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    toUpdate.Parent = ((FormDesignerPart)part).KBObject;
                    toUpdate.Save();
                }

                //after all objects are updated, there is a last update to clear this info
                FormDesignerPart auxPart = (FormDesignerPart)part;
                auxPart.CleanObjectsToUpdateAfterSave();
            }
        }

        /// <summary>
        /// The deletion message with type name and GUID is written only after Delete returns. A
        /// GxException is logged with the GUID, and the object is added to ObjectsToUpdateAfterSave
        /// instead of being rethrown.
        /// </summary>
        static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            try
            {
                ((KBObject)objectToRemove).Delete();
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerDeleteObject, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).Guid.ToString()));
            }
            catch (GxException)
            {
                CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerDeleteObjectError, ((KBObject)objectToRemove).Guid.ToString()));
                ((FormDesignerPart)part).ObjectsToUpdateAfterSave.Add((KBObject)objectToRemove);
            }
        }

        /// <summary>
        /// All out collections start as null and stay null when the part's object is neither an SD
        /// panel nor a web panel. In every case the last generated variables and events are then
        /// recorded on the part; lastEvents is null in that case.
        /// </summary>
        static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables,
        out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            List<String> lastVariables;
            List<String> lastEvents;

            // Read before dispatch and passed by ref, so the panel handler can replace the list
            // that is finally recorded.
            lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();

            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;
            lastEvents = null;

            // SDPanel is tested before WebPanel, and objects of any other type generate nothing.
            if (((FormDesignerPart)part).KBObject is SDPanel)
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else
                if (((FormDesignerPart)part).KBObject is WebPanel)
                {
                    OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
                }

            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }


        static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
            out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
        {
            // Collects any prevalidation errors so they can be attached to the ValidationException
            // below.
            OutputMessages messages = new OutputMessages();

            ((FormDesignerPart)part).ProcessAllDynamicGridRows();

            // Variables are generated after the dynamic grid rows are processed. Events are
            // generated next because they take the deleted and unchanged variables computed here.
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            // Prevalidation runs only on request, after generation. It throws only when a pattern
            // instance reports errors into messages.
            if (preValidate)
            {
                //preValidate forms --> if exist pattern instances errors but no part errors ==> display error to warm the user.
                ((FormDesignerPart)part).PreValidateForm();

                //if preValidate forms exists errors --> display error to warm the user with the validation message listig the errors.
                if (((FormDesignerPart)part).HasPatternInstancePreValidationError(messages))
                    throw new ValidationException(String.Format(Messages.FormAnyPatternInstanceHasErrors, ((FormDesignerPart)part).KBObject.ToString()), messages);
            }
        }

        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
        {
            // Starts from the events the root node last generated; the generator updates this list
            // by ref so the caller can record it.
            lastEvents = part.RootElement.LastGeneratedEvents();

            BaseCollection<CodeFragment> newCodeOrder;

            // The current events source is merged with the variable and control diffs
            // (_sameControls, _deleteControls). newCodeOrder holds the fragments in the order they
            // are written back below.
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source,
                            sameVariables, deleteVariables, part._sameControls, part._deleteControls,
                            out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out newCodeOrder);

            //this is for customers purposes
            if (part.dw != null)
            {
                // Only fragments that are MethodCode are visited, and of those only methods marked
                // UserHandMade are passed to part.dw.
                foreach (object objCode in newCodeOrder)
                {
                    if (objCode is MethodCode)
                    {
                        MethodCode userCode = (MethodCode)objCode;
                        if (userCode.MethodDefAttribute != null && userCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserHandMade)
                        {

                            // The method's name, source, node and definition attribute are passed
                            // in. Whatever Str_Source holds after the call replaces the method's
                            // source, so an unchanged value keeps the code as it was.
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(userCode.Name, userCode.Source, userCode.Node, userCode.MethodDefAttribute);
                            part.dw.Invoke(part, args);
                            userCode.Source = args.Str_Source;
                        }
                    }
                }
            }


            // The events source is rebuilt from scratch with each fragment's text followed by a
            // line break, so fragments missing from newCodeOrder are dropped from the part.
            StringBuilder strResult = new StringBuilder();
            foreach (CodeFragment method in newCodeOrder)
            {
                strResult.AppendLine(method.ToString());
            }
            // OnInvalidate is called after the new source is set, so the events part is notified
            // of the change.
            EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = strResult.ToString();
            eventsPart.OnInvalidate();
        }

        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string sheetName = null;
            string newTarget = null;

            RulesPart rulesPart = ((FormDesignerPart)formDesignerPart).KBObject.Parts.Get<RulesPart>();

            rulesPart.Target = string.Empty; //Need to reset to empty to assure the getter target logic is run.

            // Common root nodes take their target from the node and its sheet name; any other root
            // is treated as an SD panel and uses its identifier name as the target.
            if (formDesignerPart.RootElement is BaseDesignerCommonRootNode)
            {
                newTarget = ((BaseDesignerCommonRootNode)formDesignerPart.RootElement).Target;
                sheetName = ((BaseDesignerCommonRootNode)formDesignerPart.RootElement).SheetName;

                // With a sheet name, a target at root level is first rewritten relative to that
                // sheet.
                if (!string.IsNullOrEmpty(sheetName))
                {
                    if (IsRulesTargetRootLevel(newTarget, sheetName))
                        newTarget = UpdateTargetRootToSheet(newTarget, sheetName, null);

                    // Here the part's KBObject is tested as a WebPanel. For a WebPanel, the sheet's
                    // own INCLUDE clause is removed from the target. The match is exact text, for
                    // example ".INCLUDE 'Sheet1'".
                    if (formDesignerPart.KBObject is WebPanel)
                    {
                        rulesPart.Target = newTarget.Replace(".INCLUDE '" + sheetName + "'", string.Empty);
                    }
                    else
                    {
                        //If the panel is inside a sheet, automatically update the event include, please set Target only if it has changed.
                        //This avoids a unwanted push to the Editor.
                        if (rulesPart.Target != newTarget)
                            rulesPart.Target = newTarget;
                    }

                }
                else
                {
                    //Form is contained in a tab within an embedded panel.
                    if (!string.IsNullOrEmpty(newTarget))
                        rulesPart.Target = newTarget;
                }

                // Set if Setter had done by UDP.
                if (!string.IsNullOrEmpty(((BaseDesignerCommonRootNode)formDesignerPart.RootElement).CloneUDPTarget))
                    ((BaseDesignerCommonRootNode)formDesignerPart.RootElement).Target = ((BaseDesignerCommonRootNode)formDesignerPart.RootElement).CloneUDPTarget;

                // A non-empty rules target is written back to the root node and takes precedence
                // over CloneUDPTarget, which only sticks when the rules target is empty.
                if (!string.IsNullOrEmpty(rulesPart.Target))
                {
                    ((BaseDesignerCommonRootNode)formDesignerPart.RootElement).Target = rulesPart.Target;
                }
            }
            else //SDPanel
            {
                // The root element is cast to OAIdentifier, so this branch expects the SD panel
                // root to be one.
                rulesPart.Target = ((OAIdentifier)formDesignerPart.RootElement).Name;
            }

            // Called on both branches so the rules part is notified of its new target.
            rulesPart.OnInvalidate();


            return;
        }


        /// <summary>
        /// Thin wrapper that returns the possibly replaced lastVariables instead of exposing the
        /// ref parameter. The generator takes the out collections in new, same, delete order, which
        /// is matched by name here.
        /// </summary>
        public static List<String> GenerateVariables(FormDesignerPart part, List<String> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        /// <summary>
        /// Grid rows are processed first, then style information is added and the work-with forms
        /// are bound, in that order.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            part.ProcessAllDynamicGridRows();

            part.AddStyleInformation();

            part.BindWorkWithForms();
        }

    }
}
