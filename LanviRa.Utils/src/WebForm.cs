/*
 * Wraps the layout XML stored in a web form part as a tree of typed tags, and adds helpers to
 * find, build and serialize parts of that tree. FromWebFormPart parses the part's editable content
 * into a WebForm; if the content is missing or not valid XML, it falls back to the default layout
 * that Clear builds. The nested classes wrap specific controls (tables, rows, cells, attributes,
 * variables, grids, images, tabs and others). Each property reads or writes one named property on
 * the underlying tag. On responsive forms, several grid and attribute settings are stored as
 * custom properties rather than plain ones.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Services;
using Artech.Udm.Framework;
using LanviRa;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Xml;

namespace LanviRa.Utils
{
	public class WebForm : HTMLContainerTag
	{
		/// <summary>
		/// One shared instance with no parent, created once for the whole process.
		/// </summary>
		public static readonly ErrorViewer ErrorViewerControl = new ErrorViewer(null);
	
		public const string MainTableName = "MainTable";
		public const string MultiFormRootName = "GxMultiForm";
		private const string AttributeProperty = "attribute";
		/// <summary>
		/// Always set to this by both constructors; GetHTML serializes from it.
		/// </summary>
		private readonly WebForm RootTag;
		/// <summary>
		/// Separate from the base class's IsResponsiveForm, which the XML constructor reads through
		/// base before this field is set.
		/// </summary>
		public bool IsResponsiveForm;
		/// <summary>
		/// On a loaded multi-form this is the first child (the Form tag); on a default-built form
		/// Clear points it at the main ResponsiveTable.
		/// </summary>
		public HTMLContainerTag FormTag { get; private set; }

		/// <summary>
		/// Missing content and content that is not valid XML both give a default form. A
		/// GxException while reading the content is logged and the content treated as "", which
		/// LoadXml rejects with an XmlException, so that path also ends in a default form. Any
		/// other failure is logged and rethrown.
		/// </summary>
		public static WebForm FromWebFormPart(WebFormPart webFormPart)
		{
			WebForm webForm;
			XmlDocument xml = new XmlDocument();

			string editableContent ;
			try
			{
				editableContent = webFormPart.EditableContent;
			}
			catch (GxException gex)
			{
				SELDAZOOutput.InternalError(gex);
				editableContent = "";
			}

			if (editableContent != null)
			{
				try
				{
					xml.LoadXml(editableContent);
					webForm = new WebForm(xml.FirstChild);
					// Prunes empty containers right after loading, so later searches such as
					// GetFirtsTableTag do not walk them.
					webForm.RemoveParentsWithoutChildren();
				}
				catch (XmlException)
				{
					webForm = new WebForm();
				}
				catch (Exception ex)
				{
					SELDAZOOutput.InternalError(ex);
					throw ex;
				}
			}
			else
			{
				webForm = new WebForm();
			}

			return webForm;
		}

		/// <summary>
		/// Treats the node as a multi-form root when its tag is GxMultiForm; otherwise the layout
		/// is used as loaded and the form is marked non-responsive.
		/// </summary>
		public WebForm(XmlNode xmlnode)
			: base(xmlnode, null)
		{
			RootTag = this;

			if (RootTag.TagLoaded == MultiFormRootName && RootTag != null)
			{
				FormTag = (HTMLContainerTag) RootTag.FirstChild;

				// Equivalent to not (tag is "Form" and type is "html"): only an HTML-typed Form
				// child counts as non-responsive, and any other child counts as responsive.
				IsResponsiveForm = !(FormTag.TagLoaded == "Form") || !(FormTag.GetProperty<string>("type") == "html");
			}
			else 
			{
				if (base.IsResponsiveForm)
				{
					// For a non-multi-form root, a Form child that wraps a container is skipped so
					// that FormTag points at the content inside it; otherwise the root itself is
					// used.
					HTMLContainerTag temp = (HTMLContainerTag)RootTag.FirstChild;
					if (temp.IsTag("Form") && temp.FirstChild is HTMLContainerTag)
					{
						this.FormTag = (HTMLContainerTag)temp.FirstChild;
					}
					else
					{
						this.FormTag = this.RootTag;
					}
				}
				else
				{
					this.FormTag = this.RootTag;
				}

				IsResponsiveForm = false;
			}
		}

		/// <summary>
		/// Builds a new multi-form root and fills it with the default layout from Clear.
		/// </summary>
		public WebForm() :
			base(MultiFormRootName, MultiFormRootName, null)
		{
			this.RootTag = this;
			Clear();
		}

		/// <summary>
		/// Rebuilds the tree from scratch: root GxMultiForm with rootId "1", a Form with the same
		/// id "1" and type "layout", then detail, then layout, then an empty ResponsiveTable named
		/// MainTable. The root's rootId and the Form's id must match.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			IsResponsiveForm = true;

			const string id = "1";
			this.SetTag(MultiFormRootName);
			this.AddProperty("rootId", id);
			this.AddProperty("version", "layout:10.3.8");

			HTMLContainerTag Form = this.AddChild(new HTMLContainerTag("Form","Form", this));
			Form.AddProperty("id", id);
			Form.AddProperty("type", "layout");

			HTMLContainerTag Layout =  Form.AddChild(new HTMLContainerTag("detail", "detail", Form));
			Layout = Layout.AddChild(new HTMLContainerTag("layout", "layout", Layout));
			// FormTag ends up on the new table, not on the Form tag as in the XML constructor.
			this.FormTag = Layout.AddChild(new ResponsiveTable(MainTableName, Layout));
		}

		/// <summary>
		/// Breadth-first search from the form root, so the shallowest table wins, and within one
		/// level the first in child order. If the tree has no table, a MainTable is added under the
		/// first "layout" node of FormTag; if there is no such node either, null is returned.
		/// </summary>
		public static ResponsiveTable GetFirtsTableTag(WebForm WebForm)
		{
			Queue<HTMLContainerTag> queue = new Queue<HTMLContainerTag>();
			ResponsiveTable table = null;

			queue.Enqueue(WebForm);
			do
			{
				HTMLContainerTag leftChild = queue.Dequeue();
				
				foreach (HTMLTag child in leftChild.ChildTags)
				{
					if (child is ResponsiveTable || child is Table)
					{
						table = (ResponsiveTable)child;
						// Only leaves the foreach; the do-while then ends because table is set.
						break;
					}
					else if (child is HTMLContainerTag)
					{
						queue.Enqueue((HTMLContainerTag)child);
					}
				}

			} while (table == null && queue.Count != 0);

			if (table == null)
			{
				HTMLContainerTag layout = (HTMLContainerTag)WebForm.FormTag.GetFirstNodeTag("layout");

				if (layout != null)
				{
					table = layout.AddChild(new ResponsiveTable(MainTableName, layout));
				}
			}


			return table;
		}

		/// <summary>
		/// Serializes the whole tree from the root into a single string.
		/// </summary>
		public string GetHTML()
		{
			StringBuilder xml = new StringBuilder();

			RootTag.GetHTML(ref xml);

			return xml.ToString();
		}

		/// <summary>
		/// An id that starts with '&amp;' names a variable, and any field specifier marks a field
		/// of a structured variable; only ids with neither count as attributes. Example:
		/// ("&amp;Total", null) gives false, and ("CustomerId", null) gives true.
		/// </summary>
		public static bool IsAttribute(string sId, string FieldSpecifier)
		{
			if (sId[0] == '&' || FieldSpecifier != null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The id comes from "AttID", falling back to "attribute". It is HTML-decoded first, so an
		/// escaped "&amp;amp;Total" becomes "&amp;Total" and is recognised as a variable. A node
		/// with neither property is not an attribute.
		/// </summary>
		public static bool IsAttribute(XmlNode xmlnode)
		{
			XmlNode idNode = xmlnode.Attributes.GetNamedItem("AttID");
			if (idNode == null)
			{
				idNode = xmlnode.Attributes.GetNamedItem(AttributeProperty);
			}

			if (idNode != null)
			{
				string fieldSpecifier = null;
				XmlNode specifierNode = xmlnode.Attributes.GetNamedItem("FieldSpecifier");
				if (specifierNode != null)
				{
					fieldSpecifier = specifierNode.Value;
				}

				return IsAttribute(HttpUtility.HtmlDecode(idNode.Value), fieldSpecifier);
			}

			return false;
		}

		/// <summary>
		/// Keeps the source node so its inner XML can be written back unchanged inside the
		/// generated element.
		/// </summary>
		public class UserControl : HTMLTag
		{
			readonly ControlDefinition UserControlDefinition;
			readonly XmlNode XmlNode;
			public UserControl(ControlDefinition userControlDefinition, XmlNode xmlnode, HTMLContainerTag Parent) : base(xmlnode, Parent)
			{
				this.UserControlDefinition = userControlDefinition;
				this.XmlNode = xmlnode;
			}

        public string AbstractTag
        {
            get
            {
                // Builds a ucw element tagged with the control's type id. Its properties come from
                // tag properties on HTML forms and from custom properties otherwise. The element
                // is self-closing when the source node has only whitespace inside; otherwise it
                // wraps the original inner XML.
                string ret = string.Format("<{0} gxControlType=\"{1}\"", "ucw", this.UserControlDefinition.ControlInfoId);
                if (this.IsHTMLForm) ret += GetCustomPropertiesAttribute(tagProperties);
				else ret += GetCustomPropertiesAttribute(customProperties);
                
                if (string.IsNullOrWhiteSpace(this.XmlNode.InnerXml))
                {
                    ret += " />";
                }
                else
                {
                    ret += " >";
                    ret += this.XmlNode.InnerXml;
                    ret += "</ucw>";
                }
                return ret;
            }
        }
   		} 
		
		public class Group : HTMLContainerTag
		{
			public const string Tag = "group";

			private readonly CommonProperties.Caption m_captionProperty;
			internal CommonProperties.Property m_responsiveSizes;

			public Group(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
				m_captionProperty = new CommonProperties.Caption(this);
			}
			/// <summary>
			/// Hides a wrapper layout: when the group holds exactly one Table and that table holds
			/// exactly one Row, the row's cells are returned as the group's children. Any other
			/// shape returns the direct children.
			/// </summary>
			public override IEnumerable<HTMLTag> ChildTags
			{
				get
				{
					if (base.ChildTags.Count() == 1)
					{
						Table child = base.ChildTags.First() as Table;

						if (child != null)
						{
							if (child.ChildTags.Count() == 1)
							{
								Table.Row row = child.ChildTags.First() as Table.Row;

								if (row != null)
								{
									return row.ChildTags;
								}
							}
						}
					}

					return base.ChildTags;
				}
			}
			public string Caption 
			{ 
				get { return m_captionProperty.Value; }
				set { m_captionProperty.Value = value; }
			}

			/// <summary>
			/// Binds to the first child table's "responsiveSizes" property on first use and keeps
			/// that binding. Each read converts the current value into a new ResponsiveSizes; with
			/// no table, an empty string is converted.
			/// </summary>
			public ResponsiveSizes ResponsiveSizes
			{
				get 
				{ 
					if (m_responsiveSizes == null)
					{
						var table = base.ChildTags.FirstOrDefault() as Table;
						if (table != null) m_responsiveSizes = new CommonProperties.Property(table, new[] { "responsiveSizes" });
					}

					return new ResponsiveSizesConverter().ConvertFrom(m_responsiveSizes == null ? string.Empty : m_responsiveSizes.Value) as ResponsiveSizes;
				}
			}
		}
		
		/// <summary>
		/// Uses "table" as both the layout name and the HTML name; rows and cells added through
		/// AddRow and AddColumn map to "row"/"tr" and "cell"/"td".
		/// </summary>
		public class Table  : HTMLContainerTag
		{
			public const string Tag = "table";

			public Table(HTMLContainerTag Parent)
				: base(Tag, Tag, Parent)
			{
			}


			public Table(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
			}

			public Table(string controlName, HTMLContainerTag Parent)
				: base(Tag, Tag, Parent)
			{
				this.ControlName = controlName;
			}

			public Table.Row AddRow()
			{
				return AddChild(new Table.Row(this));
			}

			public class Body : HTMLContainerTag
			{
				public const string Tag = "tbody";

				internal Body(HTMLContainerTag Parent)
					: base(Tag, Tag, Parent)
				{
					this.initialize();
				}


				internal Body(XmlNode xmlnode, HTMLContainerTag Parent)
					: base(xmlnode, Parent)
				{
					this.initialize();
				}

				private void initialize()
				{
				}
			}

			public class Row : HTMLContainerTag
			{
				internal Row(HTMLContainerTag Parent)
					: base("row", "tr", Parent)
				{
		
				}

				internal Row(XmlNode xmlnode, HTMLContainerTag Parent)
					: base(xmlnode, Parent)
				{
				}


				public Table.Row.Column AddColumn()
				{
					return AddChild(new Table.Row.Column(this));
				}

				public class Column : HTMLContainerTag
				{
					public Column(HTMLContainerTag Parent)
						: base("cell", "td", Parent)
					{
					}


					public Column(XmlNode xmlnode, HTMLContainerTag Parent)
						: base(xmlnode, Parent)
					{
					}

					/// <summary>
					/// Write-only setters store the value's text form: colSpan 2 is stored as "2",
					/// and hAlign HAlign.Center as "Center", the enum name rather than its number.
					/// </summary>
					public int colSpan
					{
						set
						{
							this.AddProperty("colSpan", value.ToString());
						}
					}


					public int rowSpan
					{
						set
						{
							this.AddProperty("rowSpan", value.ToString());
						}
					}


					public HAlign hAlign
					{
						set
						{
							this.AddProperty("hAlign", value.ToString());
						}
					}

					public VAlign vAlign
					{
						set
						{
							this.AddProperty("vAlign", value.ToString());
						}
					}

					/// <summary>
					/// Cell-level name kept under "cellControlName", separate from the name of any
					/// control inside the cell.
					/// </summary>
					public override string ControlName
					{
						get
						{
							return this.GetProperty<string>("cellControlName");
						}
						set
						{
							this.AddProperty("cellControlName", value);
						}
					}

					/// <summary>
					/// Cell style kept under "cellClass", separate from the style of the cell's
					/// content.
					/// </summary>
					public override string themeClass
					{
						get
						{
							return GetProperty<string>("cellClass");
						}
						set
						{
							this.AddProperty("cellClass", value);
						}
					}
				}
			}
		}

		/// <summary>
		/// Marks the table as responsive through its "tableType" property, including tables loaded
		/// from XML.
		/// </summary>
		public class ResponsiveTable : Table
		{
			public ResponsiveTable(string controlName, HTMLContainerTag Parent)
				: base (controlName, Parent)
			{
				Initialize();
			}

			public ResponsiveTable(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
				Initialize();
			}

			private void Initialize()
			{
				AddProperty("tableType", "Responsive");
			}
		}
		
		/// <summary>
		/// Caption and Event go through shared property wrappers bound to this tag rather than to
		/// fixed keys here.
		/// </summary>
		public class Text : HTMLTag
		{
			private CommonProperties.Caption CaptionProperty;
			private CommonProperties.Event EventProperty;

			public Text(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
				this.Initialize();
			}

			private void Initialize()
			{
				this.EventProperty = new CommonProperties.Event(this);
				this.CaptionProperty = new CommonProperties.Caption(this);
			}

			public string Caption
			{
				get
				{
					return CaptionProperty.Value;
				}
				set
				{
					CaptionProperty.Value = value;
				}
			}

			public string Event
			{
				get
				{
					return this.EventProperty.Value;
				}
				set
				{
					this.EventProperty.Value = value;
				}
			}
		}

		/// <summary>
		/// Built from a name, it becomes a "data" layout tag rendered as "gxattribute", with the
		/// name stored under "attribute".
		/// </summary>
		public class Attribute : HTMLTag
		{
			public Attribute(string name, HTMLContainerTag Parent) 
				: base("data", "gxattribute", Parent)
			{
				this.AddProperty(AttributeProperty, name);
			}

			public Attribute(string LayoutTagName, string HTMLTagName, HTMLContainerTag Parent)
				: base(LayoutTagName, HTMLTagName, Parent)
			{
			}

			public Attribute(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
			}


			/// <summary>
			/// An attribute's control name is its field name, so it follows the AttID/"attribute"
			/// lookup in FieldName.
			/// </summary>
			public override string ControlName
			{
				get
				{
					return this.FieldName;
				}
			}

			/// <summary>
			/// Despite its name, this writes "labelPosition" using the labelPosition enum names.
			/// </summary>
			public virtual labelPosition hAlign
			{
				set
				{
					this.AddProperty("labelPosition", value.ToString());
				}
			}

			public virtual string Label
			{
				get
				{
					return this.GetProperty<string>("labelCaption");
				}
				set
				{
					this.AddProperty("labelCaption", value);
				}
			}

			/// <summary>
			/// Attributes ignore ReadOnly: the getter always returns null and the setter discards
			/// the value; Variable and Grid.Column override both.
			/// </summary>
			public virtual bool? ReadOnly
			{
				get
				{					
					return null;
				}
				set
				{
				}
			}

			public enum labelPosition
			{
				None = 1,
				Left = 2				
			}

			public virtual ATT.Format_Enum? TextFormat
			{
				get	{ return this.GetEnumProperty<ATT.Format_Enum>("GxFormat");	}
				set { AddEnumProperty("GxFormat", value); }
			}

			#region WebControl 
			public virtual string ControlTitle
			{
				get { return GetProperty<string>("ControlTitle"); }
				set { AddProperty("ControlTitle", value); }
			}

			public virtual string ControlValues
			{
				get { return GetProperty<string>("ControlValues"); }
				set { AddProperty("ControlValues", value); }
			}

			public virtual string ItemValue
			{
				get { return GetProperty<string>("ControlItemValues"); }
				set { AddProperty("ControlItemValues", value); }
			}

			public virtual string ItemDescription
			{
				get { return GetProperty<string>("ControlItemDescription"); }
				set { AddProperty("ControlItemDescription", value); }
			}

			public virtual string ItemCondition
			{
				get { return GetProperty<string>("ControlWhere"); }
				set { AddProperty("ControlWhere", value); }
			}

			public virtual bool? SortDescription
			{
				get { return GetBooleanProperty("ControlSortDescription"); }
				set { AddBooleanProperty("ControlSortDescription", value); }
			}

		   
			#endregion

			#region ComboBox

			public virtual ATT.InputType_Enum? InputType
			{
				get { return this.GetEnumProperty<ATT.InputType_Enum>("InputType"); }
				set { AddEnumProperty("InputType", value); }
			}

			public virtual ATT.Suggest_Enum? SuggestType
			{
				get { return this.GetEnumProperty<ATT.Suggest_Enum>("EditAutocomplete"); }
				set { AddEnumProperty("EditAutocomplete", value); }
			}

			public virtual int? SuggestMaxItems
			{
				get { return GetIntProperty("MaxItems"); }
				set { AddIntProperty("MaxItems", value); }
			}

			public virtual bool? CaseSensitive
			{
				get { return GetBooleanProperty("CaseSensitive"); }
				set { AddBooleanProperty("CaseSensitive", value); }
			}
			#endregion

			#region Radio
			public virtual ATT.RadioDirection_Enum? RadioDirection
			{
				get { return this.GetEnumProperty<ATT.RadioDirection_Enum>("ControlDirection"); }
				set { AddEnumProperty("ControlDirection", value); }
			}

			#endregion

			#region Filter
			public virtual ATT.FilterOperator_Enum? FilterOperator
			{
				get { return this.GetEnumProperty<ATT.FilterOperator_Enum>("FilterOperator"); }
				set { AddEnumProperty("FilterOperator", value); }
			}						

			#endregion

			public virtual string InstantiatedAttributes
			{
				get { return this.GetProperty<string>("ControlRestrictedBy"); }
				set { this.AddProperty("ControlRestrictedBy", value); }
			}

			public virtual string InviteMessage
			{
				get { return this.GetProperty<string>("invitemsg"); }
				set { this.AddProperty("invitemsg", value); }
			}

			public virtual string CheckedValue
			{
				get { return this.GetProperty<string>("ControlCheckValue"); }
				set { this.AddProperty("ControlCheckValue", value); }
			}

			public virtual string UnCheckedValue
			{
				get { return this.GetProperty<string>("ControlUnCheckValue"); }
				set { this.AddProperty("ControlUnCheckValue", value); }
			}

			/// <summary>
			/// On responsive forms the flag is kept as a custom property, and otherwise as a plain
			/// property; get and set use the same store.
			/// </summary>
			public virtual bool? EmptyItem
			{
				get { return this.IsResponsiveForm ? GetBooleanCustomProperty("AddEmptyItem") : GetBooleanProperty("AddEmptyItem"); }
				set
				{
					if (this.IsResponsiveForm) AddBooleanCustomProperty("AddEmptyItem", value);
					else AddBooleanProperty("AddEmptyItem", value);
				}
			}

			public virtual string EmptyItemText
			{
				get { return this.GetProperty<string>("EmptyItemText"); }
				set { this.AddProperty("EmptyItemText", value); }
			}
			public virtual bool? AutoResize
			{
				get { return GetBooleanProperty("AutoResize"); }
				set { AddBooleanProperty("AutoResize", value); }
			}

			public virtual string Width
			{
				get { return this.GetProperty<string>("GxWidth"); }
				set { this.AddProperty("GxWidth", value); }
			}

			public virtual string Height
			{
				get { return this.GetProperty<string>("GxHeight"); }
				set { this.AddProperty("GxHeight", value); }
			}

			public virtual ATT.DataSourceFrom_Enum? DataSourceFrom
			{
				get { return GetEnumProperty<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
				set { AddEnumProperty("DataSourceFrom", value); }
			}

			public virtual string DataProvider
			{
				get { return GetProperty<string>("DataProvider"); }
				set { AddProperty("DataProvider", value); }
			}
			public virtual string DataProviderParameters
			{
				get { return GetProperty<string>("DataProviderParameters"); }
				set { AddProperty("DataProviderParameters", value); }
			}
			/// <summary>
			/// Reads "AttID" first, then "attribute"; the setter writes only AttID, so a set value
			/// then takes precedence over the name given at construction.
			/// </summary>
			public virtual string FieldName
			{
				get 
				{
					string ret = this.GetProperty<string>("AttID");
					if (ret == null) ret = GetProperty<string>(AttributeProperty);
					return ret; 
				}
				set { AddProperty("AttID", value); }
			}

			
		}

		/// <summary>
		/// Shares the attribute layout; the name passed in carries the leading '&amp;' that
		/// IsAttribute uses to tell variables apart.
		/// </summary>
		public class Variable : Attribute
		{
			private string m_ControlName;

			internal Variable(string LayoutTagName, string HTMLTagName, HTMLContainerTag Parent)
				: base(LayoutTagName, HTMLTagName, Parent)
			{
			}

			/// <summary>
			/// Builds a variable named after the attribute, e.g. attribute Price gives
			/// "&amp;Price".
			/// </summary>
			public Variable(Artech.Genexus.Common.Objects.Attribute att, HTMLContainerTag Parent)
				: this("&" + att.Name, Parent)
			{
			}

			public Variable(string varname, HTMLContainerTag Parent)
				: base(varname, Parent)
			{
			}

			public Variable(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
			}

			public override bool? ReadOnly
			{
				get
				{
					// A missing ReadOnly flag reads as false, so this getter never returns null.
					return this.GetBooleanProperty("ReadOnly").GetValueOrDefault();
				}
				set
				{
					this.AddBooleanProperty("ReadOnly", value);
				}
			}

			public virtual string FieldSpecifier
			{
				get
				{
					return GetProperty<string>("FieldSpecifier");
				}
				set
				{
					this.AddCustomProperty("FieldSpecifier", value);
				}
			}
			
			/// <summary>
			/// Computed on first read and cached. Priority: the base control name, then a name
			/// derived from the field specifier, then FieldName, then the raw "attribute" property.
			/// Later property changes do not update a cached name; a null result is not cached and
			/// is recomputed on the next read.
			/// </summary>
			public override string ControlName
			{
				get
				{
					if (this.m_ControlName == null)
					{
						if (this.BaseControlName != null)
						{
							this.m_ControlName = this.BaseControlName;
						}
						else if(this.FieldSpecifier != null)
						{
							this.m_ControlName = OBJ_CTRL_NAME_DefaultResolver.GetControlNameFromField(this.FieldSpecifier);
						}
						else if (this.FieldName != null)
						{
							this.m_ControlName = this.FieldName;
						}
						else
						{
							string name = this.GetProperty<string>(AttributeProperty);
							if (name != null) 
							{ 
								this.m_ControlName = name;
							}
						}
					}

					return this.m_ControlName;
				}
			}

			public string ControlNameNoAmperSign
			{
				get
				{
					string name = this.ControlName;
					// Strips one leading '&': "&Name" gives "Name", while "Name" is returned
					// unchanged.
					if (name[0] == '&')
					{
						return name.Substring(1);
					}
					
					return name;					
				}
			}

			public virtual string FieldNameNoAmperSign
			{
				// Drops the first character unconditionally, so "&Code" gives "Code"; it does not
				// check that the character is '&'.
				get { return this.FieldName.Substring(1); }
			}
		}
		
		public class Button : HTMLTag
		{
			private CommonProperties.Caption CaptionProperty;
			private CommonProperties.Event EventProperty;

			public Button(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
				this.Initialize();
			}

			private void Initialize()
			{
				this.EventProperty = new CommonProperties.Event(this);
				this.CaptionProperty = new CommonProperties.Caption(this);
			}

			public string Caption
			{
				get
				{
					return CaptionProperty.Value;
				}
				set
				{
					CaptionProperty.Value = value;
				}
			}

			public string Event
			{
				get
				{
					return this.EventProperty.Value;
				}
				set
				{
					this.EventProperty.Value = value;
				}
			}		
		}

		public class Image : HTMLTag
		{
			public const string Tag = "img";
			private CommonProperties.Event EventProperty;

			public Image(XmlNode xmlnode, HTMLContainerTag Parent) 
				: base(xmlnode, Parent)
			{
				this.Initialize();
			}

			private void Initialize()
			{
				// Binds the event wrapper to the "eventGX" key instead of its default key.
				this.EventProperty = new CommonProperties.Event(this, "eventGX");
			}
			public string ImageReference
			{
				get
				{
					return GetProperty<string>("imagereference");
				}
				set
				{
					this.AddProperty("imagereference", value);
				}
			}
			public string ImageSource
			{
				get
				{
					return GetProperty<string>("srcGX");
				}
				set
				{
					this.AddProperty("srcGX", value);
				}
			}

			public virtual string AlternateText
			{
				get
				{
					return GetProperty<string>("alt");
				}
				set
				{
					this.AddProperty("alt", value);
				}
			}

			public string Event
			{
				get
				{
					return this.EventProperty.Value;
				}
				set
				{
					this.EventProperty.Value = value;
				}
			} 
		}

		public class ErrorViewer : HTMLTag
		{
			public ErrorViewer(HTMLContainerTag Parent)
				: base("errorviewer", "gxerrorviewer", Parent)
			{
			}

			public ErrorViewer(XmlNode xmlnode, HTMLContainerTag Parent)
				: base (xmlnode , Parent)
			{				
			}
		}

		public class ContentHolder : HTMLTag
		{
			public const string Tag = "contentholder";

			public ContentHolder(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
			}
		}

		public class WebComponent : HTMLTag
		{
			public WebComponent(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
			}
		}

		public class EmbeddedPage : HTMLTag
		{
			public EmbeddedPage(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
			}

			public string Width { get { return this.GetProperty<string>("GxWidth"); } }
			public string Height { get { return this.GetProperty<string>("GxHeight"); } }
			/// <summary>
			/// A missing align value falls back to DEFAULT, and a missing scrolling value to the
			/// enum's zero value.
			/// </summary>
			public HTMLEMBPAGE.Align_Enum Align { get { return GetEnumProperty<HTMLEMBPAGE.Align_Enum>("align") ?? HTMLEMBPAGE.Align_Enum.DEFAULT; } }
			public HTMLEMBPAGE.ScrollBars_Enum ScrollBars { get { return GetEnumProperty<HTMLEMBPAGE.ScrollBars_Enum>("PROP_EMBPAGE_scrolling").GetValueOrDefault(); } }


		}
		

		/// <summary>
		/// Shared base for grids. Row limit, order and conditions are stored as custom properties
		/// on responsive forms and as plain properties otherwise, with get and set always using the
		/// same store.
		/// </summary>
		public abstract class GridCommon : HTMLContainerTag
		{
			public GridCommon(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
			}

			public int? MaxRows
			{
				get { return this.IsResponsiveForm ? GetCustomProperty<int>("MaxRows") : this.GetIntProperty("MaxRows"); }
				set
				{
					if (this.IsResponsiveForm) AddCustomProperty("MaxRows", value);
					else AddIntProperty("MaxRows", value);
				}
			}			

			public virtual string Order
			{
				get { return this.IsResponsiveForm ? GetCustomProperty<string>("ControlOrder") : GetProperty<string>("ControlOrder"); }
				set
				{
					if (this.IsResponsiveForm) AddCustomProperty("ControlOrder", value);
					else AddProperty("ControlOrder", value);
				}
			}

			public virtual string Collection
			{
				get
				{
					// Responsive forms read the custom "SdtColMember" and fall back to the plain
					// "collection" property; other forms read the plain "SdtColMember".
					return this.IsResponsiveForm ? GetCustomProperty<string>("SdtColMember") ?? GetProperty<string>("collection") : GetProperty<string>("SdtColMember");
				}
			}

			public virtual string Conditions
			{
				get { return this.IsResponsiveForm ? GetCustomProperty<string>("ControlWhere") : GetProperty<string>("ControlWhere"); }
				set
				{
					if (this.IsResponsiveForm) AddCustomProperty("ControlWhere", value);
					else AddProperty("ControlWhere", value);
				}
			}
		}

		public class Grid : GridCommon
		{
			public Grid(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
			}

			/// <summary>
			/// Adds a column as an "item" tag rendered as "gxcolumn", with the given name stored
			/// under "attribute"; a leading '&amp;' makes it a variable column.
			/// </summary>
			public Grid.Column AddColumn(string attOrVarName)
			{
				return this.AddChild(new Grid.Column(attOrVarName, this));
			}
			

			public class Column : Variable
			{
				private string m_Title;
				public Column(string name, HTMLContainerTag Parent) : base("item", "gxcolumn", Parent)
				{
					AddProperty(AttributeProperty, name);
				}

				public Column(XmlNode xmlnode, HTMLContainerTag Parent) : base (xmlnode, Parent)
				{
				}

				public bool IsAttributeColumn { get { return WebForm.IsAttribute(FieldName, FieldSpecifier); } }
				public bool IsVariableColumn { get { return !IsAttributeColumn; } }
				/// <summary>
				/// Both views return this same column object, typed as an attribute or as a
				/// variable.
				/// </summary>
				public WebForm.Attribute Attribute { get { return this; } }
				public WebForm.Variable Variable { get { return this; } }

				/// <summary>
				/// Cached on first read: the stored "ColTitleExpression", or else a default built
				/// from the control name, e.g. "&amp;Name" gives "=&amp;Name.ColumnTitle". The
				/// setter updates both the cache and the stored property.
				/// </summary>
				public virtual string Title
				{
					get
					{
						if (m_Title == null)
						{
							m_Title = GetProperty<string>("ColTitleExpression");
							if (m_Title == null)
							{
								m_Title = "="+this.ControlName + ".ColumnTitle";
							}
						}
						return m_Title;
					}
					set {m_Title = value;AddProperty("ColTitleExpression", value); }
				}

				public virtual bool? Visible
				{
					get { return GetBooleanCustomProperty("ColVisible"); }
					set { AddBooleanCustomProperty("ColVisible", value); }
				}

				public override string Width
				{
					get { return this.GetCustomProperty<string>("ColWidth"); }
					set { this.AddCustomProperty("ColWidth", value); }
				}

				public override bool? ReadOnly
				{
					get
					{
						bool? readOnlyFlag = this.GetBooleanCustomProperty("ColReadOnly");

						// An explicit ColReadOnly wins. Without one, attribute columns default to
						// read-only and variable columns to editable.
						return readOnlyFlag != null ? readOnlyFlag.GetValueOrDefault() : this.IsAttributeColumn;
					}
					set
					{
						AddBooleanCustomProperty("ColReadOnly", value);
					}
				}

				/// <summary>
				/// Grid columns keep their field under "ColAttId" instead of AttID, with the same
				/// fallback to "attribute"; this also drives IsAttributeColumn and the inherited
				/// ControlName.
				/// </summary>
				public override string FieldName
				{
					get 
					{
						string ret = this.GetProperty<string>("ColAttId");
						if (ret == null) ret = GetProperty<string>(AttributeProperty);
						return ret; 
					}
					set { AddProperty("ColAttId", value); }
				}

			}
		}

		public class FreeStyleGrid : GridCommon 
		{
			public const string Tag = "gxfreestyle";

			public FreeStyleGrid(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
			}
		}
  
		public class QueryViewer : HTMLTag
		{         
			public QueryViewer(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
			}

			/// <summary>
			/// Parses the custom "Object" property into a key within the given model; returns null
			/// when parsing fails.
			/// </summary>
			public KBObjectNameKey Object(KBModel model)
			{
				KBObjectNameKey ret;
				if (KBObjectNameKey.TryParse(GetCustomProperty<string>("Object"), model, out ret)) return ret;
				return null;
			}
		}

		public class Tabs : HTMLContainerTag
		{
			public Tabs(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
			}
		}

		public class Tab : HTMLContainerTag
		{
			private readonly CommonProperties.Caption CaptionProperty;

			public Tab(XmlNode xmlnode, HTMLContainerTag Parent)
				: base(xmlnode, Parent)
			{
				// Sets the base class's ControlNameId to "itemControlName" before the caption
				// wrapper is created.
				this.ControlNameId = "itemControlName";
				this.CaptionProperty = new CommonProperties.Caption(this);
			}

			public string Caption
			{
				get
				{
					return CaptionProperty.Value;
				}
				set
				{
					CaptionProperty.Value = value;
				}
			}
		}

		/// <summary>
		/// Stored by the cell setters as names ("Left", "Center", "Right"), not as the numbers
		/// shown here.
		/// </summary>
		public enum HAlign
		{
			Left = 1,
			Center = 2,
			Right = 3
		}

		public enum VAlign
		{
			Top = 1,
			Middle = 2,
			Bottom = 3
		}
	}
}
