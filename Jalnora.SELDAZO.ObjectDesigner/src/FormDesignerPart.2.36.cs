/*
 * Handles save-time generation for a designer part: it creates or reuses objects generated from
 * designer nodes, deletes or reparents queued objects, and regenerates the owning panel's
 * variables, events and rules. UpdateObject picks a path by the type of the cached edited object;
 * the web panel path generates the form if it is missing, then variables, then events, then
 * validates. Variable results (deleted and unchanged) feed event generation, and both updated
 * "last generated" lists are stored back on the part at the end. The events part source is rebuilt
 * from code fragments, and the rules part keeps only its user include directives before new
 * directives are appended. Most methods take the part as object and cast it to FormDesignerPart.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using System.Xml.XPath;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Events;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UserControl;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Shared;
using Artech.Common;
using Artech.Architecture.UI.Panes.KBDocumentOutputPane;
using Artech.Architecture.Common.Collections;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Common.Services;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Entities;
using Artech.Architecture.Common.Events;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : Jalnora.Architecture.Common.Objects.KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Returns the object behind a designer node. A new node gets a freshly created object, or
        /// one the generator reports as already loaded. An existing node is resolved through the
        /// open object whose Guid is stored on the node. Each case writes its own progress message.
        /// </summary>
        private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            KBObject newObject;
            bool updatedValue;

            if (NodeHelper.IsNew(node))
            {
                newObject = Generator.Generator.CreateNewObject(part, objectGenerator, out updatedValue);
                // updatedValue distinguishes a real creation from reuse of an object the generator
                // already had loaded, so only the message differs and the same object is returned.
                if (updatedValue)
                {
                    completeOperation($"Creating {GetClassName(objectGenerator)} {newObject.QualifiedName}");
                }
                else
                {
                    completeOperation($"The referenced {GetClassName(objectGenerator)} {newObject.QualifiedName} was already loaded");
                }
            }
            else
            {
                // For a node that is not new, the node is expected to hold the object's Guid in a
                // property, and that object must be open, because QualifiedName is read right
                // after.
                newObject = ListenObjectOperations.GetOpenObject(NodeHelper.GetGuidToProperty(node));
                completeOperation($"The {GetClassName(objectGenerator)} {newObject.QualifiedName} was already created");
            }

            // Stores the object's Guid on the node under a property named after the generator's
            // class name, so a later call on the now non-new node can find the object again by
            // that Guid.
            if (setGuidToProperty)
            {
                NodeHelper.SetPropertyValue(node, NodeHelper.GetClassName(objectGenerator), newObject.Guid.ToString());
            }
            return newObject;
        }

        /// <summary>
        /// Drains the part's ObjectsToRemove queue, attempting each deletion in enumeration order,
        /// and then clears the queue whether or not individual deletions succeeded. A null queue is
        /// skipped.
        /// </summary>
        private static void RemoveGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                IEnumerator<KBObject> myEnum = ((FormDesignerPart)part).ObjectsToRemove.GetEnumerator();
                while (myEnum.MoveNext())
                {
                    KBObject objectToRemove = myEnum.Current;
                    {
                        RemoveGeneratedObject(part, objectToRemove);
                    }
                }
                ((FormDesignerPart)part).ObjectsToRemove.Clear();
            }
        }


        /// <summary>
        /// Reparents every queued object to this part's KBObject and marks it modified, then clears
        /// ObjectsToUpdateAfterSave so the same objects are not processed on the next save. A null
        /// queue is skipped.
        /// </summary>
        private static void UpdateParentOfGeneratedObjects(object part)
        {
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                IEnumerator<KBObject> myEnum = ((FormDesignerPart)part).ObjectsToUpdateAfterSave.GetEnumerator();
                while (myEnum.MoveNext())
                {
                    KBObject KBObjectUpdateParent = myEnum.Current;
                    //Update parent
                    ModifyGeneratedObjectsParentOnFormDesignerPart(KBObjectUpdateParent, ((FormDesignerPart)part).KBObject);
                    //Update Modified
                    UpdateModified(KBObjectUpdateParent);
                }

                ((FormDesignerPart)part).ObjectsToUpdateAfterSave.Clear();
            }
        }
        //Remove the selected generated object.
        private static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            // Only GxException is caught: a protected object produces an explanatory message plus
            // a logged error, and the loop in RemoveGeneratedObjects continues. Any other
            // exception propagates and skips the queue's Clear.
            try
            {
                DeleteObject(objectToRemove);
                completeOperation($"The {GetClassName(objectToRemove)} {GetQualifiedName(objectToRemove)} was deleted");
            }
            catch (GxException ex)
            {
                completeOperation($"The {GetClassName(objectToRemove)} {GetQualifiedName(objectToRemove)} was not deleted because it is part of the model for other objects and it is protected. (Procedures are often part of the model for other objects).");
                LogError(ex, part, objectToRemove);
            }
        }

        /// <summary>
        /// Runs the save-time regeneration and returns the variable and method change sets through
        /// out parameters. They are preset to null, so for an object that is neither a WebPanel nor
        /// an SDPanel all outputs stay null.
        /// </summary>
        private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            List<string> lastEvents, lastVariables;
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;
            // lastVariables is passed by ref into the panel-specific path and comes back updated.
            // The result is then stored by UpdateInformationOfGeneratedItems, with lastEvents
            // still null if no path ran.
            lastVariables = ((UDM.BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
            lastEvents = null;
            // WebPanel is tested first, so an object matching both types takes the web panel path.
            if (UtilsForm.Get_IObjectIn_Cache(part) is WebPanel)
            {
                OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (UtilsForm.Get_IObjectIn_Cache(part) is SDPanel)
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        /// <summary>
        /// Web panel save sequence. The form is generated if missing, then variables, then events,
        /// because event generation needs the deleted and unchanged variables. Pending console
        /// operations are then flushed, and design validation runs last.
        /// </summary>
        private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            if (!formWasGenerated(UtilsForm.Get_IObjectIn_Cache(part)))
            {
                FormDesignerPart.GenerateWebForm((FormDesignerPart)part);
            }
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            ConsoleHelper.CompleteOperations();
            OutputMessages outputMessages = new OutputMessages();
            // Warning messages are added only for this one object subtype, identified by its
            // descriptor Guid.
            if (part is FormDesignerPart && ((FormDesignerPart)part).KBObject.SubTypeDescriptor.Type.Guid == new Guid("d88ca1f6-c779-e711-80bf-06a144603f89"))
            {
                AddWarningMessages(part);
            }
            // When VerifyValidateMessages returns true, the rules are regenerated first. A
            // ValidationException carrying the collected messages is then thrown, which aborts the
            // rest of the save in the caller.
            if (VerifyValidateMessages(UtilsForm.Get_IObjectIn_Cache(part), outputMessages))
            {
                GenerateRules((FormDesignerPart)part);
                throw new ValidationException($"One or more errors or warnings were found while validating the design of {((KBObject)(((KBObjectPart)(part)).KBObject)).QualifiedName}", outputMessages);
            }
        }

        /// <summary>
        /// Regenerates the events part from the previous events source and the variable and control
        /// change sets. lastEvents is replaced by the generator through ref.
        /// </summary>
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            lastEvents = part.RootElement.LastGeneratedEvents();
            //Codes to paste at the Source of the WebPanel sorted by it's addition index number. 
            BaseCollection<CodeFragment> appendedInformationCollection;
            Generator.Generator.GenerateEvents(part, ((EventsPart)part.KBObject.Parts.Get<EventsPart>()).Source
                , sameVariables, deleteVariables, part._sameControls, part._deleteControls
                , out newMethods
                , out deleteMethods
                , out sameMethods, ref lastEvents, out appendedInformationCollection);
            // Only public methods pass through the optional customization delegate. The delegate
            // may rewrite the source via args.Str_Source, which replaces the fragment's source
            // before it is written out.
            if (part.delegateToFormDesignerAfterGeneratedVariablesAndEventsFinished != null)
            {
                foreach (CodeFragment appendedInformation in appendedInformationCollection)
                {
                    if (appendedInformation is MethodCode)
                    {
                        MethodCode appendedMethod = (MethodCode)appendedInformation;
                        if (appendedMethod.MethodDefAttribute != null && appendedMethod.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
                        {
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(appendedMethod.Name, appendedMethod.Source, appendedMethod.Node, appendedMethod.MethodDefAttribute);
                            part.delegateToFormDesignerAfterGeneratedVariablesAndEventsFinished(part, args);
                            appendedMethod.Source = args.Str_Source;
                        }
                    }
                }
            }
            // The events source is rebuilt wholly from the fragments, one line break after each.
            // Fragments A then B become "A", newline, "B", newline, and any previous source not
            // returned as a fragment is lost.
            StringBuilder events = new StringBuilder();
            foreach (CodeFragment codeFragment in appendedInformationCollection)
            {
                events.AppendLine(codeFragment.ToString());
            }
            EventsPart eventsPart = ((EventsPart)(part.KBObject.Parts.Get<EventsPart>()));
            eventsPart.Source = events.ToString();
            // OnInvalidate signals that the events part content changed after its Source was
            // replaced.
            eventsPart.OnInvalidate();
        }

        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string namespace_Name;
            RulesPart rulesPart;
            string className;

            // The form name from the root node doubles as the namespace. An empty value takes the
            // else branch below, which compares two server-side namespace variants instead.
            namespace_Name = ((String)((UDM.BaseDesignerRootNode)(((UDM.KBDocumentRoot)(((Jalnora.Architecture.Common.Objects.KBObjectPart)(formDesignerPart)).Document)).RootNode)).Get_formName());
            // Picks the class name used in the class definition. For an SD panel root it is the
            // inner SD form name when one exists, otherwise the object's name. For a web panel it
            // is the master page name. Otherwise it comes from the form designer root node.
            if (((((UDM.KBDocumentRoot)(((Jalnora.Architecture.Common.Objects.KBObjectPart)(formDesignerPart)).Document)).RootNode) is Jalnora.SELDAZO.ObjectDesigner.UDM.SDPanelDesigner.RootNode))
            {
                if (((Jalnora.SELDAZO.ObjectDesigner.UDM.SDPanelDesigner.RootNode)(((UDM.KBDocumentRoot)(((Jalnora.Architecture.Common.Objects.KBObjectPart)(formDesignerPart)).Document)).RootNode)).HasSDFormInsided())
                    className = ((Jalnora.SELDAZO.ObjectDesigner.UDM.SDPanelDesigner.RootNode)(((UDM.KBDocumentRoot)(((Jalnora.Architecture.Common.Objects.KBObjectPart)(formDesignerPart)).Document)).RootNode)).SDFormName;
                else
                    className = formDesignerPart.KBObject.Name; //We don't need to generate the partial class but in case of need we have the Name of the SD
            }
            else if (((((Jalnora.Architecture.Common.Objects.KBObjectPart)(formDesignerPart)).KBObject) is Jalnora.Genexus.Common.Objects.WebPanel))
                className = SDPanelRuleGenerator.MasterPageName; //We don't need to generate the partial class but we need the MasterPageName in order to test if we need to generate Namespace
            else
                className = ((String)((((Jalnora.SELDAZO.ObjectDesigner.UDM.FormDesignerNode)(((UDM.KBDocumentRoot)(((Jalnora.Architecture.Common.Objects.KBObjectPart)(formDesignerPart)).Document)).RootNode))).Get_className()));
            rulesPart = ((RulesPart)(((Jalnora.Architecture.Common.Objects.KBObject)(((Jalnora.Architecture.Common.Objects.KBObjectPart)(formDesignerPart)).KBObject)).Parts.Get<RulesPart>()));
            // The rules source is reset to just the user include directives taken from the current
            // source, so the namespace directive and class definition appended below are
            // regenerated on every call instead of accumulating.
            rulesPart.Source = RulesGenerator.GetUserIncludeDirectives((string)rulesPart.Source);
            //Se genera el attribute del namespace en caso que el mismo sea diferente a vacio ("")
            if (namespace_Name != "")
            {
                // A namespace directive is added only when the name differs from the namespace
                // derived from the server-side setting. A name equal to the master page name is
                // excluded unless the object is a WebPanel.
                if (Generator.Generator.GetNameSpaceFromServerSideNamespace(Configuration.EditedServerSide, formDesignerPart.KBObject, false) != namespace_Name
                    && (namespace_Name != SDPanelRuleGenerator.MasterPageName || (((((Jalnora.Architecture.Common.Objects.KBObjectPart)(formDesignerPart)).KBObject) is Jalnora.Genexus.Common.Objects.WebPanel))))
                {
                    rulesPart.Source += RulesGenerator.GetNamespaceAttributeDirective(namespace_Name);// Se modifica el directive que define el namespace
                }
            }
            else
            {
                // With an empty namespace name, the directive is still added when the two
                // server-side namespace variants, which differ only in their extra flag arguments,
                // disagree.
                if (Generator.Generator.GetNameSpaceFromServerSideNamespace(Configuration.EditedServerSide, formDesignerPart.KBObject, false, false) !=
                    Generator.Generator.GetNameSpaceFromServerSideNamespace(Configuration.EditedServerSide, formDesignerPart.KBObject, false, false, true))
                {
                    rulesPart.Source += RulesGenerator.GetNamespaceAttributeDirective(namespace_Name);
                }
            }
            // The class definition is always appended last, after any namespace directive.
            rulesPart.Source += RulesGenerator.GetClassDefinition(namespace_Name, className, formDesignerPart.KBObject);
            rulesPart.OnInvalidate();
        }

        /// <summary>
        /// Returns the updated last-generated variable list. Note that the generator's out order is
        /// new, same, delete, while this signature is new, delete, same; the arguments are matched
        /// by name.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        /// <summary>
        /// Transaction-reference SD forms get their own HTML generation, and every other cached
        /// object type uses the general HTML generator.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            if (UtilsForm.Get_IObjectIn_Cache(part) is TransactionReferenceSDForm)
            {
                Generator.Generator.GenerateHtmlTransactionReference(part);
            }
            else
            {
                Generator.Generator.GenerateHtml(part);
            }
        }

    }
}
