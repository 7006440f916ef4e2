/*
 * Models a "ControlInfoValues" pattern-instance node: a hidden setting plus an ordered list of
 * ControlInfoValueElement children, each made a child of this node as it is added. LoadFrom
 * rebuilds that state from a PatternInstanceElement by reading "hidden" and every
 * "controlInfoValue" child, and SaveTo writes the same shape back, so the two must change
 * together. Clone copies the hidden value and clones each child, and GetElement follows a path of
 * child segments down into the children. The owning instance is reached only through Parent, so
 * Instance works only after Parent has been set.
 */
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using System.Windows.Forms;

namespace GarmeLin.RaltaVio
{
	public class ControlInfoValuesElement : CommonControlInfoValues, IRaltaVioInstanceElement
	{
		protected string m_ElementName;
		private string m_Hidden;
		/// <summary>
		/// When true, SaveAttribute leaves "hidden" out of the saved element.
		/// </summary>
		private bool m_IsHiddenDefault;
		private BaseCollection<ControlInfoValueElement> m_ControlInfoValues;
		private ControlInfoElement m_Parent;

		
		public ControlInfoValuesElement() : base()
		{
			Initialize();
		}

		
		/// <summary>
		/// LoadFrom also calls this, so it replaces the collection and re-subscribes ItemAdded on
		/// the new one. Without that subscription, added children would keep a null Parent.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			
			m_Hidden = "";
			m_IsHiddenDefault = true;
			
			m_ControlInfoValues = new BaseCollection<ControlInfoValueElement>();
			m_ControlInfoValues.ItemAdded += new EventHandler<CollectionItemEventArgs<ControlInfoValueElement>>(ControlInfoValues_ItemAdded);
		}

		#region IRaltaVioInstanceElement Members
		
		public RaltaVioInstance Instance
		{
			// With no Parent this throws NullReferenceException, while the explicit
			// IK2BInstanceElement version below returns null.
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				ControlInfoElement parent = Parent;
				if (parent != null)
					return parent.Instance;
				
				return null;
			}
		}

		
		public TData GetInstance<TData>()
			where TData : class
		{
			// The double cast through object lets any reference type be requested; a TData that
			// RaltaVioInstance does not convert to throws InvalidCastException, and a missing
			// Parent throws NullReferenceException from Instance.
			return (TData)(object)Instance;
		}

		#endregion

		#region IK2BInstanceElement Members

		
		public ControlInfoElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public string Hidden
		{
			get { return m_Hidden; }
			// Any assignment, even an empty string, marks hidden as non-default, so SaveTo will
			// write it.
			set
			{
				m_Hidden = value;
				m_IsHiddenDefault = false;
			}
		}

		#endregion

		#region other properties


		public IBaseCollection<ControlInfoValueElement> ControlInfoValues
		{
			get { return m_ControlInfoValues; }
		}

		
		/// <summary>
		/// The Add call raises ItemAdded, which sets the new value's Parent to this node before it
		/// is returned.
		/// </summary>
		public ControlInfoValueElement AddControlInfoValue()
		{
			ControlInfoValueElement controlInfoValue = new ControlInfoValueElement();
			m_ControlInfoValues.Add(controlInfoValue);
			return controlInfoValue;
		}

		
		private void ControlInfoValues_ItemAdded(object sender, CollectionItemEventArgs<ControlInfoValueElement> e)
		{
			e.Data.Parent = this;
		}
		
		private string m_InternalPath = null;
		
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		#endregion

		#region save/load
		
		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "ControlInfoValues")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ControlInfoValues"));
			}

			// Without this reset, loading twice would append a second copy of every child.
			this.Initialize();
			m_ElementName = element.Name;
			m_Hidden = element.Attributes.GetPropertyValue<string>("hidden");
			// The default flag comes from the element, so a loaded hidden that was default stays
			// unsaved on the next SaveTo.
			m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");

			InternalPath = element.InternalPath;

			foreach (PatternInstanceElement child in element.Children)
			{
				string childElementName = child.Name;
				// Children with any other name are skipped without error.
				if (childElementName == "controlInfoValue")
				{
					ControlInfoValueElement value = new ControlInfoValueElement();
					value.LoadFrom(child);
					this.ControlInfoValues.Add(value);

				}
            }
		}


		
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "ControlInfoValues")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ControlInfoValues"));
			}

			element.Initialize();

			// The serializing flag is set around the attribute and child writes and reset at the
			// end of the method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			this.SaveAttribute(element, "hidden", m_Hidden, m_IsHiddenDefault);

			if (m_ControlInfoValues != null)
			{
				foreach (ControlInfoValueElement value in m_ControlInfoValues)
				{
					PatternInstanceElement child = element.Children.AddNewElement("controlInfoValue");
					value.SaveTo(child);
				}
			}

			// InternalPath is copied back after writing so it matches the element just saved.
			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// A null value is not written, even when marked non-default.
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		#endregion

		#region ICloneable Members

		
		/// <summary>
		/// Only Hidden and the children are copied, so the copy keeps ElementName
		/// "&lt;Unknown&gt;", a null InternalPath and no Parent. Because Hidden goes through the
		/// setter, the copy always marks hidden as non-default.
		/// </summary>
		public ControlInfoValuesElement Clone()
		{
			ControlInfoValuesElement copy = new ControlInfoValuesElement();
			copy.Hidden = Hidden;

			foreach (ControlInfoValueElement cells in this.ControlInfoValues)
			{
				copy.ControlInfoValues.Add(cells.Clone());
			}
			return copy;
		}

		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
		{
			return Clone();
		}

		#endregion

		#region get children

		/// <summary>
		/// The first segment is removed from the caller's list in place before recursing. An empty
		/// path returns this node. A "controlInfoValue" segment whose index falls outside
		/// 0..Count-1 returns null, and any other name throws. For example, index 2 with two
		/// children yields null.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childElementName;
			int childIndex;
			RaltaVioInstance.ParseChildPath(path[0], out childElementName, out childIndex);
			path.RemoveAt(0);

			if (childElementName == "controlInfoValue")
			{
				if (this.ControlInfoValues != null && childIndex >= 0 && childIndex < this.ControlInfoValues.Count)
					return this.ControlInfoValues[childIndex].GetElement(path);
				return null;
			}
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childElementName, this.GetType()));
		}

		#endregion

		public override string ToString()
		{
			return "Values";
		}

		public override IBaseCollection<CommonControlInfoValue> GetControlInfoValues()
		{
			// Returns the children typed as CommonControlInfoValue in a new BaseCollection built
			// from ControlInfoValues.
			return new BaseCollection<CommonControlInfoValue>(this.ControlInfoValues.ConvertEnumerable<CommonControlInfoValue>());
		}


	}
}
