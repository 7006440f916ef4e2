// A class of the prompt settings' layout rules (SettingsLayoutRuleElement's
// transformations), like its sibling in 009 (GarmeLin.GarroTix.SettingsTransformationsElement).
using Artech.Packages.Patterns.Objects;
using Artech.Common.Diagnostics;
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Common.Collections;
using System.Collections;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common;

namespace GarmeLin.RaltaVio
{
	/// <summary>
	/// Holds the code, web-form and variables transformations as a single ordered list. Their order
	/// across kinds is kept, and it is the order used for saving.
	/// </summary>
	public class SettingsTransformationsElement : IEnumerable<IRaltaVioSettingsElement>, IRaltaVioSettingsElement, ISettingsTransformationsElement
	{
		#region Members
		protected string m_ElementName;

		private BaseCollection<IRaltaVioSettingsElement> m_Items;

		private SettingsLayoutRuleElement m_Parent;

		private string m_InternalPath;
		#endregion

		#region Constructors
		public SettingsTransformationsElement()
		{
			Initialize();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Creates a new item list and hooks ItemAdded on it. Every item added later, through Add
		/// or a factory method, gets this element as its parent.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			// Replacing the list drops every earlier item. This is why loading starts from an
			// empty set.
			m_Items = new BaseCollection<IRaltaVioSettingsElement>();
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IRaltaVioSettingsElement>>(Items_ItemAdded);
		}

		public RaltaVioSettings Settings
		{
			get
			{
				return Parent.Settings;
			}
		}

		public SettingsLayoutRuleElement Parent
		{
			get
			{
				return m_Parent;
			}
			// We want to be able to set the parent only internally
			internal set
			{
				m_Parent = value;
			}
		}

		IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		/// <summary>
		/// Builds a new read-only list of only the code transformations, in their order within
		/// Items. Each read copies the list, so take it once in loops.
		/// </summary>
		public IBaseCollection<SettingsCodeTransformationElement> CodeTransformations
		{
			get
			{
				IBaseCollection<SettingsCodeTransformationElement> filtered = new BaseCollection<SettingsCodeTransformationElement>();
				foreach (IRaltaVioSettingsElement item in m_Items)
				{
					if (item is SettingsCodeTransformationElement)
						filtered.Add((SettingsCodeTransformationElement)item);
				}
				return filtered.AsReadOnly();
			}
		}

		/// <summary>
		/// Same filtering as CodeTransformations, for web-form transformations only.
		/// </summary>
		public IBaseCollection<SettingsWebFormTransformationElement> WebFormTransformations
		{
			get
			{
				IBaseCollection<SettingsWebFormTransformationElement> filtered = new BaseCollection<SettingsWebFormTransformationElement>();
				foreach (IRaltaVioSettingsElement item in m_Items)
				{
					if (item is SettingsWebFormTransformationElement)
						filtered.Add((SettingsWebFormTransformationElement)item);
				}
				return filtered.AsReadOnly();
			}
		}

		/// <summary>
		/// Same filtering as CodeTransformations, for variables transformations only.
		/// </summary>
		public IBaseCollection<SettingsVariablesTransformationElement> VariablesTransformations
		{
			get
			{
				IBaseCollection<SettingsVariablesTransformationElement> filtered = new BaseCollection<SettingsVariablesTransformationElement>();
				foreach (IRaltaVioSettingsElement item in m_Items)
				{
					if (item is SettingsVariablesTransformationElement)
						filtered.Add((SettingsVariablesTransformationElement)item);
				}
				return filtered.AsReadOnly();
			}
		}

		/// <summary>
		/// The live list. Adding here also sets the item's parent through the ItemAdded hook.
		/// </summary>
		public IBaseCollection<IRaltaVioSettingsElement> Items
		{
			get
			{
				return m_Items;
			}
		}

		// Support of IEnumerable<IRaltaVioSettingsElement>.
		public IEnumerator<IRaltaVioSettingsElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		// Interface's GetEnumerator method should be explicity implemented
		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		public void Add(IRaltaVioSettingsElement item)
		{
			m_Items.Add(item);
		}

