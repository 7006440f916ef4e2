/*
 * Defines a single reference property that points to a user control object for an attributes node.
 * Its default is taken from the model's general settings, and it is shown only when the owning web
 * form uses the AngularJs generator. Both resolvers read the owner node or model from the property
 * bag each time they are asked.
 */
using System;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class AttributesComponentUserControlProperty : KBObjectReferenceProperty
    {
        public const string PropertyName = "ComponentUserControl";

        private AttributesComponentUserControlProperty() : base(PropertyName, PropertyName)
        {
            // Restricts selectable references to user control objects; AllowNone lets the
            // reference stay empty.
            base.ObjectTypes = new Guid[] { ObjClass.UserControl };
            base.ReferenceAttribute.AllowNone = true;
            DefaultResolver = new LocalDefaultResolver();
            VisibleResolver = new LocalVisibleResolver();
        }

        public readonly static AttributesComponentUserControlProperty Instance = new AttributesComponentUserControlProperty();

        private class LocalDefaultResolver : IDefaultResolver
        {
            /// <summary>
            /// Returns false when the settings or their ComponentUserControl are null, so no
            /// default is supplied in that case.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties))?.ComponentUserControl;
                return value != null;
            }

            public string[] GetDependencies() => new string[] { };
        }

        private class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies() => new string[] { };

            public bool IsVisible(IPropertyBag properties)
            {
                // Assumes the bag belongs to an AttributesNode whose designer part root is a
                // WebFormNode.
                var node = ObjectDesignerResolverHelper.GetOwnerNode<AttributesNode>(properties);
                var webPanel = node.FormDesignerPart.RootElement as WebFormNode;
                return webPanel.WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.AngularJs;
            }
        }
    }
}
