/*
 * Loads the designer's node tree from serialized XML, exposes it to XPath queries, validates it
 * and drives content generation when the owning object is saved. GenerateObjectContent is the
 * central path: it checks authorization, imports generator resources whose recorded version is
 * older, refreshes a dynamic layout after changes and prepares generated objects. It then updates
 * variables and methods, reports the changes and updates generated objects, with extension hooks
 * before and after. A per-model flag in Globals.UpdatingDesignerResources blocks re-entry into
 * resource import and also stops generation while set. The private helpers take the part as object
 * and cast it back to FormDesignerPart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Cache;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.XmlDataConnector;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool DeserializeDataFrom(XmlElement dataElement, IGeneratorManager generatorManager, SerializationFormat format)
		{
			// A null element, or one with no child, returns false and leaves the current tree
			// unchanged.
			XmlNode dataNode = dataElement != null ? dataElement.FirstChild : null;
			if (dataNode == null)
			{
				return false;
			}
			// The scoped cache is disposed when the block exits, whether by return or by
			// exception.
			using (new ScopedModelObjectCache(KBObject.Model))
			{
				XmlDocument document = new XmlDocument();
				// The first child is imported into a fresh XmlDocument, so the parsed root belongs
				// to its own document; the cast requires that child to be an element.
				document.AppendChild(document.ImportNode((XmlElement)dataElement.FirstChild, true));
				XmlElement rootElement = (XmlElement)document.FirstChild;
				if (rootElement == null)
				{
					return false;
				}
				List<string> errors = new List<string>();
				List<string> warnings = new List<string>();
				// The generator manager creates the root node, so its concrete type depends on
				// that manager; it replaces any earlier tree before FromXml fills it.
				_RootNode = (BaseDesignerRootNode)generatorManager.CreateRootNode(this);
				RootElement.FromXml(rootElement, SerializationFormat.Internal, ref errors, ref warnings, true);
				return true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XPathNavigator CreateNavigator()
		{
			// Each call builds a new navigator over the current root element.
			return new FormDesignerXPathNavigator(RootElement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IBaseCollection<BaseDesignerNode> SelectElements(string xpath)
		{
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			// The cast to IXPathNavigable resolves the call against the interface rather than this
			// instance method; without it the call would recurse into itself.
			return (BaseDesignerNode)((IXPathNavigable)this).SelectSingleElement(xpath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ValidateData(OutputMessages output)
		{
			bool isValid = base.ValidateData(output);
			// With no generator manager, only the base validation decides and node validation is
			// skipped.
			if (base.GeneratorManager == null)
			{
				return isValid;
			}
			if (isValid)
			{
				// CanGenerate is consulted only when base validation passed.
				isValid = base.GetGeneratorManager().CanGenerate(this);
			}
			else
			{
				isValid = false;
			}
			// The non-short-circuit &= runs every node's Validate even after a failure, so all
			// messages reach output; for example, base true, CanGenerate false and all nodes valid
			// still gives false.
			foreach (BaseDesignerNode node in base.GetNodesCollection(true))
			{
				isValid &= node.Validate(output);
			}
			return isValid;
		}

		public KBObject SDPanel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!(KBObject is SDPanel))
				{
					return null;
				}
				SDPanel panel = KBObject as SDPanel;
				IGxDocument document;
				// When the panel is open in the UI, the instance held by the open document is
				// returned instead of the part's own object; if that object is not an SDPanel, the
				// as cast yields null.
				if (UIServices.IsUIAvailable && UIServices.DocumentManager.IsOpenDocument(panel, out document))
				{
					panel = document.Object as SDPanel;
				}
				return panel;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// Re-entry guard: import is skipped while the same model is already updating
			// resources.
			if (Globals.UpdatingDesignerResources.GetValue(part.Model))
			{
				return;
			}
			if (FormDesignerPart.IsImportingModel(part.Model))
			{
				return;
			}
			try
			{
				// The flag is set before any work and cleared in finally, even if initialization
				// or an import throws.
				Globals.UpdatingDesignerResources.SetValue(part.Model, true);
				part.GeneratorManager.InitializeResources(part);
				IEnumerable<ResourceDefAttribute> resources = part.GeneratorManager.GetResourcesDefinitionAttributes();
				// Resources whose model property is empty are skipped, so only resources with a
				// recorded version are compared.
				foreach (ResourceDefAttribute resource in resources.Where(resource => !string.IsNullOrEmpty(part.KBObject.Model.GetPropertyValue<string>(resource.PropertyName))))
				{
					// Versions compare numerically: stored "1.2" against 1.10 imports, because 2 <
					// 10; a string Version cannot parse throws, and finally still clears the flag.
					if (new Version(part.KBObject.Model.GetPropertyValue<string>(resource.PropertyName)) < resource.Version)
					{
						part.GeneratorManager.ImportResource(part.Model, resource);
					}
				}
			}
			finally
			{
				Globals.UpdatingDesignerResources.ClearValue(part.Model);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// An object listed as an imported web panel is released instead of regenerated.
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}
			if (FormDesignerPart.ShouldUpdateObjectContents(part))
			{
				FormDesignerPart.GenerateObjectContent(part);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int authorizationCode;
			string authorizationMessage;
			byte authorizationStatus;
			// An authorization failure shows the error and stops before any output or generation.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.AuthorizationProduct, part.Model, out authorizationCode, out authorizationMessage, out authorizationStatus))
			{
				part.GeneratorManager.ShowAuthorizationError(authorizationMessage, authorizationStatus);
				return;
			}
			// Generation is skipped while ImportGeneratorResources holds the flag for this model.
			if (Globals.UpdatingDesignerResources.GetValue(part.Model))
			{
				return;
			}
			FormDesignerPart.ImportGeneratorResources(part);
			// The General output pane is cleared before the heading line, so only this run's
			// messages show.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(Resources.GeneratingObject, part.KBObject.QualifiedName.ToString()));
			// Only the dynamic layout generator refreshes its layout, and only when the part or
			// its properties changed; the cast assumes the root node is a dynamic layout root.
			if ((part.Dirty || part.DirtyProperties.Count > 0) && part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
			{
				(part.RootNode as BaseDesignerDynamicLayoutRootNode).RefreshLayout();
			}
			(part.GeneratorManager as GeneratorManager).Extension.OnBeforeGenerate(part);
			// Order matters: generated objects are prepared before UpdateObject computes changes,
			// and updated only after the messages are shown.
			FormDesignerPart.PrepareGeneratedObjects(part);
			BaseCollection<FormVariable> variablesToAdd;
			BaseCollection<FormVariable> variablesToUpdate;
			BaseCollection<FormVariable> variablesToRemove;
			BaseCollection<CodeParseHelper.MethodCode> methodsToAdd;
			BaseCollection<CodeParseHelper.MethodCode> methodsToUpdate;
			BaseCollection<ReplaceMethod> methodsToReplace;
			// The six change collections computed here are passed straight to ShowMessages.
			FormDesignerPart.UpdateObject((object)part, true, out variablesToAdd, out variablesToUpdate, out variablesToRemove, out methodsToAdd, out methodsToUpdate, out methodsToReplace);
			part.ShowMessages(variablesToAdd, variablesToRemove, variablesToUpdate, methodsToAdd, methodsToUpdate, methodsToReplace);
			FormDesignerPart.UpdateGeneratedObjects(part);
			(part.GeneratorManager as GeneratorManager).Extension.OnAfterGenerate(part);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).Extension.OnAfterSave((FormDesignerPart)part);
			// The after-save hook runs first, then generated objects are saved and the entity name
			// refreshed.
			FormDesignerPart.SaveGeneratedObjects(part);
			XmlRepositoryDAL.RefreshEntityName((FormDesignerPart)part);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ShouldUpdateObjectContents(object part)
		{
			// A part with no generator manager guid is never regenerated.
			Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
			if (!generatorManagerGuid.HasValue)
			{
				return false;
			}
			if (FormDesignerPart.IsImportingModel(((FormDesignerPart)part).Model))
			{
				return false;
			}
			if (((FormDesignerPart)part).Dirty)
			{
				return true;
			}
			if (((Jalnora.Common.Properties.PropertiesObject)part).DirtyProperties.Count > 0)
			{
				return true;
			}
			// For objects other than web panels only the part's own changes count; a web panel
			// also counts changes in its web form part.
			if (!(((FormDesignerPart)part).KBObject is WebPanel))
			{
				return false;
			}
			// The web form part is read without a null check, so it is expected on every web
			// panel.
			WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
			if (webFormPart.Dirty)
			{
				return true;
			}
			return ((Jalnora.Common.Properties.PropertiesObject)webFormPart).DirtyProperties.Count > 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateObject(bool preValidate)
		{
			BaseCollection<FormVariable> variablesToAdd;
			BaseCollection<FormVariable> variablesToUpdate;
			BaseCollection<FormVariable> variablesToRemove;
			BaseCollection<CodeParseHelper.MethodCode> methodsToAdd;
			BaseCollection<CodeParseHelper.MethodCode> methodsToUpdate;
			BaseCollection<ReplaceMethod> methodsToReplace;
			// This public overload discards the change collections, so nothing is reported to the
			// user.
			FormDesignerPart.UpdateObject((object)this, preValidate, out variablesToAdd, out variablesToUpdate, out variablesToRemove, out methodsToAdd, out methodsToUpdate, out methodsToReplace);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObjects(object part)
		{
			// Each object from ListOfGeneratedObjects is released in turn.
			foreach (KBObject objectToRelease in FormDesignerPart.ListOfGeneratedObjects(part))
			{
				FormDesignerPart.ReleaseGeneratedObject(part, objectToRelease);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			// Releasing logs the object, removes its references from the owning object, clears the
			// generated-by-designer property and saves it.
			CommonServices.Output.AddLine(string.Format(Resources.ReleasingGeneratedObject, ((KBObject)objectToRelease).Module, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).GeneratorManager.Name));
			((KBObject)objectToRelease).RemoveReferencesFrom(((FormDesignerPart)part).KBObject.Key);
			((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
			((KBObject)objectToRelease).Save();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// The generated object is looked up in the owning object's module by the generator's
			// type and name.
			return KBObject.Get(part.Model, objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module, objectGenerator.ObjectName));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			// Only nodes implementing IGenerateObject take part in object generation.
			return from node in ((FormDesignerPart)part).GetNodesCollection(true)
				where node is IGenerateObject
				select node;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdateGeneratedObjects(object part)
		{
			// Objects collected while every generator of every node runs are handed to
			// UpdateGeneratedObjectsToRemove afterwards.
			BaseCollection<KBObject> updatedObjects = new BaseCollection<KBObject>();
			foreach (BaseDesignerNode node in FormDesignerPart.GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in (node as IGenerateObject).GetObjectGenerators())
				{
					FormDesignerPart.UpdateGeneratedObject(part, node, objectGenerator, updatedObjects);
				}
			}
			FormDesignerPart.UpdateGeneratedObjectsToRemove(part, updatedObjects);
		}
	}
}
