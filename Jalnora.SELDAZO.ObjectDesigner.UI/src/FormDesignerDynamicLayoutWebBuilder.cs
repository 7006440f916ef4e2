/*
 * Creates a new WebPanel object in the knowledge base under the given parent and binds its form
 * designer part to the dynamic layout generator for web panels. Construct does this in one call
 * and returns the panel only when a matching generator was found. Default actions are handed
 * unchanged to the standard builder held in a field.
 */
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Core.UI.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Linq;

namespace Jalnora.SELDAZO.ObjectDesigner.UI
{
    public class FormDesignerDynamicLayoutWebBuilder : IUIObjectBuilder
    {
        private readonly DefaultUITypeBuilder _defaultBuilder;


        public FormDesignerDynamicLayoutWebBuilder()
        {
            _defaultBuilder = new DefaultUITypeBuilder();
        }

        public KBObject Construct(KBObjectDescriptor type, string name, string description, IKBObjectParent parent, KBCategory inCategory)
        {
            WebPanel wp = new WebPanel(parent.Model)
            {
                Name = name,
                Description = description,
                Parent = parent.Object
            };
            if (inCategory != null)
            {
                wp.AddCategory(inCategory);
            }

            Helpers.SetDynamicLayoutProperties(wp);

            FormDesignerPart formDesignerPart = wp.Parts.Get<FormDesignerPart>();
            // Takes the first generator that produces WebPanel objects and has the dynamic layout
            // type; with several matches the rest are ignored, and with none the constructor
            // throws.
            IGeneratorManager generatorManager = formDesignerPart.GeneratorManagers.GetGenerators().FirstOrDefault((IGeneratorManager g) => g.GetGeneratedObjectGuid() == ObjClass.WebPanel && g.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator);

            if (generatorManager != null)
            {
                formDesignerPart.SetGeneratorManager(generatorManager);

            }
            else
            {
                throw new FormDesignerUIException(Messages.NoWebDynamicLayoutSupport);
            }
            return wp;
        }

        public void DoDefaultAction(KBObject kbObject)
        {
            _defaultBuilder.DoDefaultAction(kbObject);
        }

    }

}
