/*
 * Pushes designer content into the owning knowledge base object and manages the objects the
 * designer generates. UpdateObject picks a save path by object type; the web panel path runs
 * variables, rules, web form and events in that order, then checks that the object compiles. The
 * variable differences from the first step are passed into event generation. Separate helpers
 * create or update a generated object, delete the queued objects and re-queue any that fail, and
 * reparent queued objects to the part's object after it is saved.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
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
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description="Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IOptionalPart, ISource, IXPathNavigable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			bool alreadyExists;
			// alreadyExists decides below whether the object is reported as updated or as newly
			// created.
			KBObject kBObject = Generator.Generator.CreateNewObject(part, objectGenerator, out alreadyExists);
			// Records the generated object's Guid as a string in the node property whose name the
			// generator supplies in FullNameProperty.
			if (setGuidToProperty)
			{
				((DesignerNode)node).SetPropertyNoThrow(((IActionGenerator)objectGenerator).FullNameProperty, kBObject.Guid.ToString());
			}
			CommonServices.Output.AddLine(Messages.DesignerGeneratingObject);
			// Both outcomes are written as warning lines, so the user sees every generated object.
			if (alreadyExists)
			{
				CommonServices.Output.AddWarningLine(string.Format(Messages.DesignerUpdatedObject, kBObject.Name, ((IActionGenerator)objectGenerator).Name));
			}
			else
			{
				CommonServices.Output.AddWarningLine(string.Format(Messages.DesignerCreatedObject, kBObject.Name, ((IActionGenerator)objectGenerator).Name));
			}
			return kBObject;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObjects(object part)
		{
			// With no queued list nothing happens; otherwise every queued object gets a delete
			// attempt, and the queue is cleared afterwards.
			if (((FormDesignerPart)part).ObjectsToRemove != null)
			{
				foreach (KBObject current in ((FormDesignerPart)part).ObjectsToRemove)
				{
					FormDesignerPart.RemoveGeneratedObject(part, current);
				}
				((FormDesignerPart)part).EmptyObjectsToRemove();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateParentOfGeneratedObjects(object part)
		{
			// Each queued object takes this part's KBObject as its Parent and is saved on its own,
			// then the queue is emptied.
			if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
			{
				foreach (KBObject kBObject in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
				{
					kBObject.Parent = ((FormDesignerPart)part).KBObject;
					kBObject.Save();
				}
				((FormDesignerPart)part).EmptyObjectsToUpdateAfterSave();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			KBObject kBObject = (KBObject)objectToRemove;
			try
			{
				// A GxException from Delete is caught: the object is reported as not removed and
				// queued for removal again instead of stopping the loop.
				kBObject.Delete();
				CommonServices.Output.AddLine(string.Format(Messages.DesignerRemovingObject, kBObject.Name, kBObject.Key.ToString()));
			}
			catch (GxException)
			{
				CommonServices.Output.AddLine(string.Format(Messages.DesignerNotRemovingObject, kBObject.Key.ToString()));
				((FormDesignerPart)part).AddObjectToRemove(kBObject);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			// All outputs start as null, so an object that is neither a WebPanel nor an SDPanel
			// returns six null collections.
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			List<string> lastGeneratedVariables = ((FormDesignerPart)part).RootElement.LastGeneratedVariables();
			// Stays null unless a save path fills it, yet the generated-items record is updated in
			// every case.
			List<string> lastGeneratedEvents = null;
			KBObject kBObject = ((FormDesignerPart)part).KBObject;
			if (kBObject is WebPanel)
			{
				FormDesignerPart.OnSaveWebPanel(part, ref lastGeneratedVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastGeneratedEvents);
			}
			else if (kBObject is SDPanel)
			{
				FormDesignerPart.OnSaveSDPanel(part, ref lastGeneratedVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastGeneratedEvents);
			}
			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastGeneratedVariables, lastGeneratedEvents);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Variables come first because the delete and same sets they produce are needed by
			// GenerateEvents below.
			lastVariables = FormDesignerPart.GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			FormDesignerPart.GenerateRules((FormDesignerPart)part);
			FormDesignerPart.GenerateWebForm((FormDesignerPart)part);
			FormDesignerPart.GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			OutputMessages outputMessages = new OutputMessages();
			KBObject kBObject = ((FormDesignerPart)part).KBObject;
			// On success the method returns; on failure the dynamic component checks run and a
			// ValidationException carries the collected messages. The rules, form and events have
			// already been rewritten by then.
			if (FormDesignerPart.canCompile(kBObject, outputMessages))
			{
				return;
			}
			Generator.WebPanelGenerator.DynamicComponentsValidations(part);
			throw new ValidationException(string.Format(Messages.ErrorReadingOrCompilingRules, kBObject.Name), outputMessages);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			BaseCollection<CodeFragment> baseCollection;
			StringBuilder stringBuilder;
			// Starts from the root's record of generated events; the generator updates it by ref
			// and the caller stores it.
			lastEvents = part.RootElement.LastGeneratedEvents();
			Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out baseCollection);
			// If the dm delegate is set, each method fragment with User visibility is passed to
			// it, and the Str_Source it leaves in the arguments replaces that method's source.
			if (part.dm != null)
			{
				foreach (CodeFragment current in baseCollection)
				{
					if (current is MethodCode && ((MethodCode)current).MethodDefAttribute != null && ((MethodCode)current).MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
					{
						UserMethodCustomizationArgs userMethodCustomizationArgs = new UserMethodCustomizationArgs(((MethodCode)current).Name, ((MethodCode)current).Source, ((MethodCode)current).Node, ((MethodCode)current).MethodDefAttribute);
						part.dm(part, userMethodCustomizationArgs);
						((MethodCode)current).Source = userMethodCustomizationArgs.Str_Source;
					}
				}
			}
			// Every fragment is written on its own line, and the result replaces the whole Events
			// source; OnInvalidate then marks the part as changed.
			stringBuilder = new StringBuilder();
			foreach (CodeFragment current in baseCollection)
			{
				stringBuilder.AppendLine(current.ToString());
			}
			EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
			eventsPart.Source = stringBuilder.ToString();
			eventsPart.OnInvalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			// Three cases follow, and each rewrite is followed by Reset(true). With no earlier
			// generated rules, designer rules are inserted only when CompareRules returns false.
			// With a record and CompareRules false, rules are inserted only if the generated
			// portion of the current rules still equals the record; otherwise the rules part stays
			// as it is. With a record and CompareRules true, the three sources are merged.
			string lastGeneratedRules = ((BaseDesignerRootNode)formDesignerPart.RootElement).LastGeneratedRules;
			RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			string currentRules = rulesPart.Source;
			string designerRules = formDesignerPart.RootElement.Rules;
			if (lastGeneratedRules == null)
			{
				if (!Parser.CompareRules(designerRules, currentRules))
				{
					Helper.InsertRules(rulesPart, Parser.GetRulesFW(designerRules, currentRules));
					rulesPart.Reset(true);
				}
			}
			else if (!Parser.CompareRules(designerRules, currentRules))
			{
				// For example, if the record holds rule A but the generated portion now reads A
				// plus a user edit, the strings differ and the rules part is left unchanged.
				if (Parser.GetGeneratedRules(designerRules, currentRules) == lastGeneratedRules)
				{
					Helper.InsertRules(rulesPart, Parser.GetRulesFW(designerRules, currentRules, lastGeneratedRules));
					rulesPart.Reset(true);
				}
			}
			else
			{
				Helper.InsertRules(rulesPart, Parser.MergeRules(designerRules, currentRules, lastGeneratedRules));
				rulesPart.Reset(true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			// lastVariables is updated by ref in the web panel variable generator and the updated
			// list is returned; the three outputs describe added, unchanged and removed variables.
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateWebForm(FormDesignerPart part)
		{
			// Introduction and termination are created before CustomizeForm runs on the form.
			Generator.WebPanelGenerator.CreateIntroduction(part);
			Generator.WebPanelGenerator.CreateTermination(part);
			Generator.WebPanelGenerator.CustomizeForm(part);
		}
	}
}
