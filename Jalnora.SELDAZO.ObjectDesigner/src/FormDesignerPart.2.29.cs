/*
 * Turns a designer part's node tree into generated knowledge-base content: objects, variables,
 * event code and rules. Most helpers take the part as Object and cast it back to FormDesignerPart.
 * UpdateObject reads the variable names generated last time from the root node and sends them to a
 * web-panel or SD-panel handler, chosen by the owning object's type. It then passes the resulting
 * variable and event lists back to the part. The web-panel handler generates variables, then
 * events, then validates, and rolls back when validation fails. Removal and re-parenting walk
 * lists held on the part, then hand the part to a follow-up call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;

using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", @"Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description="Designer")]
    [Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static KBObject CreateOrUpdateNewObject(Object part, Object node, Object objectGenerator, Boolean setGuidToProperty)
		{
			Boolean isNew;
			// isNew picks which warning is logged below: CREATE_OBJECT when true, UPDATE_OBJECT
			// otherwise.
			KBObject newObject = Generator.Generator.CreateNewObject((FormDesignerPart)part, (ObjectGenerator)objectGenerator, out isNew);
			// When requested, the node stores the object's Guid as a string under the property
			// name that the generator supplies.
			if (setGuidToProperty)
			{
				((DesignerNode)node).SetPropertyValue(((ObjectGenerator)objectGenerator).GuidPropertyName, newObject.Guid.ToString());
			}
			CommonServices.Output.AddLine(FormDesignerRes.GENERATED_OBJECT);
			if (isNew)
			{
				CommonServices.Output.AddWarningLine(String.Format(FormDesignerRes.CREATE_OBJECT, newObject.Key, ((ObjectGenerator)objectGenerator).LocationKey));
			}
			else
			{
				CommonServices.Output.AddWarningLine(String.Format(FormDesignerRes.UPDATE_OBJECT, newObject.Key, ((ObjectGenerator)objectGenerator).LocationKey));
			}
			return newObject;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObjects(Object part)
		{
			// A null list means nothing is queued, and the follow-up call after the loop is
			// skipped as well.
			if (((FormDesignerPart)part).ObjectsToRemove != null)
			{
				foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
				{
					RemoveGeneratedObject(part, objectToRemove);
				}
				RemoveGenerationObjectsFromFormDesignerPart(part);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateParentOfGeneratedObjects(Object part)
		{
			if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
			{
				foreach (KBObject kBObject in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
				{
					// Each queued object is placed under this part's KBObject and its name is
					// invalidated, so the name is worked out again under the new parent.
					kBObject.SetParent(((FormDesignerPart)part).KBObject);
					kBObject.InvalidateName();
				}
				UpdateParentOfGeneratedObjectsFormDesignerPart(part);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObject(Object part, Object objectToRemove)
		{
			// Only GxException is caught: the failure is logged and the object is dropped from the
			// part's list. Any other exception reaches the caller.
			try
			{
				RemoveObject(objectToRemove);
				CommonServices.Output.AddLine(String.Format(FormDesignerRes.DELETE_OBJECT, ((KBObject)objectToRemove).Key, ((KBObject)objectToRemove).Guid.ToString()));
			}
			catch (Jalnora.Common.Diagnostics.GxException)
			{
				CommonServices.Output.AddLine(String.Format(FormDesignerRes.DELETE_OBJECT_FAILED, ((KBObject)objectToRemove).Guid.ToString()));
				RemoveGeneratedObjectFromList(part, objectToRemove);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateObject(Object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			// Out parameters must be assigned before the method returns. They stay null when the
			// object is neither a WebPanel nor an SDPanel.
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			List<string> lastVariables = ((BaseDesignerRootNode)(((FormDesignerPart)part).RootElement)).LastGeneratedVariables();
			// For any other object type, lastEvents stays null and is passed on as null.
			List<String> lastEvents = null;
			if (((FormDesignerPart)part).KBObject is WebPanel)
				OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			else if (((FormDesignerPart)part).KBObject is SDPanel)
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);		
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveWebPanel(Object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<String> lastEvents)
		{			
			// Variables are generated first because the deleted and unchanged variable sets feed
			// GenerateEvents below.
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			UpdateAfterGenerationVariablesWebPanel(part);
			UpdateDuringGeneration(part);
			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			OutputMessages om = new OutputMessages();
			// If validation fails, the generation is rolled back before the exception carrying the
			// collected messages is thrown, so the caller never receives half-generated output.
			if (!((FormDesignerPart)part).KBObject.Validate(om))
			{
				RollbackGeneration(part);
				throw new ValidationException(String.Format(DesignerResources.GENERATION_ERRORS, ((FormDesignerPart)part).KBObject.Name), om);
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastEvents = part.RootElement.LastGeneratedEvents();

			BaseCollection<CodeFragment> allMethods;
			// lastEvents is passed by reference and may be rewritten by the generator. allMethods
			// receives every fragment that is written to the Events part below.
			Generator.Generator.GenerateEvents(part, ((SourcePart)(part.KBObject.Parts.Get<EventsPart>())).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out allMethods);

			// dm is an optional customization callback. Only MethodCode fragments whose attribute
			// marks them as UserMethod are passed to it, and the source left in args replaces that
			// method's source.
			if (part.dm != null)
			{
				foreach (CodeFragment frag in allMethods)
				{
					if (frag is MethodCode)
					{
						MethodCode method = (MethodCode)frag;
						if ((method.MethodDefAttribute != null) && (method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserMethod))
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
							part.dm(part, args);
							method.Source = args.Str_Source;
						}
					}
				}
			}
			// The whole Events source is rebuilt from every fragment, each followed by a line
			// break, replacing the previous text. OnInvalidate then marks the part as changed.
			StringBuilder builder = new StringBuilder();
			foreach (CodeFragment fragment in allMethods)
			{
				builder.AppendLine(fragment.ToString());
			}
			EventsPart eventPart = part.KBObject.Parts.Get<EventsPart>();
			eventPart.Source = builder.ToString();
			eventPart.OnInvalidate();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			String lastRules = formDesignerPart.LastGeneratedRules;
			RulesPart rules = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			String rulesSource = rules.Source;
			String generatedRules = formDesignerPart.RootElement.LastGeneratedRules();

			// There are three cases. With no rules recorded from a previous run, generated rules
			// are added only when ShouldGenerateRules agrees. With recorded rules and agreement,
			// tokens are replaced only if the generated section found in the source still equals
			// the recorded rules, so a section the user has edited is left alone. Otherwise the
			// recorded section is updated.
			if (lastRules == null)
			{
				if (ShouldGenerateRules(generatedRules, rulesSource))
				{
					rules.InsertGeneratedRule(AddGeneratedRules(generatedRules, rulesSource));
					// StopGeneration(true) follows each insertion.
					rules.StopGeneration(true);
				}
			}
			else if (ShouldGenerateRules(generatedRules, rulesSource))
			{
				if (GetGeneratedRules(generatedRules, rulesSource) == lastRules)
				{
					rules.InsertGeneratedRule(ReplaceTokens(generatedRules, rulesSource, lastRules));
					rules.StopGeneration(true);
				}
			}
			else
			{
				rules.InsertGeneratedRule(UpdateGeneratedRules(generatedRules, rulesSource, lastRules));
				rules.StopGeneration(true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			// The callee takes the unchanged variables before the deleted ones, while this
			// wrapper's out parameters list deleted before unchanged.
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateWebForm(FormDesignerPart part)
		{
			// Transactions are generated first, then navigation variables are set, and only then
			// does the main generation run.
			GenerateTransactions(part);
			SetNavigationTransactionVariables(part);
			Generator.Generator.Generate(part);
		}
	}
}
