/*
 * Defines a designer node that holds one attribute reference, a description and an ascending flag,
 * each read and written by string key through the base node's property store. Until an attribute
 * is set the caption falls back to the base caption; after that it shows the attribute's name as
 * resolved against the designer model.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Objects;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("OrderAttribute", true, "Attribute", InternalNameVisible = false, InternalNameDescription = "Id", CaptionProperties = "Attribute")]
	public class OrderAttributeNode : BaseDesignerNode
	{
		#region Properties
#pragma warning disable 109
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public new KBObjectReference Attribute
		{
			// The key string must match the property name, since the base class stores and looks
			// up values under this key.
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Ascending
		{
			get { return GetPropertyValue<bool>("Ascending"); }
			set { SetPropertyValue("Ascending", value); }
		}

        #region Read-Only
        public override string InternalCaption
        {
            get
            {
                // The null check avoids resolving a name before an attribute has been chosen.
                return Attribute == null
                    ? base.InternalCaption
                    : Attribute.GetName(FormDesignerPart.Model);
            }
        }
        #endregion
        #endregion Properties

        #region Public Methods
        public override int GetHelpPageId()
        {
            return 20056;
        }
        #endregion Public Methods
    }
}
