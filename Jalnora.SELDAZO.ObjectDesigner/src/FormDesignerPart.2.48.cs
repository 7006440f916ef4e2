/*
 * Regenerates the object parts of a designed panel from its designer tree, and manages the objects
 * that generation creates. UpdateObject dispatches on the owning object's type. Web panels go
 * through variables, web form, rules and events generation, then validation. SD panels go to
 * OnSaveSDPanel. Either way, the last generated variables and events are then recorded through
 * UpdateInformationOfGeneratedItems. Other helpers create or update single generated objects,
 * delete the objects queued in ObjectsToRemove, and re-parent the objects queued in
 * ObjectsToUpdateAfterSave, clearing each queue after it is processed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Serialization;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UI;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Base.Layouts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]    
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, Jalnora.Architecture.Common.Objects.ISource
    {

        /// <summary>
        /// Asks the generator for a new or existing object. When setGuidToProperty is true, the
        /// object's Guid is written as text into the node property named by GetGuidPropertyName. A
        /// general message is always logged, followed by a verbose created or updated message
        /// depending on the isNew flag returned by the generator.
        /// </summary>
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
		    bool isNew = false;
		    KBObject createdOrUpdateObject = Generator.Generator.CreateNewObject(part, objectGenerator, out isNew);
		    if (setGuidToProperty)
		    {
			    SetNodePropertyValue(node, GetGuidPropertyName(objectGenerator), createdOrUpdateObject.Guid.ToString());
		    }
		    Logger.LogInformation(Strings.FormDesignerPart_Object_Generated);
            if (isNew)
            {
                Logger.LogVerbose(Strings.FormDesignerPart_Object_Created, createdOrUpdateObject.Name, GetGeneratorName(objectGenerator));
            }
            else
            {
                Logger.LogVerbose(Strings.FormDesignerPart_Object_Updated, createdOrUpdateObject.Name, GetGeneratorName(objectGenerator));
            }
		    
		
		    return createdOrUpdateObject;
	    }

        /// <summary>
        /// A null ObjectsToRemove list means nothing is queued. Otherwise each object goes through
        /// RemoveGeneratedObject, and the list is cleared so the same objects are not processed
        /// again on a later call.
        /// </summary>
        private static void RemoveGeneratedObjects(object part)
        {
		    if ((((FormDesignerPart)part).ObjectsToRemove != null))
            {
                foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    RemoveGeneratedObject(part, objectToRemove);
                }		    
                ((FormDesignerPart)part).ObjectsToRemove.Clear();
            }
        }
	
	    /// <summary>
	    /// Each queued child gets the part's owning KBObject as parent and is saved on its own.
	    /// Assigning the parent before Save makes the stored object carry it. The queue is cleared
	    /// afterwards, and a null queue is skipped.
	    /// </summary>
	    private static void UpdateParentOfGeneratedObjects(object part)
        {
		    if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject childObject in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    childObject.Parent = ((FormDesignerPart)part).KBObject;
                    childObject.Save();
                }
                ((FormDesignerPart)part).ObjectsToUpdateAfterSave.Clear();
            }
        }
	
	    /// <summary>
	    /// Only a GxException from Delete is handled: it is logged as a key-not-found case and the
	    /// object is passed to UpdateParentOfGeneratedObject instead. Any other exception
	    /// propagates to the caller.
	    /// </summary>
	    private static void RemoveGeneratedObject(object part, object objectToRemove)
	    {
            try
            {
			    (objectToRemove as KBObject).Delete();
			    Logger.LogInformation(Strings.FormDesignerPart_Delete_Success, ((KBObject)objectToRemove).Name, ((KBObject)objectToRemove).Key.ToString());
		    }
		    catch (GxException)
            {
			    Logger.LogInformation(Strings.FormDesignerPart_Delete_InvalidKey_NotFound, ((KBObject)objectToRemove).Key.ToString());
			    UpdateParentOfGeneratedObject(part, objectToRemove);
            }
	    }

      /// <summary>
      /// The out collections start as null so they are assigned even when the owning object is
      /// neither a web panel nor an SD panel. In that case UpdateInformationOfGeneratedItems still
      /// runs, with the previous variable list and a null event list.
      /// </summary>
      private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;

            // Passed by ref to the save routines so they can replace it with the list produced by
            // this generation.
            List<string> lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
            List<string> lastEvents = null;

            if ((((KBObject)((FormDesignerPart)part).KBObject) is Jalnora.Genexus.Common.Objects.WebPanel))
            {
                OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if ((((KBObject)((FormDesignerPart)part).KBObject) is GarmeLin.WorkWithDevices.Objects.SDPanel))
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
            }

      /// <summary>
      /// Variables are generated first because events generation needs the deleted and unchanged
      /// variable sets. The web form and rules follow, then events. Validation runs last with a
      /// fresh OutputMessages. On failure, OnValidationFailed runs before a ValidationException
      /// carrying those messages is thrown.
      /// </summary>
      private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            OutputMessages outputMessages;
		    lastVariables = GenerateVariables(((FormDesignerPart)part), lastVariables, out newVariables, out deleteVariables, out sameVariables);
		    GenerateWebForm((FormDesignerPart)part);
		    GenerateRules((FormDesignerPart)part);
		
		    GenerateEvents(((FormDesignerPart)part), deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
		
		    outputMessages = new OutputMessages();
		    if (!((FormDesignerPart)part).KBObject.Validate(outputMessages))
		    {
			    OnValidationFailed(part);
			    throw new ValidationException(string.Format(Strings.FormDesignerPart_Generate_NotSupported, ((KBObject)((FormDesignerPart)part).KBObject).Name), outputMessages);
		    }
		    }
	
	    /// <summary>
	    /// The generator builds code fragments from the current events source together with the
	    /// variable and control differences. lastEvents starts from the root node and is updated by
	    /// ref. If a user method customization callback is set, every MethodCode fragment marked as
	    /// a user method is passed to it, and its source is replaced with args.Str_Source. The
	    /// fragments then overwrite the events source.
	    /// </summary>
	    public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            StringBuilder eventsSource;
		    lastEvents = part.RootElement.LastGeneratedEvents();
		    BaseCollection<CodeFragment> fragments;
		    Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out fragments);
		
		    if ((((FormDesignerPart)part)._userMethodCustomization != null))
            {
                foreach (CodeFragment fragment in fragments)
                {
                    if ((fragment is MethodCode))
                    {
                        MethodCode method = (MethodCode)fragment;
                        if (((method).MethodDefAttribute != null) && (method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserMethod))
                        {
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
                            ((FormDesignerPart)part)._userMethodCustomization(part, args);
                            method.Source = args.Str_Source;
                        }
                    }
                }
            }
		
		    eventsSource = new StringBuilder();
		    foreach(CodeFragment fragment in fragments)
            {
                // Fragments are written in generator order, one per line, using ToString. Nothing
                // from the previous source is kept unless the generator returned it as a fragment.
                eventsSource.AppendLine(((object)fragment).ToString());
            }
		
		    EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
		    eventsPart.Source = eventsSource.ToString();
		    // Called after Source is replaced so the events part is invalidated with the new text
		    // in place.
		    eventsPart.OnInvalidate();
		    }

        /// <summary>
        /// Reconciles the rules part with the generated rules in three cases. If nothing was
        /// generated before, the generated rules are combined into the current source only when the
        /// check finds no generated rules there. If generated rules are absent from the current
        /// source, they are replaced using the last generated text. If they are present but differ
        /// from the last generated text, they are merged. Dirty is set only when the source
        /// changes.
        /// </summary>
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
		    string lastGeneratedRules = GetLastGeneratedRules(formDesignerPart);
            RulesPart rulesPart = ((FormDesignerPart)formDesignerPart).KBObject.Parts.Get<RulesPart>();
            string currentRules = rulesPart.Source;
            string generatedRules = GetGeneratedRules(formDesignerPart);

            // A null value means no earlier generated rules are recorded. Returning early keeps
            // the replace and merge paths, which both need that previous text, from being reached.
            if (lastGeneratedRules == null)
            {
                if (!ContainsGeneratedRules(generatedRules, currentRules))
                {
                    rulesPart.Source = CombineRules(generatedRules, currentRules);
                    rulesPart.Dirty = true;
                }
                return;
            }
            if (!ContainsGeneratedRules(generatedRules, currentRules))
            {
                rulesPart.Source = ReplaceGeneratedRules(generatedRules, currentRules, lastGeneratedRules);
                rulesPart.Dirty = true;
            }
            else if (AreRulesModified(ExtractGeneratedRules(generatedRules, currentRules), lastGeneratedRules))
            {
                // Merging is chosen only when the generated block found in the current source
                // differs from the last generated text. If they match, the source and the Dirty
                // flag are left untouched.
                rulesPart.Source = MergeGeneratedRules(generatedRules, currentRules, lastGeneratedRules);
                rulesPart.Dirty = true;
            }
        }

        /// <summary>
        /// Uses the web-panel generator. The updated variable list comes back by ref and is also
        /// returned, so callers can reassign their own list.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
		    Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
		    return lastVariables;
        }

        /// <summary>
        /// Initializes the layout, then the controls, then saves the web form, so the form is
        /// written only after both initialization steps have run.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            InitializeLayout(part);
            InitializeControlsForWebPanel(part);
            SaveWebForm(part);
        }
    }
}
