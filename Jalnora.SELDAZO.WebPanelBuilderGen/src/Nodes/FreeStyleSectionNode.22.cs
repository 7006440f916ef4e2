/*
 * Designer node for a free-style section of a web panel grid layout. Its paging and column
 * properties are stored in the base node's property bag. The paging properties get their defaults
 * and visibility from ContentPagePropertiesBasicFunctions. The four per-size column counts default
 * to the current Columns value and are shown only when the root web form uses the server-side
 * generator. It also lists the commands offered on the node and turns candidate attributes into
 * child nodes, choosing the node kind from the parent grid's settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Structure;
using Jalnora.Architecture.Common.Framework.Commands;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node under the FreeStyleSection name with the Layout icon from Icons, with its
	/// internal name hidden.
	/// </summary>
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible=false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		/// <summary>
		/// Rows per page. GetDefaultValue and IsVisibleProperty send this, PagingMode, ScrollBar
		/// and PageOptions to the shared content-page helper rather than handling them here.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>(PropertyNames.Page);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue(PropertyNames.Page, value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<PagingMode>(PropertyNames.PagingMode);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue(PropertyNames.PagingMode, value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ScrollBar>(PropertyNames.ScrollBar);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue(PropertyNames.ScrollBar, value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public String PageOptions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<String>(PropertyNames.PageOptions);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue(PropertyNames.PageOptions, value);
			}
		}

		/// <summary>
		/// Base column count, declared with a default of 1. GetDefaultValue returns it as the
		/// default for each of the four size-specific counts below.
		/// </summary>
		[NodePropertyDefinition]
		[Category(PropertyCategories.Appearance)]
		[DefaultValue(1)]

		public int Columns
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>(PropertyNames.Columns);

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue(PropertyNames.Columns, value);
			}
		}

		/// <summary>
		/// Size-specific column count. Until it is set, its default follows Columns, so Columns = 3
		/// gives ColumnsExtraSmall = 3. IsVisibleProperty shows it only for the server-side
		/// generator.
		/// </summary>
		[NodePropertyDefinition]
		[Category(PropertyCategories.Appearance)]
		[BaseDesignerNodeDefaultValueResolver(PropertyNames.Columns)]
		[BaseDesignerNodeVisibleResolver(CommonResolvers.OnParentChange)]
		public int ColumnsExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>(PropertyNames.ColumnsExtraSmall);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue(PropertyNames.ColumnsExtraSmall, value);
			}
		}

		[NodePropertyDefinition]
		[Category(PropertyCategories.Appearance)]
		[BaseDesignerNodeDefaultValueResolver(PropertyNames.Columns)]
		[BaseDesignerNodeVisibleResolver(CommonResolvers.OnParentChange)]
		public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>(PropertyNames.ColumnsSmall);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue(PropertyNames.ColumnsSmall, value);
			}
		}

		[NodePropertyDefinition]
		[Category(PropertyCategories.Appearance)]
		[BaseDesignerNodeDefaultValueResolver(PropertyNames.Columns)]
		[BaseDesignerNodeVisibleResolver(CommonResolvers.OnParentChange)]
		public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>(PropertyNames.ColumnsMedium);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue(PropertyNames.ColumnsMedium, value);
			}
		}

		[NodePropertyDefinition]
		[Category(PropertyCategories.Appearance)]
		[BaseDesignerNodeDefaultValueResolver(PropertyNames.Columns)]
		[BaseDesignerNodeVisibleResolver(CommonResolvers.OnParentChange)]
		public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>(PropertyNames.ColumnsLarge);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue(PropertyNames.ColumnsLarge, value);
			}
		}
	

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode, because of the as cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}


		/// <summary>
		/// Iterator that builds each command only when the caller enumerates it. Every enumeration
		/// yields eight new instances in this fixed order: three grid-adding commands, three
		/// attribute-adding commands, then SDT and multiple selection.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			CommandAddGridFromTransaction cmdGridTrn = new CommandAddGridFromTransaction();
			yield return cmdGridTrn;

			CommandAddGridFromDataProvider cmdGridDatP = new CommandAddGridFromDataProvider();
			yield return cmdGridDatP;

			CommandAddGridFromSDT cmdGridSDT = new CommandAddGridFromSDT();
			yield return cmdGridSDT;

			CommandAddAttributesFromTransaction cmdTrnAtt = new CommandAddAttributesFromTransaction();
			yield return cmdTrnAtt;

			CommandAddAttributesFromDataProvider cmdDataPAtt = new CommandAddAttributesFromDataProvider();
			yield return cmdDataPAtt;

			CommandAddAttributesFromSDT cmdSdtAtt = new CommandAddAttributesFromSDT();
			yield return cmdSdtAtt;

			CommandAddSDT cmdSdt = new CommandAddSDT();
			yield return cmdSdt;

			CommandAddMultipleSelection cmdMultSel = new CommandAddMultipleSelection();
			yield return cmdMultSel;

		}


		/// <summary>
		/// Returns true with a value for the eight property names handled here. For any other name
		/// it returns false and sets value to null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case PropertyNames.PagingMode:
				case PropertyNames.Page:
				case PropertyNames.ScrollBar:
				case PropertyNames.PageOptions:
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case PropertyNames.ColumnsExtraSmall:
				case PropertyNames.ColumnsSmall:
				case PropertyNames.ColumnsMedium:
				case PropertyNames.ColumnsLarge:
					// Columns is read at call time, so changing Columns changes every breakpoint
					// default that has not been set explicitly.
					value = GetPropertyValue<int>(PropertyNames.Columns); return true;
				default:
					value = null; return false;
			}
		}

		
		/// <summary>
		/// Unlike GetDefaultValue, an unhandled property name is not answered with false. It throws
		/// WebPanelDesignerException with the name and this node's Path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case PropertyNames.PagingMode:
				case PropertyNames.Page:
				case PropertyNames.ScrollBar:
				case PropertyNames.PageOptions:
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case PropertyNames.ColumnsExtraSmall:
				case PropertyNames.ColumnsSmall:
				case PropertyNames.ColumnsMedium:
				case PropertyNames.ColumnsLarge:
					// Visible only when the root element, cast to WebFormNode, uses the ServerSide
					// generator.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ServerSide;
			}

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Does nothing for a null or empty list. Otherwise it adds one new AttributesNode as a
		/// child of this section first, then fills it with one entry per candidate, in list order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{

				AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
				base.AddNewChild(atts);

				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, atts, useAttributes);
				}
			}

		}

		/// <summary>
		/// Picks the child kind in this order. A grid SDT on the parent wins whatever useAttributes
		/// says. Next, useAttributes = false gives plain variables. Otherwise an AttributeNode is
		/// made only for candidates based on an attribute. Example: no grid SDT, useAttributes =
		/// true, candidate with a BasedOn type other than Attribute gives no child for that
		/// candidate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{	

			if ((Parent as BaseGridNode).GridSDT != null)
			{
				// The SDT variable takes its SDT from the parent grid and its field from the
				// candidate.
				SDTVariableNode var = new SDTVariableNode(atts, atts.FormDesignerPart);
				var.SDT = (Parent as BaseGridNode).GridSDT;
				var.CandidateInternalName = att.CandidateInternalName;
				var.Field = att.Field;
				atts.AddNewChild(var);
			}
			else if (!useAttributes)
			{
				VariableNode var = new VariableNode(atts, atts.FormDesignerPart);
				var.CandidateInternalName = att.CandidateInternalName;
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				// The two load flags are set independently, so a grid with both a base transaction
				// and a data provider sets both.
				if ((Parent as BaseGridNode).BaseTrn != null)
				{
					var.LoadFromAttribute = true;
				}
				if ((Parent as BaseGridNode).DataProvider != null)
				{
					var.LoadFromDataProvider = true;
				}
				atts.AddNewChild(var);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				AttributeNode vAtt = new AttributeNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				vAtt.CandidateInternalName = att.CandidateInternalName;
				// References the knowledge-base object whose key the candidate's BasedOn holds.
				vAtt.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
				vAtt.Visible = att.VisibleDefault;
				atts.AddNewChild(vAtt);
			}

		}


		/// <summary>
		/// Fixed help page identifier for this node type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20120;
		}

		/// <summary>
		/// Explicit interface implementation that casts the inherited designer part to
		/// FormDesignerPart; the cast throws InvalidCastException if the part is some other type.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (FormDesignerPart)this.FormDesignerPart; }
		}
	}
}
