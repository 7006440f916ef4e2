/*
 * Builds a new, unsaved WebPanel from an existing KB object and fills its form designer tree,
 * either as a single-record detail form or as a grid list. Both public methods follow the same
 * order: create the panel in the source object's model and under its parent, give it a name,
 * attach the WebPanel generator manager to the FormDesignerPart, then hand the part's root element
 * to InstanceNodeCreationService. No Save call is made here.
 */
using System;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Collections;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Services
{
	public static class ObjectCreationService
	{
		public static WebPanel CreateWebPanelWithAttributes(KBObject obj, GridFieldsType generateAttributes, bool useStandardGrid, DynamicLayoutDefinition selectedLayout, Datasource_Enum selectedDatasource)
		{
			WebPanel webPanel = new WebPanel(obj.Model);
			// The new panel is placed under the same parent as the source object.
			webPanel.Parent = obj.Parent;
			webPanel.Name = GenerateDetailObjectCandidateName(obj);

			FormDesignerPart formatDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
			// The generator manager is set before the structure is generated, so the generated
			// nodes are built into a part that already has it.
			formatDesignerPart.SetGeneratorManager(formatDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            InstanceNodeCreationService.GenerateAttributesStructure(formatDesignerPart.RootElement, selectedDatasource, obj, generateAttributes, useStandardGrid, selectedLayout);
            return webPanel;
		}

		private static string GenerateDetailObjectCandidateName(KBObject obj)
		{
			const String SUFFIX = "Detail";
			// For an object named Customer the candidate is "CustomerDetail".
			string result = string.Format("{0}{1}", obj.Name, SUFFIX);

			// The candidate goes to GetDefaultName with the model and the WebPanel descriptor, and
			// whatever that returns becomes the panel name.
			return (Package.GetPackage).GetObjectTypeProvider().GetDefaultName(obj.Model, result, KBObjectDescriptor.Get(ObjClass.WebPanel));
		}

        public static WebPanel CreateWebPanelWithGrid(KBObject obj, GridFieldsType fieldsType, GridRenderEnum gridRender, DynamicLayoutDefinition selectedLayout, Datasource_Enum selectedDatasource)
        {
            WebPanel webPanel = new WebPanel(obj.Model);
            webPanel.Parent = obj.Parent;
            webPanel.Name = GenerateListObjectCandidateName(obj);

            FormDesignerPart formatDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
            formatDesignerPart.SetGeneratorManager(formatDesignerPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
            // Unlike the detail variant, the list variant passes a grid render mode instead of a
            // standard-grid flag.
            InstanceNodeCreationService.GenerateGridStructure(formatDesignerPart.RootElement, selectedDatasource, obj, fieldsType, gridRender, selectedLayout);
            return webPanel;
        }

        private static string GenerateListObjectCandidateName(KBObject obj)
        {
            const String SUFFIX = "List";
            // For an object named Customer the candidate is "CustomerList".
            string result = string.Format("{0}{1}", obj.Name, SUFFIX);

            // The free name is checked against the WebPanel descriptor, the type of the object
            // created.
            return (Package.GetPackage).GetObjectTypeProvider().GetDefaultName(obj.Model, result, KBObjectDescriptor.Get(ObjClass.WebPanel));
        }
	}
}
