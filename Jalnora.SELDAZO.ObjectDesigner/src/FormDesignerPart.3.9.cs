/*
 * Keeps objects generated from designer nodes in step with the model, and regenerates a panel's
 * variables, web form, rules and events when it is saved. UpdateGeneratedObject links each node's
 * generator to a generated object through a GUID stored on the node under the generator's Id.
 * Through that link it creates, recreates, renames or updates the object, or queues it for
 * removal. Queued removals and post-save updates sit in the part's ObjectsToRemove and
 * ObjectsToUpdateAfterSave lists, which RemoveGeneratedObjects and UpdateParentOfGeneratedObjects
 * drain and then reset. UpdateObject picks a save path by object kind and records the last
 * generated variables and events back on the part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using LanviRa.Utils;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Utils.UI;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Every argument arrives as object and is cast to its real type on each use. A generator
		/// that should not generate and still holds a stored GUID loses its link, and the object it
		/// points to is queued for removal rather than deleted here.
		/// </summary>
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject generatedObject = null;
				// No stored GUID means this is the first generation, so creation also stores the
				// new object's GUID on the node.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					// CREATE NEW OBJECT
					generatedObject = global::Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					generatedObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					// The node still holds a GUID but the model no longer has that object, so it
					// is rebuilt without storing a new link. The stored GUID is then assigned to
					// it so the existing link points at the rebuilt object.
					if (generatedObject == null)
					{
						// CREATE NEW OBJECT
						generatedObject = global::Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, false);
						generatedObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					// The generator's name wins over the object's current name. The message is
					// written before the assignment, so it shows both the new name and the old
					// one.
					if (generatedObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectRenaming, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), generatedObject.Name));
						generatedObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}

                    // Only objects reached through an existing link get a parent set here; objects
                    // created in the first branch skip this call.
                    Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.SetParentObject(part, generatedObject);
				}
				// Both branches meet here: the object is filled from the generator, saved, and
				// reported back to the caller through generatedObjects.
				Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.UpdateKBObject(generatedObject, objectGenerator);
				generatedObject.Save();
				generatedObjects.Add(generatedObject);
			}
			else if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
			{
				// REMOVE because the object is no longer generated
				KBObject objectToDelete = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
				// The link is cleared even when no object is found, so the node never keeps a GUID
				// for an object that is gone.
				if (objectToDelete != null)
				{
					// GetKBObjectFromGUID returns an object if it’s valid—if it has not been deleted.
					((FormDesignerPart)part).AddObjectToRemove(objectToDelete);
				}
				((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
			}
		}

		/// <summary>
		/// Generator.CreateNewObject reports through isNewObject whether it built a new object or
		/// returned an existing one, and that only changes which message is logged. Callers pass
		/// false when they will assign a stored GUID themselves.
		/// </summary>
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			bool isNewObject;
			KBObject generatedObject;

			generatedObject = Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.CreateNewObject(part, objectGenerator, out isNewObject);
			if (setGuidToProperty)
			{
				// PERSIST GUID AND ID TO LINK THIS PART WITH THE RESULTING GENERATED OBJECT
				((BaseDesignerNode)node).SetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, generatedObject.Guid.ToString());
			}
			// An empty line separates each object's message from earlier output.
			CommonServices.Output.AddLine("");
			if (isNewObject)
			{
				CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectCreating, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
			}
			else
			{
				CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
			}
			return generatedObject;
		}

		/// <summary>
		/// A null queue means nothing was marked for removal. Each removal catches its own
		/// GxException, so a referenced object does not stop the rest, and the queue is reset once
		/// the loop ends.
		/// </summary>
		private static void RemoveGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToRemove != null)
			{
				foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
				{
					global::Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.RemoveGeneratedObject(part, objectToRemove);
				}
				((FormDesignerPart)part).ResetObjectsToRemove();
			}
		}

		/// <summary>
		/// Each queued object receives the always-compile property taken from this part's own
		/// object, and is saved one at a time before the queue is reset.
		/// </summary>
		private static void UpdateParentOfGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
			{
				foreach (KBObject objectToUpdate in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
				{
					KBObjectUtils.SetPropertyFromObjectPart(objectToUpdate, ((KBObjectPart)part).KBObject, Common.Parts.Properties.Annotations.K2BPropertyForGenerators_AlwaysCompileProperty.PROPERTY.Name);
					objectToUpdate.Save();
				}
				((FormDesignerPart)part).ResetObjectsToUpdateAfterSave();
			}
		}

		/// <summary>
		/// If the deletion throws a GxException, the object is kept. The references message is
		/// logged and the always-compile property is copied onto the object.
		/// </summary>
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
            try
            {
				KBObjectUtils.DeleteKBObject((KBObject)objectToRemove);
				CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectRemoving, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).Guid.ToString()));
			}
			catch (GxException)
			{
				// NOT DELETED BECAUSE IT HAS REFERENCES, THEN THE PROPERTY IS SET TO TRUE
				CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectHasReferences, ((KBObject)objectToRemove).Guid.ToString()));
				KBObjectUtils.SetPropertyFromObjectPart((KBObject)objectToRemove, ((KBObjectPart)part).KBObject, Common.Parts.Properties.Annotations.K2BPropertyForGenerators_AlwaysCompileProperty.PROPERTY.Name);
			}
		}


		/// <summary>
		/// Starts from the variable names recorded at the last generation and sends Web Panels and
		/// SD Panels to their own save paths. For any other kind, every output is null and the
		/// recorded variables pass through unchanged with null events.
		/// </summary>
		private static void UpdateObject(
					object part,
					bool preValidate,
					out BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> newVariables,
					out BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> sameVariables,
					out BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> deleteVariables,
					out BaseCollection<MethodCode> newMethods,
					out BaseCollection<MethodCode> deleteMethods,
					out BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.ReplaceMethod> sameMethods)
		{
			List<string> lastVariables;
			List<string> lastEvents;

			lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();

			// Only the Web Panel path takes preValidate; the SD Panel path has no validation step.
			if (((KBObjectPart)part).KBObject is WebPanel)
			{
				global::Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if (((KBObjectPart)part).KBObject is SDPanel)
			{
				global::Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else
			{
				newVariables = null;
				sameVariables = null;
				deleteVariables = null;
				newMethods = null;
				deleteMethods = null;
				sameMethods = null;
				lastEvents = null;
			}

			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		
		/// <summary>
		/// The order of the steps matters: event generation needs the deleted and kept variables
		/// produced by variable generation. Validation runs last, so it checks the object after all
		/// regenerated parts are in place.
		/// </summary>
		private static void OnSaveWebPanel(
			object part, 
			bool preValidate,
			ref List<string> lastVariables,
			 out Jalnora.Common.Collections.BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> newVariables, 
			out Jalnora.Common.Collections.BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> deleteVariables, 
			out Jalnora.Common.Collections.BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> sameVariables,
			out Jalnora.Common.Collections.BaseCollection<MethodCode> newMethods,
			out Jalnora.Common.Collections.BaseCollection<MethodCode> deleteMethods,
			out Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.ReplaceMethod> sameMethods,
			out List<string> lastEvents
		)
		{
			// The returned list replaces the caller's list through the ref parameter, so
			// UpdateObject records the updated names.
			lastVariables = global::Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			global::Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.GenerateWebForm((FormDesignerPart)part);
			global::Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.GenerateRules((FormDesignerPart)part);
			global::Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			OutputMessages messages = new OutputMessages();
			if (preValidate)
			{
				// A failed check throws a ValidationException that carries every message
				// CheckObject collected, naming the object by its full name.
				if (!K2BUtils.CheckObject(((KBObjectPart)part).KBObject, messages))
				{
					throw new ValidationException(string.Format(Messages.FormObjectFixInvalidXpath, K2BUtils.GetFullName(((KBObjectPart)part).KBObject)), messages);
				}
			}
		}

		/// <summary>
		/// Merges the current Events source with the designer's controls and variables, using the
		/// events recorded at the last generation. This yields new, deleted and kept methods and a
		/// list of replacement fragments, and lastEvents is updated by reference. The fragments are
		/// then joined to form the new Events source.
		/// </summary>
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> deleteVariables, BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastEvents = part.RootElement.LastGeneratedEvents();
			BaseCollection<CodeFragment> replacementFragments;
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part, part.KBObject.Parts.Get<EventsPart>().Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out replacementFragments);
			// When ei is set, each qualifying method fragment is passed through it in a
			// UserMethodCustomizationEventArgs. The fragment's source is then replaced by the
			// args' Str_Source.
			if (part.ei != null)
			{
				foreach (CodeFragment fragment in replacementFragments)
				{
					if (fragment is MethodCode)
					{
						MethodCode methodCodeFragment = (MethodCode)fragment;
						// Only MethodCode fragments that have a MethodDefAttribute with Custom
						// visibility qualify; all other fragments are left untouched.
						if (methodCodeFragment.MethodDefAttribute != null && methodCodeFragment.MethodDefAttribute.MethodVisibilityType == Common.CodeParseHelper.MethodVisibilityType_Enum.Custom)
						{
							Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationEventArgs utme = new Jalnora.SELDAZO.ObjectDesigner.Generator.UserMethodCustomizationEventArgs(methodCodeFragment.Name, methodCodeFragment.Source, methodCodeFragment.Node, methodCodeFragment.MethodDefAttribute);
							part.ei(part, utme);
							methodCodeFragment.Source = utme.Str_Source;

						}
					}
				}
			}
			// AppendLine adds a newline after every fragment, including the last one. For example,
			// fragments "A" and "B" give "A", newline, "B", newline.
			StringBuilder strBuilder = new StringBuilder();
			// Update Source
			foreach (CodeFragment fragment in replacementFragments)
			{
				strBuilder.AppendLine(fragment.ToString());
			}
			EventsPart src = part.KBObject.Parts.Get<EventsPart>();
			src.Source = strBuilder.ToString();
			// Invalidation follows the source assignment so the part reflects the replaced text.
			src.OnInvalidate();
		}

		/// <summary>
		/// The rules source holds a generated block found through the rules recorded at the last
		/// generation. If the designer yields rules, the block is replaced when its text differs,
		/// or added when there is none. If the designer yields null, any existing block is removed.
		/// Dirty is set only on the paths that rewrite the source.
		/// </summary>
		public static void GenerateRules(FormDesignerPart formDesignerPart)
		{
			string lastRules = formDesignerPart.RootElement.LastGeneratedRules();
			RulesPart rulesPart = formDesignerPart.KBObject.Parts.Get<RulesPart>();
			string oldRules = rulesPart.Source;
			string currentRules = RuleMarkersHelper.GetBaseRulesFromFormDesigner(formDesignerPart);
			if (currentRules != null)
			{
				if (RuleMarkersHelper.HasGeneratedRules(lastRules, oldRules))
				{
					// Comparing first keeps an unchanged rules part from being marked dirty.
					if (RuleMarkersHelper.GetGeneratedRules(lastRules, oldRules) != currentRules)
					{
						rulesPart.Source = RuleMarkersHelper.ReplaceGeneratedRules(lastRules, oldRules, currentRules);
						rulesPart.Dirty = true;
					}
				}
				else
				{
					rulesPart.Source = RuleMarkersHelper.AddGeneratedRules(lastRules, oldRules, currentRules);
					rulesPart.Dirty = true;
				}
			}
			else
			{
				if (RuleMarkersHelper.HasGeneratedRules(lastRules, oldRules))
				{
					rulesPart.Source = RuleMarkersHelper.RemoveGeneratedRules(lastRules, oldRules);
					rulesPart.Dirty = true;
				}
			}
		}

		/// <summary>
		/// The generator takes its outputs in the order new, same, delete, while this method
		/// exposes new, delete, same. The updated names are returned because the ref call may
		/// replace the list.
		/// </summary>
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out Jalnora.Common.Collections.BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> newVariables, out Jalnora.Common.Collections.BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> deleteVariables, out Jalnora.Common.Collections.BaseCollection<global::Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> sameVariables)
		{
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		/// <summary>
		/// Forwards to the generator, which rebuilds the web form from this part.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateWebForm(part);
		}
	}
}
