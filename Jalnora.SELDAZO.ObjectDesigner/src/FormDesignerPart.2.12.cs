/*
 * Runs the save-time pipeline of a designer part: it validates the part and its nodes, decides
 * whether the part's object needs regenerating, and regenerates it. GenerateObjectContent checks
 * authorization and imports image resources. It then creates or updates the objects that each
 * generating node asks for, updates the part's object, reports messages, and finally processes the
 * objects queued for removal. Designer-made objects are found through their references to the
 * part's object and a boolean property that marks them as generated. Any of them that no node
 * produced in this pass are queued through AddObjectToRemove. The static flag _importingResources
 * keeps resource import from re-entering itself and makes GenerateObjectContent return early while
 * an import is under way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;

using SDPanelObject = GarmeLin.WorkWithDevices.Objects.SDPanel;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[GuidAttribute("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Public Methods

		/// <summary>
		/// Starts from the base validation and returns it unchanged when GeneratorManager is null.
		/// The generator manager's check runs only if the base check passed. Every node is still
		/// validated through the non-short-circuit &amp;=, so each node reports its messages to
		/// output even after an earlier failure.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ValidateData(OutputMessages output)
		{
			bool validate = base.ValidateData(output);

			if (GeneratorManager == null)
				return validate;

			validate = validate && GetGeneratorManager().ValidateData(this);
			foreach (BaseDesignerNode node in GetNodesCollection(true))
				validate &= node.ValidateData(output);

			return validate;
		}

		/// <summary>
		/// Returns null unless the part's object is an SDPanelObject. When ToConnectPanel is set
		/// and the panel is open in the document manager, the open document's object is returned
		/// instead, so callers get the instance being edited; the as-cast yields null if that
		/// document holds another type.
		/// </summary>
		public KBObject SDPanel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!(this.KBObject is SDPanelObject))
					return null;

				SDPanelObject panel = this.KBObject as SDPanelObject;
				if (ToConnectPanel)
				{
					IGxDocument openDoc;
					if (UIServices.DocumentManager.IsOpenDocument(panel, out openDoc))
						panel = openDoc.Object as SDPanelObject;
				}
				return panel;
			}
		}

		/// <summary>
		/// Does nothing on a re-entrant call or on a read-only model. The flag is set before the
		/// generator manager prepares the import and is cleared in finally, so an exception does
		/// not leave later imports blocked.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			if (!_importingResources)
			{
				if (IsReadOnlyModel(part.Model))
					return;

				_importingResources = true;
				try
				{
					part.GetGeneratorManager().PrepareResourcesImport(part);

					IEnumerable<ResourceDefAttribute> resourceDefAttributes = part.GetGeneratorManager().GetResourcesDefinitionAttributes();
					foreach (ResourceDefAttribute resourceDefAttribute in resourceDefAttributes.Where(r => r.Type == ResourceTypes.Image))
					{
						// Each image definition names a model property that holds a version
						// string. The resource is imported only when that stored version is below
						// the definition's minimum: a stored 1.2 against a minimum of 1.3 imports,
						// while 1.3 against 1.3 does not. A null or malformed value makes the
						// Version constructor throw.
						if (new Version(part.KBObject.Model.GetPropertyValue<string>(resourceDefAttribute.Attribute)) < resourceDefAttribute.MinDesignerVersion)
							part.GetGeneratorManager().ImportResource(part.Model, resourceDefAttribute);
					}
				}
				finally
				{
					_importingResources = false;
				}
			}
		}

		/// <summary>
		/// Web panels listed in importedWebPanels are only released and never regenerated; any
		/// other part is regenerated only when ShouldUpdateObjectContents allows it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// Exclude web panels imported with the export/import mechanism so the web form designer does not update the object.
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}

			if (ShouldUpdateObjectContents(part))
				GenerateObjectContent(part);
		}

		/// <summary>
		/// Stops after notifying the generator manager when authorization fails, and returns
		/// silently while a resource import is in progress.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int errorCount = 0;
			string validationMsg = string.Empty;
			byte releaseAuthorization;
			BaseCollection<FormVariable> errors;
			BaseCollection<FormVariable> warnings;
			BaseCollection<FormVariable> formErrors;
			BaseCollection<MethodCode> compiletimeMethods;
			BaseCollection<MethodCode> runtimeMethods;
			BaseCollection<ReplaceMethod> methodsToReplace;

			// Check if it has Authorization permission to save.
			if (!HelperPol.CheckAuthorization(part.GetGeneratorManager().AuthorizationId, part.Model, out errorCount, out validationMsg, out releaseAuthorization))
			{
				part.GetGeneratorManager().NotifyUnauthorized(validationMsg, releaseAuthorization);
				return;
			}
			else if (_importingResources)
				return;

			ImportGeneratorResources(part);

			CommonServices.Output.StartSection("General");
			CommonServices.Output.Show();
			CommonServices.Output.AddLine(string.Format(Messages.DesignerUpdatingObject, part.KBObject.QualifiedName.ToString()));

			// For a dynamic layout generator, the root node's layout is refreshed only when the
			// part or its properties are dirty, so that generated objects are built from the
			// current layout.
			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				if (part.GetGeneratorManager().GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
					(part.RootNode as BaseDesignerDynamicLayoutRootNode).RefreshLayout();
			}

			(part.GetGeneratorManager() as Managers.GeneratorManager).UpdateTracker.StartUpdatingFormDesignerName(part);

			// Generated objects are created, updated or queued for removal before the part's
			// object itself is updated. The removal queue is processed only after the messages are
			// shown, inside the tracker's start and reset calls.
			UpdateGeneratedObjects(part);

			UpdateObject(part, true, out errors, out warnings, out formErrors, out compiletimeMethods, out runtimeMethods, out methodsToReplace);

			part.ShowMessages(errors, formErrors, warnings, compiletimeMethods, runtimeMethods, methodsToReplace);

			ProcessObjectsToRemove(part);

			(part.GetGeneratorManager() as Managers.GeneratorManager).UpdateTracker.ResetUpdatingFormDesignerName(part);
		}

		/// <summary>
		/// Tells the update tracker that the object was released, then releases it and resets the
		/// part's state. The argument must be a FormDesignerPart, or the cast throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GetGeneratorManager() as Managers.GeneratorManager).UpdateTracker.ReleasedKBObject((KBObjectPart)part);
			((FormDesignerPart)part).ReleaseObject();
			((FormDesignerPart)part).ResetState();
		}

		/// <summary>
		/// Requires a generator manager GUID and a writable model. A dirty designer part, or any
		/// dirty designer property, is enough. Otherwise only a WebPanel qualifies, and only when
		/// its web form part is dirty or has dirty properties.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool ShouldUpdateObjectContents(object part)
		{
			Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
			if (!generatorManagerGuid.HasValue)
				return false;

			if (IsReadOnlyModel(((FormDesignerPart)part).Model))
				return false;

			if (((FormDesignerPart)part).Dirty)
				return true;

			if (((FormDesignerPart)part).DirtyProperties.Count > 0)
				return true;

			if (!(((FormDesignerPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel))
				return false;

			WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
			if (webFormPart.Dirty)
				return true;

			return webFormPart.DirtyProperties.Count > 0;
		}

		/// <summary>
		/// Runs the static UpdateObject on this part and discards all six output collections;
		/// unlike GenerateObjectContent, it never passes them to ShowMessages.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateObject(bool preValidate)
		{
			BaseCollection<FormVariable> formVariables;
			BaseCollection<FormVariable> formErrors;
			BaseCollection<FormVariable> compiletimeFormVariables;
			BaseCollection<MethodCode> compiletimeMethods;
			BaseCollection<MethodCode> runtimeMethods;
			BaseCollection<ReplaceMethod> methodsToReplace;

			UpdateObject(this, preValidate, out formVariables, out formErrors, out compiletimeFormVariables, out compiletimeMethods, out runtimeMethods, out methodsToReplace);
		}

		#endregion

		#region Private Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject generatedObject in ListOfGeneratedObjects(part))
				ReleaseGeneratedObject(part, generatedObject);
		}

		/// <summary>
		/// Logs the release, moves the object under the parent of the part's object, and clears the
		/// designer-generated flag so ListOfGeneratedObjects stops finding it, then saves it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			CommonServices.Output.AddLine(string.Format(Messages.ReleasingGeneratedObject, ((KBObject)objectToRelease).TypeName, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).GetGeneratorManager().Name));
			((KBObject)objectToRelease).Parent = ((FormDesignerPart)part).KBObject.Parent;
			((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).Save();
		}

		/// <summary>
		/// Looks the object up by the generator's type and name within the module of the part's
		/// object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, Jalnora.SELDAZO.Common.Interop.IObjectGenerator objectGenerator)
		{
			return KBObject.Get(part.Model, objectGenerator.GetObjectType(), new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName()));
		}

		/// <summary>
		/// Keeps only the nodes that implement IGenerateObject, the only ones that supply object
		/// generators.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is Jalnora.SELDAZO.Common.Interop.IGenerateObject);
		}

		/// <summary>
		/// Collects every object that UpdateGeneratedObject saved, across all generators of all
		/// generating nodes. Designer-made objects missing from that collection are then queued for
		/// removal, so an object whose generator no longer produces it is dropped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjects(object part)
		{
			BaseCollection<KBObject> updatedObjects = new BaseCollection<KBObject>();
			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (Jalnora.SELDAZO.Common.Interop.IObjectGenerator objectGenerator in (node as Jalnora.SELDAZO.Common.Interop.IGenerateObject).GetObjectGenerators())
					UpdateGeneratedObject(part, node, objectGenerator, updatedObjects);
			}
			UpdateGeneratedObjectsToRemove(part, updatedObjects);
		}

		/// <summary>
		/// Keeps objects returned by GetReferencesTo that load, define the designer-generated
		/// property and have it set to true; references whose object cannot be loaded are skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> objectsOfPart = new BaseCollection<KBObject>();
			foreach (Jalnora.Udm.Framework.References.EntityReference reference in ((KBObjectPart)part).KBObject.GetReferencesTo(2))
			{
				KBObject obj = KBObject.Get(((KBObjectPart)part).Model, reference.From);
				if (obj != null && obj.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner") && obj.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
					objectsOfPart.Add(obj);
			}
			return objectsOfPart;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			// Compares against the objects saved in this pass; everything else the designer made
			// for this part is queued.
			foreach (KBObject kbObject in ListOfGeneratedObjects(part).Where(relation => !objectsToGenerate.Contains(relation)))
				((FormDesignerPart)part).AddObjectToRemove(kbObject);
		}

		/// <summary>
		/// Without a stored GUID for the generator's Id, the object is created. With one, it is
		/// loaded, renamed if its name differs from the generator's, and re-parented. Either way it
		/// is then updated from the generator, saved and added to generatedObjects. When the
		/// generator declines but a GUID is stored, the object, if found, is queued for removal and
		/// the node's GUID for that Id is reset.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject obj = null;
				// First we check if the object already exists and we are refactoring, in which case we check if we should update or create a new one
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator).Id) == null)
					obj = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				else
				{
					obj = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator).Id)));
					if (obj == null)
					{
						// A stored GUID whose object no longer exists leads to a new object
						// instead of a failure.
						obj = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						// Gives the recreated object the stored GUID, so the node's Id-to-GUID
						// link points to it again.
						obj.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator).Id));
					}

					if (obj.Name != ((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectRenaming, obj.TypeName, ((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator).GetObjectName(), obj.Name));
						obj.Name = ((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratedObjectUpdating, obj.TypeName, ((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator).GetObjectName()));
					}
					// Only objects reached through a stored GUID are re-parented here; objects
					// created in the first branch go through CreateOrUpdateNewObject alone.
					Generator.Generator.SetParentObject(part, obj);
				}

				Generator.Generator.UpdateKBObject(obj, objectGenerator);
				obj.Save();
				generatedObjects.Add(obj);
			}
			else if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator).Id) != null)
			{
				KBObject obj = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator).Id)));
				if (obj != null)
					((FormDesignerPart)part).AddObjectToRemove(obj);
				((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((Jalnora.SELDAZO.Common.Interop.IObjectGenerator)objectGenerator).Id);
			}
		}
		#endregion
	}
}
