/*
 * Adapts a web panel grid node to IRecordCountPropertiesProxy so the shared record-count property
 * classes can read grid data. Each of the two property singletons constructs its own
 * RecordCountPropertiesProxy and passes it to its common base. The proxy holds no state and
 * resolves the owning BaseGridNode from the property bag on every call. Layout objects come from
 * LayoutObjectCache, keyed by the grid's responsive layout reference and the model.
 */
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Artech.Common.Properties;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class GenerateRecordCountTextblockProperty: Jalnora.SELDAZO.Common.PropertyDefinitions.GenerateRecordCountTextblockProperty
    {
        #region Constructor
        public GenerateRecordCountTextblockProperty()
            :base(new RecordCountPropertiesProxy())
        {
        }
        #endregion

        public static readonly GenerateRecordCountTextblockProperty Instance = new GenerateRecordCountTextblockProperty();
    }
    public class RecordCountCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.RecordCountCaptionProperty
    {
        #region Constructor
        public RecordCountCaptionProperty()
            :base(new RecordCountPropertiesProxy())
        {
        }
        #endregion

        public static readonly RecordCountCaptionProperty Instance = new RecordCountCaptionProperty();
    }
    #region Private class

    class RecordCountPropertiesProxy : IRecordCountPropertiesProxy
    {
        BaseGridNode GetGridNode(IPropertyBag properties)
        {
            return ObjectDesignerResolverHelper.GetOwnerNode<BaseGridNode>(properties);
        }

        public Jalnora.SELDAZO.Common.LayoutObject GetLayoutObject(IPropertyBag properties)
        {
            BaseGridNode node = GetGridNode(properties);
            // A grid with no ResponsiveLayoutObject reference yields null instead of a cache
            // lookup.
            KBObjectReference layout = node.ResponsiveLayoutObject;
            if (layout != null)
            {
                return Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(layout.EntityKey, ResolverHelper.GetModel(properties));
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Names the grid property that GetLayoutObject reads, kept in step with
        /// ResponsiveLayoutObject above.
        /// </summary>
        public string GetLayoutObjectPropertyName()
        {
            return "ResponsiveLayoutObject";
        }
        /// <summary>
        /// The default caption is the same for every grid in a model, since it is read from
        /// WebPanelDesignerSettings and not from the node.
        /// </summary>
        public string GetRecordCountDefaultValue(IPropertyBag properties)
        {
            WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(ResolverHelper.GetModel(properties));
            return settings.RecordCountCaption;
        }
        /// <summary>
        /// True only when the form's root WebFormNode uses the GXulSmartClient generator; any other
        /// generator gives false.
        /// </summary>
        public bool IsGeneratingResponsive(IPropertyBag properties)
        {
            BaseGridNode node = GetGridNode(properties);
            WebFormNode webForm = node.FormDesignerPart.RootElement as WebFormNode;
            return webForm.WebFormGenerator == ObjectDesigner.Interop.WebFormGenerators_Enum.GXulSmartClient;
        }
        #region IRecordCountPropertiesProxy Members
        public bool GetDisplayPageCount(IPropertyBag properties)
        {
            return GetGridNode(properties).DisplayPageCount;
        }

        /// <summary>
        /// Matches the grid property read by GetDisplayPageCount.
        /// </summary>
        public string GetDisplayPageCountPropertyName()
        {
            return "DisplayPageCount";
        }

        #endregion
    }
  
    #endregion
}
