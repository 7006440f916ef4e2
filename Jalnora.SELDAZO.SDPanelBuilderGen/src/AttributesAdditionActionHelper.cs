/*
 * Builds the child node that a designer node gets when attributes are added from a chosen source
 * object. GenerateAttributesStructure infers a structure from that object. It then either fills an
 * AttributesNode from the inferred candidate attributes, or attaches a LayoutContentNode and sets
 * its source reference, dynamic layout and default source. Every other method is a thin wrapper
 * that casts its object arguments to the expected designer type and reads or assigns one property
 * or makes one call, so a wrong argument type fails with InvalidCastException inside the wrapper.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen
{
    public static class AttributesAdditionActionHelper
    {
        /// <summary>
        /// The method generates an attributes structure on the node based on the selected source object
        /// </summary>
        /// <param name="node">The parent node for such a structure</param>
        /// <param name="selectedSource">The kind of the selected source</param>
        /// <param name="selectedKBObj">The selected reference object</param>
        /// <param name="generateAttributes">If generate attributes</param>
        /// <param name="useStandardAttributes">If use standard attributes</param>
        /// <param name="layoutDefinition">The dynamic layout definition</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateAttributesStructure(object node, Datasource_Enum selectedSource, object selectedKBObj, bool generateAttributes, bool useStandardAttributes, object layoutDefinition)
        {
            IStructureInference infer;
            AttributesNode categoryNode;
            LayoutContentNode layoutNode;

            // This runs before either branch and casts selectedKBObj to KBObject, so every call
            // must pass a KBObject even on the layout path, which never reads the inference.
            infer = (IStructureInference)GetStructureInference(selectedKBObj);

            if (useStandardAttributes)
            {
                // The node takes the parent and the parent's form designer part, is filled in
                // full, and only then is added as a child; the return keeps the layout path from
                // running.
                categoryNode = new AttributesNode((BaseDesignerNode)node, (FormDesignerPart)GetFormDesignerPart(node));
                // Only an SDT source records a reference on the attributes node; the other source
                // kinds rely on the inferred candidates alone.
                if (selectedSource == Datasource_Enum.SDT)
                {
                    SetAttributesBasedOnSDT(categoryNode, new KBObjectReference((KBObject)selectedKBObj));
                }
                categoryNode.InferAttributesContentFromAttributes(infer.GetCandidateAttributes(), generateAttributes);
                AddChild(node, categoryNode);
                return;
            }

            // Unlike the standard path, this node is added to the parent before any of its
            // properties are set.
            layoutNode = new LayoutContentNode((BaseDesignerNode)node, (FormDesignerPart)GetFormDesignerPart(node));
            AddChild(node, layoutNode);

            // Each source kind sets a different reference property. Any other enum value leaves
            // all three unset but still gets the layout settings below.
            switch (selectedSource)
            {
                case Datasource_Enum.BusinessComponent:
                    SetBaseTrn(layoutNode, new KBObjectReference((KBObject)selectedKBObj));
                    break;
                case Datasource_Enum.DataProvider:
                    SetDataProvider(layoutNode, new KBObjectReference((KBObject)selectedKBObj));
                    break;
                case Datasource_Enum.SDT:
                    SetLayoutBasedOnSDT(layoutNode, new KBObjectReference((KBObject)selectedKBObj));
                    break;
            }

            // layoutDefinition must be a DynamicLayoutDefinition whose DynamicLayoutObject is a
            // KBObjectReference, since both wrappers cast.
            SetDynamicLayout(layoutNode, GetDynamicLayoutObject(layoutDefinition));
            // For example, generateAttributes true gives Attribute and false gives Variable.
            SetDefaultSource(layoutNode, generateAttributes ? DynamicLayoutVariableSourceEnum.Attribute : DynamicLayoutVariableSourceEnum.Variable);
            // The notification comes last so the change handler sees the reference, dynamic layout
            // and default source already in place.
            NotifyDynamicLayoutChanged(layoutNode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStructureInference(object a)
        {
            return ObjectStructureHelper.GetStructureInference((KBObject)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFormDesignerPart(object a)
        {
            return ((BaseDesignerNode)a).FormDesignerPart;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAttributesBasedOnSDT(object a, object b)
        {
            ((AttributesNode)a).BasedOnSDT = (KBObjectReference)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddChild(object a, object b)
        {
            // Passes back AddNewChild's int result unchanged; GenerateAttributesStructure discards
            // it.
            return ((BaseDesignerNode)a).AddNewChild((BaseDesignerNode)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBaseTrn(object a, object b)
        {
            ((LayoutContentNode)a).BaseTrn = (KBObjectReference)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDataProvider(object a, object b)
        {
            ((LayoutContentNode)a).DataProvider = (KBObjectReference)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLayoutBasedOnSDT(object a, object b)
        {
            ((LayoutContentNode)a).BasedOnSDT = (KBObjectReference)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDynamicLayoutObject(object a)
        {
            return ((DynamicLayoutDefinition)a).DynamicLayoutObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDynamicLayout(object a, object b)
        {
            ((LayoutContentNode)a).DynamicLayout = (KBObjectReference)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDefaultSource(object a, DynamicLayoutVariableSourceEnum value)
        {
            ((LayoutContentNode)a).DefaultSource = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void NotifyDynamicLayoutChanged(object a)
        {
            ((LayoutContentNode)a).OnDynamicLayoutChanged();
        }
    }
}
