/*
 * Validates a designer part and drives content generation around saving its object. On save, the
 * part regenerates only if it or its web form changed. Generation checks authorization and imports
 * on-demand generator resources whose stored version is older. It then runs UpdateObject between
 * the generator's before and after hooks. After save, generated objects are reconciled: objects
 * that reference this one and carry the generated flag, but are not gathered from the nodes'
 * object generators this round, are queued for removal. A static _importingResources flag, shared
 * by ImportGeneratorResources and GenerateObjectContent, stops nested imports and generation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptorAttribute("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{

		/// <summary>
		/// Designer-level validation always runs. Generator and node validation run only when a
		/// GeneratorManager is present.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			bool ok = this.ValidateDesignerData(output);
			if (this.GeneratorManager != null)
			{
				// The && skips generator validation once ok is already false. The node loop uses a
				// non-short-circuit &=, so every node still runs ValidateData and writes its
				// messages to output.
				ok = ok && this.GetGeneratorManager().ValidateData(this);

				foreach (BaseDesignerNode node in this.GetNodesCollection(true))
				{
					ok &= node.ValidateData(output);
				}
			}

			return ok;
		}


		/// <summary>
		/// Returns null unless the object is an SDPanel. In a UI environment with that panel open,
		/// it returns the open document's instance, so unsaved editor changes are visible.
		/// </summary>
		public KBObject SDPanel
		{
			get
			{
				if (this.KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel)
				{
					GarmeLin.WorkWithDevices.Objects.SDPanel panel = this.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
					IGxDocument doc;
					if (IsUIEnvironment() && UIServices.DocumentManager.IsOpenDocument(panel, out doc))
					{
						panel = doc.Object as GarmeLin.WorkWithDevices.Objects.SDPanel;
					}

					return panel;
				}

				return null;
			}
		}


		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// The flag blocks nested calls made while an import is running, and read-only models
			// are never modified.
			if (!_importingResources && !IsReadOnlyModel(part.Model))
			{
				_importingResources = true;
				try
				{
				part.GeneratorManager.InitializeGenerator(part);

				// Only resources marked for on-demand import are considered. Each one is compared
				// against its own version property on the object.
				foreach (ResourceDefAttribute resource in part.GeneratorManager.GetResourcesDefinitionAttributes().Where((ResourceDefAttribute r) => { return r.ResourcesImportOnDemandAttribute; }))
				{
					// For example, a stored "1.2" against a resource version of 1.3 triggers an
					// import, while an equal or newer stored value is skipped. A null or malformed
					// stored string makes the Version constructor throw, which still reaches the
					// finally block.
					Version importedVersion = new Version(GetResourcesVersionProperties(part.KBObject).GetPropertyValue<string>(resource.VersionPropertyName));
					if (importedVersion < resource.Version)
					{
						part.GeneratorManager.ImportResources(part.Model, resource);
					}
				}

				}
				finally
				{
					// The flag is cleared on normal completion and also when InitializeGenerator,
					// ImportResources or the version parse throws.
					_importingResources = false;
				}
			}
		}


		/// <summary>
		/// If the object is in the imported web panel set, it is released and generation is skipped
		/// for this save.
		/// </summary>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<System.Guid> importedWebPanels)
		{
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


		/// <summary>
		/// Steps run in this order: authorization, re-entrancy check, resource import, output
		/// reset, optional dynamic layout refresh, Before hook, then UpdateObject between
		/// BeginUpdateObject and EndUpdateObject, messages, and finally the After hook.
		/// </summary>
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int errorCode = 0;
			string message = string.Empty;
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.LicenseProduct, part.Model, out errorCode, out message))
			{
				part.GeneratorManager.ShowAuthorizationError(message);
				return;
			}

			// This check comes after authorization, so a call made during a resource import
			// returns without generating anything.
			if (_importingResources)
			{
				return;
			}

			ImportGeneratorResources(part);
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(Resources.GeneratingObjectContent, part.KBObject.QualifiedName.ToString()));

			// The dynamic layout is rebuilt only when the part or its properties changed and the
			// generator is the dynamic-layout kind.
			if ((part.Dirty || part.DirtyProperties.Count > 0) && part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
			{
				(part.RootNode as BaseDesignerDynamicLayoutRootNode).UpdateDynamicLayout();
			}

			(part.GeneratorManager as GeneratorManager).Generator.BeforeUpdateObject(part);
			part.BeginUpdateObject();

			BaseCollection<FormVariable> variables;
			BaseCollection<FormVariable> objVariables;
			BaseCollection<FormVariable> objectsVariables;
			BaseCollection<MethodCode> methodsCode;
			BaseCollection<MethodCode> eventsCode;
			BaseCollection<ReplaceMethod> replaceMethods;
			// Validation is requested here. The collections returned through out parameters are
			// used only to report results through ShowMessages.
			UpdateObject(part, true, out variables, out objVariables, out objectsVariables, out methodsCode, out eventsCode, out replaceMethods);

			part.ShowMessages(variables, objectsVariables, objVariables, methodsCode, eventsCode, replaceMethods);
			part.EndUpdateObject();
			(part.GeneratorManager as GeneratorManager).Generator.AfterUpdateObject(part);
		}


		/// <summary>
		/// The generator's after-save hook runs first. Then UpdateGeneratedObjects queues stale
		/// objects through AddObjectToRemove, which must happen before DeleteObjectsToRemove
		/// processes that queue.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			FormDesignerPart designerPart = (FormDesignerPart)part;
			(designerPart.GeneratorManager as GeneratorManager).Generator.AfterSaveObject(designerPart);
			FormDesignerPart.UpdateGeneratedObjects(part);
			designerPart.DeleteObjectsToRemove();
		}


		/// <summary>
		/// Returns false with no generator manager or on a read-only model. Otherwise it returns
		/// true if the part or its properties are dirty. For a WebPanel it also checks the web form
		/// part, so a clean designer part whose web form was edited still returns true.
		/// </summary>
		private static bool ShouldUpdateObjectContents(object part)
		{
			Guid? generatorManagerGuid = ((FormDesignerPart) part).GeneratorManagerGuid;

			if (!generatorManagerGuid.HasValue)
			{
				return false;
			}

			if (IsReadOnlyModel(((KBObjectPart) part).Model))
			{
				return false;
			}

			if (((KBObjectPart) part).Dirty)
			{
				return true;
			}

			if (((KBObjectPart) part).DirtyProperties.Count > 0)
			{
				return true;
			}

			if (((KBObjectPart) part).KBObject is WebPanel)
			{
				WebFormPart webFormPart = ((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, Jalnora.Architecture.Common.Objects.KBObjectPart>) ((KBObjectPart) part).KBObject.Parts).Get<Jalnora.Genexus.Common.Parts.WebFormPart>();
				if (webFormPart.Dirty)
				{
					return true;
				}

				return webFormPart.DirtyProperties.Count > 0;
			}

			return false;
		}


		/// <summary>
		/// Instance form of the static UpdateObject, for callers that need no message collections
		/// and discard the out results.
		/// </summary>
		public void UpdateObject(bool preValidate)
		{
			Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> variables;
			Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> objVariables;
			Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> objectsVariables;
			Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> methodsCode;
			Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> eventsCode;
			Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.ReplaceMethod> replaceMethods;
			UpdateObject(this, preValidate, out variables, out objVariables, out objectsVariables, out methodsCode, out eventsCode, out replaceMethods);
		}


		/// <summary>
		/// Releases each object that ListOfGeneratedObjects reports for this part.
		/// </summary>
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject obj in FormDesignerPart.ListOfGeneratedObjects(part))
			{
				FormDesignerPart.ReleaseGeneratedObject(part, obj);
			}
		}


		/// <summary>
		/// Moves the object under the parent of the part's object and clears its generated flag, so
		/// later ListOfGeneratedObjects calls no longer return it. It then saves the object so the
		/// change persists.
		/// </summary>
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			KBObject releasedObject = (KBObject) objectToRelease;
			CommonServices.Output.AddLine(string.Format(Resources.ReleasingGeneratedObject, releasedObject.TypeDescriptor.Name, releasedObject.Name, ((FormDesignerPart) part).GeneratorManager.Name));
			releasedObject.Parent = ((KBObjectPart) part).KBObject.Parent;
			((KBObject) objectToRelease).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
			releasedObject.Save();
		}


		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// The object is looked up in the module of the part's own object, using the type and
			// name reported by the generator.
			return part.Model.Objects.Get(objectGenerator.getObjectType(), new QualifiedName(part.KBObject.Module, objectGenerator.getObjectName()));
		}


		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart) part).GetNodesCollection(true).Where((BaseDesignerNode node) => { return node is IGenerateObject; });
		}


		/// <summary>
		/// Each object generator of every IGenerateObject node is processed, and objectsToGenerate
		/// is passed along to collect this round's objects. Whatever is left out of that collection
		/// is then queued for removal.
		/// </summary>
		private static void UpdateGeneratedObjects(object part)
		{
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


		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();

			// Objects referencing this object are only candidates. An object counts only if it
			// exists, defines the generated flag property, and has that flag set to true.
			foreach (EntityReference reference in ((Entity) ((KBObjectPart) part).KBObject).GetReferencesTo(2))
			{
				KBObject genObject = KBObject.Get(((KBObjectPart) part).Model, reference.From);

				if (genObject != null && genObject.ContainsPropertyDefinition("K2BObjectDesigner_GeneratedByDesigner") && genObject.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
				{
					generatedObjects.Add(genObject);
				}
			}

			return generatedObjects;
		}


		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			// Previously generated objects that are missing from this round's collection are
			// queued. They are deleted later by DeleteObjectsToRemove in AfterSaveKBObject.
			foreach (KBObject genObject in FormDesignerPart.ListOfGeneratedObjects(part).Where((KBObject o) => { return !objectsToGenerate.Contains(o); }))
			{
				((FormDesignerPart) part).AddObjectToRemove(genObject);
			}
		}
	}
}
