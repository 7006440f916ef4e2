/*
 * Keeps the objects, events, variables and rules that a form designer produces in step with the
 * designer's state when the part is saved. For each generator, UpdateGeneratedObject reads the
 * GUID stored on the designer node under the generator's Id. It uses that GUID to choose between
 * creating an object, updating or renaming the one the GUID points at, or scheduling that object
 * for removal once generation is switched off. Objects queued for removal or for re-parenting are
 * processed by RemoveGeneratedObjects and UpdateParentOfGeneratedObjects, each of which calls the
 * part's matching queue helper after its loop. UpdateObject picks the web panel or SD panel save
 * path. On the web panel path, variables are generated before events because event generation
 * takes the deleted and unchanged variable lists that step yields.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Udm.Framework;

using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor(
         "FormDesigner",
         "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder",
         Description = "Designer")]
    [System.Runtime.InteropServices.GuidAttribute("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Handles one generator for one node. If generation is on, the object is created or found,
        /// then updated, saved and appended to generatedObjects. If generation is off, any object
        /// from an earlier save is queued for removal. For example, when a node holds a GUID whose
        /// object is gone from the model, a new object is created and given that same GUID, so the
        /// node property stays valid and is not rewritten.
        /// </summary>
        static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
        {
            if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
            {
                KBObject genObj = null;

                // No GUID stored yet: create the object and write its GUID into the node property
                // the generator names, so later saves take the else branch.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
                {
                    genObj = CreateOrUpdateNewObject(part, node, objectGenerator, true);
                }
                else
                {
                    genObj = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    // The stored GUID matches nothing in the model, so the object is recreated
                    // with setGuidToProperty false and then forced onto the old GUID.
                    if (genObj == null)
                    {
                        genObj = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                        ((Entity)genObj).Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
                    }
                    // The generator's current name wins; the renaming message gets the type, the
                    // new name, then the old name.
                    if (((Entity)genObj).Name != ((IObjectGenerator)objectGenerator).GetObjectName())
                    {
                        CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, genObj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), ((Entity)genObj).Name));
                        ((Entity)genObj).Name = ((IObjectGenerator)objectGenerator).GetObjectName();
                    }
                    else
                    {
                        CommonServices.Output.AddLine("");
                        CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, genObj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
                    }

                    // The parent is set only here, for objects reached through a stored GUID
                    // (including a recreated one); the first-creation branch skips this call.
                    Generator.Generator.SetParentObject(part, genObj);
                }

                // Every generated object, new or existing, is refreshed from the generator and
                // saved before the caller sees it in generatedObjects.
                Generator.Generator.UpdateKBObject(genObj, objectGenerator);
                ((Entity)genObj).Save();

                generatedObjects.Add(genObj);
            }
            else
            {
                // Generation is off but an earlier save stored a GUID. The object is queued for
                // removal only if it still exists, and the node's GUID is cleared either way. If
                // generation is turned back on, the next save then takes the creation branch.
                if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
                {
                    KBObject genObj = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
                    if (genObj != null)
                        ((FormDesignerPart)part).AddObjectToRemove(genObj);
                    ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
                }
            }
        }

        /// <summary>
        /// Generator.CreateNewObject reports through isNew whether the object was created, and the
        /// logged message follows that flag rather than setGuidToProperty. The GUID is written as a
        /// string into the node property only when setGuidToProperty is true.
        /// </summary>
        static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
        {
            bool isNew;
            KBObject genObj = Generator.Generator.CreateNewObject(part, objectGenerator, out isNew);
            if (setGuidToProperty)
            {
                ((BaseDesignerNode)node).SetProperty(((IObjectGenerator)objectGenerator).Property, ((KBObject)genObj).Guid.ToString());
            }

            CommonServices.Output.AddLine("");
            if (isNew)
            {
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectCreated, ((KBObject)genObj).TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }
            else
            {
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, ((KBObject)genObj).TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
            }

            return genObj;
        }

        static void RemoveGeneratedObjects(object part)
        {
            // A null queue means nothing was scheduled. Otherwise each object is handled, and the
            // scheduled-delete helper is called once after the loop.
            if (((FormDesignerPart)part).ObjectsToRemove != null)
            {
                foreach (KBObject obj in ((FormDesignerPart)part).ObjectsToRemove)
                {
                    RemoveGeneratedObject(part, obj);
                }

                RemoveObjectsListFromScheduledDelete(part);
            }
        }

        static void UpdateParentOfGeneratedObjects(object part)
        {
            // Each queued object gets the part's owning KBObject as parent and is saved on its own
            // before the queue helper runs.
            if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
            {
                foreach (KBObject obj in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
                {
                    obj.SetParentKBObjectRelation(((KBObjectPart)part).KBObject);
                    obj.Save();
                }

                RemoveObjectsFromScheduledForUpdateAfterSave(part);
            }
        }

        static void RemoveGeneratedObject(object part, object objectToRemove)
        {
            try
            {
                // The removing message is logged only if CheckCodeToRemovingObject returns
                // normally. A GxException is logged as not found and drops just this object from
                // the scheduled deletes, so the loop in RemoveGeneratedObjects goes on.
                CheckCodeToRemovingObject(objectToRemove);
                CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRemoving, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).Guid.ToString()));
            }
            catch (GxException)
            {
                CommonServices.Output.AddLine(string.Format(Messages.DesignerObjectToRemoveNotFound, ((KBObject)objectToRemove).Guid.ToString()));
                RemoveObjectListFromScheduledDelete(part, objectToRemove);
            }
        }

        static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode>newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
        {
            List<string> lastVariables;
            List<string> lastEvents;

            // Every output starts as null because only WebPanel and SDPanel are handled. For any
            // other object type the outputs and lastEvents stay null, and lastVariables is passed
            // on unchanged.
            newVariables = null;
            sameVariables = null;
            deleteVariables = null;
            newMethods = null;
            deleteMethods = null;
            sameMethods = null;
            // The previous generation's variable names are passed by ref so the chosen save path
            // can replace them before they are recorded below.
            lastVariables = ((BaseDesignerRootNode)((object)((FormDesignerPart)part).RootElement)).LastGeneratedVariables();
            lastEvents = null;

            if (GetKBObject(part) is WebPanel)
            {
                OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            else if (GetKBObject(part) is SDPanel)
            {
                OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }

            ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
        }

        static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables,
            out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods,
            out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // Variables come first: their delete and same lists are inputs to GenerateEvents
            // below.
            lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

            CheckScreensTest((FormDesignerPart)part);
            CheckGridWithResponsiveSizeProperties((FormDesignerPart)part);

            GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

            OutputMessages msgs = new OutputMessages();

            // The layout check fills msgs. When it fails, CheckTwoStarsPatternCompatibility runs
            // and a ValidationException carrying msgs ends the save. By then the variables and the
            // events part source have already been regenerated.
            if (!CheckIfObjectHasExplicitLayoutUsingMobileStyle(GetKBObject(part), msgs))
            {
                CheckTwoStarsPatternCompatibility((FormDesignerPart)part);
                throw new ValidationException(String.Format(Messages.WebOA_InvalidLayout, GetKBObject(part).Name), msgs);
            }
        }

        public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            // Events
            lastEvents = part.RootElement.LastGeneratedEvents();

            BaseCollection<CodeFragment> codeFragments;
            // The current events source is combined with the variable lists and the part's same
            // and deleted control lists to give code fragments; lastEvents is updated by ref.
            Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls,
                out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);
            // When the dm callback is set, it may rewrite internal methods. Each MethodCode whose
            // attribute has Internal visibility is passed with its name, source, node and
            // attribute, and its Source is replaced by args.Str_Source. Fragments with no
            // attribute or another visibility are left as they are.
            if (part.dm != null)
            {
                foreach (CodeFragment code in codeFragments)
                {
                    if (code is MethodCode)
                    {
                        MethodCode methodCode = (MethodCode)code;
                        if (methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Internal)
                        {
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
                            part.dm(part, args);
                            methodCode.Source = args.Str_Source;
                        }
                    }

                }
            }

            // This join runs after the customization loop. Every fragment's ToString goes on its
            // own line, the result replaces the whole events source, and OnInvalidate is called
            // afterward.
            var methods = new System.Text.StringBuilder();
            foreach (CodeFragment code in codeFragments)
                methods.AppendLine(code.ToString());

            var eventsPart = part.KBObject.Parts.Get<EventsPart>();
            eventsPart.Source = methods.ToString();
            eventsPart.OnInvalidate();
        }

        /// <summary>
        /// The object's name and type are read from the root node's molID properties. With no
        /// designer rules, the rules source is set from RulesToFormSource only if explicit rules
        /// exist. With designer rules and explicit rules, it is set from RulesToFormSource only if
        /// the two are equal and is otherwise left alone. With designer rules and no explicit
        /// rules, it becomes CombineRules.
        /// </summary>
        public static void GenerateRules(FormDesignerPart formDesignerPart)
        {
            string designerRules;
            RulesPart rulesPart;
            string objectType;
            string objectName;

            designerRules = ((BaseDesignerRootNode)((object)(formDesignerPart.RootElement))).LastGeneratedRules();
            rulesPart = GetKBObject(formDesignerPart).Parts.Get<RulesPart>();
            objectName = ((BaseDesignerRootNode)((object)(formDesignerPart.RootElement))).GetPropertyString("molID.name");
            objectType = ((BaseDesignerRootNode)((object)(formDesignerPart.RootElement))).GetPropertyString("molID.typeName");

            if (designerRules == null)
            {
                if (HasExplicitRules(objectType, objectName))
                {
                    rulesPart.Source = RulesToFormSource(objectType, objectName);
                    rulesPart.OnInvalidate();
                }
            }
            else if (HasExplicitRules(objectType, objectName))
            {
                if (RulesAreEqual(objectType, objectName, designerRules))
                {
                    rulesPart.Source = RulesToFormSource(objectType, objectName);
                    rulesPart.OnInvalidate();
                }
            }
            else
            {
                rulesPart.Source = CombineRules(objectType, objectName, designerRules);
                rulesPart.OnInvalidate();
            }
        }

        /// <summary>
        /// Generator takes the lists in new, same, delete order while this method's outputs run
        /// new, delete, same; they are matched by name. The lastVariables updated through ref is
        /// returned.
        /// </summary>
        public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
        {
            Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            return lastVariables;
        }

        /// <summary>
        /// Runs Update, then GenerateRules, then GenerateObjects on the same part; GenerateRules
        /// reads the root node's last generated rules only after Update has run.
        /// </summary>
        public static void GenerateWebForm(FormDesignerPart part)
        {
            ((FormDesignerPart)part).Update();
            GenerateRules(part);
            GenerateObjects((FormDesignerPart)part);
        }
    }
}
