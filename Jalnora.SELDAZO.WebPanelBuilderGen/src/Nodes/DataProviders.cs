/*
 * Supplies the typed knowledge-base object behind the stepper minimum and maximum value properties
 * of a control info node. Each resolver finds the control info node that owns the property bag and
 * reads the type from that node's parent. A variable parent gives its BasedOn reference and an
 * attribute parent gives its attribute, both resolved against the node's model. Any other parent
 * yields null. The two classes differ only in their base class.
 */
using Jalnora.SELDAZO.Common;
using System.CodeDom;
using System.Drawing.Design;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Commands;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using System;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    internal class StepperMinValueResolver : Jalnora.SELDAZO.Common.Resolvers.AbstractStepperMinValueResolver
    {
        /// <summary>
        /// Returns null instead of a list of dependency names.
        /// </summary>
        public override string[] GetDependencies()
        {
            return null;
        }

        protected override KBObject GetTypedObject(IPropertyBag properties)
        {
            ControlInfoNode controlinfoNode = Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties);

            // The variable case is tested before the attribute case, and the result is the object
            // the variable is based on rather than the variable itself.
            if (controlinfoNode.Parent is VariableNode)
            {
                return (controlinfoNode.Parent as VariableNode).BasedOn
                        .GetKBObject(controlinfoNode.Model);
            }
            else if (controlinfoNode.Parent is AttributeNode)
            {
                return (controlinfoNode.Parent as AttributeNode).Attribute.GetKBObject(controlinfoNode.Model);
            }
            // Parents that are neither variables nor attributes have no typed object.
            return null;
        }
        }
    /// <summary>
    /// Mirrors the minimum value resolver step for step, but for the maximum value property.
    /// </summary>
    internal class StepperMaxValueResolver : Jalnora.SELDAZO.Common.Resolvers.AbstractStepperMaxValueResolver
    {
        public override string[] GetDependencies()
        {
            return null;
        }

        protected override KBObject GetTypedObject(IPropertyBag properties)
        {
            ControlInfoNode controlinfoNode = Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties);

            if (controlinfoNode.Parent is VariableNode)
            {
                return (controlinfoNode.Parent as VariableNode).BasedOn
                        .GetKBObject(controlinfoNode.Model);
            }
            else if (controlinfoNode.Parent is AttributeNode)
            {
                return (controlinfoNode.Parent as AttributeNode).Attribute.GetKBObject(controlinfoNode.Model);
            }
            return null;
        }
    }
}
