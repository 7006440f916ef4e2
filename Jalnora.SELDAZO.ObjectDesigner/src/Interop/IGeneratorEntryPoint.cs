/*
 * Internal contract that a generator implements. It covers identity members such as id, name,
 * description, icon, logo and rules slot name, and factories for metadata types and version
 * adapters. It also provides hooks around importing resources, generating and saving. Many of its
 * methods share names and signatures with IGeneratorManager.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    internal interface IGeneratorEntryPoint
    {
        Guid Id { get; }
        string GeneratorDescription { get; }
        string GeneratorName { get; }
        string Icon { get; }
        /// <summary>
        /// The returned object supplies the Type of the root node and the Type of the settings
        /// node.
        /// </summary>
        IMetadataTypesInfo GetMetadataTypes();
        KBObjectReference GetTheme(FormDesignerPart formDesignerPart);
        Guid GetGeneratedObjectGuid();
        IFormDesignerVersionAdapter GetDataVersionAdapter();
        IFormDesignerSettingsVersionAdapter GetSettingsVersionAdapter();
        /// <summary>
        /// Part hooks, in the order declared: before resource import, before and after generation,
        /// and after save.
        /// </summary>
        void BeforeImportGeneratorResources(FormDesignerPart part);
        void BeforeGenerateObject(FormDesignerPart formDesignerPart);
        void AfterGenerateObject(FormDesignerPart formDesignerPart);
        void AfterSaveObject(FormDesignerPart formDesignerPart);
        bool ValidatePart(FormDesignerPart formDesignerPart);
        string GenerateSecurityProcPart(FormDesignerPart part);
        /// <summary>
        /// One of two kinds: ObjectGenerator or DynamicLayoutGenerator.
        /// </summary>
        ObjectDesignerGeneratorType GeneratorType { get; }
        string GeneratorLogo { get; }
        string GeneratorRulesSlotName { get; }
        Version GetInstanceVersion();
        void UpdatePanelRelatedToLayout(KBObject o);
        void UpdateDynamicLayoutSections(FormDesignerPart formDesignerPart);
        void SetDefaultWebGenerationProperties(KBModel model, string dsFamily, KBObjectReference themeRef, KBObjectReference masterPageReference, bool isResponsive);
        bool IgnoreForLicenseCount(KBObject kbo);
        void AddGeneratorPropertyDefinitionsToModel(PropertiesDefinition kbModelPropsDef);
        Guid LayoutObjectsClass { get; }
       
    }
}
