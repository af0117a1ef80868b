/*
 * Holds arbitrary values under string keys and supports insert-or-overwrite and lookup; errors in
 * either operation are logged through DebugUtils instead of thrown. The dictionary is created by
 * the first AddOrRefreshItem call, so a GetValue call before any add fails inside its try and
 * returns null.
 */
namespace NordeMex.ElementExtentions.StorageClasses
{
    using System;
    using System.Collections.Generic;
    using DebugUtilities;

    public class AdditionalObjects
    {
        public Dictionary<string, object> Objects;

        public AdditionalObjects()
        {
        }

        public void AddOrRefreshItem(string key, object value)
        {
            try
            {
                if (Objects == null)
                {
                    Objects = new Dictionary<string, object>();
                }

                if (this.Objects.ContainsKey(key))
                {
                    this.Objects[key] = value;
                }
                else
                {
                    this.Objects.Add(key, value);
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" AddItem(string key, object value)  ", e);
            }
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value, so callers
        /// cannot tell these cases apart.
        /// </summary>
        public object GetValue(string key)
        {
            try
            {
                if (this.Objects.ContainsKey(key))
                {
                    return this.Objects[key];
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetPropertyValue(string key)  ", e, this);
            }

            return null;
        }
    }
}
