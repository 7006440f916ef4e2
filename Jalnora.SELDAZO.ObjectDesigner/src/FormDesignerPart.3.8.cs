/*
 * Keeps the objects that a designer part generates in step with its nodes, and regenerates the
 * variables and events of the panel that owns the part. For each generator, UpdateGeneratedObject
 * finds the object through the GUID stored on the node. It then creates, renames or updates that
 * object, or queues it for deletion when the generator no longer asks for it.
 * RemoveGeneratedObjects deletes the queued objects, and any whose deletion throws are queued
 * again so that UpdateParentOfGeneratedObjects can reparent and save them; removal therefore has
 * to run first. UpdateObject dispatches on web panel or SD panel and then stores the last
 * generated variable and event names on the part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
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
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;

using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// Class implementing the "Designer" part of the designer patterns.
	/// </summary>
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Syncs one generator's object with the node. The node keeps a GUID per generator Id, and
		/// that GUID decides whether to create, update or remove. Every object that is saved is
		/// added to generatedObjects.
		/// </summary>
		static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject obj = null;

				// No GUID recorded yet: create the object and record its new GUID on the node.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					obj = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					// A GUID is recorded, so look the object up in the part's model.
					obj = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (obj == null)
					{
						// The recorded object is gone, so it is recreated. The node's GUID is not
						// overwritten here; instead the next line gives the new object the
						// recorded GUID, so the node and the object keep the same identity.
						obj = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						obj.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}

					// A name that differs from the generator's current name is treated as a rename
					// and logged with both names before the object is renamed.
					if (obj.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, obj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), obj.Name));
						obj.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, obj.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}

					// The parent is set only on this path, where the object was found or recreated
					// through a recorded GUID.
					Generator.Generator.SetParentObject(part, obj);
				}
				// Creation, lookup and renaming all end here: the object gets the generator's
				// content and is saved before it is reported as generated.
				Generator.Generator.UpdateKBObject(obj, objectGenerator);
				obj.Save();
				generatedObjects.Add(obj);
			}
			else
			{
				// The generator no longer produces an object. If one was recorded, it is queued
				// for deletion when it still exists, and the node's GUID is cleared either way, so
				// later runs take the "no GUID" path.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
				{
					KBObject objectToRemove = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (objectToRemove != null)
					{
						((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
					}
					((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
				}
			}
		}

		/// <summary>
		/// Creates the object through the generator and logs the result. shouldBeRemoved comes back
		/// from CreateNewObject and only selects the collision message instead of the creating
		/// message.
		/// </summary>
		static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			bool shouldBeRemoved;

			KBObject newKBObject = Generator.Generator.CreateNewObject(part, objectGenerator, out shouldBeRemoved);

			// Only callers that want the node to point at the brand-new GUID pass true. The
			// recreate path passes false and then overwrites the object's GUID itself.
			if (setGuidToProperty)
			{
				((BaseDesignerNode)node).SetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, newKBObject.Guid.ToString());
			}

			CommonServices.Output.AddLine("");
			if (shouldBeRemoved)
			{
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectNamesCollision, newKBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
			}
			else
			{
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectCreating, newKBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
			}
			return newKBObject;
		}

		/// <summary>
		/// Deletes every queued object, then clears the generated GUIDs on the part. Nothing
		/// happens when the queue is null.
		/// </summary>
		static void RemoveGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToRemove != null)
			{
				foreach (KBObject objectToRemove in ((FormDesignerPart)part).ObjectsToRemove)
				{
					RemoveGeneratedObject(part, objectToRemove);
				}
				((FormDesignerPart)part).CleanGeneratedObjectsGUID();
			}
		}

		/// <summary>
		/// Handles the objects whose deletion failed in RemoveGeneratedObject. Each one is
		/// re-attached to this part's KB object as its parent and saved.
		/// </summary>
		static void UpdateParentOfGeneratedObjects(object part)
		{
			if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
			{
				foreach (KBObject obj in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
				{
					obj.Parent = ((KBObjectPart)part).KBObject;
					obj.Save();
				}
				((FormDesignerPart)part).IgnoreModulesGUIDWhenGenerating();
			}
		}

		/// <summary>
		/// The deleting message is written only after Delete returns. When it throws GxException,
		/// the object is logged as an unresolved link and queued for UpdateParentOfGeneratedObjects
		/// instead of being deleted.
		/// </summary>
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			KBObject obj = (KBObject)objectToRemove;
			try
			{
				obj.Delete();
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectDeleting, obj.TypeName, obj.QualifiedName.ToString()));
			}
			catch (Jalnora.Common.Diagnostics.GxException)
			{
				CommonServices.Output.AddLine(string.Concat(Messages.DesignerUnresolvedlinkedObject, obj.QualifiedName.ToString()));
				((FormDesignerPart)part).AddObjectToUpdateAfterSave(obj);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateObject(object part, bool preValidate,
			out BaseCollection<FormVariable> newVariables,
			out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<FormVariable> deleteVariables,
			out BaseCollection<MethodCode> newMethods,
			out BaseCollection<MethodCode> deleteMethods,
			out BaseCollection<ReplaceMethod> sameMethods)
		{
			// Out parameters must be assigned. They stay null when the object is neither a web
			// panel nor an SD panel.
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;

			// The names from the previous generation let the generator tell new, kept and deleted
			// variables apart. They are passed by ref and come back updated.
			List<string> lastVariables = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedVariables();
			List<string> lastEvents = null;

			//Generate variables
			if (((KBObjectPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
			{
				OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if (((KBObjectPart)part).KBObject is SDPanel)
			{
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			((FormDesignerPart)part).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables,out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Collects the messages from the optional validation below, which are carried by the
			// ValidationException.
			OutputMessages messages = new OutputMessages();
			//Generate variables
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

			BeforeGenerateRules(part);

			//Generate Events
			BeforeGenerateEvents(part);
			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			// Validation runs after the events source has already been rewritten, so a failure
			// here throws with the regenerated content already in place.
			if (preValidate && !((KBObjectPart)part).KBObject.ValidCheckMessages(messages))
				throw new ValidationException(string.Concat(Messages.DesignerFailValidationToMakeObject, ((KBObjectPart)part).KBObject.Name), messages);
		}

		/// <summary>
		/// Regenerates the Events part source. The previous event names, the variable diff and the
		/// part's kept and deleted controls feed the generator. The resulting fragments are then
		/// joined, one per line, into the new source.
		/// </summary>
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			lastEvents = part.RootElement.LastGeneratedEvents();

			BaseCollection<CodeFragment> codeFragments;

			Generator.Generator.GenerateEvents(part, ((SourcePart)part.KBObject.Parts.Get<EventsPart>()).Source,
				sameVariables, deleteVariables, part._sameControls, part._deleteControls,
				out newMethods, out deleteMethods, out sameMethods,
				ref lastEvents, out codeFragments);

			// When a handler is attached, each public method fragment is passed to it, and the
			// handler's Str_Source replaces the method source before the fragments are joined.
			// Fragments of other kinds, and methods with no method attribute, are left as they
			// are.
			if (part.eh != null)
			{
				foreach (CodeFragment codeFragment in codeFragments)
				{
					if (codeFragment is MethodCode)
					{
						MethodCode method = (MethodCode)codeFragment;
						if (method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.PublicMethod)
						{
							UserMethodCustomizationEventArgs args = new UserMethodCustomizationEventArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
							// Invoke the event and send the event args.
							part.eh(part, args);
							method.Source = args.Str_Source;
						}
					}
				}
			}

			// Every fragment is written in the order returned, each followed by a line break, so
			// the generated text fully replaces the previous events source.
			StringBuilder generatedCode = new StringBuilder();
			foreach (CodeFragment codeFragment in codeFragments)
			{
				generatedCode.AppendLine(codeFragment.ToString());
			}
			EventsPart eventsPart = part.KBObject.Parts.Get<EventsPart>();
			eventsPart.Source = generatedCode.ToString();
			// Called after assigning Source on the part.
			eventsPart.OnInvalidate();
		}

		/// <summary>
		/// Returns the updated previous-variable list because the generator updates it through ref.
		/// Callers keep the return value as the new list.
		/// </summary>
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables,
			out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables,
			out BaseCollection<FormVariable> sameVariables)
		{
            // The out arguments are matched by name, so their order here differs from the
            // signature's new, delete, same order without mixing them up.
            Generator.Generator.GenerateVariablesForWebPanel(part,
				out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			return lastVariables;
		}

		/// <summary>
		/// Builds the web form in three steps: start, add the rendered complex data, finish.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			StartGenerationWebPanel(part);
			AddRenderedComplexData(part);
			FinishGenerationWebPanel(part);
		}
	}
}
