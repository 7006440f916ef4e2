/*
 * Drives the mode property for the two-pane delete action. The property is visible only when the
 * parent element's EditMode attribute is "TwoPane", and its default comes from the TwoPaneDelete
 * entry of the settings.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.Editor
{
	internal class StandardActionModesTwoPaneDeleteResolver : StandardActionModesResolver, IVisibleResolver, IResolver
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes patternInstanceElementAttributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
			// Exact, case-sensitive comparison, so any other edit mode hides the property.
			return patternInstanceElementAttributes.Element.Parent.Attributes["EditMode"].ToString() == "TwoPane";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool GetDefaultValueForMode(PatternInstanceElementAttributes owner, GarroTixSettings settings)
		{
			return settings.StandardActions.TwoPaneDelete.DefaultMode;
		}
	}
}
