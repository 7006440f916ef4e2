/*
 * Regenerates the objects derived from a designer part when its owning object is saved.
 * OnSaveKBObject either releases an imported web panel or, when ShouldUpdateObjectContents says
 * so, calls GenerateObjectContent. That method checks authorization, imports newer generator
 * resources, pre-generates, refreshes generated objects and the main object, reports messages,
 * deletes obsolete objects and resets generation. AfterSaveKBObject then post-generates, saves the
 * generated objects and clears the removal list. A per-model flag in
 * Globals.UpdatingDesignerResources stops resource import from re-entering and makes
 * GenerateObjectContent return early while it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using LanviRa.Utils;

using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using GarmeLin.WorkWithDevices.Objects;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;


namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return (BaseDesignerNode)base.SelectSingleElement(xpath);
		}

		/// <summary>
		/// Node validation runs even when an earlier check failed, so every node can write its
		/// messages to output. Because of the &amp;=, the result stays false once any step fails.
		/// With no generator manager, only the base result is returned.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			bool result = base.ValidateData(output);
			if (GeneratorManager == null)
			{
				return result;
			}
			if (result)
			{
				result = GetGeneratorManager().ValidateData(this);
			}
			else
			{
				result = false;
			}
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				result &= node.ValidateData(output);
			}
			return result;
		}

		#region Private methods

		/// <summary>
		/// Returns null unless the owning object is an SDPanel. If that panel is open in the
		/// document manager, the instance held by the open document is returned instead of the
		/// part's own.
		/// </summary>
		public KBObject SDPanel
		{
			get
			{
				if (!(this.KBObject is SDPanel))
				{
					return null;
				}

				SDPanel panel = this.KBObject as SDPanel;
				if (UIServices.DocumentManager != null)
				{
					if (UIServices.DocumentManager.IsOpenDocument(panel, out IGxDocument document))
					{
						panel = document.Object as SDPanel;
					}
				}

				return panel;
			}
		}

		#endregion

		#region Layout

		/// <summary>
		/// Does nothing while an import is already running for this model, or when the model is
		/// inheritable.
		/// </summary>
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			if (Globals.UpdatingDesignerResources.GetValue(part.Model))
			{
				return; // already updating resources...
			}

			if (part.Model.IsInheritable())
			{
				return;
			}

			try
			{
				// The flag is set inside the try so the finally block always clears it, even if an
				// import throws. Otherwise the model would stay blocked for later imports.
				Globals.UpdatingDesignerResources.SetValue(part.Model, true);

				part.GetGeneratorManager().Initialize(part);
				// Step generators are left out; only the other generator types have resources
				// imported here.
				foreach (ResourceDefAttribute resourceDef in ((IGeneratorManager)part.GetGeneratorManager()).GetResourcesDefinitionAttributes().Where(delegate(ResourceDefAttribute def)
					{
						return def.GeneratorType != ObjectDesignerGeneratorType.StepGenerator;
					})
				)
				{
					// The stored version is read from the model property named by the definition.
					// For example, a stored "1.2" against a definition version of 1.3 triggers an
					// import, while "1.3" does not. A missing or malformed value makes the Version
					// constructor throw.
					Version importedVersion = new Version(((PropertiesObject)part.KBObject.Model).GetPropertyValue<string>(resourceDef.VersionPropertyName));
					if (importedVersion < resourceDef.Version)
					{
						part.GetGeneratorManager().ImportResource(part.Model, resourceDef);
					}
				}
			}
			finally
			{
				Globals.UpdatingDesignerResources.ClearValue(part.Model);
			}
		}

		#endregion

		#region Pre and Post DataBinding Contract Methods

		/// <summary>
		/// A null importedWebPanels is treated as an empty list. An imported panel is released and
		/// never regenerated.
		/// </summary>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			if (importedWebPanels != null && importedWebPanels.Contains(((KBObject)part.KBObject).Guid))
			{
				part.ReleaseObject();			
				return;
			}
			else if (ShouldUpdateObjectContents(part))
			{
				GenerateObjectContent(part);
			}
		}

		public static void GenerateObjectContent(FormDesignerPart part)
		{
			// On failed authorization the manager shows the reason and status, and nothing is
			// generated.
			if (!HelperPol.CheckAuthorization(part.GetGeneratorManager().ProductName, part.Model, out _, out string describeReason, out byte authorizationStatus))
			{
				part.GetGeneratorManager().ShowAuthorizationMessage(describeReason, authorizationStatus);
				return;
			}

			// Returning here keeps generation from running while resources are being imported for
			// the same model.
			if (Globals.UpdatingDesignerResources.GetValue(part.Model))
			{
				return;
			}

			ImportGeneratorResources(part);

			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(Resources.GeneratingObjectMessage, part.KBObject.QualifiedName.ToString()));

			// Dynamic layout roots are pre-generated only when the part or its properties changed.
			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				if (part.GetGeneratorManager().GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					if (part.GetRootNode() is BaseDesignerDynamicLayoutRootNode dynamicLayoutRoot)
					{
						dynamicLayoutRoot.PreGenerate();
					}
				}
			}

			(part.GetGeneratorManager() as GeneratorManager).As<IGenerateObject>()
							.PrepareToGenerateObjects(part);

			// Generated objects are refreshed before the main object, and this step also queues
			// objects that are no longer produced. DeleteObjectsToRemove below relies on that
			// queue.
			UpdateGeneratedObjects(part);

			// Main file DataContract
			UpdateObject(part, true, out BaseCollection<FormVariable> formVariables, out BaseCollection<FormVariable> compoundStructures, out BaseCollection<FormVariable> compoundCollections,
				out BaseCollection<MethodCode> systemMethods, out BaseCollection<MethodCode> methods, out BaseCollection<ReplaceMethod> replaceMethods);

			part.ShowMessages(formVariables, compoundCollections, compoundStructures, systemMethods, methods, replaceMethods);

			DeleteObjectsToRemove(part);

			// Reset MethodsRules files to be regenerated again, as its content depends of the object content
			(part.GetGeneratorManager() as GeneratorManager).As<IGenerateObject>()
							.ReleaseGenerationForRegeneration(part);
		}
		#endregion

		#region PreSave methods

		/// <summary>
		/// Runs after the save. The removal list is cleared only after the generated objects have
		/// been saved.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GetGeneratorManager() as GeneratorManager).As<IGenerateObject>()
							.PostGenerate((FormDesignerPart)part);

			SaveGeneratedObjects(part);

			ClearObjectsToRemove(part);
		}

		/// <summary>
		/// Evaluates if the object content should be updated or not.
		/// </summary>
		/// <param name="part">Designer part</param>
		/// <returns>True when the object content should be updated, false otherwise</returns>
		private static bool ShouldUpdateObjectContents(object part)
		{
			// Without a generator manager there is nothing to generate.
			Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;

			if (!generatorManagerGuid.HasValue)
			{
				return false;
			}

			if (((FormDesignerPart)part).Model.IsInheritable())
			{
				return false;
			}

			if (((FormDesignerPart)part).Dirty || ((PropertiesObject)part).DirtyProperties.Count > 0)
			{
				return true;
			}

			// For objects other than web panels, only the part's own dirty state counts. For web
			// panels, a dirty web form part or any dirty web form property also triggers
			// regeneration.
			if (!(((FormDesignerPart)part).KBObject is WebPanel))
			{
				return false;
			}

			//Check the form properties
			WebFormPart webForm = ((KBPartCollection<KBObject, KBObjectPart>)((FormDesignerPart)part).KBObject.Parts).Get<WebFormPart>();

			if (webForm.Dirty)
			{
				return true;
			}

			return ((PropertiesObject)webForm).DirtyProperties.Count > 0;
		}

		#endregion

		#region Release

		public void UpdateObject(bool preValidate)
		{
			// Call UpdateObject ignoring the output parameters
			UpdateObject(this, preValidate, out _, out _, out _, out _, out _, out _);
		}

		/// <summary>
		/// Releases every object that ListOfGeneratedObjects currently finds for this part.
		/// </summary>
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject obj in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, obj);
			}
		}

		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			KBObject generatedObject = (KBObject)objectToRelease;

			CommonServices.Output.AddLine(string.Format(Resources.ReleasingGeneratedObjectMessage, generatedObject.Name, generatedObject.Description, ((FormDesignerPart)part).GetGeneratorManager().Name));

			// The released object is moved to the designer object's parent. Its
			// generated-by-designer flag is then set to false, so ListOfGeneratedObjects no longer
			// returns it.
			generatedObject.Parent = ((FormDesignerPart)part).KBObject.Parent;

			((PropertiesObject)generatedObject).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);

			generatedObject.ReleaseObject();
		}

		#endregion

		#region Generation

		/// <summary>
		/// Looks up the generated object by the generator's object type and name inside the
		/// designer object's module.
		/// </summary>
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			return part.Model.GetKBObject(objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module, objectGenerator.Name));
		}

		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart)part).GetNodesCollection(true)
				.Where(node => node is IGenerateObject);
		}

		/// <summary>
		/// Every generator of every generating node adds to the shared objectsToGenerate list. Any
		/// previously generated object missing from that list is queued for removal. For example,
		/// if A and B were generated before and the generators now produce only A, then B is
		/// queued.
		/// </summary>
		private static void UpdateGeneratedObjects(object part)
		{
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();
			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator generator in ((IGenerateObject)node).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, generator, objectsToGenerate);
				}
			}

			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}

		#region Helpers (Generation)

		/// <summary>
		/// Keeps only the referencing objects that both define the generated-by-designer property
		/// and have it set to true. References whose source object cannot be loaded are skipped.
		/// </summary>
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> list = new BaseCollection<KBObject>();
			foreach (EntityReference entityRef in ((FormDesignerPart)part).KBObject.GetReferencesTo(2))
			{
				KBObject obj = KBObject.Get(((FormDesignerPart)part).Model, entityRef.From);
				if (obj != null && obj.ContainsPropertyDefinition("K2BObjectDesigner_GeneratedByDesigner") && obj.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
					list.Add(obj);
			}

			return list;
		}

		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			// Objects are compared by BaseCollection.Contains against the list built during this
			// generation pass.
			foreach (KBObject obj in ListOfGeneratedObjects(part).Where(obj => !objectsToGenerate.Contains(obj)))
			{
				((FormDesignerPart)part).AddObjectToRemove(obj);
			}
		}

		#endregion

		#endregion
	}
}
