/*
 * Keeps the objects, variables, events and web form that a designer part generates in step with
 * the designer when the part is saved. UpdateGeneratedObject links each generator to its KB object
 * through a GUID string stored on the designer node under the generator's Id. With that link it
 * creates, recreates, renames or updates the object, or queues the object for deletion when the
 * generator is turned off. Removal and reparenting both work from lists held on the part, and each
 * ends with a Complete... call. UpdateObject dispatches by panel type and records the last
 * generated variable and event names on the part.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;
using System.Runtime.InteropServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;

using Artech.Common.Diagnostics;
using Artech.Common.Collections;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using GarmeLin.WorkWithDevices.Objects;

using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Sources -- (Methods)

		/// <summary>
		/// Handles one generator against one designer node. If the node holds no GUID, a new object
		/// is created and linked. If the GUID no longer resolves in the model, the object is
		/// recreated under that same GUID. Otherwise the object is renamed when the generator's
		/// name differs. On every generating path the object is filled, saved and appended to
		/// generatedObjects.
		/// </summary>
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject generatedObject = null;

				// Si el objeto es nuevo hago un NEW si es existente lo busco y lo modifico.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					// Nuevo 
					generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					// The stored string goes through new Guid, so it must be a well-formed GUID.
					// The lookup searches the model of the object that owns this part.
					generatedObject = KBObjectUtils.GetKBObjectFromGUID(
							((FormDesignerPart)part).KBObject.Model,
							new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id))
									 );
					if (generatedObject == null)
					{
						//recrear el objeto porque fue borrado
						generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						generatedObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					// For example, if the object is named A and GetObjectName returns B, the
					// rename message is written and the object becomes B before UpdateKBObject
					// runs.
					if (generatedObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), generatedObject.Name));
						generatedObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						// The blank line separates each update message from earlier output.
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}
					// Only objects that already had a link are reparented here, and this includes
					// recreated ones.
					Generator.Generator.SetParentObject(part, generatedObject);
				}

				// The content update comes after any recreate or rename, so the single Save
				// persists all of it.
				Generator.Generator.UpdateKBObject(generatedObject, objectGenerator);
				generatedObject.Save();
				generatedObjects.Add(generatedObject);
			}
			else
			{
				// With the generator off, a previously linked object is queued for removal if it
				// still exists.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
				{
					KBObject toRemove = KBObjectUtils.GetKBObjectFromGUID(((FormDesignerPart)part).KBObject.Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (toRemove != null)
						((FormDesignerPart)part).AddObjectToRemove(toRemove);

					((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
				}
			}
		}

		/// <summary>
		/// Generator.CreateNewObject reports through isNew whether it made a new object or found
		/// one, and that choice selects the output message. With setGuidToProperty true, the
		/// object's GUID is written to the node property named by GeneratedObjectPropertyTag. That
		/// is the link UpdateGeneratedObject reads back.
		/// </summary>
		private static KBObject CreateOrUpdateNewObject(object part, object node, object objectGenerator, bool setGuidToProperty)
		{
			bool isNew;
			KBObject newObject = Generator.Generator.CreateNewObject(part, objectGenerator, out isNew);
			if (setGuidToProperty)
			{
				((BaseDesignerNode)node).SetPropertyValue(((IObjectGenerator)objectGenerator).GeneratedObjectPropertyTag, newObject.Guid.ToString());
			}
			if (isNew)
			{
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectCreating, newObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
			}
			else
			{
				CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectFound, newObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
			}
			return newObject;
		}

		/// <summary>
		/// Remove the generated objects.
		/// </summary>
		private static void RemoveGeneratedObjects(object part)
		{
			// A null list means nothing was queued, so CompleteRemoveOperation is not called
			// either.
			if (((FormDesignerPart)part).ObjectsToRemove != null)
			{
				foreach(KBObject o in ((FormDesignerPart)part).ObjectsToRemove)
	            {
                    RemoveGeneratedObject(part, o);
				}
				((FormDesignerPart)part).CompleteRemoveOperation();
			}
		}

		/// <summary>
		/// Update the parent of a generated object. Could happen that in the first save the developers deletes the pattern and the objects 
		/// has created, in this case after the regeneration we must update the parent in generated objects. 
		/// </summary>
		private static void UpdateParentOfGeneratedObjects(object part)
		{
			// Objects queued here get the part's current KBObject as parent and are saved one by
			// one. CompleteParentGuidOperation is called after the whole list.
			if (((FormDesignerPart)part).ObjectsToUpdateAfterSave != null)
			{
				foreach (KBObject o in ((FormDesignerPart)part).ObjectsToUpdateAfterSave)
				{
					o.Parent = ((FormDesignerPart)part).KBObject;
					o.Save();
				}

				((FormDesignerPart)part).CompleteParentGuidOperation();
			}
		}


		/// <summary>
		/// If Delete throws GxException, a message is written and the object is queued on the part
		/// again, so the failure does not abort the save.
		/// </summary>
		private static void RemoveGeneratedObject(object part, object objectToRemove)
		{
			try
			{
				((KBObject)objectToRemove).Delete();
				CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectRemoving, ((KBObject)objectToRemove).TypeName, ((KBObject)objectToRemove).Name));
			}
			catch (GxException)
			{
				CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectCollectingToRemoveAfterSave, ((KBObject)objectToRemove).Name));
				((FormDesignerPart)part).AddObjectToRemove((KBObject)objectToRemove);
			}
		}

		private static void UpdateObject(object part,
										 bool preValidate,
										out BaseCollection<FormVariable> newVariables,
										out BaseCollection<FormVariable> sameVariables,
										out BaseCollection<FormVariable> deleteVariables,
										out BaseCollection<MethodCode> newMethods,
										out BaseCollection<MethodCode> deleteMethods,
										out BaseCollection<ReplaceMethod> sameMethods)
		{
			// The out collections start as null and keep that value unless the KBObject is a
			// WebPanel or an SDPanel. lastVariables is read from the root node and passed by ref
			// so a handler can replace it. lastEvents stays null unless a handler sets it. Both
			// lists are then stored on the part.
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
		/// The steps run in order: the layout first, then the variable diff, then the events.
		/// GenerateEvents takes the deleted and unchanged variable sets produced by the step before
		/// it.
		/// </summary>
		private static void OnSaveWebPanel(object part, bool preValidate, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// Genera el lay-out del formulario.
			GenerateWebForm((FormDesignerPart)part);

			lastVariables = GenerateVariables((FormDesignerPart)part, lastVariables, out newVariables, out deleteVariables, out sameVariables);

			// Genera los eventos:
			GenerateEvents((FormDesignerPart)part, deleteVariables, sameVariables, out newMethods, out deleteMethods, out sameMethods, out lastEvents);

			OutputMessages vm = new OutputMessages();
			// Because of short-circuit evaluation, UpdatePanelGlue runs only when preValidate is
			// true. A false result throws.
			if (preValidate && !Generator.Generator.UpdatePanelGlue(((FormDesignerPart)part).KBObject, vm))
			{
				string msg = string.Format(Messages.Designer_TransFormNotCompatible, ((FormDesignerPart)part).KBObject.Name);
				// The ValidationException carries the messages collected in vm along with the
				// formatted text.
				throw (new ValidationException(msg, vm));
			}
		}

		#endregion
		#region Sources -- (Generate)
		/// <summary>
		/// Genera la part Events del objeto
		/// </summary>
		public static void GenerateEvents(FormDesignerPart part,
										 BaseCollection<FormVariable> deleteVariables,
										 BaseCollection<FormVariable> sameVariables,
										 out BaseCollection<MethodCode> newMethods,
										 out BaseCollection<MethodCode> deleteMethods,
										 out BaseCollection<ReplaceMethod> sameMethods,
										 out List<string> lastEvents)
		{
			// The previously generated event names come from the root node and are passed by ref,
			// so the generator can replace the list.
			lastEvents = part.RootElement.LastGeneratedEvents();

			BaseCollection<CodeFragment> codeFragments;
			Generator.Generator.GenerateEvents(part,
												part.KBObject.Parts.Get<EventsPart>().Source,
												sameVariables,
												deleteVariables,
												part._sameControls,
												part._deleteControls,
												out newMethods,
												out deleteMethods,
												out sameMethods,
												ref lastEvents,
												out codeFragments);
			#region user methods handler
			// The dw delegate is offered only public methods that have a MethodDefAttribute.
			// Whatever it leaves in Str_Source replaces that method's source.
			if (part.dw != null)
			{
				foreach (CodeFragment cFragment in codeFragments)
				{
					if (cFragment is MethodCode)
					{
						MethodCode mCode = (MethodCode)cFragment;
						if (mCode.MethodDefAttribute != null && mCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Public)
						{
							UserMethodCustomizationArgs eventArgs = new UserMethodCustomizationArgs(mCode.Name, mCode.Source, mCode.Node, mCode.MethodDefAttribute);
							part.dw(part, eventArgs);
							mCode.Source = eventArgs.Str_Source;
						}
					}
				}
			}
			#endregion

			// Each fragment is written on its own line, and the result replaces the whole Events
			// part source. Fragments changed by dw are included with their new source.
			StringBuilder test = new StringBuilder();
			foreach (CodeFragment item in codeFragments)
			{
				test.AppendLine(item.ToString());
			}

			EventsPart eventPart = part.KBObject.Parts.Get<EventsPart>();
			eventPart.Source = test.ToString();
			eventPart.OnInvalidate();  // Para que el GenerateObjectPart se llame mas tarde
		}
		/// <summary>
		/// Genera las variables del objeto
		/// </summary>
		public static List<string> GenerateVariables(FormDesignerPart part,
													 List<string> lastVariables,
													 out BaseCollection<FormVariable> newVariables,
													 out BaseCollection<FormVariable> deleteVariables,
													 out BaseCollection<FormVariable> sameVariables)

		{
			// The callee takes the same set before the delete set, which is the opposite of this
			// method's out-parameter order.
			Generator.Generator.GenerateVariablesForWebPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			return lastVariables;
		}

		/// <summary>
		/// Genera el layout del formulario de WEB Panels
		/// a partir de la definición creada por el diseñador.
		/// </summary>
		public static void GenerateWebForm(FormDesignerPart part)
		{
			// The control positions and code list are built first, then the cells, then the rows.
			// These are instance calls on the part with no arguments between them.
			part.CreateControlsPositionsAndCodeList();

			part.CreateWebFormCells();
			part.CreateWebFormRows();
		}
		#endregion
	}
}
