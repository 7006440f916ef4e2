using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Architecture.Common.Collections;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region ValidateData
		/// <summary>
		/// Agrega mensajes al output, y retorna false si algun nodo arroja un error.
		/// </summary>
		/// <param name="output">El IOutputTarget al que se le agregan los mensajes.</param>
		/// <returns>False si ocurrio algun error.</returns>
		public override bool ValidateData(OutputMessages output)
		{
			// Al validar se valida la generacion y se agregan los resultados
			// en el outputtarget que recibe por parametro. El objeto principal
			// siempre deberia estar generado
			bool isValid = ValidatePartGeneratedCode(output);

			// Without a generator manager, only the generated code is validated.
			if (GeneratorManager != null)
			{
				// Short-circuiting skips the manager check after a failure. The nodes still run
				// with &=, so all of them add their messages.
				isValid = isValid && GetGeneratorManager().ValidateData(this);

				// Delegar en los nodos el agregar mensajes, si existe alguno
				// que arroje un error, el designer no debera seguir.
				foreach (BaseDesignerNode node in GetNodesCollection(true))
					isValid &= node.ValidateData(output);
			}

			return isValid;
		}
		#endregion

		#region Command / Events Impl
		public Jalnora.Architecture.Common.Objects.KBObject SDPanel
		{
			get 
			{
				SDPanel sdPanel= this.KBObject as SDPanel;

				if (sdPanel == null)
					return null;

				IGxDocument doc;
				// When the panel is open in the editor, the instance from the document is returned
				// so that unsaved edits are seen.
				if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(sdPanel, out doc))
					sdPanel= doc.Object as SDPanel;

				return sdPanel;
			}
		}
		#endregion // Command / Events Impl

		#region ImportContent
		/// <summary>
		/// Handler de eventos para importar las definiciones de recursos del generador.
		/// </summary>
		/// <param name="part">La parte a importar.</param>
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// A static flag, shared by every part, stops re-entry while an import is running,
			// including when it is reached again through GenerateObjectContent. The flag is
			// cleared when the import ends, even if UpdateLayout or an import throws.
			if (_importingResources)
				return;

			if (part.Model.IsReadOnly)
				return;

			_importingResources= true;
			try
			{
			part.GeneratorManager.UpdateLayout(part);

			// This selects the resource definitions whose version stored in the model differs from
			// the minimum version. It compares for inequality, so a newer stored version is also
			// imported again. The property value has to parse as a Version, otherwise the
			// constructor throws.
			System.Collections.Generic.IEnumerable<global::Jalnora.SELDAZO.ObjectDesigner.Interop.ResourceDefAttribute> resourcesToImport = part.GeneratorManager.GetResourcesDefinitionAttributes().Where(
																					x => !new Version(part.KBObject.Model.GetPropertyValue<string>(x.ResourceDefinitionId)).Equals(x.MinimumVersion));
			foreach (var resourceDefinition in resourcesToImport)
			{
				// The enumeration is lazy, so each definition is tested again just before its
				// import. An earlier import that changes the model property can therefore skip
				// later definitions that share it.
				if (!new Version(part.KBObject.Model.GetPropertyValue<string>(resourceDefinition.ResourceDefinitionId)).Equals(resourceDefinition.MinimumVersion))
					part.GeneratorManager.ImportKBObjectResources(part.Model, resourceDefinition);
			}

			}
			finally
			{
				_importingResources= false;
			}
		}
		#endregion
		
		#region GenerateContent

		/// <summary>
		/// Handler de eventos para guardar los objetos KB. Desejceta los cambios que se hicieron en el objeto.
		/// </summary>
		/// <param name="part"></param>
		public static void OnSaveKBObject(FormDesignerPart part, Jalnora.Common.Collections.BaseCollection<Guid> importedWebPanels)
		{
			// An object that is in the imported web panel list is released instead of being
			// regenerated.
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
		/// Genera el codigo del objeto del designer.
		/// </summary>
		/// <param name="part"></param>
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int authorizationResult = 0;
			string DesignerHash = string.Empty;
			byte DesignerHashVersion;
			// Generation runs only when authorization succeeds. Otherwise the designer content is
			// exported with the hash and hash version that the check returned.
			if (HelperPol.CheckAuthorization(part.GeneratorManager.Id, part.Model, out authorizationResult, out DesignerHash, out DesignerHashVersion))
			{
				// This avoids regenerating while resources are being imported, because the import
				// can lead back into this method.
				if (!_importingResources)
				{
					ImportGeneratorResources(part);
					CommonServices.Output.SelectOutput("General");
					CommonServices.Output.Clear();
					CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratingObject, part.KBObject.QualifiedName.ToString()));
					// The dynamic layout is rebuilt only when the designer changed. RootNode is
					// cast with "as", so a root of another type fails here with a null reference.
					if (part.Dirty || part.DirtyProperties.Count > 0)
					{
						if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
							(part.RootNode as BaseDesignerDynamicLayoutRootNode).UpdateLayout();
					}
					(part.GeneratorManager as GeneratorManager).Generator.BeforeUpdateObject(part);
					UpdateImportGenerationProperties(part);
					BaseCollection<FormVariable> updatedVariables;
					BaseCollection<FormVariable> toRemoveVariables;
					BaseCollection<FormVariable> invalidVariables;
					BaseCollection<MethodCode> generatedMethods;
					BaseCollection<MethodCode> invalidMethods;
					BaseCollection<ReplaceMethod> methodsToReplace;
					// The order matters. BeforeUpdateObject and the import properties run before
					// the code update, messages are shown from its outputs, and the initialization
					// code and AfterUpdateObject come after it.
					UpdateObject(part, true, out updatedVariables, out toRemoveVariables, out invalidVariables, out generatedMethods, out invalidMethods, out methodsToReplace);
					part.ShowMessages(updatedVariables, invalidVariables, toRemoveVariables, generatedMethods, invalidMethods, methodsToReplace);
					AddInitializationCode(part);
					(part.GeneratorManager as GeneratorManager).Generator.AfterUpdateObject(part);
				}
			}
			else
			{
				part.GeneratorManager.ExportContent(DesignerHash, DesignerHashVersion);
			}
		}

		/// <summary>
		/// The generator hook runs first. Then the generated objects are created or updated, and
		/// only after that are the objects that are no longer generated removed.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			((part as FormDesignerPart).GeneratorManager as GeneratorManager).Generator.AfterSaveKBObject(part);
			UpdateGeneratedObjects(part as FormDesignerPart);
			RemoveObjectsToRemove(part);
		}

		/// <summary>
		/// Indica si se debe actualizar o no el objeto.
		/// </summary>
		/// <remarks>
		/// El objeto no se actualiza si el objeto tiene sus propiedades "dirty" igual a cero o si el objeto asociado
		/// no se puede editar.
		/// En caso de ser un WebPanel, revisa tambien las propiedades del WebForm.
		/// </remarks>
		/// <param name="part"></param>
		/// <returns></returns>
		private static bool ShouldUpdateObjectContents(object part)
		{
			System.Nullable<System.Guid> managerGuid = (part as FormDesignerPart).GeneratorManagerGuid;
			// Without a generator manager, or with a read-only model, nothing is regenerated, even
			// when the part is dirty.
			if (!managerGuid.HasValue || (part as FormDesignerPart).Model.IsReadOnly)
				return false;

			if ((part as FormDesignerPart).Dirty || (part as FormDesignerPart).DirtyProperties.Count > 0)
				return true;

			WebFormPart webFormPart;
			// For a WebPanel, a change in its WebForm part alone is enough to trigger
			// regeneration.
			if (((FormDesignerPart)part).KBObject is WebPanel)
			{
				webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
				if (webFormPart != null && (webFormPart.Dirty || webFormPart.DirtyProperties.Count > 0))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Actualiza la parte generada del objeto.
		/// </summary>
		/// <param name="preValidate">Indica si se debe realizar una validacion previa.</param>
		public void UpdateObject(bool preValidate)
		{
			BaseCollection<FormVariable> updatedVariables;
			BaseCollection<FormVariable> removedVariables;
			BaseCollection<FormVariable> invalidVariables;
			BaseCollection<MethodCode> generatedMethods;
			BaseCollection<MethodCode> invalidMethods;
			BaseCollection<ReplaceMethod> methodsToReplace;

			UpdateObject(this, preValidate, out updatedVariables, out removedVariables, out invalidVariables, out generatedMethods, out invalidMethods, out methodsToReplace);
		}
		#endregion
		#region GeneratedObjectCode
		/// <summary>
		/// Libera y deja como nuevos los objetos generados por el generador desde el designer.
		/// </summary>
		/// <param name="part">Designer</param>
		private static void ReleaseGeneratedObjects(FormDesignerPart part)
		{
			foreach (KBObject objectToRelease in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, objectToRelease);
			}
		}

		private static void ReleaseGeneratedObject(FormDesignerPart part, KBObject objectToRelease)
		{
			CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerUnsetObjectsPropertyNotEqual, objectToRelease.TypeName, objectToRelease.Name, part.GeneratorManager.Name));
			// A released object moves to the designer object's parent and loses its generated
			// flag, so it is no longer listed as generated.
			objectToRelease.Parent = part.KBObject.Parent;
			objectToRelease.SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
			objectToRelease.Save();
		}

		/// <summary>
		/// Obtiene el objeto generado partir del IObjectGenerator (tipica generacion de los nodos).
		/// </summary>
		/// <param name="part">El Designer</param>
		/// <param name="objectGenerator">El IObjectGenerator a partir del cual se va a obtener el objeto</param>
		/// <returns>El KBObject que generara el IObjectGenerator; null si no existe.</returns>
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// The lookup uses the designer object's module and the generator's type and name. The
			// result is null when no such object exists.
			return KBObject.Get(part.Model, objectGenerator.GetObjectType(), new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName())) as KBObject;
		}

		/// <summary>
		/// Obtiene la enumeracio de nodos del designer a partir de los cuales se deben generar objetos
		/// de KB.
		/// </summary>
		/// <param name="part">Designer</param>
		/// <returns>Enumeracion de nodos IGenerateObject</returns>
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(FormDesignerPart part)
		{
			FormDesignerPart castpart = (FormDesignerPart)part as FormDesignerPart;

			return castpart.GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		/// <summary>
		/// Actualiza los objetos de KB generados por el Designer de acuerdo a la generacion de los nodos.
		/// </summary>
		/// <param name="part">Designer</param>
		private static void UpdateGeneratedObjects(FormDesignerPart part)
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

		/// <summary>
		/// Obtiene los objetos que referencian al objeto del designer y que fueron generados por el designer.
		/// </summary>
		/// <param name="part">Designer</param>
		/// <returns>Los objetos generados por el designer.</returns>
		private static BaseCollection<KBObject> ListOfGeneratedObjects(FormDesignerPart part)
		{
			BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();
			// Only objects referencing this one with reference type 2 are considered, and only
			// those whose GeneratedByDesigner property is defined and true.
			foreach (EntityReference reference in part.KBObject.GetReferencesTo(2))
			{
				KBObject referencingObject = KBObject.Get(part.Model, reference.From);
				if (referencingObject != null && referencingObject.ContainsPropertyDefinition("K2BObjectDesigner_GeneratedByDesigner") && referencingObject.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
				{
					generatedObjects.Add(referencingObject);
				}
			}
			return generatedObjects;
		}

		/// <summary>
		/// Actualiza los objetos de KB ya generados en el diseñado previamente para eliminar.
		/// </summary>
		/// <param name="part">Designer.</param>
		/// <param name="objectsToGenerate">Objetos que aun siguen generados, pero no se incluyen en este metodo.</param>
		private static void UpdateGeneratedObjectsToRemove(FormDesignerPart part, BaseCollection<KBObject> objectsToGenerate)
		{
			BaseCollection<KBObject> generatedObjectList = ListOfGeneratedObjects(part);
			// Anything previously generated that this pass did not create or update is queued for
			// removal. Objects are compared with BaseCollection.Contains.
			foreach (KBObject generatedObject in generatedObjectList.Where(obj => !objectsToGenerate.Contains(obj))) 
			{
				part.AddObjectToRemove(generatedObject);
			}
		}

		/// <summary>
		/// Actualiza el objeto de KB generado por el Designer de acuerdo a la generacion de los nodos.
		/// </summary>
		/// <param name="part">Designer</param>
		/// <param name="node"></param>
		/// <param name="objectGenerator"></param>
		/// <param name="generatedObjects"></param>
		private static void UpdateGeneratedObject(FormDesignerPart part, BaseDesignerNode node, IObjectGenerator objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (objectGenerator.ShouldGenerateObject())
			{
				KBObject generatedObject = null;
				// A node with no stored GUID for this generator id gets a brand new object.
				if (node.GetGeneratedObjectGUIDFromId(objectGenerator.Id) == null)
				{
					generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					generatedObject = KBObjectUtils.GetKBObjectFromGUID(part.Model, new System.Guid(node.GetGeneratedObjectGUIDFromId(objectGenerator.Id)));
					// The GUID is recorded but the object is missing, so it is recreated and given
					// the recorded GUID. This keeps the node's link to it valid.
					if (generatedObject == null)
					{
						generatedObject = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						generatedObject.Guid = new System.Guid(node.GetGeneratedObjectGUIDFromId(objectGenerator.Id));
					}
					// If the generator now returns a different name, the existing object is
					// renamed instead of a new one being created.
					if (generatedObject.Name != objectGenerator.GetObjectName())
					{
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectRenaming, generatedObject.TypeName, objectGenerator.GetObjectName(), generatedObject.Name));
						generatedObject.Name = objectGenerator.GetObjectName();
					}
					else
					{
						CommonServices.Output.AddLine("");
						CommonServices.Output.AddLine(string.Format(LanviRa.Resources.Messages.DesignerGeneratedObjectUpdating, generatedObject.TypeName, objectGenerator.GetObjectName()));
					}
					// The parent is only reassigned for objects that already had a GUID. New
					// objects get theirs through CreateOrUpdateNewObject.
					Generator.Generator.SetParentObject(part, generatedObject);
				}
				Generator.Generator.UpdateKBObject(generatedObject, objectGenerator);
				generatedObject.Save();
				// Adding the object here keeps it out of the removal list built by
				// UpdateGeneratedObjectsToRemove.
				generatedObjects.Add(generatedObject);
			}
			else
			{
				if (node.GetGeneratedObjectGUIDFromId(objectGenerator.Id) != null)
				{
					KBObject objectToRemove = KBObjectUtils.GetKBObjectFromGUID(part.Model, new System.Guid(node.GetGeneratedObjectGUIDFromId(objectGenerator.Id)));
					if (objectToRemove != null)
					{
						(part as FormDesignerPart).AddObjectToRemove(objectToRemove);
					}
					// The stored GUID is cleared even when the object no longer exists, so a later
					// generation creates a fresh object.
					node.ResetGeneratedObjectGUIDFromId(objectGenerator.Id);
				}
			}
		}		
		#endregion
	}
}
