/*
 * Validates the designer part and, when its object is saved, either releases the object or
 * regenerates its content from the designer nodes. Generation runs in a fixed order: authorization
 * check, resource import under a static re-entrancy flag, dynamic layout refresh, component dump,
 * update of the object's variables and methods with a report of the changes, then reconciliation
 * of generated objects. Objects that earlier runs generated are found through references to this
 * object together with a boolean designer property. Any of those the node generators no longer
 * produce are queued for removal. After saving, the schema, web data contract and factory method
 * are pushed out as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Runtime.InteropServices;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.BL.Framework.Helpers;

using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Common;
using Artech.Common.Engine;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.BL.Framework.Services;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;



namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", @"Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{

		/// <summary>
		/// Without a generator manager, only the part-level check runs. The manager check uses
		/// &amp;&amp; and is skipped once the result is false. The node checks use &amp;=, so every
		/// root node still writes its messages to output after an earlier failure.
		/// </summary>
		public override bool ValidateData(OutputMessages output)
		{
            bool valid = CheckEditions(this, output);

			if (GeneratorManager == null)
			{
				return valid;
			}

			var manager = (IGeneratorManager)this.GetGeneratorManager();
			valid = valid && manager.CheckEditions(this);

			foreach (BaseDesignerNode rootNode in GetNodesCollection(true))
			{
                valid &= CheckEditions(rootNode, output);
			}

            return valid;
		}


        /// <summary>
        /// Returns null for any object that is not an SDPanel. When the UI is available and an
        /// editor document for the panel is open, it returns that document's object instead of the
        /// part's own KBObject.
        /// </summary>
        public KBObject SDPanel	
		{
			get
			{
                SDPanel sdpanel;
                IGxDocument doc;

                if (!(this.KBObject is SDPanel))
                {
                    return null;
                }

                sdpanel = this.KBObject as SDPanel;
                if (UIServices.IsUIAvailable && UIServices.DocumentManager.IsOpenDocument(sdpanel, out doc))
                {
                    sdpanel = doc.Object as SDPanel;
                }
                return sdpanel;
            }
        }

        public static void ImportGeneratorResources(FormDesignerPart part)
		{
			// Re-entrancy guard: GenerateObjectContent also checks this flag, so generation
			// triggered while resources are being imported returns early instead of recursing into
			// another import. The flag is static, so it is shared by every part. It is reset in
			// finally, so an import that throws does not skip later imports and generations.
			if (_importingResources) return;
			// External pattern objects return before the flag is set, so they never block another
			// import.
			if (IsExternalPatternObject(part.Model)) return;
			_importingResources = true;
			try
			{
			// Resources are imported first, then each resource definition in turn.
			part.GetGeneratorManager().ImportK2BResources(part);

			// Keeps definitions with no Role and definitions whose Role is anything other than
			// CommonFunctionsAndSD.
			IEnumerable<ResourceDefAttribute> resourceDefList =  ((IGeneratorManager)part.GetGeneratorManager()).GetResourcesDefinitionAttributes().Where(i=> !i.Role.HasValue|| i.Role !=ResourceDefAttribute.CommonFunctionsAndSD);

			foreach (ResourceDefAttribute i in resourceDefList)
			{							
				// The resources file stores a version string under each definition key. A
				// definition is skipped when that stored version is older than the one it first
				// appears in: stored "1.2" against FirstAvailableVersion 2.0 gives 1.2 < 2.0, so
				// the definition is skipped. A null or malformed string makes the Version
				// constructor throw, and the finally block still clears the flag.
				if (new Version(part.GeneratorResourcesFile.GetPropertyValue<string>(i.Key)) < i.FirstAvailableVersion)
				    continue;
				part.GetGeneratorManager().ImportResources(part.Model, i);
			}
			}
			finally
			{
				_importingResources = false;
			}
        }

		/// <summary>
		/// An object listed among the imported web panels is released instead of regenerated.
		/// Otherwise generation runs only when ShouldUpdateObjectContents says so.
		/// </summary>
		public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
		{
			if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
			{
				part.ReleaseObject();
			}
			else if (ShouldUpdateObjectContents(part))
			{
				GenerateObjectContent(part);
			}
		}
		
		public static void GenerateObjectContent(FormDesignerPart part)
		{
			string warningMessage = string.Empty;
			int schemaVersion;
			byte licenseType;
			BaseCollection<FormVariable> variables, variablesRemoved, variablesAdded;
			BaseCollection<MethodCode> methodsAdded, methodsRemoved;
			BaseCollection<ReplaceMethod> methodsReplaced;

			// If authorization fails, the warning is shown and nothing is imported or generated.
			if (!HelperPol.CheckAuthorization(part.GetGeneratorManager(), part.KBObject.Model, out schemaVersion, out warningMessage, out licenseType))
			{
				ShowAuthorizationWarning(part.GetGeneratorManager(), warningMessage, licenseType);
				return;
			}

			// The guard is tested after authorization, so a nested call during an import can still
			// show the authorization warning before it returns.
			if (_importingResources)
			{
				return;
			}

			ImportGeneratorResources(part);

			// Clears the General output pane on every generation, so only this run's messages
			// remain.
			CommonServices.Output.SelectOutput("General");
			CommonServices.Output.Clear();
			CommonServices.Output.AddLine(string.Format(CommonMessages.GeneratingObjectContent, part.KBObject.QualifiedName.ToString()));

			// The dynamic layout is rebuilt only when properties changed and the manager generates
			// dynamic layouts.
			if (ShouldUpdatePropertyGenerator(part) || part.DirtyProperties.Count > 0)
			{
				if (part.GetGeneratorManager().GetGenerationType() == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
				{
					UpdateDynamicLayout(part.RootNode as BaseDesignerDynamicLayoutRootNode);
				}
			}

			DumpFormDynamicComponentToConceptor(part.GetGeneratorManager() as GeneratorManager, part);
			UpdateCallOptimization(part);

			// preValidate is true here; the six out collections are passed straight to
			// ShowMessages.
			UpdateObject(part, true, out variables, out variablesRemoved, out variablesAdded,
				out methodsAdded, out methodsRemoved, out methodsReplaced);

			part.ShowMessages(variables, variablesAdded, variablesRemoved, methodsAdded, methodsRemoved, methodsReplaced);

			// Generated objects are reconciled only after the object itself is updated, and the
			// data contract is dumped last.
			UpdateGeneratedObjects(part);
			DumpDataContractToConceptor(part.GetGeneratorManager() as GeneratorManager, part);
        }
		
		/// <summary>
		/// Takes object but casts to FormDesignerPart on every use, so any other argument throws
		/// InvalidCastException.
		/// </summary>
		internal static void AfterSaveKBObject(object part)
		{
			DumpSchemaToConceptor(((FormDesignerPart)part).GetGeneratorManager() as GeneratorManager, (FormDesignerPart)part);
			DumpWebDataContractToConceptor((FormDesignerPart)part);
			UpdateExposableWebPanelFactoryMethod((FormDesignerPart)part);
		}
		
		/// <summary>
		/// False without a generator manager Guid or for external pattern objects. True when the
		/// part's properties changed. For a WebPanel, changes on its WebFormPart also count. Every
		/// other case is false.
		/// </summary>
		private static bool ShouldUpdateObjectContents(object part)
		{
			Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;

            if (! generatorManagerGuid.HasValue)
			{
				return false;
			}
            if (IsExternalPatternObject(((FormDesignerPart)part).Model))
            {
                return false;
            }

			//If there are DirtyProperties, we must regenerate the objects just in caso something that was modified affects the generated objects. 
			if (ShouldUpdatePropertyGenerator((FormDesignerPart)part) || ((FormDesignerPart)part).DirtyProperties.Count > 0)
			{
				return true;
			}

			if (((FormDesignerPart)part).KBObject is WebPanel)
			{
				WebFormPart webFormPart = ((WebPanel)((FormDesignerPart)part).KBObject).Parts.Get<WebFormPart>();

                if (webFormPart.ShouldUpdatePropertyGenerator())
				{
					return true;
				}
				if (webFormPart.DirtyProperties.Count > 0)
				{
					return true;
				}
				return false;
			}

			return false;
		}
		
		/// <summary>
		/// Runs the same update as generation but discards the change lists, so nothing is
		/// reported.
		/// </summary>
		public void UpdateObject(bool preValidate)
		{
			BaseCollection<FormVariable> variables, variablesRemoved, variablesAdded;
			BaseCollection<MethodCode> methodsAdded, methodsRemoved;
			BaseCollection<ReplaceMethod> methodsReplaced;

			UpdateObject(this, preValidate, out variables, out variablesRemoved, out variablesAdded,
				out methodsAdded, out methodsRemoved, out methodsReplaced);
		}
		
		
		/// <summary>
		/// Releases each object that ListOfGeneratedObjects currently reports for this part.
		/// </summary>
		private static void ReleaseGeneratedObjects(object part)
		{
			foreach (KBObject objectToRelease in ListOfGeneratedObjects(part))
			{
				ReleaseGeneratedObject(part, objectToRelease);
			}
		}
		
		/// <summary>
		/// Moves the object under this object's parent and clears the generated flag before saving.
		/// Once saved, ListOfGeneratedObjects no longer returns it, so it is not queued for removal
		/// later.
		/// </summary>
		private static void ReleaseGeneratedObject(object part, object objectToRelease)
		{
			CommonServices.Output.AddLine(string.Format(CommonMessages.ReleasingGeneratedObject, ((KBObject)objectToRelease).TypeDescriptor.Name, ((KBObject)objectToRelease).Name, ((FormDesignerPart)part).GetGeneratorManager().Name));
			((KBObject)objectToRelease).Parent = ((FormDesignerPart)part).KBObject.Parent;
			((KBObject)objectToRelease).SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);

			((KBObject)objectToRelease).Save();
		}
		
		/// <summary>
		/// Looks the object up by the generator's ConfigurationKey and by its name qualified with
		/// this object's module.
		/// </summary>
		public static Jalnora.Architecture.Common.Objects.KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
		{
			return BaseTypeHelper.GetKBObjectFromQualifiedName(((KBObjectPart)part).Model, objectGenerator.ConfigurationKey, new QualifiedName(((KBObjectPart)part).KBObject.Module, objectGenerator.Name));
		}
		
		/// <summary>
		/// Only nodes implementing IGenerateObject can supply object generators.
		/// </summary>
		private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
		{
			return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
		}
	
		private static void UpdateGeneratedObjects(object part)
		{
			// Shared by every UpdateGeneratedObject call and then used as the keep list.
			// Previously generated objects that are not in it are queued for removal.
			BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();

			foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
			{
                foreach (IObjectGenerator generator in ((IGenerateObject)node).GetObjectGenerators())
				{
					UpdateGeneratedObject(part, node, generator, generatedObjects);
				}
			}

			UpdateGeneratedObjectsToRemove(part, generatedObjects);
		}

        private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
		{
			BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();
			
		
			// Objects are taken from the references returned by GetReferencesTo(2), and any
			// reference whose Get returns null is skipped.
			foreach (EntityReference reference in ((KBObjectPart)part).KBObject.GetReferencesTo(2))
			{
				KBObject kbObject = KBObject.Get(((KBObjectPart)part).Model, reference.From);

				if (kbObject != null)
				{
                    // Checking the definition first means objects without the property are ignored
                    // rather than read.
                    if (((PropertiesObject)kbObject).ContainsPropertyDefinition("K2BObjectDesigner_GeneratedByDesigner") &&
					    ((PropertiesObject)kbObject).GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
					{
						generatedObjects.Add(kbObject);
                    }
				}
            }
			return generatedObjects;
		}

        private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
		{
			// Objects are only queued through AddObjectToRemove; nothing is deleted here.
			foreach (KBObject objectToRemove in ListOfGeneratedObjects(part).Where(i => !objectsToGenerate.Contains(i)))
			{			
				((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
			}
		}
	}

}
