/*
 * Defines a designer tree node that holds one attribute of a sort order, with its description and
 * direction. Its values live in the node's property bag through GetPropertyValue and
 * SetPropertyValue. The node's caption is the referenced attribute's name, read from the designer
 * model each time it is asked for.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("OrderAttribute", true, "Attribute", InternalNameVisible = false, InternalNameDescription = "Id", CaptionProperties = "Attribute")]
	public class OrderAttributeNode : BaseDesignerNode
	{
		public OrderAttributeNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
		{
        }

		/// <summary>
		/// Required reference to an attribute object. The settings reject a none value and a
		/// reference to a missing object.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject=false)]
		public KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute"); 
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		[NodePropertyDefinition()]
		public String Description
		{
			get
			{
				return GetPropertyValue<String>("Description"); 
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Declares true as the default, so an entry counts as ascending unless changed.
		/// OrderNode.GenerateOrderExpression wraps descending entries in parentheses.
		/// </summary>
		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue(true)]
		public bool Ascending
		{
			get
			{
				return GetPropertyValue<bool>("Ascending"); 
			}
			set
			{
				SetPropertyValue("Ascending", value);
			}
		}

        public override string InternalCaption
        {
            get
            {
                // With no attribute chosen yet, this falls back to the base caption instead of
                // dereferencing a null reference.
                if (this.Attribute == null)
                    return base.InternalCaption;
                return Attribute.GetName(FormDesignerPart.Model);            
            }
        }

        public override int GetHelpPageId() 
        {
            return 20056;
        }

    }
}
