/*
 * Regenerates the owning object's variables, events, rules and web form from the designer model
 * when the designer part is saved. UpdateObject picks a save path by object kind. For web panels,
 * variables are generated first. Generated objects are then reparented or deleted, events are
 * rebuilt from the variable diffs, and the object is checked. The diff collections flow back to
 * the caller, and the latest generated variable and event names are stored on the part through
 * UpdateInformationOfGeneratedItems.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{

    [KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static KBObject CreateOrUpdateNewObject(object part, XmlNode node, IGenerateObject objectGenerator, bool setGuidToProperty)
        {
            KBObject newObject;
            bool create;
            newObject = (KBObject)Generator.Generator.CreateNewObject(part, objectGenerator, out create);

            if (setGuidToProperty)
            {
                node.AppendChild(Generator.Generator.CreateGUIDProperty(node.OwnerDocument, newObject.Guid.ToString()));
            }

            return newObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
                    RemoveGeneratedObject(part, objectToRemove);

                FormDesignerPart.RemoveSDPanelGeneratedTransaction(part);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    objectToRemove.Parent = ((FormDesignerPart)part).KBObject;
                    objectToRemove.Save();
                }

                FormDesignerPart.UpdateSDPanelGeneratedTransactionParent(part);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveGeneratedObject(object part, KBObject objectToRemove)
        {
            // A GxException from Delete is logged and reported through
            // OnObjectWithReferenceDeleteError instead of propagating. This keeps the loop in
            // RemoveGeneratedObjects going for the remaining objects.
            try
            {
                objectToRemove.Delete();
                KBLog.Info("Generated object '{0}' deleted", objectToRemove.ToString());
            }
            catch (GxException)
            {
                KBLog.Info("Generated object '{0}' can't be deleted because another object uses it as a reference", objectToRemove);
                FormDesignerPart.OnObjectWithReferenceDeleteError(part, objectToRemove);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            // Obtain variables and events definitions
            List<string> lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
            List<string> lastEvents = null;

            // Every out value starts as null. For an object that is neither a WebPanel nor an
            // SDPanel, the caller gets all nulls and lastEvents is still null when stored.
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;

            if (((FormDesignerPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
                OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            else if (((FormDesignerPart)part).KBObject is SDPanel)
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

            UpdateParentOfGeneratedObjects((FormDesignerPart)part);
            RemoveGeneratedObjects((FormDesignerPart)part);

            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            OutputMessages messages = new OutputMessages();
            // A failed check throws ValidationException carrying the collected messages, so the
            // save is aborted after the parts have already been rewritten.
            if (!Check(((FormDesignerPart)part).KBObject, messages))
                throw new ValidationException(String.Format("Cannot save part: {0}. Please, save it again after resolving issues.", ((FormDesignerPart)part).KBObject.Name), messages);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // Starts from the event names recorded at the last generation. The generator updates
            // them by ref while it diffs the current Events source against the variable and
            // control changes.
            lastEvents = ((BaseDesignerRootNode)part.RootElement).LastGeneratedEvents();

            BaseCollection<CodeFragment> codeFragments;
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

            // When a dm handler is attached, each public method fragment (MethodDefAttribute set
            // and visibility Public) is passed to it. The fragment's source is replaced with
            // whatever the handler leaves in Str_Source. Fragments that are not methods, or that
            // are non-public, keep their generated source.
            if (part.dm != null)
            {
                foreach (CodeFragment fragment in codeFragments)
                {
                    if (fragment is MethodCode)
                    {
                        var methodFragment = (MethodCode)fragment;
                        if (methodFragment.MethodDefAttribute != null && methodFragment.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
                        {
                            var e = new UserMethodCustomizationArgs(methodFragment.Name, methodFragment.Source, methodFragment.Node, methodFragment.MethodDefAttribute);

                            part.dm(part, e);
                            methodFragment.Source = e.Str_Source;
                        }
                    }
                }
            }

            // Every fragment is written on its own line. The result replaces the entire Events
            // source instead of being merged with it, and OnInvalidate is raised so the changed
            // source is picked up.
            StringBuilder generatedCode = new StringBuilder();
            foreach (CodeFragment fragment in codeFragments)
                generatedCode.AppendLine(fragment.ToString());

            EventsPart genExEventsPart = part.KBObject.Parts.Get<EventsPart>();
            genExEventsPart.Source = generatedCode.ToString();
            genExEventsPart.OnInvalidate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string objectName = formDesignerPart.ObjectInformation.Name;

            RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
            // Output rules are generated only when the rules source is null or does not contain
            // the object name anywhere. This is a plain substring test: with objectName "Grid", a
            // source containing "GridCount" counts as already done and is left unchanged.
            if (rulesPart.Source == null || !rulesPart.Source.Contains(objectName))
            {
                rulesPart.Source = Rules.GenerateOutputRules(rulesPart.Source, objectName, formDesignerPart.ObjectInformation.ExportedControlsNames);
                rulesPart.OnInvalidate();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            // The generator fills the three variable diffs and updates lastVariables by ref.
            // Returning it lets OnSaveWebPanel reassign its own ref argument.
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateWebForm(FormDesignerPart part)
        {
            // Builds the panel first, then renders the web panel as a web form from it.
            Generator.Generator.GeneratePanel(part);
            Generator.Generator.GenerateWebPanelAsWebForm(part);
        }
    }
}
