/*
 * Regenerates a Web panel's variables, rules and events from the designer's root node when the
 * part is saved, and handles the objects the layout creates, updates or deletes. UpdateObject
 * picks the save path by the type of the owning object, and OnSaveWebPanel runs variables, a root
 * node check, rules and events in that order, then checks for error messages. The last generated
 * variables and events are read from the root node first and handed back to
 * UpdateInformationOfGeneratedItems, so each save is compared against the previous one. Objects in
 * ObjectsToRemove are deleted one by one, and those in ObjectsToUpdateAfterSave get the generated
 * object's public name as their parent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.CodeParts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WorkWithSD;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Creator by XML

        /// <summary>
        /// Gets the object from Generator.CreateNewObject and logs whether it was created or
        /// updated. When setGuidToProperty is true, the object's GUID is stored as a string on node
        /// through UDMHelper.SetProperty.
        /// </summary>
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool createdNewObject;
            KBObject createdObject = Generator.Generator.CreateNewObject(part, objectGenerator, out createdNewObject);
            if (setGuidToProperty)
                UDMHelper.SetProperty(node, objectGenerator, createdObject.GUID.ToString());
            // createdNewObject comes back from CreateNewObject and chooses between the "created"
            // and "updated" messages.
            if (createdNewObject)
                Messages.AddInformation(string.Format(Jalnora.SELDAZO.ObjectDesigner.UDM.Properties.Resources.ObjectGenerateByLayoutCreatedSuccessfully, createdObject.Type, createdObject.Name));
            else
                Messages.AddInformation(string.Format(Jalnora.SELDAZO.ObjectDesigner.UDM.Properties.Resources.ObjectGenerateByLayoutUpdatedSuccessfully, createdObject.Type, createdObject.Name));

            return createdObject;
        }

        /// <summary>
        /// Does nothing when ObjectsToRemove is null. Otherwise it tries every deletion and calls
        /// UpdateObjectRemoved once after the loop, even when some deletions only produced a
        /// warning.
        /// </summary>
        private static void RemoveGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    RemoveGeneratedObject(part, objectToRemove);
                }

                UpdateObjectRemoved(part);
            }
        }

        /// <summary>
        /// Does nothing when ObjectsToUpdateAfterSave is null. Otherwise each listed object gets
        /// the PARENT property set to the public name from GetGeneratedObject and is saved with
        /// UpdateObject. UpdateObjectProcessed runs once after the loop.
        /// </summary>
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject objectToUpdate in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    objectToUpdate.SetPropertyValue(KBObjectProperties.PARENT, GetGeneratedObject(part).PublicName);
                    UpdateObject(objectToUpdate);
                }

                UpdateObjectProcessed(part);
            }
        }

        /// <summary>
        /// A GxException from DeleteObject is reported as the object still being referenced by
        /// others. A warning is logged, the referencing objects are listed, and the exception is
        /// not rethrown. Exceptions of any other type reach the caller.
        /// </summary>
        private static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            try
            {
                DeleteObject(objectToRemove);
                Messages.AddWarning(string.Format(Jalnora.SELDAZO.ObjectDesigner.UDM.Properties.Resources.ObjectGenerateByLayoutDeletedSuccessfully, ((KBObject)objectToRemove).Type, ((KBObject)objectToRemove).QualifiedName));
            }
            catch (GxException)
            {
                Messages.AddWarning(string.Format(Jalnora.SELDAZO.ObjectDesigner.UDM.Properties.Resources.ObjectGenerateByLayoutNotDeletedBecauseItIsReferencedByOtherObjects, ((KBObject)objectToRemove).QualifiedName));
                ShowObjectReferencedList(part, objectToRemove);
            }
        }

        #endregion

        #region OnSave: Creators

        /// <summary>
        /// Returns through the out parameters which variables and methods are new, kept or deleted.
        /// Only WebPanel and SDPanel objects generate anything. For any other type, all six outputs
        /// are null and lastEvents stays null. UpdateInformationOfGeneratedItems still runs in that
        /// case, with the unchanged lastVariables.
        /// </summary>
        private static void UpdateObject(
            object part,
            out BaseCollection<FormVariable> newVariables,
            out BaseCollection<FormVariable> sameVariables,
            out BaseCollection<FormVariable> deleteVariables,
            out BaseCollection<MethodCode> newMethods,
            out BaseCollection<MethodCode> deleteMethods,
            out BaseCollection<ReplaceMethod> sameMethods
            )
        {
            // Names from the previous save. They are passed by ref, so the save path replaces them
            // with the names generated now.
            List<string> lastVariables = ((BaseDesignerRootNode)(((FormDesignerPart)part).RootElement)).LastGeneratedVariables();
            List<string> lastEvents = null;

            if (((FormDesignerPart)part).KBObject is WebPanel){
                OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }else if (((FormDesignerPart)part).KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel){
                OnSaveSDPanel(part,ref lastVariables,out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }else{
                newVariables = null;
                sameVariables = null;
                deleteVariables = null;
                newMethods = null;
                deleteMethods = null;
                sameMethods = null;
            }

            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
            }

        /// <summary>
        /// Variables must come first, because the deleted and kept variables they yield are inputs
        /// to GenerateEvents. The message check runs only after the rules and events sources have
        /// been assigned. If it fails, a ValidationException carrying the collected messages is
        /// thrown.
        /// </summary>
        private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            OutputMessages messages;

            //Variables.
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

            ((FormDesignerPart)part).AssertRootNode();

            //Rules.
            GenerateRules((FormDesignerPart)part);

            //Events
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            messages = new OutputMessages();

            if (!MessageCollectionNone(((FormDesignerPart)part).KBObject, messages))
            {
                throw new ValidationException(string.Format(Tarea37344.Resources.Designer.FailsGenerateCode, ((FormDesignerPart)part).KBObject.Name), messages);
            }
        }
        /// <summary>
        /// Rebuilds the whole Events source. The generator reads the current source together with
        /// the kept and deleted variables and controls, updates lastEvents by ref, and returns
        /// every code fragment. The part's source becomes those fragments, each followed by a line
        /// break: fragments "A" and "B" give "A", newline, "B", newline.
        /// </summary>
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            lastEvents = part.RootElement.LastGeneratedEvents();

            BaseCollection<CodeFragment> methods;
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out methods);

            // Only fragments that are MethodCode with a MethodDefAttribute of Public visibility go
            // to dm.Invoke. The returned args.Str_Source replaces that method's source. All other
            // fragments pass through unchanged.
            if (part.dm != null) // Call Custom Generator Method
            {
                foreach (CodeFragment method in methods)
                {
                    var methodCode = method as MethodCode;
                    if (methodCode != null)
                    {
                        MethodCode userMethod = (MethodCode)methodCode;
                        if (userMethod.MethodDefAttribute != null && userMethod.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
                        {
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(userMethod.Name, userMethod.Source, userMethod.Node, userMethod.MethodDefAttribute);
                            part.dm.Invoke(part, args);

                            userMethod.Source = args.Str_Source;
                        }
                    }
                }
            }

            // Built after the dm loop, so any replaced method sources are what gets written.
            StringBuilder strBFull = new StringBuilder();
            foreach (CodeFragment method in methods)
            {
                strBFull.AppendLine(method.ToString());
            }

            EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = strBFull.ToString();
            eventsPart.OnInvalidate();
        }
        /// <summary>
        /// Sets the Rules source from GenRules' output, either replacing the current source or
        /// appending to it. The choice depends on comparing the current source with the generated
        /// text and with the rules recorded at the last generation.
        /// </summary>
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string lastRules = ((BaseDesignerRootNode)formDesignerPart.RootElement).LastGeneratedRules();
            RulesPart rulesPart = ((FormDesignerPart)formDesignerPart).KBObject.Parts.Get<RulesPart>();
            string newRules = ((RulesPart)rulesPart).Source;
            // Third case example: last "a;", current "a;", generated "b;". "b;" does not contain
            // "a;", and last equals current, so the source becomes just "b;".
            string strAux = ((FormDesignerPart)formDesignerPart).RootElement.GenRules();

            // An empty newRules always takes this first branch, because every string contains "".
            // The second branch therefore applies only when the current rules differ from the last
            // generated rules; it keeps them and appends the generated rules. Example: last "a;",
            // current "x;", generated "b;" gives "x;b;". In the other cases the generated rules
            // replace the source.
            if (strAux.Contains(newRules) || (string.IsNullOrEmpty(newRules) && strAux.Contains("//" + KBObjectDesigner_Constants.Form_GeneratedCode)))
            {
                ((RulesPart)rulesPart).Source = (strAux);
                ((RulesPart)rulesPart).OnInvalidate();
            }
            else if (string.IsNullOrEmpty(newRules) || string.IsNullOrEmpty(lastRules) || !lastRules.Equals(newRules))
            {
                ((RulesPart)rulesPart).Source = (newRules + strAux);
                ((RulesPart)rulesPart).OnInvalidate();
            }
            else
            {
                ((RulesPart)rulesPart).Source = (strAux);
                ((RulesPart)rulesPart).OnInvalidate();
            }
        }

        /// <summary>
        /// Wraps GenerateVariablesForWebPanel and returns the updated names instead of passing them
        /// back by ref. The generator takes its outputs in the order new, same, delete, while this
        /// signature lists new, delete, same; the arguments are matched by name.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }
        #endregion

        #region Writer Methods

        /// <summary>
        /// Writes the Web form only when the root node has at least one control map or a non-empty
        /// template code. Otherwise nothing is written.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            if (((FormDesignerPart)part).RootElement.ControlMaps.Count > 0| !string.IsNullOrEmpty(((FormDesignerPart)part).RootElement.TemplateCode))
            {
                WriteWebForm(part);
            }
        }
        #endregion

    }
}
