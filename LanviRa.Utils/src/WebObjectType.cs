/*
 * Describes a web object by its base kind plus a stand-alone flag. It renders as the kind's name
 * with "_SA" appended when stand-alone, so a stand-alone MasterPage gives "MasterPage_SA".
 */
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using System;
namespace LanviRa.Utils
{
	public enum WebFormDefaults
	{
		Responsive,
		FixedWidth
	}
	public enum WebComponentType
	{
		WebPage,
		WebComponent,
		MasterPage,
		SDT,
		Other
	}
	public class WebObjectType
	{
		/// <summary>
		/// Leaves BaseType at WebPage, the enum's zero value, unlike the other constructor, whose
		/// default is Other.
		/// </summary>
		public WebObjectType()
		{
		}
		public WebObjectType(WebComponentType baseType = WebComponentType.Other, bool isStandAlone = false)
		{
			BaseType = baseType;
			IsStandAlone = isStandAlone;
		}
		public WebComponentType BaseType { get; set; }
		public bool IsStandAlone { get; set; }
		public bool IsWebPageOrMasterPage
		{
			get
			{
				return Lists.In(BaseType, new[] { WebComponentType.WebPage, WebComponentType.MasterPage });
			}
		}
		public override string ToString()
		{
			return Enum.GetName(typeof(WebComponentType), BaseType) + (IsStandAlone ? "_SA" : "");
		}
	}
}
