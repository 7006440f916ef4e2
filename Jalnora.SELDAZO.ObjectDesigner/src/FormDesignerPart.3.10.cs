/*
 * Keeps the objects, rules, events, variables and form built by a form designer in step with its
 * node tree when the part is saved. Each generator's output object is linked to its designer node
 * by a GUID stored under the generator Id, and that link decides whether an object is created,
 * updated, recreated or queued for removal. Two lists on the part carry state between the steps:
 * ObjectsToRemove is drained by RemoveGeneratedObjects, and removals that fail move to
 * ObjectsToUpdateAfterSave, which UpdateParentOfGeneratedObjects drains. For web panels, variables
 * are generated first, because the deleted and unchanged variable sets they yield feed event
 * generation.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common.Interop;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        #region Private static methods

        [MethodImpl (MethodImplOptions.NoInlining)]
        private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			// This branch runs when the generator wants its object to exist; the else branch
			// handles a generator that no longer does.
			if (((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).ShouldGenerateObject())
			{
				KBObject obj;

				// No GUID recorded for this generator Id means a first generation, so the object
				// is created and its GUID is written onto the node.
				if (((BaseDesignerNode)(node)).GetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id) == null)
					obj = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, true);
				else
				{
					// A GUID is recorded, so the object is looked up in the model by that GUID.
					obj = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)(part)).Model, new Guid(((BaseDesignerNode)(node)).GetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id)));
					// The GUID is recorded but the object is gone from the model. It is recreated
					// without touching the node's GUID, and the new object then takes the recorded
					// GUID, so the node's link points at it again.
					if (obj == null)
					{
						obj = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, false);
						((Entity)(obj)).Guid = new Guid(((BaseDesignerNode)(node)).GetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id));
					}

					// This check also covers an object recreated just above, so a stale name is
					// replaced with the generator's current name.
					if (((Entity)(obj)).Name != ((IObjectGenerator)(objectGenerator)).GetObjectName())
					{
						((IOutputTarget)(CommonServices.Output)).AddLine(String.Format(Messages.DesignerGeneratedObjectRenaming, obj.TypeName, ((IObjectGenerator)(objectGenerator)).GetObjectName(), ((Entity)(obj)).Name));
						((Entity)(obj)).Name = ((IObjectGenerator)(objectGenerator)).GetObjectName();
					}
					else
					{
						((IOutputTarget)(CommonServices.Output)).AddLine("");
						((IOutputTarget)(CommonServices.Output)).AddLine(String.Format(Messages.DesignerGeneratedObjectUpdating, obj.TypeName, ((IObjectGenerator)(objectGenerator)).GetObjectName()));
					}
					// The parent is set here only for objects reached through a recorded GUID. An
					// object created on first generation skips this call.
					Generator.Generator.SetParentObject(part, obj);
				}

				// Both paths meet here: the object gets the generator's content, is saved and is
				// handed back to the caller through generatedObjects.
				Generator.Generator.UpdateKBObject(obj, objectGenerator);
				((Entity)(obj)).Save();
				generatedObjects.Add(obj);
			}
			else
				if (((BaseDesignerNode)(node)).GetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id) != null)
				{
					// The object is not removed now but queued on the part. The node's GUID is
					// reset even when the object can't be found, so a dangling link is cleared
					// either way.
					KBObject objectToRemove = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)(part)).Model, new Guid(((BaseDesignerNode)(node)).GetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id)));
					if (objectToRemove != null)
						((FormDesignerPart)(part)).AddObjectToRemove(objectToRemove);

					((BaseDesignerNode)(node)).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)(objectGenerator)).Id);
				}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			// autoName is set by CreateNewObject and picks which of the two creation messages is
			// written.
			bool autoName;
			// New generated object.
			KBObject obj = Generator.Generator.CreateNewObject(part, (IObjectGenerator) objectGenerator, out autoName);

			// Callers pass false when they assign a GUID already recorded on the node, so that
			// GUID is not overwritten with the new one.
			if (setGuidToProperty)
				((BaseDesignerNode) node).SetGeneratedObjectGUIDFromId(((IObjectGenerator) objectGenerator).Id, obj.Guid.ToString());

			((IOutputTarget) CommonServices.Output).AddLine("");
			if (autoName)
				((IOutputTarget) CommonServices.Output).AddLine(String.Format(Messages.DesignerGeneratedObjectCreating, obj.TypeName, ((IObjectGenerator) objectGenerator).GetObjectName()));
			else
				((IOutputTarget) CommonServices.Output).AddLine(String.Format(Messages.DesignerGeneratedObjectCreatingFromSameName, obj.TypeName, ((IObjectGenerator) objectGenerator).GetObjectName()));

			return obj;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObjects(object part)
		{
			// Remove the objects marked for removal.
			if (((FormDesignerPart) part).ObjectsToRemove != null)
			{
				// RemoveGeneratedObject only ever adds to ObjectsToUpdateAfterSave, never to this
				// list, so the list stays unchanged while it is being iterated. The Clear after
				// the loop empties it whether each removal succeeded or failed.
				foreach (KBObject o in ((FormDesignerPart) part).ObjectsToRemove)
				{
					FormDesignerPart.RemoveGeneratedObject(part, o);
				}
				((FormDesignerPart) part).ObjectsToRemove.Clear();
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private static void UpdateParentOfGeneratedObjects(object part)
		{
			// Set parents on pending objects.
			if (((FormDesignerPart) part).ObjectsToUpdateAfterSave != null)
			{
				// This list holds, among others, objects whose removal failed. Each is re-parented
				// to this part's KB object and gets its database name recalculated and saved.
				foreach (KBObject o in ((FormDesignerPart) part).ObjectsToUpdateAfterSave)
				{
					Generator.Generator.SetParentObject(o, ((KBObjectPart) part).KBObject);
					Generator.Generator.RecalculateAndSaveDatabaseName(o);
				}
				((FormDesignerPart) part).ObjectsToUpdateAfterSave.Clear();
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			// Only GxException is caught. Any other exception leaves RemoveGeneratedObjects before
			// its Clear, so the removal queue stays filled.
			try
			{
                new DesignerRemove(objectToRemove).Remove();
                ((IOutputTarget)CommonServices.Output).AddLine(String.Format(Messages.DesignerGeneratedObjectRemoveSucceed, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).Guid.ToString()));
			}
			catch (GxException)
			{
				((IOutputTarget)CommonServices.Output).AddLine(String.Format(Messages.DesignerGeneratedObjectRemoveFailed, ((KBObject)objectToRemove).Guid.ToString()));
				((FormDesignerPart)part).ObjectsToUpdateAfterSave.Add(((KBObject)objectToRemove));
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			// Every out value starts as null, so for a KB object that is neither a WebPanel nor an
			// SDPanel the caller gets nulls back.
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;

			// These are the variable names recorded by the last generation. The save handlers
			// update them through ref before they are stored back.
			List<string> lastVariables = ((BaseDesignerRootNode) ((FormDesignerPart) part).RootElement).LastGeneratedVariables();
			List<string> lastEvents = null;

			// Other object types skip generation, but UpdateInformationOfGeneratedItems still
			// runs, with the unchanged variable list and a null event list.
			if (((FormDesignerPart) part).KBObject is WebPanel)
				OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			else if (((FormDesignerPart) part).KBObject is SDPanel)
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			((FormDesignerPart) part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Variables come first because the deleted and unchanged variable sets they return are
			// passed to GenerateEvents below.
			lastVariables = GenerateVariables((FormDesignerPart) part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			GenerateWebForm((FormDesignerPart) part);
			GenerateRules((FormDesignerPart) part);
			GenerateEvents((FormDesignerPart) part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			OutputMessages output = new OutputMessages();
			// Validation runs only when preValidate is true. On failure, the generated changes are
			// undone before the exception carries the collected output messages.
			if (preValidate && !((FormDesignerPart) part).KBObject.Validate(output))
			{
				((FormDesignerPart) part).UndoGeneratedChanges();
				throw new ValidationException(String.Format(Messages.DesignerObjectValidationFailed, ((FormDesignerPart) part).KBObject.Name), output);
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			// Get the existing rules.
			string existingRules = (string) formDesignerPart.RootElement.LastGenerateFormRules();
			string newRules;
			RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			string currentRules = (string) rulesPart.Source;
			string currentControlsBinding = (string)formDesignerPart.BindingControlRules;
            // Example: binding "A;", current rules "B;", nothing stored. The first branch prepends
            // the binding, giving "A;B;", and "A;B;" is stored. On the next call the stored "A;B;"
            // differs from "A;", but "A;B;" already contains "A;", so nothing changes.
            if (existingRules == null || existingRules != currentControlsBinding)
            {
                // The rules has been modified. Add them to previous ones.
                if (!string.IsNullOrEmpty(currentControlsBinding) && currentRules.IndexOf(currentControlsBinding) < 0)
                {
                    // Insert them at beginning of the rules.
                    newRules = currentControlsBinding + currentRules;
                    // The binding is prepended only when it is non-empty and appears nowhere in
                    // the current rules; otherwise the rules part is left untouched.
                    rulesPart.Source = newRules;
                }
            }
            else
            {
                // Find the difference between the rules binding the controls and the current ones.
                if (currentRules.StartsWith(currentControlsBinding))
                {
                    // There are no changes on the new rules. Adds them to the existings ones.
                    newRules = currentControlsBinding + currentRules.Substring(currentControlsBinding.Length);
                    // The binding plus the rest of the text after it rebuilds exactly the current
                    // rules.
                    rulesPart.Source = newRules;
                }
                else
                {
                    // Something has been changed in the rules, serializes all the new rules from the designer.
                    newRules = currentControlsBinding + existingRules;
                    // Reached when the stored text equals the binding but the rules no longer
                    // begin with it. The rules are replaced by the binding followed by the stored
                    // text.
                    rulesPart.Source = newRules;
                }
            }

			// Save the newly generated rules.
			formDesignerPart.RootElement.LastGenerateFormRules((string) rulesPart.Source);
		}
		#endregion

		#region Events
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// The event names from the last generation are read from the root and updated by the
			// generator through ref.
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> newContents;

			// The generator works from the current events source plus the variable and control
			// change sets, and returns the new fragments in newContents.
			Generator.Generator.GenerateEvents(part, ((SourcePart) part.KBObject.Parts.Get<EventsPart>()).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out newContents);

			// Customization runs only when a handler is attached, and only for method fragments
			// whose definition is marked userGenerate.
			if (part.UserCustomization != null)
			{
				foreach (CodeFragment code in newContents)
				{
					// Customize.
					if (code is MethodCode)
					{
						MethodCode cMethod = (MethodCode) code;
						if (cMethod.MethodDefAttribute != null && cMethod.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.userGenerate)
						{
                            UserMethodCustomizationEventArgs args = new UserMethodCustomizationEventArgs(cMethod.Name, cMethod.Source, cMethod.Node, cMethod.MethodDefAttribute);
							// The handler may rewrite Str_Source, and that text replaces the
							// method's source before the body is rebuilt.
							part.UserCustomization(part, args);
							cMethod.Source = args.Str_Source;
						}
					}
				}
			}

			StringBuilder newBody = new StringBuilder();

			foreach (CodeFragment code in newContents)
			{
				// Each fragment is followed by a line break, and the joined text replaces the
				// whole events source.
				newBody.AppendLine(code.ToString());
			}

			EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
			eventsPart.Source = newBody.ToString();
			// Invalidate part
			eventsPart.OnInvalidate();
		}
		#endregion

		#region Variables
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
            // Generate the variables.
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			// This returns the list as updated through ref by the generator.
			return lastVariables;
		}
		#endregion

		#region WebForm
		/// <summary>
		/// A root that is neither a WebPanelDesignerNode nor a FormDesignerNode makes the cast in
		/// the else branch throw.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void GenerateWebForm(FormDesignerPart part)
		{
			// Generate the WebForm.
			if (part.RootElement is WebPanelDesignerNode)
				Generator.Generator.GenerateWebForm((WebPanelDesignerNode) part.RootElement);
			else
				Generator.Generator.GenerateForm((FormDesignerNode) part.RootElement);
		}
        #endregion
    }
}
