/*
 * Wraps a transaction attribute that sits on a web form tag so it can serve as a linkable
 * attribute. When the attribute's AutoLink property is off, the constructor builds a SimpleLink
 * from the LinkTo and LinkToParameters properties; otherwise the link stays null until it is
 * assigned through ILink. Other members pass through the attribute's name and model attribute or
 * check the tag's control type.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;

namespace GarmeLin.GarroTix
{
	internal class TransactionAttributeInWebForm : ILinkAttribute
	{
		private readonly TransactionAttribute _trnAttribute;
		private readonly IWebTag _tag;
		private SimpleLink _simpleLink;
		private readonly string _controlToLink;

		public TransactionAttributeInWebForm(TransactionAttribute trnAttribute, IWebTag tag, string controlToLink)
		{
			_trnAttribute = trnAttribute;
			_tag = tag;
			_controlToLink = controlToLink;

			// With Autolink on, or with no LinkTo value, _simpleLink remains null here.
			if (!Autolink)
			{
				var linkTo = _trnAttribute.Properties.GetPropertyValue<KBObjectReference>("LinkTo");
				if (linkTo != null)
				{
					_simpleLink = new SimpleLink(linkTo.GetKBObject(_trnAttribute.Model),
						_trnAttribute.Properties.GetPropertyValue<string>("LinkToParameters"));
				}
			}
		}

		/// <summary>
		/// This needs _simpleLink to be set. Link arguments that are not attribute names in the
		/// model are skipped, and only real attributes are looked up in the transaction structure.
		/// </summary>
		public bool CheckAttributesArgumentsInTransaction(out string attributeNotFound)
		{
			attributeNotFound = string.Empty;
			var argumentsList = _simpleLink.ArgumentsStringList();
			if (argumentsList == null)
				return true;

			foreach (var argument in argumentsList)
			{
				var attribute = Artech.Genexus.Common.Objects.Attribute.Get(_trnAttribute.Model, argument);
				if (attribute != null)
					if (_trnAttribute.Transaction.Structure.GetAttribute(argument) == null)
					{
						attributeNotFound = argument;
						// This stops at the first missing attribute: for arguments A and B with
						// only B absent, it returns false with B.
						return false;
					}
			}
			return true;
		}
		public string ControlToLink
		{
			get
			{
				return _controlToLink;
			}
		}

		public bool Autolink
		{
			get
			{
				// Description attributes never autolink, whatever their property says.
				if (_trnAttribute.IsDescriptionAttribute)
					return false;
				return _trnAttribute.Properties.GetProperty("AutoLink").Value.ToString().ToLower() == "true";
			}
		}

		public CommonLink ILink
		{
			get
			{
				return _simpleLink;
			}

			set
			{
				// Because of the as cast, a CommonLink that is not a SimpleLink is stored as null.
				_simpleLink = value as SimpleLink;
			}
		}

		public CommonLink CreateLinkElement()
		{
			// The new empty SimpleLink is returned but not stored, so each call without a link
			// gives a different instance.
			if (_simpleLink != null)
				return _simpleLink;
			else
				return new SimpleLink();
		}

		public string AttributeName
		{
			get
			{
				return _trnAttribute.Name;
			}
		}

		public Artech.Genexus.Common.Objects.Attribute Attribute
		{
			get
			{
				return _trnAttribute.Attribute;
			}
		}

		public Artech.Genexus.Common.Objects.Attribute GetAttribute()
		{
			return _trnAttribute.Attribute;
		}
		
		public bool Visible
		{
			get
			{
				return true;
			}
		}

		public bool IsControlInfoLinkeable()
		{
			// The tag is linkable only when its ControlType property equals 2.
			if (_tag.Properties.GetPropertyValue<int>("ControlType") == 2)
				return true;
			return false;
		}

		public CommonControlInfo GetControlInfo()
		{
			return null;
		}
	}
}
