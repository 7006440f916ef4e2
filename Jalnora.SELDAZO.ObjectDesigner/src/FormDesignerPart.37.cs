/*
 * Validates the designer part and runs the generation pass that turns designer nodes into model
 * objects. On save, OnSaveKBObject either releases the object or, when ShouldUpdateObjectContents
 * finds changes, calls GenerateObjectContent. That method checks authorization, imports resources,
 * prepares the generator, updates the object, reports messages, syncs generated objects and
 * finishes the generator. UpdateGeneratedObjects creates, renames or updates one object per node
 * generator, then queues for removal any flagged object that was generated earlier but not in this
 * run. AfterSaveKBObject later deletes the queued objects, so the queue is state shared between
 * the generation and post-save steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using GarmeLin.WorkWithDevices.Objects;

using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description="Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ValidateData(OutputMessages output)
		{
			// The result starts from the generation check. When there is no generator manager,
			// that check alone is returned.
			bool retValue = ValidateGenerationShouldBeDone(output);
			if (GeneratorManager != null)
			{
				// The && short-circuits, so the manager's object validation is skipped once the
				// earlier check has failed.
				retValue = retValue && GetGeneratorManager().ValidateObject(this);
				foreach (BaseDesignerNode node in this.GetNodesCollection(true))
				{
					// The bool &= evaluates both operands, so every node still validates and
					// writes its messages to output even after a failure.
					retValue &= node.Validate(output);
				}
			}
			return retValue;
		}
		
		
		/// <summary>
		/// Returns null unless the owning object is an SDPanel.
		/// </summary>
		public KBObject SDPanel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!(this.KBObject is SDPanel))
				{
					return null;
				}
				SDPanel result = this.KBObject as SDPanel;
				IGxDocument gxDocument = null;
				// When UI services are running and the object is open as a document, the
				// document's SDPanel instance is returned instead of the part's own.
				if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(result, out gxDocument))
				{
					result = gxDocument.Object as SDPanel;
				}
				return result;
			}
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ImportGeneratorResources(object part)
		{
			FormDesignerPart designerPart = (FormDesignerPart)part;
			// When this flag is set, no resources are imported at all.
			if (Misc.BIsGxv19u11)
			{
				return;
			}
			designerPart.GeneratorManager.ImportAllResources(designerPart);
			// Only definitions accepted by ShouldImportResource are version-checked after the full
			// import.
			IEnumerable<ResourceDefAttribute> resourceDefs = ((IGeneratorManager)designerPart.GeneratorManager).GetResourcesDefinitionAttributes().Where((ResourceDefAttribute resourceDef) => designerPart.ShouldImportResource(resourceDef));
			foreach (ResourceDefAttribute resourceDef in resourceDefs)
			{
				// A definition is imported again only when the model's stored version, read from
				// the property named by VersionProperty, is older. For example, stored "1.2"
				// against definition 1.3 imports, while stored "1.3" is skipped.
				if (new Version(((PropertiesObject)designerPart.KBObject.Model).GetPropertyValue<string>(resourceDef.VersionProperty)) < resourceDef.Version)
				{
					designerPart.GeneratorManager.ImportResource(designerPart.Model, resourceDef);
				}
			}
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// An object whose Guid is in the imported set is released instead of regenerated. A
			// null set means no object is released.
			if (importedWebPanels != null && importedWebPanels.Contains(((KBObject)part.KBObject).Guid))
			{
				part.ReleaseObject();
			}
			else
			{
				if (FormDesignerPart.ShouldUpdateObjectContents(part))
				{
					FormDesignerPart.GenerateObjectContent(part);
				}
			}
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int authorizedNumber = 0;
			string xpropertyName = string.Empty;
			// If authorization fails, only the message is shown and generation stops before any
			// resources are imported or anything is logged.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.PackagePrefixNumber, (KBModel)part.Model, out authorizedNumber, out xpropertyName))
			{
				part.GeneratorManager.ShowAuthorizationMessage(xpropertyName);
				return;
			}
			FormDesignerPart.ImportGeneratorResources(part);
			// The "General" output is cleared so the run's log begins with the start line.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.startedDesignerGeneration, part.KBObject.QualifiedName.ToString()));
			// With unsaved part changes and a dynamic layout generator, the root node processes
			// the changed properties before PrepareGeneration runs.
			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				if (FormDesignerPart.GetLayoutGeneratorType(part.GeneratorManager) == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					(part.RootNode as BaseDesignerDynamicLayoutRootNode).ProcessPropertiesChangedAfterGeneration();
				}
			}
			(part.GeneratorManager as GeneratorManager).Generator.PrepareGeneration(part);
			FormDesignerPart.GenerateParameters(part);
			BaseCollection<FormVariable> var;
			BaseCollection<FormVariable> local;
			BaseCollection<FormVariable> generated;
			BaseCollection<MethodCode> textBlocks;
			BaseCollection<MethodCode> helpBlocks;
			BaseCollection<ReplaceMethod> replacedEvents;
			// UpdateObject fills the six collections that ShowMessages then reports.
			FormDesignerPart.UpdateObject(part, out var, out local, out generated, out textBlocks, out helpBlocks, out replacedEvents);
			part.ShowMessages(var, generated, local, textBlocks, helpBlocks, replacedEvents);
			// Generated objects are synced after the object update and before FinishGeneration.
			FormDesignerPart.UpdateGeneratedObjects(part);
			(part.GeneratorManager as GeneratorManager).Generator.FinishGeneration(part);
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).Generator.AfterSaveKBObject(part);
			// Objects queued for removal during generation are deleted only here, after the owning
			// object has been saved.
			FormDesignerPart.DeleteObjectsToRemove(part);
			FormDesignerPart.AddRecalculateProceduresTask(part);
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ShouldUpdateObjectContents(object part)
		{
			FormDesignerPart designerPart = (FormDesignerPart)part;
			Guid? guid = designerPart.GeneratorManagerGuid;
			// Checks run in order. With no generator manager Guid, or while the model is
			// importing, nothing is regenerated, even if the part is dirty.
			if (!guid.HasValue)
			{
				return false;
			}
			if (FormDesignerPart.IsImporting(designerPart.Model))
			{
				return false;
			}
			if (designerPart.Dirty || designerPart.DirtyProperties.Count > 0)
			{
				return true;
			}
			// Only web panels also look at their web form part. An edited web form with an
			// unchanged designer returns true for a WebPanel and false for an SDPanel.
			if (!(designerPart.KBObject is WebPanel))
			{
				return false;
			}
			WebFormPart webFormPart = designerPart.KBObject.Parts.Get<WebFormPart>();
			if (webFormPart.Dirty)
			{
				return true;
			}
			return webFormPart.DirtyProperties.Count > 0;
		}
		
		
		/// <summary>
		/// Runs the same object update as generation but discards every collected result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateObject()
		{
			BaseCollection<FormVariable> varNoLocals;
			BaseCollection<FormVariable> varLocals;
			BaseCollection<FormVariable> varGenerated;
			BaseCollection<MethodCode> textBlocks;
			BaseCollection<MethodCode> helpBlocks;
			BaseCollection<ReplaceMethod> replacedEvents;
			FormDesignerPart.UpdateObject(this, out varNoLocals, out varLocals, out varGenerated, out textBlocks, out helpBlocks, out replacedEvents);
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject item in FormDesignerPart.ListOfGeneratedObjects(part))
			{
				FormDesignerPart.ReleaseGeneratedObject(part, item);
			}
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			KBObject releasedObject = (KBObject)objectToRelease;
			FormDesignerPart designerPart = (FormDesignerPart)part;
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectReleasing, releasedObject.TypeName, releasedObject.Name, designerPart.GeneratorManager.Name));
			// A released object is moved under the designer object's parent and loses its
			// generated flag, so ListOfGeneratedObjects no longer returns it.
			releasedObject.Parent = designerPart.KBObject.Parent;
			releasedObject.SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
			releasedObject.Save();
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// Looks up the object by the generator's type and name in the same module as the
			// part's object.
			return (KBObject)((KBModel)part.Model).Get(objectGenerator.Type, new QualifiedName(((KBObject)part.KBObject).Module, objectGenerator.GetObjectName()));
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart)part).GetNodesCollection(true).Where((BaseDesignerNode node) => node is IGenerateObject);
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjects(object part)
		{
			// Collects every object saved in this run. These objects form the keep-list for the
			// removal step.
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();
			foreach (BaseDesignerNode node in FormDesignerPart.GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in (node as IGenerateObject).GetObjectGenerators())
				{
					FormDesignerPart.UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
				}
			}
			FormDesignerPart.UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> baseCollection = new BaseCollection<KBObject>();
			// Walks the entities that reference the part's object and keeps only those whose
			// "K2BObjectDesigner_GeneratedByDesigner" property is true.
			using (IEnumerator<EntityReference> enumerator = ((Entity)((KBObjectPart)part).KBObject).GetReferencesTo(2).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					EntityReference current = enumerator.Current;
					KBObject kBObject = KBObject.Get(((KBObjectPart)part).Model, current.From);
					if (((PropertiesObject)kBObject).GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
					{
						baseCollection.Add(kBObject);
					}
				}
			}
			return baseCollection;
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			BaseCollection<KBObject> objectsToExclude = FormDesignerPart.ListOfGeneratedObjects(part);
			// Set difference by Guid. If A, B and C were generated earlier and this run produced A
			// and C, only B is queued for removal.
			IEnumerable<KBObject> enumerable = from objectToExclude in objectsToExclude
			where !objectsToGenerate.Any((KBObject objectToGenerate) => objectToGenerate.Guid == objectToExclude.Guid)
			select objectToExclude;
			foreach (KBObject current in enumerable)
			{
				((FormDesignerPart)part).AddObjectToRemove(current);
			}
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject kBObject = null;
				// A node with no stored Guid for this generator id gets a newly created object.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					kBObject = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					kBObject = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (kBObject == null)
					{
						// If the stored Guid no longer resolves, the object is created again and
						// given the stored Guid, so the node's id-to-Guid mapping stays valid.
						kBObject = FormDesignerPart.CreateOrUpdateNewObject(part, node, objectGenerator, false);
						((Entity)kBObject).Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					// When the generator's name differs from the object's name, the object is
					// renamed and the log shows the new name, then the old one.
					if (((Entity)kBObject).Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, kBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), ((Entity)kBObject).Name));
						((Entity)kBObject).Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, kBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}
					// Existing objects are re-parented on every run, and so are recreated ones.
					Generator.Generator.SetParentObject(part, kBObject);
				}
				// All three cases converge here. The object is filled from the generator, saved,
				// and recorded as kept.
				Generator.Generator.UpdateKBObject(kBObject, objectGenerator);
				((Entity)kBObject).Save();
				generatedObjects.Add(kBObject);
			}
			else
			{
				// When the generator no longer produces an object, any earlier one is queued for
				// removal and the node's mapping is reset, so a later run would create a fresh
				// object.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
				{
					KBObject kBObject2 = KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (kBObject2 != null)
					{
						((FormDesignerPart)part).AddObjectToRemove(kBObject2);
					}
					((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
				}
			}
		}
	}
}
