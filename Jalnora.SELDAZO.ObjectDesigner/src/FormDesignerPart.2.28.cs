/*
 * Validates the designer part, regenerates the objects it produces when the designer object is
 * saved, and cleans up generated objects that are no longer produced. OnSaveKBObject releases
 * imported web panels; otherwise, when ShouldUpdateObjectContents reports new or changed content,
 * it runs GenerateObjectContent. GenerateObjectContent checks authorization, refreshes resources,
 * runs UpdateObject inside the generator's before and after events, shows the collected messages,
 * and then calls UpdateGeneratedObjects. Previously generated objects are found through design
 * references to this object plus the SELDAZOObjectDesigner_GeneratedByDesigner flag. Any of these
 * that were not regenerated in this pass are queued with AddObjectToRemove, and AfterSaveKBObject
 * deletes the queue once the save has completed.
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
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Properties

		/// <summary>
		/// Gets the acutal <see cref="SDPanel"/>. In case the main SDPanel is opened
		/// in designer, returns the actual panel.
		/// </summary>
		/// <value>The SD panel.</value>
		public KBObject SDPanel
		{
			get
			{
				// Returns null when the part's object is not an SDPanel; otherwise it falls back
				// to the stored panel whenever no UI is available or no document is open for it.
				if (!(KBObject is SDPanel))
					return null;

				SDPanel panel = KBObject as SDPanel;
				// If the panel document is open, use the document instance for accessing data.
				IGxDocument document;
				if (FormDesignerUtilities.IsUIAvailable() && UIServices.DocumentManager.IsOpenDocument(panel, out document))
					panel = document.Object as SDPanel;
				return panel;
			}
		}


		#endregion

		#region Validation

		/// <summary>
		/// Validates the part data, to ensure that all nodes are valid and
		/// the object may be properly generated.
		/// </summary>
		/// <param name="output">Output messages.</param>
		/// <returns>The validation result.</returns>
		public override bool ValidateData(OutputMessages output)
		{
			// The base result is computed first; the generator-specific checks below run only when
			// a GeneratorManager is present.
			bool valid = base.ValidateData(output);

			if (GeneratorManager != null)
			{
				// The && short-circuits, so ValidateFormPart is skipped once the part is already
				// invalid.
				valid = valid && GetGeneratorManager().ValidateFormPart(this);

				// The &= operator does not short-circuit, so every node is validated and writes
				// its messages to output even after an earlier failure.
				foreach (BaseDesignerNode node in GetNodesCollection(true))
					valid &= node.ValidateNode(output);
			}

			return valid;
		}
		#endregion

		#region Resources generation

		/// <summary>
		/// Returns without doing anything when CheckPolEnvironment is true.
		/// </summary>
		private static void ImportGeneratorResources(object part)
		{
			if (HelperPol.CheckPolEnvironment())
				return;

			Generator.Generator.UpdateMetadataAndImages(((FormDesignerPart)part).GeneratorManager, (FormDesignerPart)part);

			// Only resource definitions tagged with the pattern's design pattern id are
			// considered.
			foreach (ResourceDefAttribute rsc in ((FormDesignerPart)part).GeneratorManager.GetResourcesDefinitionAttributes().
				Where(x => x.Categories.Contains(((FormDesignerPart)part).KBObject.PatternInstancePart.Instance.Pattern.DesignPattern.Id)))
			{
				// The object property named after the resource holds the last imported version and
				// must parse as a dotted version string. For example, a stored "1.2" against a
				// SinceVersion of 1.3 falls through and refreshes the resource; a stored "1.3" is
				// skipped.
				if (new Version(((FormDesignerPart)part).KBObject.Properties.GetPropertyValue<String>(rsc.Name)) >= rsc.SinceVersion)
					continue;
				// Update some resources
				Generator.Generator.GetParentObject(((FormDesignerPart)part).GeneratorManager, ((FormDesignerPart)part).Model, rsc);
			}
		}

		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// An imported web panel is released instead of regenerated, and no content generation
			// happens for it.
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
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int errorCode = 0;
			string errorMessage = string.Empty;
			// Generation stops after showing the error when the pattern is not authorized for this
			// model.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.PatternId, part.Model, out errorCode, out errorMessage))
			{
				part.GeneratorManager.ShowAuthorizationError(errorMessage);
				return;
			}

			ImportGeneratorResources(part);
			CommonServices.Output.SelectOutput("General");
			// The General output is cleared so it shows only this generation run.
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(Messages.DesignerGeneratingObject, part.KBObject.QualifiedName.ToString()));

			// The extra EDD authorization check applies only to new or changed parts that use the
			// dynamic layout generator.
			if (FormDesignerUtilities.NeedToRemove(part) || part.DirtyProperties.Count > 0)
			{
				if (part.GeneratorManager.FormType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					HelperPol.CheckAuthorizationEDD(part.DynamicLayoutRootNode as BaseDesignerDynamicLayoutRootNode);
				}
			}

			(part.GeneratorManager as GeneratorManager).GeneratorEvents.BeforeGenerate(part);
			// Old messages are cleared before UpdateObject fills the out collections, so
			// ShowMessages reports only this run.
			part.ClearMessages();

			BaseCollection<FormVariable> validationMessages, missingParamMessages, dependenciesMessages;
			UpdateObject(part, out validationMessages, out dependenciesMessages, out missingParamMessages, out var codeErros,
				out var generatorsErros, out var replaceMethods);

			part.ShowMessages(validationMessages, missingParamMessages, dependenciesMessages, codeErros, generatorsErros,
				replaceMethods);
			// Generated objects are refreshed after the part itself has been updated, and before
			// AfterGenerate fires.
			UpdateGeneratedObjects(part);
			(part.GeneratorManager as GeneratorManager).GeneratorEvents.AfterGenerate(part);
		}

		/// <summary>
		/// Runs after the save. It raises the AfterSave event, validates the GAM export, and only
		/// then deletes the objects queued for removal during generation.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).GeneratorEvents.AfterSave((FormDesignerPart)part);
			ValidateGAMExport((FormDesignerPart)part);
			((FormDesignerPart)part).DeleteObjectsToRemove();
		}

		private static bool ShouldUpdateObjectContents(object part)
		{
			// Without a generator manager GUID there is nothing to generate, and read-only models
			// are never regenerated.
			Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
			if (generatorManagerGuid == null)
			{
				return false;
			}
			if (HelperPol.IsReadOnlyModel(((KBObjectPart)part).Model))
			{
				return false;
			}
			//generate content if the web form it is indeed new
			if (FormDesignerUtilities.NeedToRemove(part) || ((FormDesignerPart)part).DirtyProperties.Count > 0)
			{
				return true;
			}

			// A WebPanel can be considered as new if the Form was imported.
			if (((KBObjectPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
			{
				// For a WebPanel, the same new-or-dirty test is applied to its WebFormPart, which
				// covers an imported form.
				var webFormPart = ((KBObjectPart)part).KBObject.Parts.Get<WebFormPart>();
				if (FormDesignerUtilities.NeedToRemove(webFormPart))
				{
					return true;
				}
				return webFormPart.DirtyProperties.Count > 0;
			}

			return false;
		}

		public void UpdateObject()
		{
			// Runs the full update and discards every message collection; use
			// GenerateObjectContent when the messages must be shown.
			UpdateObject(this, out _, out _, out _, out _, out _, out _);
		}

		#endregion

		#region Deletion code

		/// <summary>
		/// Each released object is moved to the designer object's parent, its generated flag is
		/// cleared, and it is saved. As a result, ListOfGeneratedObjects no longer returns it.
		/// </summary>
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (var objectToRelease in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, objectToRelease);
			}
		}

		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectReleasing, ((KBObject)objectToRelease).TypeName, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).GeneratorManager.Name));
			((KBObject)objectToRelease).Parent = ((FormDesignerPart)part).KBObject.Parent;
			((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).Save();
		}
		#endregion

		#region helper methods

		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// Looks the object up in the designer object's module, using the generator's object
			// type and ObjectName.
			return KBObject.Get(part.Model, objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module, objectGenerator.ObjectName));
		}

		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			// Only nodes that implement IGenerateObject are returned, taken from
			// GetNodesCollection(true).
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		#endregion

		#region Generated objects management

		private static void UpdateGeneratedObjects(object part)
		{
			// Collects every object that is saved in this pass; anything previously generated but
			// missing from the collection is queued for removal.
			BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();

			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
				foreach (IObjectGenerator objectGenerator in (node as IGenerateObject).GetObjectGenerators())
					UpdateGeneratedObject(part, node, objectGenerator, generatedObjects);

			UpdateGeneratedObjectsToRemove(part, generatedObjects);
		}

		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();

			Entity entityThis = ((KBObjectPart)part).KBObject;

			// Candidates are objects holding a Design reference to this object, and only those
			// flagged as generated by the designer are kept.
			foreach (EntityReference entityReference in entityThis.GetReferencesTo(DependencyReferenceCategory.Design))
			{
				KBObject kbObject = KBObject.Get(((KBObjectPart)part).Model, entityReference.From);

				if (kbObject.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
					generatedObjects.Add(kbObject);
			}
			return generatedObjects;
		}

		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			// A previously generated object that no generator produced this time is handed to
			// AddObjectToRemove and deleted after save.
			foreach (KBObject obj in ListOfGeneratedObjects(part).Where(o => !objectsToGenerate.Contains(o)))
				((FormDesignerPart)part).AddObjectToRemove(obj);
		}

		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			#region updating new objects

			// When the generator still wants its object, that object is created, renamed or
			// updated; otherwise any object it produced earlier is scheduled for removal.
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				KBObject generatedObject = null;

				// With no stored GUID for this generator id, a brand new object is created.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					generatedObject = KBObjectUtils.GetKBObjectFromGUID(((FormDesignerPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					// A stored GUID with no matching object in the model means it came from an
					// import. The object is recreated and given the stored GUID, so the node's
					// link to it stays valid.
					if (generatedObject == null) // Imported objects
					{
						generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						generatedObject.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					// If the generator's current name differs from the object's name, the object
					// is renamed in place rather than replaced.
					if (generatedObject.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
						CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectRenaming, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), generatedObject.Name));
						generatedObject.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
					}

					// The parent object is reassigned only on this existing-GUID path.
					Generator.Generator.SetParentObject((FormDesignerPart)part, generatedObject);
				}

				// Content is applied and saved for new and existing objects alike, and the object
				// is then recorded so it escapes removal.
				Generator.Generator.UpdateKBObject(generatedObject, (IObjectGenerator)objectGenerator);
				generatedObject.Save();
				generatedObjects.Add(generatedObject);
			}
			#endregion
			#region deleting previous existen objects
			else
			{
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
				{
					// The old object is queued only if it still exists.
					KBObject objectToRemove = KBObjectUtils.GetKBObjectFromGUID(((FormDesignerPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (objectToRemove != null)
						((FormDesignerPart)part).AddObjectToRemove(objectToRemove);

					((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
				}
			}
			#endregion
		}

		#endregion
	}
}
