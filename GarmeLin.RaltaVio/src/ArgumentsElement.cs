/*
 * Keeps an Arguments pattern element and its argument children as a tree in memory, so they can be
 * read, edited, copied and written back. LoadFrom fills the fields from a PatternInstanceElement
 * and rebuilds the child list. SaveTo clears a target element, writes only values that have left
 * their defaults, and then adds and fills one "argument" child per item. Each child gets its
 * Parent when it enters the collection, and Instance walks that parent chain up to the owning
 * RaltaVioInstance. GetElement consumes a list of path segments one level at a time, and
 * GetArguments exposes the children through the CommonArguments base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Entities;

using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Types;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common.Exceptions;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using Artech.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;

namespace GarmeLin.RaltaVio
{
	#region Collections
	#endregion

	#region Elements
	#region Arguments/Argument

	/// <summary>
	/// Container node whose only children are ArgumentElement items and whose only own attribute is
	/// "hidden". The explicit members of both element interfaces forward to the public members of
	/// the same name.
	/// </summary>
	public class ArgumentsElement : Jalnora.SELDAZO.Common.CommonArguments, GarmeLin.RaltaVio.IRaltaVioInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement
	{
		#region Attributes
		/// <summary>
		/// Set from the source element's Name on load. It stays "&lt;Unknown&gt;" for instances
		/// built in code or by Clone.
		/// </summary>
		protected string m_ElementName;
		private string m_Hidden;
		#endregion

		#region Defaults
		/// <summary>
		/// True while Hidden still holds its default. SaveTo writes "hidden" only when this is
		/// false. The Hidden setter clears it on any assignment, even when the value does not
		/// change.
		/// </summary>
		private bool m_IsHiddenDefault;
		#endregion

		#region Collections
		/// <summary>
		/// This node owns the list. Its ItemAdded handler makes this node the Parent of each added
		/// item.
		/// </summary>
		private BaseCollection<GarmeLin.RaltaVio.ArgumentElement> m_Arguments;
		#endregion

		#region Hierarchy
		/// <summary>
		/// Null until an owner sets it. While it is null, the public Instance throws
		/// NullReferenceException, while the IK2BInstanceElement form returns null.
		/// </summary>
		private GarmeLin.RaltaVio.IRaltaVioInstanceElement m_Parent;
		#endregion

		#region Tracker
		/// <summary>
		/// Copied from the pattern element on load and again after save, so it refers to the
		/// element last read or written.
		/// </summary>
		private string m_InternalPath;
		#endregion

		public ArgumentsElement()
		{
			this.Initialize();
		}

		/// <summary>
		/// Resets every field and creates a new, empty argument list, so a second call (LoadFrom
		/// makes one) drops all existing children. The ItemAdded subscription has to be made on
		/// each new list; without it, added items would keep a null Parent.
		/// </summary>
		public void Initialize()
		{
			#region Attributes
			m_ElementName = "<Unknown>";
			m_Hidden = "";
			#endregion

			#region Defaults
			this.m_IsHiddenDefault = true;
			#endregion

			#region Collections
			m_Arguments = new BaseCollection<GarmeLin.RaltaVio.ArgumentElement>();
			#endregion


			#region Hierarchy
			this.m_Arguments.ItemAdded += new EventHandler<CollectionItemEventArgs<GarmeLin.RaltaVio.ArgumentElement>>(this.Arguments_ItemAdded);
			#endregion
		}

		#region Global Properties
		public GarmeLin.RaltaVio.RaltaVioInstance Instance
		{
			get
			{
				return this.Parent.Instance;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
		{
			get
			{
				return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)this.Parent)?.Instance;
			}
		}

		/// <summary>
		/// Resolves the instance through Parent, so it needs a connected parent chain.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			RaltaVioInstance instance = this.Instance;
			// A cast through object, so asking for any type other than RaltaVioInstance or its
			// bases throws InvalidCastException.
			return (TData)(object)instance;
		}
		#endregion


		#region Hierarchy

		public GarmeLin.RaltaVio.IRaltaVioInstanceElement Parent
		{
			get
			{
				return m_Parent;
			}
			internal set
			{
				m_Parent = value;
			}
		}
		GarmeLin.RaltaVio.IRaltaVioInstanceElement GarmeLin.RaltaVio.IRaltaVioInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}
		#endregion

		#region Attributes
		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}
		public string Hidden
		{
			get
			{
				return m_Hidden;
			}
			set
			{
				m_Hidden = value;
				this.m_IsHiddenDefault = false;
			}
		}
		#endregion

		#region Collections
		public IBaseCollection<GarmeLin.RaltaVio.ArgumentElement> Arguments
		{
			get
			{
				return this.m_Arguments;
			}
		}

		/// <summary>
		/// The new argument is added through the list, so ItemAdded has already set its Parent when
		/// it is returned.
		/// </summary>
		public GarmeLin.RaltaVio.ArgumentElement AddArgument()
		{
			GarmeLin.RaltaVio.ArgumentElement item = new GarmeLin.RaltaVio.ArgumentElement();
			this.m_Arguments.Add(item);
			return item;
		}
		#endregion

		#region Hierarchy
		void Arguments_ItemAdded(object sender, CollectionItemEventArgs<GarmeLin.RaltaVio.ArgumentElement> e)
		{
			e.Data.Parent = this;
		}
		#endregion

		#region Tracker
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

		/// <summary>
		/// Rebuilds this node from an element of type "Arguments". Initialize runs after the type
		/// checks, so any current children are discarded and replaced by the loaded ones.
		/// </summary>
		internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;

			if (element == null) throw new ArgumentNullException("element");
			if (element.Type != "Arguments") throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Arguments"));

			this.Initialize();
			this.m_ElementName = element.Name;
			m_Hidden = element.Attributes.GetPropertyValue<String>("hidden");
			// Keeps the source's default state, so a value that was at its default on load is not
			// written back by SaveTo.
			this.m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");

			// Only children named "argument" are loaded, and any other child is ignored. Each one
			// is added through Arguments so that ItemAdded sets its Parent.
			foreach (PatternInstanceElement elem in element.Children)
			{
				if (elem.Name == "argument")
				{
					GarmeLin.RaltaVio.ArgumentElement newElem = new GarmeLin.RaltaVio.ArgumentElement();
					newElem.LoadFrom(elem);
					this.Arguments.Add(newElem);
				}
			}
		}

		/// <summary>
		/// Writes this node into an element of type "Arguments". Initialize on the target comes
		/// first, so no earlier attributes or children remain there.
		/// </summary>
		internal void SaveTo(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			if (element == null) throw new ArgumentNullException("element");
			if (element.Type != "Arguments") throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Arguments"));

			element.Initialize();
			// Set before any attribute is written and reset only after all children are saved, so
			// the flag covers the whole write, including each child's SaveTo.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "hidden", m_Hidden, this.m_IsHiddenDefault);

			if (this.m_Arguments != null)
			{
				foreach (GarmeLin.RaltaVio.ArgumentElement child in this.Arguments)
				{
					// One new "argument" child per item, in list order, so a later LoadFrom
					// rebuilds the same order.
					PatternInstanceElement childElem = element.Children.AddNewElement("argument");
					child.SaveTo(childElem);
				}
			}

			// Read after writing, so the node tracks the path of the element it was just saved
			// into.
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Skips an attribute that is still at its default or is null, so an attribute absent on
		/// load stays absent on save.
		/// </summary>
		void SaveAttribute(Artech.Packages.Patterns.Objects.PatternInstanceElement element, String attName, object attValue, Boolean isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// Copies Hidden and clones each argument. Adding the clones fires ItemAdded, so their
		/// Parent is the new node. Parent, ElementName and InternalPath are not copied. Because
		/// Hidden is assigned through its property, the copy treats it as non-default and SaveTo
		/// will write it unless it is null.
		/// </summary>
		public GarmeLin.RaltaVio.ArgumentsElement Clone()
		{
			GarmeLin.RaltaVio.ArgumentsElement instanceElem = new GarmeLin.RaltaVio.ArgumentsElement();
			instanceElem.Hidden = this.Hidden;
			foreach (var arg in this.Arguments)
			{
				instanceElem.Arguments.Add(arg.Clone());
			}
			return instanceElem;
		}

		GarmeLin.RaltaVio.IRaltaVioInstanceElement GarmeLin.RaltaVio.IRaltaVioInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Removes the first segment from the list in place, splits it with ParseChildPath into a
		/// type and an index, and passes the rest of the list to that child. For example, with
		/// three arguments and a segment that parses to ("argument", 1), the call goes to
		/// Arguments[1]; with one argument it returns null. Any type other than "argument" throws.
		/// </summary>
		internal object GetElement(List<String> path)
		{
			if (path.Count == 0) return this;
			string type;
			int index;
			RaltaVioInstance.ParseChildPath(path[0], out type, out index);
			path.RemoveAt(0);
			if (type == "argument")
			{
				if (this.Arguments != null && index >= 0 && index < this.Arguments.Count) return this.Arguments[index].GetElement(path);
				return null;
			}
			throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", type, this.GetType()));
		}

		public override String ToString()
		{
			return "Arguments";
		}

		#region IK2BInstanceElement Members

		/// <summary>
		/// Builds a new BaseCollection from the children viewed as CommonArgument, for code that
		/// works through the CommonArguments base.
		/// </summary>
		public override IBaseCollection<CommonArgument> GetArguments()
		{
			return new BaseCollection<CommonArgument>(Arguments.ConvertEnumerable<CommonArgument>());
		}

		#endregion
	}

	/// <summary>
	/// Leaf node with a single "value" attribute. It has no children, so GetElement accepts only an
	/// empty path.
	/// </summary>
	public class ArgumentElement : Jalnora.SELDAZO.Common.CommonArgument, GarmeLin.RaltaVio.IRaltaVioInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement
	{
		#region Attributes
		protected string m_ElementName;
		private string m_Value;
		#endregion

		#region Defaults
		/// <summary>
		/// True while Value still holds its default. SaveTo writes "value" only when this is false,
		/// and the Value setter clears it on any assignment.
		/// </summary>
		private bool m_IsValueDefault;
		#endregion

		#region Hierarchy
		/// <summary>
		/// Typed as the concrete container and set by that container's ItemAdded handler.
		/// </summary>
		private GarmeLin.RaltaVio.ArgumentsElement m_Parent;
		#endregion

		#region Tracker
		private string m_InternalPath;
		#endregion

		public ArgumentElement()
		{
			this.Initialize();
		}

		public void Initialize()
		{
			#region Attributes
			m_ElementName = "<Unknown>";
			m_Value = "";
			#endregion

			#region Defaults
			this.m_IsValueDefault = true;
			#endregion

		}

		#region Global Properties
		public GarmeLin.RaltaVio.RaltaVioInstance Instance
		{
			get
			{
				// Goes through the parent's Instance, so both this node and its parent need a
				// parent set.
				return ((IRaltaVioInstanceElement)this.Parent).Instance;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
		{
			get
			{
				return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)this.Parent)?.Instance;
			}
		}

		public TData GetInstance<TData>() where TData : class
		{
			RaltaVioInstance instance = this.Instance;
			return (TData)(object)instance;
		}
		#endregion


		#region Hierarchy

		public GarmeLin.RaltaVio.ArgumentsElement Parent
		{
			get
			{
				return m_Parent;
			}
			internal set
			{
				m_Parent = value;
			}
		}
		GarmeLin.RaltaVio.IRaltaVioInstanceElement GarmeLin.RaltaVio.IRaltaVioInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}
		#endregion

		#region Attributes
		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}
		public string Value
		{
			get
			{
				return m_Value;
			}
			set
			{
				m_Value = value;
				this.m_IsValueDefault = false;
			}
		}
		#endregion

		#region Tracker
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

		/// <summary>
		/// Requires the type "Argument", while the parent selects children by the name "argument".
		/// A child with that name but another type throws here.
		/// </summary>
		internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;

			if (element == null) throw new ArgumentNullException("element");
			if (element.Type != "Argument") throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Argument"));

			this.Initialize();
			this.m_ElementName = element.Name;
			m_Value = element.Attributes.GetPropertyValue<String>("value");
			this.m_IsValueDefault = element.Attributes.IsPropertyDefault("value");
		}

		internal void SaveTo(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			if (element == null) throw new ArgumentNullException("element");
			if (element.Type != "Argument") throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Argument"));

			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// Applies the same default-or-null skip as the container, so an untouched value is not
			// written.
			SaveAttribute(element, "value", m_Value, this.m_IsValueDefault);

			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		void SaveAttribute(Artech.Packages.Patterns.Objects.PatternInstanceElement element, String attName, object attValue, Boolean isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		/// <summary>
		/// Copies only Value, which marks the copy's value as non-default. The copy has no Parent
		/// until a container adds it.
		/// </summary>
		public GarmeLin.RaltaVio.ArgumentElement Clone()
		{
			GarmeLin.RaltaVio.ArgumentElement instanceElem = new GarmeLin.RaltaVio.ArgumentElement();
			instanceElem.Value = this.Value;
			return instanceElem;
		}

		GarmeLin.RaltaVio.IRaltaVioInstanceElement GarmeLin.RaltaVio.IRaltaVioInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Any non-empty path throws, because a leaf has no children to resolve.
		/// </summary>
		internal object GetElement(List<String> path)
		{
			if (path.Count == 0) return this;
			string type = path[0];
			throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", type, this.GetType()));
		}

		public override String ToString()
		{
			// A null Value formats as an empty string.
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", this.Value);
		}

		#region IK2BInstanceElement Members

		public override string GetValue()
		{
			return Value;
		}

		#endregion
	}

	#endregion
	#endregion
}
