/*
 * Keeps one shared import-from-CSV generated-object-name property tied to this assembly's
 * ImportFromCsvProperty singleton. It also installs a default resolver that derives the name from
 * the grid being edited. The resolver finds the GridNode that owns the property bag. It passes the
 * owning KB object's name and the grid's internal name to the base class's static GetDefaultValue,
 * which builds the default name.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties
{
	public class ImportFromCsvGeneratedObjectNameProperty : Jalnora.SELDAZO.Common.ExtendProperties.ImportFromCsvGeneratedObjectNameProperty
	{
		public static ImportFromCsvGeneratedObjectNameProperty Instance { get { return s_Instance; } }
		
		protected override Jalnora.SELDAZO.Common.ExtendProperties.ImportFromCsvProperty ImportFromCsvProperty
		{
			get
			{
				return ExtendProperties.ImportFromCsvProperty.Instance;
			}
		}

		static readonly ImportFromCsvGeneratedObjectNameProperty s_Instance = new ImportFromCsvGeneratedObjectNameProperty();
		
		protected ImportFromCsvGeneratedObjectNameProperty()
			: base()
		{
			DefaultResolver = new MyDefaultResolver();
		}
		
		class MyDefaultResolver : IDefaultResolver
		{
		#region IDefaultResolver Members

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				GridNode gridNode = Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<GridNode>(properties);
				// When no GridNode owns the bag, the default is null, yet true is still returned,
				// so the null is reported as a resolved default.
				if (gridNode != null)
					value = Jalnora.SELDAZO.Common.ExtendProperties.ImportFromCsvGeneratedObjectNameProperty.GetDefaultValue(gridNode.FormDesignerPart.KBObject.Name, gridNode.InternalName);
				else
					value = null;

				return true;
			}

			#endregion

			#region IResolver Members

			/// <summary>
			/// An empty array is returned, so this default reports no other property names as
			/// inputs.
			/// </summary>
			public string[] GetDependencies()
			{
				return Property<string>.EmptyStringArray;
			}

			#endregion
		}
	}
}
