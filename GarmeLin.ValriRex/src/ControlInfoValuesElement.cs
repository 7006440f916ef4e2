/*
 * Holds a list of control info value children plus an optional hidden attribute, and moves them to
 * and from a PatternInstanceElement tree. LoadFrom clears state through Initialize, reads the
 * hidden attribute and its default flag, then builds one child for each "controlInfoValue" node.
 * SaveTo writes the same data back in collection order. Every child added to the collection gets
 * this object as its Parent through the ItemAdded handler, and GetElement walks a string path down
 * through those children.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using Artech.Common.Properties;
namespace GarmeLin.ValriRex
{
	public class ControlInfoValuesElement : CommonControlInfoValues, IValriRexInstanceElement, IK2BInstanceElement
	{
		protected string m_ElementName;

		private string m_Hidden;
		/// <summary>
		/// While true, SaveTo leaves the hidden attribute out, even when m_Hidden holds text.
		/// </summary>
		private bool m_IsHiddenDefault;
		private BaseCollection<ControlInfoValueElement> m_ControlInfoValues;
		/// <summary>
		/// Set by the owning element through the internal setter; both Instance properties read
		/// through it.
		/// </summary>
		private ControlInfoElement m_Parent;
		private string m_InternalPath;

		public ControlInfoValuesElement()
		{
			Initialize();
		}

		[Obfuscation(Exclude = true)]
		public void Initialize()
		{
			// LoadFrom calls this too, so a reload replaces the collection and drops any earlier
			// children.
			m_Hidden = "";
			m_ElementName = "<Unknown>";
			m_ControlInfoValues = new BaseCollection<ControlInfoValueElement>();
			// Without this subscription, added children would keep a null Parent and could not
			// reach the instance through it.
			m_ControlInfoValues.ItemAdded += new EventHandler<CollectionItemEventArgs<ControlInfoValueElement>>(ControlInfoValues_ItemAdded);
			m_IsHiddenDefault = true;
		}

		public ValriRexInstance Instance
		{
			[Obfuscation(Exclude = true)]
			get { return ((IValriRexInstanceElement)Parent).Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			[Obfuscation(Exclude = true)]
			get { ControlInfoElement parent = Parent; return parent == null ? null : ((IK2BInstanceElement)parent).Instance; }
		}

		[Obfuscation(Exclude = true)]
		public TData GetInstance<TData>() where TData : class
		{
			// The cast goes through object, so a TData that the instance cannot convert to throws
			// InvalidCastException at run time.
			return (TData)(object)Instance;
		}

		public ControlInfoElement Parent
		{
			[Obfuscation(Exclude = true)]
			get { return m_Parent; }
			[Obfuscation(Exclude = true)]
			internal set { m_Parent = value; }
		}

		IValriRexInstanceElement IValriRexInstanceElement.Parent
		{
			[Obfuscation(Exclude = true)]
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			[Obfuscation(Exclude = true)]
			get { return Parent; }
		}

		[Obfuscation(Exclude = true)]
		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName
		{
			[Obfuscation(Exclude = true)]
			get { return m_ElementName; }
		}

		public string Hidden
		{
			[Obfuscation(Exclude = true)]
			get { return m_Hidden; }
			[Obfuscation(Exclude = true)]
			set
			{
				m_Hidden = value;
				// Any assignment, including an empty string, marks the value as explicit so that
				// SaveTo writes it.
				m_IsHiddenDefault = false;
			}
		}

		public IBaseCollection<ControlInfoValueElement> ControlInfoValues
		{
			[Obfuscation(Exclude = true)]
			get { return m_ControlInfoValues; }
		}

		[Obfuscation(Exclude = true)]
		public ControlInfoValueElement AddControlInfoValue()
		{
			ControlInfoValueElement element = new ControlInfoValueElement();
			m_ControlInfoValues.Add(element);
			return element;
		}

		[Obfuscation(Exclude = true)]
		private void ControlInfoValues_ItemAdded(object sender, CollectionItemEventArgs<ControlInfoValueElement> e)
		{
			e.Data.Parent = this;
		}

		public string InternalPath
		{
			[Obfuscation(Exclude = true)]
			get { return m_InternalPath; }
			[Obfuscation(Exclude = true)]
			internal set { m_InternalPath = value; }
		}

		[Obfuscation(Exclude = true)]
		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "ControlInfoValues")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ControlInfoValues"));

			Initialize();
			InternalPath = element.InternalPath;
			m_ElementName = element.Name;
			// Keeping the source's default flag means an attribute left at its default is still
			// omitted on the next save.
			m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");
			m_Hidden = element.Attributes.GetPropertyValue<string>("hidden");
			foreach (PatternInstanceElement child in element.Children)
			{
				string elementName = child.Name;
				// Children with any other name are skipped silently.
				switch (elementName)
				{
					case "controlInfoValue":
						ControlInfoValueElement controlInfoValue = new ControlInfoValueElement();
						controlInfoValue.LoadFrom(child);
						// Adding through the collection raises ItemAdded, which sets the child's
						// Parent.
						ControlInfoValues.Add(controlInfoValue);
						break;
				}
			}
		}

		[Obfuscation(Exclude = true)]
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "ControlInfoValues")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ControlInfoValues"));

			element.Initialize();
			// The flag brackets the attribute and child writes and is cleared again after them.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// For example, "true" assigned through Hidden is written, but a value loaded as
			// default is not.
			SaveAttribute(element, "hidden", m_Hidden, m_IsHiddenDefault);

			if (m_ControlInfoValues != null)
			{
				foreach (ControlInfoValueElement controlInfoValue in ControlInfoValues)
				{
					PatternInstanceElement controlInfoValueElement = element.Children.AddNewElement("controlInfoValue");
					controlInfoValue.SaveTo(controlInfoValueElement);
				}
			}

			// Taken after saving, so the path matches the target element.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		[Obfuscation(Exclude = true)]
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// Writes nothing when the value is a default or null.
			if (!isAttDefault)
			{
				if (attValue != null)
				{
					element.Attributes.SilentSetPropertyValue(attName, attValue);
				}
			}
		}

		[Obfuscation(Exclude = true)]
		public ControlInfoValuesElement Clone()
		{
			ControlInfoValuesElement copy = new ControlInfoValuesElement();
			// Going through the setter clears the copy's default flag, so the copy writes hidden
			// on save even if the source would not. Parent, ElementName and InternalPath are not
			// copied.
			copy.Hidden = this.Hidden;
			foreach (ControlInfoValueElement child in this.ControlInfoValues)
			{
				// Each cloned child gets the copy as Parent through the handler.
				copy.ControlInfoValues.Add(child.Clone());
			}
			return copy;
		}

		[Obfuscation(Exclude = true)]
		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			return Clone();
		}

		[Obfuscation(Exclude = true)]
		internal object GetElement(List<string> path)
		{
			// Segments are removed from the caller's list as they are consumed, so the list is
			// empty or shortened afterwards.
			if (path.Count == 0) { return this; }

			string childType;
			int childIndex;
			ValriRexInstance.ParseChildPath(path[0], out childType, out childIndex);
			path.RemoveAt(0);

			switch (childType)
			{
				case "controlInfoValue":
					// An index out of range gives null, while an unknown child type throws below.
					// With two children, a segment of type "controlInfoValue" and index 1 passes
					// the rest of the path to the second child.
					return ControlInfoValues != null && (childIndex >= 0 && childIndex < ControlInfoValues.Count) ? ControlInfoValues[childIndex].GetElement(path) : null;
			}
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childType, this.GetType()));
		}

		[Obfuscation(Exclude = true)]
		public override string ToString()
		{
			return "Values";
		}

		[Obfuscation(Exclude = true)]
		public override IBaseCollection<CommonControlInfoValue> GetControlInfoValues()
		{
			// Returns a new collection object on each call, typed as the base value class.
			return new BaseCollection<CommonControlInfoValue>(ControlInfoValues.ConvertEnumerable<CommonControlInfoValue>());
		}
	}
}
