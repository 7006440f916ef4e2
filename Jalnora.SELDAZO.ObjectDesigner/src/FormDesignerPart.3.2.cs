/*
 * Builds and maintains the objects and code that a designer part generates when its host object is
 * saved. UpdateObject branches on the host object's type. A web panel gets its variables, web
 * form, rules and events regenerated, with optional validation, while an SD panel is sent to a
 * separate routine. Both branches pass the last-generated variable and event names back into the
 * part. UpdateGeneratedObject creates, reuses or schedules for removal one object per generator,
 * tracked by a GUID stored on the node. Objects that fail to delete are queued so
 * UpdateParentOfGeneratedObjects can reattach them to the host.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common;

using LanviRa.Utils;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using System.Runtime.InteropServices;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;


namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder",
					Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			// When the generator wants its object, the GUID stored on the node decides between
			// creating and reusing. Otherwise any object generated earlier is scheduled for
			// removal.
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject obj;
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					// No GUID is recorded yet, so the object is created and its new GUID is stored
					// on the node (true), letting later saves find it again.
					obj = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					obj = KBObjectUtils.GetKBObjectFromGUID((((KBObjectPart)part)).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					// A GUID is recorded but the object is gone from the model. It is recreated
					// without touching the node's GUID, and then the stored GUID is forced onto it
					// so the link stays the same.
					if (obj == null)
					{
						obj = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						obj.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}

					// A name that differs from the generator's current name renames the existing
					// object in place instead of replacing it.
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
					// Only objects found or recreated through a stored GUID get their parent set
					// here.
					Generator.Generator.SetParentObject(part, obj);

				}
				Generator.Generator.UpdateKBObject(obj, objectGenerator);

				// Only objects whose save reports success are added to generatedObjects. An object
				// whose save fails has still been updated in memory.
				if (KBObjectUtils.Save(obj, "C:\\ProgramData\\Jenkins\\.jenkins\\workspace\\LanviRa 15.0.1 - Nightbuild\\LanviRa\\Designer\\Artech.SELDAZO.FormDesigner\\FormDesignerPart.cs", 610))
				{
					generatedObjects.Add(obj);
				}
			}
			else if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
			{
				// The lookup can return null when the object no longer exists. The node's GUID is
				// reset in either case, so re-enabling the generator creates a fresh object.
				KBObject objectToRemove = KBObjectUtils.GetKBObjectFromGUID((((KBObjectPart)part)).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
				if (objectToRemove != null)
				{
					((FormDesignerPart)(part)).AddObjectToRemove(objectToRemove);
				}
				((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);

			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			KBObject kbObject;
			bool hasPart;

			{
				// hasPart only chooses between the "updated" and "created" output messages below.
				kbObject = Generator.Generator.CreateNewObject(part, objectGenerator, out hasPart);

				if (setGuidToProperty)
				{
					((BaseDesignerNode)node).SetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id, kbObject.Guid.ToString());
				}

				CommonServices.Output.AddLine("");
				if (hasPart)
				{

					CommonServices.Output.AddLine(string.Format(Messages.DesignerPartUpdated, kbObject.Name, ((IObjectGenerator)objectGenerator).GetObjectName()));
				}
				else
				{
					CommonServices.Output.AddLine(string.Format(Messages.DesignerPartCreated, kbObject.Name, ((IObjectGenerator)objectGenerator).GetObjectName()));
				}

				return kbObject;
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObjects(object part)
		{
			// A null list means no removals were scheduled.
			if (((FormDesignerPart)(part)).ObjectsToRemove != null)
				foreach (KBObject objectToRemove in ((FormDesignerPart)(part)).ObjectsToRemove)
				{
					RemoveGeneratedObject(part, objectToRemove);
				}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void UpdateParentOfGeneratedObjects(object part)
		{
			if (((FormDesignerPart)(part)).ObjectsToUpdateAfterSave != null)
				foreach (KBObject objectToUpdate in ((FormDesignerPart)(part)).ObjectsToUpdateAfterSave)
				{
					// Objects that could not be deleted are re-parented to the host object, and
					// each one is saved on its own.
					objectToUpdate.Parent = ((FormDesignerPart)(part)).KBObject;
					objectToUpdate.Save();
				}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			try
			{
				((KBObject)objectToRemove).Delete();

				// Name and GUID are still read from the object after Delete to build the message.
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectDelete, ((KBObject)objectToRemove).Name, ((KBObject)objectToRemove).Guid.ToString()));
			}
			catch (GxException)
			{

				// A GxException leaves the object in the model. It is queued for re-parenting
				// after save, and the caller's removal loop goes on with the rest.
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectCannotDelete, ((KBObject)objectToRemove).Guid.ToString()));
				((FormDesignerPart)(part)).AddObjectToUpdateAfterSave((KBObject)objectToRemove);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void UpdateObject(object part, bool preValidate, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods)
		{
			List<string> lastVariables, lastEvents;

			// Every out value starts as null, so a host that is neither WebPanel nor SDPanel
			// returns null collections.
			newVariables = null;
			sameVariables = null;
			deleteVariables = null;
			newMethods = null;
			deleteMethods = null;
			sameMethods = null;

			// The root node's last-generated variable names seed generation, and the branch below
			// replaces them by ref with the new list.
			lastVariables = ((BaseDesignerRootNode)(((FormDesignerPart)part)).RootNode).LastGeneratedVariables();
			lastEvents = null;
			// For any other host type lastEvents stays null, and UpdateInformationOfGeneratedItems
			// is still called with the unchanged variable list.
			if ((((KBObjectPart)part)).KBObject is WebPanel)
			{
				OnSaveWebPanel(part, preValidate, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}
			else if ((((KBObjectPart)part)).KBObject is SDPanel)
			{
				OnSaveSDPanel(part, ref lastVariables, out newVariables, out deleteVariables, out sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);
			}

			((FormDesignerPart)(part)).UpdateInformationOfGeneratedItems(lastVariables, lastEvents);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			OutputMessages messages; messages = new OutputMessages();

			// Variables come first because their delete and same lists feed events generation. The
			// form and rules are regenerated in between.
			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);
			GenerateWebForm((FormDesignerPart)part);
			GenerateRules((FormDesignerPart)part);
			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			// Validation runs only when preValidate is set. It happens after every part has been
			// regenerated, so a failure throws with those changes already applied.
			if (preValidate && !((KBObjectPart)part).KBObject.Validate(messages))
			{
				throw new ValidationException(string.Format(Messages.DesignerValidationFailed, ((KBObjectPart)part).KBObject.Name), messages);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GenerateEvents(FormDesignerPart part, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			BaseCollection<CodeFragment> codeSequence; StringBuilder sb;
			lastEvents = part.RootElement.LastGeneratedEvents();
			// The generator works from the current events source plus the variable and control
			// differences. It returns the ordered code fragments and updates lastEvents by ref.
			Generator.Generator.GenerateEvents(part, ((SourcePart)((part.KBObject).Parts.Get<EventsPart>())).Source, sameVariables, deleteVariables, part._sameControls, part._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeSequence);
			// When part.ed is not null, only methods marked as user code sections are passed to
			// it. Each such fragment's Source takes whatever Str_Source the argument holds
			// afterwards.
			if (part.ed != null)
			{
				foreach (CodeFragment codeFragment in codeSequence)
				{
					MethodCode method; method = codeFragment as MethodCode;
					if (method != null && method.MethodDefAttribute != null && method.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.UserCodeSection)
					{
						UserMethodCustomizationEventArgs arg; arg = new UserMethodCustomizationEventArgs(method.Name, method.Source, method.Node, method.MethodDefAttribute);
						part.ed.Invoke(part, arg);
						method.Source = arg.Str_Source;
					}
				}
			}
			// The fragments are appended one per line in sequence order, and together they become
			// the whole new events source, replacing the old text.
			sb = new StringBuilder();
			foreach (CodeFragment codeFragment in codeSequence)
			{
				sb.AppendLine(((object)codeFragment).ToString());
			}
			EventsPart par; par = part.KBObject.Parts.Get<EventsPart>();
			par.Source = sb.ToString();
			par.OnInvalidate();
		}



		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<string> GenerateVariables(FormDesignerPart part, List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables)
		{
			// The generator takes same before delete in its out order, unlike this method's
			// signature, so the arguments are matched by name here.
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}
	}
}
