/*
 * Regenerates the variables, rules, web form and event code of the object that owns this designer
 * part when that object is a web panel or an SD panel. UpdateObject picks the save routine by
 * object type. The web panel routine runs the generators in a fixed order and then validates the
 * object. If validation fails, generated objects queued for removal go to the delete service of
 * the current transaction. Update items queued for after the save are then pointed at the part's
 * object and the queue is cleared. Event source is rebuilt from generated code fragments, and an
 * attached handler may rewrite extendable methods first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Common.Properties;
using System.ComponentModel;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Artech.Common.Framework.Transactions;
using Artech.Architecture.Common.Framework.Transactions;
using Artech.Architecture.Common.Framework.Services;
using Artech.Architecture.BL.Framework.Services;
using Artech.Udm.Framework;
using System.Runtime.InteropServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Architecture.BL.Framework;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Gets an object from the Generator, which reports whether it was newly created or already
        /// existed. When it is new and setGuidToProperty is true, the new object's Guid string is
        /// written into node, so node must then be a PropAdaptXml. An existing object is only
        /// logged and returned as is.
        /// </summary>
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool isNewObject;

            KBObject createdObject = Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.CreateNewObject(part, objectGenerator, out isNewObject);
            if (isNewObject)
            {
                KBModel.MainModel.Logger.DebugFormat("CreateOrUpdateNewObject(created)({0},{1})", createdObject.Guid, createdObject.Description);

                if (setGuidToProperty)
                {
                    (node as PropAdaptXml).Value = createdObject.Guid.ToString();
                }
            }
            else
            {
                KBModel.MainModel.Logger.DebugFormat("CreateOrUpdateNewObject(exist)({0},{1})", createdObject.Guid, createdObject.Description);
            }

            return createdObject;
        }

        private static void RemoveGeneratedObjects(object part)
        {
            // When no removal list is set, nothing is deleted and the after-save update items are
            // not processed either.
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                foreach (KBObject objToDelete in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    RemoveGeneratedObject(part, objToDelete);
                }
                UpdateParentOfGeneratedObjects(part);
            }
        }

        /// <summary>
        /// Each item first gets the part's object as its parent and only then runs its after-save
        /// update. Setting the list to null afterwards makes a second call a no-op until new items
        /// are queued.
        /// </summary>
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (var updateItem in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    updateItem.UpdateParentObject(((FormDesignerPart)part).KBObject);
                    updateItem.UpdateObjectAfterSave();
                }
                ((FormDesignerPart)part).ObjectsToUpdateAfterSave = null;
            }
        }

        /// <summary>
        /// Queues the object with the delete service of the current framework transaction. If that
        /// throws a GxException, a warning is logged and the object is put back on the part's
        /// removal list rather than the error being raised.
        /// </summary>
        private static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            try
            {
                KBModel.GetDeleteObjectService(IDTransaction.CurrentForFramework).AddObject(objectToRemove);
                KBModel.MainModel.Logger.DebugFormat("RemoveGeneratedObject({0},{1})", ((KBObject)objectToRemove).KBModel.KBVersion.Name, ((KBObject)objectToRemove).Guid.ToString());
            }
            catch (GxException)
            {
                KBModel.MainModel.Logger.WarnFormat("RemoveGeneratedObject({0})", ((KBObject)objectToRemove).Guid.ToString());
                ((FormDesignerPart)part).AddObjectToRemove((KBObject)objectToRemove);
            }
        }

        /// <summary>
        /// Every out collection starts as null, so an object that is neither a WebPanel nor an
        /// SDPanel returns all six as null. In that case lastEvents stays null, while lastVariables
        /// keeps the names read from the root node. Both values are still passed to
        /// UpdateInformationOfGeneratedItems.
        /// </summary>
        private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables,
                                                out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;
            // Names of the variables produced by the previous generation; the save routine may
            // replace this list through the ref parameter.
            List<String> lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
            List<String> lastEvents = null;
            if (((FormDesignerPart)part).KBObject is WebPanel)
            {
				OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables,
                                            out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (((FormDesignerPart)part).KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
            {
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables,
                                    out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        /// <summary>
        /// Variables are generated first because their deleted and unchanged sets feed
        /// GenerateEvents. Rules and the web form are generated before the events.
        /// </summary>
        private static void OnSaveWebPanel(object part, ref List<String> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
                                           out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
        {
            lastVariables = FormDesignerPart.GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
            FormDesignerPart.GenerateRules((FormDesignerPart)part);
            //----------WEB FORM GENERATION
            FormDesignerPart.GenerateWebForm((FormDesignerPart)part);
            FormDesignerPart.GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            OutputMessages messages = new OutputMessages();
            // Validation runs only after all parts are regenerated. On failure, queued generated
            // objects are removed and a ValidationException carries the collected output messages.
            if (!((FormDesignerPart)part).KBObject.Validate(messages))
            {
                FormDesignerPart.RemoveGeneratedObjects(part);
                throw new ValidationException(String.Format(FormDesignerMetadataResources.Error_UnableToGenerate_Code, ((FormDesignerPart)part).KBObject.QualifiedName), (IOutputMessages)messages);
            }
        }

        /// <summary>
        /// The previous event names are read from the root node and passed by ref, so the generator
        /// can return the updated list through lastEvents. The generator also receives the
        /// unchanged and deleted variables and controls, and it yields the code fragments that
        /// become the new events source.
        /// </summary>
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
                               out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
                               out List<String> lastEvents)
        {
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<CodeFragment> codeFragments;

            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source,
                                        sameVariables, deleteVariables, part._sameControls, part._deleteControls,
                                        out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

            // With no handler attached, fragments are written exactly as generated.
            if (part.dm != null)
            {
                foreach (var codeFragment in codeFragments)
                {

                    if (codeFragment is MethodCode) {
                        MethodCode method = (MethodCode)codeFragment;
                        // Only method fragments whose definition attribute marks them Extendable
                        // go to the handler. The handler's Str_Source then replaces the method's
                        // source.
                        if (method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Extendable)
                        {
                            UserMethodCustomizationArgs eventArgs = new UserMethodCustomizationArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
                            part.dm(part, eventArgs);
                            method.Source = eventArgs.Str_Source;
                        }
                    }
                }
            }

            // Each fragment's ToString goes on its own line, in generator order. The result
            // replaces the whole events source, not just the generated portion.
            StringBuilder sb = new StringBuilder();
            foreach (var codeFragment in codeFragments)
            {
                sb.AppendLine(codeFragment.ToString());
            }

            EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = sb.ToString();
            // Marks the events part as changed after its source is replaced.
            eventsPart.OnInvalidate();
        }
        /// <summary>
        /// Rules derived from variables are put in front of the user-written rules. If the current
        /// rules start with the last generated block, compared case-insensitively, only that prefix
        /// is swapped. For example, with last generated "A;" and current "A;B;", new rules "C;"
        /// give "C;B;". If the prefix no longer matches, UpdateRulesParts(false) runs instead. When
        /// nothing was generated before, the new rules are placed on a line above the existing
        /// source.
        /// </summary>
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string variablesRules = null;
            RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
            string lastGeneratedRules = ((BaseDesignerRootNode)formDesignerPart.RootElement).LastGeneratedRules();
            string currentRules = null;
            bool isComplexPanel = (formDesignerPart.KBObject is WebPanel || formDesignerPart.KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel);
            // For any other object type variablesRules stays null, so the method returns before
            // touching the rules part.
            if (isComplexPanel)
            {
                variablesRules = formDesignerPart.GenerateRulesByVariables();
                currentRules = rulesPart.Source;
            }
            if (variablesRules == null)
            {
                return;
            }
            if (!String.IsNullOrEmpty(lastGeneratedRules))
            {
                if (currentRules.StartsWith(lastGeneratedRules, StringComparison.OrdinalIgnoreCase))
                {
                    rulesPart.Source = variablesRules + currentRules.Substring(lastGeneratedRules.Length);
                }
                else
                {
                    FormDesignerPart.UpdateRulesParts(formDesignerPart, false);
                }
            }
            else
            {
                rulesPart.Source = variablesRules + Environment.NewLine + currentRules;
            }
            if (isComplexPanel) 
            {
                // Runs after the source is rebuilt, whichever branch was taken.
                FormDesignerPart.UpdateRulesParts(formDesignerPart, true);            
            }
        }
        /// <summary>
        /// Passes the previous variable names by ref to the generator and returns the list the
        /// generator leaves there. The generator's out order (new, same, delete) differs from this
        /// method's own parameter order.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables,
           out BaseCollection<FormVariable> newVariables,
           out BaseCollection<FormVariable> deleteVariables,
           out BaseCollection<FormVariable> sameVariables)
        {
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }
        public static void GenerateWebForm(FormDesignerPart part)
        {
            // Outside a restore the web form dependencies are updated. During a restore in the
            // current framework transaction the web component dependencies are updated instead.
            bool isRestoring = IDTransaction.CurrentForFramework.IsRestoring;

            if (!isRestoring)
            {
                UpdateDependencyWebForm(part);
            }
            else
            {
                UpdateDependencyWebComponent(part);
            }
        }
    }
}
