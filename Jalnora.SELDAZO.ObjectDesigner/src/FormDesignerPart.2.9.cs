/*
 * Validates a designer part and drives generation of its owning object's content. On save, an
 * object whose guid is in the imported set is released; otherwise GenerateObjectContent runs when
 * the part, its properties or, for a web panel, its web form has changed. Generation checks
 * authorization, reloads the part, refreshes the generator, rewrites the object through
 * UpdateObject and reports messages. After save, generated objects are refreshed, and any
 * previously generated object not produced again is queued for removal. The static
 * _importingResources flag makes resource import and content generation return early while an
 * import is running.
 */
namespace Jalnora.SELDAZO.ObjectDesigner
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Xml.XPath;

	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.UI.Framework.Objects;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Collections;
	using Artech.Common.Diagnostics;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using GarmeLin.WorkWithDevices.Objects;
	using Artech.Udm.Framework.References;

	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Managers;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;

	using K2B = Jalnora.SELDAZO.Common;
	using Com = Artech.Common;

	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder",
		Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Public methods
		/// <summary>
		/// Combines the circular-reference check, the generator manager's validation and each
		/// node's validation into one result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool isValid = FormDesignerPart.CheckObjectCircularReferences(this, output);

			if (this.GeneratorManager != null)
			{
				// The && skips the generator manager's validation once the circular-reference
				// check has failed.
				isValid = isValid && this.GetGeneratorManager().ValidateData(this);

				foreach (BaseDesignerNode node in this.GetNodesCollection(true))
				{
					// The non-short-circuit &= still runs every node's ValidateData after a
					// failure, so each node can add its messages to output.
					isValid &= node.ValidateData(output);

				}
			}

			return isValid;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Returns null when the owning object is not an SD panel; otherwise it returns the object
		/// held by the open document, if there is one, in place of the part's own instance.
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

				SDPanel sdPanel = this.KBObject as SDPanel;

				IDocumentManagerService srv = FormDesignerUtilities.DocumentManager;
				IGxDocument doc;
				if (srv.IsOpenDocument(sdPanel, out doc))
				{
					sdPanel = doc.KBObject as SDPanel;
				}

				return sdPanel;
			}
		}
		#endregion

		#region Static methods
		/// <summary>
		/// Installs each generator resource that is not yet installed on this part and whose model
		/// version is older than the attribute's version.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// A call made while an import is already running does nothing.
			if (_importingResources)
			{
				return;
			}

			// Read-only models never get resources installed.
			if (K2BCommonHelper.IsReadOnlyModel(part.Model))
			{
				return;
			}

			// Set before any loading, and reset in the finally block even when LoadGenerator or
			// the version parse throws.
			_importingResources = true;

			try
			{
			// The generator must be loaded before its resource definition attributes are read
			// below.
			part.GetGeneratorManager().LoadGenerator(part);

            // Excluyo de la lista aquellos que ya han sido instalados sobre esta parte.
            foreach (ResourceDefAttribute
                att in from
                       att in part.GetGeneratorManager().GetResourcesDefinitionAttributes()
                       where
                           !part.ResourceInstalled(att.Name, att.Section, att.Version)
                       select
                          att)
            {
                // The model property named after the resource holds the installed version string;
                // it is parsed with System.Version, so a missing or malformed value throws here
                // and ends the import early.
                Version installedVersion = new Version(part.KBObject.Model.GetPropertyValue<string>(att.Name));
                // For example, a model value of "1.2" against an attribute version of 1.3 installs
                // the resource, while "1.3" against 1.3 skips it.
                if (installedVersion < att.Version)
                {
                    part.GetGeneratorManager().InstallResource(part.Model, att);
                }
            }
			}
			finally
			{
				_importingResources = false;
			}
		}

		/// <summary>
		/// A null importedWebPanels means no object is treated as imported, so only
		/// ShouldUpdateObjectContents decides whether to generate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
			}
			else
			{
				if (ShouldUpdateObjectContents(part))
				{
					GenerateObjectContent(part);
				}
			}
		}

		/// <summary>
		/// Authorization comes first, so an unlicensed call shows its error and writes nothing to
		/// the output pane.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			string errorMessage;
			byte accessId;
			int licenseStatus;
			BaseCollection<FormVariable> allFormVariables;
			BaseCollection<FormVariable> formVariables;
			BaseCollection<FormVariable> events;
			BaseCollection<K2B.CodeParseHelper.MethodCode> useCodes;
			BaseCollection<K2B.CodeParseHelper.MethodCode> internalCodes;
			BaseCollection<ReplaceMethod> replaceMethods;

			licenseStatus = 0;
			errorMessage = string.Empty;

			if (!HelperPol.CheckAuthorization(part.GetGeneratorManager().LicenseCategory, part.Model, out licenseStatus, out errorMessage, out accessId))
			{
				part.GetGeneratorManager().ShowAuthorizationError(errorMessage, accessId);
				return;
			}

			// Checked after authorization, so an import in progress still triggers the
			// authorization check but no generation.
			if (_importingResources)
			{
				return;
			}

			// The whole part is loaded before the dirty state and nodes are read.
			part.LoadAll();

			// The General output pane is cleared, so it shows only this generation's messages.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(StringTable.FormDesignerPart_GeneratingObject, part.KBObject.QualifiedName.ToString()));

			// The dynamic layout tree is converted only when there are real changes, using the
			// same test ShouldUpdateObjectContents applies to the part itself.
			if (FormDesignerPart.HasSourceModifiedAndValidated(part) || part.DirtyProperties.Count > 0)
			{
				if (part.GetGeneratorManager().GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					UpdateToDynamicLayoutGenerator(part.GetRootLayoutNode() as BaseDesignerDynamicLayoutRootNode);
				}
			}

			(part.GetGeneratorManager() as GeneratorManager).Generator.UpdateGenerator(part);
			// Dirty flags are cleared after the generator update, so later checks of
			// DirtyProperties on this part see no pending changes.
			part.ClearDirtyFlags();

			// Runs with preValidate set to true; the collected variables, events, codes and
			// replace methods feed ShowMessages.
			UpdateObject(part, true, out allFormVariables, out formVariables, out events, out useCodes, out internalCodes, out replaceMethods);
			part.ShowMessages(allFormVariables, events, formVariables, useCodes, internalCodes, replaceMethods);

			// Listeners are notified before the generator's AfterGenerateContent hook runs.
			part.NotifyContentGenerated();
			(part.GetGeneratorManager() as GeneratorManager).Generator.AfterGenerateContent(part);
		}

		/// <summary>
		/// Runs the generator's after-update hook, then refreshes generated objects, then adds or
		/// removes files for the master pages, in that order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GetGeneratorManager() as GeneratorManager).Generator.AfterUpdateGenerator(
				(FormDesignerPart)part);

			UpdateGeneratedObjects(part);

			GeneratorManagerHelper.AddOrRemoveFilesForAllMasterPages((FormDesignerPart)part);
		}
		#endregion

		#region PrivateStaticMethods
		/// <summary>
		/// Returns false when no generator manager guid is set or the model is read-only. Otherwise
		/// it returns true for changes in this part, and for a web panel also when its web form
		/// part was modified and validated or has dirty properties.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ShouldUpdateObjectContents(object part)
		{
			Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;

			if (!generatorManagerGuid.HasValue)
			{
				return false;
			}

			if (K2BCommonHelper.IsReadOnlyModel(((KBObjectPart)part).Model))
			{
				return false;
			}

			if (FormDesignerPart.HasSourceModifiedAndValidated(part) || ((KBObjectPart)part).DirtyProperties.Count > 0)
			{
				return true;
			}
			else if (((KBObjectPart)part).KBObject is WebPanel)
			{
				WebFormPart webForm = ((KBObjectPart)part).KBObject.Parts.Get<WebFormPart>();

				if (FormDesignerPart.HasSourceModifiedAndValidated(webForm))
				{
					return true;
				}

				//Cambios están en el WebForm entonces se actualiza el WFD
				return webForm.DirtyProperties.Count > 0;
			}
			else
			{
				// Objects other than web panels have no second part to check.
				return false;
			}
		}
		#endregion

		#region End Update

		/// <summary>
		/// This method Updates the variables of the generated object and after that it updates the Generated Objects.
		/// </summary>
		/// <param name="preValidate"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateObject(bool preValidate)
		{
			BaseCollection<FormVariable> allFormVariables;
			BaseCollection<FormVariable> formVariables;
			BaseCollection<FormVariable> events;
			BaseCollection<K2B.CodeParseHelper.MethodCode> useCodes;
			BaseCollection<K2B.CodeParseHelper.MethodCode> internalCodes;
			BaseCollection<ReplaceMethod> replaceMethods;
			// The out collections are discarded, so unlike GenerateObjectContent no messages are
			// shown.
			UpdateObject((object)this, preValidate,
				out allFormVariables,
				out formVariables,
				out events, out useCodes, out internalCodes, out replaceMethods);
		}
		#endregion

		#region Generated Objects
		/// <summary>
		/// Releases every object that ListOfGeneratedObjects reports for this part.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObjects(object part)
		{
			// release generated Controls
			foreach (KBObject objectToRelease in ListOfGeneratedObjects(part))
				ReleaseGeneratedObject(part, objectToRelease);
		}

		/// <summary>
		/// Logs the release, drops the reference to the form and sets the designer flag to false
		/// before saving. Either change alone keeps the object out of later ListOfGeneratedObjects
		/// results, which need both.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			CommonServices.Output.AddLine(string.Format(StringTable.FormDesignerPart_ReleasingObject,
				((KBObject)objectToRelease).Name,
				((KBObject)objectToRelease).Guid,
				((FormDesignerPart)part).GetGeneratorManager().Name));

			((KBObject)objectToRelease).RemoveReferenceTo(((KBObjectPart)part).KBObject.Key);

			((KBObject)objectToRelease).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).Save();
		}
		#endregion

		#region Update Generated Objects

		/// <summary>
		/// Returns the object in the given <see cref="Artech.K2B.Common.Interop.IObjectGenerator"/> position.
		/// </summary>
		/// <param name="objectGenerator"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// The lookup key is the model, the generator's object type, and a qualified name built
			// from the form's module and the generator's object name.
			return KBObject.Get(part.Model,
				objectGenerator.GeneratedObjectType,
				// Generated always in the same module that the Design. Change when
				// the control generator support specifying a module to put the object.
				new QualifiedName(((KBObjectPart)part).KBObject.Module, objectGenerator.GeneratedObjectName));
		}
		#endregion

		#region Update Generated Objects / Common Code
		/// <summary>
		/// Nodes are taken from GetNodesCollection(true) and kept only if they implement
		/// IGenerateObject.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			// returns all the nodes in the designer that implements IGenerateObject interface
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjects(object part)
		{
			// to know which objects should be removed
			BaseCollection<KBObject> objectsToGenerate;

			// Each UpdateGeneratedObject call receives this collection, and it is then compared
			// with the previously generated objects to find stale ones.
			objectsToGenerate = new BaseCollection<KBObject>();

			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
				foreach (IObjectGenerator generator in ((IGenerateObject)node).GetObjectGenerators())
					UpdateGeneratedObject(part, node, generator, objectsToGenerate);

			// Runs only after every generator of every node has been processed, so an object is
			// never queued for removal before all of them have run.
			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}

		/// <summary>
		/// Returns a list of objects in the model containing the GeneratedByDesigner property with true value
		/// and with a relation with the current Form.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			// 1. Get all generated KBObjects.
			BaseCollection<KBObject> result = new BaseCollection<KBObject>();
			// Each reference's From key is loaded from the model; entries whose object is missing,
			// lacks the designer property or has it set to false are skipped.
			foreach (EntityReference referenceTo in ((FormDesignerPart)part).KBObject.GetReferencesTo(2))
			{
				KBObject generatedObject = Jalnora.Architecture.Common.Objects.KBObject.Get(((FormDesignerPart)part).Model, referenceTo.From);

				// make sure generated object still exists in the model
				if (generatedObject != null &&
					generatedObject.ContainsPropertyDefinition("K2BObjectDesigner_GeneratedByDesigner") &&
					generatedObject.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
					result.Add(generatedObject);
			}

			// The result may be empty when no referencing object carries the flag.
			return result;
		}

		/// <summary>
		/// Previously generated objects not produced in this pass are handed to AddObjectToRemove
		/// instead of being deleted here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			// ListOfGeneratedObjects delivers all objects generated with true value in the property GeneratedByDesigner
			foreach (KBObject generatedObject in ListOfGeneratedObjects(part).Where(generatedObject => !objectsToGenerate.Contains(generatedObject)))
				((FormDesignerPart)part).AddObjectToRemove(generatedObject);
		}
		#endregion
	}
}
