/*
 * Holds a group of ParameterElement children for a pattern instance, and loads and saves it
 * through a PatternInstanceElement node of type "Parameters". Every parameter added to the
 * collection, whether through AddParameter, LoadFrom or Clone, gets this object as its Parent
 * through the ItemAdded handler. Instance is found by climbing that Parent chain. The hidden
 * attribute has a companion default flag, so SaveTo writes it only when it was loaded as
 * non-default or assigned through the setter. GetElement takes the first path segment for itself
 * and hands the rest of the path to the chosen parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	public class ParametersElement: CommonParameters, IGarroTixInstanceElement
	{
		#region ParametersElement_Constructor
		public ParametersElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets to an empty state with a new parameter collection. The ItemAdded subscription has
		/// to be made on each new collection, because LoadFrom calls this again and children added
		/// afterwards would otherwise get no Parent.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Hidden = 0;
			m_IsHiddenDefault = true;
			m_Parameters = new BaseCollection<ParameterElement>();
			m_Parameters.ItemAdded += new EventHandler<CollectionItemEventArgs<ParameterElement>>(Parameters_ItemAdded);
		}
		#endregion

		#region Instance_Parent
		/// <summary>
		/// This 'Instance' property had been included because the WPWizard's Runtime Generator needs that property to all
		/// IK2BInstanceElement elements
		/// </summary>
		public GarroTixInstance Instance
		{
			// Follows the Parent chain. A null Parent throws a NullReferenceException here,
			// whereas the explicit interface version below returns null.
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// To avoid explicit cast to <see cref="GarroTixInstance"/>
		/// </summary>
		/// <typeparam name="TData"></typeparam>
		/// <returns></returns>
		public TData GetInstance<TData>() where TData : class
		{
			// The cast through object lets any reference type be requested. A type the instance is
			// not throws InvalidCastException, and a null instance gives null.
			return (TData)(object)Instance;
		}

		protected string m_ElementName;

		public IGarroTixInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		#endregion

		#region Clone

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		#endregion

		#region Properties
		internal string ElementName
		{
			get { return m_ElementName; }
		}

		private int m_Hidden;
		/// <summary>
		/// Any assignment, even of 0, clears m_IsHiddenDefault, so SaveTo then writes the value.
		/// </summary>
		public int Hidden
		{
			get { return m_Hidden; }
			set
			{
				m_Hidden = value;
				m_IsHiddenDefault = false;
			}
		}

		private bool m_IsHiddenDefault;

		private BaseCollection<ParameterElement> m_Parameters;
		public IBaseCollection<ParameterElement> Parameters
		{
			get { return m_Parameters; }
		}

		#endregion

		#region Other methods
		public ParameterElement AddParameter()
		{
			ParameterElement item = new ParameterElement();
			m_Parameters.Add(item);
			return item;
		}

		public ParameterElement AddParameter(string name)
		{
			ParameterElement item = new ParameterElement(name);
			m_Parameters.Add(item);
			return item;
		}

		public ParameterElement FindParameter(string name)
		{
			// Scans the parameters in order and returns the first whose Name equals name by
			// ordinal string comparison.
			return Parameters.Find(parameterElement => { return parameterElement.Name == name; });
		}

		private void Parameters_ItemAdded(object sender, CollectionItemEventArgs<ParameterElement> e)
		{
			// Runs for each item added to m_Parameters, so parameters from AddParameter, LoadFrom
			// and Clone all point back to this group.
			e.Data.Parent = this;
		}

		private IGarroTixInstanceElement m_Parent;

		#endregion

		#region Load and Save
		private string m_InternalPath;
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;

			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Parameters")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Parameters"));

			// Initialize discards previously held parameters, so loading the same object twice
			// does not duplicate them.
			Initialize();
			m_ElementName = element.Name;
			// The value and its default state are read separately, so an attribute left unset in
			// the source stays unwritten on the next save.
			m_Hidden = element.Attributes.GetPropertyValue<int>("hidden");
			m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");
			foreach (PatternInstanceElement child in element.Children)
			{
				string name = child.Name;
				// Children with any other name are skipped without error.
				switch (name)
				{
					case "parameter":
						ParameterElement parameter = new ParameterElement();
						parameter.LoadFrom(child);
						// Adding through Parameters raises ItemAdded, which sets the new child's
						// Parent.
						this.Parameters.Add(parameter);
						break;
				}
			}
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Parameters")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Parameters"));

			element.Initialize();
			// The PatternInstanceElementIsSerializing attribute is set before any writes and reset
			// at the end of this method. It therefore stays set while the nested parameter saves
			// run.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
	        SaveAttribute(element, "hidden", m_Hidden, m_IsHiddenDefault);

			if (m_Parameters != null)
			{
				foreach (ParameterElement ch in m_Parameters)
				{
					// Each parameter gets a new child node named "parameter", the name LoadFrom
					// switches on, so the count and order of parameters survive a round trip.
					PatternInstanceElement chElement = element.Children.AddNewElement("parameter");
					ch.SaveTo(chElement);
				}
			}

			// InternalPath is taken from the target only after it has been written, just as
			// LoadFrom takes it from the source.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// Skips attributes that are still default or null. A value type such as m_Hidden is
			// boxed and never null, so only the flag decides for it.
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		#endregion

		#region Clone
		public ParametersElement Clone()
		{
			ParametersElement ret = new ParametersElement();
			// Assigning through the Hidden setter marks the copy's value as explicit, so SaveTo on
			// the clone writes hidden even when the source left it default.
			ret.Hidden = Hidden;
			// Each parameter is cloned and added through Parameters, so the copies get the clone
			// as Parent. The clone itself has no Parent or InternalPath.
			foreach (ParameterElement e in Parameters)
				ret.Parameters.Add(e.Clone());

			return ret;
		}
		#endregion

		#region IK2BInstanceElement Members


		#region GetElement
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string curName;
			int curIdx;
			// An empty path means this object is the target. Otherwise the first segment is split
			// into a name and an index. For a parameter segment with index 1, the result is
			// Parameters[1].GetElement on the remaining segments. An index out of range gives
			// null, and any other name throws.
			GarroTixInstance.ParseChildPath(path[0], out curName, out curIdx);
			// The list is changed in place, so after the call the caller's list holds only what
			// the child received.
			path.RemoveAt(0);

			if (curName == "parameter")
			{
				return Parameters != null && curIdx >= 0 && curIdx < Parameters.Count ? Parameters[curIdx].GetElement(path) : null;
			}

			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", curName, GetType()));
		}


		#endregion

		#endregion

		public override string ToString()
		{
			return "Parameters";
		}

		#region Overrides

		public override IBaseCollection<CommonParameter> GetParameters()
		{
			// Builds a new collection of the parameters, typed as CommonParameter, for code that
			// works with the base class.
			return new BaseCollection<CommonParameter>(this.Parameters.ConvertEnumerable<CommonParameter>());
		}
		#endregion
	}
}
