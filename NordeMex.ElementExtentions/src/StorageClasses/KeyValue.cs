/*
 * String key-value pairs that serialize to XML through their public fields, with static helpers
 * that treat a List<KeyValue> as a small lookup table. Lookups scan in order and return the first
 * match, so when a key is duplicated only the earliest entry is seen. Lookups and comparisons
 * catch exceptions and return null or false.
 */
using NordeMex.DebugUtilities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NordeMex.ElementExtentions.StorageClasses
{
    public class KeyValue
    {
        /// <summary>
        /// XmlSerializer writes these public fields; the XmlIgnore wrappers expose the same data
        /// without adding a second XML element.
        /// </summary>
        public String Key;

        [XmlIgnore]
        public String KeyPROP { get { return Key; } set { Key = value; } }

        public String Value;

        [XmlIgnore]
        public String ValueKPROP { get { return Value; } set { Value = value; } }

        /// <summary>
        /// Tag is skipped by XML serialization, so it is lost on a save and reload, and Clone does
        /// not copy it.
        /// </summary>
        String tag;
        [XmlIgnore]
        public String Tag { get { return tag; } set { tag = value; } }

        public KeyValue()
        { }

        public KeyValue(string Key, string Value)
        {
            this.Key = Key;
            this.Value = Value;
        }

        /// <summary>
        /// Inserts or updates by key. The list is passed by ref so that a null list is replaced by
        /// a new one the caller sees; the first entry with Key gets the new Value.
        /// </summary>
        public static void AddItem(ref List<KeyValue> list, string Key, string Value)
        {
            if (list == null)
            { list = new List<KeyValue>(); }

            var item = KeyValue.GetItem(list, Key);
            if (item == null)
            {
                list.Add(new KeyValue(Key, Value));
            }
            else
            {
                item.Value = Value;
            }
        }

        /// <summary>
        /// Adds only when no entry has both this key and this value. Adding (a,1) and then (a,2)
        /// gives two entries, and a key-only lookup returns (a,1).
        /// </summary>
        public static void AddItemIfBothUnique(ref List<KeyValue> list, string Key, string Value)
        {
            if (list == null)
            { list = new List<KeyValue>(); }

            var item = KeyValue.GetItem(list, Key, Value);
            if (item == null)
            {
                list.Add(new KeyValue(Key, Value));
            }
        }

        public static KeyValue GetItem(List<KeyValue> list, String Key)
        {
            try
            {
                if (list != null && list.Count > 0)
                {
                    foreach (KeyValue item in list)
                    {
                        if (item.Key == Key)
                        {
                            return item;
                        }
                    }
                }
            }
            catch
            {

            }
            return null;
        }
        public static KeyValue GetItem(List<KeyValue> list, String Key, string Value)
        {
            try
            {
                if (list != null && list.Count > 0)
                {
                    foreach (KeyValue item in list)
                    {
                        if (item.Key == Key && item.Value == Value)
                        {
                            return item;
                        }
                    }
                }
            }
            catch
            {

            }
            return null;
        }



        public static string GetItemValue(List<KeyValue> list, String Key)
        {
            try
            {
                if (list != null && list.Count > 0)
                {
                    foreach (KeyValue item in list)
                    {
                        if (item.Key == Key)
                        {
                            return item.Value;
                        }
                    }
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Convert.ToBoolean gives false for a null string, so a missing key returns false; text
        /// other than True or False in any case throws and also becomes false.
        /// </summary>
        public static bool GetItemValueAsBoolean(List<KeyValue> list, String Key)
        {
            try
            {
                return System.Convert.ToBoolean(GetItemValue(list, Key));
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Checks only the keys of x: for x = {a:1} and y = {a:1, b:2} the result is true. A null x
        /// throws and gives false.
        /// </summary>
        public static bool AreValuesEquals(List<KeyValue> x, List<KeyValue> y)
        {
            try
            {
                foreach (KeyValue item in x)
                {
                    if (item.Value != GetItemValue(y, item.Key))
                    { return false; }
                }

                return true;
            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Clones the given List<KeyValue> oldValue
        /// </summary>
        /// <param name="oldValue"></param>
        /// <returns></returns>
        public static List<KeyValue> Clone(List<KeyValue> oldValue)
        {
            // A null oldValue is logged and gives an empty list; each entry is rebuilt as a new
            // KeyValue.
            List<KeyValue> newValue = new List<StorageClasses.KeyValue>();

            try
            {
                foreach (KeyValue item in oldValue)
                {
                    newValue.Add(new KeyValue(item.Key, item.Value));
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" List<KeyValue> Clone(List<KeyValue> oldValue) ", ex);
            }

            return newValue;
        }
    }
}