		/// <summary>
		/// Creates an empty code transformation, appends it and returns it so the caller can fill
		/// it in. Its parent is already set by the ItemAdded hook.
		/// </summary>
		public SettingsCodeTransformationElement AddCodeTransformation()
		{
			SettingsCodeTransformationElement item = new SettingsCodeTransformationElement();
			m_Items.Add(item);
			return item;
		}

		/// <summary>
		/// These typed handlers are not attached to any list here. Parent setting for added items
		/// goes through Items_ItemAdded.
		/// </summary>
		private void CodeTransformations_ItemAdded(object sender, CollectionItemEventArgs<SettingsCodeTransformationElement> e)
		{
			e.Data.Parent = this;
		}

		public SettingsWebFormTransformationElement AddWebFormTransformation()
		{
			SettingsWebFormTransformationElement item = new SettingsWebFormTransformationElement();
			m_Items.Add(item);
			return item;
		}

		private void WebFormTransformations_ItemAdded(object sender, CollectionItemEventArgs<SettingsWebFormTransformationElement> e)
		{
			e.Data.Parent = this;
		}

		public SettingsVariablesTransformationElement AddVariablesTransformation()
		{
			SettingsVariablesTransformationElement item = new SettingsVariablesTransformationElement();
			m_Items.Add(item);
			return item;
		}

		private void VariablesTransformations_ItemAdded(object sender, CollectionItemEventArgs<SettingsVariablesTransformationElement> e)
		{
			e.Data.Parent = this;
		}

		// Support for parent setting for members of the Items collection.
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IRaltaVioSettingsElement> e)
		{
			if (e.Data is SettingsCodeTransformationElement)
				((SettingsCodeTransformationElement)e.Data).Parent = this;
			else
				if (e.Data is SettingsWebFormTransformationElement)
				((SettingsWebFormTransformationElement)e.Data).Parent = this;
			else
				if (e.Data is SettingsVariablesTransformationElement)
				((SettingsVariablesTransformationElement)e.Data).Parent = this;
			else
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
		}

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

		#region Serialization
		/// <summary>
		/// Rebuilds the collection from a Transformations element. Children are appended in
		/// document order, and several children of the same kind are all kept.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Transformations")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Transformations"));

