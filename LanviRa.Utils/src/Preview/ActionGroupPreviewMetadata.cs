/*
 * Plain data for previewing an action group: a caption and a list of items, each naming a variable
 * with a caption and an Image. Items has no default, so it is null until assigned.
 */
using Artech.Genexus.Common.Objects;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview
{
    public class ActionGroupPreviewMetadata
    {
        public string Caption { get; set; }

        public List<ActionGroupItemPreviewMetadata> Items { get; set; }
    }

    public class ActionGroupItemPreviewMetadata
    {

        public string VariableName { get; set; }

        public string Caption { get; set; }

        public Image Image { get; set; }

    }

}
