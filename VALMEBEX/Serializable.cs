using System;

namespace VALMEBEX
{
//! %VALMEBEX utility for advanced object serialization
/*! This is the base class for serializable class.
        Derive from this class to let Serializer cache the JSON data of the object.
*/
    [Serializable]
    public abstract class Serializable
    {
        /// <summary>
        /// Cached JSON text of this object. It is only read by Serializer while IsSerialized is
        /// true and IsDirty is false.
        /// </summary>
        private string _Serialized;

        //! Protected class constructor
        protected Serializable()
        {
            IsSerialized = false;
            // A new object has no cache, so the first SerializeObjectFast call always builds its
            // JSON.
            IsDirty = false;
        }

        //! Is cleared after each serialization.
        protected internal bool IsDirty { get; set; }

        //! Is true if object was serialized.
        internal bool IsSerialized { get; set; }

        //! Returns serialized data; setting it marks object as serialized and clean
        internal string Serialized {
            get { return _Serialized; }
            // Storing the text also marks the object clean, so any IsDirty value set before this
            // assignment is lost.
            set { _Serialized = value;
                IsSerialized = true;
                IsDirty = false;
            }
        }

    }//class
}//ns
