/*
 * Validates a designer part and, when its object is saved, regenerates that object's content and
 * the extra KB objects its nodes produce. OnSaveKBObject either releases the part for imported web
 * panels or, when ShouldUpdateObjectContents finds changes, calls GenerateObjectContent.
 * GenerateObjectContent checks authorization, imports resources, loads the repository, runs
 * UpdateObject, reports messages, reconciles generated objects and saves the repository back.
 * Generated objects are tracked both by GUIDs stored per generator id on nodes and by the
 * GeneratedByDesigner flag on objects referencing the part's object.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using GarmeLin.WorkWithDevices.Objects;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.ObjectDesigner {
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource {
		/// <summary>
		/// Generator checks run only when a GeneratorManager is set. The &amp;&amp; skips
		/// CanOpenThisObject once base validation failed, while &amp;= still runs every node's
		/// ValidateNodes so each node writes its messages.
		/// </summary>
		public override bool ValidateData(OutputMessages output) {
			bool isValid = base.ValidateData(output);

			if (this.GeneratorManager != null) {
				//valido que el generador acepte el objeto
				isValid = isValid && this.GetGeneratorManager().CanOpenThisObject(this);

				foreach (BaseDesignerNode currentNode in GetNodesCollection(true)) {
					isValid &= currentNode.ValidateNodes(output);
				}
			}
			return isValid;
		}
		/// <summary>
		/// Returns null unless the owning object is an SDPanel; if the document manager has it
		/// open, the open document's object is returned instead of the stored instance.
		/// </summary>
		public KBObject SDPanel {
			get {
				if (!(this.KBObject is SDPanel)) {
					return null;
				}
				SDPanel sdPanel = this.KBObject as SDPanel;
				IGxDocument sdDoc;
				if (((IDocumentManagerService)CommonServices.DocumentManager).IsOpenDocument(sdPanel, out sdDoc)) {
					sdPanel = sdDoc.Object as SDPanel;
				}
				return sdPanel;
			}
		}

		/// <summary>
		/// After the base import, each definition kept by ConditionVersionToLaunchImport is
		/// imported into the model only if its version is newer than the part's GeneratorVersion
		/// property, e.g. a stored "1.2" against a definition at "1.3".
		/// </summary>
		private static void ImportGeneratorResources(object part) {
			FormDesignerPart fDPart = (FormDesignerPart)part;
			((IGeneratorManager)fDPart.Manager).ImportResources(fDPart);
			IEnumerable<ResourceDefAttribute> resourcesDefAttributeWithUpdateVersion = ((IGeneratorManager)fDPart.Manager).GetResourcesDefinitionAttributes().Where(resourceDef => ConditionVersionToLaunchImport(fDPart, resourceDef));
			foreach (ResourceDefAttribute resourceDef in resourcesDefAttributeWithUpdateVersion) {
				if (fDPart.Properties.GetPropertyValue<string>(FormDesignerPart.GeneratorVersion).ToVersion() < resourceDef.version.ToVersion()) {
					((IGeneratorManager)fDPart.Manager).ImportResources(fDPart.Model, resourceDef);
				}
			}
		}
		/// <summary>
		/// A null importedWebPanels means no imported panels, so only the change check decides
		/// whether content is regenerated.
		/// </summary>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels) {
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid)) {
				part.ReleaseObject();
			} else {
				if (ShouldUpdateObjectContents(part))
					GenerateObjectContent(part);
			}
		}
		/// <summary>
		/// On failed authorization nothing is generated and the version returned by the check goes
		/// to the not-authorized message.
		/// </summary>
		public static void GenerateObjectContent(FormDesignerPart part) {
			string lastGeneratorVersion = string.Empty;
			int iCode = 0;
			if (HelperPol.CheckAuthorization(part.Manager.Name, part.Model, out iCode, out lastGeneratorVersion)) {
				ImportGeneratorResources(part);
				CommonServices.Output.SelectOutput("General");
				CommonServices.Output.Show();
				CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerBegin, part.KBObject.QualifiedName.ToString()));
				// For dynamic-layout generators with pending changes, the SD part is synced from
				// the root node before the repository is loaded into the part.
				if (part.Dirty || part.DirtyProperties.Count > 0) {
					if (part.Manager.Type == ObjectDesignerGeneratorType.DynamicLayoutGenerator) {
						(part.RootNode as BaseDesignerDynamicLayoutRootNode).UpdateSDPart();
					}
				}
				((GeneratorManager)part.Manager).Repository.GetPartRepository(part);
				// Messages are cleared first so ShowMessages reports only this run's collections.
				part.ClearMessages();
				BaseCollection<FormVariable> completePrivateVariables;
				BaseCollection<FormVariable> completeSessionVariables;
				BaseCollection<FormVariable> completeSubroutineVariables;
				BaseCollection<MethodCode> methods;
				BaseCollection<MethodCode> methodControlsInvokingDesigner;
				BaseCollection<ReplaceMethod> replaceMethods;
				UpdateObject(part, out completePrivateVariables, out completeSessionVariables, out completeSubroutineVariables, out methods, out methodControlsInvokingDesigner, out replaceMethods);
				part.ShowMessages(completePrivateVariables, completeSubroutineVariables, completeSessionVariables, methods, methodControlsInvokingDesigner, replaceMethods);
				// Generated objects are reconciled before the repository is saved back into the
				// part.
				UpdateGeneratedObjects(part);
				((GeneratorManager)part.Manager).Repository.SaveRepositoryInPart(part);
			} else {
				part.Manager.ShowNotAuthorizedMessage(lastGeneratorVersion);
			}
		}

		/// <summary>
		/// The repository hook runs first, then the part is saved, and generator instances are
		/// freed last.
		/// </summary>
		internal static void AfterSaveKBObject(object part) {
			((GeneratorManager)((FormDesignerPart)part).Manager).Repository.AfterKBObjectSave(part);
			((FormDesignerPart)part).Save();
			((FormDesignerPart)part).FreeObjectGenerators();
		}

		/// <summary>
		/// No bound generator or an importing model means no update; any dirty data or properties
		/// on this part mean an update. For a web panel, edits only in its WebFormPart also return
		/// true.
		/// </summary>
		private static bool ShouldUpdateObjectContents(object part) {
			if (((FormDesignerPart)part).GeneratorManagerGuid == null) return false;
			if (IsModelInImportProcess(((FormDesignerPart)part).Model)) return false;
			if (((FormDesignerPart)part).Dirty) return true;
			if (((FormDesignerPart)part).DirtyProperties.Count > 0) return true;
			if (!(((FormDesignerPart)part).KBObject is WebPanel)) {
				return false;
			}
			WebFormPart part3 = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
			if (part3.Dirty) return true;
			return part3.DirtyProperties.Count > 0;
		}

		/// <summary>
		/// Runs the full update on this part and discards the collected variables and methods, so
		/// no messages are shown.
		/// </summary>
		public void UpdateObject() {
			BaseCollection<FormVariable> completePrivateVariables;
			BaseCollection<FormVariable> completeSessionVariables;
			BaseCollection<FormVariable> completeSubroutineVariables;
			BaseCollection<MethodCode> methods;
			BaseCollection<MethodCode> methodControlsInvokingDesigner;
			BaseCollection<ReplaceMethod> replaceMethods;
			UpdateObject(this, out completePrivateVariables, out completeSessionVariables, out completeSubroutineVariables, out methods, out methodControlsInvokingDesigner, out replaceMethods);
		}

		/// <summary>
		/// Each released object is logged, moved to the parent of the part's object, has its
		/// GeneratedByDesigner flag cleared and is saved, so ListOfGeneratedObjects no longer
		/// returns it.
		/// </summary>
		private static void ReleaseGeneratedObjects(object part) {
			foreach (KBObject oldObject in ListOfGeneratedObjects(part)) {
				ReleaseGeneratedObject(part, oldObject);
			}
		}

		private static void ReleaseGeneratedObject(object part, object objectToRelease) {
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectReleasing, ((KBObject)objectToRelease).TypeName, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).Manager.Description));
			((KBObject)objectToRelease).Parent = ((FormDesignerPart)part).KBObject.Parent;
			((KBObject)objectToRelease).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).Save();
		}

		/// <summary>
		/// The lookup uses the module of the part's object, so an object with the same name in
		/// another module is not matched.
		/// </summary>
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator) {
			return (KBObject)part.Model.Objects.Get(objectGenerator.GetObjectType(), new QualifiedName(
						part.KBObject.Module,
						objectGenerator.GetObjectName()));
		}

		/// <summary>
		/// Only nodes implementing IGenerateObject produce objects.
		/// </summary>
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part) {
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		/// <summary>
		/// Every object saved in this pass is collected so old generated objects that were not
		/// produced again can be queued for removal.
		/// </summary>
		private static void UpdateGeneratedObjects(object part) {
			BaseCollection<KBObject> newGeneratedObjects = new BaseCollection<KBObject>();
			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part)) {
				foreach (IObjectGenerator objectGenerator in ((IGenerateObject)node).GetObjectGenerators()) {
					UpdateGeneratedObject(part, node, objectGenerator, newGeneratedObjects);
				}
			}
			UpdateGeneratedObjectsToRemove(part, newGeneratedObjects);
		}

		/// <summary>
		/// A referencing object counts as previously generated only when its GeneratedByDesigner
		/// flag is true.
		/// </summary>
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part) {
			BaseCollection<KBObject> oldGeneratedObjects = new BaseCollection<KBObject>();
			foreach (EntityReference entityReference in ((KBObjectPart)part).KBObject.GetReferencesTo(2)) {
				KBObject referencedObject = KBObject.Get(((KBObjectPart)part).Model, entityReference.From);
				if (referencedObject.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
					oldGeneratedObjects.Add(referencedObject);
			}
			return oldGeneratedObjects;
		}

		/// <summary>
		/// Removal is only queued through AddObjectToRemove, not performed here.
		/// </summary>
		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate) {
			BaseCollection<KBObject> oldGeneratedObjects = ListOfGeneratedObjects(part);
			foreach (KBObject obj in oldGeneratedObjects.Where(oldObject => !objectsToGenerate.Contains(oldObject))) {
				((FormDesignerPart)part).AddObjectToRemove(obj);
			}
		}

		/// <summary>
		/// When generation is wanted, a missing stored GUID creates a new object, and a stored GUID
		/// whose object is gone recreates it. An existing object is renamed if the generator's name
		/// changed, then reparented. Each path applies the generator content, saves and records the
		/// object.
		/// </summary>
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects) {
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject()) {
				KBObject newObject = null;
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null) {
					newObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				} else {
					newObject = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (newObject == null) {
						newObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						// The stored GUID is forced onto the recreated object so the node's id
						// still points to it.
						newObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					if (newObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName()) {
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, newObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), newObject.Name));
						newObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					} else {
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, newObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}
					Generator.Generator.SetParentObject(part, newObject);
				}
				Generator.Generator.UpdateKBObject(newObject, objectGenerator);
				newObject.Save();
				generatedObjects.Add(newObject);
				return;
			}

			// When generation is no longer wanted, an existing old object is queued for removal,
			// and the stored GUID is reset either way, so a later run takes the create path.
			if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null) {
				KBObject oldObject = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
				if (oldObject != null) {
					((FormDesignerPart)part).AddObjectToRemove(oldObject);
				}
				((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
			}
		}
	}
}
