/*
 * Defines a string property reached through one shared static instance, whose definition is also
 * exposed statically. A nested resolver supplies a default value only when the property bag is a
 * PropertyManager owned by designer node attributes whose node is a BusinessAnalysisViewNode. In
 * that case it fills the global component-name structure with the node's object name joined to its
 * parent grid's internal name. In every other case it reports that no default exists.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class BAVObjectNameProperty : LanviRa.Utils.Property<string>
	{
		#region Singleton pattern

		public static BAVObjectNameProperty Instance { get; }
		/// <summary>
		/// The static constructor creates the single instance before the type is first used, so
		/// Instance and PropertyDefinition never return null.
		/// </summary>
		static BAVObjectNameProperty()
		{
			Instance = new BAVObjectNameProperty();
		}

		#endregion

		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

        class LocalDefaultResolver : IDefaultResolver
        {

            #region IDefaultResolver Members

            public string[] GetDependencies()
            {
                // Declares no dependencies, so the computed default does not depend on any other
                // property value.
                return LanviRa.Utils.Property<string>.EmptyStringArray;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                PropertyManager manager = properties as PropertyManager;
                if (manager != null && manager.Owner is BaseDesignerNodeAttributes)
                {
                    BusinessAnalysisViewNode node = ((BaseDesignerNodeAttributes)manager.Owner).Node as BusinessAnalysisViewNode;
                    if (node != null)
                    {
                        string nameSpace = (string)node.KBObject.Name;
                        // The parent must be a GridNode, or this cast throws. For example, object
                        // name "Orders" and grid internal name "Grid1" give "OrdersGrid1" as the
                        // replacement for the "<ObjectName>" keyword.
                        value = LanviRa.Utils.Strings.ReplaceKeyword(GlobalSettings.BusinessAnalysisComponentNameStructure, "<ObjectName>", nameSpace + (string)((GridNode)node.Parent).InternalName);
                        return true;
                    }
                }
                // The out parameter must be assigned on every path; returning false tells the
                // caller that no default applies.
                value = null;
                return false;
            }

            #endregion

            #region Constructors

            public LocalDefaultResolver()
            {
            }
            #endregion
        }
    }
}
