/*
 * Shims that read a wizard main node's confirm-no subroutine flag and SDT, and a
 * KBObjectReference's entity key, casting the untyped argument first.
 */
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode : IMethodsGenerator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GenerateConfirmNoSubroutine(object a)
        {
            // The argument must be a WizardMainNode; any other object throws InvalidCastException.
            return ((WizardMainNode)a).GenerateConfirmNoSubroutine;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReferenceEntityKey(object a)
        {
            return ((KBObjectReference)a).EntityKey;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object WizardSDT(object a)
        {
            return ((WizardMainNode)a).SDT;
        }
    }
}
