/*
 * Defines the grid's optional reference to an SDT or transaction object. It also exposes a shared
 * visibility resolver that shows the dependent grid properties only while that reference is set.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class GridSdtOrBcProperty : KBObjectReferenceProperty
	{
		public const string Name = "GridSDT";
		public const string DisplayName = "SDT or BC";

		/// <summary>
		/// Restricts the objects that can be chosen to SDTs and transactions.
		/// </summary>
		private static readonly Guid[] m_objectTypes = new[] { ObjClass.SDT, ObjClass.Transaction};

		public static readonly GridSdtOrBcProperty Instance = new GridSdtOrBcProperty();

		protected GridSdtOrBcProperty()
			:
			base(Name, DisplayName)
		{
			ObjectTypes = m_objectTypes;

			// Leaving the reference empty is allowed; that empty state is what hides the dependent
			// properties.
			ReferenceAttribute.AllowNone = true;
			ReferenceAttribute.AllowMissingObject = false;
		}

		public static readonly IVisibleResolver VisibleRelatedProperty = new RelatedPropertyVisible();

		class RelatedPropertyVisible : IVisibleResolver
		{
			/// <summary>
			/// Dependent properties check their visibility again whenever the GridSDT value
			/// changes.
			/// </summary>
			static readonly string[] dependencies = { Name };

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// The cast depends on this property storing a SELDAZO object reference; a null
				// value hides the dependents.
				KBObjectReference objectReference = (KBObjectReference)((Property<SELDAZOObjectReference>)Instance).GetValue(properties);

				return objectReference != null;
			}
		}

	}
}
