/*
 * Keeps the objects that generators produce in step with the designer tree, and rebuilds a panel's
 * variables, events, rules and form from that tree. Each designer node stores one object GUID per
 * generator Id. UpdateGeneratedObject uses that GUID to create, re-create, rename, update or queue
 * the object for removal, and RemoveGeneratedObjects then detaches whatever was queued. On save,
 * UpdateObject sends web panels and SD panels to their own generation paths. Variables are
 * generated before events, because event generation consumes the deleted and unchanged variable
 * collections. The last generated variables and events are then written back through
 * UpdateInformationOfGeneratedItems.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
   [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
   [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
   public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
   {
      /// <summary>
      /// Syncs one generator's object for a node. If the generator still applies, the object is
      /// found by the GUID stored on the node, or created when the node has none or the lookup
      /// fails. It is then renamed if needed, updated from the generator, saved and added to
      /// generatedObjects. If the generator no longer applies, any object found by the stored GUID
      /// is queued for removal and the node's GUID entry is reset.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
      {
         if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
         {
            KBObject existingObject = null;
            // A node with no stored GUID for this generator gets a new object, and the new
            // object's GUID is written back to the node.
            if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
               existingObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
            else
            {
               existingObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
               // The stored GUID no longer resolves in the model. The object is rebuilt without
               // touching the node, then given the stored GUID, so the node's entry points at it
               // again.
               if (existingObject == null)
               {
                  existingObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
                  existingObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
               }

               // When the generator's name has changed since the last save, the existing object is
               // renamed rather than replaced, so its GUID and the node mapping survive.
               if (existingObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
               {
                  CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, existingObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), existingObject.Name));

                  existingObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
               }
               else
               {
                  CommonServices.Output.AddLine("");
                  CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, existingObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
               }

               // Only the branch that reuses a stored GUID re-parents the object here; newly
               // created objects are not passed to SetParentObject in this method.
               Generator.Generator.SetParentObject(part, existingObject);
            }

            Generator.Generator.UpdateKBObject(existingObject, objectGenerator);
            existingObject.Save();
            generatedObjects.Add(existingObject);
         }
         else
         {
            // When nothing is generated, the node's GUID entry is reset even if the object could
            // not be found, so a stale GUID is not looked up again.
            if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
            {
               KBObject oldObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));

               if (oldObject != null)
                  ((FormDesignerPart)part).AddObjectToRemove(oldObject);

               ((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
            }
         }
      }

      /// <summary>
      /// Creates the object through the generator and logs it. The creating message is used when
      /// CreateNewObject reports firstObject, and the updating message otherwise. When
      /// setGuidToProperty is false, the caller must assign the GUID itself, as
      /// UpdateGeneratedObject does for a lost object.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
      {
         bool firstObject;
         KBObject newObject = Generator.Generator.CreateNewObject(part, objectGenerator, out firstObject);

         if (setGuidToProperty)
            ((BaseDesignerNode)node).SetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, newObject.Guid.ToString());

         CommonServices.Output.AddLine("");

         if (firstObject)
            CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectCreating, newObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
         else
            CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, newObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));

         return newObject;
      }

      /// <summary>
      /// Detaches every object queued in ObjectsToRemove. A null collection is skipped.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      static void RemoveGeneratedObjects(object part)
      {
         IEnumerator<KBObject> iEnum;

         if (((FormDesignerPart)part).ObjectsToRemove != null)
         {
            iEnum = new List<KBObject>(((FormDesignerPart)part).ObjectsToRemove).GetEnumerator();

            while (iEnum.MoveNext())
            {
               KBObject objToRemove = iEnum.Current;
               // RemoveGeneratedObject can remove the current item from ObjectsToRemove when
               // detaching fails. This enumerator walks a copy of the collection, so such removal
               // does not affect the enumeration.
               RemoveGeneratedObject(part, objToRemove);
            }

            if (iEnum != null)
               iEnum.Dispose();
         }
      }

      /// <summary>
      /// Points each object in ObjectsToUpdateAfterSave at this part's KB object, then refreshes
      /// that object's events through UpdateEventsOfGeneratedObject.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      static void UpdateParentOfGeneratedObjects(object part)
      {
         IEnumerator<KBObject> iEnum;

         if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
         {
            // This walks the collection itself rather than a copy, unlike RemoveGeneratedObjects.
            iEnum = ((FormDesignerPart)part).ObjectsToUpdateAfterSave.GetEnumerator();

            while (iEnum.MoveNext())
            {
               KBObject objToUpdate = iEnum.Current;

               Generator.Generator.SetParentObject(objToUpdate, ((KBObjectPart)part).KBObject);

               Generator.Generator.UpdateEventsOfGeneratedObject(objToUpdate, "");
            }

            iEnum.Dispose();
         }
      }

      /// <summary>
      /// Clears the object's parent and logs the cancellation. If detaching throws GxException, the
      /// failure is logged and the object is taken out of ObjectsToRemove, so only objects that
      /// were detached stay in that collection.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      static void RemoveGeneratedObject(object part, object objectToRemove)
      {
         try
         {
            Generator.Generator.SetParentObject(objectToRemove, null);
            CommonServices.Output.AddLine(string.Format(Messages.CancelingDesignerCreatedObject, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).Guid.ToString()));
         }
         catch (GxException)
         {
            CommonServices.Output.AddLine(string.Format(Messages.CancelingDesignerCreatedObjectFailed, ((KBObject)objectToRemove).Guid.ToString()));
            ((FormDesignerPart)part).ObjectsToRemove.Remove((KBObject)objectToRemove);
         }
      }

      /// <summary>
      /// Regenerates variables and events for the part's object type. For a KB object that is
      /// neither a WebPanel nor an SDPanel, every out collection stays null.
      /// UpdateInformationOfGeneratedItems then still receives the root's unchanged last-variables
      /// list and a null events list.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables,
                                        out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
      {
         List<string> lastVariables;
         List<string> lastEvents;

         newVariables = null;
         sameVariables = null;
         deleteVariables = null;
         newMethods = null;
         deleteMethods = null;
         sameMethods = null;
         lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
         lastEvents = null;

         if (((FormDesignerPart)part).KBObject is WebPanel)
         {
            OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
         }
         else if (((FormDesignerPart)part).KBObject is SDPanel)
         {
            OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
         }

         ((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
      }

      /// <summary>
      /// Runs the web panel save steps in order: variables, the two clean calls, then events. When
      /// preValidate is set, it validates the panel afterwards.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables,
                                        out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
                                        out List<string> lastEvents)
      {
         OutputMessages validationMessages;

         lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
         CleanEventsPart(part);
         CleanVariablesPart(part);
         // deleteVariables and sameVariables come from GenerateVariables above. Events must
         // therefore be generated after variables.
         GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

         validationMessages = new OutputMessages();

         // Without preValidate, the messages collection is created but never filled or read.
         if (preValidate)
         {
            if (!ValidateWebPanel(((FormDesignerPart)part).KBObject, validationMessages))
            {
               // On a failed validation, the rules part is cleaned before the exception is thrown.
               // The exception message is the error text followed by the object name, and it
               // carries the collected messages.
               CleanRulesPart(part);
               throw new ValidationException(Messages.ValidationErrorDetected + ((FormDesignerPart)part).KBObject.Name, validationMessages);
            }
         }
      }

      /// <summary>
      /// Rebuilds the Events part source. The generator works from the current source, the variable
      /// and control diffs, and the last generated events, and it returns code fragments in output
      /// order. Their text is joined one fragment per line and assigned back to the Events part.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
                                        out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
      {
         lastEvents = part.RootElement.LastGeneratedEvents();

         BaseCollection<CodeFragment> order;
         // lastEvents is passed by ref, so the generator's updated list reaches the caller through
         // the out parameter.
         Generator.Generator.GenerateEvents(part, ((EventsPart)part.KBObject.Parts.Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls,
                                           out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out order);

         // The dp step runs before the source is rebuilt, so any replacement of a method's Source
         // ends up in the Events part.
         if (part.dp != null)
         {
            foreach (var item in order)
            {
               if (item is MethodCode)
               {
                  MethodCode method = ((MethodCode)item);

                  // Only MethodCode fragments whose MethodDefAttribute is present and Private are
                  // passed to dp. After the call, their Source is replaced with args.Str_Source.
                  if (method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Private)
                  {
                     UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
                     part.dp(part, args);
                     method.Source = args.Str_Source;
                  }
               }
            }
         }


         // AppendLine adds a line break after every fragment, including the last. For two
         // fragments A and B, the source is A, a newline, B and a newline.
         StringBuilder newSource = new StringBuilder();

         foreach (var currentElement in order)
         {
            newSource.AppendLine(currentElement.ToString());
         }

         EventsPart eventsPart = (EventsPart)part.KBObject.Parts.Get<EventsPart>();
         eventsPart.Source = newSource.ToString();
         eventsPart.OnInvalidate();
      }

      /// <summary>
      /// Writes the current layout into the Rules part between the current start text and
      /// FormDesigner.EndLayout. When a layout was generated before but the rules' start block no
      /// longer matches it, the rules are cleaned and the previous start is passed to ReplaceLayout
      /// as well.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public static void GenerateRules(FormDesignerPart formDesignerPart)
      {
         string layoutStart = ((BaseDesignerRootNode)formDesignerPart.RootElement).LastGeneratedLayout();
         RulesPart rules = (RulesPart)((FormDesignerPart)formDesignerPart).KBObject.Parts.Get<RulesPart>();


         string CURR_START = ActualLayout(formDesignerPart);
         string CURR_END = FormDesigner.EndLayout;

         if (layoutStart != null)
         {
            // The start block is read from the rules using the end marker, and it is compared with
            // the last generated layout.
            if (GetStartLayoutFromRules(rules, CURR_END) == layoutStart)
            {
               ReplaceLayout(rules, CURR_START, CURR_END);
            }
            else
            {
               CleanRulesPart(formDesignerPart);
               ReplaceLayout(rules, CURR_START, CURR_END, layoutStart);
            }
         }
         else
         {
            ReplaceLayout(rules, CURR_START, CURR_END);
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables,
          out BaseCollection<FormVariable> sameVariables)
      {
         // The generator's out parameters run new, same, delete, while this method's run new,
         // delete, same. They are matched by name, so keep them paired when editing.
         Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

         return lastVariables;
      }

      /// <summary>
      /// Generates controls, then layouts, then new attributes, in that order.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public static void GenerateWebForm(FormDesignerPart part)
      {
         Controls.GenerateControls(part);
         Layouts.GenerateLayouts(part);
         Generator.Generator.GenerateNewAttributes(part);
      }
   }
}
