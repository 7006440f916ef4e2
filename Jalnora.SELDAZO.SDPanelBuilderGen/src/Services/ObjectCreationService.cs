using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Services
{
    /// <summary>
    /// Builds new list and detail SDPanel objects next to a given object, in the same parent and
    /// model.
    /// </summary>
    public static class ObjectCreationService
    {
        /// <summary>
        /// Create a list SDPanel object with candidate parameters
        /// </summary>
        /// <param name="obj">The object where the SDPanel will be created</param>
        /// <param name="generateAttributes">True if to generate attributes</param>
        /// <param name="gridRender">The engine to be used to render the SDPanel object</param>
        /// <param name="selectedLayout">The DynamicLayout if selected</param>
        /// <param name="selectedDatasource">The selected datasource</param>
        /// <returns></returns>
        public static SDPanel CreateListSDPanel(KBObject obj, bool generateAttributes, GridRenderEnum gridRender, DynamicLayoutDefinition selectedLayout, Datasource_Enum selectedDatasource)
        {
            SDPanel panel = new SDPanel(obj.Model);
            // The new panel is placed in the same parent folder or module as the source object.
            panel.Parent = obj.Parent;
            panel.Name = GenerateListObjectCandidateName(obj);

            FormDesignerPart designerPart = panel.Parts.Get<FormDesignerPart>();
            // The designer part is tied to the SDPanel generator manager before any nodes are
            // generated into it.
            designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(SDPanelDesignerEntryPoint._Id));
            InstanceNodeCreationService.GenerateGridStructure(designerPart.RootElement, selectedDatasource, obj, generateAttributes, gridRender, selectedLayout);

            // The panel is returned unsaved; storing it is up to the caller.
            return panel;
        }


        static string GenerateListObjectCandidateName(KBObject obj)
        {
            string candidateName = string.Format("{0}List", obj.Name);
            // The name provider makes the name unique, so "Customer" gives "CustomerList" unless
            // that name is already taken.
            return Package.GetPackage.GetObjectTypeProvider().GetDefaultName(obj.Model, candidateName, KBObjectDescriptor.Get(ObjClass.SDPanel));
        }

        /// <summary>
        /// Create a detail SDPanel object with candidate parameters
        /// </summary>
        /// <param name="obj">The object where the SDPanel will be created</param>
        /// <param name="generateAttributes">True if to generate attributes</param>
        /// <param name="useStandardGrid">True if to use a standard grid</param>
        /// <param name="selectedLayout">The DynamicLayout if selected</param>
        /// <param name="selectedDatasource">The selected datasource</param>
        /// <returns></returns>
        public static SDPanel CreateDetailSDPanel(KBObject obj, bool generateAttributes, bool useStandardGrid, DynamicLayoutDefinition selectedLayout, Datasource_Enum selectedDatasource)
        {
            SDPanel panel = new SDPanel(obj.Model);
            panel.Parent = obj.Parent;
            panel.Name = GenerateDetailObjectCandidateName(obj);

            FormDesignerPart designerPart = panel.Parts.Get<FormDesignerPart>();
            designerPart.SetGeneratorManager(designerPart.GeneratorManagers.GetGeneratorManager(SDPanelDesignerEntryPoint._Id));
            InstanceNodeCreationService.GenerateAttributesStructure(designerPart.RootElement, selectedDatasource, obj, generateAttributes, useStandardGrid, selectedLayout);

            return panel;
        }

        static string GenerateDetailObjectCandidateName(KBObject obj)
        {
            string candidateName = string.Format("{0}Detail", obj.Name);
            // Same rule as for lists, with a "Detail" suffix, so "Customer" gives "CustomerDetail"
            // as the starting candidate.
            return Package.GetPackage.GetObjectTypeProvider().GetDefaultName(obj.Model, candidateName, KBObjectDescriptor.Get(ObjClass.SDPanel));
        }
    }
}
