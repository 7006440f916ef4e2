// The menu's call argument, which ArgumentsElement holds; its
// members are those ArgumentsElement calls, in the manner of the other element classes here.
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;

namespace SELDAZO.Patterns.FendaVio
{
	/// <summary>
	/// One argument of a menu entry's call; its parent is always an ArgumentsElement.
	/// </summary>
	public class ArgumentElement : IFendaVioInstanceElement
	{
		private string m_Value;
		private bool m_IsValueDefault;
		private ArgumentsElement m_Parent;

		public ArgumentElement()
		{
			Initialize();
		}

		public void Initialize()
		{
			m_Value = "";
			m_IsValueDefault = true;
		}

		public FendaVioInstance Instance
		{
			get { return ((IFendaVioInstanceElement)Parent).Instance; }
		}

		public ArgumentsElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IFendaVioInstanceElement IFendaVioInstanceElement.Parent
		{
			get { return Parent; }
		}

		public string Value
		{
			get { return m_Value; }
			set
			{
				m_Value = value;
				m_IsValueDefault = false;
			}
		}

		public string InternalPath { get; internal set; }

		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Argument")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Argument"));

			InternalPath = element.InternalPath;
			Initialize();
			m_Value = element.Attributes.GetPropertyValue<string>("value");
			m_IsValueDefault = element.Attributes.IsPropertyDefault("value");
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Argument")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Argument"));

			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			if (!m_IsValueDefault && m_Value != null)
				element.Attributes.SilentSetPropertyValue("value", m_Value);
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		public ArgumentElement Clone()
		{
			return new ArgumentElement() { Value = this.Value };
		}

		IFendaVioInstanceElement IFendaVioInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// An argument has no children, so any path segment left here throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", path[0], this.GetType()));
		}
	}
}
