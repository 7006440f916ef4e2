/*
 * UI entry point for the SD panel generator. InitializeUIGenerator registers node commands under
 * node-type names and adds the generate-from-object implementations to
 * GeneratorSpecificObjectGeneratorManager. The same six add-content commands go to five container
 * node types, grid-layout changes go to the two grid node types, and layout change and open go to
 * layout-content nodes. Each command is keyed by the SD panel generator's identifier, so it
 * appears only in that generator's designer.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UI.GeneratorsManagement;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutExtraction;
using Jalnora.SELDAZO.ObjectDesigner.LayoutExtraction;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.UI
{
    class SDPanelDesignerEntryPoint : IGeneratorUIEntryPoint
    {
        /// <summary>
        /// The value RegisterCommand uses as well, so the registered commands belong to this
        /// generator.
        /// </summary>
        public Guid ObjectGeneratorId
        {
            get
            {
                return Jalnora.SELDAZO.SDPanelBuilderGen.SDPanelDesignerEntryPoint._Id;
            }
        }


        public void InitializeUIGenerator()
        {
            // Each call registers six new command instances, so these five node types get thirty
            // registrations in all.
            RegisterAddContentCommands("Attributes");
            RegisterAddContentCommands("Column");
            RegisterAddContentCommands("Group");
            RegisterAddContentCommands("SDPanel");
            RegisterAddContentCommands("Tab");

            // Each grid node type gets its own CommandChangeGridLayout instance.
            RegisterCommand("FreeStyleGrid", new CommandChangeGridLayout());
            RegisterCommand("LayoutGrid", new CommandChangeGridLayout());

            // Two commands share the LayoutContent name, so both appear for that node type.
            RegisterCommand("LayoutContent", new CommandChangeLayout());
            RegisterCommand("LayoutContent", new CommandOpenLayout());

            // The enumerator is lazy: each implementation is created just as it is added.
            foreach (IGenerateFromKBObjectImplementation impl in GetGenerateFromKBObjectImplementation())
            {
                GeneratorSpecificObjectGeneratorManager.AddGenerator(impl);
            }
        }

        /// <summary>
        /// Registers the add content commands for the given node type
        /// </summary>
        private void RegisterAddContentCommands(string nodeName)
        {
            // The grid-from-procedure command is not registered here, so only the three
            // transaction, data provider and SDT grid commands appear on these nodes.
            RegisterCommand(nodeName, new CommandAddGridFromTransaction());
            RegisterCommand(nodeName, new CommandAddGridFromDataProvider());
            RegisterCommand(nodeName, new CommandAddGridFromSDT());
            RegisterCommand(nodeName, new CommandAddAttributesFromTransaction());
            RegisterCommand(nodeName, new CommandAddAttributesFromDataProvider());
            RegisterCommand(nodeName, new CommandAddAttributesFromSDT());
        }

        /// <summary>
        /// Command registering
        /// </summary>
        private void RegisterCommand(string nodeName, IBaseDesignerNodeCommand command)
        {
            // Every command is keyed by the SD panel generator's identifier together with the
            // node-type name.
            GeneratorSpecificCommandManager.AddCommand(Jalnora.SELDAZO.SDPanelBuilderGen.SDPanelDesignerEntryPoint._Id, nodeName, command);
        }

        /// <summary>
        /// Returns the generators available from KB objects
        /// </summary>
        private IEnumerable<IGenerateFromKBObjectImplementation> GetGenerateFromKBObjectImplementation()
        {
            // Six implementations in all: detail and list generators, each for data provider, SDT
            // and transaction.
            yield return new GenerateDetailFromDataProviderCommand();
            yield return new GenerateDetailFromSDTCommand();
            yield return new GenerateDetailFromTransactionCommand();
            yield return new GenerateListFromTransactionCommand();
            yield return new GenerateListFromSDTCommand();
            yield return new GenerateListFromDataProviderCommand();
        }


        public string CreateBasedOnTemplate(ObjectDesigner.FormDesignerPart formDesignerPart)
        {
            // Template-based creation always throws for this generator.
            throw new NotSupportedException();
        }

        public DynamicLayoutExtractionWizardImplementation GetDynamicLayoutExtractor()
        {
            // Returns a new extraction wizard on every call.
            return new LayoutExtractionWizard();
        }
    }
}
