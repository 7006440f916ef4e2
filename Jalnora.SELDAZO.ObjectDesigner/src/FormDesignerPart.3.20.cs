/*
 * Regenerates the code parts of a designed object when it is saved, and removes or reparents
 * objects left over from earlier generations. UpdateObject picks the web panel or SD panel path.
 * The web panel path generates variables, the web form, default rules and events in that order,
 * and can then validate, removing generated objects and throwing when validation fails. The lists
 * of generated variable and event names travel by ref through these steps and are finally stored
 * with UpdateInformationOfGeneratedItems. The ObjectsToRemove and ObjectsToUpdateAfterSave lists
 * held on the part are used once and then set to null.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Architecture.UI.Framework.Composition;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.BL.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts.SDT;
using GarmeLin.WorkWithDevices.Objects;

using LanviRa.Utils;
using LanviRa.Resources;

using R=LanviRa.Resources.Resource;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder",
         Description="Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Deletes each queued object unless the part reports it is generated in master, in which
        /// case the queue is left untouched for a later call; otherwise the queue is cleared
        /// afterwards, even when some deletions failed.
        /// </summary>
        static void RemoveGeneratedObjects(object part)
        {
            bool isGeneratedInMaster = ((FormDesignerPart)part).IsGeneratedInMaster();
            if (!isGeneratedInMaster)
            {
                if (((FormDesignerPart)part).ObjectsToRemove != null)
                {
                    foreach (KBObject obj in ((FormDesignerPart)part).ObjectsToRemove)
                    {
                        // Any exception from one object is swallowed so the remaining objects are
                        // still removed.
                        try { RemoveGeneratedObject(part, obj); } catch { }
                    }
                }
                ((FormDesignerPart)part).ObjectsToRemove = null;
            }
        }

        /// <summary>
        /// Makes the part's KBObject the parent of each queued object and saves each one in turn;
        /// the list is set to null afterwards, also when it was already null.
        /// </summary>
        static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject obj in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    obj.Parent = ((FormDesignerPart)part).KBObject;
                    obj.Save();
                }
            }
            ((FormDesignerPart)part).ObjectsToUpdateAfterSave = null;
        }

        /// <summary>
        /// Evicts the object from the cache before deleting it; exceptions of any type other than
        /// GxException, or a failure of the second delete, reach the caller.
        /// </summary>
        static void RemoveGeneratedObject(object part, KBObject objectToRemove)
        {
            try
            {
                Services.Cache.Evict(objectToRemove);
                objectToRemove.Delete();
            }
            catch(GxException) 
            {
                // A GxException from eviction or the first delete leads to one more delete here.
                objectToRemove.Delete();
            }
        }

        /// <summary>
        /// All outputs start as null, so for an object that is neither a WebPanel nor an SDPanel
        /// they stay null, lastEvents stays null, and the unchanged previous variable list is still
        /// stored.
        /// </summary>
        static void UpdateObject(object part,
                                 bool preValidate,
                                 out BaseCollection<FormVariable> newVariables,
                                 out BaseCollection<FormVariable> sameVariables,
                                 out BaseCollection<FormVariable> deleteVariables,
                                 out BaseCollection<MethodCode> newMethods,
                                 out BaseCollection<MethodCode> deleteMethods,
                                 out BaseCollection<ReplaceMethod> sameMethods)
        {
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;

            // Names produced by the previous generation; the save paths replace this list by ref
            // with the newly generated one.
            List<String> lastVariables = ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode)((FormDesignerPart)(part)).RootElement).LastGeneratedVariables();
            List<String> lastEvents = null;

            if (((FormDesignerPart)(part)).KBObject is WebPanel)
            {
                OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if ((((FormDesignerPart)(part)).KBObject is SDPanel))
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }

            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        /// <summary>
        /// Variables are generated first because GenerateEvents takes the deleted and unchanged
        /// variable sets from that step.
        /// </summary>
        static void OnSaveWebPanel(object part,
                                   bool preValidate,
                                   ref List<String> lastVariables,
                                   out BaseCollection<FormVariable> newVariables,
                                   out BaseCollection<FormVariable> deleteVariables,
                                   out BaseCollection<FormVariable> sameVariables,
                                   out BaseCollection<MethodCode> newMethods,
                                   out BaseCollection<MethodCode> deleteMethods,
                                   out BaseCollection<ReplaceMethod> sameMethods,
                                   out List<String> lastEvents)
        {
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
            GenerateWebForm((FormDesignerPart)part);
            GenerateRules((FormDesignerPart)part);

            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            // Collects the messages of the validation below so they can travel with the exception.
            OutputMessages outputMessages = new OutputMessages();

            // Validation runs only when preValidate is true; by then the events source has already
            // been rewritten, and a failure removes the queued generated objects before the
            // ValidationException is thrown.
            if (preValidate && !FormDesignerGenerateHandler.Validation((WebPanel)((FormDesignerPart)(part)).KBObject, outputMessages))
            {
                RemoveGeneratedObjects(part);
                throw new ValidationException(R.RSPFORMDESIGNER_VALIDATION_ERROR(UI.Windows.Helpers.FormatHelper.GetNameAndDescription(((FormDesignerPart)(part)).KBObject)), outputMessages);
            }
        }

        #region Genexus18
        /// <summary>
        /// Seeds lastEvents from the root element, then lets the generator rebuild the events from
        /// the current events source and the variable and control changes, producing code fragments
        /// plus the new, deleted and unchanged method sets.
        /// </summary>
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
        {
            lastEvents = part.RootElement.LastGeneratedEvents();

            BaseCollection<CodeFragment> code;
            Generator.Generator.GenerateEvents(part, ((EventsPart)part.KBObject.Parts.Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out code);

            // When a customization callback is set, each private method carrying a
            // MethodDefAttribute is passed to it, and whatever source the callback leaves in
            // Str_Source replaces the method's source.
            if (part.dw != null)
            {
                foreach (CodeFragment codeFragment in code)
                {
                    if (codeFragment is MethodCode)
                    {
                        MethodCode method = (MethodCode)codeFragment;
                        if (method.MethodDefAttribute != null
                            && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Private_Method)
                        {
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
                            part.dw(part, args);
                            method.Source = args.Str_Source;
                        }
                    }
                }
            }

            // Fragments are joined in generator order, one line break after each, and the result
            // replaces the whole events source rather than being merged into it.
            StringBuilder events = new StringBuilder();
            foreach (CodeFragment codeF in code)
            {
                events.AppendLine(codeF.ToString());
            }
            EventsPart eventsPart = ((EventsPart)part.KBObject.Parts.Get<EventsPart>());
            eventsPart.Source = events.ToString();
            // Invalidates the events part so the rewritten source is picked up.
            eventsPart.OnInvalidate();
        }

        /// <summary>
        /// Writes default rules only when no rules exist yet; non-blank rules are never changed.
        /// </summary>
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string notUpdatedRules = ((BaseDesignerRootNode)((FormDesignerPart)((FormDesignerPart)(formDesignerPart))).RootElement).last_edited_rules;

            RulesPart p = ((FormDesignerPart)(formDesignerPart)).KBObject.Parts.Get<RulesPart>();
            string rules = p.Source;
            string dataSource = ((FormDesignerPart)formDesignerPart).FormNode.DataSource.ToString();

            // Example: rules null or empty with a data source set gives the transaction defaults,
            // while rules of only spaces, or empty rules with an empty data source, fall through
            // to the general defaults below.
            if (string.IsNullOrEmpty(rules) && !String.IsNullOrEmpty(dataSource))
            {
                p.Source = RulesHelper.GetDefaultRulesForTransaction(dataSource, rules);
                p.SaveSource();
            }
            else if (rules == null || rules.Trim().Length == 0)
            {
                // General defaults are built from the root element's LayoutsLogicId and the data
                // source string.
                p.Source = RulesHelper.GetDefaultRules(((BaseDesignerRootNode)((FormDesignerPart)((FormDesignerPart)(formDesignerPart))).RootElement).LayoutsLogicId, dataSource);
                p.SaveSource();
            }
        }

        /// <summary>
        /// The generator updates lastVariables by ref, and the updated list is returned so
        /// OnSaveWebPanel can pass it on through its own ref parameter.
        /// </summary>
        public static List<String> GenerateVariables(FormDesignerPart part, List<String> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        /// <summary>
        /// Parts that implement ISDPart get the SD panel form generator; all others get the web
        /// form generator.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            if (part is ISDPart)
                FormDesignerGenerator.GenerateWebFormSDPanel(part);
            else
                FormDesignerGenerator.GenerateWebForm(part);

            ((BaseDesignerRootNode)(part.RootElement)).FormGenerated = true;
        }
        #endregion
    }
}
