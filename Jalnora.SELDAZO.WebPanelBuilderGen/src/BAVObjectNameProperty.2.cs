/*
 * Supplies a single shared string property whose default value names a business analysis
 * component. When the property bag belongs to a business analysis view node, the default is the
 * model's component name structure with its "<ObjectName>" keyword replaced by that node's object
 * name joined to its parent's internal name.
 */
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class BAVObjectNameProperty: Property<string>
	{
		private class LocalDefaultResolver: IDefaultResolver
		{
			public string[] GetDependencies( )
			{
				return Property<string>.EmptyStringArray;
			}
			public bool GetDefaultValue( IPropertyBag properties, out object value )
			{
				PropertyManager aPropertyManager = properties as PropertyManager;
				if ( aPropertyManager != null )
				{
					BaseDesignerNodeAttributes aNodeAttributes = aPropertyManager.Owner as BaseDesignerNodeAttributes;
					if ( aNodeAttributes != null )
					{
						BusinessAnalysisViewNode aBusinessAnalysisViewNode = aNodeAttributes.Node as BusinessAnalysisViewNode;
						if ( aBusinessAnalysisViewNode != null )
						{
							// The two names are joined with no separator; for example, object
							// "Sales" under a parent with internal name "Grid1" gives
							// "SalesGrid1".
							string aObjectName = aBusinessAnalysisViewNode.KBObject.Name + aBusinessAnalysisViewNode.Parent.InternalName;
							value = Strings.ReplaceKeyword( GlobalSettings.GetBusinessAnalysisComponentNameStructure( Genexus.Common.Resolvers.ResolverHelper.GetModel( properties ) ),"<ObjectName>" , aObjectName );
							return true;
						}
					}
				}
				// If any of the three casts fails, the caller gets no default value.
				value = null;
				return false;
			}
		}
		private static BAVObjectNameProperty instance;
		/// <summary>
		/// The static constructor creates the single instance before Instance or PropertyDefinition
		/// is first read, so both always use the same object.
		/// </summary>
		static BAVObjectNameProperty( )
		{
			instance = new BAVObjectNameProperty();
		}
		public static BAVObjectNameProperty Instance
		{
			get
			{
				return instance;
			}
		}
		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}
    }
}
