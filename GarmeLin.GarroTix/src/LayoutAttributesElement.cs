/*
 * Holds one "LayoutAttributes" element: an ordered list of attribute and variable children tied to
 * a named slot of a layout definition, plus a descriptions layout and responsive sizes. LoadFrom
 * and SaveTo move this state to and from a PatternInstanceElement, writing a property only when it
 * was set rather than left at its default. When a web layout is generated,
 * AddControlsToTransformationMap records the table's control name and ApplyTransformation writes
 * that name and the generated rows into each matching XML node. Each child added to the items
 * collection gets this element as parent through the ItemAdded handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Acts at once as a layout content node, an enumerable of its children and an instance
	/// element; enumerating it yields the mixed items in the order they were added.
	/// </summary>
	public class LayoutAttributesElement : Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IDynamicLayoutContentNode, IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement
	{
		/// <summary>
		/// Values for DescriptionsLayout; Default is the one Initialize starts with.
		/// </summary>
		public static class DescriptionsLayoutValue
		{
			public const string Default = "<default>";
			public const string Left = "Left";
			public const string Top = "Top";
		}

		protected string m_ElementName;
		private string m_LayoutSlotName;
		/// <summary>
		/// Each m_Is...Default flag pairs with the field before it: the public setter clears it,
		/// LoadFrom copies it from the stored element, and SaveAttribute skips a value whose flag
		/// is still true.
		/// </summary>
		private bool m_IsLayoutSlotNameDefault;
		private string m_DescriptionsLayout;
		private bool m_IsDescriptionsLayoutDefault;
		private K2BESResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault;
		/// <summary>
		/// One list holds attribute and variable children in a single order; Attributes and
		/// Variables are filtered views of it.
		/// </summary>
		private BaseCollection<IGarroTixInstanceElement> m_Items;
		private LayoutContentElement m_Parent;
		private string m_InternalPath;

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)	
		{
			// Takes the first child of the definition whose InternalName equals LayoutSlotName;
			// the next line assumes such a child exists.
			LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
			// Maps the control name the definition derives from the id "Action" to this element's
			// table name, e.g. parent Code "Form1" and slot "Main" give "Form1_Main".
			controlNameMap[attributesNode.GetControlNameFromId("Action")] = this.GetAttributesTableControlName();	//Add a map between the ControlId in the LDC and the one we are going to use in the Web Layout
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if ((Items != null) && (Items.Count > 0))
			{
				StringBuilder sb = new StringBuilder();
				// The helper writes a single XML element for the whole attributes table into sb;
				// its responsiveSizes attribute and its inner content are used below.
				TabularWebFormHelper.GenerateResponsiveAttributesInFormSection(GetAttributesTableControlName(), ResponsiveSizes, Items, sb, ItemInForm.GetItemInForm, null);
				XmlDocument tempXml = new XmlDocument();
				tempXml.LoadXml(sb.ToString());
				// Only the inner content is kept, because each target node keeps its own element
				// and just receives the rows.
				string responsiveLayoutsXml = tempXml.DocumentElement.InnerXml;

				LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
				// Every node matched by the slot's XPath gets the same control name, sizes and
				// rows.
				foreach (XmlNode attributesNodeXml in xml.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(attributesNodeXml, "controlName", GetAttributesTableControlName());
					// Read from the generated root element, so the helper must have written a
					// responsiveSizes attribute there.
					WebLayoutHelper.SetProperty(attributesNodeXml, "responsiveSizes", tempXml.DocumentElement.Attributes["responsiveSizes"].Value);
					attributesNodeXml.InnerXml = responsiveLayoutsXml;
				}
			}
			else
			{
				// If it is empty we need to put something, otherwise, analytics won't process correctly further layouts
				LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
				// With no items each matched node still gets the control name and a table of one
				// row holding one empty cell.
				foreach (XmlNode attributesNodeXml in xml.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(attributesNodeXml, "controlName", GetAttributesTableControlName());
					StringBuilder sb = new StringBuilder();
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					attributesNodeXml.InnerXml = sb.ToString();
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// N/A in ES because it's in the GAMUIWebLayouts
			throw new NotSupportedException();
		}

		/// <summary>
		/// Built as parent Code, underscore, slot name; the map and the XML both use this method so
		/// the two names agree.
		/// </summary>
		private string GetAttributesTableControlName()
		{
			return Parent.Code + "_" + LayoutSlotName;
		}

		public LayoutAttributesElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets every value and flag and creates a fresh items collection, so calling it again
		/// drops all children; parent and internal path are left as they are.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_LayoutSlotName = "";
			m_IsLayoutSlotNameDefault = true;
			m_DescriptionsLayout = DescriptionsLayoutValue.Default;
			m_IsDescriptionsLayoutDefault = true;
			m_ResponsiveSizes = null;
			m_IsResponsiveSizesDefault = true;
			m_Items = new BaseCollection<IGarroTixInstanceElement>();
			// The handler is attached to each new collection, so children added through Add, Items
			// or the Add... helpers all get their parent set.
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IGarroTixInstanceElement>>(Items_ItemAdded);
		}

		#region "Parent references"

		public GarroTixInstance Instance
		{
			// Needs Parent to be set; the explicit interface version below returns null instead
			// when there is no parent.
			get { return Parent.Instance; }
		}

		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
		{
			get { return this.Parent?.Instance; }
		}

		public TData GetInstance<TData>() where TData : class
		{
			// Cast through object, so it fails at run time if Instance is not a TData.
			return (TData)(object)Instance;
		}

		public LayoutContentElement Parent
		{
			get
			{
				return m_Parent;
			}
			// Only code in the same assembly assigns the parent.
			internal set
			{
				m_Parent = value;
			}
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}

		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}


		#endregion

		#region "Properties"

		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		/// <summary>
		/// Any assignment, even of the current value, marks the slot name as non-default so SaveTo
		/// will write it.
		/// </summary>
		public string LayoutSlotName
		{
			get
			{
				return m_LayoutSlotName;
			}
			set
			{
				m_LayoutSlotName = value;
				m_IsLayoutSlotNameDefault = false;
			}
		}

		public string DescriptionsLayout
		{
			get
			{
				return m_DescriptionsLayout;
			}
			set
			{
				m_DescriptionsLayout = value;
				m_IsDescriptionsLayoutDefault = false;
			}
		}

		public K2BESResponsiveSizes ResponsiveSizes
		{
			get
			{
				return m_ResponsiveSizes;
			}
			set
			{
				m_ResponsiveSizes = value;
				m_IsResponsiveSizesDefault = false;
			}
		}

		#endregion

		#region "Internal Path"

		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			internal set
			{
				m_InternalPath = value;
			}
		}

		#endregion

		#region "Children"

		/// <summary>
		/// Builds a new read-only list on each read, so it is a snapshot and its indexes count
		/// attributes only.
		/// </summary>
		public IBaseCollection<AttributeElement> Attributes
		{
			get
			{
				IBaseCollection<AttributeElement> attributes = new BaseCollection<AttributeElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
					if (item is AttributeElement)
						attributes.Add((AttributeElement)item);
				return attributes.AsReadOnly();
			}

		}

		/// <summary>
		/// Same as Attributes but for variables; indexes count only variables.
		/// </summary>
		public IBaseCollection<VariableInFormSectionElement> Variables
		{
			get
			{
				IBaseCollection<VariableInFormSectionElement> variables = new BaseCollection<VariableInFormSectionElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
					if (item is VariableInFormSectionElement)
						variables.Add((VariableInFormSectionElement)item);
				return variables.AsReadOnly();
			}

		}

		/// <summary>
		/// Returns the live collection; adding through it fires the ItemAdded handler.
		/// </summary>
		public IBaseCollection<IGarroTixInstanceElement> Items
		{
			get { return m_Items; }
		}

		public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		public void Add(IGarroTixInstanceElement item)
		{
			m_Items.Add(item);
		}


		public AttributeElement AddAttribute()
		{
			AttributeElement element = new AttributeElement();
			m_Items.Add(element);
			return element;
		}

		public AttributeElement AddAttribute(Attribute attribute)
		{
			AttributeElement element = new AttributeElement(attribute);
			m_Items.Add(element);
			return element;
		}

		/// <summary>
		/// Searches the attribute snapshot for an element whose Attribute equals the argument.
		/// </summary>
		public AttributeElement FindAttribute(Attribute attribute)
		{
			return Attributes.Find(attributeElement => attributeElement.Attribute == attribute);
		}

		private void Attributes_ItemAdded(object sender, CollectionItemEventArgs<AttributeElement> e)
		{
			e.Data.Parent = this;
		}

		public VariableInFormSectionElement AddVariableInFormSection()
		{
			VariableInFormSectionElement element = new VariableInFormSectionElement();
			m_Items.Add(element);
			return element;
		}


		public VariableInFormSectionElement AddVariableInFormSection(String name)
		{
			VariableInFormSectionElement element = new VariableInFormSectionElement(name);
			m_Items.Add(element);
			return element;
		}


		/// <summary>
		/// Searches the variable snapshot by Name.
		/// </summary>
		public VariableInFormSectionElement FindVariableInFormSection(string name)
		{
			return Variables.Find(variableInFormSectionElement => variableInFormSectionElement.Name == name);
		}

		private void Variables_ItemAdded(object sender, CollectionItemEventArgs<VariableInFormSectionElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Sets the parent of attribute and variable children; any other element type raises a
		/// PatternInstanceException, for instance adding another LayoutAttributesElement.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
		{
			if (e.Data is AttributeElement)
				((AttributeElement)e.Data).Parent = this;
			else if (e.Data is VariableInFormSectionElement)
				((VariableInFormSectionElement)e.Data).Parent = this;
			else
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.",
					e.Data.GetType(), GetType()));
		}

		#endregion

		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			// The element must be of type "LayoutAttributes"; anything else raises a
			// PatternInstanceException before any state changes.
			if (element.Type != "LayoutAttributes")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
					GetType().FullName, "LayoutAttributes"));

			// Clears earlier values and children before loading.
			Initialize();

			m_ElementName = element.Name;
			// Each value is read with its default flag, so a value the user never set stays
			// unsaved on the next SaveTo.
			m_LayoutSlotName = element.Attributes.GetPropertyValue<string>("layoutSlotName");
			m_IsLayoutSlotNameDefault = element.Attributes.IsPropertyDefault("layoutSlotName");
			m_DescriptionsLayout = element.Attributes.GetPropertyValue<string>("descriptionsLayout");
			m_IsDescriptionsLayoutDefault = element.Attributes.IsPropertyDefault("descriptionsLayout");
			m_ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
			m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");

			// Children are rebuilt by Name; names other than "attribute" and "variable" are
			// ignored.
			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "attribute":
						AttributeElement newAttributeElement = new AttributeElement();
						newAttributeElement.LoadFrom(child);
						Add(newAttributeElement);
						break;
					case "variable":
						VariableInFormSectionElement newVariableElement = new VariableInFormSectionElement();
						newVariableElement.LoadFrom(child);
						Add(newVariableElement);
						break;
					default:
						break;
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "LayoutAttributes")
				throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
					GetType().FullName, "LayoutAttributes"));

			// The target is cleared first so children from an earlier save don't remain.
			element.Initialize();
			// This property is set for the span of the write and reset at the end.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "layoutSlotName", m_LayoutSlotName, m_IsLayoutSlotNameDefault);
			SaveAttribute(element, "descriptionsLayout", m_DescriptionsLayout, m_IsDescriptionsLayoutDefault);
			SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);

			// Items are saved in list order under the same names LoadFrom reads, so a save and
			// load keep their order.
			foreach (IGarroTixInstanceElement item in m_Items)
			{
				if (item is AttributeElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement("attribute");
					((AttributeElement)item).SaveTo(child);
				}
				else if (item is VariableInFormSectionElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement("variable");
					((VariableInFormSectionElement)item).SaveTo(child);
				}
			}
			// The internal path is taken from the element just written.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// Skipped when the value is still default or null, so the stored element keeps its own
			// default.
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// Uses the public setters, so all three flags end up false in the copy even if the
		/// original was at default; ElementName, InternalPath and Parent are not copied.
		/// </summary>
		public LayoutAttributesElement Clone()
		{
			LayoutAttributesElement result = new LayoutAttributesElement();
			result.LayoutSlotName = LayoutSlotName;
			result.DescriptionsLayout = DescriptionsLayout;
			result.ResponsiveSizes = ResponsiveSizes;

			foreach (IGarroTixInstanceElement item in this)
			{
				// Each child is cloned and added through Add, so the clone's handler makes the
				// copy its parent.
				result.Add(item.Clone());
			}
			return result;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}


		#region "GetElement"

		// Path: { 'identifier' | 'identifier[<number>]' }
		// Note: can be called only with path[0] != null
		internal object GetElement(List<string> path)
		{
			// An empty path means this element itself is the target.
			if (path.Count == 0)
				return this;

			string identifier;
			int count;
			// For a segment such as "variable[1]" the identifier selects the list and count
			// indexes it; the segment is removed from the caller's list before the child gets the
			// rest.
			GarroTixInstance.ParseChildPath(path[0], out identifier, out count);
			path.RemoveAt(0);

			switch (identifier)
			{
				case "attribute":
					// An index outside the list returns null, while an unknown identifier throws.
					if ((Attributes != null) && (count >= 0) && (count < Attributes.Count))
						return Attributes[count].GetElement(path);
					break;
				case "variable":
					if ((Variables != null) && (count >= 0) && (count < Variables.Count))
						return Variables[count].GetElement(path);
					break;
				default:
					throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", identifier, GetType()));
			}

			return null;
		}
		#endregion

		public override string ToString()
		{
			// Fixed display text, the same for every instance.
			return "Attributes";
		}

	}
}
