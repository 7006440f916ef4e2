/*
 * Regenerates a designed form's object on save. UpdateObject picks the save routine by object
 * kind. For a WebPanel, queued generated objects are deleted or reparented first, and then
 * variables, the web form, the events source and the staging rules are rebuilt in that order. Last
 * comes validation of the design. GenerateEvents takes the same and deleted variable collections
 * that GenerateVariables produces, so variables must be generated before events. The variable and
 * event name lists built along the way are handed to UpdateInformationOfGeneratedItems when
 * UpdateObject finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Parser.Common;
using Artech.Architecture.Language.Parser.Util;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Common.Helpers;
using Artech.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Resources;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Handlers;
using Artech.Udm.Framework.References;
using Artech.Architecture.BL.Framework.DocumentationManager;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.UI.Framework;
using Artech.Common.Serialization.Hints;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Util;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    /// <summary>
    /// Part used to manage the form design.
    /// </summary>
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder",
        Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Gets a generated object from the generator and links it to the designer node, either by
        /// the object's key or by its TRN_ID guid property.
        /// </summary>
        static KBObject CreateOrUpdateNewObject(FormDesignerPart part, object node, FormObjectGenerator objectGenerator, bool setGuidToProperty)
        {
            bool createNewObject = false;
            KBObject newObject = Generator.Generator.CreateNewObject(part, objectGenerator, out createNewObject);

            // When true, the key string is stored under the generator's XPathReference. Otherwise
            // the TRN_ID guid is written to the node under DataReference.
            if (setGuidToProperty)
            {
                node.SetPropertyValue(objectGenerator.XPathReference, newObject.Key.ToString());
            }
            else
            {
                UDMDataManager.SetGuidValueToNode(node, newObject.GetGuidProperty(Properties.OBJECT.TRN_ID), objectGenerator.DataReference);
            }

            return newObject;
        }

        /// <summary>
        /// Deletes every object queued in ObjectsToRemove through RemoveGeneratedObject and then
        /// empties the queue, so the next save does not retry them. A null queue means nothing is
        /// done.
        /// </summary>
        static void RemoveGeneratedObjects(FormDesignerPart part)
        {
            if (part.ObjectsToRemove != null)
            {
                foreach (var objectToRemove in part.ObjectsToRemove)
                {
                    RemoveGeneratedObject(part, objectToRemove);
                }

                part.ObjectsToRemove.Clear();
            }
        }

        /// <summary>
        /// Sets the Parent of each object queued in ObjectsToUpdateAfterSave to this part's
        /// KBObject and calls OnInternalDocumentSavedEx on it. The queue is then emptied. A null
        /// queue is skipped.
        /// </summary>
        static void UpdateParentOfGeneratedObjects(FormDesignerPart part)
        {
            if (part.ObjectsToUpdateAfterSave != null)
            {
                foreach (var objectAfterSave in part.ObjectsToUpdateAfterSave)
                {
                    objectAfterSave.Parent = part.KBObject;

                    objectAfterSave.OnInternalDocumentSavedEx();
                }

                part.ObjectsToUpdateAfterSave.Clear();
            }
        }

        /// <summary>
        /// A delete that fails with GxException is logged and not rethrown, so one failed delete
        /// does not end the save. The object is then passed to FindAndRemoveGeneratedObject
        /// instead. Exceptions of any other type propagate.
        /// </summary>
        static void RemoveGeneratedObject(FormDesignerPart part, KBObject objectToRemove)
        {
            try
            {
                objectToRemove.Delete();
                KBModel.Logger.Log(LogModule.GENERATION, Resources.ObjectDeleted(objectToRemove.QualifiedName, objectToRemove.Guid.ToString()));
            }
            catch (GxException)
            {
                KBModel.Logger.Log(LogModule.GENERATION, Resources.CannotDeleteGeneratedObject(objectToRemove.Guid.ToString()));
                part.FindAndRemoveGeneratedObject(objectToRemove);
            }
        }

        /// <summary>
        /// Dispatches on the KBObject kind and returns the differences found during generation.
        /// These are new, same and deleted variables, plus new, deleted and replaced methods. The
        /// part arrives as object and is cast to FormDesignerPart on each use.
        /// </summary>
        static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables,
            out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables,
            out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            // The root node's last generated variable names seed the save routine, which may
            // replace the list through ref.
            List<string> lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
            List<string> lastEvents = null;
            if (((FormDesignerPart)part).KBObject is WebPanel)
            {
                OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables,
                                out sameVariables, out newMethods, out deleteMethods, out sameMethods,
                                out lastEvents);

            }
            else if (((FormDesignerPart)part).KBObject is SDPanel)
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables,
                                out sameVariables, out newMethods, out deleteMethods, out sameMethods,
                                out lastEvents);
            }
            else
            {
                // For objects that are neither WebPanel nor SDPanel, nothing is generated. All six
                // collections come back null and lastEvents stays null, so callers must accept
                // null results.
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
        /// Runs the WebPanel save sequence. Queued object changes are applied before any part is
        /// regenerated. Variables come before events because GenerateEvents needs the deleted and
        /// same variable collections.
        /// </summary>
        static void OnSaveWebPanel(object part,
                                      ref List<string> lastVariables,
                                      out BaseCollection<FormVariable> newVariables,
                                      out BaseCollection<FormVariable> deleteVariables,
                                      out BaseCollection<FormVariable> sameVariables,
                                      out BaseCollection<MethodCode> newMethods,
                                      out BaseCollection<MethodCode> deleteMethods,
                                      out BaseCollection<ReplaceMethod> sameMethods,
                                      out List<string> lastEvents)
        {
            OutputMessages messages = new OutputMessages();

            RemoveGeneratedObjects((FormDesignerPart)part);
            UpdateParentOfGeneratedObjects((FormDesignerPart)part);

            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables,
                out newVariables, out deleteVariables, out sameVariables);
            GenerateWebForm((FormDesignerPart)part);
            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables,
                out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            GenerateRules((FormDesignerPart)part);

            // Validation runs only after every part has been rewritten. If the root node reports
            // errors, a ValidationException is thrown with the object name and the messages
            // collected during validation.
            if (!((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).ValidateOnSave(messages))
                throw new ValidationException(Resources.FormWasNotGeneratedBecauseTheDesignHaveErrors(((FormDesignerPart)part).KBObject.Name), messages);
        }

        /// <summary>
        /// Generates the events in the part
        /// </summary>
        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables,
            BaseCollection<FormVariable> sameVariables,
            out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
            out List<string> lastEvents)
        {
            // Starts from the root node's last generated event names. The generator may replace
            // this list through ref.
            lastEvents = part.RootElement.LastGeneratedEvents();

            BaseCollection<CodeFragment> methods;
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls,
                                            out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out methods);

            // When dm is set, each generated MethodCode whose MethodDefAttribute has PUBLIC
            // visibility is passed to it. The MethodCode goes as a UserMethodCustomizationArgs
            // built from its name, source, node and attribute. Its Source is then replaced with
            // args.Str_Source. Methods without a MethodDefAttribute, and fragments that are not
            // MethodCode, are left as they are.
            if (part.dm != null)
            {
                foreach (CodeFragment cf in methods)
                {
                    if (cf is MethodCode)
                    {
                        MethodCode m = (MethodCode)cf;
                        bool isProceduralUserDefined = (m.MethodDefAttribute != null && m.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.PUBLIC);
                        if (isProceduralUserDefined)
                        {
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(m.Name, m.Source, m.Node, m.MethodDefAttribute);
                            part.dm(part, args);
                            m.Source = args.Str_Source;
                        }
                    }
                }
            }

            // The whole events source is rebuilt from the generated fragments, one ToString per
            // fragment, each followed by a line break. OnInvalidate is called on the EventsPart
            // after the new source is assigned.
            StringBuilder sb = new StringBuilder();
            foreach (CodeFragment m in methods)
                sb.AppendLine(m.ToString());

            EventsPart source = part.KBObject.Parts.Get<EventsPart>();
            source.Source = sb.ToString();
            source.OnInvalidate();
        }

        /// <summary>
        /// Generates the rule using the connections in the Part
        /// </summary>
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            // Appends the insert, update and delete staging restriction rules to the object's
            // rules, formatting each template with the prefix and the object's qualified name.
            string kbObjectQualifiedName = formDesignerPart.KBObject.QualifiedName;
            string prefix = KBObjectDesigner.GetPrefix();

            RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();

            // With a null or empty prefix, no rules are added.
            if (string.IsNullOrEmpty(prefix))
                return;

            // Only objects whose qualified name begins with the prefix and a dot qualify. For
            // example, with prefix "Stg", "Stg.Orders" matches but "StgOrders" does not.
            if (kbObjectQualifiedName.StartsWith(string.Concat(prefix, ".")))
            {
                // Each rule is appended on a new line only when HasRule finds no rule for its
                // keyword, so repeated saves do not duplicate it.
                if (!rulesPart.HasRule(Constants.RESTRICT_INSERT_IN_STAGING_KEYWORD))
                    rulesPart.Source += Environment.NewLine + string.Format(Constants.RESTRICT_INSERT_IN_STAGING_RULE, prefix, kbObjectQualifiedName);
                if (!rulesPart.HasRule(Constants.RESTRICT_UPDATE_IN_STAGING_KEYWORD))
                    rulesPart.Source += Environment.NewLine + string.Format(Constants.RESTRICT_UPDATE_IN_STAGING_RULE, prefix, kbObjectQualifiedName);
                if (!rulesPart.HasRule(Constants.RESTRICT_DELETE_IN_STAGING_KEYWORD))
                    rulesPart.Source += Environment.NewLine + string.Format(Constants.RESTRICT_DELETE_IN_STAGING_RULE, prefix, kbObjectQualifiedName);

                // Pack is called only when the object qualified for staging rules.
                rulesPart.Pack();
            }
        }

        /// <summary>
        /// Generate the variables in the part.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables,
            out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            // Only the WebPanel variable generator is called here, whatever the object kind. The
            // updated lastVariables list comes back through ref and is returned.
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

            return lastVariables;
        }

        /// <summary>
        /// Generate the WebForm based on the data in the structure part and form.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            // Two factories are taken from separate UIControlPart instances. Only uiFactory is
            // used to modify the structure part below.
            part.uiFactory = new UIControlPart(part).Factory;
            part.filtersUIFactory = new UIControlPart(part).Factory;

            // The target language UI properties are saved to a string before
            // ModifyStructurePartForDesigner and restored from it afterwards. Web form generation
            // therefore runs with the original UI properties.
            string language = part.KBObject.Model.Environment.TargetLanguage.SaveUIProperties();
            part.KBObject.ModifyStructurePartForDesigner(part.uiFactory);
            part.KBObject.Model.Environment.TargetLanguage.RestoreUIProperties(language);

            Generator.Generator.GenerateWebForm(part);
        }
    }
}
