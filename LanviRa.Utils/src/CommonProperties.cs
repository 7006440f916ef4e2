/*
 * Wraps an HTMLTag so a caption or click event can be read and written under several alternative
 * names, checking tag properties before custom properties.
 */
namespace LanviRa.Utils
{
	public class CommonProperties
	{
		public const string EnterEventName = "Enter";
		public static bool IsEnterEvent(string EventName)
		{
			return EventName == EnterEventName;
		}

		internal class Property
		{
			readonly HTMLTag m_tag;
			readonly string[] m_keywords;

			internal Property(HTMLTag tag, string[] keywords)
			{
				m_tag = tag;
				m_keywords = keywords;
			}
			/// <summary>
			/// Every keyword is tried among tag properties before any custom property, so for
			/// Caption a caption attribute wins over a CaptionExpression custom property; null
			/// means no keyword is set anywhere.
			/// </summary>
			public string Value
			{
				get
				{
					foreach (string keyword in m_keywords)
					{
						string s = m_tag.GetProperty<string>(keyword);
						if (s != null)
						{
							return s;
						}
					}
					foreach (string keyword in m_keywords)
					{
						string s = m_tag.GetCustomProperty<string>(keyword);
						if (s != null)
						{
							return s;
						}
					}
					return null;
				}
				// The value goes to the Add method of the first store that already holds a
				// non-null value for a keyword; if none does, m_keywords[0] becomes a new tag
				// property.
				set
				{
					foreach (string keyword in m_keywords)
					{
						if (m_tag.GetProperty<string>(keyword)!=null)
						{
							m_tag.AddProperty(keyword, value);
							return;
						}
					}
					foreach (string keyword in m_keywords)
					{
						if (m_tag.GetCustomProperty<string>(keyword) != null)
						{
							m_tag.AddCustomProperty(keyword, value);
							return;
						}
					}
					m_tag.AddProperty(m_keywords[0], value);
				}
			}
		}

		internal class Caption : Property
		{
			internal Caption(HTMLTag tag) : base(tag, new string[] { "caption", "CaptionExpression" })
			{ }
		}


		internal class Event : Property
		{
			internal Event(HTMLTag tag, string PropertyName) : base(tag, new string[] { PropertyName, "onClickEvent", "Event" })
			{ }
			internal Event(HTMLTag tag) : base(tag, new string[] { "onClickEvent", "Event" })
			{ }
		}
	}
}
