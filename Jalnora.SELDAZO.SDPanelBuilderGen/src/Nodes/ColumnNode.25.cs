/*
 * Defines the designer node for a single column in the panel layout tree. Its caption is its
 * InternalName when one is set. It has a ResponsiveSizes property whose default comes from
 * GetDefaultValue, and it offers six commands that add grids or attributes. Layout and row/cell
 * generation are both handed to SDLayoutHelper, which is given this node so it can read the node's
 * sizes and contents.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Extensions;
using Jalnora.Common.Controls.TreeListView;
using Jalnora.Common.Extensions;
using Jalnora.Common.Helpers.Images;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Packages.Patterns.Structures;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.ViewContext;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false,
		"LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName")]
	[ControlDef("Column", ControlType_Enum.Html, ControlVisibilityType_Enum.PureHtml, "Column_{InternalName}")]
	public  	class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
		public override string InternalCaption
		{
			get
			{
				// An empty or null InternalName falls back to the base caption, so an unnamed
				// column still shows a caption in the designer.
				return (string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName);
			}
		}

		/// <summary>
		/// The resolver attribute names OnAddOrRemoveNode as its trigger. The value it resolves is
		/// the one GetDefaultValue below returns for this property name.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", value);
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only ResponsiveSizes has a computed default here. Any other property name returns
			// false with a null value, so no default is supplied for it.
			if (propertyName == "ResponsiveSizes")
			{
				// The default comes from the helper's attributes-section rule and is computed from
				// this node, so it can differ from one column to the next.
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}

			value = null;
			return false;
		}

		#region GetCommands

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The commands are yielded lazily in this fixed order, and each enumeration creates
			// new command instances.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}
		#endregion

		#region Layout
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The control name is derived from the "Column" id, which matches the id in the
			// ControlDef attribute on this class. The node's own ResponsiveSizes is passed
			// alongside the requested layout size.
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes,s, layoutRoot, this, this.GetControlNameFromId("Column"), null);
		}
		#endregion

		public string[][] GetRowsCells()

		{
			// The row/cell structure comes from the shared helper, unlike ColumnsNode, which
			// builds its single row inline.
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
