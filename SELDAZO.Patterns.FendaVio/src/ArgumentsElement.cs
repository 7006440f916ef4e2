/*
 * Holds an ordered list of ArgumentElement children plus a "hidden" attribute and free-form extra
 * properties, and moves them to and from a PatternInstanceElement tree. LoadFrom resets everything
 * through Initialize and rebuilds the children from "argument" child elements. SaveTo writes the
 * attributes and then one "argument" child per item. The ItemAdded handler wired in Initialize
 * gives every argument added (by AddArgument, LoadFrom or Clone) this element as its Parent, which
 * is how the children reach Instance.
 */
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;

namespace SELDAZO.Patterns.FendaVio
{
	public class ArgumentsElement : IFendaVioInstanceElement

	{
		protected string m_ElementName;
		protected IDictionary<string, object> m_XProperties;
		private string m_Hidden;
		private bool m_IsHiddenDefault;
		private BaseCollection<ArgumentElement> m_Arguments;

		private WebObjectElement m_Parent;
		/// <summary>
		/// Joins each argument's Value with a bare comma in collection order, so values "a" and "b"
		/// give "a,b" and an empty collection gives an empty string.
		/// </summary>
		public string GetArgumentsList()
		{
			BaseCollection<string> argumentsList = new BaseCollection<string>();
			foreach (ArgumentElement argument in Arguments)
			{
				argumentsList.Add(argument.Value);
			}
			return string.Join(",", argumentsList.ToArray());
		}
		
		public ArgumentsElement()
		{
			Initialize();
		}

		/// <summary>
		/// A fresh collection is built on every call, so the ItemAdded handler has to be attached
		/// again here. LoadFrom calls this too, so earlier arguments and extra properties are
		/// dropped on reload.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_XProperties = new Dictionary<string, object>();

			m_Hidden = "";
			// Starting as default means SaveTo leaves "hidden" out until the setter or LoadFrom
			// changes the flag.
			m_IsHiddenDefault = true;
			m_Arguments = new BaseCollection<ArgumentElement>();
			m_Arguments.ItemAdded += Arguments_ItemAdded;
		}
		public FendaVioInstance Instance
		{
			// Resolved through Parent, so this needs Parent to have been set.
			get { return ((IFendaVioInstanceElement)Parent).Instance; }
		}
		public WebObjectElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}
		IFendaVioInstanceElement IFendaVioInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}
		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		public void SetPropertyValue(string name, object val)
		{
			m_XProperties[name] = val;
		}

		public Boolean TryGetPropertyValue(string name, out object val)
		{
			return m_XProperties.TryGetValue(name, out val);
		}
		#region Properties
		public string Hidden
		{
			get
			{
				return m_Hidden;
			}
			set
			{
				m_Hidden = value;
				// Any assignment, even of the same value, marks the attribute as non-default, so
				// SaveTo writes it unless it is null.
				m_IsHiddenDefault = false;
			}
		}

		/// <summary>
		/// Collection of Arguments.
		/// </summary>
		public IBaseCollection<ArgumentElement> Arguments
		{
			get
			{
				return m_Arguments;
			}
		}
		#endregion

		/// <summary>
		/// Adds a new ArgumentElement object to the Arguments collection.
		/// </summary>
		/// <returns>The new ArgumentElement object added to the collection.</returns>
		public ArgumentElement AddArgument()
		{
			ArgumentElement newChild = new ArgumentElement();
			m_Arguments.Add(newChild);

			return newChild;
		}

		/// <summary>
		/// Runs for each item entering m_Arguments, so no argument in the collection is left
		/// without this parent.
		/// </summary>
		void Arguments_ItemAdded(object sender, CollectionItemEventArgs<ArgumentElement> e)
		{
			e.Data.Parent = this;
		}

		private string m_InternalPath;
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
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Arguments")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Arguments"));

			Initialize();

			m_ElementName = element.Name;
			m_Hidden = element.Attributes.GetPropertyValue<string>("hidden");
			// The default flag comes from the attribute store, so an attribute that was never set
			// is still skipped on the next SaveTo.
			m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");
			foreach (PatternInstanceElement child in element.Children)
			{
				// Children with any other name are ignored.
				if (child.Name == "argument")
				{
					ArgumentElement newArgumentsElement = new ArgumentElement();
					newArgumentsElement.LoadFrom(child);
					Arguments.Add(newArgumentsElement);
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Arguments")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Arguments"));

			element.Initialize();

			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// Extra properties are never treated as default, so each non-null value is written and
			// null values are skipped by SaveAttribute.
			foreach (KeyValuePair<string, object> kvp in m_XProperties)
				SaveAttribute(element, kvp.Key, kvp.Value, false);

			SaveAttribute(element, "hidden", m_Hidden, m_IsHiddenDefault);
			if (m_Arguments != null)
			{
				foreach (ArgumentElement child in Arguments)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("argument");
					child.SaveTo(childElement);
				}
			}
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes only when the attribute is not default and the value is not null.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// Assigning Hidden through the setter marks it non-default in the clone. Each argument is
		/// cloned, and adding it to the clone's collection sets its Parent to the clone.
		/// </summary>
		public ArgumentsElement Clone()
		{
			ArgumentsElement clone = new ArgumentsElement()
			{
				Hidden = this.Hidden
			};
			foreach (ArgumentElement child in Arguments)
			{
				clone.Arguments.Add(child.Clone());
			}
			return clone;
		}
		IFendaVioInstanceElement IFendaVioInstanceElement.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// An empty path returns this element. Otherwise the first segment is split into a name and
		/// index by FendaVioInstance.ParseChildPath and removed from the caller's list, and the
		/// rest is passed to the chosen argument. An "argument" index outside 0..Count-1 (for
		/// example 2 when there are two arguments) yields null. Any other name throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childName;
			int childIndex;
			FendaVioInstance.ParseChildPath(path[0], out childName, out childIndex);
			path.RemoveAt(0);

			if (childName == "argument")
			{
				if (Arguments != null && childIndex < Arguments.Count && childIndex >= 0)
					return Arguments[childIndex].GetElement(path);
				else return null;
			}

			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));

		
		}
		public override string ToString()
		{
			return "Arguments";
		}
	}
}
