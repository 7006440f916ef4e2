/*
 * Visibility is the negation of the flag read through VariableIsCollectionProperty.
 * GetDependencies names the same IsCollection property, so a change to it makes the framework
 * re-evaluate visibility.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	/// <summary>
	/// The filter type is hidden for collection variables.
	/// </summary>
	public class FilterTypeVisibleResolver : IVisibleResolver
	{
		#region IResolver Members

		public string[] GetDependencies()
		{
			// Recomputed whenever IsCollection changes.
			return new string[] { "IsCollection" };
		}

		#endregion

		#region IVisibleResolver Members

		public bool IsVisible(IPropertyBag properties)
		{
			bool isCollection = VariableIsCollectionProperty.Instance.GetValue(properties);
			
			return !isCollection;
		}
		
		#endregion
	}
}
