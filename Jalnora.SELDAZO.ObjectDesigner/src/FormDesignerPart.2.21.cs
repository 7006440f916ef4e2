/*
 * Validates the designer data and regenerates the object's content when the object is saved. On
 * save, generation checks authorization, imports generator resources if needed, updates captions
 * and personalization, rebuilds the object, shows messages and then saves the object and the
 * personalization. After save, personalization is updated and objects flagged as generated by the
 * designer are deleted. A static flag stops resource import from running again while one is in
 * progress, and it also makes content generation return early during an import.
 */
namespace Jalnora.SELDAZO.ObjectDesigner
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.XPath;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.UI.Framework.ContextToolWindows;
    using Artech.Architecture.UI.Framework.Items;
    using Artech.Architecture.UI.Framework.Objects;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Collections;
    using Artech.Common.Diagnostics;
    using Artech.Common.Helpers;
    using Artech.Common.Properties;
    using Artech.Common.Util;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Objects.Types;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Interop;
    using Jalnora.SELDAZO.Common.Util.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner.ContextTools;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Managers;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using GarmeLin.WorkWithDevices.Objects;

    [System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        public override bool ValidateData(OutputMessages output)
        {
            // The base result comes from NoValidateAndPersonalization. The generator checks below
            // are added only when a generator manager is set.
            bool result = NoValidateAndPersonalization(output);

            if (GeneratorManager != null)
            {
                // Because && short-circuits, the applicability check is skipped once result is
                // already false.
                result = result && IsGeneratorTypeApplicable(GetGeneratorManager(), this);

                // The &= operator does not short-circuit, so every node is validated and writes
                // its messages to output even after an earlier node has failed.
                foreach (BaseDesignerNode node in GetNodesCollection(true))
                    result &= node.ValidateData(output);
            }

            return result;
        }

        public KBObject SDPanel
        {
            get
            {
                // If the part's object is not an SDPanel, the property returns null. If that panel
                // is open in the UI, the open document's object is returned instead of the stored
                // one.
                SDPanel sDPanel;
                if (base.KBObject is SDPanel)
                    sDPanel = base.KBObject as SDPanel;
                else
                    return null;
                if (IsUIAvailable() && UIServices.DocumentManager.IsOpenDocument(sDPanel, out IGxDocument document))
                    sDPanel = document.Object as SDPanel;
                return sDPanel;
            }
        }

        public static void ImportGeneratorResources(FormDesignerPart part)
        {
            // An import already in progress, including one that reached this method through a
            // nested call, returns at once. A read-only model is never written to.
            if (_importingResources)
                return;
            if (IsReadOnlyModel(part.Model))
                return;
            // The flag is set before the try block, so a nested call to this method or to
            // GenerateObjectContent during the import returns early.
            _importingResources = true;
            try
            {

            LoadPatternDateToNode(part.GeneratorManager, part);

            // Only resource definitions whose version property is defined in the model are
            // considered. Definitions the model does not know are skipped.
            var resourcesDefinitions = ((IGeneratorManager)part.GeneratorManager).GetResourcesDefinitionAttributes().Where(a => part.KBObject.Model.ContainsPropertyDefinition(a.ResourceVersionProperty));

            foreach (var resourceDefinition in resourcesDefinitions)
            {
                // The stored version string goes to the Version constructor, which throws on a
                // null or malformed value. If it throws, the finally block still clears the flag.
                var resourceVersion = new Version(part.KBObject.Model.GetPropertyValue<string>((string)resourceDefinition.ResourceVersionProperty));
                // A resource is imported only when IsImportRequired accepts the stored version
                // against the version the definition declares.
                if (IsImportRequired(resourceVersion, resourceDefinition.ResourceVersion))
                    ImportSingleGeneratorResource(part.GeneratorManager, part.Model, resourceDefinition);
            }

            }
            finally
            {
                // The flag is reset whether the import completes or throws.
                _importingResources = false;
            }
        }

        public static void OnSaveKBObject(FormDesignerPart part, Jalnora.Common.Collections.BaseCollection<Guid> importedWebPanels)
        {
            // If the object is one of the imported web panels, it is released rather than
            // regenerated. Otherwise generation runs only when ShouldUpdateObjectContents reports
            // changes.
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
            int processModeCode = 0;
            string formId = string.Empty;
            // The authorization check runs first. When it fails, the message is shown and nothing
            // else is done, so no import, update or save happens.
            if (!HelperPol.CheckAuthorization(part.GeneratorManager.GeneratorInfo, (KBModel)part.Model, out processModeCode, out formId, out byte exportMode))
            {
                part.GeneratorManager.ShowAuthorizationMessage(formId, exportMode);
                return;
            }

            // The object is not regenerated while resources are being imported, because the import
            // itself can lead back to this method.
            if (_importingResources)
                return;

            ImportGeneratorResources(part);

            CommonServices.Output.SelectOutput("General");
            CommonServices.Output.Clear();
            CommonServices.Output.AddLine(string.Format(Resources.GeneratingObject, part.KBObject.QualifiedName.ToString()));

            // Level captions are recomputed only for the dynamic layout generator, and only when
            // resolvable properties need updating or some properties are dirty.
            if (IsResolvableObjectPropertiesUpdateRequired(part) || part.DirtyProperties.Count > 0)
            {
                if (part.GeneratorManager.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                {
                    SetLevelCaption(part.RootNode as BaseDesignerDynamicLayoutRootNode);
                }
            }

            // Personalization is added before the object is closed and rebuilt, and it is saved
            // only after SaveObject. This order surrounds the update step with the personalization
            // steps.
            AddPersonalization(GetPersonalizationManager(part.GeneratorManager as Jalnora.SELDAZO.ObjectDesigner.Managers.GeneratorManager), part);

            CloseObjectToEdit(part);

            // The six output collections are collected during the update and handed straight to
            // ShowMessages below.
            UpdateObject(part, true,
                         out BaseCollection<FormVariable> designerFormVariables,
                         out BaseCollection<FormVariable> patternVariables,
                         out BaseCollection<FormVariable> generatedVariables,
                         out BaseCollection<MethodCode> lowMethodCodes,
                         out BaseCollection<MethodCode> highMethodCodes,
                         out BaseCollection<ReplaceMethod> replaceMethods);

            part.ShowMessages(designerFormVariables, generatedVariables, patternVariables, lowMethodCodes, highMethodCodes, replaceMethods);

            SaveObject(part);

            SavePersonalization(GetPersonalizationManager(part.GeneratorManager as Jalnora.SELDAZO.ObjectDesigner.Managers.GeneratorManager), part);
        }

        internal static void AfterSaveKBObject(object part)
        {
            // Personalization is updated first. Then the previously generated objects are deleted,
            // and finally the web code and reports are updated.
            UpdatePersonalization(GetPersonalizationManager(((FormDesignerPart)part).GeneratorManager as Jalnora.SELDAZO.ObjectDesigner.Managers.GeneratorManager), part);

            ReleaseGeneratedObjects(part);

            UpdateWebCodeAndReports(part);
        }

        private static bool ShouldUpdateObjectContents(object part)
        {
            // With no generator manager GUID, no update is needed. For example, a part with one
            // dirty property but a null GUID returns false here.
            Guid? generatorManagerGuid = ((FormDesignerPart)part).GeneratorManagerGuid;

            if (!generatorManagerGuid.HasValue)
            {
                return false;
            }

            if (IsReadOnlyModel(((FormDesignerPart)part).Model))
            {
                return false;
            }

            if (IsResolvableObjectPropertiesUpdateRequired(part))
                return true;

            if (((Jalnora.Common.Properties.PropertiesObject)part).DirtyProperties.Count > 0)
                return true;

            // For a web panel, changes in its WebFormPart also count. A dirty property there
            // triggers regeneration even if the designer part itself is clean.
            if (((FormDesignerPart)part).KBObject is Jalnora.Genexus.Common.Objects.WebPanel)
            {
                Jalnora.Genexus.Common.Parts.WebFormPart webPart = ((FormDesignerPart)part).KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>();

                if (IsResolvableObjectPropertiesUpdateRequired(webPart))
                    return true;

                return ((Jalnora.Common.Properties.PropertiesObject)webPart).DirtyProperties.Count > 0;
            }

            return false;
        }

        public void UpdateObject(bool preValidate)
        {
            // This is a convenience overload that runs the full update on this part and discards
            // all six output collections.
            UpdateObject(this, preValidate, out _, out _, out _, out _, out _, out _);
        }

        private static void ReleaseGeneratedObjects(object part)
        {
            // ListOfGeneratedObjects builds a new collection, so deleting objects inside the loop
            // does not change the sequence being enumerated.
            foreach (KBObject generatedObject in ListOfGeneratedObjects(part))
                ReleaseGeneratedObject(part, generatedObject);
        }

        private static void ReleaseGeneratedObject(object part, object objectToRelease)
        {
            // Before deletion, each object is moved to the parent object's module and its
            // generated-by-designer flag is cleared.
            CommonServices.Output.AddLine(string.Format("Deleting object: {0} {1} by: {2}", ((KBObject)objectToRelease).TypeDescriptor.Name, ((KBObject)objectToRelease).QualifiedName, ((FormDesignerPart)part).GeneratorManager.Name));
            ((Jalnora.Architecture.Common.Objects.KBObject)objectToRelease).Module = ((KBObject)((FormDesignerPart)part).KBObject).Module;
            ((Jalnora.Common.Properties.PropertiesObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
            ((Jalnora.Architecture.Common.Objects.KBObject)objectToRelease).Delete();
        }

        public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
        {
            // The object is looked up by the generator's KB type and by its name, qualified with
            // the module of the part's object.
            return part.KBObject.Model.Objects.Get((KBObjectDescriptor)objectGenerator.KBType, new QualifiedName(part.KBObject.Module, (string)objectGenerator.Name));
        }

        private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
        {
            return ((FormDesignerPart)part).GetNodesCollection(true).Where((BaseDesignerNode node) => node is IGenerateObject);
        }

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
            // objectsToGenerate is passed to every UpdateGeneratedObject call. It is then used by
            // the removal step as the set of objects still produced.
            UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
        }

        private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
        {
            BaseCollection<KBObject> generatedObjects = new BaseCollection<KBObject>();
            // Each reference's From entity is loaded from the part's model. Only existing objects
            // that define the generated-by-designer property with the value true are kept.
            foreach (Jalnora.Udm.Framework.References.EntityReference er in ((Jalnora.Udm.Framework.Entity)((KBObjectPart)part).KBObject).GetReferencesTo(2))
            {
                KBObject childObject = KBObject.Get(((Jalnora.Architecture.Common.Objects.KBObjectPart)part).Model, er.From);
                // The property definition is checked before the value is read, so objects that
                // lack the property are skipped instead of being queried.
                if (childObject != null &&
                    childObject.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner") &&
                    childObject.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
                {
                    generatedObjects.Add(childObject);
                }
            }
            return generatedObjects;
        }

        private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
        {
            BaseCollection<KBObject> generatedObjects = ListOfGeneratedObjects(part);
            // This is a set difference by qualified name. A generated object with no match in
            // objectsToGenerate is queued for removal. For example, if generated {A, B} and
            // objectsToGenerate is {A}, then B is queued.
            foreach (KBObject generatedObject in generatedObjects.Where(g => !objectsToGenerate.Any(o => o.QualifiedName.Equals(g.QualifiedName))))
            {
                ((FormDesignerPart)part).AddObjectToRemove(generatedObject);
            }
        }
    }
}
