/*
 * Wraps a window id string as a value-like key: equality and hashing follow the string. The == and
 * != operators route through object.Equals, which handles null operands before Equals(object)
 * runs.
 */
using System;
using com.sap.nw.nwbc.util;
namespace com.sap.nw.nwbc.model.runtime
{
    public class WindowId
    {
        internal readonly string _id;

        public WindowId(string id)
        {
            _id = id;
        }

        public override string ToString()
        {
            return _id;
        }

        /// <summary>
        /// Two distinct instances are equal only when the other's id passes IsSet and matches this
        /// id. If IsSet rejects it, they differ even when both ids are the same.
        /// </summary>
        public bool Equals(WindowId other)
        {
            if ((object)other == null)
                return false;
            if ((object)this == (object)other)
                return true;
            return other._id.IsSet() && other._id == _id;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;
            if ((object)this == obj)
                return true;
            // An exact type match is required, so an instance of a subclass never equals a
            // WindowId.
            if (obj.GetType() != typeof(WindowId))
                return false;
            return Equals((WindowId)obj);
        }

        public override int GetHashCode()
        {
            // A null id hashes to 0.
            return _id == null ? 0 : _id.GetHashCode();
        }

        public static bool operator ==(WindowId left, WindowId right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(WindowId left, WindowId right)
        {
            return !object.Equals(left, right);
        }
    }
}
