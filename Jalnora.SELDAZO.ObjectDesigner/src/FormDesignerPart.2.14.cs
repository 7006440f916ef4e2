/*
 * Regenerates the designed object's content when it is saved, validates the designer part, and
 * keeps track of the objects the designer generates. OnSaveKBObject either releases the part, when
 * its object is in the imported set, or hands it to GenerateObjectContent when
 * ShouldUpdateObjectContents finds changes. GenerateObjectContent checks authorization, imports
 * generator resources, marks the panel, updates generated objects and then the object, shows
 * messages and refreshes the outline. Generated objects are found through Calls references to this
 * object that carry the designer's generated flag. After a save, AfterSaveKBObject releases them
 * and clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Source;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Interop;
using LanviRa.Utils;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.Managers.ObjectDesignerLocationManager;
using Jalnora.SELDAZO.ObjectDesigner.ControlsModel;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Common;
using Artech.Common.Framework;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Services;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ContextHelper;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Test;
using Artech.Common.Storage;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.Common.XmlSave;
using Artech.Architecture.Common.Connection.Notification;
using Artech.Architecture.Common.Events.Diagram;
using Artech.Udm.Framework.Activation.Resolution;
using Jalnora.SELDAZO.Common.BusinessLogic;
using Artech.Common.Properties;
using Artech.Common.Properties.WebGenerated;
using Jalnora.SELDAZO.ObjectDesigner.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner.ControlsModel.UDM.Scopes;
using Jalnora.SELDAZO.ObjectDesigner.ControlsModel.Utils;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.Windows;
using Jalnora.SELDAZO.ObjectDesigner.UDM.ControlLibraries;
using Artech.Udm.Format;
using GarmeLin.WorkWithDevices.Controls;
using Jalnora.SELDAZO.ObjectDesigner.ControlsModel.Model;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.ControlsModel.UDM;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Helpers;
using Artech.Architecture.UI.Framework.Objects;
using System.Security.Cryptography;
using System.Resources;
using Artech.Architecture.UI.Framework.Docking;
using System.ComponentModel;
using Artech.Common.Helpers.Packages;
using Artech.Common.Helpers.Types;
using Jalnora.SELDAZO.ObjectDesigner.ControlsModel.UDM.Components;
using Jalnora.SELDAZO.ObjectDesigner.NodeCreator;
using Artech.Architecture.Common.Constants;
using Jalnora.SELDAZO.Common.Components;
using Jalnora.SELDAZO.Common.WorkWithPlus.Controls;
using Artech.Architecture.Common.Interfaces;
using Jalnora.SELDAZO.Common.WorkWithPlus.UDM.Node;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Starts from the base validation. When there is no GeneratorManager, only that result is
		/// returned; otherwise the generator and every node are also validated.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
			bool validModel = base.ValidateData(output);

			if (GeneratorManager == null)
				return validModel;

			// The && skips GeneratorManager.Validate when base validation has already failed.
			validModel = validModel && GeneratorManager.Validate(this);

			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				// The &= still evaluates node.Validate after a failure, so every node writes its
				// messages to output.
				validModel &= node.Validate(output);
			}

			return validModel;
		}

		/// <summary>
		/// Returns null for objects that are not an SDPanel. When the UI is available and the panel
		/// is open in a document, it returns the document's object instead of the part's object, so
		/// callers see the instance being edited.
		/// </summary>
		public KBObject SDPanel
		{
			get
			{
				if (!(this.KBObject is SDPanel))
					return null;

				SDPanel dataPanel = this.KBObject as SDPanel;

				IGxDocument document;
				if (UIServices.IsUIAvailable && UIServices.DocumentManager.IsOpenDocument(dataPanel, out document))
					dataPanel = document.Object as SDPanel;

				return dataPanel;
			}
		}

		#region Auxiliary render methods

		private static bool _importingResources;

		/// <summary>
		/// Does nothing while an import is already running or while the model itself is importing.
		/// Otherwise it imports the generator's resources and then assigns packages for resources
		/// whose model version is too old.
		/// </summary>
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			if (!_importingResources)
			{
				if (ImportHelper.IsImporting(part.Model))
					return;

				// Static flag shared by every part, so only one import runs at a time across all
				// forms. It is reset when the import ends, whether or not it succeeds.
				_importingResources = true;
				try
				{

				part.GeneratorManager.ImportResources(part);

				// new Version() is 0.0, so this keeps only resources that set the first minimum
				// version and leave the second one unset.
				foreach (ResourceDefAttribute resource in part.GeneratorManager.GetResourcesDefinitionAttributes().Where(o => o.ArtechGxMinVersion != new Version() && o.ArtechMinVersion == new Version()))
				{
					// The model property named after the resource is parsed as a Version, and the
					// constructor throws if that text is not a valid version. For example, a
					// property of "1.2" against a minimum of 1.5 assigns the package, while "2.0"
					// is skipped.
					if (!(new Version(part.KBObject.Model.GetPropertyValue<string>(resource.Name)) < resource.ArtechGxMinVersion))
						continue;

					part.GeneratorManager.AssignPackage(part.Model, resource);
				}
				}
				finally
				{
				_importingResources = false;
				}
			}
		}

		#endregion

		/// <summary>
		/// A null imported list skips the Guid check and goes straight to the update test.
		/// </summary>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
				part.ReleaseObject();
			else if (ShouldUpdateObjectContents(part))
				GenerateObjectContent(part);
		}

		#region Generate object

		/// <summary>
		/// Runs the full regeneration. An authorization failure shows an error and stops before
		/// anything is imported or changed.
		/// </summary>
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int errorCode = 0;
			string errorMessage = string.Empty;
			byte errorId;
			BaseCollection<FormVariable> variablesOutput;
			BaseCollection<FormVariable> variablesInput;
			BaseCollection<FormVariable> variablesLocal;
			BaseCollection<MethodCode> methodsCode;
			BaseCollection<MethodCode> properties;
			BaseCollection<ReplaceMethod> objectMethodsReplacement;

			if (!HelperPol.CheckAuthorization(part.GeneratorManagerGuid, part.Model, out errorCode, out errorMessage, out errorId))
			{
				part.GeneratorManager.ShowAuthorizationError(errorMessage, errorId);
				return;
			}

			// Returns while resources are being imported, so content is never regenerated in the
			// middle of an import.
			if (_importingResources)
				return;

			ImportGeneratorResources(part);

			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(Resources.UpdatingObject, part.KBObject.QualifiedName.ToString()));

			// The lost-property comparison runs only for the dynamic layout generator, and only
			// when the part or its properties have changed.
			if ((part.Dirty || part.DirtyProperties.Count > 0) && part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				LostPropertyTabHelper.CheckCompare(part.RootNode as Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerDynamicLayoutRootNode);

			(part.GeneratorManager as GeneratorManager).MarkPanel(part);

			// Runs while the panel is marked: generated objects are updated first, and the object
			// itself is updated after them.
			UpdateGeneratedObjects(part);

			// Passing true asks UpdateObject to pre-validate. Its out collections feed the
			// messages shown next.
			UpdateObject(part, true, out variablesOutput, out variablesInput, out variablesLocal, out methodsCode, out properties, out objectMethodsReplacement);

			part.ShowMessages(variablesOutput, variablesLocal, variablesInput, methodsCode, properties, objectMethodsReplacement);

			part.RefreshOutline();

			(part.GeneratorManager as GeneratorManager).UnMarkPanel(part);
		}

		#endregion

		#region After save

		/// <summary>
		/// Clears the generator view first, then releases every flagged generated object, then
		/// releases the object information attributes.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).ClearView(part);
			ReleaseGeneratedObjects(part);
			ReleaseObjectInformationAttributes(part);
		}
		#endregion

		#region Auxiliary methods

		/// <summary>
		/// The checks run in order. There is no update without a generator Guid or while importing.
		/// Any change to the designer part triggers one, and so does any change to the web form of
		/// a WebPanel.
		/// </summary>
		private static bool ShouldUpdateObjectContents(object part)
		{
			Guid? guid = ((FormDesignerPart)part).GeneratorManagerGuid;

			if (!guid.HasValue)
				return false;

			if (ImportHelper.IsImporting(((FormDesignerPart)part).Model))
				return false;

			if (((FormDesignerPart)part).Dirty)
				return true;

			if (((FormDesignerPart)part).DirtyProperties.Count > 0)
				return true;

			// Objects that are not WebPanels have no web form to check, so a clean designer part
			// means no update.
			if (!(((FormDesignerPart)part).KBObject is WebPanel))
				return false;

			WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
			if (webFormPart.Dirty)
				return true;

			return webFormPart.DirtyProperties.Count > 0;
		}
		#endregion

		#region UpdateObject

		/// <summary>
		/// Discards every collection produced by the update, so unlike GenerateObjectContent no
		/// messages are shown.
		/// </summary>
		public void UpdateObject(bool preValidate)
		{
			BaseCollection<FormVariable> variablesOutput, variablesInput, variablesLocal;
			BaseCollection<MethodCode> methodsCode, properties;
			BaseCollection<ReplaceMethod> objectMethodsReplacement;
			UpdateObject(this, preValidate, out variablesOutput, out variablesInput, out variablesLocal, out methodsCode, out properties, out objectMethodsReplacement);
		}

		#endregion

		#region Auxiliary methods
		/// <summary>
		/// Runs through the list built before any release, so clearing each flag does not affect
		/// this loop.
		/// </summary>
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject objectToRelease in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, objectToRelease);
			}
		}

		/// <summary>
		/// Writes an output line, releases the object against this part's model, clears its
		/// generated flag and saves it. After that it no longer appears in ListOfGeneratedObjects.
		/// </summary>
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			CommonServices.Output.AddLine(string.Format(Resources.ReleasingGeneratedObject, (objectToRelease as KBObject).QualifiedName, (objectToRelease as KBObject).Guid, (((FormDesignerPart)part).GeneratorManager as GeneratorManager).User));
			(objectToRelease as KBObject).Release(((FormDesignerPart)part).KBObject.Model);
			((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			(objectToRelease as KBObject).Save();
		}

		/// <summary>
		/// Looks the object up by the generator's type and name, qualified with this part's module.
		/// </summary>
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, Jalnora.SELDAZO.Common.Interop.IObjectGenerator objectGenerator)
		{
			return KBObject.Get(part.Model, objectGenerator.Type, new Jalnora.Architecture.Common.Objects.QualifiedName(part.KBObject.Module, objectGenerator.Name));
		}

		/// <summary>
		/// Considers only nodes that implement IGenerateObject, taken from the same collection used
		/// by validation.
		/// </summary>
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		/// <summary>
		/// Each node's generators add the objects they produce to objectsToGenerate. That list is
		/// then compared with the generated objects already referencing this form.
		/// </summary>
		private static void UpdateGeneratedObjects(object part)
		{
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();

			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in ((IGenerateObject)node).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
				}
			}

			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}

		/// <summary>
		/// Rebuilt on every call from the current references, so the result reflects flags saved so
		/// far.
		/// </summary>
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> listOfObjectsGenerated = new BaseCollection<KBObject>();

			// Objects that reference this form
			foreach (EntityReference reference in ((FormDesignerPart)part).KBObject.GetReferencesTo(ReferenceType.Calls))
			{
				// The lookup can yield null, so it is checked before any property is read.
				KBObject referencedObject = KBObject.Get(((FormDesignerPart)part).Model, reference.From);

				// Objects flagged as generated by the designer
				if (referencedObject != null && referencedObject.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner") && referencedObject.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
				{
					listOfObjectsGenerated.Add(referencedObject);
				}
			}
			return listOfObjectsGenerated;
		}

		/// <summary>
		/// A generated object is kept when an object to generate matches it by Guid or by qualified
		/// name, and the two shared type names are never removed. For example, an object whose Guid
		/// and name both appear nowhere in the list, and whose type is not shared, is queued for
		/// removal.
		/// </summary>
		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			BaseCollection<KBObject> objectsGenerated = ListOfGeneratedObjects(part);

			// Set objects to Remove
			foreach (KBObject objectDependency in objectsGenerated.Where(o => !objectsToGenerate.Any(p => p.Guid.Equals(o.Guid)) && !objectsToGenerate.Any(p => p.QualifiedName.Equals(o.QualifiedName)) && !new BaseCollection<string> { "LanviRa_SharedWebComponent", "WorkWithPlusSharedCode" }.Contains(o.Type.Name)))
			{
				((FormDesignerPart)part).AddObjectToRemove(objectDependency);
			}
		}
		#endregion
	}
}
