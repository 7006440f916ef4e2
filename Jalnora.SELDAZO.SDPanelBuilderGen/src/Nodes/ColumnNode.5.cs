/*
 * Defines the designer node for one column of a panel layout. It offers commands for adding grids
 * or attributes, and hands layout and row/cell generation to SDLayoutHelper. The ResponsiveSizes
 * property carries a default-value resolver, and GetDefaultValue answers that property by asking
 * SDLayoutHelper. GetLayout then passes ResponsiveSizes, this node, its control name and the root
 * form's grid scroll height map to the same helper.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Xml;
using LanviRa.Resources;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Common.Controls;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control id "Column" is the same id GetLayout passes to GetControlNameFromId, and the
	/// generated name places InternalName after "Column_".
	/// </summary>
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName"), ControlDefAttribute("Column", ControlType_Enum.Container_Embodied, ControlVisibilityType_Enum.Visible, "Column_{InternalName}", false)]
    public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        /// <summary>
        /// Uses InternalName when it is non-null and non-empty, otherwise the base caption; e.g.
        /// InternalName "Col1" gives "Col1", and an empty name gives whatever the base class
        /// returns.
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
				if (!string.IsNullOrEmpty(this.InternalName))
					return this.InternalName;
                else
                    return base.InternalCaption;
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The root element is cast with "as" and dereferenced at once, so the form's root is
            // expected to be an SDForm.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, 
                                    this.GetControlNameFromId("Column"), null, 
                                    (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
