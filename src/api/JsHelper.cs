/*
 * Converts between script-side objects of a hosted page and managed values through late-bound
 * reflection calls. GetJsPostBodyForDoNavigate flattens a post body into a URL-encoded query
 * string wrapped in a Postbody; the body can be a string, a COM collection of name/value pairs or
 * an object array. CreateJsArray and CreateJsErrorObject go the other way: they build script
 * objects inside the page window that a ScriptHandler returns, and fall back to managed values or
 * null when there is no window. ParseJsObject reads a fixed list of property names from a COM
 * object, a JSON string or a dictionary into one dictionary. Failures are logged and turned into
 * null or partial results instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using com.sap.nw.nwbc.model.api.runtime;
using System.Web.Script.Serialization;
using System.Reflection;

using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api
{
    [ComVisible(false)]
    public static class JsHelper
    {
        /// <summary>
        /// Returns a Postbody whose text is null for a null argument and for objects that are
        /// neither strings, COM objects nor object arrays. Values are escaped with
        /// Uri.EscapeDataString while names are appended as they are, so name "q" with value "a b"
        /// becomes "q=a%20b".
        /// </summary>
        [ComVisible(false)]
        public static Postbody GetJsPostBodyForDoNavigate(object postBodyObj, bool isPortalConnection,
            ScriptExecutor executor = null)
        {
            string result = null;
            if (postBodyObj != null)
            {
                if (!(postBodyObj is string))
                {
                    var type = postBodyObj.GetType();
                    // Only COM objects that marshal by reference are read as collections here; any
                    // other non-string object, including an object array, leaves result null at
                    // this point and is handled further down.
                    if (type.IsCOMObject && type.IsMarshalByRef)
                    {
                        var skipNewApproach = false;
                        // Probes the collection by invoking the member with dispatch id -4. When
                        // the call succeeds the enumerator path below is taken, and when it throws
                        // the indexed path is used instead.
                        try
                        {
                            type.InvokeMember("[DispID=-4]",
                                BindingFlags.InvokeMethod, null, postBodyObj, new object[] { });
                            Log.Debug(
                                "GetJSPostBodyForDoNavigate: IE version seems to be <= IE8 => use old implementation to parse post body");
                            skipNewApproach = true;
                        }
                        catch (Exception)
                        {
                            Log.Debug(
                                "GetJsPostBodyForDoNavigate: IE version seems to be greater than IE8 => use new implementation to parse post body");
                        }

                        try
                        {
                            if (!skipNewApproach)
                            {
                                // The length value is unboxed straight to int, so a length that is
                                // not a boxed int throws; the outer catch logs it and result stays
                                // null.
                                object length = type.InvokeMember("length",
                                    BindingFlags.GetProperty, null, postBodyObj, new object[] { });
                                var sb = new StringBuilder();
                                for (int i = (int)length, j = 0; j < i; j++)
                                {
                                    try
                                    {
                                        // For index j the item is fetched with valueOf(j), and the
                                        // pair is then read from that item's property named by the
                                        // index, so index 2 reads property "2".
                                        object item = type.InvokeMember("valueOf",
                                            BindingFlags.InvokeMethod, null, postBodyObj, new object[] { j });

                                        var itemType = item.GetType();

                                        object nameValuePair = itemType.InvokeMember(j.ToString(),
                                            BindingFlags.GetProperty, null, item, null);

                                        var nameValuePairType = nameValuePair.GetType();
                                        object name = nameValuePairType.InvokeMember("name",
                                            BindingFlags.GetProperty, null, nameValuePair, new object[] { });
                                        object value = nameValuePairType.InvokeMember("value",
                                            BindingFlags.GetProperty, null, nameValuePair, new object[] { });
                                        if (name != null)
                                        {
                                            sb.Append(name).Append('=');
                                        }
                                        if (value != null)
                                        {
                                            sb.Append(Uri.EscapeDataString(value.ToString()));
                                        }
                                        if (j < i)
                                        {
                                            sb.Append('&');
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // A failing item is logged and skipped, and the loop goes
                                        // on with the next index.
                                        Log.LogException(e,
                                            "HttpRuntime -> EPCM -> doNavigate... parsing postBodyObj parameter with IE9 approach fails");
                                    }
                                }
                                result = sb.ToString();
                            }
                            else
                            {
                                // The same dispatch id as in the probe returns an enumerator. Its
                                // Reset, MoveNext and get_Current methods are looked up by name
                                // and called through reflection, and Reset runs before the first
                                // MoveNext.
                                object enumerator = type.InvokeMember(
                                    "[DispID=-4]",
                                    BindingFlags.InvokeMethod,
                                    null,
                                    postBodyObj,
                                    new object[] { });
                                if (enumerator != null)
                                {
                                    object[] dummy = new object[] { };
                                    var enumeratorType = enumerator.GetType();
                                    MethodInfo get_Current = enumeratorType.GetMethod("get_Current");
                                    MethodInfo MoveNext = enumeratorType.GetMethod("MoveNext");
                                    MethodInfo Reset = enumeratorType.GetMethod("Reset");
                                    Reset.Invoke(enumerator, dummy);
                                    var sb = new StringBuilder();
                                    var next = MoveNext.Invoke(enumerator, dummy);

                                    // The loop continues while MoveNext returns the boolean true;
                                    // a null result ends it.
                                    while (next != null && true.CompareTo(next) == 0)
                                    {
                                        object nameValuePair = get_Current.Invoke(enumerator, dummy);
                                        if (nameValuePair != null)
                                        {
                                            var nameValuePairType = nameValuePair.GetType();
                                            try
                                            {
                                                object name = nameValuePairType.InvokeMember(
                                                    "name", BindingFlags.GetProperty, null, nameValuePair, dummy);
                                                object value = nameValuePairType.InvokeMember(
                                                    "value", BindingFlags.GetProperty, null, nameValuePair, dummy);
                                                if (name != null)
                                                {
                                                    sb.Append(name).Append('=');
                                                }
                                                if (value != null)
                                                {
                                                    sb.Append(Uri.EscapeDataString(value.ToString()));
                                                }
                                                // A '&' follows every pair, so the pairs a=1 and
                                                // b="x y" give "a=1&b=x%20y&".
                                                sb.Append('&');
                                            }
                                            catch (Exception e)
                                            {
                                                Log.LogException(e,
                                                    "HttpRuntime -> EPCM -> doNavigate... parsing postBodyObj parameter");
                                            }
                                        }
                                        next = MoveNext.Invoke(enumerator, dummy);
                                    }

                                    result = sb.ToString();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Both paths assign result only after their loop completes, so any
                            // failure caught here leaves it null.
                            Log.LogException(e, "HttpRuntime -> EPCM -> doNavigate... parsing postBodyObj parameter");
                        }
                    }
                }
                else
                {
                    // A string body is used as it is, with no escaping.
                    result = (postBodyObj as string);
                }

                // An object array replaces whatever result was computed above with a string built
                // from its elements.
                if (postBodyObj is object[])
                {
                    object[] objArray = (postBodyObj as object[]);
                    var sb = new StringBuilder();
                    foreach (object objPair in objArray)
                    {
                        object nameValue = null;
                        object valueValue = null;
                        // An element is read either as a dictionary or, when an executor is given,
                        // through its get_name and get_value calls. A dictionary must hold both
                        // "name" and "value" keys, because the indexer throws otherwise and
                        // nothing here catches it.
                        var pairDictionary = objPair as System.Collections.Generic.Dictionary<string, object>;
                        if (pairDictionary != null)
                        {
                            nameValue = pairDictionary["name"];
                            valueValue = pairDictionary["value"];
                        }
                        else if (executor != null)
                        {
                            nameValue = executor.Invoke(objPair, "get_name", null);
                            valueValue = executor.Invoke(objPair, "get_value", null);
                        }
                        // An element that is neither a dictionary nor readable through an executor
                        // leaves both values null, and only a '&' is added for it.
                        if (nameValue != null)
                        {
                            sb.Append(nameValue).Append('=');
                        }
                        if (valueValue != null)
                        {
                            sb.Append(Uri.EscapeDataString(valueValue.ToString()));
                        }
                        sb.Append('&');
                    }

                    result = sb.ToString();
                }

                // The portal parameters are appended only when some body text exists; a null
                // result stays null.
                if (isPortalConnection && (result != null))
                {
                    result += "&UsePost=true";
                    result += "&RelativeNavBase=";
                }
            }
            return new Postbody(result);
        }

        [ComVisible(false)]
        internal static object CreateJsArray(object[] ar, ScriptHandler scriptHandler)
        {
            // Null and empty input both give null, before the handler is asked for a window.
            if (ar == null || ar.Length == 0)
            {
                return null;
            }
            object window = scriptHandler.Invoke();
            if (window == null)
            {
                // Without a window the managed array itself is returned, so callers may receive
                // either a script array or an object[].
                return ar;
            }
            Type typeWindow = window.GetType();
            try
            {
                // A fresh script array is created by evaluating "new Array()" in the window and
                // filled with push in input order. If any step throws, the error is logged and
                // null is returned rather than a partly filled array.
                object jsArray = typeWindow.InvokeMember("eval",
                    BindingFlags.InvokeMethod, null, window, new object[] { "new Array()" });
                foreach (object item in ar)
                {
                    jsArray.GetType().InvokeMember("push",
                        BindingFlags.InvokeMethod, null, jsArray, new object[] { item });
                }
                return jsArray;
            }
            catch (Exception e)
            {
                Log.Error("Creation of JSArray fails: ", e.Message);
            }
            return null;
        }

        [ComVisible(false)]
        internal static Dictionary<string, object> ParseJsObject(object jsObject, string[] names)
        {
            // An empty name list gives null; a null list throws on the Length access.
            if (names.Length == 0)
            {
                return null;
            }
            // Some inputs skip every branch below and yield an empty dictionary rather than one
            // with the names set to null. These are a null jsObject and a non-dictionary object
            // that is neither a by-reference COM object nor a string.
            Dictionary<string, object> result = new Dictionary<string, object>();
            if ((jsObject != null) && !(jsObject is Dictionary<string, object>))
            {
                Type type = jsObject.GetType();
                // For a COM object each name is first added with null, so it is present in the
                // result even when reading its property fails.
                if (type.IsCOMObject && type.IsMarshalByRef)
                {
                    foreach (string item in names)
                    {
                        result.Add(item, null);
                        try
                        {
                            result[item] = type.InvokeMember(item,
                                BindingFlags.GetProperty, null, jsObject, new object[] { });
                        }
                        catch (COMException e)
                        {
                            // COM errors carrying this one code are not logged; any other failure
                            // is logged. In both cases the name keeps its null value.
                            if (e.ErrorCode != -2147352570)
                            {
                                Log.LogException(e,
                                    "HttpRuntime -> ShellApi -> GetOptionalArgsFromJsObject -> try to invoke member with name: " +
                                    item);
                            }
                            continue;
                        }
                        catch (Exception e)
                        {
                            Log.LogException(e,
                                "HttpRuntime -> ShellApi -> GetOptionalArgsFromJsObject -> try to invoke member with name: " +
                                item);
                            continue;
                        }
                    }
                }
                else if (jsObject is string)
                {
                    try
                    {
                        // A JSON object string yields the deserialized dictionary itself,
                        // including keys that are not in names, with any missing requested names
                        // added as null.
                        var serializer = new JavaScriptSerializer();
                        var deserializedObj = serializer.DeserializeObject(jsObject as string);
                        if (deserializedObj is Dictionary<string, object>)
                        {
                            result = (deserializedObj as Dictionary<string, object>);
                            foreach (string item in names)
                            {
                                if (!result.ContainsKey(item))
                                {
                                    result.Add(item, null);
                                }
                            }
                            return result;
                        }
                    }
                    catch (Exception e)
                    {
                        Log.LogException(e, "HttpRuntime -> ShellApi -> GetOptionalArgsFromJsObject -> parse JSON string");
                    }
                    // JSON that did not parse or was not an object gives every requested name as null.
                    foreach (string item in names)
                    {
                        result.Add(item, null);
                    }
                }
            }
            // Reached for dictionary input, and also when the JSON did not parse or was not an
            // object. In the second case dict is null and the requested names added above stay null.
            var dict = (jsObject as Dictionary<string, object>);
            // Dictionary input is copied name by name, so only the requested names appear in the
            // result, and names absent from the input map to null.
            if (dict != null)
            {
                foreach (string item in names)
                {
                    result.Add(item, null);
                    if (dict.ContainsKey(item))
                    {
                        result[item] = dict[item];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Converts a managed exception into a script Error object in the page window. Without a
        /// script handler it returns a JSON string instead, and it returns null when the handler
        /// gives no window or creating the Error object fails.
        /// </summary>
        [ComVisible(false)]
        internal static object CreateJsErrorObject(Exception exception, ScriptHandler scriptHandler)
        {
            if (scriptHandler == null)
            {
                // The three values are serialized as a JSON object.
                return new JavaScriptSerializer().Serialize(new Dictionary<string, string>
                {
                    { "message", exception.Message }, { "name", exception.GetType().ToString() },
                    { "description", exception.ToString() }
                });
            }
            // A handler that gives no window, e.g. before the page has loaded, yields null.
            object window = scriptHandler.Invoke();
            if (window == null)
            {
                return null;
            }
            Type typeWindow = window.GetType();
            try
            {
                // Error is invoked on the window as a constructor. Message, description and name
                // are then set on the new object from the exception's message, its full text and
                // its type name.
                var jsError = typeWindow.InvokeMember("Error",
                    BindingFlags.InvokeMethod | BindingFlags.CreateInstance, null, window, new object[] { });
                jsError.GetType().InvokeMember("message",
                    BindingFlags.SetProperty, null, jsError, new object[] { exception.Message });
                jsError.GetType().InvokeMember("description",
                    BindingFlags.SetProperty, null, jsError, new object[] { exception.ToString() });
                jsError.GetType().InvokeMember("name",
                    BindingFlags.SetProperty, null, jsError, new object[] { exception.GetType().ToString() });
                return jsError;
            }
            catch (Exception e)
            {
                Log.Error("Creation of JS Error object fails: ", e.Message);
            }
            return null;
        }
    }
}
