/*
 * Runs the generation work behind saving a designer part. It creates or overrides generated
 * objects, deletes ones no longer wanted, links mapped objects back to the parent, and rebuilds
 * the owning object's variables, events and rules. UpdateObject picks a path by the owning
 * object's kind. A web panel goes through OnSaveWebPanel, which generates variables, generated
 * parts, control customizations and then events. It can also validate, undoing the generated
 * changes and throwing when validation fails. After either path, the last generated variable and
 * event lists are stored on the part so the next generation can compare against them.
 */
namespace Jalnora.SELDAZO.ObjectDesigner
{
    using Jalnora.Architecture.Common.Descriptors;
    using Jalnora.Architecture.Common.Objects;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;

    using Jalnora.Udm.Framework;
    using Jalnora.Architecture.Common.Entities;
    using Jalnora.Architecture.UI.Framework.Services;
    using Jalnora.Common.Serialization;
    using Jalnora.Common.Collections;
    using Jalnora.Common.Helpers.OS;
    using Jalnora.Common.Properties;
    using Jalnora.Common.Diagnostics;

    using Jalnora.Architecture.Language.Common;
    using Jalnora.SELDAZO.ObjectDesigner.Skeins;
    using Jalnora.Architecture.Language.Services;
    using Jalnora.Architecture.Common.Packaging;
    using lanviRa.Utils.Common;
    using Jalnora.SELDAZO.Common.Json;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Architecture.Common.Collections;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common;
    using Jalnora.Architecture.Common.Mappings;
    using Jalnora.SELDAZO.Common.Utils;
    using Jalnora.Architecture.Common.Helpers;
    using Jalnora.Architecture.Common.Entities.Attributes;
    using Jalnora.Common.Helpers;
    using Jalnora.Genexus.Common.Objects;

    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Private Methods
        /// <summary>
        /// Builds the object through Generator.CreateNewObject and reports whether it was created
        /// or overridden. Arguments arrive as object and are cast, so a wrong type throws
        /// InvalidCastException. When setGuidToProperty is true, node must be an XmlElement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] //for preventing inlining and more deep in stacktrace
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool wasOverridden;
            // wasOverridden is true when the generator replaced an existing object, and it picks
            // which of the two output messages is written below.
            KBObject objectGenerated = Generator.Generator.CreateNewObject((KBObjectPart)part, (IObjectGenerator)objectGenerator, out wasOverridden);
            // Stores the new object's Guid in the node attribute whose name the generator supplies
            // through SetGuidToPropertyName.
            if (setGuidToProperty)
            {
                ((XmlElement)node).SetAttribute((string)((IObjectGenerator)objectGenerator).SetGuidToPropertyName, objectGenerated.Guid.ToString());
            }
            CommonServices.Output.AddLine("Generated object saved.");
            if (wasOverridden)
            {
                CommonServices.Output.AddLine(string.Format("Object {0} was overridden by generator {1}", objectGenerated.Name, ((IObjectGenerator)objectGenerator).Name));
            }
            else
            {
                CommonServices.Output.AddLine(string.Format("Object {0} was created by generator {1}", objectGenerated.Name, ((IObjectGenerator)objectGenerator).Name));
            }
            return objectGenerated;
        }
        /// <summary>
        /// Deletes every object queued in ObjectsToRemove, then removes the generated filter once.
        /// When the list is null, nothing happens, including the filter removal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] //for preventing inlining and more deep in stacktrace
        private static void RemoveGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                foreach (KBObject item in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    RemoveGeneratedObject((KBObjectPart)part, item);
                }
                RemoveGeneratedFilter((KBObjectPart)part);
            }
        }
        /// <summary>
        /// Adds a relation from each object in ObjectsToUpdateAfterSave to the part's owning object
        /// and saves each one individually. The parent of the generated filter is updated last. A
        /// null list skips all of it, including the filter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] //for preventing inlining and more deep in stacktrace
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject mappingObject in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    MappingUtils.AddRelation(mappingObject, ((KBObjectPart)part).KBObject);
                    mappingObject.Save();
                }
                UpdateParentGeneratedFilter((KBObjectPart)part);
            }
        }
        /// <summary>
        /// A GxException raised by Delete is caught. The object is then detached from the parent's
        /// non-product parts instead, so the caller's loop carries on. Any other exception type
        /// still propagates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] //for preventing inlining and more deep in stacktrace
        private static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            try
            {
                ((KBObject)objectToRemove).Delete();
                CodeSample.DebugTrace("KBObject deleted: " + ((KBObject)objectToRemove).Guid.ToString() + " " + ((KBObject)objectToRemove).Name.ToString(), null);
            }
            catch (GxException)
            {
                CodeSample.DebugTrace("Error when deleting object " + ((KBObject)objectToRemove).Name.ToString() + ". It's being removed from non product parts " + ((KBObject)objectToRemove).Guid.ToString(), null);
                ((KBObjectPart)part).KBObject.RemoveFromNonProductParts((KBObject)objectToRemove);
            }
        }
        /// <summary>
        /// Chooses the save path by the kind of the owning object and hands back the variable and
        /// method differences through the out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] //for preventing inlining and more deep in stacktrace
        private static void UpdateObject(
            object part, 
            bool preValidate, 
            out BaseCollection<FormVariable> newVariables, 
            out BaseCollection<FormVariable> sameVariables, 
            out BaseCollection<FormVariable> deleteVariables, 
            out BaseCollection<MethodCode> newMethods, 
            out BaseCollection<MethodCode> deleteMethods, 
            out BaseCollection<ReplaceMethod> sameMethods)
        {
            List<string> lastVariables;
            List<string> lastEvents;
            // Every out parameter must be assigned before returning. An object that is neither a
            // web panel nor an SD panel therefore gets null for all six.
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;
            // The root element must be a UDM.BaseDesignerRootNode, or the cast throws. Its last
            // generated variable names are the baseline passed by ref into the save paths.
            lastVariables = ((UDM.BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
            lastEvents = null;
            // For other object kinds, lastEvents stays null and lastVariables stays at the stored
            // baseline. UpdateInformationOfGeneratedItems still runs for every kind after the
            // branch.
            if (((KBObjectPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
            {
                OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (((KBObjectPart)part).KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        /// <summary>
        /// The steps run in a fixed order. Variables come first because GenerateEvents consumes the
        /// deleteVariables and sameVariables they produce.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] //for preventing inlining and more deep in stacktrace
        private static void  OnSaveWebPanel(object part, 
                                            bool preValidate, 
                                            ref List<string> lastVariables, 
                                            out BaseCollection<FormVariable> newVariables, 
                                            out BaseCollection<FormVariable> deleteVariables, 
                                            out BaseCollection<FormVariable> sameVariables, 
                                            out BaseCollection<MethodCode> newMethods, 
                                            out BaseCollection<MethodCode> deleteMethods, 
                                            out BaseCollection<ReplaceMethod> sameMethods,
                                            out List<string> lastEvents)
        {
            OutputMessages outputMessages = null;
            // GenerateVariables returns the updated last-variable list, which replaces the ref
            // value that UpdateObject later stores.
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
            CreateOrUpdateGeneratedParts((FormDesignerPart)part);
            CreateOrUpdateControlCustomizations((FormDesignerPart)part);
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            outputMessages = new OutputMessages();
            // With preValidate false, the condition short-circuits and Validate is never called.
            // With it true, a successful validation also returns here.
            if (!preValidate || ((KBObjectPart)part).KBObject.Validate(outputMessages))
            {
                return;
            }

            // A failed validation first reverts what the steps above generated. It then throws a
            // ValidationException carrying the collected messages, prefixed to the object's
            // qualified name.
            UndoGeneratedChanges((FormDesignerPart)part);
            throw new ValidationException(MessagesProd.PreValidateReport + ((KBObjectPart)part).KBObject.QualifiedName, (IOutputMessages)outputMessages);
        }

        /// <summary>
        /// Generate the Events of the part
        /// </summary>
        /// <param name="part">The Form Designer part</param>
        /// <param name="deleteVariables">Variables that must be deleted</param>
        /// <param name="sameVariables">Variables already generated</param>
        /// <param name="newMethods">New methods</param>
        /// <param name="deleteMethods">Methods that must be deleted</param>
        [MethodImpl(MethodImplOptions.NoInlining)] //for preventing inlining and more deep in stacktrace
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,  out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // The stored list of previously generated events is passed by ref, so after the call
            // it holds what the generator reports for this run.
            lastEvents = part.RootElement.LastGeneratedEvents();

            BaseCollection<CodeFragment> mergedCode;
            // The current Events source is cast to SourcePart and merged with the generated code.
            // The part's _sameControls and _deleteControls fields feed the merge alongside the
            // variable differences.
            Generator.Generator.GenerateEvents(part,
                                               ((SourcePart)part.KBObject.Parts.Get<EventsPart>()).Source, 
                                               sameVariables, 
                                               deleteVariables, 
                                               part._sameControls, 
                                               part._deleteControls, 
                                               out newMethods, 
                                               out deleteMethods, 
                                               out sameMethods, 
                                               ref lastEvents,
                                               out mergedCode);

            
            // When a handler is attached, it sees only methods whose definition attribute marks
            // them UserCustomizable. Whatever it leaves in e.Str_Source becomes that method's
            // source.
            if (part.eh != null)
            {
                foreach (CodeFragment item in mergedCode)
                {
                    if (item is MethodCode)
                    {
                        MethodCode method = (MethodCode)item;

                        if (method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserCustomizable)
                        {
                            UserMethodCustomizationEventArgs e = new UserMethodCustomizationEventArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);

                            part.eh.Invoke(part, e);

                            method.Source = e.Str_Source;
                        }
                    }
                }
            }

            // The new Events source is every merged fragment's ToString, each followed by a line
            // break, in merge order.
            StringBuilder builder = new StringBuilder();

            foreach (CodeFragment fragment in mergedCode)
            {

                builder.AppendLine(fragment.ToString());

            }
            // Writing Source and then calling OnInvalidate replaces the whole Events part with the
            // rebuilt text.
            EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();

            eventsPart.Source = builder.ToString();
            eventsPart.OnInvalidate();
        }

        /// <summary>
        /// Generate the Rules of the part
        /// </summary>
        /// <param name="formDesignerPart">The Form Designer part</param>
        [MethodImpl(MethodImplOptions.NoInlining)] //for preventing inlining and more deep in stacktrace
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            //used for deleting last generated condition
            string lastConditionString;

            //to save the rules
            RulesPart part = formDesignerPart.KBObject.Parts.Get<RulesPart>();

            //used for generating new conditions
            string actualSource;
            // Used only when the existing rules match the last generated conditions, where it
            // holds a fresh skeleton.
            string newSource;

            // A part with no rules yet starts from the rule skeleton string.
            if (part.Source != null)
            {
                actualSource = part.Source;
            }
            else
            {
                actualSource = ConditionsSkeins.GetXpzRuleSkeletonString();
                part.AutoGenerate = true;
            }

            // A null result means no conditions were generated before, which leads to the else
            // branch below.
            lastConditionString = formDesignerPart.GetLastGeneratedConditionsAsSource();

            if (lastConditionString != null)
            {
                // The comparison ignores only leading and trailing whitespace. For example, "
                // cond;\n" equals "cond;". Here the rules contain nothing but the previous
                // generated conditions, and the third argument becomes the trimmed skeleton.
                if (string.Equals(actualSource.Trim(), lastConditionString.Trim()))
                {
                    newSource = ConditionsSkeins.GetXpzRuleSkeletonString();
                    part.AutoGenerate = true;

                    part.UpdateContent(ConditionsSkeins.AddConditionsGeneratedEvent(actualSource, actualSource.Trim(), newSource.Trim()));
                }
                else
                {
                    // Otherwise, the trimmed previous conditions are passed as the text for
                    // AddConditionsGeneratedEvent to work from. AutoGenerate ends up true on every
                    // path.
                    part.AutoGenerate = true;
                    part.UpdateContent(ConditionsSkeins.AddConditionsGeneratedEvent(actualSource, actualSource.Trim(), lastConditionString.Trim()));
                }
            }
            else
            {
                part.AutoGenerate = true;
                // With no previous conditions, an empty string is passed in place of them.
                part.UpdateContent(ConditionsSkeins.AddConditionsGeneratedEvent(actualSource, actualSource.Trim(), string.Empty.Trim()));
            }

            return;
        }

        /// <summary>
        /// Save the variables of the Form in the Generated Parts
        /// </summary>
        /// <param name="part">The Form Designer part</param>
        /// <param name="lastVariables">Variables generated the last time</param>
        /// <param name="newVariables">New variables</param>
        /// <param name="deleteVariables">Variables that must be deleted</param>
        /// <param name="sameVariables">Variables already generated</param>
        [MethodImpl(MethodImplOptions.NoInlining)] //for preventing inlining and more deep in stacktrace
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            // The generator's out order is new, same, delete, which differs from this method's
            // new, delete, same signature. Parameters are matched by name here. lastVariables is
            // updated by ref and returned.
            Generator.Generator.GenerateVariablesForWebPanel(part,
                                                             out newVariables,
                                                             out sameVariables,
                                                             out deleteVariables,
                                                             ref lastVariables);

            return lastVariables; 
        }
        #endregion

        #region Public Methods - WebForm
        /// <summary>
        /// Generate the entire web form
        /// </summary>
        /// <param name="part">The Form Designer part</param>
        [MethodImpl(MethodImplOptions.NoInlining)] //for preventing inlining and more deep in stacktrace
        public static void GenerateWebForm(FormDesignerPart part)
        {
            // Rules come first, then variables are filled into placeholders, then empty table
            // cells are added or removed. Variables and events are not generated here.
            GenerateRules(part);
            FillAllVariablesInPlaceholders(part);
            AddOrRemoveEmptyTableCells(part);
        }
        #endregion
    }
}
