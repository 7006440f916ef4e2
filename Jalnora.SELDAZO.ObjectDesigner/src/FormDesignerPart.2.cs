/*
 * Validates the designer part and drives its regeneration when its object is saved.
 * GenerateObjectContent checks authorization and refreshes generator resources, then runs the
 * generator, reconciles generated objects and updates the object before releasing it.
 * AfterSaveKBObject clears generator caches and releases view sources and designer-generated
 * objects. Generated objects are found through references of link type ObjectReferenceLinkType
 * whose source has GeneratedByDesigner set to true. The per-model flag
 * Globals.UpdatingDesignerResources is shared state: while it is true, GenerateObjectContent
 * returns early and ImportGeneratorResources does nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Util;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.ExternalApi;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, Jalnora.Architecture.Common.Objects.ISource
	{
		/// <summary>
		/// Link type passed to GetReferencesTo in ListOfGeneratedObjects; the From side of each
		/// such reference is a candidate generated object.
		/// </summary>
		private const int ObjectReferenceLinkType = 2;

		public override bool ValidateData(OutputMessages output)
		{
			// The result starts from OnGeneratorManagerMissing, so without a generator manager
			// that value is returned unchanged.
			bool bResult = OnGeneratorManagerMissing(output);

			//First, validate associated generator manager
			if (this.GeneratorManager == null)
				return bResult;
			bResult = bResult && GeneratorManager.ValidateGenerator(this.GetGeneratorManager(), this);

			//then, part nodes
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				// Because of &&, once any check fails the remaining nodes are skipped, so only the
				// first failing node writes messages to output.
				bResult = bResult && node.ValidateData(output);
			}

			return bResult;
		}
		public KBObject SDPanel
		{
			get {
				// Returns null when the part's object has no SDPanel parent.
				GarmeLin.WorkWithDevices.Objects.SDPanel sdPanelParent = null;
				if(!TryGetParentOfType(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel), out sdPanelParent))
					return null;

				IGxDocument sdPanelParentDoc;
				// If the panel is open in a document, the document's object is returned instead;
				// if that object is not an SDPanel, the as-cast yields null rather than the stored
				// parent.
				if(((IDocumentManagerService)Services.Base.GetService<IDocumentManagerService>()).IsOpenDocument(sdPanelParent, out sdPanelParentDoc))
					return sdPanelParentDoc.Object as GarmeLin.WorkWithDevices.Objects.SDPanel;

				return sdPanelParent;
			}
		}

		#region Generator resource
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// Local environments never install resources.
			if (part.KBObject.Model.EnvironmentType != EnvironmentType.Local)
			{
				// The model flag guards against reentry: while it is set, this method and
				// GenerateObjectContent both skip their work.
				if (!((CacheInModelProperty<bool>)Globals.UpdatingDesignerResources).GetValue(part.Model))
				{
					// The finally clears the flag even if an install throws, including a
					// FormatException from a malformed stored version.
					try
					{
						((CacheInModelProperty<bool>)Globals.UpdatingDesignerResources).SetValue(part.Model, true);
						((Property<LanviRaStatus>)LanviRaInstallationStatusProperty.Instance).SetValue(part.KBObject.Model, LanviRaStatus.Installed);

						IGeneratorManager generatorManager = (IGeneratorManager)part.GeneratorManager;
						generatorManager.InstallOrUpdateResources(part);
						// Only definitions that do not use an installed resource are checked; e.g.
						// a stored property "1.2" against an attribute Version 1.3 compares lower,
						// so that resource is reinstalled.
						foreach (ResourceDefAttribute resourceDefAttribute in generatorManager.GetResourcesDefinitionAttributes().Where(d => !d.UseInstalledResource))
						{
							if (new Version(part.KBObject.PropertiesObject.GetPropertyValue<string>(resourceDefAttribute.GetResourcePropertyInGXN())) < resourceDefAttribute.Version)
							{
								generatorManager.InstallOrUpdateResource(part.Model, resourceDefAttribute);
							}
						}
					}
					finally
					{
						((CacheInModelProperty<bool>)Globals.UpdatingDesignerResources).SetValue(part.Model, false);
					}
				}
			}
		}
		#endregion

		#region Pattern instance callbacks

		public static void OnSaveKBObject(FormDesignerPart part, Jalnora.Common.Collections.BaseCollection<Guid> importedWebPanels)
		{
			// Imported web panels are released rather than regenerated.
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
			}
			else
			{
				if (ShouldUpdateObjectContents(part))
					GenerateObjectContent(part);
			}
		}
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int numMessages;
			string authorizationMessageError;
			byte error;
			// An authorization failure shows its error and stops before any output or generation
			// happens.
			if (!HelperPol.CheckAuthorization(((GeneratorManager)part.GeneratorManager).AuthorizationProcedure, part.Model, out numMessages, out authorizationMessageError, out error))
			{
				((GeneratorManager)part.GeneratorManager).ShowAuthorizationError(authorizationMessageError, error);
				return;
			}

			if (((CacheInModelProperty<bool>)Globals.UpdatingDesignerResources).GetValue(part.Model))
				return;

			ImportGeneratorResources(part);

			// The General output is cleared on every run, so only the latest generation log
			// remains.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format("Generating {0}", part.KBObject.QualifiedName.ToString()));

			// Variables are synchronized from the root node only when something changed and the
			// generator uses a dynamic layout.
			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				if (((GeneratorManager)part.GeneratorManager).GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
					(part.RootNode as BaseDesignerDynamicLayoutRootNode).SynchronizeVariables();
			}

			(part.GeneratorManager as GeneratorManager).Generator.UpdateGenerator(part);
			// Generated objects are reconciled before UpdateObject, so objects no longer produced
			// are already queued for removal.
			UpdateGeneratedObjects(part);

			BaseCollection<FormVariable> variables;
			BaseCollection<FormVariable> variablesToRemove;
			BaseCollection<FormVariable> variablesToUpdate;
			BaseCollection<MethodCode> method;
			BaseCollection<MethodCode> methodToRemove;
			BaseCollection<ReplaceMethod> replaceMethod;
			// The out collections are gathered only so ShowMessages can report added, updated and
			// removed variables and methods.
			UpdateObject(part, true, out variables, out variablesToRemove, out variablesToUpdate, out method, out methodToRemove, out replaceMethod);

			part.ShowMessages(variables, variablesToUpdate, variablesToRemove, method, methodToRemove, replaceMethod);

			// ReleaseObjects runs before AfterGenerateObjectContent, so the generator's hook sees
			// the part after release.
			part.ReleaseObjects();
			(part.GeneratorManager as GeneratorManager).Generator.AfterGenerateObjectContent(part);
		}

		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).Generator.CleanCaches(part);
			((FormDesignerPart)part).ReleaseViewSources();
			ReleaseGeneratedObjects(part);
		}
		private static bool ShouldUpdateObjectContents(object part)
		{
			// Checks run in order. A part without a generator manager, or in a Local model, is
			// never regenerated. A dirty part or dirty properties trigger it. Otherwise only a
			// WebPanel whose WebFormPart changed does; e.g. a clean designer part on a WebPanel
			// with an edited web form returns true.
			if (!((FormDesignerPart)part).GeneratorManagerGuid.HasValue)
				return false;

			if (((FormDesignerPart)part).Model.EnvironmentType == EnvironmentType.Local)
				return false;

			if (((FormDesignerPart)part).Dirty || ((FormDesignerPart)part).DirtyProperties.Count > 0)
				return true;

			if (!(((FormDesignerPart)part).KBObject is WebPanel))
				return false;

			WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
			if (webFormPart.Dirty)
				return true;
			return webFormPart.DirtyProperties.Count > 0;
		}
		/// <summary>
		/// Overload that discards the change collections, for callers that need no messages.
		/// </summary>
		public void UpdateObject(bool preValidate)
		{
			BaseCollection<FormVariable> variables;
			BaseCollection<FormVariable> variablesToRemove;
			BaseCollection<FormVariable> variablesToUpdate;
			BaseCollection<MethodCode> method;
			BaseCollection<MethodCode> methodToRemove;
			BaseCollection<ReplaceMethod> replaceMethod;
			UpdateObject(this, preValidate, out variables, out variablesToRemove, out variablesToUpdate, out method, out methodToRemove, out replaceMethod);
		}

		#endregion

		#region Generated Objects

		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject objectToRelease in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, objectToRelease);
			}
		}

		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			// Each release is logged with the object's guid, its name and the generator manager's
			// name.
			CommonServices.Output.AddLine(string.Format("Release object : {0}-{1}. Owner : {2}", ((KBObject)objectToRelease).Guid, ((KBObject)objectToRelease).Name, ((GeneratorManager)((FormDesignerPart)part).GeneratorManager).Name));

			((KBObject)objectToRelease).Parent = ((FormDesignerPart)part).KBObject.Parent;
			((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).ReleaseObject();

		}

		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// Generated objects are looked up by type and by name within the module of the part's
			// object.
			return KBObject.Get(part.Model, objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module, objectGenerator.ObjectName));
		}



		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			// Only nodes implementing IGenerateObject produce objects; GetNodesCollection(true)
			// supplies the nodes walked.
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => (node is IGenerateObject));
		}

		/// <summary>
		/// For any object defined in the IGenerateObject interface, should create the object to given name and specify the guid to keep, replace or add the object generator and update the generated object properties.
		/// For any object generator already exist, should update the object generator to given guid and update the  generated object properties.
		/// Delete any object already generated that is no longer in the MemberObjectGenerators.
		/// </summary>
		private static void UpdateGeneratedObjects(object part)
		{
			// Collects every object that is still produced, so that UpdateGeneratedObjectsToRemove
			// can tell which older ones are obsolete.
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();

			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in ((IGenerateObject)node).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
				}
			}

			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);

		}

		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{

			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();

			foreach (EntityReference entityReference in ((FormDesignerPart)part).KBObject.GetReferencesTo(ObjectReferenceLinkType))
			{
				// References whose source object cannot be loaded are skipped.
				KBObject referenceObject = KBObject.Get(((FormDesignerPart)part).Model, entityReference.From);

				if (referenceObject != null)
				{
					// I only need to release the objects generated by Designer
					if (referenceObject.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner"))
					{
						if (referenceObject.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
							objectsToGenerate.Add(referenceObject);
					}
				}
			}
			return objectsToGenerate;
		}

		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			BaseCollection<KBObject> objectsAlreadyGenerated = ListOfGeneratedObjects(part);

			// Compares each existing generated object with every still-produced one through
			// ObjectsAreEqual. The objects that are no longer produced are only queued through
			// AddObjectToRemove and are not deleted here.
			foreach (KBObject objectAlreadyGenerated in objectsAlreadyGenerated.Where(obj => !objectsToGenerate.Any(o => Support.Common.Functions.ObjectsAreEqual(o, obj))))
			{
				((FormDesignerPart)part).AddObjectToRemove(objectAlreadyGenerated);
			}
		}

		#endregion
	}
}
