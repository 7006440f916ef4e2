/*
 * Keeps an ordered list of attribute names, each with a direction, as parsed from source, and
 * resolves, validates and writes them back as text. Solve resolves each item as an attribute,
 * after which Validate reports unresolved items. GetReferences and Attributes return only the
 * resolved items. None marks an explicit "none" order and overrides the items when writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Location;

namespace LanviRa.Utils
{
	public class Order
	{
		/// <summary>
		/// Shared by all users, so items added to it are seen everywhere Empty is used.
		/// </summary>
		public static readonly Order Empty = new Order();
		private List<OrderItem> m_items = new List<OrderItem>();
		public readonly string Name;
		public bool None;
		public readonly TokenPosition NamePosition = TokenPosition.Empty;

		public Order()
		{
		}

		public Order(string name, TokenPosition namePosition)
			: this()
		{
			Name = name;
			NamePosition = namePosition;
		}

		public IEnumerable<OrderItem> Items { get { return m_items; } }

		public OrderItem GetChildAt(int i)
		{
			return m_items[i];
		}

		public void AddItem(OrderItem item)
		{
			m_items.Add(item);
		}

		public override string ToString()
		{
			// Items are joined with ", ", e.g. A ascending and B descending give "A, (B)"; with
			// None set the items are ignored.
			if (!None)
				return string.Join(", ", m_items.Select(x => x.ToString()).ToArray());
			else
			{
				return "none";
			}
		}

		public IEnumerable<Artech.Genexus.Common.Objects.Attribute> Attributes
		{
			get
			{
				foreach (OrderItem oi in Items)
				{
					Artech.Genexus.Common.Objects.Attribute att = oi.KBObject as Artech.Genexus.Common.Objects.Attribute;
					if (att != null)
						yield return att;
				}
			}
		}

		public void Clear()
		{
			m_items.Clear();
		}

		public Order Clone()
		{
			// The copy gets its own list but shares the OrderItem objects, so adding or clearing
			// items on one Order leaves the other unchanged.
			Order clon = (Order) MemberwiseClone();
			clon.m_items = new List<OrderItem>(m_items);
			return clon;
		}

		public void Solve(Module module, IReferenceResolver importResolver)
		{
			foreach(OrderItem orderItem in Items)
			{
				orderItem.Solve(module, importResolver);
			}
		}

		public void Validate(KBObjectPart part, bool errorsAsWarnings, OutputMessages output)
		{
			foreach (OrderItem orderItem in Items)
			{
				if (orderItem.KBObject == null)
					output.Add(SELDAZOOutput.GetMessage(Message.MessageType(errorsAsWarnings), new Message(Message.AttributeDoesNotExist, orderItem.QualifiedNameString), new SourcePosition(part, orderItem.Position.Line, orderItem.Position.Column)));
			}
		}

		public IEnumerable<EntityReference> GetReferences(KBObject referer)
		{
			foreach (OrderItem orderItem in Items)
			{
				if (orderItem.KBObject != null)
					yield return new EntityReference(referer.Model, referer.Key, orderItem.KBObject.Key, 1, ReferenceType.Hard);
			}
		}
	}

	/// <summary>
	/// Resolves only as an attribute. Direction defaults to ascending, and ToString writes a
	/// descending item in parentheses.
	/// </summary>
	public class OrderItem : Identifier.Attribute
	{
		public readonly bool Ascending;

		public OrderItem(string name, TokenPosition position, bool ascending) : base(name, position)
		{
			Ascending = ascending;
		}

		public OrderItem(string name, TokenPosition position) : this(name, position, true) { }


		public OrderItem(Artech.Genexus.Common.Objects.Attribute attribute, bool ascending) : base(attribute)
		{
			Ascending = ascending;
		}

		public override string ToString()
		{
			if (!Ascending)
			{
				return "(" + QualifiedNameString + ")";
			}

			return QualifiedNameString;
		}
	}
}
