/*
 * Keeps a per-object set of named values under one lock; other classes use it to attach data to
 * request args, such as the HttpTransfer callback. Reading DynamicProperties returns a copy, and
 * assigning it copies the incoming dictionary before swapping it in, so callers never hold the
 * live dictionary.
 */
using System;
using System.Collections.Generic;

namespace VALMEBEX
{
    [Serializable]
    public abstract class Dynamic : Serializable
    {
        protected Dynamic()
        {
        }

        /// <summary>
        /// Replaced as a whole by the setter and handed out only as copies.
        /// </summary>
        private Dictionary<string, object> _DynamicProperties = new Dictionary<string, object>();
        private Object _DynamicPropertiesLock = new Object();
        public Dictionary<string, object> DynamicProperties
        {
            get
            {
                Dictionary<string, object> dynamicProperties = new Dictionary<string, object>();
                lock (_DynamicPropertiesLock)
                {
                    foreach (string key in _DynamicProperties.Keys)
                    {
                        dynamicProperties[key] = _DynamicProperties[key];
                    }
                }
                return (dynamicProperties);
            }
            // A null assignment clears every value; the copy is built outside the lock, and only
            // the reference swap is locked.
            set
            {
                if (value == null)
                {
                    value = new Dictionary<string, object>();
                }

                Dictionary<string, object> dynamicProperties = new Dictionary<string, object>();
                foreach (string key in value.Keys)
                {
                    dynamicProperties[key] = value[key];
                }
                lock (_DynamicPropertiesLock)
                {
                    _DynamicProperties = dynamicProperties;
                }
            }
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with null; a null key makes
        /// TryGetValue throw.
        /// </summary>
        public object GetDynamicValue(string key)
        {
            object dynamicValue = null;
            lock (_DynamicPropertiesLock)
            {
                if (_DynamicProperties.TryGetValue(key, out dynamicValue) == true)
                {
                    return (dynamicValue);
                }
            }
            return (null);
        }

        /// <summary>
        /// An existing key is overwritten.
        /// </summary>
        public void SetDynamicValue(string key, object value)
        {
            lock (_DynamicPropertiesLock)
            {
                _DynamicProperties[key] = value;
            }
        }

        /// <summary>
        /// True only if the key was present.
        /// </summary>
        public bool UnsetDynamicValue(string key)
        {
            lock (_DynamicPropertiesLock)
            {
                return (_DynamicProperties.Remove(key));
            }
        }
    }
}
