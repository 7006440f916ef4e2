/*
 * Handles validation, saving and generated-object upkeep for a designer part attached to a KB
 * object. On save, OnSaveKBObject either releases the part when its object is in the imported
 * list, or regenerates content through GenerateObjectContent when the part, or a web panel's web
 * form, has changed. Generation runs only after an authorization check, imports generator
 * resources, and wraps UpdateObject between the generator's BeforeUpdateObject and
 * AfterUpdateObject hooks. After the save, AfterSaveKBObject releases previously generated
 * objects, then creates or updates one object per active object generator and queues the rest for
 * removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using System.Runtime.InteropServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Architecture.UI.Framework;
using Artech.Common.Collections;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Encoding;
using LanviRa.Resources;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Collections;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Descriptor validation runs first, and when no generator manager is set its result is
		/// returned alone.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			bool result = ObjectDescriptorValidations.Validate(this, output);

			if (GeneratorManager == null)
				return result;

			// The generator's own validation runs only if descriptor validation passed; otherwise
			// the result becomes false without calling it.
			result = result ? ((IGeneratorManager)GetGeneratorManager()).ValidateData(this) : false;
			// Every node is validated even after a failure, so all node messages reach the output;
			// the &= keeps the result false once any check fails.
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				result &= node.ValidateData(output);
			}

			return result;
		}

		/// <summary>
		/// Yields null unless the parent object is an SDPanel; when that panel is open in a
		/// document, the document's instance is returned instead of the part's parent.
		/// </summary>
		public KBObject SDPanel
		{
			get
			{
				if (this.ParentKBObject is SDPanel)
				{
					SDPanel sdPanel = this.ParentKBObject as SDPanel;
					IGxDocument document;
					if (KBService.GetService<IDocumentManagerService>().IsOpenDocument(sdPanel, out document))
					{
						// If the open document's object is not an SDPanel, the as-cast makes the
						// property return null.
						sdPanel = document.Object as SDPanel;
					}
					return sdPanel;
				}

				return null;
			}
		}

		/// <summary>
		/// Loads the generator's resource definitions, then adds to the model each resource with a
		/// DefaultKBVersion that is newer than the version stored in the KB property of the same
		/// name.
		/// </summary>
		private static void ImportGeneratorResources(object part)
		{
			FormDesignerPart designerPart = (FormDesignerPart)part;

			((IGeneratorManager)designerPart.GetGeneratorManager()).LoadResourcesDefinition(designerPart);

			foreach (var resource in ((IGeneratorManager)designerPart.GetGeneratorManager()).GetResourcesDefinitionAttributes().Where(p => p.DefaultKBVersion != null))
			{
				// The KB property must hold a string that Version can parse; for example, a stored
				// "1.2" against a default of 1.3 compares lower, so the resource is added.
				if (new Version(((PropertiesObject)designerPart.KBObject.KB.Properties).GetPropertyValue<string>(resource.Name)) < resource.DefaultKBVersion)
				{
					((IGeneratorManager)designerPart.GetGeneratorManager()).AddResourceDef(designerPart.Model, resource);
				}
			}
		}

		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// Objects in the imported list skip regeneration entirely and are only released.
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}

			if (ShouldUpdateObjectContents(part))
				GenerateObjectContent(part);
		}

		public static void GenerateObjectContent(FormDesignerPart part)
		{
			string output = string.Empty;

			// The authorization result decides the branch; on failure the text returned in output
			// is passed to ShowAuthorizationMessage.
			if (HelperPol.CheckAuthorization(((IGeneratorManager)part.GetGeneratorManager()).GetObjectGuid(), part.Model, out int _, out output))
			{
				ImportGeneratorResources(part);
				CommonServices.Output.SelectOutput("General");
				CommonServices.Output.Show();
				CommonServices.Output.AddLine(LanviRa.Resources.Messages.ApplyingDesignerTo + part.KBObject.QualifiedName.ToString());

				// The dynamic layout designer runs only when the part or its properties changed
				// and the generator is of the dynamic layout type.
				if (part.IsDirtyObject() || part.DirtyProperties.Count > 0)
				{
					if (((IGeneratorManager)part.GetGeneratorManager()).GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
					{
						(part.GetRootNode() as BaseDesignerDynamicLayoutRootNode).ExecuteDesigner();
					}
				}

				(part.GetGeneratorManager() as GeneratorManager).Generator.BeforeUpdateObject(part);
				// Nodes are initialized before UpdateObject collects variable and event changes,
				// and refreshed only after those changes are reported.
				part.InitializeNodes();
				UpdateObject(part, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> noLongerUsedVariables, out BaseCollection<FormVariable> cantDeleteVariables, out BaseCollection<MethodCode> newEvents, out BaseCollection<MethodCode> noLongerUsedEvents, out BaseCollection<ReplaceMethod> replaceMethods);
				part.ShowMessages(newVariables, cantDeleteVariables, noLongerUsedVariables, newEvents, noLongerUsedEvents, replaceMethods);
				part.RefreshNodes();
				(part.GetGeneratorManager() as GeneratorManager).Generator.AfterUpdateObject(part);
			}
			else
			{
				((IGeneratorManager)part.GetGeneratorManager()).ShowAuthorizationMessage(output);
			}
		}

		/// <summary>
		/// The generator hook runs first, then the flagged generated objects are released, and only
		/// then are objects regenerated and stale ones queued for removal.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GetGeneratorManager() as GeneratorManager).Generator.AfterSaveKBObject(part);

			ReleaseGeneratedObjects(part);

			UpdateGeneratedObjects(part);
		}

		/// <summary>
		/// Returns false without a generator manager GUID or with a read-only model; otherwise true
		/// when the part is dirty or, for a web panel, when its web form part is dirty.
		/// </summary>
		private static bool ShouldUpdateObjectContents(object part)
		{
			Guid? managerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
			if (!managerGuid.HasValue)
				return false;

			if (((KBObjectPart)part).Model.IsReadOnly)
				return false;

			if (((FormDesignerPart)part).IsDirtyObject() || ((PropertiesObject)part).DirtyProperties.Count > 0)
			{
				return true;
			}

			if (((KBObjectPart)part).KBObject is WebPanel)
			{
				WebFormPart webFormPart = ((KBPartCollection<KBObject, KBObjectPart>)((KBObjectPart)part).KBObject.Parts).Get<WebFormPart>();
				if (webFormPart.IsDirtyObject())
					return true;

				return ((PropertiesObject)webFormPart).DirtyProperties.Count > 0;
			}
			return false;
		}

		/// <summary>
		/// Runs the same update as GenerateObjectContent but discards the collected changes, so no
		/// messages are shown and no hooks or authorization check run.
		/// </summary>
		public void UpdateObject()
		{
			BaseCollection<FormVariable> newVariables;
			BaseCollection<FormVariable> noLongerUsedVariables;
			BaseCollection<FormVariable> cantDeleteVariables;
			BaseCollection<MethodCode> newEvents;
			BaseCollection<MethodCode> noLongerUsedEvents;
			BaseCollection<ReplaceMethod> replaceMethods;

			UpdateObject(this, out newVariables, out noLongerUsedVariables, out cantDeleteVariables, out newEvents, out noLongerUsedEvents, out replaceMethods);
		}

		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject generatedObject in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, generatedObject);
			}
		}

		/// <summary>
		/// Logs the unlock, pins the object to the part's object model, clears its
		/// generated-by-designer flag and releases it.
		/// </summary>
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.UnlockingGeneratedObject, ((KBObject)objectToRelease).TypeName, ((KBObject)objectToRelease).Name, ((IGeneratorManager)((FormDesignerPart)part).GetGeneratorManager()).Name));
			((KBObject)objectToRelease).SetSpecificModel(((FormDesignerPart)part).KBObject.Model);
			((KBObject)objectToRelease).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).ReleaseObject();
		}

		/// <summary>
		/// Looks the object up by the generator's type and name within the module of the part's
		/// object; the result may be null when none exists.
		/// </summary>
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			return KBObject.Get(part.Model, objectGenerator.GetObjectType(), new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName()));
		}

		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		/// <summary>
		/// Collects every object saved in this pass so that previously generated objects not among
		/// them, matched by Guid, can be queued for removal.
		/// </summary>
		private static void UpdateGeneratedObjects(object part)
		{	
			BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();
			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in ((IGenerateObject)node).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, objectGenerator, generatedObjects);
				}
			}
			UpdateGeneratedObjectsToRemove(part, generatedObjects);
		}

		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> ret = new BaseCollection<KBObject>();
			// Only referencing objects whose K2BObjectDesigner_GeneratedByDesigner property is
			// true are kept.
			foreach (Jalnora.Udm.Framework.References.EntityReference reference in ((FormDesignerPart)part).KBObject.GetReferencesTo(2))
			{
				KBObject obj = KBObject.Get(((KBObjectPart)part).Model, reference.From);
				if (obj.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
					ret.Add(obj);
			}
			return ret;
		}

		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			foreach (KBObject objectToRemove in ListOfGeneratedObjects(part).Where(item => !objectsToGenerate.Any(item2 => item2.Guid == item.Guid)))
			{
				((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
			}
		}

		/// <summary>
		/// When the generator is active there are three cases: no stored GUID creates a new object;
		/// a stored GUID whose object is missing recreates it and reassigns that GUID; an existing
		/// object is renamed to the generator's name if needed, or logged as updated, and
		/// reparented. Every case then updates, saves and records the object.
		/// </summary>
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject generatedKBObject = null;
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					generatedKBObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					generatedKBObject = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((FormDesignerPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (generatedKBObject == null)
					{
						generatedKBObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						// Reassigning the stored Guid keeps the node's link to the object valid
						// across the recreation.
						generatedKBObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					if (generatedKBObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, generatedKBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), generatedKBObject.Name));
						generatedKBObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, generatedKBObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}
					Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.SetParentObject(part, generatedKBObject);
				}
				Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.UpdateKBObject(generatedKBObject, objectGenerator);
				generatedKBObject.Save();
				generatedObjects.Add(generatedKBObject);
			}
			else
			{
				// For an inactive generator with a stored GUID, the object is queued for removal
				// if it still exists, and the stored GUID is cleared in either case.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
				{
					KBObject removeKBObject = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((FormDesignerPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (removeKBObject != null)
					{
						((FormDesignerPart)part).AddObjectToRemove(removeKBObject);
					}
					((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
				}
			}
		}
	}
}
