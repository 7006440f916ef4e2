/*
 * Validates the designer part and drives the save pipeline that regenerates its owning object's
 * content. When the part or its properties have changes, GenerateObjectContent first checks
 * authorization. It then imports any newer generator resources and runs UpdateObject inside a form
 * references transaction, reporting the collected variable and method changes to the General
 * output. After the save, AfterSaveKBObject records form references and updates the objects
 * produced by IGenerateObject nodes. It then queues previously generated objects that no node
 * produces anymore for removal. The static helpers take the part as object and cast it, and share
 * the static _importingResources flag that blocks re-entrant generation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Common.Objects;
using LanviRa.Compatibility;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", ResourceType = typeof(Resources), Folder = SELDAZOObjectDesignerPackage.PropertiesFolder, Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Starts from the base result and, only when a generator manager exists, adds the
		/// generator's object check and each designer node's own validation.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			var ok = base.ValidateData(output);

			if (this.GeneratorManager == null)
				return ok;

			// With &&, CheckObject is skipped entirely when the base validation already failed.
			ok = ok && GetGeneratorManager().CheckObject(this);

			// The &= operator does not short-circuit, so every node still validates and writes its
			// messages even after an earlier failure.
			foreach(BaseDesignerNode node in GetNodesCollection(true))
				ok &= node.ValidateData(output);

			return ok;
		}

		public KBObject SDPanel
		{
			get
			{
				// Returns null for any owner that is not an SDPanel; when the panel is open in an
				// editor, the open document's component part is returned instead of the stored
				// object.
				if (!(this.KBObject is SDPanel))
					return null;

				var part = this.KBObject as SDPanel;
				IGxDocument document;
				if (ServiceManager.GetService<IDocumentManagerService>().IsOpenDocument(part, out document))
					return document.ComponentPart as SDPanel;

				return part;
			}
		}

		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// The static flag stops nested imports. It is reset on exit, including when
			// LoadResources or AddResource throws.
			if (_importingResources || IsModelReadOnly(part.KBModel))
				return;

			_importingResources = true;
			try
			{
			part.GeneratorManager.LoadResources(part);
			// Only resources whose property is defined on the model are considered.
			foreach (var resource in ((IGeneratorManager)part.GeneratorManager).GetResourcesDefinitionAttributes().Where(resource => part.KBObject.Model.ContainsPropertyDefinition(resource.PropertyName)))
			{
				// The stored value is parsed as a Version and compared with the resource's
				// version; for example a stored "1.2" against a resource at 1.3 adds the resource
				// again, while an equal or newer stored value skips it.
				if (new Version(part.KBObject.Model.GetPropertyValue<string>(resource.PropertyName)) < resource.Version)
					part.GeneratorManager.AddResource(part.KBModel, resource);
			}
			}
			finally
			{
				_importingResources = false;
			}
		}

		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// A web panel that was just imported is released from the designer and not
			// regenerated.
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
			var i = 0;
			var authorizationMessage = string.Empty;
			byte authorizationStatus;
			BaseCollection<FormVariable> genVariables = null;
			BaseCollection<FormVariable> varsToUnreference = null;
			BaseCollection<FormVariable> varsToRemove = null;
			BaseCollection<MethodCode> methodsToInsert = null;
			BaseCollection<MethodCode> methodsToRemove = null;
			BaseCollection<ReplaceMethod> methodsToReplace = null;

			// If authorization fails, audit references are cleared and the method returns before
			// touching the output or the object.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.GetGxAttName(), part.KBModel, out i, out authorizationMessage, out authorizationStatus))
			{
				part.GeneratorManager.ClearAuditReferences(authorizationMessage, authorizationStatus);
				return;
			}

			// Generation triggered while resources are being imported is skipped, so the import
			// cannot recurse into itself.
			if (_importingResources)
				return;

			ImportGeneratorResources(part);

			// The General pane is selected and cleared so this run's messages stand alone.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(Resources.GenerateFormMessage, part.KBObject.QualifiedName.ToString()));

			// For the dynamic layout generator with pending changes, nested sub-generators are
			// refreshed from the first root node before the object is updated.
			if ((part.Dirty || part.DirtyProperties.Count > 0) && part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
			{
				BaseDesignerDynamicLayoutRootNode rootNode = DesignerDynamicLayoutRootNodeEx.GetFirstDynamicLayoutRootNode(part) as BaseDesignerDynamicLayoutRootNode;
				DesignerDynamicLayoutRootNodeEx.UpdateNestedNodesSubGenerators(rootNode);
			}

			(part.GeneratorManager as GeneratorManager).ReferencesManager.OpenFormReferencesTransaction(part);
			// Light dirty changes are handled inside the open references transaction and before
			// UpdateObject, so the update sees them.
			HandleLightDirtyChanges(part);

			// Pre-validation is requested, and the six collections describe generated,
			// unreferenced and removed variables and inserted, removed and replaced methods;
			// ShowMessages then reports them.
			UpdateObject(part, true, out genVariables, out varsToUnreference, out varsToRemove, out methodsToInsert, out methodsToRemove, out methodsToReplace);
			part.ShowMessages(genVariables, varsToRemove, varsToUnreference, methodsToInsert, methodsToRemove, methodsToReplace);

			RefreshOpenDocuments(part);
			(part.GeneratorManager as GeneratorManager).ReferencesManager.CloseFormReferencesTransaction(part);
		}

		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).ReferencesManager.AddFormReferences(part);
			UpdateGeneratedObjects(part);
			RemoveObjectsToRemove(part);
		}

		private static bool ShouldUpdateObjectContents(object part)
		{
			// A part without a generator manager, or a read-only model, never triggers
			// regeneration.
			if (!((FormDesignerPart)part).GeneratorManagerGuid.HasValue)
				return false;
			else if (IsModelReadOnly(((FormDesignerPart)part).KBModel))
				return false;

			if (((FormDesignerPart)part).Dirty)
				return true;
			else if (((FormDesignerPart)part).DirtyProperties.Count > 0)
				return true;
			else if (!(((FormDesignerPart)part).KBObject is WebPanel))
				return false;

			var webForm = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
			if (webForm.Dirty)
				return true;

			return (webForm.DirtyProperties.Count > 0);
		}

		/// <summary>
		/// Instance convenience that runs the static update and discards the change collections.
		/// </summary>
		public void UpdateObject(bool preValidate)
		{
			BaseCollection<FormVariable> genVariables;
			BaseCollection<FormVariable> varsToUnreference;
			BaseCollection<FormVariable> varsToRemove;
			BaseCollection<MethodCode> methodsToInsert;
			BaseCollection<MethodCode> methodsToRemove;
			BaseCollection<ReplaceMethod> methodsToReplace;

			UpdateObject(this, preValidate, out genVariables, out varsToUnreference, out varsToRemove,
						 out methodsToInsert, out methodsToRemove, out methodsToReplace);
		}

		private static void ReleaseGeneratedObjects(object part)
		{
			// Each object listed as designer-generated has its reference to the owner removed, its
			// generated flag cleared and is released.
			foreach (var generatedObject in FormDesignerPart.ListOfGeneratedObjects(part))
				ReleaseGeneratedObject(part, generatedObject);
		}

		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			var releasedObject = (KBObject)objectToRelease;

			CommonServices.Output.AddLine(string.Format(Resources.RemovingObjectReference, releasedObject.GetType().Name, releasedObject.Name, ((FormDesignerPart)part).GeneratorManager.Name));
			releasedObject.RemoveReference(((FormDesignerPart)part).KBObject.Key);
			releasedObject.SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			releasedObject.Release();
		}

		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// The object is looked up by the generator's type guid and its name in the owner's
			// module.
			return KBObject.Get(part.KBModel, objectGenerator.ObjectTypeGuid, new QualifiedName(part.KBObject.Module, objectGenerator.Name));
		}

		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			// Only nodes implementing IGenerateObject can produce objects.
			return ((FormDesignerPart)part).GetNodesCollection(true).Where<BaseDesignerNode>(node => node is IGenerateObject);
		}

		private static void UpdateGeneratedObjects(object part)
		{
			var objectsToGenerate = new BaseCollection<KBObject>();

			foreach (var node in GetGenerateObjectNodes(part))
			{
				foreach (var generator in (node as IGenerateObject).GetObjectGenerators())
				{
					// objectsToGenerate is passed to each generator update and afterwards compared
					// against what currently exists.
					UpdateGeneratedObject(part, node, generator, objectsToGenerate);
				}
			}

			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}

		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			var objects = new BaseCollection<KBObject>();
			foreach (var reference in ((FormDesignerPart)part).KBObject.GetReferencesTo(2))
			{
				// reference.From identifies the object holding the reference, which is loaded from
				// the part's model.
				var referencedByObject = KBObject.Get(((FormDesignerPart)part).Model, reference.From);

				// Only objects that define the GeneratedByDesigner property and have it set to
				// true count as generated by this designer.
				if (referencedByObject != null && referencedByObject.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner")
					&& referencedByObject.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
				{
					objects.Add(referencedByObject);
				}
			}

			return objects;
		}

		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			var objectsCurrentlyGenerated = ListOfGeneratedObjects(part);

			// Anything currently generated but absent from objectsToGenerate is queued for
			// removal; for example, if A and B exist and only A is still produced, B is queued.
			foreach (var objectToRemove in objectsCurrentlyGenerated.Where(o => !objectsToGenerate.Contains(o)))
				((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
		}
	}
}
