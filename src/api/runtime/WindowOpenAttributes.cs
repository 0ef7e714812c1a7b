using System.Collections.Generic;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Window attributes as provided via 'window.open' API.
	/// <para>
	/// Reference: http://www.w3schools.com/jsref/met_win_open.asp
	/// </para>
	/// </summary>
	public class WindowOpenAttributes
	{
		private Dictionary<string, object> _windowAttributes = new Dictionary<string, object>();

		/// <summary>
		/// Value for forced external window behavior via window.open attribute
		/// </summary>
		public const string WindowOpenFeatures = "window.open features";

		private const string WINDOW_ID = "windowId__";

		/// <summary>
		/// Window identifier. Usually identifies a browser tab within an
		/// NWBC session.
		/// </summary>
		public WindowId WindowId
		{
			get
			{
				object windowId;
				// Holds a WindowId object, unlike the parsed features, which are strings or null.
				return _windowAttributes.TryGetValue(WINDOW_ID, out windowId) ? (WindowId) windowId : null;
			}
			set { _windowAttributes[WINDOW_ID] = value; }
		}

		/// <summary>
		/// Notify wether the instance holds any attributes.
		/// </summary>
		internal bool HasAttributes
		{
			get { return _windowAttributes.Count > 0; }
		}

		internal bool ForceExternalInNwbc
		{
			get
			{
				object value;
				// Only the value "true" in any letter case forces external opening; a key with no
				// value counts as false.
				if (_windowAttributes.TryGetValue("forceexternalinnwbc", out value) && ((string) value).IsSet()
				    && ((string) value).ToLowerInvariant().Equals("true"))
					return true;
				return false;
			}
		}

		/// <summary>
		/// Height of popup window
		/// </summary>
		internal int? Height
		{
			get
			{
				object value;
				int height;
				// A missing or non-numeric height yields null rather than zero.
				return _windowAttributes.TryGetValue("height", out value) && int.TryParse((string) value, out height) ? height : null as int?;
			}
		}

		/// <summary>
		/// Width of popup window
		/// </summary>
		internal int? Width
		{
			get
			{
				object value;
				int width;
				return _windowAttributes.TryGetValue("width", out value) && int.TryParse((string) value, out width) ? width : null as int?;
			}
		}

		/// <summary>
		/// Parse a window attributes string as provided within window.open opening.
		/// </summary>
		/// <param name="windowAttributesString">Window attribute string</param>
		/// <returns>Window attribute instance</returns>
		public static WindowOpenAttributes Parse(string windowAttributesString)
		{
			var windowAttributes = new WindowOpenAttributes();
			if (windowAttributesString != null)
			{
				// Both comma and semicolon separate features, so "width=400;height=300" and
				// "width=400,height=300" parse alike.
				var parts = windowAttributesString.Split(new[] {',', ';'});
				foreach (var part in parts)
				{
					// A second '=' in a part is dropped, and a key without '=' is stored with a
					// null value. White space around the key, as in "width=400, height=300", is
					// trimmed.
					var keyvalue = part.Split(new[] {'='});
					var key = keyvalue[0].Trim();
					if (key.IsSet())
					{
						var value = keyvalue.Length > 1 ? keyvalue[1] : null;
						// Keys are lower-cased, so later lookups must use lower-case names; a
						// repeated key keeps its last value.
						windowAttributes._windowAttributes[key.ToLowerInvariant()] = value;
						Log.Verbose("*-*-*-* WindowAttribute: ", key, "=", value);
					}
				}
			}
			return windowAttributes;
		}
	}
}
