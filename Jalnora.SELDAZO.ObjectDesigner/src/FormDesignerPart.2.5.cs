/*
 * Validates the designer part, builds the designed object's content and keeps the objects
 * generated from it in step, all as static helpers that take the part as an argument. On save,
 * OnSaveKBObject either releases the part or runs GenerateObjectContent. That method checks
 * authorization, regenerates the dynamic layout when needed, updates the part and object, reports
 * imported items, and then reconciles the generated objects. Generated objects found to be no
 * longer produced are only queued for removal; AfterSaveKBObject deletes them later. A per-model
 * flag in Globals.UpdatingDesignerResources stops generation while resource import is running for
 * that model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Architecture.Common;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.BL.Framework.Helpers;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Structure;
using Artech.Packages.Patterns;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.Common.Layout;
using Artech.Architecture.UI.Framework.Navigation;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Export;
using Artech.Architecture.UI.Framework.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ExtensionPoints;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.API;

using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Language.UDM;
using Artech.Architecture.Language.Services;

using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder",
           Description = "Designer"
    )]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// Validate Object Part Data
        /// </summary>
        public override bool ValidateData(OutputMessages output)
        {
            // The part-level check seeds the result, so a failure here stays false through every
            // later step.
            bool ret = ValidatePart(this, output);

            // Without a generator manager only the part-level result is returned, and no node is
            // validated.
            if (GeneratorManager == null)
                return ret;

            // The generator manager's check runs only when the part check passed, and its result
            // then replaces ret.
            if (ret)
            {
                ret = GetGeneratorManager().ValidateKBObject(this);
            }

            // The non-short-circuit &= calls ValidateKBObject on every node even after a failure,
            // so all nodes write to output while any single false still makes the result false.
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                ret &= node.ValidateKBObject(output);
            }

            return ret;
        }

        public KBObject SDPanel
        {
            get
            {
                // Returns null unless the owning object is an SDPanel, even though the property is
                // typed as KBObject.
                if (!(KBObject is SDPanel))
                    return null;

                SDPanel sdPanel = KBObject as SDPanel;
                // With a UI present and the panel open in an editor, the open document's object is
                // returned instead of the part's own instance.
                if (Globals.IsUIAvailable())
                {
                    IGxDocument document;
                    if (((IDocumentManagerService)UIServices.DocumentManager).IsOpenDocument(sdPanel, out document))
                        sdPanel = document.Object as SDPanel;
                }
                return sdPanel;
            }
        }
        
        #region Static Methods

        /// <summary>
        /// Import the needed Resources for the Designer if it isn't already imported
        /// </summary>
        public static void ImportGeneratorResources(FormDesignerPart part)
        {
            // The per-model flag makes nested calls return at once; the import is also skipped
            // while the model is open in the layout editor.
            if (Globals.UpdatingDesignerResources.GetValue(part.KBModel)) return;
            if (Globals.IsOpenedInLayoutEditor(part.KBModel))
                return;

            // The finally block resets the flag even when an import throws, so later generation
            // for this model is not blocked for good.
            try
            {
                Globals.UpdatingDesignerResources.SetValue(part.KBModel, true);

                part.GetGeneratorManager().ImportMSBuildResources(part);

                // Only persisted resource definitions are considered, and a resource is skipped
                // when the model's version property fails the minimum-version check; new Version
                // throws on a null or badly formed property value.
                foreach (ResourceDefAttribute attribute in part.GetGeneratorManager().GetResourcesDefinitionAttributes().Where(a => a.IsPersisted))
                {
                    if (!new Version(part.KBObject.Model.GetPropertyValue<string>(attribute.MinimumVerPropertyName)).IsBiggerOrEqual(attribute.MinimumVer))
                    {
                        continue;
                    }

                    part.GetGeneratorManager().ImportResource(part.KBModel, attribute);
                }
            }
            finally
            {
                Globals.UpdatingDesignerResources.ResetValue(part.KBModel);
            }
        }


        #endregion

        #region Public Methods

        public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
        {
            // A null importedWebPanels counts as no imports; a part whose object is listed is
            // released and never regenerated.
            if (importedWebPanels != null
                && importedWebPanels.Contains(part.KBObject.Guid))
                part.ReleaseObject();
            else if (ShouldUpdateObjectContents(part))
                GenerateObjectContent(part);
        }


        public static void GenerateObjectContent(FormDesignerPart part)
        {
            int serial;
            string type;
            byte data;
            // Authorization comes first; on failure only the message is shown and no output,
            // layout or object is touched.
            if (!HelperPol.CheckAuthorization(part.GetGeneratorManager().IsDynamicLayoutGenerator, part.KBModel, out serial, out type, out data))
            {
                part.GetGeneratorManager().ShowAuthorizationMessage(type, data);
                return;
            }

            // Returns while ImportGeneratorResources holds the flag for this model, so content is
            // not generated during a resource import.
            if (Globals.UpdatingDesignerResources.GetValue(part.KBModel)) return;

            //Clean the last validate before generate content.
            part.ReleaseMessages();

            // The General output pane is cleared before the heading line, so it shows only this
            // run.
            CommonServices.Output.SelectOutput("General");
            CommonServices.Output.Clear();
            CommonServices.Output.AddLine(string.Format(Resources.GeneratingObjectMessage, part.KBObject.QualifiedName.ToString()));

            // The layout is rebuilt only when the part or its properties changed and the generator
            // is the dynamic layout kind.
            if ((part.Dirty || part.DirtyProperties.Length > 0)
                && part.GetGeneratorManager().GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
            {
                BaseDesignerDynamicLayoutRootNode ldo = part.GetLayoutFromLayoutModels()
                                                        as BaseDesignerDynamicLayoutRootNode;
                ldo.GenerateDynamicLayout();
            }

            (part.GetGeneratorManager() as GeneratorManager).Extensions.BeforeGenerateObject(part);

            // UpdatePart runs before UpdateObject, after the BeforeGenerateObject extensions have
            // seen the part in its earlier state.
            part.UpdatePart();
            // With preValidate true, the imported variables, methods, properties, code and methods
            // to replace come back through out parameters for ShowMessages.
            UpdateObject(part,
                         true,
                         out var importedVariables,
                         out var importedMethods,
                         out var importedProperties,
                         out var importedCode,
                         out var importedMethodsCode,
                         out var methodsToReplace);

            // ShowMessages takes properties before methods, which is the reverse of UpdateObject's
            // out order.
            part.ShowMessages(
                importedVariables,
                importedProperties,
                importedMethods,
                importedCode,
                importedMethodsCode,
                methodsToReplace);

            // Generated objects are reconciled after the object update, and the
            // AfterGenerateObject extensions run last.
            UpdateGeneratedObjects(part);

            (part.GetGeneratorManager() as GeneratorManager).Extensions.AfterGenerateObject(part);
        }

        /// <summary>
        /// Extensions are notified first; the objects queued by UpdateGeneratedObjectsToRemove are
        /// then deleted and the queue emptied, so a later save does not act on them again.
        /// </summary>
        internal static void AfterSaveKBObject(object part)
        {
            ((part as FormDesignerPart).GetGeneratorManager() as GeneratorManager).Extensions.AfterSaveObject(part as FormDesignerPart);
            (part as FormDesignerPart).RemoveObjectsToRemove();
            (part as FormDesignerPart).ClearObjectsToRemove();
        }

        
        #endregion
	
        #region Private Methods

        /// <summary>
        /// Returns false without a generator manager guid or while the layout editor is open, and
        /// true when this part has changes; for a WebPanel, changes in its WebFormPart also count.
        /// Any other object returns false.
        /// </summary>
        private static bool ShouldUpdateObjectContents(object part)
        {
            var generatorManagerGuid = (part as FormDesignerPart).GeneratorManagerGuid;

            if (!generatorManagerGuid.HasValue)
                return false;

            if (Globals.IsOpenedInLayoutEditor((part as FormDesignerPart).KBModel))
                return false;

            if ((part as FormDesignerPart).Dirty || (part as FormDesignerPart).DirtyProperties.Length > 0)
                return true;

            WebFormPart patternPart = null;
            if ((part as FormDesignerPart).KBObject is WebPanel)
            {
                patternPart = (part as FormDesignerPart).KBObject.Parts.Get<WebFormPart>();
                if (patternPart.Dirty)
                    return true;
                return patternPart.DirtyProperties.Length > 0;
            }
            else
                return false;
        }

        /// <summary>
        /// Instance overload for callers that need no report; every imported-item output is
        /// discarded.
        /// </summary>
        public void UpdateObject(bool preValidate)
        {
            UpdateObject(this,
                         preValidate,
                         out var importedVariables,
                         out var _,
                         out var __,
                         out var ___,
                         out var ____,
                         out var _____);
        }

        #region Generated Objects
        private static void ReleaseGeneratedObjects(object part)
        {
            // Releases every object currently flagged as generated by this designer.
            foreach (KBObject kbObject in ListOfGeneratedObjects(part))
            {
                ReleaseGeneratedObject(part, kbObject);
            }
        }

        /// <summary>
        /// The object is logged, moved under the designer object's parent, unflagged and saved.
        /// Because the flag is now false, ListOfGeneratedObjects no longer returns it.
        /// </summary>
        private static void ReleaseGeneratedObject(object part, object objectToRelease)
        {
            CommonServices.Output.AddLine(string.Format(Resources.GeneratedObjectToReleaseMessage,
                                                (objectToRelease as KBObject).Name,
                                                (objectToRelease as KBObject).Description,
                                                (part as FormDesignerPart).GetGeneratorManager().Name));

            (objectToRelease as KBObject).Parent = (part as FormDesignerPart).KBObject.Parent;
            (objectToRelease as KBObject).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", (object)false);
            (objectToRelease as KBObject).Save();
        }

        public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
        {
			// Looks up the generated object by the generator's object type and name within the
			// designer object's module.
			return part.Model.Objects.Get(objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module, objectGenerator.Name));
		}

        private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
        {
            // Only nodes implementing IGenerateObject produce objects; GetNodesCollection(true) is
            // the same node set that ValidateData walks.
            return (part as FormDesignerPart).GetNodesCollection(true).Where(node => node is IGenerateObject);
        }

        private static void UpdateGeneratedObjects(object part)
        {
            // Shared across all generators, this collection is passed to UpdateGeneratedObject and
            // later decides which existing generated objects are kept.
            var objectsToGenerate = new BaseCollection<KBObject>();
            foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
            {
                foreach (IObjectGenerator objectGenerator in (node as IGenerateObject).GetObjectGenerators())
                {
                    UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
                }
            }

            // Runs only after every generator has been processed, so the collection is complete
            // when it is compared.
            UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
        }

        private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
        {
            var generatedObjects = new BaseCollection<KBObject>();
            // Walks the GeneratedObject references pointing at this part's object and resolves
            // each reference's source object.
            foreach (EntityReference reference in (part as KBObjectPart).KBObject.GetReferencesTo(LinkType.GeneratedObject))
            {
                KBObject sender = KBObject.Get((part as KBObjectPart).Model, reference.From);
                // A source is kept only if it exists, defines the flag property and has the flag
                // set. For example, an object released earlier has the flag false and is left out.
                if (sender != null
                    && sender.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner")
                    && sender.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
                    generatedObjects.Add(sender);
            }

            return generatedObjects;
        }

        private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
        {
            // An object is queued when no entry in objectsToGenerate is Equals to it; removal is
            // deferred to AfterSaveKBObject.
            foreach (KBObject generatedObject in ListOfGeneratedObjects(part)
                                                    .Where(o => objectsToGenerate.Cast<KBObject>()
                                                    .FirstOrDefault(o1 => o1.Equals(o)) == null))
            {
                (part as FormDesignerPart).AddObjectToRemove(generatedObject);
            }
        }
        #endregion
        #endregion
    }
}
