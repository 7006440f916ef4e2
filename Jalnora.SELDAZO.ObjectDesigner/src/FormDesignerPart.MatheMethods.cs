/*
 * Keeps the KB objects and parts produced by a form designer in step with the designer's node
 * state. Each generator Id is linked to its generated object through a GUID stored on the designer
 * node, and UpdateGeneratedObject uses that link to create, find, rename or queue removal of the
 * object. Queued removals are held on the part and later handled by RemoveGeneratedObjects.
 * UpdateObject chooses the save path from the designer object's type; the web panel path
 * regenerates variables, then form, then rules, then events, and the variable diff feeds event
 * generation. The last generated variables and events are finally written back through
 * UpdateInformationOfGeneratedItems.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CodeParsing;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Panels;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WWP;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.BL;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI.View;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Transactions;
using LanviRa.Utils;
using LanviRa.Resources;

using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	public partial class FormDesignerPart
	{
		/// <summary>
		/// When the generator wants an object, it is created (first run), found by its stored GUID,
		/// or recreated under that GUID, then updated, saved and added to generatedObjects. When
		/// the generator does not want one, any object linked by the stored GUID is queued for
		/// removal and the link is cleared, so a later run treats that generator as never
		/// generated.
		/// </summary>
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, 
			BaseCollection<KBObject> generatedObjects)
		{
			if (((IObjectGenerator) objectGenerator).ShouldGenerateObject())
			{
				KBObject kbObject = null;
				// No GUID stored yet means this is the first generation. The new object's GUID is
				// recorded on the node.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					kbObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else 
				{
					kbObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					// When the model has no object with the stored GUID, a new object is made
					// without rewriting the node. It is then given the stored GUID so the node's
					// link stays valid.
					if (kbObject == null)
					{
						kbObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						kbObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}

					// The generator's name wins: a differing name on the object is overwritten.
					// The message receives the type name, then the generator's name, then the
					// object's current name.
					if (kbObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, kbObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), kbObject.Name));
						kbObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						// The blank line separates each update message from the preceding output.
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, kbObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}

					// The parent is reset here only for an object that was already linked. The
					// first-generation branch skips this call.
					Generator.Generator.SetParentObject(part, kbObject);
				}

				// All three paths reach this update. The object is added to generatedObjects only
				// after Save returns.
				Generator.Generator.UpdateKBObject(kbObject, objectGenerator);
				kbObject.Save();
				generatedObjects.Add(kbObject);
			}
			else if (((BaseDesignerNode) node).GetGeneratedObjectGUIDFromId(((IObjectGenerator) objectGenerator).Id) != null)
			{
				KBObject objectToRemove = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
				if (objectToRemove != null)
				{
					((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
				}
				((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
			}
		}

		/// <summary>
		/// The created flag from CreateNewObject picks only the output message. With
		/// setGuidToProperty false, the node is left untouched and the caller assigns the GUID
		/// itself.
		/// </summary>
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			bool created;
			KBObject kbObjectGenerated = Generator.Generator.CreateNewObject(part,
				objectGenerator, out created);

			if (setGuidToProperty)
			{
				((BaseDesignerNode)node).SetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, kbObjectGenerated.Guid.ToString());
			}
			
			if (created)
			{
				CommonServices.Output.AddLine(string.Format(Messages.DesignerCreatingGeneratedObjects, kbObjectGenerated.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
			}
			else
			{
				CommonServices.Output.AddLine(string.Format(Messages.DesignerUpdatingGeneratedObjects, kbObjectGenerated.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
			}
			return kbObjectGenerated;
		}

      /// <summary>
      /// Each queued object passes through RemoveGeneratedObject, and the generation information is
      /// updated once after the loop. When ObjectsToRemove is null, that update is skipped too.
      /// </summary>
      private static void RemoveGeneratedObjects(object part)
		{
         if (((FormDesignerPart)part).ObjectsToRemove != null)
			{
				foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
				{
               RemoveGeneratedObject(part, objectToRemove);
				}
            UpdateGenerationActionInformation(part);
			}
		}

      /// <summary>
      /// Runs after the designer object is saved. Each object in ObjectsToUpdateAfterSave gets the
      /// designer object as parent and is persisted, and the generation information is saved once
      /// at the end. Nothing runs when the list is null.
      /// </summary>
      private static void UpdateParentOfGeneratedObjects(object part)
      {
         if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
         {
            foreach (KBObject kbObject in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
            {
               Generator.Generator.SetParentObject(kbObject, GetDesignerObjectToSave(part));
               PersistGeneratedObjectsAfterSave(kbObject);
            }
            SaveGenerationActionInformationAfterSave(part);
         }
      }

      /// <summary>
      /// Only a GxException from the dependency check switches to the forced refresh with its own
      /// message. Any other exception propagates to the caller.
      /// </summary>
      private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			try
			{
				Generator.Generator.CheckObjectDependencies((KBObject)objectToRemove);
				
				Output.AddLine(string.Format(Messages.KBObjectWillBeDeleted, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).Name.ToString()));	 
			}
			catch (GxException)
			{
				Output.AddLine(string.Format(Messages.ForcingRefreshInformationOfObjectWillBeDeleted, ((KBObject)objectToRemove).Name.ToString()));
				ForceUpdateInformation(part, (KBObject)objectToRemove);
			}
		}

		/// <summary>
		/// All outputs start null, so a designer object that is neither an SDPanel nor a WebPanel
		/// yields nulls. In that case lastEvents stays null and the unchanged lastVariables are
		/// still passed to UpdateInformationOfGeneratedItems.
		/// </summary>
		private static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables,
			out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
			out BaseCollection<ReplaceMethod> sameMethods)
		{
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;

			List<string> lastVariables = ((BaseDesignerRootNode)GetDesignerRootNode(part)).LastGeneratedVariables();
			
			List<string> lastEvents = null;
			
			if (GetDesignerObjectToSave(part) is SDPanel)
			{
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, 
					out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if (GetDesignerObjectToSave(part) is WebPanel)
			{
				OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables,
					out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}

			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		private static void OnSaveWebPanel(object part, bool preValidate,
			ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables,
			out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods,
			out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents)
		{
			OutputMessages messages;

			// Variables are generated first because deleteVariables and sameVariables are inputs
			// to event generation below.
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

			GenerateWebForm((FormDesignerPart)part);

			GenerateRules((FormDesignerPart)part);

			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			// Only checked when preValidate is true. By the time the ValidationException is
			// thrown, the form, rules and events have already been written to the part.
			if (preValidate && Generator.Generator.PotentialInconsistentVariables(GetDesignerObjectToSave(part), out messages))
			{
				throw new ValidationException(string.Format(Messages.PotentiallyInconsistencyWarning, GetDesignerObjectToSave(part).Name), messages);
			}
		}

		/// <summary>
		/// A thin wrapper that passes lastVariables by ref and returns it. The generator takes its
		/// outputs in the order new, same, delete, unlike this method's new, delete, same.
		/// </summary>
		public static global::System.Collections.Generic.List<string> GenerateVariables(FormDesignerPart part, global::System.Collections.Generic.List<string> lastVariables,
			out global::Jalnora.Common.Collections.BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> newVariables,
			out global::Jalnora.Common.Collections.BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> deleteVariables,
			out global::Jalnora.Common.Collections.BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> sameVariables)
		{
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, 
				ref lastVariables);
			
			return lastVariables;
		}

      public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
         out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
			out BaseCollection<ReplaceMethod> sameMethods, out global::System.Collections.Generic.List<string> lastEvents)
		{
			// Seeded from the root element, then updated by ref inside Generator.GenerateEvents.
			lastEvents = part.RootElement.LastGeneratedEvents();

			BaseCollection<CodeFragment> eventsDef;
			Generator.Generator.GenerateEvents(part,
				part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables,
				part._sameControls, part._deleteControls,
				out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out eventsDef);
			
			// When dp is set, each MethodCode with External visibility is passed with its name,
			// source, node and definition. The args.Str_Source it leaves behind replaces that
			// method's source before the events text is built.
			if (part.dp != null)
			{
				foreach (CodeFragment codeFragment in eventsDef)
				{
					if(codeFragment is MethodCode)
					{
						MethodCode methodCode = (MethodCode)codeFragment;
						if(methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.External) 
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
							part.dp(part, args);

							methodCode.Source = args.Str_Source;
						}
					}
				}
			}
			
			// The events source is rebuilt entirely from eventsDef, one fragment per line in
			// order, and replaces the existing source. OnInvalidate is called after the
			// assignment.
			StringBuilder sbEventSource = new StringBuilder();
			foreach (CodeFragment codeFragment in eventsDef)
			{
				sbEventSource.AppendLine(codeFragment.ToString());
			}
         EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
         eventsPart.Source = sbEventSource.ToString();
         eventsPart.OnInvalidate();
		}

		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string lastRules = formDesignerPart.RootElement.LastGeneratedRules();
			// With no rules generated last time, a non-empty rules part returns early so existing
			// rules are kept. Only an empty rules part goes on to get a generated rule.
			if (lastRules == null)
			{
				//If there was not any generated Rule last time, there is not
				//need to overwrite the Rule. This behavior assure it.
            RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
            string sdtName = rulesPart.FullyQualifiedName.ToString();
            string sdtGuid = rulesPart.KBObject.Guid.ToString();
				if (!RulesPart.RulesEmpty(sdtGuid, sdtName))
					return;
			}

			RulesPart genRulesPart = GetDesignerObjectToSave(formDesignerPart).Parts.Get<RulesPart>();
			string lastSDTgenName;
			string formName = FormUtils.GetFormFQN(formDesignerPart); 

			// When no form name is found, no rule is added, moved or deleted.
			if (formName != null)
			{
				string formGUID = FormUtils.GetFormGUID(formDesignerPart); 

				// Either no rules were generated before or the transaction is not external:
				// commit-on-exit is set and a rule is added for WorkSDTFQN. Otherwise the existing
				// generated rule is moved to the new name.
				if ((lastRules == null) || (!RulesPart.TransactionIsExternal(formGUID, formName, lastRules)))	
				{		
					genRulesPart.SetCommitOnExit(formDesignerPart);
					lastSDTgenName = genRulesPart.LastGeneratedName;

					// The old rule for this form is deleted only when the last generated name
					// equals the current WorkSDTFQN, right before a rule for that same name is
					// added.
					if (lastSDTgenName == formDesignerPart.RootElement.WorkSDTFQN)
						genRulesPart.DeleteGeneratedRuleContaining(formName, lastSDTgenName);

					genRulesPart.AddRuleGeneratedBy(formGUID, formName, formDesignerPart.RootElement.WorkSDTFQN);
				}
				else
				{
					lastSDTgenName = genRulesPart.LastGeneratedName;
					genRulesPart.MoveGeneratedRuleContaining(formName, lastSDTgenName, formDesignerPart.RootElement.WorkSDTFQN);
					genRulesPart.SetCommitOnExit(formDesignerPart);
				}
			}
		}

		/// <summary>
		/// Writes shared static fields, so the last generated name, printer and block lists belong
		/// to whichever part ran last. Work-with controls are generated only for an SDPanel.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			// Reads the last generated block names into web_lastGeneratedBlockNames. It also
			// splits the same text on ';' into web_lastGeneratedFormControls before the name and
			// printer are regenerated.
			CleanWebFormControls(part);
			
			web_lastGeneratedFormName = GeneratorFormUtils.GenerateName((FormDesignerPart)part);
			
			//Generate new Printer
			web_lastGeneratedPrinter = new WebPrinter();
			//Create Objects Layout
			part.RootElement.PrinterInformation.CreateObjectsLayoutBlock();
			if(part.kbObject is SDPanel)
				web_lastGeneratedPrinter.GenerateWorkWithControls((FormDesignerPart)part);
		}

		//Start Step 1 - Delete Controls
		private static void CleanWebFormControls(FormDesignerPart part)
		{	
			//clean Form Controls
			web_lastGeneratedBlockNames = part.RootElement.LastGeneratedBlocksNames();

			//we use unique structures for each Form Generated
			web_lastGeneratedFormControls = ((string)part.RootElement.LastGeneratedBlocksNames()).Split(';');
		}
	}
}
