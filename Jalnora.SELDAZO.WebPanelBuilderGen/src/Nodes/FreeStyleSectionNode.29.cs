/*
 * Keeps a free-style section's settings in the node's property bag, reading and writing each one
 * by its own name through GetPropertyValue and SetPropertyValue. GetDefaultValue and
 * IsVisibleProperty decide defaults and visibility for these names. The paging properties are
 * handed to ContentPagePropertiesBasicFunctions. The four per-size column counts default to
 * Columns and are visible only when the root form uses the Abstract generator.
 * InferGridContentFromAttributes adds an AttributesNode child and fills it with one node per
 * candidate. AddAttribute picks each node's kind from the parent grid's SDT, the useAttributes
 * flag and the candidate's BasedOn kind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false) ]

	public class FreeStyleSectionNode : BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		/// <summary>
		/// The key string in each accessor must match a case label in GetDefaultValue and
		/// IsVisibleProperty; a name missing from IsVisibleProperty makes it throw.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description ("Rows Per Page")]
		public int Page
		{
			get {return GetPropertyValue<int> ("Page"); }
			set { SetPropertyValue ( "Page", value);}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get {return GetPropertyValue<PagingMode> ("PagingMode"); }
			set { SetPropertyValue ( "PagingMode", value);}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get {return GetPropertyValue<ScrollBar> ("ScrollBar"); }
			set { SetPropertyValue ( "ScrollBar", value);}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver ("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get {return GetPropertyValue<string> ("PageOptions"); }
			set { SetPropertyValue ( "PageOptions", value);}
		}

		[NodePropertyDefinition]
		[DefaultValue(1)]
		[Category("Appearance")]
		public int Columns
		{
			get {return GetPropertyValue<int> ("Columns"); }
			set { SetPropertyValue("Columns", value);}
		}

		/// <summary>
		/// With no value of its own, GetDefaultValue offers the current Columns value, so Columns
		/// at 3 gives a default of 3.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver ("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver ("Columns")]
		[Category("Appearance")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver ("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver ("Columns")]
		[Category("Appearance")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver ("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver ("Columns")]
		[Category("Appearance")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver ("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver ("Columns")]
		[Category("Appearance")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			// Yields null when there is no parent or the parent is not a BaseGridNode.
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// Commands come out in yield order, and each enumeration creates new command instances.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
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
		/// Returns true only when a non-null default was produced; unknown names set value to null
		/// and return false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Page"	:
				case "PagingMode"	:
				case "ScrollBar"	:
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// A boxed int is never null, so these four names always report a default.
					value = this.GetPropertyValue<int>("Columns");
					break;
				default:
					value = null;
					break;
			}
			return (value != null);
		}

		/// <summary>
		/// Unlike GetDefaultValue, an unknown name throws rather than returning false, with the
		/// name and node path in the message.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Page"	:
				case "PagingMode"	:
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// Expects the root element to be a WebFormNode; the `as` cast yields null
					// otherwise, and reading WebFormGenerator then fails.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Null or empty input adds nothing. Otherwise each call adds one new AttributesNode, so
		/// calling twice leaves two such children, each filled in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
				this.AddNewChild(atts);

				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, atts, useAttributes);
				}
			}
		}

		/// <summary>
		/// Reads grid settings from Parent as a BaseGridNode, so the parent must be one. A grid SDT
		/// takes priority, and useAttributes is ignored whenever it is set.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdtVar;
			VariableNode var;
			AttributeNode attNode;
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				// Every candidate becomes an SDT field variable bound to the grid's SDT, whatever
				// its BasedOn kind.
				sdtVar = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtVar.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtVar.CandidateInternalName = att.CandidateInternalName;
				sdtVar.Field = att.Field;
				atts.AddNewChild(sdtVar);
			}
			else if (useAttributes)
			{
				// Only Attribute-based candidates produce a node in this branch. Any other
				// BasedOn kind adds nothing.
				switch (att.BasedOn.BasedOn)
				{
					case BasedOnType.Attribute:
						attNode = new AttributeNode(atts, atts.FormDesignerPart);
						attNode.CandidateInternalName = att.CandidateInternalName;
						// The attribute is referenced by the key taken from the candidate's
						// BasedOn.
						attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						attNode.Visible = att.VisibleDefault;
						atts.AddNewChild(attNode);
						break;
				}
			}
			else
			{
				// Variables copy the candidate's BasedOn. The two load flags are set
				// independently, so a grid with both a transaction and a data provider gets both.
				var = new VariableNode(atts, atts.FormDesignerPart);
				var.CandidateInternalName = att.CandidateInternalName;
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				if ((this.Parent as BaseGridNode).BaseTrn != null)
				{
					var.LoadFromAttribute = true;
				}
				if ((this.Parent as BaseGridNode).DataProvider != null)
				{
					var.LoadFromDataProvider = true;
				}
				atts.AddNewChild(var);
			}
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}

		/// <summary>
		/// Explicit implementation exposes the inherited FormDesignerPart through
		/// IContentPageProperties. This is the interface type that
		/// ContentPagePropertiesBasicFunctions receives when this node is passed to it.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get
			{
				return this.FormDesignerPart;
			}
		}
	}
}
