/*
 * Creates a new SDPanel object in the knowledge base under the given parent and binds its form
 * designer part to the dynamic layout generator for SDPanel objects. Construct does the whole job
 * in one call, and the object is returned only when that binding succeeded. Default actions such
 * as opening an existing object are passed unchanged to the standard builder kept in a field.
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
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using System.Linq;

namespace Jalnora.SELDAZO.ObjectDesigner.UI
{
    public class FormDesignerDynamicLayoutSDBuilder : IUIObjectBuilder
    {
        private readonly DefaultUITypeBuilder _defaultBuilder;


        public FormDesignerDynamicLayoutSDBuilder()
        {
            _defaultBuilder = new DefaultUITypeBuilder();
        }

        public KBObject Construct(KBObjectDescriptor type, string name, string description, IKBObjectParent parent, KBCategory inCategory)
        {
            SDPanel wp = new SDPanel(parent.Model)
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
            // Picks the first registered generator that both produces SDPanel objects and is of
            // the dynamic layout kind. If several match, only the first is used; if none match,
            // the object is not returned and an exception is raised instead.
            IGeneratorManager generatorManager = formDesignerPart.GeneratorManagers.GetGenerators().FirstOrDefault((IGeneratorManager g) => g.GetGeneratedObjectGuid() == ObjClass.SDPanel && g.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator);

            if (generatorManager != null)
            {
                formDesignerPart.SetGeneratorManager(generatorManager);

            }
            else
            {
                throw new FormDesignerUIException(Messages.NoSDDynamicLayoutSupport);
            }
            return wp;
        }

        public void DoDefaultAction(KBObject kbObject)
        {
            _defaultBuilder.DoDefaultAction(kbObject);
        }

    }

}
