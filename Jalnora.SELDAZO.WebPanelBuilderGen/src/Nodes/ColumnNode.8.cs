/*
 * Defines the designer node for one column cell of a web panel layout. Its layout properties
 * switch visibility on the root WebFormNode's generator: Align, VerticalAlign, Height and Width
 * apply to the classic generator, while ResponsiveSizes applies to BootstrapMobileFirst3x.
 * GetWebForm wraps the generated attribute markup in a cell. GetAbstractWebForm registers the
 * column's container table as non-deletable and then emits responsive markup. The child types and
 * commands it allows depend on whether the column sits inside a FiltersNode, an AttributesNode or
 * an SDT.
 */
using System;

using System.ComponentModel;

using System.Collections.Generic;

using System.Text;



using Artech.Architecture.Common.Objects;

using Artech.Common.Helpers;



using Artech.Udm.Framework.Expressions;



using Artech.Genexus.Common.Parts;

using Artech.Genexus.Common.Parts.Web;

using Artech.Genexus.Common.Parts.SDT;

using Artech.Genexus.Common.Types.UI;

using Artech.Genexus.Common.Util.Names.Visual;

using Artech.Genexus.Common.Entities;

using Artech.Genexus.Common.CustomTypes;



using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.Common.Helpers;



using LanviRa.Resources;



using Jalnora.SELDAZO.ObjectDesigner;

using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.ObjectDesigner.Commands;



using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Artech.Genexus.Common.Resolvers;



using LanviRa.Utils.Helpers;



using Artech.Common.Properties;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {

       [ControlDef("ColumnContainerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.CanContainChildren, @"ColumnContainerTable_{InternalName}", true)]
       [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameDescription="ControlName", InternalNameVisible = true, CaptionProperties = "InternalName")]

	public partial class ColumnNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty,IGetRowsCells {

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed column
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption {

			get {                           return (string.IsNullOrEmpty((string)InternalName)) ? (string)base.InternalCaption : (string)InternalName;           }

		}

		/// <summary>
		/// The default comes from GetDefaultValue when the node is added or removed, and visibility
		/// is rechecked through IsVisibleProperty whenever the parent changes.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]

		public ResponsiveSizes ResponsiveSizes {

			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }

			set { SetPropertyValue("ResponsiveSizes", value); }

		}

		[NodePropertyDefinition]

		[BaseDesignerNodeVisibleResolver("OnParentChange")]

		public Align_Enum Align {

			get { return GetPropertyValue<Align_Enum>("Align"); }

			set { SetPropertyValue("Align", value); }

		}

		[NodePropertyDefinition]

		[BaseDesignerNodeVisibleResolver("OnParentChange")]

		public VerticalAlign_Enum VerticalAlign {

			get { return GetPropertyValue<VerticalAlign_Enum>("VerticalAlign"); }

			set { SetPropertyValue("VerticalAlign", value); }

		}

		/// <summary>
		/// Values are checked by MeasureValidResolver, and an empty string is the default, meaning
		/// no explicit size.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), BaseDesignerNodeVisibleResolver("OnParentChange")]

		[Category("Size"), DefaultValue("")]

		public string Height {

			get { return GetPropertyValue<string>("Height"); }

			set { SetPropertyValue("Height", value); }

		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), BaseDesignerNodeVisibleResolver("OnParentChange")]

		[Category("Size"), DefaultValue("")]

		public string Width {

			get { return GetPropertyValue<string>("Width"); }

			set { SetPropertyValue("Width", value); }

		}

		/// <summary>
		/// The two property groups are mutually exclusive: the first four are visible only when the
		/// root generator is not BootstrapMobileFirst3x, and ResponsiveSizes only when it is. Any
		/// other name throws, so every property that carries the OnParentChange visible resolver
		/// must have a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {

			switch (propertyName) {

				case "Align": case "VerticalAlign": case "Height": case "Width":

					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BootstrapMobileFirst3x;

				case "ResponsiveSizes":

					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapMobileFirst3x;

				default:

					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));

			}

		}

		/// <summary>
		/// Only ResponsiveSizes has a default. The method returns true only when the helper
		/// produced a non-null value, and any other property name throws rather than returning
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) {

			if (propertyName == "ResponsiveSizes") {

				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);

			} else {

				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

			}

			return (value != null);

		}

		/// <summary>
		/// Delegates the row and cell layout entirely to WebFormHelper, passing this node.
		/// </summary>
		public string[][] GetRowsCells() {

			return WebFormHelper.GetRowsCells(this);

		}

		/// <summary>
		/// Enum values are passed to BeginCell by name, for example the Align member's identifier,
		/// together with the raw Width and Height strings. The attribute section is appended
		/// between the opening and closing cell markup.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart) {

			StringBuilder webFormCode = new StringBuilder();

			webFormCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginCell(Enum.GetName(typeof(Align_Enum), Align),Enum.GetName(typeof(VerticalAlign_Enum), VerticalAlign),Width,Height));

			WebFormHelper.GenerateAttributesInFormSection(this, ref webFormCode, webFormPart);

			webFormCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndCell());

			return webFormCode.ToString();

		}

		/// <summary>
		/// The id is built from the "ColumnContainerTable" control definition declared on the
		/// class. It is added to the root's NonDeletableTables before the responsive markup is
		/// generated, and the add runs on every call.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart) {

			StringBuilder webFormCode = new StringBuilder();

			String controlId = (String)GetControlNameFromId("ColumnContainerTable");

			(((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).NonDeletableTables.Add(controlId);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlId, ResponsiveSizes, this, ref webFormCode, webFormPart);

			return webFormCode.ToString();

		}

		/// <summary>
		/// Inside a FiltersNode only variables, actions, action groups and text blocks are added
		/// beyond the last four types. Otherwise, attribute and variable types are added only
		/// inside an AttributesNode, the general content types always follow, and SDTVariableNode
		/// is added only inside an SDT.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes() {

			if (this.IsInsideParentType<FiltersNode>()) {

				yield return typeof(VariableNode);

				yield return typeof(ActionNode);

				yield return typeof(ActionGroupNode);

				yield return typeof(TextBlockNode);

			} else {

				if (this.IsInsideParentType<AttributesNode>()) {

					yield return typeof(VariableNode);

					yield return typeof(AttributeNode);

					yield return typeof(ActionNode);

					yield return typeof(ActionGroupNode);

				}

				yield return typeof(ActionsNode);

				yield return typeof(AttributesNode);

				yield return typeof(WebComponentNode);

				yield return typeof(EmbeddedPageNode);

				yield return typeof(ImageNode);

				yield return typeof(TextBlockNode);

				yield return typeof(GridNode);

				yield return typeof(LayoutGridNode);

				yield return typeof(LayoutContentNode);

				yield return typeof(FreeStyleGridNode);

				yield return typeof(MultipleSelectionNode);

				yield return typeof(UserRegionNode);

				yield return typeof(QueryViewerNode);

				yield return typeof(WizardMainNode);

				if (CommonHelpers.IsInsideSDT(this)) {

					yield return typeof(SDTVariableNode);

				}

			}

			// These four structural types are yielded in every case, including inside filters.
			yield return typeof(GroupNode);

			yield return typeof(ColumnsNode);

			yield return typeof(TabsNode);

			yield return typeof(LineSeparatorNode);

		}

		/// <summary>
		/// A column inside a FiltersNode offers no commands. Everywhere else it offers the same
		/// eight grid, attribute, SDT and multiple-selection commands in a fixed order.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands() {

			if (this.IsInsideParentType<FiltersNode>()) {

				yield break;

			}

			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();

		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId() {

			return 19990;

		}

	}

}
