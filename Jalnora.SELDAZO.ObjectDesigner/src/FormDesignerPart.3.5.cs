/*
 * Keeps the objects, variables, event code and rules generated from a form designer in step with
 * the knowledge base when the designer is saved. UpdateGeneratedObject links each generator to its
 * object through a GUID stored on a designer node under the generator's Id. Objects that are no
 * longer wanted go into the part's ObjectsToRemove queue, and objects to re-parent go into
 * ObjectsToUpdateAfterSave. Both lists are consumed and then set to null. For web panels,
 * UpdateObject deletes the queued objects, regenerates variables, then events, then optionally
 * validates; UpdateInformationOfGeneratedItems then records the last generated names.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using Jalnora.Common.Framework.Persistence;
using Jalnora.Architecture.Common.Framework;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Controls;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Interop;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Identity;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Utils;
using System.Text;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Extension;
using Jalnora.Genexus.Common.Objects.Events;
using Jalnora.Genexus.Common.Parts.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.ObjectDesigner.Refactor;
using Jalnora.SELDAZO.ObjectDesigner.Processor;
using Jalnora.Common.WinForms;
using Jalnora.Architecture.Common.Util;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator.PanelGenerators.PlatformAgnosticGenerator;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Save Customization
        /// <summary>
        /// Syncs one generator with its object. If the generator wants an object and the node holds
        /// no GUID for its Id, a new object is created and its GUID is recorded. If a GUID is held,
        /// the object is looked up and recreated under that same GUID when missing, renamed when
        /// needed and re-parented. In all wanted cases the object is then filled by UpdateKBObject,
        /// saved and appended to generatedObjects. If the generator wants no object, any recorded
        /// object that still exists is queued for removal and the node's GUID is reset.
        /// </summary>
        private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
            {
                KBObject objectToUpdate = null;

                // A null GUID for this generator's Id means nothing has been generated for it yet.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
                {
                    //Create new Object
                    objectToUpdate = CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else //Already has a generated Object
                {
                    //Check if the Object Exists, it may be deleted and recreated (as from a "spanish knowledge base" to a "Translated Knowledge Base")
                    objectToUpdate = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    if (objectToUpdate == null)
                    {
                        // Passing false keeps CreateOrUpdateNewObject from writing the new
                        // object's GUID to the node. The next line then overwrites the object's
                        // Guid with the recorded one, so the node's link stays valid.
                        objectToUpdate = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        objectToUpdate.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                    }

                    // The rename message is formatted with the type name, the generator's new name
                    // and the object's current name, before the object is renamed.
                    if (objectToUpdate.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
                    {
                        CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectRenaming, objectToUpdate.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), objectToUpdate.Name));
                        objectToUpdate.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
                    }
                    else
                    {
                        CommonServices.Output.AddLine("");
                        CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectUpdating, objectToUpdate.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
                    }
                    // Only the branch for an already recorded GUID calls SetParentObject here.
                    Generator.Generator.SetParentObject(part, objectToUpdate);
                }
                Generator.Generator.UpdateKBObject(objectToUpdate, objectGenerator);
                // The object is saved before it is added to generatedObjects, so the list holds
                // only saved objects.
                objectToUpdate.Save();
                generatedObjects.Add(objectToUpdate);
            }
            else
            {
                // The object is not deleted here. AddObjectToRemove queues it, and
                // RemoveGeneratedObjects deletes it on a later pass.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
                {
                    KBObject objectToRemove = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    if (objectToRemove != null)
                        ((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
                    ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
                }
            }
        }

        /// <summary>
        /// Generator.CreateNewObject reports through alreadyGenerated whether it returned an
        /// existing object. An existing object is only logged and the node is left untouched. A
        /// newly created object is logged and, when setGuidToProperty is true, its Guid string is
        /// stored on the node under the generator's Id.
        /// </summary>
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool alreadyGenerated;
            KBObject objectToUpdate = Generator.Generator.CreateNewObject(part, objectGenerator, out alreadyGenerated);

            if (alreadyGenerated)
            {
                CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectFound, objectToUpdate.TypeName, (((IObjectGenerator)objectGenerator).GetObjectName())));
            }
            else
            {
                CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectCreating, objectToUpdate.TypeName, (((IObjectGenerator)objectGenerator).GetObjectName())));
                //Set the Guid to a Generated object Property
                if (setGuidToProperty)
                    ((BaseDesignerNode)node).SetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, (objectToUpdate).Guid.ToString());
            }
            return objectToUpdate;
        }

        /// <summary>
        /// Deletes every object queued in ObjectsToRemove and then sets the queue to null, so a
        /// later save will not try to delete them again. A null queue means nothing is queued.
        /// </summary>
        private static void RemoveGeneratedObjects(object part)
        {
            //Remove Objects Generated before
            var objects = ((FormDesignerPart)part).ObjectsToRemove;
            if (objects != null)
            {
                foreach (var item in objects)
                {
                    RemoveGeneratedObject(part, item);
                }
            }
            ((FormDesignerPart)part).ObjectsToRemove = null;
        }

        /// <summary>
        /// For each object in ObjectsToUpdateAfterSave, sets the part's KBObject as parent and
        /// reruns UpdateKBObject. The list is then set to null so the same objects are not
        /// processed twice.
        /// </summary>
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            //Now use the Parts saved
            var lobjects = ((FormDesignerPart)part).ObjectsToUpdateAfterSave;
            if (lobjects != null)
            {
                foreach (var item in lobjects)
                {
                    Generator.Generator.SetParentObject(((FormDesignerPart)part).KBObject, item);
                    Generator.Generator.UpdateKBObject(item);
                }
            }
            ((FormDesignerPart)part).ObjectsToUpdateAfterSave = null;
        }

        /// <summary>
        /// Remove the generated <see cref="KBObject"/>
        /// </summary>
        private static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            // A GxException from Delete does not propagate. The error is logged and
            // ModelIntegrityService reverts the entity, so RemoveGeneratedObjects continues with
            // the next queued object.
            try
            {
                ((KBObject)objectToRemove).Delete();
                CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectRemoving, ((KBObject)objectToRemove).TypeName, ((IEntityKey)((KBObject)objectToRemove).Key).ToString()));
            }
            catch (GxException)
            {
                CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectRemovingError, ((IEntityKey)((KBObject)objectToRemove).Key).ToString()));
                ((ModelIntegrityService)((FormDesignerPart)part).Model.Get<ModelIntegrityService>()).Revert((Entity)objectToRemove);
            }
        }
        #endregion

        #region Generation

        /// <summary>
        /// Every out collection starts as null. A KBObject that is neither a WebPanel nor an
        /// SDPanel therefore returns all nulls, and lastEvents stays null.
        /// UpdateInformationOfGeneratedItems still runs in that case, with the variable list read
        /// from the root node.
        /// </summary>
        private static void UpdateObject(object part, bool preValidate,
                                        out BaseCollection<FormVariable> newVariables,
                                        out BaseCollection<FormVariable> sameVariables,
                                        out BaseCollection<FormVariable> deleteVariables,
                                        out BaseCollection<MethodCode> newMethods,
                                        out BaseCollection<MethodCode> deleteMethods,
                                        out BaseCollection<ReplaceMethod> sameMethods)
        {
            List<string> lastVariables;
            List<string> lastEvents;

            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;
            lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
            lastEvents = null;

            if (((FormDesignerPart)part).KBObject is WebPanel)
            {
                // Only the web panel path takes preValidate; the SD panel path never validates
                // here.
                OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (((FormDesignerPart)part).KBObject is SDPanel)
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            OutputMessages outputMessages = null;

            // Queued objects are deleted before any code is regenerated. Variables must be
            // generated before events, because GenerateEvents uses the deleteVariables and
            // sameVariables sets produced by GenerateVariables.
            RemoveGeneratedObjects(part);

            //Generate Variables
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

            //Generate Events --> To force source validation and Parse Service calls
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            outputMessages = new OutputMessages();
            // Validation runs only when preValidate is true. By then the events source has already
            // been rewritten, and a failure throws a ValidationException that carries the
            // collected output messages.
            if (preValidate && !((FormDesignerPart)part).KBObject.Validate(outputMessages))
            {
                throw new ValidationException(String.Format(Messages.DesignerErrorGeneratingCode, ((FormDesignerPart)part).KBObject.Name), outputMessages);
            }
        }
        
        /// <summary>
        /// Starts from the root node's last generated events. Generator.GenerateEvents uses the
        /// current events source, the same and deleted variable sets and the part's same and
        /// deleted controls. It returns the method sets and the code fragments, and may update
        /// lastEvents. The fragments are then joined and written back as the new events source.
        /// </summary>
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
                        out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
            out List<string> lastEvents)
        {
            lastEvents = part.RootElement.LastGeneratedEvents();
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out var codeFragmentsFromSource);

            // When part.ei is null, fragments are written back unchanged.
            if (part.ei != null)
            {
                foreach (CodeFragment codeFragment in codeFragmentsFromSource)
                {
                    if (codeFragment is MethodCode)
                    {
                        MethodCode methodCode = (MethodCode)codeFragment;
                        // Only MethodCode fragments whose MethodDefAttribute is present and marked
                        // Public are passed through part.ei.
                        if (methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
                        {
                            UserMethodCustomizationEventArgs args = new UserMethodCustomizationEventArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
                            part.ei(part, args);
                            // The fragment's source is replaced by whatever Str_Source holds after
                            // the call.
                            methodCode.Source = args.Str_Source;
                        }
                    }
                }
            }

            // Fragments keep the generator's order, and each fragment's ToString is followed by a
            // line break.
            StringBuilder csharpSource = new StringBuilder();
            foreach (CodeFragment codeFragment in codeFragmentsFromSource)
            {
                csharpSource.AppendLine(codeFragment.ToString());
            }

            EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = csharpSource.ToString();
            // OnInvalidate is called only after the new source has been assigned.
            eventsPart.OnInvalidate();
        }

        /// <summary>
        /// Builds the rules source in one of three ways, then saves it. With a null XamlSource, the
        /// DesignerStartRuleSource template gets an empty name and the method returns early. With a
        /// null DataSource, the template gets DesignerId. Otherwise the template gets an empty name
        /// and is followed by the refactored rules.
        /// </summary>
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string source = formDesignerPart.XamlSource;

            RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();

            if (source == null)
            {
                rulesPart.Source = string.Format(LanviRa.Resources.Messages.DesignerStartRuleSource, ""); ;
                rulesPart.Save();
                return;
            }

            string dataSource = formDesignerPart.DataSource;
            string designerName = formDesignerPart.DesignerId;

            if (dataSource == null)
            {
                rulesPart.Source = string.Format(LanviRa.Resources.Messages.DesignerStartRuleSource, designerName); 
            }
            else
            {
                // Available grid properties are set from the part's BaseTable before
                // RefactorRulesAction is called.
                GridProperties.SetAvailableProperties(formDesignerPart.BaseTable);
                rulesPart.Source = string.Format(LanviRa.Resources.Messages.DesignerStartRuleSource, "") + RefactorRules.RefactorRulesAction(dataSource, designerName, source);
            }
            rulesPart.Save();
        }

        /// <summary>
        /// Forwards to the generator, which updates lastVariables by reference, and returns the
        /// updated list so callers can assign it.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables,
                                                    out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        public static void GenerateWebForm(FormDesignerPart part)
        {
            // Integration test runs always use the .NET Framework form generator. Otherwise the
            // IsDotNetCore preference chooses between the .NET Core and .NET Framework generators.
            if (SELDAZOIntegrationTestsHelper.IsRunningInSELDAZOIntegrationTests())
            {
                GenerateWebFormNetFramework(part);
            }
            else
            {
                if (Preferences.IsDotNetCore())
                    GenerateWebFormNetCore(part);
                else
                    GenerateWebFormNetFramework(part);
            }
        }
        #endregion
    }
}
