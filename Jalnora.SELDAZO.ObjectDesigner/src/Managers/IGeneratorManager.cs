/*
 * Disposable contract for a generator as the designer uses it. It covers identity, node type
 * metadata, node creation, settings access and a cache of dynamic layout definitions. It also
 * covers resource object upkeep and hooks per part and per model. Many of its members share names
 * and signatures with IGeneratorEntryPoint.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner.Managers
{
    public interface IGeneratorManager : IDisposable
    {
        Guid Id { get; }
        string GeneratorName { get; }
        string GeneratorDescription { get; }
        ObjectDesignerGeneratorType GeneratorType { get; }
        string Icon { get; }
        BaseDesignerNodeTypeInfo RootNodeInfo { get; }
        string GeneratorLogo { get; }
        string GeneratorRulesSlotName { get; }


        IEnumerable<Type> GetNodesTypes();
        BaseDesignerRootNode CreateRootNode(FormDesignerPart formDesignerPart);
        IEnumerable<ResourceDefAttribute> GetResourcesDefinitionAttributes();
        /// <summary>
        /// Returns the new node and also reports an index through the out parameter, which every
        /// implementation must assign.
        /// </summary>
        BaseDesignerNode CreateNode(BaseDesignerNode parentNode, Type nodeType, bool addRequiredChilds, out int index);
        /// <summary>
        /// Unlike CreateNode, it takes the intended parent only as a candidate and reports no
        /// index.
        /// </summary>
        BaseDesignerNode CreateOrphanNode(Type nodeType, BaseDesignerNode candidateParentNode);
        KBObjectReference GetTheme(FormDesignerPart formDesignerPart);
        /// <summary>
        /// Type info can be looked up either by Type or by type name.
        /// </summary>
        BaseDesignerNodeTypeInfo GetNodeInfo(Type nodeType);
        BaseDesignerNodeTypeInfo GetNodeInfo(string nodeTypeName);
        Guid GetGeneratedObjectGuid();
        void BeforeImportGeneratorResources(FormDesignerPart part);
        void SetAttributes(BaseDesignerNodeSettingsAttributes attributes);
        bool HasSettings();
        /// <summary>
        /// Typed only as object. GetSettingsProperties instead returns a type argument constrained
        /// to BaseDesignerNodeSettings, with an overload that takes a model.
        /// </summary>
        object SettingsNode { get; set; }
        TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings;
        TData GetSettingsProperties<TData>(KBModel model) where TData : BaseDesignerNodeSettings;
        string GenerateSecurityProcPart(FormDesignerPart formDesignerPart);

        /// <summary>
        /// Exposed read-only. The other cache members are RefreshDynamicLayoutCache, which takes a
        /// model, and ClearDynamicLayoutCache, which takes none.
        /// </summary>
        IEnumerable<DynamicLayoutDefinition> LayoutDefinitionCache { get; }
        void RefreshDynamicLayoutCache(KBModel model);
        void ClearDynamicLayoutCache();
        void UpdatePanelRelatedToLayout(KBObject o);
        bool ContainsOutdatedResources(KBModel model);
        bool UpdateOutdatedResourceObjects(KBModel model);
        void UpdateResourceObjects(KBModel model, ResourceDefAttribute res);
        void UpdateDynamicLayoutSections(FormDesignerPart formDesignerPart);
        void SetDefaultWebGenerationProperties(KBModel model, string dsFamily, KBObjectReference themeRef, KBObjectReference masterPageReference, bool isResponsive);
        bool IgnoreForLicenseCount(KBObject webPanelObject);

        void AddGeneratorPropertyDefinitionsToModel(PropertiesDefinition kbModelPropsDef);
    }
}
