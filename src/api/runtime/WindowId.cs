/*
 * Wraps a string identifier so that window ids compare and hash by their string value. The
 * operators route through object.Equals, which handles null operands before calling the overrides.
 */
using System;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// NWBC window identifier value type.
	/// </summary>
	public class WindowId
	{
		readonly internal string _id;

		/// <summary>
		/// Create a new window identifier of the specified value.
		/// </summary>
		/// <param name="id">Identifier value</param>
		public WindowId(string id)
		{
			_id = id;
		}

		public override string ToString()
		{
			return _id;
		}

		public bool Equals(WindowId other)
		{
			if ((object) other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			// The other id must also pass IsSet, so two distinct instances whose ids fail that
			// test are unequal even when their strings match.
			return other._id.IsSet() && other._id == _id;
		}

		public override bool Equals(Object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			// This is an exact type check, so an instance of a derived type is never equal to a
			// WindowId.
			if (obj.GetType() != typeof (WindowId)) return false;
			return Equals((WindowId) obj);
		}

		public override int GetHashCode()
		{
			return _id == null ? 0 : _id.GetHashCode();
		}

		public static bool operator ==(WindowId left, WindowId right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(WindowId left, WindowId right)
		{
			return !Equals(left, right);
		}
	}
}
