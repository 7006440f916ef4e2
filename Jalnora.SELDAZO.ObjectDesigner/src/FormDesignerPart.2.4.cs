/*
 * When its KB object is saved, this part regenerates the object's content and keeps track of the
 * objects the designer has produced. GenerateObjectContent checks authorization and imports newer
 * generator resources, guarded by a per-model flag. It then runs the generator's BeforeGenerate,
 * syncs generated objects, updates the object, shows messages, stores generator values and calls
 * AfterGenerate. Generated objects are found through references of link type 2 whose source
 * carries the "K2BObjectDesigner_GeneratedByDesigner" flag set to true. Objects the nodes no
 * longer produce are queued for removal and deleted in AfterSaveKBObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Common.Collections;
using GarmeLin.StructureTree;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Definition;
using Jalnora.SELDAZO.Common.DataStructures;
using System.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Common.Encoding;
using Artech.Common.Helpers.Structure;
using LanviRa.Utils;
using Artech.Common.Framework.Indexers;
using Artech.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Packages.Patterns;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Design;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.ObjectDesigner.Execution.FormGenerated;
using System.Reflection;
using Artech.Common.Helpers.IO;
using Artech.Common.Framework.Diagnostics;
using Artech.Common.Helpers.Types;
using Jalnora.SELDAZO.ObjectDesigner.Markup;
using Artech.Genexus.Common.Core;
using Jalnora.SELDAZO.ObjectDesigner.Views;
using Jalnora.SELDAZO.Common.HTML.Markup;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.CodeGenerator;
using Jalnora.SELDAZO.Common.CodeGeneratorHelper;
using Artech.Architecture.Common.Web.Html;
using Artech.Common.Misc;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Artech.Udm.Framework.Handlers;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using MI = System.Runtime.CompilerServices.MethodImplAttribute;
using MO = System.Runtime.CompilerServices.MethodImplOptions;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[Jalnora.Architecture.Common.Descriptors.KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : Jalnora.Architecture.Common.Objects.KBObjectPart, System.Xml.XPath.IXPathNavigable, Jalnora.Architecture.Common.Objects.IOptionalPart, Jalnora.Architecture.Common.Objects.ISource
	{
		/// <summary>
		/// Link type passed to GetReferencesTo on the part's KB object to find the objects this
		/// designer generated.
		/// </summary>
		private const int GeneratedObjectsLinkType = 2;
		
		[MI(MO.NoInlining)]
		public override bool ValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool l;
			// The generator manager is checked first; with no manager, node validation is skipped
			// entirely.
			l = ValidateGeneratorManager(output);
			if (this.GeneratorManager == null)
			{
				return l;
			}
			// The && short-circuits, so the manager's own ValidateData runs only if the first
			// check passed.
			l = l && GetGeneratorManager().ValidateData(this);
			// Nodes use &= rather than &&, so every node still validates and writes to output even
			// after an earlier failure.
			foreach (BaseDesignerNode l2 in this.GetNodesCollection(true))
			{
				l &= l2.ValidateData(output);
			}
			return l;
		}
		
		public KBObject SDPanel
		{
			[MI(MO.NoInlining)]
			get
			{
				// Only SDPanel objects yield a value; any other object type returns null.
				if (this.KBObject is SDPanel)
				{
					SDPanel aux = this.KBObject as SDPanel;
					// In UI mode an open document's object is preferred, so the property reflects
					// the editor's current, possibly unsaved, instance.
					if (IsUIMode() && Services.Base.Get<IDocumentManagerService>().IsOpenDocument(aux, out IGxDocument doc))
					{
						aux = doc.Object as SDPanel;
					}
					return aux;
				}
				else
				{
					return null;
				}
			}
		}
		
		[MI(MO.NoInlining)]
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// The per-model flag blocks re-entry while an import is running, and nothing is
			// imported during a model import.
			if (!Globals.UpdatingDesignerResources.GetValue(part.KBObject.Model) && !IsImportingModel(part.KBObject.Model))
			{
				try
				{
					// The flag is set before the work and reset in the finally block, so a failed
					// import cannot leave the model locked.
					Globals.UpdatingDesignerResources.SetValue(part.KBObject.Model, true);
					part.GeneratorManager.SetSourceModel(part);
					// Only resource definitions implementing INewObjectResourcesDefAttribute are
					// considered.
					var resources = from attr in part.GeneratorManager.GetResourcesDefinitionAttributes()
									where attr is INewObjectResourcesDefAttribute
									select attr;
					foreach (ResourceDefAttribute resourcesDefinition in resources)
					{
						// The installed version is read from a model property and parsed as a
						// Version; for example, installed "1.2" against a definition version of
						// 1.3 triggers the import, while an equal version skips it.
						if (new Version(part.KBObject.Model.GetPropertyValue<String>(resourcesDefinition.InstalledVersionPropertyName)) < resourcesDefinition.Version)
						{
							part.GeneratorManager.ImportResource(part.KBObject.Model, resourcesDefinition);
						}
					}
				}
				finally
				{
					Globals.UpdatingDesignerResources.SetValue(part.KBObject.Model, false);
				}
			}
		}
		
		[MI(MO.NoInlining)]
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// An object found in the imported web panel list is released rather than regenerated.
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}
			if (ShouldUpdateObjectContents(part))
			{
				GenerateObjectContent(part);
			}
		}
		
		[MI(MO.NoInlining)]
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			byte result;
			string resultMessage;
			// If authorization fails, the error is shown and no content is generated.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.GeneratorKMPackage, part.KBObject.Model, out int licenselimit, out resultMessage, out result))
			{
				part.GeneratorManager.ShowAuthorizationError(resultMessage, result);
			}
			else if (!Globals.UpdatingDesignerResources.GetValue(part.KBObject.Model))
			{
				ImportGeneratorResources(part);
				Services.Base.Get<IMessagesService>().SelectOutput("General");
				Services.Base.Get<IMessagesService>().Clear();
				Services.Base.Get<IMessagesService>().Write(string.Format(DesignerPackageResources.GeneratingObject, part.KBObject.QualifiedName.ToString()));
				// The dynamic layout is cleared only when the part or its properties changed and
				// the generator is a dynamic layout generator.
				if ((part.IsDirty || part.DirtyProperties.Count > 0) && part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					ClearDynamicLayout(part.GetNodesCollection(true).RootNode as BaseDesignerDynamicLayoutRootNode);
				}
				(part.GeneratorManager as GeneratorManager).Generator.BeforeGenerate(part);
				// Generated objects are synced before UpdateObject, so object updates run after
				// the set of generated objects is refreshed.
				UpdateGeneratedObjects(part);
				UpdateObject(part, true, out BaseCollection<FormVariable> formVariables, out BaseCollection<FormVariable> formExternalObjectsVariables, out BaseCollection<FormVariable> additionalFormVariables, out BaseCollection<MethodCode> methodsCode, out BaseCollection<MethodCode> externalObjectMethodeCode, out BaseCollection<ReplaceMethod> replaceMethod);
				part.ShowMessages(formVariables, additionalFormVariables, formExternalObjectsVariables, methodsCode, externalObjectMethodeCode, replaceMethod);
				UpdateObjectGeneratorValues(part);
				(part.GeneratorManager as GeneratorManager).Generator.AfterGenerate(part);
			}
		}

		/// <summary>
		/// Runs the generator's post-save step, then deletes the queued objects. The queue is
		/// cleared only after deletion, because clearing it first would leave nothing to delete.
		/// </summary>
		[MI(MO.NoInlining)]
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).Generator.AfterSaveKBObject((FormDesignerPart)part);
			DeleteObjectsToRemove(part);
			ClearObjectsToRemove(part);
		}
		
		[MI(MO.NoInlining)]
		private static bool ShouldUpdateObjectContents(object part)
		{
			// Returns false without a generator manager or during a model import. Otherwise it
			// returns true when the part or its properties are dirty.
			Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
			if (generatorManagerGuid == null)
			{
				return false;
			}
			if (IsImportingModel(((FormDesignerPart)part).Model))
			{
				return false;
			}
			if (((FormDesignerPart)part).IsDirty)
			{
				return true;
			}
			if (((FormDesignerPart)part).DirtyProperties.Count > 0)
			{
				return true;
			}
			// For a WebPanel, changes in its WebFormPart alone are also enough to trigger
			// regeneration.
			if (((FormDesignerPart)part).KBObject is WebPanel)
			{
				WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
				if (webFormPart != null && (webFormPart.IsDirty || webFormPart.DirtyProperties.Count > 0))
				{
					return true;
				}
			}
			return false;
		}

		[MI(MO.NoInlining)]
		public void UpdateObject(bool preValidate)
		{
			// Runs the full update on this part and discards all of the collected out values.
			UpdateObject(this, preValidate, out BaseCollection<FormVariable> formVariables, out BaseCollection<FormVariable> formExternalObjectsVariables, out BaseCollection<FormVariable> additionalFormVariables, out BaseCollection<MethodCode> methodsCode, out BaseCollection<MethodCode> externalObjectMethodeCode, out BaseCollection<ReplaceMethod> replaceMethod);
		}
		
		[MI(MO.NoInlining)]
		private static void ReleaseGeneratedObjects(object part)
		{
			// Releases every object currently listed as generated by this part, one at a time.
			foreach (KBObject generatedObject in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, generatedObject);
			}
		}
		
		[MI(MO.NoInlining)]
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			// Logs the release, detaches the object from the part's KB object and clears its
			// generated-by-designer flag. The final save persists the change, so
			// ListOfGeneratedObjects no longer returns the object.
			Services.Base.Get<IMessagesService>().Write(string.Format(DesignerPackageResources.ReleaseObject, Util.GetQualifiedName(objectToRelease), Util.GetType(objectToRelease), ((FormDesignerPart)part).GeneratorManager.Name));
			((KBObject)objectToRelease).Release(((Jalnora.Architecture.Common.Objects.KBObjectPart)part).KBObject);
			((Jalnora.Common.Properties.PropertiesObject)objectToRelease).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).Save();
		}
		
		[MI(MO.NoInlining)]
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// The object is looked up in the part's own module under the generator's name.
			return KBObject.Get(part.KBObject.Model, objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module, objectGenerator.Name));
		}

		[MI(MO.NoInlining)]
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return from node in ((FormDesignerPart)part).GetNodesCollection(true)
					   where node is IGenerateObject
					   select node;
		}
		
		[MI(MO.NoInlining)]
		private static void UpdateGeneratedObjects(object part)
		{
			// The collection is passed to every UpdateGeneratedObject call, then compared with the
			// objects currently marked as generated.
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();
			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator generatorItem in ((IGenerateObject)node).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, generatorItem, objectsToGenerate);
				}
			}
			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}
		
		[MI(MO.NoInlining)]
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> listObjects = new BaseCollection<KBObject>();
			// Each reference's From entity is loaded from the part's model. Entries that no longer
			// exist, or that lack the property or have it set to false, are skipped.
			foreach (EntityReference reference in ((Jalnora.Udm.Framework.Entity)((Jalnora.Architecture.Common.Objects.KBObjectPart)part).KBObject).GetReferencesTo(GeneratedObjectsLinkType))
			{
				KBObject objFrom = KBObject.Get(((Jalnora.Architecture.Common.Objects.KBObjectPart)part).Model, reference.From);
				if (objFrom != null && objFrom.ContainsPropertyDefinition("K2BObjectDesigner_GeneratedByDesigner") && objFrom.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
				{
					listObjects.Add(objFrom);
				}
			}
			return listObjects;
		}
		
		[MI(MO.NoInlining)]
		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			BaseCollection<KBObject> listObjects = ListOfGeneratedObjects(part);
			// Objects still marked as generated but absent from the current generation set are
			// queued for removal, not deleted here; deletion happens after the save.
			foreach (KBObject objFrom in from objFrom in listObjects
										where !objectsToGenerate.Contains(objFrom)
										select objFrom)
			{
				((FormDesignerPart)part).AddObjectToRemove(objFrom);
			}
		}
	}
}
