/*
 * Handles validation, saving and code generation for a designer part attached to a knowledge-base
 * object, and keeps the objects it generates in step with its nodes. On save, OnSaveKBObject
 * either releases the part or runs GenerateObjectContent. GenerateObjectContent checks
 * authorization, imports generator resources, updates the object and its generated objects, and
 * then generates code. Generated objects are found through references that point back at the owner
 * object and carry a true SELDAZOObjectDesigner_GeneratedByDesigner property. Anything generated
 * earlier that no node asks for any more is queued for removal. A static _importingResources flag,
 * shared by all parts, blocks re-entry while resources are being added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Jalnora.Architecture.BL.Framework;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using static Jalnora.SELDAZO.Common.Helpers.KBServices;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    #region FormDesignerPart
    /// <summary>
    /// ObjectDesigner part definition.
    /// </summary>
    [KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region functions

        /// <summary>
        /// Validate the part data.
        /// </summary>
        /// <returns>A boolean true if is valid; false otherwise.</returns>
        public override bool ValidateData(OutputMessages output)
        {
            // The `&&` on the next line skips the user-control code check when base validation
            // already failed.
            bool result = base.ValidateData(output);

            result = result && GetGeneratorManager().IsFormUserControlCodeValid(this);

            // Root nodes are checked with `&=`, not `&&`, so every node runs ValidateData and adds
            // its messages to output even after an earlier node has failed.
            IEnumerator<BaseDesignerNode> rootNodeCollection = GetNodesCollection(true).GetEnumerator();
            if (GeneratorManager != null)
            {
                while (rootNodeCollection.MoveNext())
                {
                    BaseDesignerNode rootNode = rootNodeCollection.Current;
                    result &= rootNode.ValidateData(output);
                }
            }

            return result;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the SDPanel reference of the workspace.
        /// </summary>
        /// <value>The SDPanel reference.</value>
        public KBObject SDPanel
        {
            get
            {
                // Returns null when the owner is not an SDPanel.
                SDPanel sdPanel = this.OwnerKBObject as SDPanel;
                if (sdPanel != null)
                {
                    IGxDocument document;
                    // If a document manager service reports the panel as open, the panel is taken
                    // from the open document, so callers see the edited copy instead of the stored
                    // object.
                    if (OpenDocument as IDocumentManagerService != null &&
                        ((IDocumentManagerService)OpenDocument).IsOpenDocument(sdPanel, out document))
                    {
                        sdPanel = document.Object as SDPanel;
                    }
                }

                return sdPanel;
            }
        }

        #endregion

        public static void ImportGeneratorResources(FormDesignerPart part)
        {
            if (_importingResources)
                return;

            if (IsImportInProcess(part.Model))
                return;

            // The static flag stops re-entry while AddResource runs: both this method and
            // GenerateObjectContent return early while it is set. It is shared by every part, and
            // it is reset in a finally block, so an exception in the loop does not leave it set.
            _importingResources = true;
            try
            {

            // Only resources whose version, read from the part property named by VersionProperty,
            // is below MaximumVersion are imported; for example, a stored 1.2 against a maximum of
            // 1.3 is imported, and 1.3 against 1.3 is not. A property string that System.Version
            // cannot parse throws, and the finally block still clears the flag.
            IEnumerable<ResourceDefAttribute> resources =
                part.GeneratorManagerInstance.GetResourcesDefinitionAttributes().Where(
                    r => new System.Version(part.Properties.GetPropertyValue<string>(r.VersionProperty)) < r.MaximumVersion);
            foreach (ResourceDefAttribute resource in resources)
            {
                part.GeneratorManagerInstance.AddResource(part.Model, resource);
            }
            }
            finally
            {
                _importingResources = false;
            }
        }

        /// <summary>
        /// Handles part save logic
        /// </summary>
        /// <param name="part">Part to save</param>
        /// <param name="importedWebPanels">Current list of imported webpanels</param>
        public static void OnSaveKBObject(FormDesignerPart part, BaseCollection<Guid> importedWebPanels)
        {
            // Objects in the imported web panel list are released instead of regenerated; the list
            // check comes first, so such an object is never regenerated here, even if it has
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
            GeneratorManager generatorManager = part.GeneratorManagerInstance as GeneratorManager;
            int errorType = 0;
            string description = string.Empty;

            // Authorization is checked before the re-entry guard, so an unauthorized call shows
            // its message even while resources are being imported.
            if (!HelperPol.CheckAuthorization(part.GeneratorManagerInstance.GetAccesRightsDescriptor(), part.Model,
                    out errorType, out description))
            {
                part.ShowMessage(errorType, description);
                return;
            }

            // Returns early when called from inside ImportGeneratorResources, so AddResource
            // cannot start a second generation pass.
            if (_importingResources)
                return;

            ImportGeneratorResources(part);

            CallGeneratorNotificationMessage(CommonOption.FormGeneratorNotificationPath, SR.GeneratingCode);

            // Dynamic layout attributes are rebuilt only when the part or its properties have
            // changed and the generator is the dynamic layout type.
            if (part.Dirty || part.DirtyProperties.Count > 0)
            {
                if (part.GeneratorManagerInstance.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                {
                    BaseDesignerDynamicLayoutRootNode layoutNode = part.DynamicLayoutNode;
                    if (layoutNode != null)
                    {
                        LayoutXmlGenerator.CreateDynamicLayoutAttributes(layoutNode);
                    }
                }
            }

            generatorManager.InitializeProperties(part.KBObject);
            // Generated objects that are still wanted get set up again in UpdateGeneratedObjects.
            // Those that are not end up in UpdateGeneratedObjectsToRemove.

            UpdateObject(part, true, out var formVariablesCollection, out var optionModifierCollection, out var addCommentCollection, out var methodsToAddCollection, out var methodCollection, out var replaceMethodCollection);
            // The message collections filled by UpdateObject are shown before generated objects
            // are updated and code is generated.
            part.ShowMessages(formVariablesCollection, addCommentCollection, optionModifierCollection, methodsToAddCollection, methodCollection, replaceMethodCollection);

            UpdateGeneratedObjects(part);

            string generatedWebPanelName = string.Empty;
            generatorManager.GenerateCode(part.KBObject, out generatedWebPanelName);
        }

        /// <summary>
        /// Called after the KBObject save from knowledge base.
        /// </summary>
        /// <param name="part">KBObject part</param>
        internal static void AfterSaveKBObject(object part)
        {
            // The generator notification is skipped when the manager is not a GeneratorManager,
            // but generated-file cleanup and the IDE property notification still run.
            GeneratorManager generatorManager = ((FormDesignerPart)part).GeneratorManagerInstance as GeneratorManager;
            if (generatorManager != null)
            {
                generatorManager.AfterSaveKBObject(((FormDesignerPart)part).KBObject);
            }

            DeleteGeneratedFilesIfNecessary((FormDesignerPart)part);
            OnIDEPropertyChanged(((FormDesignerPart)part).KBObject, "IDEProperty_RecordsDefaultProduction");
        }

        /// <summary>
        /// Determines whether the part's contents should be updated or not
        /// </summary>
        /// <param name="part">Part to check</param>
        /// <returns><c>true</c> if contents should be updated</returns>
        private static bool ShouldUpdateObjectContents(object part)
        {
            // Case: No generator assigned
            if (!((FormDesignerPart)part).GeneratorManagerGuid.HasValue)
            {
                return false;
            }

            if (IsImportInProcess(((FormDesignerPart)part).Model))
            {
                return false;
            }

            // Case: Part has changes
            if (((FormDesignerPart)part).Dirty)
            {
                return true;
            }

            // Case: Part has changes in properties
            if (((PropertiesObject)part).DirtyProperties.Count > 0)
            {
                return true;
            }

            // Case: WebPanel, check whether WebForm changed
            if (!(((FormDesignerPart)part).KBObject is WebPanel))
            {
                return false;
            }

            // Only WebPanel owners get this far, so the WebFormPart lookup runs only for them.
            WebFormPart webFormPart = ((FormDesignerPart)part).KBObject.Parts.Get<WebFormPart>();
            if (webFormPart.Dirty)
            {
                return true;
            }

            return ((PropertiesObject)webFormPart).DirtyProperties.Count > 0;
        }

        public void UpdateObject(bool preValidate)
        {
            // Runs the full update and discards the message collections, so nothing is shown to
            // the user.
            UpdateObject((object)this, preValidate, out var formVariablesCollection, out var optionModifierCollection, out var addCommentCollection, out var methodsToAddCollection, out var methodCollection, out var replaceMethodCollection);
        }

        #region "Methods for release generated objects"

        private static void ReleaseGeneratedObjects(object part)
        {
            // Each object is released through ReleaseGeneratedObject, which clears its generated
            // flag and saves it.
            foreach (KBObject reference in ListOfGeneratedObjects(part))
            {
                ReleaseGeneratedObject(part, reference);
            }
        }

        private static void ReleaseGeneratedObject(object part, object objectToRelease)
        {
            // The message names the released object, its type, and the object found through the
            // part's GeneratorManager.
            ShowMessage(OutputMessageType.Information,
                string.Format(Jalnora.SELDAZO.Common.Resources.SR.GeneratedObjectDeleted, ((KBObject)objectToRelease).Name,
                    ((KBObject)objectToRelease).TypeDescriptor.Name,
                    GetKBOBjectFromObjectGenerator((FormDesignerPart)part, ((FormDesignerPart)part).GeneratorManager).Name));

            ((KBObject)objectToRelease).SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", false);
            ((KBObject)objectToRelease).Save();
        }

        public static KBObject GetKBOBjectFromObjectGenerator(FormDesignerPart part, IObjectGenerator objectGenerator)
        {
            // Looks the object up by the generator's object type and name, qualified by the owner
            // object's module.
            return part.Model.Objects.Get(objectGenerator.ObjectType, new QualifiedName(part.KBObject.Module, objectGenerator.ObjectName));
        }

        #endregion

        #region "Methods for update generated objects"

        private static IEnumerable<BaseDesignerNode> GetGenerateObjectNodes(object part)
        {
            // Keeps only nodes that implement IGenerateObject, since only those supply object
            // generators.
            return ((FormDesignerPart)part).GetNodesCollection(true).Where(node => node is IGenerateObject);
        }

        private static void UpdateGeneratedObjects(object part)
        {
            // The collection is passed to UpdateGeneratedObject for each generator of each node.
            // Whatever it holds afterwards is what UpdateGeneratedObjectsToRemove keeps.
            BaseCollection<KBObject> objectsToGenerate = new BaseCollection<KBObject>();
            IEnumerator<BaseDesignerNode> nodes = GetGenerateObjectNodes(part).GetEnumerator();

            while (nodes.MoveNext())
            {
                BaseDesignerNode node = nodes.Current;

                foreach (IObjectGenerator reference in ((IGenerateObject)node).GetObjectGenerators())
                {
                    UpdateGeneratedObject(part, node, reference, objectsToGenerate);
                }
            }

            UpdateGeneratedObjectsToRemove(part, objectsToGenerate);
        }

        private static BaseCollection<KBObject> ListOfGeneratedObjects(object part)
        {
            BaseCollection<KBObject> list = new BaseCollection<KBObject>();

            foreach (EntityReference reference in ((FormDesignerPart)part).KBObject.GetReferencesTo(2))
            {
                // A reference whose source no longer resolves to an object gives null and is
                // skipped.
                KBObject node = KBObject.Get(((FormDesignerPart)part).Model, reference.From);

                // An object counts as generated only if it defines the designer property and the
                // property is true; objects without the definition are skipped before the value is
                // read.
                if (node != null &&
                    node.ContainsPropertyDefinition("SELDAZOObjectDesigner_GeneratedByDesigner") &&
                    node.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
                {
                    list.Add(node);
                }
            }

            return list;
        }

        private static void UpdateGeneratedObjectsToRemove(object part, BaseCollection<KBObject> objectsToGenerate)
        {
            // Every generated object not found in objectsToGenerate is handed to
            // AddObjectToRemove. If no node produced anything, every generated object is queued.
            foreach (KBObject objectToRemove in ListOfGeneratedObjects(part).Where(obj => !objectsToGenerate.Contains(obj)))
            {
                ((FormDesignerPart)part).AddObjectToRemove(objectToRemove);
            }
        }
        #endregion
    }
    #endregion
}
