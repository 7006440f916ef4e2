/*
 * Regenerates the content of a designer part when its object is saved, and tracks the objects that
 * generation creates. OnSaveKBObject either releases the part of an imported web panel or, when
 * ShouldUpdateObjectContents finds changes, calls GenerateObjectContent. Generation checks
 * authorization and skips while resources are being imported, since the static _importingResources
 * flag is shared by every part. The generator manager's work runs between BeforeGeneration and
 * EndGeneration, and AfterSaveKBObject finishes it. Generated objects are found through the
 * K2BObjectDesigner_GeneratedByDesigner property on objects that reference the part's object, and
 * any that a pass no longer produces are queued for removal.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Security.Policy;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Layout;
using System.Xml.Serialization;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Helpers;
using Artech.Udm.Framework.Helpers;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.ProtocolForward;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Serializers;
using Artech.Genexus.Common.DefaultsSettings;
using Artech.Genexus.Common.ProtocolForward;
using Artech.Genexus.Common.Helpers;

using Artech.Udm.Language;
using Artech.Genexus.Common.Source;
using Artech.Common.Helpers.Source;

using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.SELDAZO.Common.Builders;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// Base implementation of the designer object part
	/// </summary>
	public partial class FormDesignerPart : KBObjectPart, IOptionalPart, ISource
	{
		/// <summary>
		/// Imports a resource only when its definition's required product version is met. A call
		/// made while an import is already running returns at once, and so does a call for a model
		/// where K2BFlavorHelper.IsCSharpAndJava reports true.
		/// </summary>
		static public void ImportGeneratorResources(FormDesignerPart part)
		{
			if (_importingResources)
			{
				return;
			}

			if (K2BFlavorHelper.IsCSharpAndJava(part.Model))
			{
				return;
			}

			// The flag is reset even if an import throws, so GenerateObjectContent does not
			// keep returning early for the rest of the session.
			_importingResources = true;

			try
			{
				part.GeneratorManager.InitializeResources(part);

				foreach (ResourceDefAttribute resourceDefAttrib in part.GeneratorManager.GetResourcesDefinitionAttributes())
				{
					// Reads the version string stored on the model under ProductVersionKey and
					// compares it with UseNewResourcesFrom. For example, a stored "3.2" against
					// 3.0 imports the resource, and a stored "2.9" skips it.
					if (!(new Version(((PropertiesObject)part.KBObject.Model).GetPropertyValue<string>(resourceDefAttrib.ProductVersionKey)) >= resourceDefAttrib.UseNewResourcesFrom))
					{
						continue;
					}
					part.GeneratorManager.ImportResource(part.Model, resourceDefAttrib);
				}
			}
			finally
			{
				_importingResources = false;
			}
		}

		/// <summary>
		/// When importedWebPanels lists the object, the part is released and nothing is generated.
		/// A null list means no object counts as imported.
		/// </summary>
		static public void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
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
		/// The order matters, because UpdateGeneratedObjects queues stale objects before
		/// AfterSaveKBObject calls RemoveObjectsToRemove.
		/// </summary>
		static public void GenerateObjectContent(FormDesignerPart part)
		{
			int cantMsg = 0;
			string currentObjectName = string.Empty;

			// Authorization is checked before the import flag, so an unauthorized call shows its
			// error even while resources are being imported.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.ProductKey, (KBModel)part.Model, out cantMsg, out currentObjectName))
			{
				part.GeneratorManager.ShowAuthorizationError(currentObjectName);
				return;
			}

			if (_importingResources)
			{
				return;
			}

			part.clearValidateLog();

			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(LanviRaResources.GeneratingObject, part.KBObject.QualifiedName.ToString()));

			// Layout widgets are refreshed only when the part has unsaved changes and uses the
			// dynamic layout generator. A root node of any other type is skipped.
			if ((part.Dirty || part.DirtyProperties.Count > 0) &&
				(part.GeneratorManager.Generator == ObjectDesignerGeneratorType.DynamicLayoutGenerator))
			{
				BaseDesignerDynamicLayoutRootNode root = part.RootNode as BaseDesignerDynamicLayoutRootNode;

				if (root != null)
				{
					root.UpdateLayoutWidgetCtrl();
				}
			}

			((GeneratorManager)part.GeneratorManager).BeforeGeneration(part);

			UpdateGeneratedObjects(part);

			BaseCollection<FormVariable> variables;
			BaseCollection<FormVariable> codeResult;
			BaseCollection<FormVariable> replaceParameter;
			BaseCollection<MethodCode> fixedInitialization;
			BaseCollection<MethodCode> fixedFinalization;
			BaseCollection<ReplaceMethod> replaceMethodes;

			UpdateObject(part, true, out variables, out codeResult, out replaceParameter, out fixedInitialization, out fixedFinalization, out replaceMethodes);
			
			// Passes the six collections filled by UpdateObject to ShowMessages, which receives
			// them in a different argument order.
			part.ShowMessages(variables, replaceParameter, codeResult, fixedInitialization, fixedFinalization, replaceMethodes);

			AfterSaveKBObject(part);

			((GeneratorManager)part.GeneratorManager).EndGeneration(part);
		}

		/// <summary>
		/// Takes an object and casts it to FormDesignerPart, so any other type throws
		/// InvalidCastException. Objects are removed after AfterGeneration and before the refresh.
		/// </summary>
		static internal void AfterSaveKBObject(object part)
		{
			((GeneratorManager)((FormDesignerPart)part).GeneratorManager).AfterGeneration((FormDesignerPart)part);
			((FormDesignerPart)part).RemoveObjectsToRemove();
			((FormDesignerPart)part).RefreshAfterSave();
		}

		/// <summary>
		/// Returns true only when the part has a generator manager, the model is not matched by
		/// K2BFlavorHelper.IsCSharpAndJava, and there are changes. Those changes can be on the part
		/// itself or, for a WebPanel, on its WebFormPart.
		/// </summary>
		static private bool ShouldUpdateObjectContents(object part)
		{
			Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;

			if (!generatorManagerGuid.HasValue)
			{
				return false;
			}

			if (K2BFlavorHelper.IsCSharpAndJava(((FormDesignerPart)part).Model))
			{
				return false;
			}

			if (((FormDesignerPart)part).Dirty || ((FormDesignerPart)part).DirtyProperties.Count > 0)
			{
				return true;
			}

			if (((FormDesignerPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
			{
				WebFormPart webForm = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();

				if (webForm.Dirty)
				{
					return true;
				}

				return webForm.DirtyProperties.Count > 0;
			}

			return false;
		}

        /// <summary>
        /// Runs the static UpdateObject on this part and discards every output collection.
        /// </summary>
        public void UpdateObject(bool preValidate)
        {
			BaseCollection<FormVariable> variables;
			BaseCollection<FormVariable> codeResult;
			BaseCollection<FormVariable> replaceParameter;
			BaseCollection<MethodCode> fixedInitialization;
			BaseCollection<MethodCode> fixedFinalization;
			BaseCollection<ReplaceMethod> replaceMethodes;

            UpdateObject(this, preValidate, out variables, out codeResult, out replaceParameter, out fixedInitialization, out fixedFinalization, out replaceMethodes);
        }
	    
        static private void ReleaseGeneratedObjects(object part)
		{
            foreach (KBObject generatedObj in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, generatedObj);
			}
		}

		static private void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			KBObject generatedObject = (KBObject)objectToRelease;

			CommonServices.Output.AddLine(string.Format(LanviRaResources.ReleasingGeneratedObject,
				generatedObject.Name,
				generatedObject.Description,
				((FormDesignerPart)part).GeneratorManager.Name));

			// Once the object is moved under the part's parent and its flag is cleared,
			// ListOfGeneratedObjects no longer returns it. It is therefore never queued for
			// removal afterwards.
			generatedObject.Parent = ((FormDesignerPart)part).KBObject.Parent;
			generatedObject.SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", (object)false);
			generatedObject.Save();
		}

		static public KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			return KBObject.Get(part.Model, objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module, objectGenerator.Name));
		}

		static private IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			// Keeps only the nodes from GetNodesCollection(true) that implement IGenerateObject.
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		static private void UpdateGeneratedObjects(object part)
		{
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();

			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in (node as IGenerateObject).GetObjectGenerators())
				{
					// The same objectsToGenerate collection is shared by all nodes and generators.
					// This lets UpdateGeneratedObjectsToRemove compare the whole pass against the
					// existing generated objects.
					UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
				}
			}

			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}

		static private BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> objectToDelete = new BaseCollection<KBObject>();
			// Scans the references to the part's object, using argument 2, and resolves each
			// source object. A source that no longer resolves is skipped, and a source that lacks
			// the property definition or has it set to false is ignored.
			foreach (EntityReference er in ((Jalnora.Architecture.Common.Objects.KBObjectPart)part).KBObject.GetReferencesTo(2))
			{
				KBObject referencingObject = KBObject.Get(((KBObjectPart)part).Model, er.From);
				if (referencingObject != null)
				{
					if (referencingObject.ContainsPropertyDefinition("K2BObjectDesigner_GeneratedByDesigner") &&
						referencingObject.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
					{
						objectToDelete.Add(referencingObject);
					}
				}
			}

			return objectToDelete;
		}

		static private void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			// An existing generated object that this pass did not produce is queued for removal,
			// for example one whose node was deleted. The actual removal happens later, in
			// AfterSaveKBObject.
			foreach (KBObject obj in ListOfGeneratedObjects(part).Where(o => !objectsToGenerate.Contains(o)))
			{
				((FormDesignerPart)part).AddObjectToRemove(obj);
			}
		}
	}
}
