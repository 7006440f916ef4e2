/*
 * Handles validation, resource import and save-time generation for a designer part. On save,
 * OnSaveKBObject either releases the part of an imported web panel or, when
 * ShouldUpdateObjectContents finds changes, runs GenerateObjectContent. That method checks
 * authorization, regenerates any dynamic layout, fires BeforeGenerate, then creates, updates or
 * queues for removal the objects produced by generator nodes. It then updates the object's
 * variables and methods, shows messages, refreshes the designer and fires AfterGenerate.
 * AfterSaveKBObject later saves each flagged generated object and releases the part. The static
 * _importingResources flag is shared by the import and generation paths, so generation is skipped
 * during an import.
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
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// Represents the "Designer" part of an object
	/// Attached to the KBObject
	/// </summary>
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Overrides

		#region ValidateData comment
		/// <summary>
		/// Validate the Designer 
		/// </summary>
		/// <param name="output"></param>
		/// <returns>returns true if all the files are correctly validated 
		/// false otherwise</returns>
		#endregion
		public override bool ValidateData(OutputMessages output)
		{
			// Base validation runs first; with no generator manager, its result is returned as is
			// and neither the designer nor the nodes are checked.
			bool validation = base.ValidateData(output);
			if (GeneratorManager == null)
				return validation;

			// The generator manager's designer validation runs only when base validation passed; a
			// failed base result stays false.
			if (validation)
				validation = GetGeneratorManager().ValidateDesigner(this);
			else
				validation = false;

			// Every node is validated even after an earlier failure, so all of its messages reach
			// output; &= does not short-circuit and keeps the result false once any check fails.
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				validation &= node.ValidateData(output);
			}

			return validation;
		}

		#endregion
		/// <summary>
		/// Returns null for objects that are not SDPanels; otherwise it prefers the instance held
		/// by the open document in the document manager over the part's own object.
		/// </summary>
		public KBObject SDPanel
		{
			get
			{
				if (!(this.KBObject is SDPanel))
					return null;

				SDPanel panel = this.KBObject as SDPanel;
				IGxDocument doc;
				if (IsDocumentManagerAvailable()
					&& UIServices.DocumentManager.IsOpenDocument(panel, out doc))
					panel = doc.Object as SDPanel;

				return panel;
			}
		}

		#region Events Install Metodhs

		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// Reentrancy guard: a call made while an import is running returns at once, as does a
			// call on a locked model.
			if (_importingResources)
				return;

			if (IsModelLocked(part.Model))
				return;

			_importingResources = true;
			try
			{
				// Resources are initialized before their definitions are read and filtered.
				part.GeneratorManager.InitializeResources(part);

				// Resources are filtered by the object's BaseKB version here and checked again below
				// against the model's version; a resource with a BaseKB is imported only when both
				// are at least Since, and one without a BaseKB is always imported.
				var resources = part.GeneratorManager.GetResourcesDefinitionAttributes().Where(rd => (rd.BaseKB == null) || (new Version(part.KBObject.GetPropertyValue<String>(rd.BaseKB)) >= rd.Since));
				foreach (ResourceDefAttribute resource in resources)
				{
					// Example: a BaseKB property value of "16.0" against a Since of 15.0 passes
					// the check and the resource is imported.
					if ((resource.BaseKB == null) || (new Version(part.KBObject.Model.GetPropertyValue<string>(resource.BaseKB)) >= resource.Since))
						part.GeneratorManager.ImportResources(part.Model, resource);
				}
			}
			finally
			{
				// The flag is reset whether the import completes or throws.
				_importingResources = false;
			}
		}

		#region OnSaveKBObject comment
		/// <summary>
		/// Static method invoked after saving a KBOject from a methodInfo in the Artech Package
		/// We use a static method rather than an instance method because the creation of the
		/// instance of the part is delayed and thus we cannot ensure that our part for a particular 
		/// Object exists in memory before attempting to invoke the method.
		/// </summary>
		/// <param name="part"></param>
		/// <param name="importedWebPanels"></param>
		#endregion
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// Objects whose Guid is in the imported list are only released, and no content
			// generation runs for them.
			if ((importedWebPanels != null) && importedWebPanels.Contains(part.KBObject.Guid))
				part.ReleaseObject();
			else if (ShouldUpdateObjectContents(part))
				GenerateObjectContent(part);

		}

		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int status = 0;
			string user = string.Empty;
			byte licenseType;

			// Authorization is checked before anything else; on failure the user is shown a
			// message and nothing is generated.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.PolFileSource, (KBModel)part.Model, out status, out user, out licenseType))
			{
				part.GeneratorManager.ShowUnauthorizedMessage(user, licenseType);
				return;
			}

			// Generation never starts while ImportGeneratorResources has the flag set.
			if (_importingResources)
				return;

			part.PrepareGeneration();
			// The General output pane is selected and cleared, so only this generation's messages
			// appear after the header line.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(Messages.MessageGeneratingSource + part.KBObject.QualifiedName.ToString());

			// The dynamic layout is rebuilt only when the designer part itself changed and the
			// generator is of the dynamic layout type.
			if ((part.Dirty || part.DirtyProperties.Count > 0) && part.GeneratorManager.GetGeneratorType() == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
			{
				var dynamicNode = part.GetDynamicLayoutNode();
				GenerateDynamicLayout(dynamicNode as BaseDesignerDynamicLayoutRootNode);
			}

			(part.GeneratorManager as GeneratorManager).Events.BeforeGenerate(part);
			// Generated objects are created, updated or queued for removal after BeforeGenerate
			// and before the object's own contents are updated.
			UpdateGeneratedObjects(part);

			BaseCollection<FormVariable> variables;
			BaseCollection<FormVariable> variablesToBeRemoved;
			BaseCollection<FormVariable> existingVariables;
			BaseCollection<MethodCode> methodsInSource, methodsToRemove;
			BaseCollection<ReplaceMethod> replaceMethods;

			// The out collections are gathered only to be reported by ShowMessages.
			UpdateObject((object)part, true, out variables, out variablesToBeRemoved, out existingVariables, out methodsInSource, out methodsToRemove, out replaceMethods);

			part.ShowMessages(variables, existingVariables, variablesToBeRemoved, methodsInSource, methodsToRemove, replaceMethods);

			// The designer is refreshed before AfterGenerate fires, so handlers see the updated
			// designer.
			part.RefreshDesigner();
			(part.GeneratorManager as GeneratorManager).Events.AfterGenerate(part);
		}

		/// <summary>
		/// Fires AfterSavePart, then saves each object still flagged as generated, then releases
		/// the part.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).Events.AfterSavePart(part);

			ReleaseGeneratedObjects(part);

			((FormDesignerPart)part).ReleaseObject();
		}

		#endregion

		/// <summary>
		/// This method will return if the Part have to update the Object associated (by designers) when genexus Save it.
		/// As is not possible to have acces to all the parts when the save object event appear, we have to check by the type
		/// of part received.
		/// </summary>
		/// <param name="part"></param>
		private static bool ShouldUpdateObjectContents(object part)
		{
			// A part with no generator manager Guid never triggers an update.
			Guid? dispatcherGUID = ((FormDesignerPart)part).GeneratorManagerGuid;
			if (!dispatcherGUID.HasValue)
				return false;

			if (IsModelLocked(((KBObjectPart)part).Model))
				return false;

			// Any change to the designer part is enough. For web panels, a changed web form part
			// also counts; for every other object type, only the designer part is checked.
			if (((KBObjectPart)part).Dirty || ((KBObjectPart)part).DirtyProperties.Count > 0)
				return true;

			if (((KBObjectPart)part).KBObject is WebPanel)
			{
				var webFormPart = ((KBObjectPart)part).KBObject.Parts.Get<WebFormPart>();
				if (webFormPart.Dirty)
					return true;

				return webFormPart.DirtyProperties.Count > 0;
			}
			return false;
		}

		/// <summary>
		/// Executes an update over the Object
		/// </summary>
		/// <param name="preValidate"></param>
		public void UpdateObject(bool preValidate)
		{
			// Discards the reports that GenerateObjectContent passes on to ShowMessages.
			BaseCollection<FormVariable> variables, variablesToBeRemoved, existingVariables;
			BaseCollection<MethodCode> methodsInSource, methodsToRemove;
			BaseCollection<ReplaceMethod> replaceMethods;
			UpdateObject((object)this, preValidate, out variables, out variablesToBeRemoved, out existingVariables, out methodsInSource, out methodsToRemove, out replaceMethods);
		}

		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject generatedObject in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, generatedObject);
			}
		}

		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			FormDesignerPart designerPart = (FormDesignerPart)part;
			KBObject generatedObject = (KBObject)objectToRelease;

			CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectSaved, generatedObject.TypeName, generatedObject.Name, designerPart.GeneratorManager.Name));
			// Each object is moved under the designer object's parent and its flag is cleared, so
			// ListOfGeneratedObjects no longer returns it once it is saved.
			generatedObject.Parent = designerPart.KBObject.Parent;
			generatedObject.SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			generatedObject.Save();
		}

		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// Looks the object up by the generator's type and name inside the module of the part's
			// object.
			return KBObject.Get(part.Model, objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName()));
		}

		#region Methods

		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			// Keeps only those nodes that implement IGenerateObject.
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		#region UpdateGeneratedObjects comment
		/// <summary>
		/// This method check the generation of new objects
		/// </summary>
		#endregion
		private static void UpdateGeneratedObjects(object part)
		{
			// Collects every object created or updated during this pass; whatever is missing from
			// it is treated as no longer generated.
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();
			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in (node as IGenerateObject).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
				}
			}
			// Runs after all generators, so only flagged objects that no generator produced are
			// queued for removal.
			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}

		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			var generatedObjects = new BaseCollection<KBObject>();
			KBObjectPart d = (KBObjectPart)part;
			// Only objects that define the generated-by-designer property and have it set to true
			// are returned.
			foreach (EntityReference item in d.KBObject.GetReferencesTo(2))
			{
				KBObject generatedObject = KBObject.Get(d.Model, item.From);
				if (generatedObject != null && generatedObject.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner"))
				{
					if (generatedObject.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
					{
						generatedObjects.Add(generatedObject);
					}
				}
			}
			return generatedObjects;
		}

		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			var generatedObjects = ListOfGeneratedObjects(part);
			// Matching is by Name only. Example: flagged objects A and B with only A generated
			// leaves B queued for removal.
			foreach (KBObject generatedObject in generatedObjects.Where(kbo => !(objectsToGenerate.Any(kbog => kbog.Name == kbo.Name))))
			{
				((FormDesignerPart)part).AddObjectToRemove(generatedObject);
			}
		}

		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			FormDesignerPart partD = (FormDesignerPart)part;
			BaseDesignerNode nodeD = (BaseDesignerNode)node;
			IObjectGenerator generator = (IObjectGenerator)objectGenerator;

			if (generator.ShouldGenerateObject())
			{
				KBObject generatedObject = null;
				// If no Guid is stored for this generator's Id, the object has not been created
				// yet.
				if (nodeD.GetGeneratedObjectGUIDFromId(generator.Id) == null)
				{
					// The object was not generated yet
					generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					// The object was generated already, ensure the Guid exists
					generatedObject = KBObjectUtils.GetKBObjectFromGUID(partD.Model, new Guid(nodeD.GetGeneratedObjectGUIDFromId(generator.Id)));
					// A Guid is stored but no object has it, so the object is rebuilt and given
					// the stored Guid, which keeps the node's record valid.
					if (generatedObject == null)
					{
						generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						generatedObject.Guid = new Guid(nodeD.GetGeneratedObjectGUIDFromId(generator.Id));
					}
					// A name change in the generator renames the existing object instead of
					// creating a new one.
					if (generatedObject.Name != generator.GetObjectName())
					{
						CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectRenaming, generatedObject.TypeName, generator.GetObjectName(), generatedObject.Name));
						generatedObject.Name = generator.GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, generator.GetObjectName()));
					}
					// The parent is set here only for existing objects; new ones are handled by
					// CreateOrUpdateNewObject.
					Generator.Generator.SetParentObject(part, generatedObject);
				}
				// Both branches fill the object from the generator and save it before it is
				// recorded as generated.
				Generator.Generator.UpdateKBObject(generatedObject, objectGenerator);
				generatedObject.Save();

				generatedObjects.Add(generatedObject);
			}
			else
			{
				// The generator no longer produces an object, so any stored object is queued for
				// removal and the stored Guid is reset; generating again later creates a fresh
				// object.
				if (nodeD.GetGeneratedObjectGUIDFromId(generator.Id) != null)
				{
					KBObject objectToRemove = KBObjectUtils.GetKBObjectFromGUID(partD.Model, new Guid(nodeD.GetGeneratedObjectGUIDFromId(generator.Id)));
					if (objectToRemove != null)
						partD.AddObjectToRemove(objectToRemove);
					nodeD.ResetGeneratedObjectGUIDFromId(generator.Id);

				}
			}
		}
		#endregion
	}
}
