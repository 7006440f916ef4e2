using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Runtime.InteropServices;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{

    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        public override bool ValidateData(OutputMessages output)
        {
            bool isValid = base.ValidateData(output);

            // Without a generator manager only the base validation applies, and node validation is
            // skipped entirely.
            if (this.GeneratorManager == null)
            {
                return isValid;
            }

            // The generator check runs only when base validation passed.
            if (isValid)
            {
                isValid = this.GetGeneratorManager().ValidateData(this);
            }
            else
            {
                isValid = false;
            }

            // Validate children data
            foreach (BaseDesignerNode node in this.GetNodesCollection(true))
            {
                // Every node is validated even after a failure, so all errors reach the output;
                // the node check runs before the && so it is never skipped.
                isValid = ValidateNode(node, output) && isValid;
            }

            return isValid;
        }


        public KBObject SDPanel
        {
			get
			{
				// This is necessary since the SD patterns don't support designer parts
				if (!(KBObject is SDPanel))
				{
					return null;
				}

				SDPanel sdPanel = KBObject as SDPanel;

				// Try to find it from the opened document
				if (UIServices.IsInitialized)
				{
					IGxDocument document;
					// An open document's instance is preferred, so the panel seen here includes
					// unsaved editor changes.
					if (UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
					{
						sdPanel = document.Object as SDPanel;
					}
				}

				return sdPanel;
			}

        }

		/// <summary>
		/// Method to import the resources of the generator
		/// </summary>
		/// <param name="part">Current object part</param>
		private static void ImportGeneratorResources(object part)
		{
			FormDesignerPart formPart = (FormDesignerPart)part;

			if (ResourcesHelper.IsImportDisabled())
			{
				return;
			}

			formPart.GeneratorManager.LoadResources(formPart);

            foreach (ResourceDefAttribute attribute in ((IGeneratorManager)formPart.GeneratorManager).GetResourcesDefinitionAttributes().Where(x => x.AllowUserOverrideValue))
            {
				// Validate if it has a better version
				if (new Version(formPart.KBObject.Model.GetPropertyValue<string>(attribute.BackupKey)) < attribute.BackupVersion)
				{
					formPart.GeneratorManager.ImportResource(formPart.Model, attribute);
				}
			}
		}

		/// <summary>
		/// Delegate to save the KBObject on the designer definition.
		/// </summary>
		/// <param name="part">Current object part</param>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			// An object imported as a web panel is released from the designer instead of being
			// regenerated.
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
				return;
			}

			else if (ShouldUpdateObjectContents(part))
			{
				GenerateObjectContent(part);
			}
		}

		/// <summary>
		/// Method to generate the object's content
		/// </summary>
		/// <param name="part">Current object part</param>
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			int errorCode = 0;
			string errorMsg = string.Empty;

			// Verify if the environment is set
			if (!HelperPol.CheckAuthorization(part.GeneratorManager.GetMainWindow(), part.Model, out errorCode, out errorMsg))
			{
				part.GeneratorManager.ShowAuthorizationError(errorMsg);
				return;
			}

			part.PrepareGeneration();

			// The General output is cleared, so each generation starts with a fresh log.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratingObject, part.KBObject.QualifiedName.ToString()));

			// Re-initialize the dynamic layout when the part changed
			if (part.Dirty || part.DirtyProperties.Count > 0)
			{
				// The root node is cast only for the dynamic layout generator; other generator
				// types keep the existing layout.
				if (((IGeneratorManager)part.GeneratorManager).GetGeneratorType() == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					(part.RootNode as BaseDesignerDynamicLayoutRootNode).Initialize();
				}
			}

            (part.GeneratorManager as GeneratorManager).Generator.Generate(part);

            part.SetupWebForm();

            // The update runs after SetupWebForm so it works on the form that was just set up; its
            // out collections feed the summary messages below.
            UpdateObject((object)part, 
                            out BaseCollection<FormVariable> variables, 
                            out BaseCollection<FormVariable> parmVariables, 
                            out BaseCollection<FormVariable> otherSourceVariables, 
                            out BaseCollection<MethodCode> methodCodes, 
                            out BaseCollection<MethodCode> otherSourceAdHocMethodCodes, 
                            out BaseCollection<ReplaceMethod> replaceMethods);

            part.ShowMessages(variables, otherSourceVariables, parmVariables, methodCodes, otherSourceAdHocMethodCodes, replaceMethods);

            // References are updated after the content is written, so they reflect the generated
            // result.
            part.UpdateReferences();

            //OpenWizards
            (part.GeneratorManager as GeneratorManager).Generator.OpenGeneratorWizards(part);
        }

        /// <summary>
        /// Runs after save because generating security info on an unsaved object would mark it
        /// dirty and force another save.
        /// </summary>
        internal static void AfterSaveKBObject(object part)
        {
            //We do this on aftersave because need to Save the object before. And the save consider the object dirty and save it.
            (((FormDesignerPart)part).GeneratorManager as GeneratorManager).Generator.GenerateSecurityInfo(part);

            //Setting the preferences after the object is created
            ((FormDesignerPart)part).SetPreferences();

            ((FormDesignerPart)part).AddToProject();

        }

		/// <summary>
		/// Validate if the designer contents should be re-generated
		/// </summary>
		/// <param name="part">Designer part</param>
		/// <returns>True if Designer must be re-generated</returns>
		private static bool ShouldUpdateObjectContents(object part)
		{
			FormDesignerPart formPart = (FormDesignerPart)part;

			// Validate if Designer has a generator
			if (!formPart.GeneratorManagerGuid.HasValue)
			{
				return false;
			}

			// Generation is suppressed while the model is importing, even when the part is dirty.
			if (ModelHelper.IsImporting(formPart.Model))
			{
				return false;
			}

			// Changes to the designer part itself always trigger regeneration, before any
			// object-type check.
			if (formPart.Dirty || formPart.DirtyProperties.Count > 0)
			{
				return true;
			}

			// Only web panels also regenerate when their web form part changes.
			if (!(formPart.KBObject is WebPanel))
			{
				return false;
			}

			WebFormPart webFormPart = formPart.KBObject.Parts.Get<WebFormPart>();
			if (webFormPart.Dirty)
			{
				return true;
			}

			return webFormPart.DirtyProperties.Count > 0;
		}

		/// <summary>
		/// Delegate method to update the object contents
		/// </summary>
		public void UpdateObject()
		{
			UpdateObject((object)this, out BaseCollection<FormVariable> variables, out BaseCollection<FormVariable> parmVariables, out BaseCollection<FormVariable> otherSourceVariables, out BaseCollection<MethodCode> methodCodes, out BaseCollection<MethodCode> otherSourceAdHocMethodCodes, out BaseCollection<ReplaceMethod> replaceMethods);
		}

		/// <summary>
		/// Method to release the generated objects
		/// </summary>
		/// <param name="part">Current object part</param>
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject objectToRelease in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, objectToRelease);
			}
		}

		/// <summary>
		/// Method to release a generated object
		/// </summary>
		/// <param name="part">Current object part</param>
		/// <param name="objectToRelease">Object to release</param>
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectReleasing, ((KBObject)objectToRelease).TypeName, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).GeneratorManager.Name));

			// Set the parent of the designer object
			((KBObject)objectToRelease).Parent = ((FormDesignerPart)part).KBObject.Parent;

			// Remove flag
			((KBObject)objectToRelease).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);

			// Save the object
			((KBObject)objectToRelease).Save();
		}

		/// <summary>
		/// Method to get the Genexus object from its object generator
		/// </summary>
		/// <param name="part">Current object part</param>
		/// <param name="objectGenerator">Current object generator</param>
		public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			// The object is looked up in the designer object's module, so a generator name
			// resolves only within that module.
			return KBObject.Get(part.Model, objectGenerator.Type, new QualifiedName(part.KBObject.Module, objectGenerator.GetObjectName()));
		}

		/// <summary>
		/// Gets the object generators
		/// </summary>
		/// <param name="part">Current object part</param>
		/// <returns>Generators collection</returns>
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}

		/// <summary>
		/// Method to update the generated objects.
		/// </summary>
		/// <param name="part">Current object part</param>
		private static void UpdateGeneratedObjects(object part)
		{
			// Collects every object saved in this pass, so the removal step only queues objects no
			// generator asked for.
			BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();

			// Update each one of the Genexus objects
			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
				foreach (IObjectGenerator objectGenerator in ((IGenerateObject)node).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, objectGenerator, generatedObjects);
				}
			}

			// Delete the objects that are not necessary
			UpdateGeneratedObjectsToRemove(part, generatedObjects);
		}

		/// <summary>
		/// Method to get the list of generated objects
		/// </summary>
		/// <param name="part">Current object part</param>
		/// <returns>List of objects</returns>
		private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> listOfObjects = new BaseCollection<KBObject>();

			// Only referencing objects that carry the generated-by-designer flag are counted;
			// other referrers are ignored.
			foreach (EntityReference entityReference in ((FormDesignerPart)part).KBObject.GetReferencesTo(2))
			{
			    KBObject objectGenerated = KBObject.Get(((FormDesignerPart)part).Model, entityReference.From);

				if (objectGenerated.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
				{
					listOfObjects.Add(objectGenerated);
				}
			}

			return listOfObjects;
		}

		/// <summary>
		/// Update the list of removed objects
		/// </summary>
		/// <param name="part">Current object part</param>
		/// <param name="objectsToGenerate">New list of objects</param>
		private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			// An object counts as orphaned when it is still flagged as generated by this designer
			// but no generator produced it in this pass; it is queued for removal rather than
			// deleted here.
			foreach (KBObject objectGenerated in ListOfGeneratedObjects(part).Where(objectGenerated => !objectsToGenerate.Contains(objectGenerated)))
			{
				((FormDesignerPart)part).AddObjectToRemove(objectGenerated);
			}
		}

		/// <summary>
		/// Update the generated objects
		/// </summary>
		/// <param name="part">Current object part</param>
		/// <param name="node">Current node</param>
		/// <param name="objectGenerator">Current object generator</param>
		/// <param name="generatedObjects">List of generated objects</param>
		private static void UpdateGeneratedObject(object part, object node, object objectGenerator, BaseCollection<KBObject> generatedObjects)
		{
			if (((IObjectGenerator)objectGenerator).ShouldGenerateObject())
			{
				// Create the Genexus object if necessary
				KBObject objectToGenerate = null;
				// No stored GUID means this generator has never produced an object for the node,
				// so a new one is created.
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) == null)
				{
					objectToGenerate = CreateOrUpdateNewObject(part, node, objectGenerator, true);
				}
				else
				{
					objectToGenerate = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));

					// When the object is created by a GXt, there is a new GUID, so we need to find it by its name
					if (objectToGenerate == null)
					{
						// The object is recreated by name and given the stored GUID again, so the
						// node's GUID-to-id mapping stays valid.
						objectToGenerate = CreateOrUpdateNewObject(part, node, objectGenerator, false);
						objectToGenerate.Guid = new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id));
					}
					
					// Validate if it has the same name as the generator
					if (objectToGenerate.Name != ((IObjectGenerator)objectGenerator).GetObjectName())
					{
                        CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectRenaming, objectToGenerate.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName(), objectToGenerate.Name));

						// Rename the object
						objectToGenerate.Name = ((IObjectGenerator)objectGenerator).GetObjectName();
					}
                    else
                    {
        				CommonServices.Output.AddLine("");
                        CommonServices.Output.AddLine(String.Format(Messages.DesignerGeneratedObjectUpdating, objectToGenerate.TypeName, ((IObjectGenerator)objectGenerator).GetObjectName()));
                    }

					// Set the parent in case the object was moved
					Generator.Generator.SetParentObject(part, objectToGenerate);
				}

				// Update the new object
				Generator.Generator.UpdateKBObject(objectToGenerate, objectGenerator);
				// Saving before adding to the list keeps the collection limited to objects that
				// were actually persisted.
				objectToGenerate.Save();

				generatedObjects.Add(objectToGenerate);
			}
			else
			{
				// Delete the existing object
				if (((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id) != null)
				{
					KBObject objectToDelete = LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(((KBObjectPart)part).Model, new Guid(((BaseDesignerNode)node).GetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id)));
					if (objectToDelete != null)
					{
						((FormDesignerPart)part).AddObjectToRemove(objectToDelete);
					}

					((BaseDesignerNode)node).ResetGeneratedObjectGUIDFromId(((IObjectGenerator)objectGenerator).Id);
				}
			}
		}
	}
}
