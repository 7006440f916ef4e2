/*
 * Defines the numeric control step. Its resolver finds the object whose type drives the value,
 * starting from the parent of the owning control info node.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class NumericControlTypeStepProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeStepProperty
	{
		public static NumericControlTypeStepProperty Instance { get; } = new NumericControlTypeStepProperty();

		public NumericControlTypeStepProperty() : base(new NumericControlTypeStepResolver())
		{
		}
	}

	public class NumericControlTypeStepResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeStepResolver
	{
		/// <summary>
		/// A variable parent gives its BasedOn object, or null when it is not based on one. An
		/// attribute parent gives its attribute, and any other parent gives null.
		/// </summary>
		protected override KBObject GetTypedObject(IPropertyBag properties)
		{ 
			// The owner is expected to be a ControlInfoNode.
			ControlInfoNode node = ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties);
			if (node.Parent is VariableNode)
			{
				return (node.Parent as VariableNode).BasedOn?.GetKBObject(node.Model);
			}
			else if (node.Parent is AttributeNode)
			{
				return (node.Parent as AttributeNode).Attribute.GetKBObject(node.Model);
			}
			else
			{
				return null;
			}
		}
	}
}
