/*
 * Turns a designer tree into the owning object's generated objects, variables, events source and
 * rules. On save, UpdateObject picks a path by owner type: for a web panel it regenerates
 * variables, deletes objects queued for removal, re-parents objects queued after save, rebuilds
 * the events source and can then validate. Each node keeps the GUID of its generated object in a
 * property keyed by the generator Id, so later saves find the same object again. The order
 * matters: the variable results (deleted and unchanged variables) are inputs to event generation.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;

using LanviRa.Utils;

using Artech.Udm.Framework;
using LanviRa.Resources;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Filter methods
        /// <summary>
        /// Update the information of a designer node
        /// </summary>
        /// <param name="node">Node to mark as generated</param>
        /// <param name="objectGenerator">Object generator</param>
        /// <param name="generatedObjects">Generated objects</param>
        private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            //To ensure that when the name of designer node is changed, the object is not generated with
            //the new name and not removed, the generated object is search by the property GeneratedObjectGUIDx of the node
            if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
            {
                // Every path through the outer branch assigns newObject before it is updated and
                // saved below.
                KBObject newObject = null;

                // No stored GUID for this generator Id means first generation, so the object is
                // created and its GUID is written onto the node.
                if ((((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)) == null)
                {
                    //New
                    newObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    //Update
                    newObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new System.Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));

                    // A GUID is stored but the model has no object with it, so the object is
                    // recreated without storing a new GUID.
                    if (newObject == null)
                    {
                        newObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        // The fresh object takes the stored GUID, so the node's existing property
                        // points at it again.
                        newObject.Guid = new System.Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                    }

                    // If the object's name no longer matches the generator's name, the object is
                    // renamed to it and the change is logged.
                    if (newObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
                    {
                        CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, newObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), newObject.Name));
                        newObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
                    }
                    else
                    {
                        // The blank line separates this object's log entries from the previous
                        // ones.
                        CommonServices.Output.AddLine("");
                        CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, newObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
                    }
                    // On the update path the parent is set here from the part itself.
                    Generator.Generator.SetParentObject(part, newObject);
                }

                // New, recreated and found objects are all refreshed from the generator, saved and
                // recorded in generatedObjects.
                Generator.Generator.UpdateKBObject(newObject, objectGenerator);

                newObject.Save();
                generatedObjects.Add(newObject);
            }
            else
            {
                // The generator is off but the node still remembers an object: that object is
                // queued for removal if it still exists.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
                {
                    // The GUID is cleared either way, so a later enabled generation takes the
                    // new-object path.
                    KBObject kbObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new System.Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    if (kbObject != null)
                    {
                        ((FormDesignerPart)part).AddObjectToRemove(kbObject);
                    }

                    ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
                }
            }
        }

        /// <summary>
        /// Create or update a KB Object from a objectGenerator.
        /// </summary>
        /// <param name="part">The actual designer part</param>
        /// <param name="node"></param>
        /// <param name="objectGenerator"></param>
        /// <param name="setGuidToProperty">Determine if set in a property node that the GUID of the generated object.</param>
        /// <returns></returns>
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            // Set by CreateNewObject; here it only chooses which log message is written.
            bool needToBeSaved;

            KBObject newObject = Generator.Generator.CreateNewObject(part, objectGenerator, out needToBeSaved);

            // Only the new-object caller passes true; the recreate path assigns the stored GUID
            // itself instead.
            if (setGuidToProperty)
            {
                ((BaseDesignerNode)node).SetValueProperty(PatternDesigner.Properties.P_GENERATED_OBJECTGUID + ((IObjectGenerator)objectGenerator).Id, newObject.Guid.ToString());
            }

            CommonServices.Output.AddLine("");
            if (needToBeSaved)
            {
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectSaving, newObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }
            else
            {
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectCreating, newObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }

            return newObject;
        }
        #endregion

        #region Remove objects

        /// <summary>
        /// Does nothing when ObjectsToRemove is null; an empty list still clears the root's
        /// last-generated properties.
        /// </summary>
        private static void RemoveGeneratedObjects(object part)
        {
            //Remove objects
            if ((((FormDesignerPart)part).ObjectsToRemove != null))
            {
                foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    // Failures are caught inside RemoveGeneratedObject, so one object that cannot
                    // be deleted does not stop the loop.
                    RemoveGeneratedObject(part, objectToRemove);
                }

                //Remove the LastGeneratedXXXXXX properties of the Root node
                RemoveLastGeneratedProperties(part);
            }
        }

        /// <summary>
        /// Does nothing when ObjectsToUpdateAfterSave is null; otherwise each object is re-parented
        /// to the part's KBObject and invalidated, then the root node is updated.
        /// </summary>
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            //Update parent
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject newObject in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    Generator.Generator.SetParentObject(((KBObjectPart)part).KBObject, newObject);
                    newObject.OnInvalidate();
                }

                //Update the root node information
                UpdateRootNodeInformation(part);
            }
        }

        /// <summary>
        /// Only GxException is caught; any other exception from the delete goes up to the caller.
        /// </summary>
        private static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            try
            {
                DeleteKBObjectHelper.Delete((KBObject)objectToRemove);
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectDeleted, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).GetFullName().ToString()));
            }
            catch (GxException)
            {
                // On failure a warning with the object's full name is logged before the object is
                // detached from the part.
                CommonServices.Output.AddLine(Messages.DesignerWarningGeneratedObjectNotDeleted + ((KBObject)objectToRemove).GetFullName().ToString());
                //Solo hay que desprender el objeto, pues el destruirlo generaría conflictos, entre terceros ya que se borraría los objetos
                // de referencia lo cuál podría comprometer el borrado de otros objetos.
                SepareteObjectInAPart(part, objectToRemove);
            }
        }
        #endregion

        #region Reimplemented methods
        /// <summary>
        /// Just before saving the object.
        /// </summary>
        private static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            // Both lists go by ref or out through the type-specific save and end up in
            // UpdateInformationOfGeneratedItems.
            List<string> lastVariables = null, lastEvents = null;

            // Out parameters must be assigned; for an owner that is neither WebPanel nor SDPanel
            // all six stay null.
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;

            newMethods = null;
            deleteMethods = null;
            sameMethods = null;

            lastVariables = ((FormDesignerPart)part).RootElement.LastGeneratedVariables();
            // Stays null unless one of the save branches fills it.
            lastEvents = null;

            if (((KBObjectPart)part).KBObject is WebPanel)
            {
                OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (((KBObjectPart)part).KBObject is SDPanel)
            {
                // The SDPanel path takes no preValidate flag, so it never runs the validation
                // step.
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }

            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        /// <summary>
        /// Variables are generated first because their deleted and unchanged sets feed
        /// GenerateEvents. Object removal and re-parenting run before the events are rebuilt.
        /// </summary>
        private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables
            , out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables
            , out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            IOutputMessages outputMessages;

            //Variables
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

            //Removing the last generated objects
            RemoveGeneratedObjects(part);

            //Update the part
            UpdateParentOfGeneratedObjects(part);

            //Events
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            // The collection only gathers validation messages for the exception below.
            outputMessages = new OutputMessages();
            if (preValidate)
            {
                // On failure dependencies are removed and a ValidationException is thrown, so
                // UpdateObject never reaches UpdateInformationOfGeneratedItems.
                if (!ValidatePattern(((KBObjectPart)part).KBObject, outputMessages))
                {
                    //Removing the deleted dependencies
                    RemoveDependencies(part);
                    throw new ValidationException(Messages.DesignerErrorDesignNotGenerated + ((KBObjectPart)part).KBObject.GetFullName(), outputMessages);
                }
            }
        }

        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables,
            BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
            out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // Seeded from the root node and updated by ref inside the generator.
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<CodeFragment> listCodeFragment;

            // Uses the current events source, the variable results and the part's unchanged and
            // deleted control lists. It returns the full list of code fragments.
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls,
                    out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out listCodeFragment);

            // The handler is optional and is only offered public methods that carry a
            // MethodDefAttribute.
            if (part._userMethodCustomizationHandler != null)
            {
                foreach (CodeFragment curFragment in listCodeFragment)
                {
                    MethodCode methodCode = curFragment as MethodCode;
                    if (methodCode != null && methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
                    {
                        UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
                        part._userMethodCustomizationHandler.Invoke(part, args);
                        // The handler may rewrite the code, and its Str_Source becomes the
                        // method's source.
                        methodCode.Source = args.Str_Source;
                    }
                }
            }
            //To Restore the source of events.

            StringBuilder builder = new StringBuilder();
            // The whole events source is replaced by the fragments in order, each followed by a
            // line break.
            foreach (CodeFragment curFragment in listCodeFragment)
            {
                builder.AppendLine(curFragment.ToString());
            }
            EventsPart newEventsPart = part.KBObject.Parts.Get<EventsPart>();
            newEventsPart.Source = builder.ToString();

            // Invalidates the events part after its source has been replaced.
            newEventsPart.OnInvalidate();
        }

        /// <summary>
        /// Regenerates the designer's rule text inside the rules part, leaving user-written rules
        /// alone when no earlier rule text is recorded.
        /// </summary>
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string lastRules;
            RulesPart rulesPart;

            rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
            lastRules = formDesignerPart.RootElement.LastGeneratedRules();

            string newRule = formDesignerPart.RootElement.GenerateRule();

            // With no recorded rules, a blank part gets a header and the method continues. A
            // non-blank part is left unchanged, so rules are not written into a part whose content
            // the designer did not produce.
            if (lastRules == null)
            {
                if (rulesPart.Source.Trim() == "")
                {
                    rulesPart.Source = RulesPart.GenerateRulesPartHeader(rulesPart, true);
                }
                else
                {
                    return;
                }
            }

            // The comparison header is built with false, so it can differ from the one written
            // above with true.
            string header = RulesPart.GenerateRulesPartHeader(rulesPart, false);
            string source = rulesPart.Source;

            // A part holding only the header gets the new rule appended after a fresh header.
            if (source == header)
            {
                rulesPart.Source = RulesPart.GenerateRulesPartHeader(rulesPart, false) + newRule;
            }
            else if (lastRules != null && source.Contains(lastRules))
            {
                // Every occurrence of the old text is replaced. For example, source "H;old" with
                // lastRules "old" and newRule "new" becomes "H;new".
                rulesPart.Source = source.Replace(lastRules, newRule);
            }
            else
            {
                // If the old rule text is not found, the new rule is appended and the unmatched
                // text stays.
                rulesPart.Source = source + newRule;
            }
        }

        /// <summary>
        /// Genera los VARIABLES de los Objetos de la sección VARIABLES
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            // Uses the web-panel generator whatever the owner type; lastVariables is updated by
            // ref and returned.
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

            return lastVariables;
        }

        #region Web form
        /// <summary>
        /// Generate a web form
        /// </summary>
        /// <param name="part">Designer part</param>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            // The pre-designer step runs before the designer step.
            GenerateWebFormPreDesigner(part);

            GenerateWebFormDesigner(part);
        }
        #endregion

        #endregion
    }
}
