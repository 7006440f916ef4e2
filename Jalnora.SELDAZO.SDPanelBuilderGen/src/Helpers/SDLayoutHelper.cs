/*
 * Builds the XML markup for mobile panel layouts as strings: textblocks, actions, data fields,
 * tabs, groups, grids, tables, absolute canvases, grid data and action bars. Each builder gathers
 * its properties into a dictionary through SetProperty, which turns booleans and known enums into
 * display text, and hands that dictionary to the WorkWithDevices General tag helpers. Begin and
 * End calls must be paired in nesting order so the concatenated text stays well-formed XML. For
 * responsive tables, GetTableNoSkipRows groups a container's children into rows,
 * GetTableXmlForLayoutSizeFromRows maps each cell's width and offset percentages onto a 12-column
 * grid and wraps cells that overflow into new rows, and FixRowHeightProperties then pushes fixed
 * dip heights up from rows to their tables. The last helpers read the platform settings for a
 * layout to pick its operating system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Packages.Patterns.WorkWithDevices;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Helpers
{
	/// <summary>
	/// The only static field is the read-only width table used for default responsive sizes, so the
	/// methods keep no state between calls; the only order they need is Begin before End at each
	/// nesting level.
	/// </summary>
	public static class SDLayoutHelper
	{
		/// <summary>
		/// Names of properties and of tags. Some share a string: Tab and Item are both "item";
		/// Canvas and Table are both "table"; Attribute, OrderAttribute and GridDataAttribute are
		/// all "attribute"; ControlSortDescription and SortDescriptions are both
		/// "ControlSortDescription". A canvas is therefore a table element that differs only in its
		/// tableType attribute.
		/// </summary>
		public static class Constants
		{
			/// <summary>
			/// Name of the attribute that holds an embedded XML text of Property entries, each with
			/// a Name and a Value child. Properties that IsCustomProperty recognizes are kept there
			/// instead of as plain attributes.
			/// </summary>
			public const string Pattern_Custom_Properties = "PATTERN_ELEMENT_CUSTOM_PROPERTIES";
			public const string Textblock = "textblock";
			public const string Component = "component";
			public const string Action = "action";
			public const string Data = "data";
			public const string Tabs = "tab";
			/// <summary>
			/// Same string as Item, so EndTab and EndActionBarItem emit the same closing tag.
			/// </summary>
			public const string Tab	= "item";
			public const string Group = "group";
			public const string Grid = "grid";
			public const string Table = "table";
			public const string Row = "row";
			public const string Cell = "cell";
			public const string GridData = "gridData";
			public const string Search = "search";
			public const string Orders = "orders";
			public const string	Order = "order";
			public const string OrderAttribute = "attribute";
			public const string GridDataAttribute = "attribute";
			public const string Advanced = "advanced";
			public const string FilterAttribute = "filterAttribute";

			public const string ControlName = "controlName";
			public const string Caption = "caption";
			public const string Class = "class";
			public const string Visible = "visible";
			public const string InvisibleMode = "invisibleMode";
			public const string Enabled = "enabled";
			public const string OnClickEvent = "onClickEvent";
			public const string Width = "width";
			public const string Height = "height";
			public const string Image = "image";
			public const string ImagePosition = "imagePosition";
			public const string DisabledImage = "disabledImage";
			public const string Attribute = "attribute";
			public const string Ascending = "ascending";
			public const string LabelPosition = "labelPosition";
			public const string LabelCaption = "labelCaption";
			public const string Readonly = "readonly";
			public const string InviteMessage = "inviteMessage";
			public const string MoreButtonSelectedImage = "moreButtonSelectedImage";
			public const string MoreButtonUnselectedImage = "moreButtonUnselectedImage";
			public const string ScrollLeftIndicator = "scrollLeftIndicator";
			public const string ScrollRightIndicator = "scrollRightIndicator";
			public const string Id = "id";
			public const string TabsBehavior = "tabsBehavior";
			public const string SelClass = "selClass";
			public const string ItemControlName = "itemControlName";
			public const string ItemClass = "itemClass";
			public const string UnselectedImage = "unselectedImage";
			/// <summary>
			/// Starts with a capital letter, unlike most names here; the string is written exactly
			/// as it stands.
			/// </summary>
			public const string AutoGrow = "AutoGrow";
			public const string ShowSelector = "showSelector";
			public const string Colspan = "colSpan";
			public const string Rows = "rows";
			public const string SelectionType = "selectionType";
			public const string Name = "name";
			public const string Description = "description";
			/// <summary>
			/// BeginCanvas writes this tag with tableType set to Absolute and a height of 100%.
			/// </summary>
			public const string Canvas = "table";
			public const string TableType = "tableType";
			/// <summary>
			/// A value for the TableType property, not a property name.
			/// </summary>
			public const string Absolute = "Absolute";
			public const string UserLeft = "userLeft";
			public const string UserWidth = "userWidth";
			public const string UserRight = "userRight";
			public const string UserTop = "userTop";
			public const string UserHeight = "userHeight";
			public const string UserBottom = "userBottom";
			public const string ZOrder = "zOrder";
			public const string FieldSpecifier = "fieldSpecifier";
			public const string Collection = "collection";
			public const string LayoutName = "layoutName";
			public const string ActionBar = "actionBar";
			public const string ShowApplicationBars = "showApplicationBars";
			public const string ApplicationBarsClass = "applicationBarsClass";
			public const string Item = "item";
			public const string Priority = "priority";
			public const string DefaultAction = "defaultAction";
			/// <summary>
			/// Read from the layout node by GetPlatformSettingsElement to find that platform's
			/// settings; the match is case-sensitive, so the capital P matters.
			/// </summary>
			public const string Platform = "Platform";
			public const string ColumnsStyle = "columnsStyle";
			public const string SelectionFlag = "selectionFlag";
			public const string HorizontalAlign = "hAlign";
		
			public const string Conditions = "conditions";

			public const string AutoRefreshTime = "autoRefreshTime";

			/// <summary>
			/// ControlType and every constant after it, down to ControlTitle, are the names
			/// IsCustomProperty treats as custom. Values set under these names end up inside
			/// Pattern_Custom_Properties.
			/// </summary>
			public const string ControlType = "ControlType";

			//Ambos
			public const string DataSourceFrom = "DataSourceFrom";
			/// <summary>
			/// Values for the DataSourceFrom property.
			/// </summary>
			public static class DataSourceFrom_Values
			{
				public const string Attributes = "Attributes";
				public const string DataProvider = "DataProvider";
			};

			//Combobox
			public const string ControlItemValues = "ControlItemValues";
			/// <summary>
			/// The string is singular ("ControlItemDescription") while the constant name is plural;
			/// lookups match on the string.
			/// </summary>
			public const string ControlItemDescriptions = "ControlItemDescription";
			public const string ControlSortDescription = "ControlSortDescription";
			public const string ControlInfoConditions = "ControlWhere";
			public const string InstantiatedAttributes = "ControlRestrictedBy";
			public const string EmptyItem = "AddEmptyItem";
			public const string EmptyItemText = "EmptyItemText";
			public const string InputType = "InputType";
			public const string DataProvider = "DataProvider";
			public const string DataProviderParameters = "DataProviderParameters";
			public const string DPItemValuesFieldSpecifier = "DPItemValuesFieldSpecifier";
			public const string DPItemDescriptionFieldSpecifier = "DPItemDescriptionFieldSpecifier";
			public const string FilterOperator = "FilterOperator";
			/// <summary>
			/// Same string as ControlSortDescription, so either constant refers to the same key.
			/// </summary>
			public const string SortDescriptions = "ControlSortDescription";

			//Radio button list
			public const string Values = "ControlValues";
			public const string RadioDirection = "ControlDirection";

			//field
			public const string Suggest = "EditAutocomplete";
			public const string SuggestMaxItems = "MaxItems";
			public const string CaseSensitive = "CaseSensitive";

			//Checkbox
			public const string UncheckedValue = "ControlUnCheckValue";
			public const string CheckedValue = "ControlCheckValue";

			//Groups & Tabs
			public const string ControlTitle = "ControlTitle";

			//Grid
			public const string RowHeight = "rowHeight";
			public const string EmptyDataSetBackground = "emptyDataSetBackground";
			public const string EmptyDataSetBackgroundClass = "emptyDataSetBackgroundClass";
			public const string EmptyDataSetText = "emptyDataSetText";
			public const string EmptyDataSetTextClass = "emptyDataSetTextClass";
			public const string PullToRefresh = "pullToRefresh";
		}
		#region Serialize valores

		/// <summary>
		/// Only CollapseSpace gives "Collapse Space"; every other value, including one outside the
		/// enum, gives "Keep Space".
		/// </summary>
		private static string serializeInvisibleMode(InvisibleModeEnum i)
		{
			return i == InvisibleModeEnum.CollapseSpace ? "Collapse Space" : "Keep Space";
		}

		/// <summary>
		/// Scroll and ShowMoreButton each have their own text. PlatformDefault and any unlisted
		/// value fall through to "Platform Default".
		/// </summary>
		private static string serializeTabsBehavior(TabsBehaviorEnum tabsBehavior)
		{
			switch (tabsBehavior)
			{
				case TabsBehaviorEnum.Scroll:
					return "Scroll";
				case TabsBehaviorEnum.ShowMoreButton:
					return "Show More Button";
				case TabsBehaviorEnum.PlatformDefault:
				default:
					return "Platform Default";
			}
		}

		/// <summary>
		/// Capitalized "True"/"False" is the form every builder here writes for boolean properties.
		/// </summary>
		private static string serializeBoolean(bool b)
		{
			return b ? "True" : "False";
		}
		
		/// <summary>
		/// Words in the output are separated by spaces, for example BelowText becomes "Below Text".
		/// AboveText and any unlisted value both give "Above Text".
		/// </summary>
		private static string serializeImagePosition(ImagePositionEnum imagePosition)
		{
			switch (imagePosition)
			{
				case ImagePositionEnum.BelowText:
					return "Below Text";
				case ImagePositionEnum.BeforeText:
					return "Before Text";
				case ImagePositionEnum.AfterText:
					return "After Text";
				case ImagePositionEnum.BehindText:
					return "Behind Text";
				case ImagePositionEnum.AboveText:
				default:
					return "Above Text";
			}
		}

		/// <summary>
		/// Unlisted values give "Default". Only the dictionary overload of SetProperty calls this.
		/// </summary>
		private static string serializeHorizontalAlignEnum(HorizontalAlignEnum horizontalAlign)
		{
			switch (horizontalAlign)
			{
				case HorizontalAlignEnum.Center:
					return "Center";
				case HorizontalAlignEnum.Right:
					return "Right";
				case HorizontalAlignEnum.Left:
					return "Left";
				case HorizontalAlignEnum.Default:
				default:
					return "Default";
			}
		}

		/// <summary>
		/// Each position is written as its plain word. PlatformDefault and any unlisted value give
		/// "Platform Default".
		/// </summary>
		private static string serializeLabelPosition(LabelPositionEnum labelPosition)
		{
			switch (labelPosition)
			{
				case LabelPositionEnum.Bottom:
					return "Bottom";
				case LabelPositionEnum.Left:
					return "Left";
				case LabelPositionEnum.None:
					return "None";
				case LabelPositionEnum.Right:
					return "Right";
				case LabelPositionEnum.Top:
					return "Top";
				case LabelPositionEnum.PlatformDefault:
				default :
					return "Platform Default";
			}
		}

		/// <summary>
		/// Only the first word is capitalized here ("Auto deselect"), unlike the other serializers.
		/// The text must be kept exactly as it is.
		/// </summary>
		private static string serializeSelectionType(SelectionTypeEnum selectionType)
		{
			switch (selectionType)
			{
				case SelectionTypeEnum.AutoDeselect:
					return "Auto deselect";
				case SelectionTypeEnum.KeepSelectionWhileExecuting:
					return "Keep selection while executing";
				case SelectionTypeEnum.KeepUntilNewSelection:
					return "Keep until new selection";
				case SelectionTypeEnum.PlatformDefault:
				default:
					return "Platform Default";
			}
		}

		/// <summary>
		/// OnAction becomes "On Action". PlatformDefault and any unlisted value give "Platform
		/// Default".
		/// </summary>
		private static string serializeShowSelector(ShowSelectorEnum showSelector)
		{
			switch(showSelector)
			{
				case ShowSelectorEnum.Always:
					return "Always";
				case ShowSelectorEnum.OnAction:
					return "On Action";
				case ShowSelectorEnum.PlatformDefault:
				default:
					return "Platform Default";
			}
		}
		#endregion
		#region SetProperty
		/// <summary>
		/// Dictionary form used by every tag builder. A null value removes the key instead of
		/// storing null, so optional arguments simply drop out and can also remove a key a caller
		/// put in earlier. Booleans and the known enums become display text. ClassType,
		/// KBObjectReference and Guid become their ToString. Any other value, such as an int width
		/// or a string, is stored unchanged for the tag helper to format.
		/// </summary>
		internal static void SetProperty(
			ref Dictionary<string, object> dictionary, 
			string name, object value)
		{
			// The parameter is passed by ref, so a dictionary created here replaces the caller's
			// null variable.
			if (dictionary == null)
			{
				dictionary = new Dictionary<string, object>();
			}

			if (value != null)
			{
				object avalue = null;

				// The type checks run in this order and the first match wins. Only one of them can
				// match a given boxed value.
				if (value is Boolean)
					avalue = serializeBoolean((Boolean)value);
				else if (value is InvisibleModeEnum)
					avalue = serializeInvisibleMode((InvisibleModeEnum)value);
				else if (value is TabsBehaviorEnum)
					avalue = serializeTabsBehavior((TabsBehaviorEnum)value);
				else if (value is ImagePositionEnum)
					avalue = serializeImagePosition((ImagePositionEnum)value);
				else if (value is ShowSelectorEnum)
					avalue = serializeShowSelector((ShowSelectorEnum)value);
				else if (value is SelectionTypeEnum)
					avalue = serializeSelectionType((SelectionTypeEnum)value);
				else if (value is LabelPositionEnum)
					avalue = serializeLabelPosition((LabelPositionEnum)value);
				else if (value is ClassType)
					avalue = ((ClassType)value).ToString();
				else if (value is KBObjectReference)
					avalue = ((KBObjectReference)value).ToString();
				else if (value is Guid)
					avalue = ((Guid)value).ToString();
				else if (value is HorizontalAlignEnum)
					avalue = serializeHorizontalAlignEnum((HorizontalAlignEnum)value);
				else
					avalue = value;

				// The indexer overwrites an existing key, so setting the same name twice keeps the
				// last value.
				dictionary[name] = avalue;
			}
			else
			{
				// Removing a missing key does nothing, so passing null for an absent property is
				// harmless.
				dictionary.Remove(name);
			}
		}

		/// <summary>
		/// XmlNode form, used on nodes that already exist. Plain names become attributes that are
		/// created on demand. Custom names are written into the embedded XML in
		/// Pattern_Custom_Properties, which is parsed, updated and written back whole. Every value
		/// ends up as a string. HorizontalAlignEnum is not mapped in this overload, so it is
		/// written by its enum name through ToString. A null value removes only a plain attribute,
		/// never a custom entry.
		/// </summary>
		internal static void SetProperty(this XmlNode node, string propertyName, object value)
		{
			if (value != null)
			{
				string avalue = null;

				if (value is Boolean)
					avalue = serializeBoolean((Boolean)value);
				else if (value is InvisibleModeEnum)
					avalue = serializeInvisibleMode((InvisibleModeEnum)value);
				else if (value is TabsBehaviorEnum)
					avalue = serializeTabsBehavior((TabsBehaviorEnum)value);
				else if (value is ImagePositionEnum)
					avalue = serializeImagePosition((ImagePositionEnum)value);
				else if (value is ShowSelectorEnum)
					avalue = serializeShowSelector((ShowSelectorEnum)value);
				else if (value is SelectionTypeEnum)
					avalue = serializeSelectionType((SelectionTypeEnum)value);
				else if (value is LabelPositionEnum)
					avalue = serializeLabelPosition((LabelPositionEnum)value);
				else if (value is ClassType)
					avalue = ((ClassType)value).ToString();
				else if (value is KBObjectReference)
					avalue = ((KBObjectReference)value).ToString();
				else if (value is Guid)
					avalue = ((Guid)value).ToString();
				else
					avalue = value.ToString();

				if (!IsCustomProperty(propertyName))
				{
					// The attribute indexer returns null for a missing name, so the attribute has
					// to be created and appended before its Value can be set.
					if (node.Attributes[propertyName] == null)
					{
						XmlAttribute attrProperty = node.OwnerDocument.CreateAttribute(propertyName);
						node.Attributes.Append(attrProperty);
					}
					node.Attributes[propertyName].Value = avalue;
				}
				else
				{
					// The custom properties are edited in a separate document, and the result is
					// written back as text once at the end.
					XmlDocument xmlCustomProperties = new XmlDocument();

					// An existing attribute value must be well-formed XML, otherwise LoadXml
					// throws before anything changes.
					if (node.Attributes[Constants.Pattern_Custom_Properties] != null)
					{
						xmlCustomProperties.LoadXml(node.Attributes[Constants.Pattern_Custom_Properties].Value);
					}
					else
					{
						// An empty attribute is appended first so that the write-back at the end
						// can find it; the document starts from an empty Properties root.
						node.Attributes.Append(node.OwnerDocument.CreateAttribute(Constants.Pattern_Custom_Properties));
						xmlCustomProperties.LoadXml("<Properties></Properties>");
					}

					// Searches the whole document for a Property whose Name child equals
					// propertyName. That name has passed IsCustomProperty, so it is one of the
					// fixed constant strings and contains no apostrophe that would break the
					// quoted XPath literal.
					XmlNode propertyNode = xmlCustomProperties.SelectSingleNode("//Property[Name = '" + propertyName + "']");
					if (propertyNode == null)
					{
						// A new entry goes at the end of the root, as a Property element with a
						// Name child and then a Value child, matching the shape Variable builds.
						propertyNode = xmlCustomProperties.CreateElement("Property");
						xmlCustomProperties.DocumentElement.AppendChild(propertyNode);

						XmlNode nameNode = xmlCustomProperties.CreateElement("Name");
						propertyNode.AppendChild(nameNode);
						XmlText nameText = xmlCustomProperties.CreateTextNode(propertyName);
						nameNode.AppendChild(nameText);

						XmlNode valueNode = xmlCustomProperties.CreateElement("Value");
						propertyNode.AppendChild(valueNode);
						XmlText valueText = xmlCustomProperties.CreateTextNode(avalue);
						valueNode.AppendChild(valueText);
					}
					else
						propertyNode.SelectSingleNode("./Value").InnerText = avalue;

					// The whole custom document replaces the previous attribute text, so every
					// entry already there is kept.
					node.Attributes[Constants.Pattern_Custom_Properties].Value = xmlCustomProperties.OuterXml;
				}
			}
			else 
			{
				// Only the plain attribute is removed; a custom entry with this name stays in
				// Pattern_Custom_Properties.
				if(node.Attributes[propertyName] != null)
					node.Attributes.Remove(node.Attributes[propertyName]);
			}
		}
		#endregion

		#region Property removers generation
		/// <summary>
		/// Removes a plain attribute if it is present. Custom properties kept in
		/// Pattern_Custom_Properties are not touched.
		/// </summary>
		internal static void RemoveProperty(XmlNode nodeToTransform, string propName)
		{
			if (nodeToTransform.Attributes[propName] != null)
				nodeToTransform.Attributes.Remove(nodeToTransform.Attributes[propName]);
		}
		#endregion

		#region Tag generation
		/// <summary>
		/// A null controlName leaves the dictionary empty, because SetProperty drops null values.
		/// </summary>
		internal static string Component(string controlName)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.ControlName, controlName);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Component, props);
		}

		internal static string TextBlock(string controlName, string caption)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.ControlName, controlName);
			SetProperty(ref props, Constants.Caption, caption);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Textblock, props);
		}

		/// <summary>
		/// Passes autoGrow as false, so AutoGrow="False" is always written instead of being left
		/// out.
		/// </summary>
		internal static string TextBlock(
			string controlName, string caption,
			bool visible, InvisibleModeEnum invisibleMode, bool enabled, ClassType c)
		{
			return TextBlock(controlName, caption, visible, invisibleMode, enabled, c, false);
		}

		/// <summary>
		/// A null class is left out. The booleans and the invisible mode are always written, since
		/// value types never reach the null branch of SetProperty.
		/// </summary>
		internal static string TextBlock(
			string controlName, string caption,
			bool visible, InvisibleModeEnum invisibleMode, bool enabled, ClassType c, bool autoGrow)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.ControlName, controlName);
			SetProperty(ref props, Constants.Caption, caption);
			SetProperty(ref props, Constants.Class, c);
			SetProperty(ref props, Constants.Visible, visible);
			SetProperty(ref props, Constants.InvisibleMode, invisibleMode);
			SetProperty(ref props, Constants.Enabled, enabled);
			SetProperty(ref props, Constants.AutoGrow, autoGrow);
			
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Textblock, props);
		}
		
		internal static string Action(string controlName)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.ControlName, controlName);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Action, props);
		}

		/// <summary>
		/// Width and height are stored as boxed ints and are always present, even when they are 0.
		/// Null image references and a null class are left out.
		/// </summary>
		internal static string Action(string controlName, string onClickEvent, int width, int height,
				string caption, bool visible, InvisibleModeEnum i, bool enabled,
				KBObjectReference image, KBObjectReference disabledImage, ImagePositionEnum imagePosition,
				ClassType c)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.ControlName, controlName);
			SetProperty(ref props, Constants.OnClickEvent, onClickEvent);
			SetProperty(ref props, Constants.Width, width);
			SetProperty(ref props, Constants.Height, height);
			SetProperty(ref props, Constants.Caption, caption);
			SetProperty(ref props, Constants.Visible, visible);
			SetProperty(ref props, Constants.InvisibleMode, i);
			SetProperty(ref props, Constants.Enabled, enabled);
			SetProperty(ref props, Constants.Class, c);
			SetProperty(ref props, Constants.Image, image);
			SetProperty(ref props, Constants.DisabledImage, disabledImage);
			SetProperty(ref props, Constants.ImagePosition, imagePosition);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Action, props);
		}

		/// <summary>
		/// Prefixes the name with '&amp;', so "Total" is written as attribute "&amp;Total" on a
		/// data tag.
		/// </summary>
		internal static string Variable(string variableName)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Attribute, "&" + variableName);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Data, props);
		}

		/// <summary>
		/// Fills the caller's dictionary in place, so entries added here stay in it after the call.
		/// A null props gets a new dictionary that the caller never sees, because only this
		/// parameter is passed by ref.
		/// </summary>
		internal static string Variable(string variableName, Dictionary<string, object> props)
		{
			SetProperty(ref props, Constants.Attribute, "&" + variableName);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Data, props);
		}

		internal static string Variable(string variableName, string caption)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Attribute, "&" + variableName);
			SetProperty(ref props, Constants.LabelCaption, caption);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Data, props);
		}

		internal static string Variable(
			string variableName, LabelPositionEnum labelPosition, string caption, bool readOnly,
			ClassType c, bool visible, InvisibleModeEnum invisibleMode, bool enabled, string inviteMessage)
		{
			// Passes null for both the field specifier and the extra properties, so neither
			// appears in the output.
			return Variable(variableName, labelPosition, caption, readOnly, c, visible, invisibleMode, enabled, inviteMessage, null, null);
		}

		/// <summary>
		/// Fills inProps in place, so the caller's dictionary is changed when one is given. The
		/// entries are then split: custom ones are written as escaped Property XML, and the rest
		/// are copied to a new dictionary. For example, labelCaption "Name" and ControlType "V"
		/// give a labelCaption attribute plus Pattern_Custom_Properties
		/// "&lt;Properties&gt;&lt;Property&gt;&lt;Name&gt;ControlType&lt;/Name&gt;&lt;Value&gt;V&lt;/Value&gt;&lt;/Property&gt;&lt;/Properties&gt;".
		/// </summary>
		internal static string Variable(
			string variableName, LabelPositionEnum labelPosition, string caption, bool readOnly,
			ClassType c, bool visible, InvisibleModeEnum invisibleMode, bool enabled, string inviteMessage, string fieldSpecifier, Dictionary<string, object> inProps)
		{
			var props = inProps ?? new Dictionary<string, object>();
			SetProperty(ref props, Constants.Attribute, "&" + variableName);
			SetProperty(ref props, Constants.LabelPosition, labelPosition);
			SetProperty(ref props, Constants.LabelCaption, caption);
			SetProperty(ref props, Constants.Readonly, readOnly);
			SetProperty(ref props, Constants.Class, c);
			SetProperty(ref props, Constants.Visible, visible);
			SetProperty(ref props, Constants.InvisibleMode, invisibleMode);
			SetProperty(ref props, Constants.Enabled, enabled);
			SetProperty(ref props, Constants.InviteMessage, inviteMessage);
			SetProperty(ref props, Constants.FieldSpecifier, fieldSpecifier);
			// Only values are escaped; names are the fixed constants and contain no XML special
			// characters.
			StringBuilder sbCustom = new StringBuilder();
			Dictionary<string, object> properties = new Dictionary<string, object>();
			foreach(var prop in props)
			{
				if (IsCustomProperty(prop.Key))
				{
					// SecurityElement.Escape turns <, >, &, " and ' into entities so a value
					// cannot break the embedded XML. Every value here is non-null, since
					// SetProperty never stores null.
					sbCustom.AppendFormat("<Property><Name>{0}</Name><Value>{1}</Value></Property>",
										prop.Key,
										System.Security.SecurityElement.Escape(prop.Value.ToString())
										);
				}
				else
				{
					properties.Add(prop.Key, prop.Value);
				}
			}

			string customProperties = sbCustom.ToString();
			// The attribute is added only when at least one custom property exists; otherwise it
			// is absent, not empty.
			if (!string.IsNullOrEmpty(customProperties))
			{
				properties.Add(Constants.Pattern_Custom_Properties, "<Properties>" + customProperties + "</Properties>");
			}

			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Data, properties);
		}

		/// <summary>
		/// Exact, case-sensitive match against every constant from ControlType through
		/// ControlTitle. "MaxItems" is custom because that is the string behind SuggestMaxItems,
		/// while "maxItems" is not. Grid names such as rowHeight are not custom.
		/// </summary>
		private static bool IsCustomProperty(string p)
		{
			if (p == Constants.ControlType || p == Constants.DataSourceFrom || p == Constants.ControlItemValues ||
				p == Constants.ControlItemDescriptions || p == Constants.ControlSortDescription || p == Constants.ControlInfoConditions ||
				p == Constants.InstantiatedAttributes || p == Constants.EmptyItem || p == Constants.EmptyItemText ||
				p == Constants.InputType || p == Constants.DataProvider || p == Constants.DataProviderParameters ||
				p == Constants.DPItemValuesFieldSpecifier || p == Constants.DPItemDescriptionFieldSpecifier || 
				p == Constants.FilterOperator || p == Constants.SortDescriptions || p == Constants.Values || 
				p == Constants.RadioDirection || p == Constants.Suggest || p == Constants.SuggestMaxItems ||
				p == Constants.CaseSensitive || p == Constants.UncheckedValue || p == Constants.CheckedValue ||
				p == Constants.ControlTitle)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds the same data tag as the full Variable overload but with the attribute name
		/// unchanged, with no '&amp;' prefix and no custom-property split, so every key becomes a
		/// plain attribute.
		/// </summary>
		internal static string Attribute(
			string attributeName, LabelPositionEnum labelPosition, string caption, bool readOnly,
			ClassType c, bool visible, InvisibleModeEnum invisibleMode, bool enabled, string inviteMessage)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Attribute, attributeName);
			SetProperty(ref props, Constants.LabelPosition, labelPosition);
			SetProperty(ref props, Constants.LabelCaption, caption);
			SetProperty(ref props, Constants.Readonly, readOnly);
			SetProperty(ref props, Constants.Class, c);
			SetProperty(ref props, Constants.Visible, visible);
			SetProperty(ref props, Constants.InvisibleMode, invisibleMode);
			SetProperty(ref props, Constants.Enabled, enabled);
			SetProperty(ref props, Constants.InviteMessage, inviteMessage);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Data, props);
		}

		/// <summary>
		/// Each call creates a fresh Guid for id, so the generated text differs from run to run.
		/// The opening tag must be closed with EndTabs after its BeginTab/EndTab pairs.
		/// </summary>
		internal static string BeginTabs(
				string controlName, bool visible, InvisibleModeEnum invisibleMode,
				bool enabled, TabsBehaviorEnum tabsBehavior, KBObjectReference moreButtonSelectedImage, KBObjectReference moreButtonUnselectedImage, KBObjectReference scrollLeftIndicator,
				KBObjectReference scrollRightIndicator, ClassType c)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Id, Guid.NewGuid());
			SetProperty(ref props, Constants.ControlName, controlName);
			SetProperty(ref props, Constants.Class, c);
			SetProperty(ref props, Constants.Visible, visible);
			SetProperty(ref props, Constants.InvisibleMode, invisibleMode);
			SetProperty(ref props, Constants.Enabled, enabled);
			SetProperty(ref props, Constants.TabsBehavior, tabsBehavior);
			SetProperty(ref props, Constants.MoreButtonSelectedImage, moreButtonSelectedImage);
			SetProperty(ref props, Constants.MoreButtonUnselectedImage, moreButtonUnselectedImage);
			SetProperty(ref props, Constants.ScrollLeftIndicator, scrollLeftIndicator);
			SetProperty(ref props, Constants.ScrollRightIndicator, scrollRightIndicator);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Tabs, props);
		}

		internal static string EndTabs()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Tabs);
		}

		/// <summary>
		/// The name goes to itemControlName, not controlName. The selected and unselected classes
		/// become selClass and itemClass. No invisible mode is written for a tab item.
		/// </summary>
		internal static string BeginTab(
			string controlName, string caption, bool enabled, bool visible,
			KBObjectReference image, KBObjectReference unselectedImage, ImagePositionEnum imagePosition, ClassType selectedClass, ClassType unselectedClass)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Id, Guid.NewGuid());
			SetProperty(ref props, Constants.ItemControlName, controlName);
			SetProperty(ref props, Constants.SelClass, selectedClass);
			SetProperty(ref props, Constants.ItemClass, unselectedClass);
			SetProperty(ref props, Constants.Visible, visible);
			SetProperty(ref props, Constants.Enabled, enabled);
			SetProperty(ref props, Constants.Caption, caption);
			SetProperty(ref props, Constants.Image, image);
			SetProperty(ref props, Constants.UnselectedImage, unselectedImage);
			SetProperty(ref props, Constants.ImagePosition, imagePosition);

			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Tab, props);
		}

		/// <summary>
		/// Closes "item", the same closing tag EndActionBarItem emits.
		/// </summary>
		internal static string EndTab()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Tab);
		}

		/// <summary>
		/// Uses the literal "group", the same string as Constants.Group; the closing tag in
		/// EndGroup must match it.
		/// </summary>
		internal static string BeginGroup(
			string controlName, string caption, bool autoGrow, ClassType c, bool visible, InvisibleModeEnum invisibleMode,
			bool enabled)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Id, Guid.NewGuid());
			SetProperty(ref props, Constants.ControlName, controlName);
			SetProperty(ref props, Constants.Caption, caption);
			SetProperty(ref props, Constants.AutoGrow, autoGrow);
			SetProperty(ref props, Constants.Class, c);
			SetProperty(ref props, Constants.Visible, visible);
			SetProperty(ref props, Constants.InvisibleMode, invisibleMode);
			SetProperty(ref props, Constants.Enabled, enabled);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag("group", props);
		}

		internal static string EndGroup()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag("group");
		}

		// The dynamic layout's grid (LayoutDefinitionRootNode): no rows, selector or selection type are set.
		public static string BeginGrid(string controlName, bool autoGrow, ClassType c, bool visible, InvisibleModeEnum invisibleMode, bool enabled)
		{
			// Passes null so that GridProperties creates the dictionary.
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Grid, GridProperties(null, controlName, autoGrow, c, visible, invisibleMode, enabled));
		}

		/// <summary>The properties every grid sets, added to props (a new dictionary when null).</summary>
		private static Dictionary<string, object> GridProperties(Dictionary<string, object> props, string controlName, bool autoGrow, ClassType c, bool visible, InvisibleModeEnum invisibleMode, bool enabled)
		{
			// When a dictionary is given, it is filled and returned as the same instance, so the
			// caller's dictionary is changed.
			props = props == null ? new Dictionary<string, object>() : props;
			SetProperty(ref props, Constants.Id, Guid.NewGuid());
			SetProperty(ref props, Constants.ControlName, controlName);
			SetProperty(ref props, Constants.AutoGrow, autoGrow);
			SetProperty(ref props, Constants.Class, c);
			SetProperty(ref props, Constants.Visible, visible);
			SetProperty(ref props, Constants.InvisibleMode, invisibleMode);
			SetProperty(ref props, Constants.Enabled, enabled);
			return props;
		}

		public static string BeginGrid(
			string controlName, bool autoGrow, ClassType c, bool visible, InvisibleModeEnum invisibleMode,
			bool enabled, string rows, ShowSelectorEnum showSelector, SelectionTypeEnum selectionType)
		{
			// Passes null for the extra properties, so only the grid's own properties are written.
			return BeginGrid(controlName, autoGrow, c, visible, invisibleMode, enabled, rows, showSelector, selectionType, null);
		}

		internal static string BeginGrid(
			string controlName, bool autoGrow, ClassType c, bool visible, InvisibleModeEnum invisibleMode,
			bool enabled, string rows, ShowSelectorEnum showSelector, SelectionTypeEnum selectionType,
			Dictionary<string, object> props)
		{
			// The common grid properties go in first, then rows, selector and selection type; a
			// null rows value removes any rows key the caller supplied.
			props = GridProperties(props, controlName, autoGrow, c, visible, invisibleMode, enabled);
			SetProperty(ref props, Constants.Rows, rows);
			SetProperty(ref props, Constants.ShowSelector, showSelector);
			SetProperty(ref props, Constants.SelectionType, selectionType);

			// SetProperty never stores null, so any null left here came in with the caller's
			// dictionary; it is removed before the tag is built.
			RemoveNullProperties(props);

			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Grid, props);
		}

		/// <summary>
		/// Keys are collected first and removed afterwards, because removing from a Dictionary
		/// while enumerating it throws InvalidOperationException.
		/// </summary>
		private static void RemoveNullProperties(Dictionary<string, object> props)
		{
			List<string> nodesToRemove = new List<string>();
			foreach (var prop in props)
			{
				if (prop.Value == null)
				{
					nodesToRemove.Add(prop.Key);
				}
			}

			foreach (var node in nodesToRemove)
			{
				props.Remove(node);
			}
		}

		public static string EndGrid()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Grid);
		}

		/// <summary>
		/// A null themeClass or controlName removes that key from a supplied dictionary. The
		/// responsive table builder relies on this, because it passes a null class.
		/// </summary>
		internal static string BeginTable(string controlName, ClassType themeClass, Dictionary<string, object> props)
		{
			var dictionary = props ?? new Dictionary<string, object>();
			SetProperty(ref dictionary, SDLayoutHelper.Constants.Id, Guid.NewGuid());
			SetProperty(ref dictionary, SDLayoutHelper.Constants.ControlName, controlName);
			SetProperty(ref dictionary, SDLayoutHelper.Constants.Class, themeClass);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Table, dictionary);
		}

		/// <summary>
		/// Same as the shorter overload, with visible, invisible mode and enabled always written.
		/// </summary>
		internal static string BeginTable(
			string controlName, ClassType themeClass,
			bool visible, InvisibleModeEnum invisibleMode, bool enabled, Dictionary<string, object> props)
		{
			var dictionary = props ?? new Dictionary<string, object>();
			SetProperty(ref dictionary, SDLayoutHelper.Constants.Id, Guid.NewGuid());
			SetProperty(ref dictionary, SDLayoutHelper.Constants.ControlName, controlName);
			SetProperty(ref dictionary, SDLayoutHelper.Constants.Visible, visible);
			SetProperty(ref dictionary, SDLayoutHelper.Constants.InvisibleMode, invisibleMode);
			SetProperty(ref dictionary, SDLayoutHelper.Constants.Enabled, enabled);
			SetProperty(ref dictionary, Constants.Class, themeClass);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Table, dictionary);
		}

		internal static string EndTable()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Table);
		}

		/// <summary>
		/// A row carries only a fresh id.
		/// </summary>
		internal static string BeginTableRow()
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Id, Guid.NewGuid());
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Row, props);
		}

		/// <summary>
		/// The height is written as "&lt;n&gt;dip", so 40 becomes "40dip", the form
		/// FixRowHeightProperties parses.
		/// </summary>
		internal static string BeginTableRow(int rowHeight)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Id, Guid.NewGuid());
			SetProperty(ref props, Constants.RowHeight, string.Format("{0}dip", rowHeight));
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Row, props);
		}

		internal static string EndTableRow()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Row);
		}

		/// <summary>
		/// The alignment is mapped by the dictionary SetProperty, so Center is written as "Center".
		/// </summary>
		internal static string BeginTableCell(HorizontalAlignEnum horizontalAlign)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Id, Guid.NewGuid());
			SetProperty(ref props, Constants.HorizontalAlign, horizontalAlign);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Cell, props);
		}

		internal static string BeginTableCell()
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Id, Guid.NewGuid());
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Cell, props);
		}

		/// <summary>
		/// Used only by the responsive table builder. The colspan is stored as a boxed int and is
		/// always written, even when it is 0.
		/// </summary>
		private static string BeginTableCell(int colspan)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Id, Guid.NewGuid());
			SetProperty(ref props, Constants.Colspan, colspan);

			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Cell, props);
		}

		internal static string EndTableCell()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Cell);
		}

		/// <summary>
		/// Opens an absolute table with a height of 100% and also opens its single row, so canvas
		/// items are placed inside that row. EndCanvas closes the row first and then the table.
		/// </summary>
		internal static string BeginCanvas(string controlName)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Id, Guid.NewGuid());
			SetProperty(ref props, Constants.ControlName, controlName);
			SetProperty(ref props, Constants.TableType, Constants.Absolute);
			SetProperty(ref props, Constants.Height, "100%");

			Dictionary<string, object> propsRow = new Dictionary<string, object>();
			SetProperty(ref propsRow, Constants.Id, Guid.NewGuid());

			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Canvas, props) +
				   Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Row, propsRow);
		}

		internal static string EndCanvas()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Row) +
				   Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Canvas);
		}

		/// <summary>
		/// Each item opens a new row, through BeginTableRow with its own id, and then a cell that
		/// carries the position properties. Null position strings are left out, while zOrder is
		/// always written. EndCanvasItem closes them in reverse order.
		/// </summary>
		internal static string BeginCanvasItem(
			string userLeft, string userWidth, string userRight, string userTop, string userHeight, string userBottom,
			int zOrder)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, Constants.Id, Guid.NewGuid());
			SetProperty(ref props, Constants.UserLeft, userLeft);
			SetProperty(ref props, Constants.UserWidth, userWidth);
			SetProperty(ref props, Constants.UserRight, userRight);
			SetProperty(ref props, Constants.UserTop, userTop);
			SetProperty(ref props, Constants.UserHeight, userHeight);
			SetProperty(ref props, Constants.UserBottom, userBottom);
			SetProperty(ref props, Constants.ZOrder, zOrder);

			return BeginTableRow() +
				   Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Cell, props);
		}

		internal static string EndCanvasItem()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Cell) +
				   EndTableRow();
		}

		/// <summary>
		/// Any value not listed falls through to ExtraLarge, the same result as the ExtraLarge
		/// case.
		/// </summary>
		public static ResponsiveScale GetResponsiveScale(LayoutSize s)
		{
			switch (s)
			{
				case LayoutSize.Small:
					return ResponsiveScale.sm;
				case LayoutSize.Medium:
					return ResponsiveScale.md;
				case LayoutSize.Large:
					return ResponsiveScale.lg;
				case LayoutSize.ExtraLarge:
					return ResponsiveScale.ExtraLarge;
			}
			return ResponsiveScale.ExtraLarge;
		}

		/// <summary>
		/// Groups the container's children into rows and returns only the inner XML of the
		/// generated table, meaning its rows without the table element, so the caller can place
		/// them in a table of its own. No controlName is set.
		/// </summary>
		public static string GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes rsIn, LayoutSize ls, XmlNode layoutRoot, BaseDesignerNode container, Dictionary<string, object> props, Dictionary<string, string> gridScrollHeightMap)
		{
			var noSkipRows = GetTableNoSkipRows(container);
			return GetTableContentForLayoutSizeFromRows(rsIn, ls, layoutRoot, null, noSkipRows, props, gridScrollHeightMap);
		}

		/// <summary>
		/// Same grouping, but returns the whole table element, named controlName.
		/// </summary>
		public static string GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes rsIn, LayoutSize ls, XmlNode layoutRoot, BaseDesignerNode container, string controlName, Dictionary<string, object> props, Dictionary<string, string> gridScrollHeightMap)
		{
			var noSkipRows = GetTableNoSkipRows(container);
			return GetTableForLayoutSizeFromRows(rsIn, ls, layoutRoot, controlName, noSkipRows, props, gridScrollHeightMap);
		}

		/// <summary>
		/// Converts a width percentage into a number of the 12 grid columns. Each listed value is
		/// n/12 of 100 rounded, for example 7 columns is 58.33, which rounds to 58. Only these
		/// exact values match, so 60 gets the fallback below.
		/// </summary>
		public static int GetAmountsOfColumnsForPercentage(uint percentage)
		{
			switch (percentage)
			{
				case 100:
					return 12;
				case 92:
					return 11;
				case 83:
					return 10;
				case 75:
					return 9;
				case 67:
					return 8;
				case 58:
					return 7;
				case 50:
					return 6;
				case 42:
					return 5;
				case 33:
					return 4;
				case 25:
					return 3;
				case 17:
					return 2;
				case 8:
					return 1;
				case 0:
					return 0;
			}
			return 12; // If it gets altered through xpz, then we assume it'll be a 12;
		}

		/// <summary>
		/// Indexed by (cells in the widest row - 1) to give the default width percentage for each
		/// cell. For example, 3 cells give 33 (4 columns each), 5 or 6 cells give 17 (2 columns),
		/// and 7 to 12 cells give 8 (1 column).
		/// </summary>
		private static readonly int[] percentualSizesArray = { 100, 50, 33, 25, 17, 17, 8, 8, 8, 8, 8, 8 };

		public static string GetTableContentForLayoutSizeFromRows(ResponsiveSizes rsIn, LayoutSize ls, XmlNode layoutRoot, string controlName, List<List<BaseDesignerNode>> rows, Dictionary<string, object> props, Dictionary<string, string> gridScrollHeightMap)
		{
			// The FirstChild of the loaded document is the table element, so its InnerXml is the
			// sequence of rows.
			return GetTableXmlForLayoutSizeFromRows(rsIn, ls, layoutRoot, controlName, rows, props, gridScrollHeightMap).FirstChild.InnerXml;
		}

		public static string GetTableForLayoutSizeFromRows(ResponsiveSizes rsIn, LayoutSize ls, XmlNode layoutRoot, string controlName, List<List<BaseDesignerNode>> rows, Dictionary<string, object> props, Dictionary<string, string> gridScrollHeightMap)
		{
			return GetTableXmlForLayoutSizeFromRows(rsIn, ls, layoutRoot, controlName, rows, props, gridScrollHeightMap).OuterXml;
		}

		/// <summary>
		/// Builds the table as text, loads it as an XmlDocument and then fixes row heights. The
		/// responsive sizes for the requested layout size decide how many columns each cell spans
		/// and how much offset sits before it.
		/// </summary>
		private static XmlDocument GetTableXmlForLayoutSizeFromRows(ResponsiveSizes rsIn, LayoutSize ls, XmlNode layoutRoot, string controlName, List<List<BaseDesignerNode>> rows, Dictionary<string, object> props, Dictionary<string, string> gridScrollHeightMap)
		{
			StringBuilder sbResult = new StringBuilder();
			// The table is always written visible, collapsing and enabled, with no class; any
			// class or controlName key in props is dropped when those arguments are null.
			sbResult.Append(BeginTable(controlName, null, true, InvisibleModeEnum.CollapseSpace, true, props));
			// The cell count of each row is passed to PropagateDefaults, which is called on a
			// clone of rsIn rather than on rsIn itself.
			int[] amnts = (from List<BaseDesignerNode> row in rows
						   select row.Count).ToArray();
			ResponsiveSizes rs = rsIn.Clone();
			rs.PropagateDefaults(amnts);

			// First throws InvalidOperationException if no entry has the scale that
			// GetResponsiveScale gives for ls.
			ResponsiveScaleValues si = rs.Values.First(s => s.Scale == GetResponsiveScale(ls));

			// Pads the stored rows and cells with default entries so the indexing below stays in
			// range when the stored sizes describe fewer rows or cells than there are controls.
			PopulateLayoutMissingCells(si, rows);

			int counter = 0;

			foreach (List<BaseDesignerNode> row in rows)
			{
				// counter moves through si.Rows in step with the control rows, and cpos does the
				// same through each row's cells.
				ResponsiveRowsValues crow = si.Rows[counter];

				sbResult.Append(BeginTableRow());

				int _total = 0;
				int cpos = 0;
				foreach (BaseDesignerNode cell in row)
				{
					int _w = GetAmountsOfColumnsForPercentage(crow.Cells[cpos].WidthPercentage);
					int _o = GetAmountsOfColumnsForPercentage(crow.Cells[cpos].OffsetPercentage);

					// Wraps when the cell would pass 12 columns. For example, three cells of 50%
					// each span 6 columns: the totals reach 6 and then 12, and the third cell
					// would make 18, so the row is closed, a new one is opened and the total
					// restarts. One designer row can therefore become several table rows.
					if ((_total + _o + _w) > 12)
					{
						sbResult.Append(EndTableRow());
						sbResult.Append(BeginTableRow());
						_total = 0;
					}

					// An offset is written as an empty cell spanning _o columns, placed before the
					// content cell.
					if (_o != 0)
					{
						sbResult.Append(BeginTableCell(_o));
						sbResult.Append(EndTableCell());
					}

					sbResult.Append(BeginTableCell(_w));
					// Every control grouped by GetTableNoSkipRows must implement
					// ISDLayoutGenerator; otherwise this cast throws.
					sbResult.Append(((ISDLayoutGenerator)cell).GetLayout(ls, layoutRoot));
					sbResult.Append(EndTableCell());

					_total += _w + _o;
					cpos++;
				}

				counter++;

				sbResult.Append(EndTableRow());
			}
			sbResult.Append(EndTable());
			
			XmlDocument xml = new XmlDocument();
			// LoadXml requires well-formed text, so every GetLayout result must be balanced XML.
			xml.LoadXml(sbResult.ToString());
			// xml.FirstChild is the table element, whose children are the rows.
			FixRowHeightProperties(xml.FirstChild, gridScrollHeightMap);

			return xml;
		}

		/// <summary>
		/// Resolves each row's height in dip: from its own rowHeight, from the scroll height map
		/// when the row holds only a single grid, or from the tables nested in its cells. When
		/// every row resolves, the table's height is set to their sum; for example, rows of "40dip"
		/// and "60dip" give a height of "100dip". If any row does not resolve, the table height is
		/// left as it was.
		/// </summary>
		public static void FixRowHeightProperties(XmlNode xml, Dictionary<string, string> gridScrollHeightMap)
		{
			int tableHeight = 0;
			bool tableHeightFixed = true;
			// Reads the first run of digits followed by "dip", so "48dip" gives 48. A value such
			// as "50%" does not match and leaves the row unresolved.
			Regex regex = new Regex(@"(\d+)dip");
			foreach (XmlNode row in xml.ChildNodes)
			{
				int height = -1;
				if (row.Attributes["rowHeight"]?.Value != null)
				{
					if (regex.IsMatch(row.Attributes["rowHeight"].Value))
					{
						height = Int32.Parse(regex.Matches(row.Attributes["rowHeight"].Value)[0].Groups[1].Value);
					}
				}
				// A row without a parsable dip height has its height worked out from its contents.
				if(height == -1)
				{
					//Dealing with grids with scrollbar
					if (row.ChildNodes.Count == 1 && row.ChildNodes[0].ChildNodes.Count == 1 && row.ChildNodes[0].ChildNodes[0].Name == "grid" && gridScrollHeightMap.ContainsKey(row.ChildNodes[0].ChildNodes[0].Attributes["controlName"].Value))
					{
						var vpHeight = gridScrollHeightMap[row.ChildNodes[0].ChildNodes[0].Attributes["controlName"].Value];
						if (regex.IsMatch(vpHeight))
						{
							var gridH = Int32.Parse(regex.Matches(vpHeight)[0].Groups[1].Value);
							// height is still -1 at this point, so a dip value in the map such as
							// "300dip" simply becomes 300. A map value that is not in dip leaves
							// the row unresolved.
							height = (height > gridH ? height : gridH);
						}
					}
					//Dealing with possibly nested tables
					else
					{
						// Only cells whose first child is a table contribute. A row made only of
						// other content keeps -1, which stops the table height from being fixed.
						foreach (XmlNode cell in row.ChildNodes)
						{
							if (cell.FirstChild != null && cell.FirstChild.Name == "table") //Nested table
							{
								// Recurses first only when the nested table has no height, since
								// the recursion may give it one; the check that follows must come
								// after this call so it can see that new height.
								if (cell.FirstChild.Attributes["height"] == null || cell.FirstChild.Attributes["height"].Value == null) //Check if height attr is not set
								FixRowHeightProperties(cell.FirstChild, gridScrollHeightMap);
							}
							if (cell.FirstChild != null && cell.FirstChild.Name == "table" && cell.FirstChild.Attributes["height"] != null && cell.FirstChild.Attributes["height"].Value != null)
							{
								string childHeight = cell.FirstChild.Attributes["height"].Value;
								if (regex.IsMatch(childHeight))
								{
									var childH = int.Parse(regex.Matches(childHeight)[0].Groups[1].Value);
									height = (height > childH ? height : childH);
								}
								else
								{
									// A nested height that is not in dip resets the row to
									// unknown, but a later cell in the same row can still set it
									// again through the max.
									height = -1;
								}
							}
							else if (cell.FirstChild != null && cell.FirstChild.Name == "table")
							{
								bool canSetHeight = true;
								int setHeight = 0;
								foreach (XmlNode child in cell.FirstChild.ChildNodes)
								{
									if (child.Attributes["rowHeight"] != null && child.Attributes["rowHeight"].Value != null)
									{
										string rowHeight = child.Attributes["rowHeight"].Value;
										if (regex.IsMatch(rowHeight))
										{
											setHeight += Int32.Parse(regex.Matches(rowHeight)[0].Groups[1].Value);
										}
										else
										{
											canSetHeight = false;
										}
									}
									else
									{
										canSetHeight = false;
									}
								}
								if (canSetHeight)
								{
									// The row takes the tallest resolved cell, for example 80 when
									// its nested tables come to 50 and 80.
									height = (height > setHeight ? height : setHeight);
								}
								else
								{
									height = -1;
								}
							}
						}
					}
				}
				if (height >= 0)
				{
					// rowHeight is not a custom name, so this writes a plain attribute. The height
					// is rewritten in the "<n>dip" form, and a height of 0 counts as resolved.
					SetProperty(row, "rowHeight", height.ToString() + "dip");
					tableHeight += height;
				}
				else
				{
					tableHeightFixed = false;
				}
			}
			if (tableHeightFixed)
			{
				// A table with no rows still gets "0dip", because the loop never clears the flag.
				SetProperty(xml, "height", tableHeight.ToString() + "dip");
			}
		}

		/// <summary>
		/// Only adds entries and never removes them. The first loop appends rows until there are as
		/// many as there are control rows; for example, 1 stored row and 3 control rows add 2 rows.
		/// The second loop does the same for the cells of each row.
		/// </summary>
		private static void PopulateLayoutMissingCells(ResponsiveScaleValues layout, List<List<BaseDesignerNode>> noSkipRows)
		{
			// i keeps the starting row count, so the loop adds exactly noSkipRows.Count - i rows,
			// or none when that count is 0 or less.
			for (int i = layout.Rows.Count, j = 0; j < noSkipRows.Count - i; j++)
			{
				layout.Rows.Add(new ResponsiveRowsValues());
			}
			for (int i = 0; i < noSkipRows.Count; i++)
			{
				// j keeps the starting cell count of the row, so the row is padded up to the
				// number of controls in it.
				for (int j = layout.Rows[i].Cells.Count, k = 0; k < noSkipRows[i].Count - j; k++)
				{
					layout.Rows[i].Cells.Add(new ResponsiveCellValues());
				}
			}
		}

		/// <summary>
		/// Groups the children into rows. An INoSkip control with NoSkip true joins the current
		/// row, and one with NoSkip false starts a new row. An ISDLayoutGenerator that is not
		/// INoSkip gets a row to itself, and other children are skipped. For example, A(false),
		/// B(true), C(generator), D(true) give [A,B], [C], [D]. The INoSkip test comes first, so a
		/// control that implements both interfaces is grouped, never placed alone.
		/// </summary>
		public static List<List<BaseDesignerNode>> GetTableNoSkipRows(BaseDesignerNode container)
		{
			List<List<BaseDesignerNode>> rows = new List<List<BaseDesignerNode>>();
			bool firstTime = true;
			List<BaseDesignerNode> aux = new List<BaseDesignerNode>();

			foreach (BaseDesignerNode ctrl in container.Children)
			{
				if (ctrl is INoSkip)
				{
					// firstTime prevents an empty row at the start and right after a standalone
					// control, since aux is empty there.
					if(!((INoSkip)ctrl).NoSkip && !firstTime)
					{
						if (aux != null)
						{
							rows.Add(aux);
						}
						aux = new List<BaseDesignerNode>();
					}
					aux.Add(ctrl);
					firstTime = false;
				}
				else if(ctrl is ISDLayoutGenerator)
				{
					if (!firstTime && aux != null)
					{
						rows.Add(aux);
					}
					// The pending group is closed, the standalone control is added as its own row,
					// and an empty group is started.
					aux = new List<BaseDesignerNode>() { ctrl };
					rows.Add(aux);
					aux = new List<BaseDesignerNode>();
					firstTime = true;
				}
			}
			// The last group is added only when it has controls, so an empty container gives no
			// rows.
			if (aux != null && aux.Count > 0)
			{
				rows.Add(aux);
			}
			return rows;
		}

		/// <summary>
		/// Uses the same grouping as the table builders and returns each control's GetDescription
		/// text, one array of descriptions per row.
		/// </summary>
		public static string[][] GetRowsCells(BaseDesignerNode node)
		{
			List<List<BaseDesignerNode>> noSkipRows = GetTableNoSkipRows(node);
			string[][] rows = new string[noSkipRows.Count][];

			int rowCounter = 0;
			foreach (List<BaseDesignerNode> noSkipRow in noSkipRows)
			{
				rows[rowCounter] = new string[noSkipRow.Count];
				int cellCounter = 0;
				foreach (BaseDesignerNode cell in noSkipRow)
				{
					rows[rowCounter][cellCounter] = cell.GetDescription();
					cellCounter++;
				}
				rowCounter++;
			}
			return rows;
		}
		
		/// <summary>
		/// Builds default sizes for the "sm" scale only, as JSON parsed by
		/// ResponsiveSizesConverter. Every cell gets the width that suits the widest row, and
		/// standalone rows get an empty cell list. For example, rows [A,B,C] and standalone [D]
		/// give a width of 33 and the text
		/// [{"scale":"sm","rows":[[{"width":33},{"width":33},{"width":33}],[]]}].
		/// </summary>
		public static ResponsiveSizes GetDefaultResponsiveSizesValueForAttributesSection(BaseDesignerNode container)
		{
			List<List<BaseDesignerNode>> noSkipRows = GetTableNoSkipRows(container);
			int max = noSkipRows != null && noSkipRows.Count > 0 ? noSkipRows.Max(row => row.Count) : 1;
			// Clamped to the range 1 to 12 so that percentualSizesArray[max - 1] stays in range.
			// An empty container gives a max of 1 and the rows list "[]".
			max = max < 1 ? 1 : max > 12 ? 12 : max;
			int colSize = percentualSizesArray[max - 1];
			StringBuilder sbResult = new StringBuilder();
			sbResult.Append("[{\"scale\":\"sm\",\"rows\":[");
			string[] cols = new string[noSkipRows.Count];
			int i = 0;

			foreach (List<BaseDesignerNode> noSkipRow in noSkipRows)
			{
				// A single-control row whose control is not INoSkip is a standalone control, so no
				// widths are written for it.
				if (noSkipRow.Count == 1 && !(noSkipRow.First() is INoSkip))
				{
					cols[i] = "[]";
				}
				else
				{
					// The doubled braces in the format string are literal braces, so each cell
					// becomes {"width":33}.
					cols[i] = "[" + String.Join(",", (from noSkipcell in noSkipRow
						                                 select String.Format("{{\"width\":{0}}}", colSize)).ToArray()) + "]";
				}
				
				i++;
			}
			sbResult.Append(String.Join(",", cols));
			sbResult.Append("]}]");
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom(sbResult.ToString());
		}

		/// <summary>
		/// conditions is left out when it is null. autoRefreshTime is written only when it is not
		/// zero, and negative values are written as they are.
		/// </summary>
		internal static string BeginGridData (string controlName, string conditions, int autoRefreshTime)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, SDLayoutHelper.Constants.Name, controlName);
			SetProperty(ref props, SDLayoutHelper.Constants.Conditions, conditions);
			if (autoRefreshTime != 0)
			{
				SetProperty(ref props, SDLayoutHelper.Constants.AutoRefreshTime, autoRefreshTime);
			}
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.GridData, props);
		}
		public static string EndGridData ()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.GridData);
		}

		public static string BeginGridDataOrder(string name)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, SDLayoutHelper.Constants.Name, name);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Order, props);
		}
		public static string EndGridDataOrder()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Order);
		}

		/// <summary>
		/// Takes no properties, so the tag has no attributes.
		/// </summary>
		public static string BeginGridDataOrders()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Orders);
		}

		public static string EndGridDataOrders()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Orders);
		}

		public static string BeginGridDataSearch()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Search);
		}
		public static string EndGridDataSearch()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Search);
		}

		public static string BeginGridDataAdvanced()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Advanced);
		}

		public static string EndGridDataAdvanced()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Advanced);
		}
		/// <summary>
		/// Writes the attribute as "&lt;Key.Type&gt;-&lt;Name&gt;" through string interpolation,
		/// with ascending as "True" or "False"; the tag itself is named "attribute".
		/// </summary>
		internal static string GridDataOrderAttribute(Artech.Genexus.Common.Objects.Attribute attribute, bool ascending)
		{
            Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, SDLayoutHelper.Constants.OrderAttribute, $"{attribute.Key.Type}-{attribute.Name}");
			SetProperty(ref props, SDLayoutHelper.Constants.Ascending, ascending);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Attribute, props);
		}

		/// <summary>
		/// The tag name and the property name are both "attribute"; a null description is left out.
		/// </summary>
		public static string GridDataAttribute(string attribute, string description)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, SDLayoutHelper.Constants.GridDataAttribute, attribute);
			SetProperty(ref props, SDLayoutHelper.Constants.Description, description);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.Attribute, props);
		}

		/// <summary>
		/// Same properties as GridDataAttribute, but the tag is named filterAttribute.
		/// </summary>
		public static string GridDataFilterAttribute(string attribute, string description)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, SDLayoutHelper.Constants.GridDataAttribute, attribute);
			SetProperty(ref props, SDLayoutHelper.Constants.Description, description);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.Tag(Constants.FilterAttribute, props);
		}

		/// <summary>
		/// A null class is left out; showApplicationBars is always written.
		/// </summary>
		public static string BeginActionBar(bool showApplicationBars, ClassType applicationBarsClass)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, SDLayoutHelper.Constants.ShowApplicationBars, showApplicationBars);
			SetProperty(ref props, SDLayoutHelper.Constants.ApplicationBarsClass, applicationBarsClass);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.ActionBar, props);
		}
		public static string EndActionBar()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.ActionBar);
		}
		/// <summary>
		/// ToolbarActionPriority is not one of the types SetProperty converts, so the enum value is
		/// stored unchanged for the tag helper to format.
		/// </summary>
		public static string BeginActionBarItem(ToolbarActionPriority priority)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			SetProperty(ref props, SDLayoutHelper.Constants.Priority, priority);
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.BeginTag(Constants.Item, props);
		}
		public static string EndActionBarItem()
		{
			return Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.General.EndTag(Constants.Item);
		}
        #endregion

        #region Layout utils
        public static Platform GetPlatformSettingsElement(XmlNode layoutNode, KBModel model)
		{
			// The layout node must have a Platform attribute, and the platform is found by an
			// exact, case-sensitive name match.
			return WorkWithDevicesSettings.Get(model).Platforms.Find(p => p.Name == layoutNode.Attributes[Constants.Platform].Value);
		}
		public static SDOSEnum GetSDOperatingSystem(XmlNode layoutRoot, KBModel model)
		{
			Platform platformElement = GetPlatformSettingsElement(layoutRoot, model);
			// Only the exact strings "iOS" and "Android" are recognized; any other OS text gives
			// SDOSEnum.Any.
			switch (platformElement.OS)
			{
				case "iOS":
					return SDOSEnum.iOS;
				case "Android":
					return SDOSEnum.Android;
				default:
					return SDOSEnum.Any;
			}
		}
		#endregion
	}
}
