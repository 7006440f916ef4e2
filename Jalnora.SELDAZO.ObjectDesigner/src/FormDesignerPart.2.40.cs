/*
 * Regenerates the designer-owned content of a KB object when the form designer part is saved, and
 * manages the extra objects the designer creates alongside it. UpdateObject picks a path by object
 * kind. For a web panel it regenerates variables, rules, the web form and the events source in
 * that order, then validates the object. The variable diff from the first step feeds event
 * generation, so the steps cannot be reordered. Most helpers take the part as dynamic, so their
 * member lookups are resolved at run time.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Events;
using Artech.Architecture.BL.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Collections;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Creates or reuses the object described by objectGenerator and returns it. When
        /// setGuidToProperty is set, the object's key is written into the node property named by
        /// the generator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static KBObject CreateOrUpdateNewObject(dynamic part, dynamic node, dynamic objectGenerator, bool setGuidToProperty)
        { 
            KBObject newObject;
            bool newInKB;
            // newInKB reports whether the generator made a fresh object; the two branches below
            // differ only in the debug message they log.
            newObject = Generator.Generator.CreateNewObject(part, objectGenerator, out newInKB);
            if (setGuidToProperty)
            {
                node.SetPropertyValue(objectGenerator.GenXPropertyName, newObject.Key.ToString());
            }
            if ( !newInKB )
            {
                Msg.Debug(objectGenerator.ToString() + " does not exists. Updating parameters in Referenced Object");
            }
            else
            {
                Msg.Debug("Created " + objectGenerator.ToString() + " " + newObject.ToString());
            }
            return newObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveGeneratedObjects(dynamic part)
        { 
            // With no removal list there is nothing to delete, and RemoveRows is skipped as well.
            if (part.ObjectsToRemove != null)
            {
                foreach (KBObject objectToRemove in part.ObjectsToRemove)
                {
                    RemoveGeneratedObject(part, objectToRemove);
                }

                // RemoveRows runs once, after every queued object has gone through
                // RemoveGeneratedObject.
                RemoveRows(part); 
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateParentOfGeneratedObjects(dynamic part)
        { 
            // Each queued object is re-parented to this part's KB object and saved individually;
            // UpdateRows runs only after all of them are saved.
            if (part.ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject objOfForm in part.ObjectsToUpdateAfterSave)
                {
                    objOfForm.Parent = part.KBObject;
                    objOfForm.Save();
                }
                UpdateRows(part);         
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveGeneratedObject(dynamic part, dynamic objectToRemove)
        { 
            // Only a GxException is absorbed: the object is kept and its description is updated
            // instead. Any other exception propagates to the caller.
            try
            {
                objectToRemove.Delete();
                Msg.Debug("Deleted:  " + objectToRemove.ToString() + " " + objectToRemove.Key.ToString());
            }
            catch (GxException)
            { 
                Msg.Debug("Deletion of: " + objectToRemove.Key.ToString() + " failed. Update Description instead."); 
                DesignerUtils.UpdateDescription(part, objectToRemove);
            }
        }

        /// <summary>
        /// Dispatches regeneration by the kind of KB object, then records what was generated. All
        /// outputs start as null because only the web panel and SD panel branches assign them. For
        /// any other kind they stay null, lastEvents stays null and lastVariables keeps the root
        /// node's list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateObject(dynamic part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables,
                             out BaseCollection<Common.CodeParseHelper.MethodCode> newMethods, out BaseCollection<Common.CodeParseHelper.MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            List<string> lastVariables;
            List<string> lastEvents;
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;
            lastVariables = ((BaseDesignerRootNode)part.RootElement).LastGeneratedVariables();
            lastEvents = null;

            if (part.KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
            {
                OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else
            {
                if (part.KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
                {
                    OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
                }
            }
            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        /// <summary>
        /// Order is fixed: GenerateVariables yields the deleted and unchanged variables that
        /// GenerateEvents needs. Rules and the web form are rebuilt in between.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OnSaveWebPanel(dynamic part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
                                            out BaseCollection<Common.CodeParseHelper.MethodCode> newMethods, out BaseCollection<Common.CodeParseHelper.MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            OutputMessages messages;
            lastVariables = GenerateVariables(part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
            GenerateRules(part);
            GenerateWebForm(part);
            GenerateEvents(part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            messages = new OutputMessages();

            // Validation runs after every part has been rewritten in memory. On failure the
            // collected messages travel with the ValidationException, and the save stops there.
            if (!part.KBObject.Validate(messages))
            {
                throw new ValidationException(("Error generating Web Panel: " + DesignerUtils.GetObjectNameAndType(part.KBObject)), messages);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
                                        out BaseCollection<Common.CodeParseHelper.MethodCode> newMethods, out BaseCollection<Common.CodeParseHelper.MethodCode> deleteMethods,
                                        out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // Seeded from the root node and passed by ref, so the generator can replace the list
            // of events it last produced.
            lastEvents = part.RootElement.LastGeneratedEvents();
            BaseCollection<Common.CodeParseHelper.CodeFragment> codeFragments;
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

            // Only method fragments whose MethodDefAttribute marks them Public are offered to the
            // dm hook. Whatever the hook leaves in Str_Source replaces that method's source before
            // the events text is assembled.
            if (part.dm != null) 
            { 
                foreach (Common.CodeParseHelper.CodeFragment codeFragment in codeFragments)
                {
                    if (codeFragment is Common.CodeParseHelper.MethodCode)
                    {
                        Common.CodeParseHelper.MethodCode newMethod = (Common.CodeParseHelper.MethodCode)codeFragment;
                        if(newMethod.MethodDefAttribute != null && newMethod.MethodDefAttribute.MethodVisibilityType == Common.CodeParseHelper.MethodVisibilityType_Enum.Public)
                        {
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(newMethod.Name, newMethod.Source, newMethod.Node, newMethod.MethodDefAttribute);
                            part.dm(part, args);
                            newMethod.Source = args.Str_Source;
                        }
                    }
                }
            }

            // The whole events source is rebuilt from the fragments, one line per fragment, and
            // overwrites the previous text. OnInvalidate then signals the change.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (Common.CodeParseHelper.CodeFragment codeFragment in codeFragments)
            {
                sb.AppendLine(codeFragment.ToString());
            }
            EventsPart events = part.KBObject.Parts.Get<EventsPart>();
            events.Source = sb.ToString();
            events.OnInvalidate();            
        }

        /// <summary>
        /// Keeps the designer's named region in the rules source in step with the generated rules.
        /// If rules exist and the region is missing, the region is added. If the region's content
        /// differs, it is replaced. If rules are null and the region exists, it is removed. Dirty
        /// is set only when the source actually changes, so identical output leaves the part
        /// untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string newRules;
            RulesPart rules;
            string source;
            string regionName;
            newRules = DesignerUtils.GetGeneratedRules(formDesignerPart);
            rules = formDesignerPart.KBObject.Parts.Get<RulesPart>();
            source = rules.Source;
            regionName = DesignerUtils.GetRulesRegionName(formDesignerPart);
            if (newRules != null)
            {
                if (!DesignerUtils.ContainsRegion(regionName, source))
                {
                    rules.Source = DesignerUtils.AddRegion(regionName, source, newRules);
                    rules.Dirty = true;
                }
                else if (DesignerUtils.GetRegion(regionName, source) != newRules)
                {
                    rules.Source = DesignerUtils.ReplaceRegion(regionName, source, newRules);
                    rules.Dirty = true;
                }
            }
            else
            {
                if (DesignerUtils.ContainsRegion(regionName, source))
                {
                    rules.Source = DesignerUtils.RemoveRegion(regionName, source);
                    rules.Dirty = true;
                }
            }
        }

        /// <summary>
        /// lastVariables arrives by value and goes to the generator by ref, so returning it is how
        /// the updated list reaches the caller. The generator's out parameters run new, same,
        /// delete, while this method's run new, delete, same.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateWebForm(FormDesignerPart part)
        {
            // Type and location are set before the form source is generated from them.
            SetTypeAndLocation(part);
            GenerateWebFormSource(part);
        }
    }
}
