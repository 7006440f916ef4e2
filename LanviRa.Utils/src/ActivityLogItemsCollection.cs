/*
 * Stores the user-defined activity log items of a property as a list, and converts that list to
 * and from the JSON text used to persist it. The collection delegates every IList member to a
 * private List, so order and duplicates are kept. The TypeConverter attribute links the collection
 * to the converter, which reads and writes a JSON object whose ActivityLogItems array holds the
 * items. Conversion covers plain strings and the two string storage types accepted by
 * CanConvertFrom.
 */
using Artech.Common.Properties;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace LanviRa.Utils
{
    [TypeConverter(typeof(ActivityLogItemsCollectionConverter))]
    public class ActivityLogItemsCollection : IList<ActivityLogItem>
    {
        /// <summary>
        /// One shared instance; it is writable, so items added to it are seen by every user of
        /// Empty.
        /// </summary>
        public static readonly ActivityLogItemsCollection Empty = new ActivityLogItemsCollection();

        public override string ToString()
        {
            // The property display shows "(none)" when empty, otherwise each item as
            // "Name:Value;", for example "User:&UserId;Mode:&Mode;".
            if (Count == 0)
            {
                return "(none)";
            }

            StringBuilder builder = new StringBuilder();
            foreach (ActivityLogItem checkName in this)
            {
                builder.Append(checkName.Name);
                builder.Append(":");
                builder.Append(checkName.Value);
                builder.Append(";");
            }
            return builder.ToString();
        }
        #region IList Members

        public ActivityLogItem this[int index] { get => m_items[index]; set => m_items[index] = value; }

        public int Count => m_items.Count;

        public bool IsReadOnly => false;

        public void Add(ActivityLogItem item)
        {
            m_items.Add(item);
        }

        public void Clear()
        {
            m_items.Clear();
        }

        public bool Contains(ActivityLogItem item)
        {
            return m_items.Contains(item);
        }

        public void CopyTo(ActivityLogItem[] array, int arrayIndex)
        {
            m_items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<ActivityLogItem> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        public int IndexOf(ActivityLogItem item)
        {
            return m_items.IndexOf(item);
        }

        public void Insert(int index, ActivityLogItem item)
        {
            m_items.Insert(index, item);
        }

        public bool Remove(ActivityLogItem item)
        {
            return m_items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            m_items.RemoveAt(index);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        #endregion

        private readonly List<ActivityLogItem> m_items = new List<ActivityLogItem>();
    }
    public class ActivityLogItemsCollectionConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only string, KMString and StringStorage are supported, and CanConvertTo reuses the
            // same check.
            return sourceType == typeof(string) || sourceType == typeof(KMString) || sourceType == typeof(StringStorage);
        }

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            return CanConvertFrom(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Null or blank text converts to null instead of an empty collection.
            if (value == null || value.ToString().Trim() == "")
            {
                return null;
            }

            Type valueType = value.GetType();
            if (!this.CanConvertFrom(context, valueType))
                return null;

            ActivityLogItemsCollection result = new ActivityLogItemsCollection();
            // Expects a JSON object such as
            // {"ActivityLogItems":[{"Name":"Mode","Value":"&Mode"}]}; the items are copied in
            // order into a new collection.
            DeserializeAuxClass deserializeObject = JsonConvert.DeserializeObject<DeserializeAuxClass>(value.ToString());
            
            foreach (ActivityLogItem info in deserializeObject.ActivityLogItems)
            {
                result.Add(info);
            }

            return result;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A null value shown as a string displays "(none)", matching ToString for an empty
            // collection.
            if (value == null && destinationType == typeof(string))
            {
                return "(none)";
            }

            var collectionValue = value as ActivityLogItemsCollection;
            if (collectionValue == null)
                return null;

            if (!this.CanConvertTo(context, destinationType))
                return null;

            // The items are copied into a list inside the wrapper class so the JSON has the same
            // shape ConvertFrom reads.
            string resultString = JsonConvert.SerializeObject(new DeserializeAuxClass { ActivityLogItems = new List<ActivityLogItem>(value as ActivityLogItemsCollection) });

            // The JSON text is wrapped in the requested storage type; string and any other
            // accepted destination return the plain text.
            if (destinationType == typeof(KMString))
            {
                return new KMString(resultString);
            }

            if (destinationType == typeof(StringStorage))
            {
                return new StringStorage(resultString);
            }

            return resultString;
        }


        #region Private Class
        private class DeserializeAuxClass
        {
            [JsonProperty("ActivityLogItems")]
            public List<ActivityLogItem> ActivityLogItems;
        }
        #endregion
    }
}
