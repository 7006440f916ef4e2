/*
 * Abstract root node for dynamic designer layouts. It adds title, description, categories, preview
 * image and layout type properties, plus a hidden integer version counter. GetDefaultValue
 * supplies defaults for two of these properties: Title falls back to the owning KB object's name,
 * and Description falls back to the current Title. GeneratePropertiesDefinitions registers the
 * counter. IncrementLayoutVersionNumber and StructureVersionNumber write and read that same stored
 * value. Subclasses must say which content fields can be customized.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Properties.Resolvers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Artech.Udm.Framework;
using System.Collections.Generic;
using System.ComponentModel;


namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public abstract class BaseDesignerDynamicLayoutRootNode : BaseDesignerRootNode, INodeGetDefaultValue
	{
		private static class PropertiesIds
		{
			public const string DynamicLayoutVersion = "DynamicLayoutVersion";
		}

        public const string DynamicLayoutsFolder = "DesignerLayouts";

        public abstract List<string> GetCustomizableContentFields();

		public BaseDesignerDynamicLayoutRootNode(FormDesignerPart formDesignerPart)
			: base(formDesignerPart)
		{
		}
	
        /// <summary>
        /// Handles only "Title" and "Description" and returns true for them; any other property
        /// name returns false with value left null.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Title")
			{
				// A missing title defaults to the name of the KB object that owns this designer
				// part.
				value = FormDesignerPart.KBObject.Name;
				return true;
			}

			if (propertyName == "Description")
			{
				// Description is read from the Title in the same bag, so an unset description
				// follows whatever title the bag reports, defaulted or not.
				value = properties.GetPropertyValue<string>("Title");
				return true;
			}

			return false;
		}

		[DefaultValue("")]
		[NodePropertyDefinition(NotNull = true)]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }

		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [EnableTextEditor]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

        [EnableTextEditor]
		[NodePropertyDefinition]
		public string Categories
		{
			get { return GetPropertyValue<string>("Categories"); }
			set { SetPropertyValue("Categories", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference PreviewImage
		{
			get { return GetPropertyValue<KBObjectReference>("PreviewImage"); }
			set { SetPropertyValue("PreviewImage", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(DynamicLayoutTypeEnum.Grid)]
		public DynamicLayoutTypeEnum LayoutType
		{
			get { return GetPropertyValue<DynamicLayoutTypeEnum>("LayoutType"); }
			set { SetPropertyValue("LayoutType", value); }
		}

        public override PropDefinitionCollection GeneratePropertiesDefinitions()
        {
            PropDefinitionCollection retVal = base.GeneratePropertiesDefinitions();

            // The version property is hidden and read-only in the property grid, so users can't
            // edit it there; code changes it through IncrementLayoutVersionNumber.
            PropDefinition versionProperty = new PropDefinition(PropertiesIds.DynamicLayoutVersion, typeof(int));
            versionProperty.Resolvers.Add(new VisibleResolver(false));
            versionProperty.Resolvers.Add(new ReadOnlyResolver(true));
            retVal.Add(versionProperty);
    

            return retVal;
        }

        /// <summary>
        /// Reads the stored version and writes it back plus one through SilentSetPropertyValue, so
        /// a stored 3 becomes 4.
        /// </summary>
        internal void IncrementLayoutVersionNumber()
        {
            int version = this.Attributes.GetPropertyValue<int>(PropertiesIds.DynamicLayoutVersion);
            Attributes.SilentSetPropertyValue(PropertiesIds.DynamicLayoutVersion, version+1);

        }

        /// <summary>
        /// Exposes the same stored counter that IncrementLayoutVersionNumber advances.
        /// </summary>
        public int StructureVersionNumber
        {
            get { return this.Attributes.GetPropertyValue<int>(PropertiesIds.DynamicLayoutVersion); }
        }

    }
}