			// Clears the old items before reading, so loading twice does not duplicate them.
			Initialize();
			m_ElementName = element.Name;

			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "CodeTransformation":
						SettingsCodeTransformationElement childSettingsCodeTransformationElement = new SettingsCodeTransformationElement();
						childSettingsCodeTransformationElement.LoadFrom(child);
						// Add goes through the collection, so the ItemAdded hook sets the parent
						// here too.
						this.Add(childSettingsCodeTransformationElement);
						break;
					case "WebFormTransformation":
						SettingsWebFormTransformationElement childSettingsWebFormTransformationElement = new SettingsWebFormTransformationElement();
						childSettingsWebFormTransformationElement.LoadFrom(child);
						this.Add(childSettingsWebFormTransformationElement);
						break;
					case "VariablesTransformation":
						SettingsVariablesTransformationElement childSettingsVariablesTransformationElement = new SettingsVariablesTransformationElement();
						childSettingsVariablesTransformationElement.LoadFrom(child);
						this.Add(childSettingsVariablesTransformationElement);
						break;
					// Unknown child names are skipped so that extra data does not stop loading.
					default:
						// Just ignore this child
						break;
				}
			}
		}

		/// <summary>
		/// Writes each item as a child element named after its kind, keeping the order of Items. A
		/// load reads them back in the same order.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Transformations")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Transformations"));

			// Clears the target so that items removed since the last save do not linger.
			element.Initialize();

			// Serialize all child items.
			foreach (IRaltaVioSettingsElement item in m_Items)
			{
				if (item is SettingsCodeTransformationElement)
				{
					PatternInstanceElement childCodeTransformation = element.Children.AddNewElement("CodeTransformation");
					((SettingsCodeTransformationElement)item).SaveTo(childCodeTransformation);
				}
				else
					if (item is SettingsWebFormTransformationElement)
				{
					PatternInstanceElement childWebFormTransformation = element.Children.AddNewElement("WebFormTransformation");
					((SettingsWebFormTransformationElement)item).SaveTo(childWebFormTransformation);
				}
				else
					if (item is SettingsVariablesTransformationElement)
				{
					PatternInstanceElement childVariablesTransformation = element.Children.AddNewElement("VariablesTransformation");
					((SettingsVariablesTransformationElement)item).SaveTo(childVariablesTransformation);
				}
			}
		InternalPath = element.InternalPath;
		element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				// We use this way of setting the properties because we want
				// to avoid events firing because during serialization we
				// shouldn't let the attributes get changed in the serialized
				// form.
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		#endregion

		#region Cloning
		/// <summary>
		/// Deep copy: every item is cloned and added, so the copies are parented to the new
		/// collection, not to this one.
		/// </summary>
		public SettingsTransformationsElement Clone()
		{
			SettingsTransformationsElement cloned = new SettingsTransformationsElement();
			foreach (IRaltaVioSettingsElement item in this)
			{
				cloned.Add(item.Clone());
			}

			return cloned;
		}

		IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone()
		{
			return Clone();
		}
		#endregion

		#region GetElement method
		/// <summary>
		/// Resolves a path whose first segment names a kind and an index. The index counts only
		/// items of that kind. For example, index 1 with WebFormTransformation is the second
		/// web-form transformation even if code transformations come before it in Items.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}

			string childName;
			int childIndex;
			RaltaVioSettings.ParseChildPath(path[0], out childName, out childIndex);
			path.RemoveAt(0);

			switch (childName)
			{
				case "CodeTransformation":
					// An index out of range for that kind, including a negative one, returns null
					// instead of throwing.
					if (this.CodeTransformations != null && childIndex >= 0 && childIndex < this.CodeTransformations.Count)
						return CodeTransformations[childIndex].GetElement(path);
					else
						break;
				case "WebFormTransformation":
					if (this.WebFormTransformations != null && childIndex >= 0 && childIndex < this.WebFormTransformations.Count)
						return WebFormTransformations[childIndex].GetElement(path);
					else
						break;
				case "VariablesTransformation":
					if (this.VariablesTransformations != null && childIndex >= 0 && childIndex < this.VariablesTransformations.Count)
						return VariablesTransformations[childIndex].GetElement(path);
					else
						break;
				// A name that is not one of the three kinds throws.
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
			}
			return null;
		}
		#endregion


		public override string ToString()
		{
			return "Transformations";
		}
		#endregion

		#region Element members as interface members
		#region IVariablesTransformations implementation
		/// <summary>
		/// A new typed copy on each read. Changes made to it do not reach Items.
		/// </summary>
		public IBaseCollection<ISettingsVariablesTransformationElement> IVariablesTransformations
		{
			get
			{
				return new BaseCollection<ISettingsVariablesTransformationElement>(this.VariablesTransformations.ConvertEnumerable<ISettingsVariablesTransformationElement>());
			}
		}
		#endregion

		#region ICodeTransformations implementation
		public IBaseCollection<ISettingsCodeTransformationElement> ICodeTransformations
		{
			get
			{
				return new BaseCollection<ISettingsCodeTransformationElement>(this.CodeTransformations.ConvertEnumerable<ISettingsCodeTransformationElement>());
			}
		}
		#endregion

		#region IWebFormTransformations implementation
		public IBaseCollection<ISettingsWebFormTransformationElement> IWebFormTransformations
		{
			get
			{
				return new BaseCollection<ISettingsWebFormTransformationElement>(this.WebFormTransformations.ConvertEnumerable<ISettingsWebFormTransformationElement>());
			}
		}
		#endregion

		#endregion
		#region Support for generation integration
		#endregion
	}

}
