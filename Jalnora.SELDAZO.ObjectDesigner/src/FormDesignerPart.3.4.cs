/*
 * Keeps a designer part's generated objects, and its host object's Events and Rules parts, in step
 * with the designer tree when saving. UpdateObject picks a save path by the host object's type.
 * For web panels, OnSaveWebPanel regenerates variables, form, rules and events in that order,
 * because event generation consumes the deleted and unchanged variable lists from the variable
 * step. UpdateGeneratedObject creates, renames, updates or queues for removal one generated object
 * per generator, linking it through a GUID string kept on the designer node under the generator's
 * Id. Queued removals and parent updates sit in the part's ObjectsToRemove and
 * ObjectsToUpdateAfterSave lists, which RemoveGeneratedObjects and UpdateParentOfGeneratedObjects
 * drain and then set to null.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Text;
using LanviRa.Resources;
using System.Xml.Serialization;
using LanviRa.ApplicationElements.Enums;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using System.ComponentModel;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;

using LanviRa.Utils;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.GuidAttribute("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{

		/// <summary>
		/// Reconciles one generator with the object it produced. When the generator wants an
		/// object, the GUID stored on the node decides between creating a new object and reusing
		/// the existing one, and the result is updated, saved and added to generatedObjects. When
		/// it doesn't, any stored GUID is cleared, and the object that GUID names, if it is still
		/// in the model, is queued for removal rather than deleted here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).ShouldGenerateObject())
			{
				KBObject generatedObject;

				// A null GUID means this node has no recorded object for this generator Id, so a
				// new object is created and its GUID is written to the node.
				if (((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(node)).GetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).Id) == 
                    null)
				{
					//create new one						
					generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, true); 
				}
				else
				{
					// The GUID is kept on the node as a string, hence the Guid parse. The lookup
					// yields null when the recorded object is no longer in the model.
					generatedObject = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((Jalnora.Architecture.Common.Objects.KBObjectPart)(part)).Model, new Guid(((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(node)).GetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).Id)));
					
					if (generatedObject == null)
					{						
						// The recorded object is gone, so it is recreated without writing a new
						// GUID to the node. Instead it is given the stored GUID, so the node's
						// existing reference stays valid.
						generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, false); 
						generatedObject.Guid = new Guid(((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(node)).GetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).Id));						
					}
					// The generator's current name wins over the object's name, so a name change
					// in the designer renames the existing object instead of producing a second
					// one.
					if (generatedObject.Name != ((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, generatedObject.TypeName, ((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).GetObjectName(), generatedObject.Name));
						generatedObject.Name = ((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).GetObjectName();						
					}	
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, ((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).GetObjectName()));
					}
					// Only the reuse and recreate paths call SetParentObject here; the path for a
					// node with no stored GUID skips it.
					Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.SetParentObject(part, generatedObject);
				}
				// Update and save run on every path where the generator wants an object, so
				// created, recreated and renamed objects all receive the generator's current
				// content before being collected.
				Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.UpdateKBObject(generatedObject, objectGenerator);
				generatedObject.Save();
				generatedObjects.Add(generatedObject);
			}
			else if (((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(node)).GetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).Id) != null)
			{
				// Removal is deferred: the object is only queued on the part, and
				// RemoveGeneratedObjects deletes it later. The node's GUID is reset even when the
				// object is not found, so the stale link is dropped either way.
				KBObject kbObjToRemove = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((Jalnora.Architecture.Common.Objects.KBObjectPart)(part)).Model, new Guid(((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(node)).GetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).Id)));
				if (kbObjToRemove != null)
				{
					((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).AddObjectToRemove(kbObjToRemove);
				}
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(node)).ResetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).Id);
			}
		}

		/// <summary>
		/// Creates an object through the generator and writes one progress line. With
		/// setGuidToProperty false, the caller keeps the node's existing GUID and assigns it to the
		/// object itself. The out flag from CreateNewObject only selects between the update-parent
		/// message and the creating message.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			bool updateParentObject;
			KBObject generatedObject = Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.CreateNewObject(part, objectGenerator, out updateParentObject);
			if (setGuidToProperty)
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(node)).SetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).Id, generatedObject.Guid.ToString());
			}
			// check if its need to update parent Object
			if (updateParentObject)
			{
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdateParent, generatedObject.TypeName, ((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).GetObjectName()));
			}
			else
			{
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectCreating, generatedObject.TypeName, ((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)(objectGenerator)).GetObjectName()));
			}
			return generatedObject;
		}
		
		/// <summary>
		/// Deletes each queued object and then sets the list to null, so a second call does nothing
		/// until AddObjectToRemove queues more. A failed delete does not stop the loop;
		/// RemoveGeneratedObject logs the failure and hands the object to AddObjectToUpdate.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObjects(object part)
		{
			if (((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).ObjectsToRemove != null)
			{
				foreach (KBObject objectToRemove in ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).ObjectsToRemove)
				{
					FormDesignerPart.RemoveGeneratedObject(part, objectToRemove);
				}
				((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).ObjectsToRemove = null;
			}
		}

		/// <summary>
		/// Gives each object in ObjectsToUpdateAfterSave the part's KBObject as parent and raises
		/// OnObjectGenerated for it. The list is then set to null so the same objects are not
		/// processed twice.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void UpdateParentOfGeneratedObjects(object part)
		{
			if (((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).ObjectsToUpdateAfterSave != null)
			{
				foreach (KBObject objectToUpdate in ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).ObjectsToUpdateAfterSave)
				{
					objectToUpdate.Parent = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).KBObject;
					OnObjectGenerated(objectToUpdate);
				}
				((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).ObjectsToUpdateAfterSave = null;
			}
		}

		/// <summary>
		/// The deleting message is written only after Delete returns, so the output never reports a
		/// deletion that threw. A GxException is caught and logged with the object's name, and the
		/// object is passed to AddObjectToUpdate; other exceptions propagate to the caller.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			try
			{
				((Jalnora.Udm.Framework.Entity)(objectToRemove)).Delete();
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectDeleting, ((KBObject)(objectToRemove)).TypeName, ((KBObject)(objectToRemove)).Name));
			}
			catch (Jalnora.Common.Diagnostics.GxException)
			{
				CommonServices.Output.AddLine(string.Concat(Messages.DesignerGeneratedObjectDeletingFailed, ((KBObject)(objectToRemove)).Name));
				((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).AddObjectToUpdate((KBObject)(objectToRemove));
			}
		}

		/// <summary>
		/// Runs the type-specific save path and then records the resulting variable and event names
		/// on the part. Only SDPanel and WebPanel objects are handled. For any other type, every
		/// out collection stays null, and UpdateInformationOfGeneratedItems receives the unchanged
		/// last variables and a null event list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void UpdateObject(object part, bool preValidate, 
										out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> newVariables, 
										out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> sameVariables, 
										out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> deleteVariables, 
										out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> newMethods, 
										out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> deleteMethods, 
										out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.ReplaceMethod> sameMethods)
		{
			List<string> lastVariables = null, lastEvents = null;
			// Out parameters must be assigned on every path, and these nulls are what callers see
			// when the object is neither panel type.
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;
			lastVariables = ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode)(((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).RootElement)).LastGeneratedVariables();
		    
			if (((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
			{
				// The SD panel path takes no preValidate flag, so validation before save is
				// applied here only on the web panel path.
				FormDesignerPart.OnSaveSDPanel(part, ref lastVariables, out newVariables, 
					out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
            else if (((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
            {
				FormDesignerPart.OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, 
					out deleteVariables, out sameVariables,out newMethods, out deleteMethods, out sameMethods, out lastEvents);
            }
            ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

        /// <summary>
        /// GenerateEvents consumes the deleteVariables and sameVariables produced by
        /// GenerateVariables, so variables must be generated first. With preValidate set, a failed
        /// ValidateParts first deletes the queued generated objects and then throws a
        /// ValidationException carrying the collected messages. UpdateObject therefore does not go
        /// on to UpdateInformationOfGeneratedItems.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, 
			out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, 
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents)
		{
			lastVariables = GenerateVariables((FormDesignerPart)(part), lastVariables, out newVariables, out deleteVariables, out sameVariables);
			GenerateWebForm((FormDesignerPart)(part));
			GenerateRules((FormDesignerPart)(part));
			GenerateEvents((FormDesignerPart)(part), deleteVariables, sameVariables,
				out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			Jalnora.Common.Diagnostics.OutputMessages outputMessages = new Jalnora.Common.Diagnostics.OutputMessages();
			if (preValidate)
			{
				if (!Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.ValidateParts(((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).KBObject, outputMessages))
				{
					RemoveGeneratedObjects(part);
					throw new Jalnora.Common.Diagnostics.ValidationException(string.Format(Messages.DesignerValidationFail, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)(part)).KBObject.Name), outputMessages);
				}
			}
		}

		/// <summary>
		/// Regenerates the whole Events part source. The generator merges the current source with
		/// the variable and control change lists and returns every fragment in allMethods. The
		/// fragments are then written back in order, and the part is invalidated after its Source
		/// is replaced.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, 
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// lastEvents enters the generator by ref, so it starts from the root node's record and
			// comes back updated for UpdateInformationOfGeneratedItems.
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> allMethods;
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, 
				sameVariables, deleteVariables, 
				part._sameControls, 
				part._deleteControls, out newMethods,
				out deleteMethods, out sameMethods, 
				ref lastEvents, 
				out allMethods);

			// When a handler is attached to eh, it may rewrite the body of each user-defined event
			// before writing; the fragment's Source is replaced with whatever Str_Source holds
			// after the call. Fragments that are not MethodCode, or that lack a
			// MethodDefAttribute, pass through unchanged.
			if (part.eh != null)
			{
				foreach (CodeFragment cf in allMethods)
				{
					if (cf is MethodCode)
					{
						MethodCode mc = (MethodCode)cf;
						if (mc.MethodDefAttribute != null && mc.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserDefinedEvent)
						{
							Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationEventArgs e1 =
								new Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationEventArgs(mc.Name, mc.Source, mc.Node, mc.MethodDefAttribute);
							part.eh(part, e1);
							mc.Source = e1.Str_Source;
						}
					}
				}
			}
			// Example: fragments A and B become A, newline, B, newline, since AppendLine adds
			// Environment.NewLine after every fragment, including the last.
			StringBuilder sb = new StringBuilder();
			foreach (Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment c in allMethods)
			{ 
				sb.AppendLine(c.ToString());
			}
			Jalnora.Genexus.Common.Parts.EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
			eventsPart.Source = sb.ToString();
			eventsPart.OnInvalidate();
		}

		/// <summary>
		/// In merge mode places the last generated rules ahead of the current rules, separated by the
		/// DesignerNewRules marker; otherwise they replace the current rules. Null generated rules leave the Rules part untouched; identical
		/// text is not rewritten.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			{
				string lastGeneratedRules = (string)(formDesignerPart.RootElement.LastGeneratedRules());
				if (lastGeneratedRules == null) return;
				Jalnora.Genexus.Common.Parts.RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.RulesPart>();
				string stringRules = rulesPart.Source;
				// Ordinal comparison means any character difference, including case or whitespace,
				// counts as a change and triggers a rewrite.
				if (string.CompareOrdinal(lastGeneratedRules, stringRules) != 0)
				{
					//--Update the rule in generated object
					if (formDesignerPart.RootElement.RulesUpdated == RulesUpdateType.MERGE)
					{
						// Example of merge: generated "r1;" with current "r2;" gives "r1;", a
						// newline, the DesignerNewRules text, a newline, then "r2;".
						rulesPart.OnInvalidate();
						rulesPart.Source = lastGeneratedRules + System.Environment.NewLine + Messages.DesignerNewRules + System.Environment.NewLine + stringRules;
					}
					else if (string.CompareOrdinal(lastGeneratedRules, stringRules) != 0)
					{
						rulesPart.OnInvalidate();
						rulesPart.Source = lastGeneratedRules;
					}
				}
			}
		}

		/// <summary>
		/// Thin wrapper over the web panel variable generator. The generator's out parameters come
		/// in the order new, same, delete, while this method's come in the order new, delete, same;
		/// they are bound by name, so keep that mapping when editing. lastVariables is passed by
		/// ref, and the updated list is returned.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables
													, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(part,
				out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}
        
        /// <summary>
        /// Builds the web form by running three steps in sequence on the part: root element
        /// properties, the web control set, then OnUpdate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GenerateWebForm(FormDesignerPart part)
		{
			SetRootElementsProperties(part);
			UpdateWeb_ControlSet(part);
			OnUpdate(part);
		}
	}
}
