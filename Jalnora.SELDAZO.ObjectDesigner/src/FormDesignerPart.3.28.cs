/*
 * Generates a panel object's variables, form, rules and events from the designer's node tree, and
 * manages the objects the designer creates or removes. UpdateObject reads the variable names
 * generated last time from the root node. It then hands off to the web-panel or SD-panel save
 * step, depending on the object's type, and records the resulting variables and events. For a web
 * panel, variables come first, then form adjustments, then rules, then events. The order matters
 * because events take the deleted and unchanged variables from the variable step. Objects that
 * fail to delete are queued, and UpdateParentOfGeneratedObjects later reparents them to this
 * part's object and saves them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Generator.CreateNewObject reports through created whether the object is new or an
		/// existing one was updated. When setGuidToProperty is set, the object's Guid is written
		/// into the node property named by the generator's NodeName. The output gets a header line
		/// and then a created or updated message.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			bool created;
			KBObject newObject = Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.CreateNewObject(part, objectGenerator, out created);
			if (setGuidToProperty)
				SetPropertyNodeValue(node, ((BaseGenerator) objectGenerator).NodeName, newObject.Guid.ToString());
			CommonServices.Output.AddLine(Resources.GeneratedObjectHeader);
			if (created)
				CommonServices.Output.AddLine(string.Format(Resources.GeneratedObjectCreated, newObject.Name, ((BaseGenerator) objectGenerator).KBObjectSpecific));
			else
				CommonServices.Output.AddLine(string.Format(Resources.GeneratedObjectUpdated, newObject.Name, ((BaseGenerator) objectGenerator).KBObjectSpecific));
			return newObject;
		}
		/// <summary>
		/// Deletes each queued object through RemoveGeneratedObject, then clears the queue so the
		/// same objects are not processed on a later call. A null queue does nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObjects(object part)
		{
			if (((FormDesignerPart) part).ObjectsToRemove != null)
			{
				using (IEnumerator<KBObject> enumerator = ((FormDesignerPart) part).ObjectsToRemove.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KBObject objectToRemove = enumerator.Current;
						RemoveGeneratedObject(part, objectToRemove);
					}
				}
				((FormDesignerPart) part).ObjectsToRemove.Clear();
			}
		}
		/// <summary>
		/// Each queued object gets this part's KBObject as its parent and is saved individually.
		/// The queue is then cleared, and a null queue does nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateParentOfGeneratedObjects(object part)
		{
			if (((FormDesignerPart) part).ObjectsToUpdateAfterSave != null)
			{
				using (IEnumerator<KBObject> enumerator = ((FormDesignerPart) part).ObjectsToUpdateAfterSave.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KBObject objectToUpdate = enumerator.Current;
						objectToUpdate.Parent = ((FormDesignerPart) part).KBObject;
						objectToUpdate.Save();
					}
				}
				((FormDesignerPart) part).ObjectsToUpdateAfterSave.Clear();
			}
		}
		/// <summary>
		/// A GxException from Delete is caught rather than propagated. The object is reported as
		/// not removed and queued for the after-save update, so it is reparented instead of
		/// deleted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			KBObject kbObject = (KBObject) objectToRemove;
			try
			{
				kbObject.Delete();
				CommonServices.Output.AddLine(string.Format(Resources.DeletedObject, kbObject.Name, kbObject.Guid.ToString()));
			}
			catch (GxException)
			{
				CommonServices.Output.AddLine(string.Format(Resources.GeneratedObjectNotRemoved, kbObject.Guid.ToString()));
				((FormDesignerPart) part).AddObjectToUpdateAfterSave(kbObject);
			}
		}
		/// <summary>
		/// All out collections start as null, so they are still assigned when the object is neither
		/// a WebPanel nor an SDPanel. In that case lastEvents also stays null when passed to
		/// UpdateInformationOfGeneratedItems.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateObject(object part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			BaseDesignerRootNode rootElement = ((FormDesignerPart) part).RootElement;
			List<string> lastVariables = rootElement.LastGeneratedVariables();
			List<string> lastEvents = null;
			// The type test picks the save path; lastVariables is passed by ref so the chosen path
			// can replace the list that is finally recorded.
			if (((FormDesignerPart) part).KBObject is WebPanel)
				OnSaveWebPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			else if (((FormDesignerPart) part).KBObject is SDPanel)
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			((FormDesignerPart) part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveWebPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastVariables = FormDesignerPart.GenerateVariables((FormDesignerPart) part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			FormDesignerPart.GenerateWebForm((FormDesignerPart) part);
			FormDesignerPart.GenerateRules((FormDesignerPart) part);
			// Events are generated after variables because they consume the deleteVariables and
			// sameVariables produced there.
			FormDesignerPart.GenerateEvents((FormDesignerPart) part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			OutputMessages transactionMessages = new OutputMessages();
			// Validation messages are collected in transactionMessages. On failure the part's
			// changes are rolled back before the ValidationException carrying those messages is
			// thrown.
			if (!((FormDesignerPart) part).KBObject.Validate(transactionMessages))
			{
				((FormDesignerPart) part).RollbackChanges();
				throw new ValidationException(string.Format(Resources.ErrorValidatingDesignerRules, ((FormDesignerPart) part).KBObject.Name), transactionMessages);
			}
		}
		/// <summary>
		/// The generator rebuilds the events from the current EventsPart source and returns them as
		/// code fragments. lastEvents starts from the root node's record and is updated by ref. The
		/// fragments are then written back as the new events source, and the part is invalidated.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			BaseDesignerRootNode rootElement = part.RootElement;
			lastEvents = rootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> codeFragments;
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part, ((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, Jalnora.Architecture.Common.Objects.KBObjectPart>) part.KBObject.Parts).Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);
			// The customization hook runs only when dm is set, and only for method fragments whose
			// MethodDefAttribute is present with public visibility. Each call may replace the
			// method's Source through args.Str_Source.
			if (part.dm != null)
			{
				foreach (CodeFragment codeFragment in codeFragments)
				{
					if (codeFragment is MethodCode)
					{
						MethodCode methodCode = (MethodCode) codeFragment;
						if (methodCode.MethodDefAttribute != null && methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Source, methodCode.Node, methodCode.MethodDefAttribute);
							part.dm.Invoke(part, args);
							methodCode.Source = args.Str_Source;
						}
					}
				}
			}
			// Fragments are joined one per line, so two fragments A and B become A, newline, B,
			// newline.
			StringBuilder stringBuilder = new StringBuilder();
			foreach (CodeFragment codeFragment in codeFragments)
				stringBuilder.AppendLine(codeFragment.ToString());
			EventsPart eventsPart = ((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, Jalnora.Architecture.Common.Objects.KBObjectPart>) part.KBObject.Parts).Get<EventsPart>();
			((SourcePart) eventsPart).Source = stringBuilder.ToString();
			((Jalnora.Architecture.Common.Objects.KBObjectPart) eventsPart).OnInvalidate();
		}

		/// <summary>
		/// Generated rules live in a code region named after the part's TypeDescriptor. The region
		/// is added, replaced or removed, and Dirty is set only when the rules source actually
		/// changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string newRules = Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateRules(formDesignerPart);
			RulesPart rules = ((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, Jalnora.Architecture.Common.Objects.KBObjectPart>) formDesignerPart.KBObject.Parts).Get<RulesPart>();
			string ruleText = rules.Source;
			string regionName = CodeRegion.GetName(formDesignerPart.TypeDescriptor);
			// For example, if the region already holds text equal to newRules, nothing is written
			// and Dirty stays unchanged. If newRules is null and the region exists, the region is
			// removed.
			if (newRules != null)
			{
				if (!CodeRegion.Contains(regionName, ruleText))
				{
					rules.Source = CodeRegion.Add(regionName, ruleText, newRules);
					rules.Dirty = true;
				}
				else if (CodeRegion.GetContent(regionName, ruleText) != newRules)
				{
					rules.Source = CodeRegion.Replace(regionName, ruleText, newRules);
					rules.Dirty = true;
				}
			}
			else if (CodeRegion.Contains(regionName, ruleText))
			{
				rules.Source = CodeRegion.Remove(regionName, ruleText);
				rules.Dirty = true;
			}
		}
		/// <summary>
		/// The generator updates lastVariables by ref, and the updated list is returned so that
		/// callers passing it by value still receive the new list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}
		/// <summary>
		/// Adjusts font size, then adds unknown control properties, then resets modified focus
		/// controls, all on the part itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateWebForm(FormDesignerPart part)
		{
			part.AdjustFontSize();
			part.AddUnknownControlProperties();
			part.ResetModifiedFocusControls();
		}
	}
}
