/*
 * Declares the KB object reference property that names the component user control of an attributes
 * node, and lists the web panel part as its object type. Its default resolver reads the value from
 * the model's SELDAZO general settings. Its visibility resolver checks the generator of the owning
 * node's root web form.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class AttributesComponentUserControlProperty : LanviRa.Utils.Property<KBObjectReference>
    {
        static AttributesComponentUserControlProperty()
        {
            // The single shared instance lists the web panel part guid as its only object type.
            Instance = new AttributesComponentUserControlProperty
            {
                ObjectTypes = new Guid[] { ObjectDescriptor.sPART_WEBPANEL }
            };
        }

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The empty anonymous object only seeds the Do chain, and the first step ignores
                // it. The chain reads the model from the property bag, then the SELDAZO general
                // settings for that model, then their ComponentUserControl value.
                value = new
                {
                }.Do(m => ResolverHelper.GetModel(properties)).
                  Do(m => Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(m)).
                  Do(d => d.ComponentUserControl);

                // A default is reported only when a value was found; otherwise false is returned
                // with a null value.
                return value != null;
            }

            public string[] GetDependencies()
            {
                // The list is empty because the default reads model settings, not other properties
                // in the bag.
                return new string[] { };
            }
        }

        private class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                return new string[] { };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // The as cast drops root elements that are not WebFormNode. The result is true
                // only when the generator equals WebGenerator.
                return ObjectDesignerResolverHelper.GetOwnerNode<AttributesNode>(properties).
                                                    Do(m => m.FormDesignerPart).
                                                    Do(m => m.RootElement).
                                                    Do(m => m as WebFormNode).
                                                    Do(m => m.WebFormGenerator) == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.WebGenerator;
            }
        }
    }

}
