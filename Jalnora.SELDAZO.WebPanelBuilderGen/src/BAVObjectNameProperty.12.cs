/*
 * Singleton string property whose nested resolver derives a default component name for a business
 * analysis view. The resolver only answers when the property bag is a PropertyManager owned by
 * designer node attributes whose node is a BusinessAnalysisViewNode. It joins the node's KB object
 * name with the parent grid's internal name and substitutes the result for the "<ObjectName>"
 * keyword in the global component-name structure. The single instance is built in the static
 * constructor and reached through Instance or PropertyDefinition.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ObjectsGenerator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// This property describes the web panel or work with for web which performs the business analysis
	/// view.
	/// </summary>

	#region XML class

	public class BAVObjectNameProperty : Property<string>
	{

		public static BAVObjectNameProperty Instance
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _instance; }
		}

		#region PropertyDefinition

		/// <summary>
		/// Property definition.
		/// </summary>
		public static PropDefinition PropertyDefinition
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Instance.Definition; }
		}

        #endregion

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Each pattern match must succeed in turn; if any link in the chain fails, control
                // falls through, value is set to null and false is returned.
                if (properties is PropertyManager pm
                    && pm.Owner is BaseDesignerNodeAttributes bdna
                    && bdna.Node is BusinessAnalysisViewNode bavNode)
                {
					// Direct cast: the view node's parent is expected to be a GridNode, and any
					// other parent throws InvalidCastException.
					GridNode grid = (GridNode)bavNode.Parent;
					// Example: object "Customer" with grid "Grid1" gives "CustomerGrid1"; a
					// structure of "BAV_<ObjectName>" would then yield "BAV_CustomerGrid1".
					String name = bavNode.KBObject.Name + grid.InternalName;
					name = LanviRa.Utils.Strings.ReplaceKeyword(GlobalSettings.BusinessAnalysisComponentNameStructure, "<ObjectName>", name);
					value = name;
					return true;
                }

                value = null;
                return false;
            }

            /// <summary>
            /// Reports no other properties that this default depends on.
            /// </summary>
            public string[] GetDependencies()
            {
                return EmptyStringArray;
            }
        }

        #region Constructor

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static BAVObjectNameProperty()
		{
			_instance = new BAVObjectNameProperty();
		}

		#endregion

		private static readonly BAVObjectNameProperty _instance;
	}
	#endregion

}
