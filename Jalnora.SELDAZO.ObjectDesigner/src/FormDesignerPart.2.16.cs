/*
 * Runs the designer part's save lifecycle: validation, deciding whether to regenerate, generating
 * the object's content, and tracking objects produced from the design. On save, OnSaveKBObject
 * either releases a part whose object appears in the imported web panel list, or runs
 * GenerateObjectContent when ShouldUpdateObjectContents finds the part new or changed. Generation
 * checks authorization, imports newer theme resources, and does its work between the generator's
 * BeginGenerate and EndGenerate calls. It then queues for removal any flagged generated objects
 * that the design nodes no longer produce. After save, AfterSaveKBObject releases the flagged
 * objects and the queued removals, and a static flag blocks generation while resources are being
 * imported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        public override bool ValidateData(OutputMessages output)
        {
            bool valid = base.ValidateData(output);

            // Without a generator manager only the base validation counts, and the nodes are not
            // checked.
            if (GeneratorManager == null)
                return valid;

            // The && skips the generator manager's check once the result is already false, while
            // the &= below runs every node's validation regardless, so all node messages still
            // reach the output.
            valid = valid && GetGeneratorManager().ValidateData(this);

            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                valid &= node.ValidateData(output);
            }

            return valid;
        }

        public KBObject SDPanel
        {
            get
            {
                GarmeLin.WorkWithDevices.Objects.SDPanel panel;
                IGxDocument doc;
                // Any object that is not an SDPanel yields null rather than the part's own object.
                if (!(KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel))
                    return null;

                panel = KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
                // If the panel is open in an editor, the open document's instance is returned
                // instead of the part's, so callers see the object that is being edited.
                if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(panel, out doc))
                {
                    panel = doc.Object as GarmeLin.WorkWithDevices.Objects.SDPanel;
                }
                return panel;
            }
        }

        public static void ImportGeneratorResources(FormDesignerPart part)
        {
            // The static flag stops a nested call, for example through GenerateObjectContent, from
            // starting a second import; the finally block clears it even if an import throws.
            if (_importingResources)
                return;
            if (IsImportingKnowledgeBase(part.Model))
                return;
            _importingResources = true;
            try
            {

            part.GeneratorManager.UpdateFromProvider(part);

            IEnumerable<ResourceDefAttribute> attributes = ((IGeneratorManager)part.GeneratorManager).GetResourcesDefinitionAttributes();

            foreach (ResourceDefAttribute resource in attributes.Where(a=>a.EntryKind == ResourceType.File && a.TypeConstraint == "Theme"))
            {
                // The model property must hold a parseable version string; an empty or malformed
                // value makes the Version constructor throw, which aborts the remaining imports.
                Version currentVersion = new Version(((PropertiesObject)part.Model).GetPropertyValue<string>(resource.General.RefName));
                // A resource is imported only when its version is newer than the one recorded in
                // the model. For example, a stored "1.2" against a resource at 1.3 imports it,
                // while a stored "1.3" against 1.3 skips it.
                if (!(currentVersion < resource.Version))
                    continue;

                part.GeneratorManager.ImportFileResource(part.Model, resource);
            }
            }
            finally
            {
                _importingResources = false;
            }
        }

        public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
        {
            // A part whose object is in the imported web panel list is released and never
            // regenerated during this save.
            if (importedWebPanels != null && importedWebPanels.Contains(part.KBObject.Guid))
            {
                part.ReleaseObject();
                return;
            }

            if (ShouldUpdateObjectContents(part))
                GenerateObjectContent(part);
        }

        public static void GenerateObjectContent(FormDesignerPart part)
        {
            int protection = 0;
            string copyright = String.Empty;
            byte objectType;

            BaseCollection<FormVariable> variables;
            BaseCollection<FormVariable> webFormVariables;
            BaseCollection<FormVariable> dynamicLayoutVariables;
            BaseCollection<MethodCode> userMethods;
            BaseCollection<MethodCode> loadMethods;
            BaseCollection<ReplaceMethod> replaceMethods;

            if (!HelperPol.CheckAuthorization(part.GeneratorManager.ProductName, (KBModel)part.Model, out protection, out copyright, out objectType))
            {
                part.GeneratorManager.SetAuthorizationInformation(copyright, objectType);
                return;
            }

            // Generation is skipped entirely while resources are being imported, so an import that
            // saves objects does not start generation again.
            if (_importingResources)
                return;

            ImportGeneratorResources(part);

            // The "General" output pane is cleared so it shows only this generation's messages.
            CommonServices.Output.SelectOutput("General");
            CommonServices.Output.Clear();
            CommonServices.Output.AddLine(String.Format(Resources.GeneratingObject, part.KBObject.QualifiedName.ToString()));

            // For the dynamic layout generator, the root node's layout is refreshed first when the
            // part is new or has changed properties.
            if ((part.IsNew || part.DirtyProperties.Count > 0) && part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                (part.RootNode as BaseDesignerDynamicLayoutRootNode).UpdateLayout();

            GeneratorManager generatorManager = part.GeneratorManager as GeneratorManager;
            generatorManager.Generator.BeginGenerate(part);
            // The removal list is cleared before the update so that UpdateGeneratedObjects can
            // rebuild it from the current design.
            ClearObjectsToRemove(part);

            // The collections that UpdateObject fills are passed to ShowMessages so they can be
            // reported; the UpdateObject(bool) overload discards them instead.
            UpdateObject(part, true, out variables, out webFormVariables, out dynamicLayoutVariables, out userMethods, out loadMethods, out replaceMethods);
            part.ShowMessages(variables, dynamicLayoutVariables, webFormVariables, userMethods, loadMethods, replaceMethods);

            UpdateGeneratedObjects(part);
            generatorManager.Generator.EndGenerate(part);
        }

        /// <summary>
        /// The generator's AfterSave hook runs before the generated objects and queued removals are
        /// released.
        /// </summary>
        internal static void AfterSaveKBObject(object part)
        {
            (((FormDesignerPart)part).GeneratorManager as GeneratorManager).Generator.AfterSave(part);
            ReleaseGeneratedObjects(part);
            ReleaseObjectsToRemove(part);
        }

        private static bool ShouldUpdateObjectContents(object part)
        {
            Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;
            // A part with no generator manager guid is never regenerated, and neither is any part
            // while the knowledge base is being imported.
            if (!generatorManagerGuid.HasValue)
                return false;

            if (IsImportingKnowledgeBase(((FormDesignerPart)part).Model))
                return false;

            if (((FormDesignerPart)part).IsNew)
            {
                return true;
            }

            if (((PropertiesObject)part).DirtyProperties.Count > 0)
            {
                return true;
            }

            KBObject kbObject = ((FormDesignerPart)part).KBObject;
            // Once the designer part itself is unchanged, only a WebPanel can still need
            // regeneration, and only when its WebFormPart is new or has dirty properties. Every
            // other object type returns false.
            if (!(kbObject is WebPanel))
            {
                return false;
            }

            WebFormPart webFormPart = kbObject.Parts.Get<WebFormPart>();
            if (webFormPart.IsNew)
            {
                return true;
            }

            return ((PropertiesObject)webFormPart).DirtyProperties.Count > 0;
        }

        public void UpdateObject(bool preValidate)
        {
            BaseCollection<FormVariable> variables;
            BaseCollection<FormVariable> webFormVariables;
            BaseCollection<FormVariable> dynamicLayoutVariables;
            BaseCollection<MethodCode> userMethods;
            BaseCollection<MethodCode> loadMethods;
            BaseCollection<ReplaceMethod> replaceMethods;
            UpdateObject(this, preValidate, out variables, out webFormVariables, out dynamicLayoutVariables, out userMethods, out loadMethods, out replaceMethods);
        }

        private static void ReleaseGeneratedObjects(object part)
        {
            foreach (KBObject objectToRelease in ListOfGeneratedObjects(part))
            {
                ReleaseGeneratedObject(part, objectToRelease);
            }
        }

        private static void ReleaseGeneratedObject(object part, object objectToRelease)
        {
            KBObject kbObjectToRelease = (KBObject)objectToRelease;
            CommonServices.Output.AddLine(String.Format(Resources.ReleasingGeneratedObject, kbObjectToRelease.TypeDescriptor, kbObjectToRelease.Name, ((FormDesignerPart)part).GeneratorManager.Name));

            // The object is moved under the designer object's parent and its generated flag is
            // cleared before saving, so ListOfGeneratedObjects no longer returns it.
            kbObjectToRelease.Parent = ((FormDesignerPart)part).KBObject.Parent;
            kbObjectToRelease.SetPropertyValue("K2BObjectDesigner_GeneratedByDesigner", false);
            kbObjectToRelease.Save();
        }

        public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
        {
            // The generated object is looked up by the generator's guid and by its name qualified
            // with the designer object's module.
            KBObject generatedKbObject = part.Model.Objects.Get(objectGenerator.Guid, new QualifiedName(part.KBObject.Module, objectGenerator.Name));
            return generatedKbObject;
        }

        private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
        {
            return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
        }

        private static void UpdateGeneratedObjects(object part)
        {
            BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();

            foreach (BaseDesignerNode node in GetGenerateObjectNodes(part))
            {
                // Each generator of each node that implements IGenerateObject is handed the same
                // objectsToGenerate collection. UpdateGeneratedObjectsToRemove then uses that
                // collection to decide which flagged objects to keep.
                foreach (IObjectGenerator objectGenerator in ((IGenerateObject)node).GetObjectGenerators())
                {
                    UpdateGeneratedObject(part, node, objectGenerator, objectsToGenerate);
                }
            }
            UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
        }

        private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
        {
            BaseCollection<KBObject> kbObjectsToRemove = new BaseCollection<KBObject>();
            // Objects found through this object's references are kept only when they resolve in
            // the model, define the generated-by-designer property, and have it set to true.
            foreach (EntityReference reference in ((FormDesignerPart)part).KBObject.GetReferencesTo(2))
            {
                KBObject kbObjectFrom = KBObject.Get(((FormDesignerPart)part).Model, reference.From);
                if (kbObjectFrom != null && kbObjectFrom.ContainsPropertyDefinition("K2BObjectDesigner_GeneratedByDesigner") &&
                    kbObjectFrom.GetPropertyValue<bool>("K2BObjectDesigner_GeneratedByDesigner"))
                    kbObjectsToRemove.Add(kbObjectFrom);
            }
            return kbObjectsToRemove;
        }

        private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
        {
            BaseCollection<KBObject> kbObjectsToRemove = ListOfGeneratedObjects(part);

            // Flagged objects that the design no longer generates are queued on the part through
            // AddObjectToRemove; the queued objects are later released by AfterSaveKBObject.
            foreach (KBObject objectToRemove in kbObjectsToRemove.Where(kbObjectToRemove => !objectsToGenerate.Contains(kbObjectToRemove)))
            {
                ((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
            }
        }
    }
}
