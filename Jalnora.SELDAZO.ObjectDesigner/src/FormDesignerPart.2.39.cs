/*
 * Validates the designer part and, when its object is saved, regenerates the object's content and
 * keeps the set of designer-generated objects in step with the designer nodes. OnSaveKBObject is
 * the entry point: it releases imported web panels, and otherwise calls GenerateObjectContent when
 * ShouldUpdateObjectContents allows it. GenerateObjectContent checks authorization, imports
 * resources, and writes progress to the "General" output. It then runs the generator's before
 * hook, the generated-object update, UpdateObject and reference updates, and finally the after
 * hook. AfterSaveKBObject then saves the generated objects and deletes those queued for removal.
 * Generated objects are found through references to the part's object that carry the
 * "SELDAZOObjectDesigner_GeneratedByDesigner" flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.UI.Framework.Services;
using GarmeLin.WorkWithDevices;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.Common.Format;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.Common;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Designer.Generators;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region ISource methods

		/// <summary>
		/// Validation combines the base result with the generator checks, but only when a generator
		/// manager is set.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			bool result = base.ValidateData(output);

			if (GeneratorManager != null)
			{
				// Because of &&, the generator-level check is skipped once base validation has
				// already failed.
				result = result && GetGeneratorManager().ValidateFormDesignerPart(this);

				foreach (BaseDesignerNode node in GetNodesCollection(true))
				{
					// The non-short-circuit &= runs ValidateNode on every node even after a
					// failure, so every node can add its messages to the output.
					result &= ValidateNode(node, output);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns null unless the part belongs to an SDPanel. When the UI is available and that
		/// panel is open in a document, it returns the document's instance instead of the stored
		/// one.
		/// </summary>
		public KBObject SDPanel
		{
			get
			{
				if (this.KBObject is SDPanel)
				{
					IGxDocument document;
					SDPanel sdpanel = this.KBObject as SDPanel;
					if (IsUIAvailable() && Services.Get<IDocumentManagerService>().IsOpenDocument(sdpanel, out document))
					{
						sdpanel = document.Object as SDPanel;
					}

					return sdpanel;
				}

				return null;
			}
		}

		private static void ImportGeneratorResources(object part)
		{
			var p = ((FormDesignerPart)part);
			// Nothing is imported or created when resource import is disabled.
			if (IsResourcesImportDisabled())
				return;

			p.GeneratorManager.ImportResources(p);

			IEnumerable<ResourceDefAttribute> attributes = p.GeneratorManager.GetResourcesDefinitionAttributes().Where(attr => attr.Required);
			foreach (var attr in attributes)
			{
				// Compares the model property string, parsed as a Version, against the attribute's
				// required version. For example, "1.2" against 1.3 creates the resource, while
				// "1.3" does not. A null or malformed property string makes the Version
				// constructor throw.
				if (new Version(p.KBObject.Model.GetPropertyValue<string>(attr.PropertyName)) < attr.Version)
					p.GeneratorManager.CreateResource(p.Model, attr);
			}
		}

		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// Web panels listed as imported are only released, and their content is never
			// regenerated on this save.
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
			BaseCollection<FormVariable> formVariableInputs;
			BaseCollection<FormVariable> formVariableOutputs;
			BaseCollection<FormVariable> formVariableInOuts;
			BaseCollection<MethodCode> methodsInsideSubroutines;
			BaseCollection<MethodCode> methodsInsideEvents;
			BaseCollection<ReplaceMethod> replaceMethods;

			string permissionMessage = string.Empty;
			int errorCode = 0;
			// On a failed authorization check the error is shown and generation stops before any
			// resources, output or objects are touched.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.PlatformGuid, part.Model, out errorCode, out permissionMessage))
			{
				part.GeneratorManager.ShowAuthorizationError(permissionMessage);
				return;
			}

			ImportGeneratorResources(part);

			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(KBObjectPartResources.GeneratingObject, part.KBObject.QualifiedName.ToString()));

			// The dynamic layout is refreshed only when the part itself or its properties changed.
			// Dirty state on other parts alone does not trigger it.
			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
					(part.RootNode as BaseDesignerDynamicLayoutRootNode).UpdateLayout();
			}

			(part.GeneratorManager as GeneratorManager).Generator.BeforeGeneratingDesignerPart(part);

			// Generated objects are brought up to date before UpdateObject runs. The collections
			// UpdateObject fills are what ShowMessages reports.
			UpdateGeneratedObjects(part);

			UpdateObject(part, out formVariableInputs, out formVariableOutputs, out formVariableInOuts,
				out methodsInsideSubroutines, out methodsInsideEvents, out replaceMethods);

			part.ShowMessages(formVariableInputs, formVariableInOuts, formVariableOutputs, methodsInsideSubroutines, methodsInsideEvents, replaceMethods);

			part.UpdateGeneratedReferences();

			(part.GeneratorManager as GeneratorManager).Generator.AfterGeneratingDesignerPart(part);
		}

		/// <summary>
		/// Runs the generator's after-save hook first, then saves generated objects, then deletes
		/// the objects queued for removal.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).Generator.AfterSaveKBObject((FormDesignerPart)part);
			SaveGeneratedObjects(part);
			DeleteObjectsToRemove(part);
		}

		/// <summary>
		/// Checks in order: no generator manager Guid or skipped generation means false, and a
		/// dirty designer part means true. Otherwise only a WebPanel whose WebFormPart is dirty or
		/// has dirty properties returns true. For example, a clean designer on a web panel with an
		/// edited form still regenerates.
		/// </summary>
		static bool ShouldUpdateObjectContents(object part)
		{
			Guid? formdesignerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
			WebFormPart webForm;

			if (!formdesignerGuid.HasValue)
				return false;

			if (GeneratorFactory.SkipGeneration(((FormDesignerPart)part).Model))
				return false;

			if (((FormDesignerPart)part).Dirty || ((FormDesignerPart)part).DirtyProperties.Count > 0)
				return true;

			if (!(((FormDesignerPart)part).KBObject is WebPanel))
				return false;

			webForm = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
			if (webForm.Dirty)
				return true;

			return (webForm.DirtyProperties.Count > 0);
		}

		/// <summary>
		/// Public form of UpdateObject that discards the collected variables, methods and
		/// replacements, so no messages are shown.
		/// </summary>
		public void UpdateObject()
		{
			BaseCollection<FormVariable> formVariableInputs;
			BaseCollection<FormVariable> formVariableOutputs;
			BaseCollection<FormVariable> formVariableInOuts;
			BaseCollection<MethodCode> methodsInsideSubroutines;
			BaseCollection<MethodCode> methodsInsideEvents;
			BaseCollection<ReplaceMethod> replaceMethods;

			UpdateObject(this, out formVariableInputs, out formVariableOutputs, out formVariableInOuts,
				out methodsInsideSubroutines, out methodsInsideEvents, out replaceMethods);
		}

		#region UpdateObject

		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (var obj in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, obj);
			}
		}

		/// <summary>
		/// Logs the deletion, moves the object under the parent of the part's object and clears its
		/// generated flag before saving. It stays in the model but is no longer treated as
		/// designer-generated.
		/// </summary>
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			var p = ((FormDesignerPart)part);

			CommonServices.Output.AddLine(string.Format(KBObjectPartResources.DeletingObject, ((KBObject)objectToRelease).Name, ((KBObject)objectToRelease).TypeDescriptor.Name, p.GeneratorManager.Name));

			((KBObject)objectToRelease).Parent = p.KBObject.Parent;

			((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).Save();
		}


		/// <summary>
		/// The object is looked up by type and by name within the module of the part's object.
		/// </summary>
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			return KBObject.Get(part.Model, objectGenerator.ObjectType,
				new QualifiedName(part.KBObject.Module, objectGenerator.ObjectName));
		}

		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		private static void UpdateGeneratedObjects(object part)
		{
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();
			// The same collection is passed to every UpdateGeneratedObject call and then serves as
			// the set of objects to keep.
			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part)) // list of generated objects			
			{
				foreach (IObjectGenerator objectGenerator in (node as IGenerateObject).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
				}
			}
			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);	// generated objects that needs removing
		}

		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> objectsList = new BaseCollection<KBObject>();
			// Only references to the part's object of the kind passed as 2 are examined. Of those,
			// only objects whose generated flag is true are returned.
			foreach (Jalnora.Udm.Framework.References.EntityReference createdObjectReference in
							((KBObject)((KBObjectPart)part).KBObject).GetReferencesTo(2))
			{
				KBObject obj = KBObject.Get(((KBObjectPart)part).Model, createdObjectReference.From);
                bool generatedByDesigner = obj.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner");
				if (generatedByDesigner)
				{
					objectsList.Add(obj);
				}
			}
			return objectsList;
		}

		/// <summary>
		/// Objects are matched by Guid, not by instance. For example, if A and B are flagged as
		/// generated but only A is in objectsToGenerate, B is queued through AddObjectToRemove.
		/// </summary>
		private static void UpdateGeneratedObjectsToRemove
				(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			//Remove Objects from generators that were plugged and now were deleted
			foreach (KBObject obj in ListOfGeneratedObjects(part).Where(
				(KBObject givenObj) => { foreach (KBObject objToGenerate in objectsToGenerate) if (objToGenerate.Guid.Equals(givenObj.Guid)) return false; return true;  }))
			{
				((FormDesignerPart)part).AddObjectToRemove(obj);
			}
		}

		#endregion

		#endregion

	}
}
