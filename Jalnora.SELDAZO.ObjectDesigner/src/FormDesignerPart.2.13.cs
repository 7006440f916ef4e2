/*
 * Handles the save-time work of a designer part: validating it, importing generator web resources,
 * regenerating the object's content, and tracking objects the designer created. On save,
 * OnSaveKBObject either releases the part for imported web panels or, when
 * ShouldUpdateObjectContents finds new or changed data, runs GenerateObjectContent. That method
 * checks authorization, imports resources, flattens dynamic layouts, and runs UpdateObject between
 * the generator's before and after hooks. The static _importingResources flag, shared by all
 * parts, stops resource import and content generation from re-entering while an import runs.
 * Generated objects are those that reference this object and have GeneratedByDesigner set to true;
 * any that no node produces any more are queued for removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.UI.Framework.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{

		/// <summary>
		/// Validates the data.
		/// </summary>
		/// <param name="output">The output.</param>
		/// <returns></returns>
		public override bool ValidateData(OutputMessages output)
		{
			// Generator validation runs first; if GeneratorManager is null, its result is the
			// whole answer.
			bool result = this.ValidateGenerator(output);

			if (this.GeneratorManager != null)
			{
				// The && short-circuits, so the manager's ValidateData is skipped once result is
				// false.
				result = result && this.GetGeneratorManager().ValidateData(this);

				foreach (BaseDesignerNode node in this.GetNodesCollection(true))
				{
					// The non-short-circuit &= still calls ValidateData on every node after a
					// failure, so each node reports its own messages to output.
					result &= node.ValidateData(output);
				}
			}

			return result;
		}

		/// <summary>
		/// Gets the SD panel, taken from the open document when it is being edited.
		/// </summary>
		/// <value>
		/// The SD panel.
		/// </value>
		public KBObject SDPanel
		{
			get
			{
				// Objects that are not SDPanel instances give null.
				if (!(this.KBObject is SDPanel))
					return null;
				SDPanel result = this.KBObject as SDPanel;
				// When a UI is present and the panel is open in an editor, the editor's instance
				// is returned so unsaved edits are seen; if that object is not an SDPanel, the
				// `as` cast makes the result null.
				if (IsUserInterfaceAvailable() &&
					((IDocumentManagerService)UIServices.DocumentManager).IsOpenDocument((KBObject)result, out IGxDocument opendoc))
				{
					result = opendoc.Object as SDPanel;
				}
				return result;
			}
		}

		/// <summary>
		/// Imports the generator resources.
		/// </summary>
		/// <param name="part">The part.</param>
		public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// Re-entry guard: a nested call made while an import runs does nothing.
			if (!_importingResources)
			{
				// Excluded models return before the flag is set, so the finally block is never
				// reached for them.
				if (IsExcludedModel(part.Model))
				{
					return;
				}

				_importingResources = true;
				try
				{
				part.GeneratorManager.ValidateResourcesDefinitionsOfOldObjects(part);

				// Only resource definitions marked as web resources are considered.
				IEnumerable<ResourceDefAttribute> resDefAttributeList = part.GeneratorManager.GetResourcesDefinitionAttributes().Where(rda => rda.WebResource);

				foreach (ResourceDefAttribute resDefAttribute in resDefAttributeList)
				{
					string importedResourceVersion = part.KBObject.Properties.GetPropertyValue<string>(resDefAttribute.VersionPropertyName);

					// The stored version string is parsed with System.Version, which throws on a
					// null or malformed value; the finally block still clears the flag.
					Version currentImportedResourceVersion = new Version(importedResourceVersion);

					Version expectedImportedResourceVersion = resDefAttribute.VersionWhenStartedUsingWebExternalResource;
					// A resource is imported only when the stored version is older than the
					// version given by the attribute. Example: with an expected 2.0, a stored 2.1
					// or 2.0 skips the resource, while a stored 1.5 imports it.
					if (expectedImportedResourceVersion.CompareTo(currentImportedResourceVersion) <= 0)
					{
						continue;
					}

					part.GeneratorManager.AddImportedResource(part.Model, resDefAttribute);
				}
				}
				finally
				{
					// The flag is cleared on normal completion and also when an exception is
					// thrown inside the loop.
					_importingResources = false;
				}
			}
		}

		/// <summary>
		/// Called when [save kb object].
		/// </summary>
		/// <param name="part">The part.</param>
		/// <param name="importedWebPanels">The imported web panels.</param>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// A panel found in the imported list is released rather than regenerated.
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
		/// Generates the object content.
		/// </summary>
		/// <param name="part">The part.</param>
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int type = 0;
			string root = String.Empty;
			// If authorization fails, only CallProcedureSerialize runs, using the root and
			// targetOption returned by the check, and generation stops.
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.ProductName,
				part.Model,
				out type,
				out root,
				out byte targetOption))
			{
				part.GeneratorManager.CallProcedureSerialize(root, targetOption);
				return;
			}

			// Generation is skipped while a resource import is in progress.
			if (_importingResources)
			{
				return;
			}

			ImportGeneratorResources(part);
			// The General output pane is cleared before this object's log line is written.
			ToolsOutput.CommandOutput.SelectOutput("General");
			ToolsOutput.CommandOutput.Clear();
			ToolsOutput.CommandOutput.AppendOutput(String.Format(StringResources.ManualLog_GeneratingObjectFormat, part.KBObject.QualifiedName.ToString()));

			// The dynamic-layout tree is flattened only when the part is new or has dirty
			// properties.
			if (part.IsNew || part.DirtyProperties.Count > 0)
			{
				if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					FlatTreeUpdate(part.RootNode as BaseDesignerDynamicLayoutRootNode);
				}
			}

			(part.GeneratorManager as GeneratorManager).Generator.BeforeCodeGeneration(part);
			// The object is serialized before UpdateObject computes its changes.
			part.SerializeKBObjectEmployee();
			// UpdateObject fills six collections of variables and methods to generate, remove or
			// replace; ShowMessages then reports them.
			FormDesignerPart.UpdateObject(part, true, out BaseCollection<FormVariable> variablesToGenerate,
							out BaseCollection<FormVariable> variablesWithCommentToGenerate,
							out BaseCollection<FormVariable> variablesToRemove,
							out BaseCollection<MethodCode> codeInVMCToGenerate,
							out BaseCollection<MethodCode> methodsToRemove,
							out BaseCollection<ReplaceMethod> replaceMethodsDescription);
			part.ShowMessages(variablesToGenerate, variablesToRemove, variablesWithCommentToGenerate, codeInVMCToGenerate, methodsToRemove, replaceMethodsDescription);
			// The repository is renewed before the generator's AfterCodeGeneration hook runs.
			part.RenewRepository();
			(part.GeneratorManager as GeneratorManager).Generator.AfterCodeGeneration(part);
		}

		/// <summary>
		/// Called when [after save kb object].
		/// </summary>
		/// <param name="part">Saving part</param>
		internal static void AfterSaveKBObject(object part)
		{
			(((FormDesignerPart)part).GeneratorManager as GeneratorManager).Generator.ExportTemplates((part as FormDesignerPart));
			// Templates are exported first, then the after-save actions run, then the refresh.
			ExecuteAfterSave(part);
			RefreshAfterSave(part);
		}

		/// <summary>
		/// Determines whether [should update object contents] [the specified part].
		/// </summary>
		/// <param name="part">The part.</param>
		/// <returns></returns>
		private static bool ShouldUpdateObjectContents(object part)
		{
			// Without a generator manager GUID there is nothing to regenerate.
			if (((FormDesignerPart)part).GeneratorManagerGuid == null)
			{
				return false;
			}

			if (IsExcludedModel(((KBObjectPart)part).Model))
			{
				return false;
			}

			// Any new or dirty designer part needs regeneration, whatever its object type.
			if (((KBObjectPart)part).IsNew ||
				((PropertiesObject)part).DirtyProperties.Count > 0)
			{
				return true;
			}

			// A clean designer part is regenerated only for a WebPanel, and then only when its web
			// form part is new or dirty.
			if (!(((KBObjectPart)part).KBObject is WebPanel))
			{
				return false;
			}

			WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();

			if (webFormPart.IsNew)
			{
				return true;
			}

			return ((PropertiesObject)webFormPart).DirtyProperties.Count > 0;
		}

		/// <summary>
		/// Updates the object.
		/// </summary>
		/// <param name="preValidate">if set to <c>true</c> [pre validate].</param>
		public void UpdateObject(bool preValidate)
		{
			// Overload for callers that do not need the six change collections; all of them are
			// discarded.
			FormDesignerPart.UpdateObject(this, preValidate, out _, out _, out _, out _, out _, out _);
		}

		/// <summary>
		/// Releases the generated objects.
		/// </summary>
		private static void ReleaseGeneratedObjects(object part)
		{
			// ListOfGeneratedObjects builds a new list, so releasing objects does not change the
			// collection being enumerated.
			foreach (KBObject objectToRelease in FormDesignerPart.ListOfGeneratedObjects(part))
			{
				FormDesignerPart.ReleaseGeneratedObject(part, objectToRelease);
			}
		}

		/// <summary>
		/// Releases the generated object.
		/// </summary>
		/// <param name="objectToRelease">The object to release.</param>
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			ToolsOutput.CommandOutput.AppendOutput(String.Format(StringResources.ManualLog_RemovingGeneratedObjectFormat, ((KBObject)objectToRelease).TypeDescriptor.Name, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).GeneratorManager.Name));

			// The designer reference is removed and the flag cleared before the release, so
			// ListOfGeneratedObjects no longer returns this object.
			RemoveDesignerReference(objectToRelease, ((KBObjectPart)part).KBObject.Key);

			((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);

			((KBObject)objectToRelease).Release();
		}


		/// <summary>
		/// Gets the KB OB ject from object generator.
		/// </summary>
		/// <param name="part">The part.</param>
		/// <param name="objectGenerator">The object generator.</param>
		/// <returns></returns>
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part,
															  IObjectGenerator objectGenerator)

		{
			// The object is looked up in the same module as this part's object, by the generator's
			// object type and name.
			return KBObject.Get(((KBObjectPart)part).Model, objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module,
																			   objectGenerator.Name));
		}

		/// <summary>
		/// Gets the generate object nodes.
		/// </summary>
		/// <param name="part">The part.</param>
		/// <returns></returns>
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			// Only nodes that implement IGenerateObject can produce objects.
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		/// <summary>
		/// Updates the generated objects.
		/// </summary>
		/// <param name="part">The part.</param>

		private static void UpdateGeneratedObjects(object part)
		{
			// UpdateGeneratedObject adds to this collection for every generator of every node; the
			// full set then decides what to remove.
			BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();

			IEnumerable<BaseDesignerNode> generateObjectNodes = GetGenerateObjectNodes(part);

			foreach (BaseDesignerNode node in generateObjectNodes)
			{
				IGenerateObject generateObjectNode = node as IGenerateObject;

				foreach (IObjectGenerator objectGenerator in generateObjectNode.GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
				}
			}

			UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
		}



		/// <summary>
		/// Lists the of generated objects.
		/// </summary>
		/// <param name="part">The part.</param>
		/// <returns></returns>
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> list = new BaseCollection<KBObject>();

			// Candidates are the objects that hold a UsedObject reference to this object;
			// reference.From is the referencing object.
			IEnumerable<EntityReference> references = ((KBObjectPart)part).KBObject.GetReferencesTo(LinkType.UsedObject);
			foreach (EntityReference reference in references)
			{
				KBObject obj = KBObject.Get(((KBObjectPart)part).Model, reference.From);

				// An object counts only if it defines the GeneratedByDesigner property and that
				// property is true.
				if ((obj != null) && obj.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner") &&
					(obj.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner")))
				{
					list.Add(obj);
				}
			}
			return list;
		}


		/// <summary>
		/// Updates the generated objects to remove.
		/// </summary>
		/// <param name="objectsToGenerate">The objects to generate.</param>
		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			BaseCollection<KBObject> list = ListOfGeneratedObjects(part);
			// Objects generated earlier but missing from this round are only queued with
			// AddObjectToRemove; they are not released here.
			foreach (KBObject obj in list.Where(o => !objectsToGenerate.Contains(o)))
			{
				((FormDesignerPart)part).AddObjectToRemove(obj);
			}
		}



	}
}
