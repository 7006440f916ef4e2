/*
 * Supplies a singleton string property whose default value comes from a nested resolver. The
 * resolver only yields a value when the property bag is a PropertyManager owned by designer node
 * attributes of a business analysis view node. In that case it joins the node's object name with
 * its parent's internal name and puts the result into the global component name template.
 */
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Environment;
using Artech.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class BAVObjectNameProperty : Property<string>
    {
        #region Properties

        /// <summary>
        /// Shared singleton, created once when the type is initialised, so every caller sees the
        /// same definition object.
        /// </summary>
        public static BAVObjectNameProperty Instance
        {
            get { return BAVObjectNameProperty.instance; }
        }
        private static readonly BAVObjectNameProperty instance = new BAVObjectNameProperty();

        public static Jalnora.Common.Properties.PropDefinition PropertyDefinition
        {
            // The cast throws if Definition is not a PropDefinition.
            get { return (Jalnora.Common.Properties.PropDefinition)BAVObjectNameProperty.Instance.Definition; }
        }

        #endregion

		private class LocalDefaultResolver : Jalnora.Common.Properties.IDefaultResolver
		{
			#region IDefaultResolver Members

			/// <summary>
			/// Returns an empty array, so this default names no other properties it depends on.
			/// </summary>
			public string[] GetDependencies()
			{
				return Property<string>.EmptyStringArray;
			}

			public bool GetDefaultValue(Jalnora.Common.Properties.IPropertyBag properties, out object value)
			{
				Jalnora.Common.Properties.PropertyManager mgr = properties as Jalnora.Common.Properties.PropertyManager;

				BusinessAnalysisViewNode node = null;

				// Each guard must pass: the bag is a PropertyManager, its owner is designer node
				// attributes, and that node is a BusinessAnalysisViewNode. Otherwise the resolver
				// reports that it has no default.
				if (mgr == null || !(mgr.Owner is BaseDesignerNodeAttributes) || (node = ((BaseDesignerNodeAttributes)mgr.Owner).Node as BusinessAnalysisViewNode) == null)
				{
					value = null;
					return false;
				}

                // No separator is inserted, so an object name "Customer" and parent internal name
                // "Grid1" give "CustomerGrid1".
                string generatedObjectName = node.KBObject.Name + node.Parent.InternalName;
                // Each "<ObjectName>" keyword in the configured structure is replaced with the
                // joined name, and the result is the default.
                value = Strings.ReplaceKeyword(GlobalSettings.BusinessAnalysisComponentNameStructure, "<ObjectName>", generatedObjectName);

				return true;
			}

			#endregion
		}
    }


}
