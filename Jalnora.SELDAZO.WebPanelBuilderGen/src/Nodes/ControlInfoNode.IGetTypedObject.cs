/*
 * Gets type information for the control's owning field by switching on the parent node's kind:
 * variable, attribute or SDT variable. An attribute node without an attribute yields null, and any
 * other parent throws the designer exception.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class ControlInfoNode : IGetTypedObject
    {
		public ITypedObject GetTypedObject()
		{
			switch (Parent)
			{
				case VariableNode _:
					return (Parent as VariableNode).TypeInfo as ITypedObject;
				case AttributeNode _:
					if (null != (Parent as AttributeNode).Attribute)
						return (Parent as AttributeNode).TypeInfo as ITypedObject;
					else
						return null;
				case SDTVariableNode _:
					return (Parent as SDTVariableNode).TypeInfo as ITypedObject;
			}

			throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}
	}
}
