/*
 * Converts between script-side values and .NET values. GetJsPostBodyForDoNavigate turns a post
 * body into a 'name=value&' form string with escaped values. The body can be a string, a
 * late-bound COM script array or a .NET object array, and is read through reflection or an
 * optional ScriptExecutor. ParseJsObject reads a fixed set of named fields from a dictionary, a
 * COM object or a JSON string. CreateJsArray and CreateJsErrorObject build script objects through
 * the instance returned by a ScriptHandler. They fall back to the .NET array or a JSON string when
 * no handler or instance is available.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.model.query;

namespace com.sap.nw.nwbc.model.runtime
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class JsHelper {

        /// <summary>
        /// Always returns a Postbody, wrapping null when postBodyObj is null or parsing fails. A
        /// string is taken as is, a marshal-by-ref COM object is read by reflection, and an
        /// object[] is serialized further down, replacing whatever the earlier branches set. Names
        /// are appended unescaped while values go through Uri.EscapeDataString, so name a with
        /// value 'x y' becomes "a=x%20y&amp;".
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static async Task<Postbody> GetJsPostBodyForDoNavigate(object postBodyObj, bool isPortalConnection, ScriptExecutor executor = null)
        {
            string postBody = null;
            if (postBodyObj != null)
            {
                // Only a marshal-by-ref COM object takes the late-bound path. Every other value,
                // including object[], falls to the else branch, where the as-cast yields null for
                // a non-string.
                if (!(postBodyObj is string) && postBodyObj.GetType().IsCOMObject && postBodyObj.GetType().IsMarshalByRef)
                {
                    bool isEnumerable = false;
                    try
                    {
                        // This call is only a probe. If invoking DISPID -4 succeeds, the object is
                        // enumerable and the enumerator branch is used; if it throws, the indexed
                        // length/valueOf branch is used. The probe's result is thrown away and
                        // requested again in the enumerator branch.
                        postBodyObj.GetType().InvokeMember("[DispID=-4]", BindingFlags.InvokeMethod, null, postBodyObj, new object[] { });
                        Log.Debug("GetJSPostBodyForDoNavigate: IE version seems to be <= IE8 => use old implementation to parse post body");
                        isEnumerable = true;
                    }
                    catch (Exception)
                    {
                        Log.Debug("GetJsPostBodyForDoNavigate: IE version seems to be greater than IE8 => use new implementation to parse post body");
                    }

                    try
                    {
                        if (!isEnumerable)
                        {
                            // Uses the script array's "length" property as the loop bound. The
                            // cast below throws if the value is not boxed as an int, and the
                            // outer catch then leaves postBody null.
                            object arLength = postBodyObj.GetType().InvokeMember("length", BindingFlags.GetProperty, null, postBodyObj, new object[] { });
                            StringBuilder sb = new StringBuilder();
                            int iterationCount = (int)arLength;
                            for (int idx = 0; idx < iterationCount; idx++)
                            {
                                try
                                {
                                    // Each element is fetched in two late-bound steps. First,
                                    // valueOf(idx) returns an object. On it, a property named
                                    // after the index, such as "3", gives the element whose name
                                    // and value are read. A failure here is logged and skips only
                                    // that element.
                                    object memberValueOf = postBodyObj.GetType().InvokeMember("valueOf", BindingFlags.InvokeMethod, null, postBodyObj, new object[] { idx });
                                    Type memberValueOfType = memberValueOf.GetType();
                                    object indexedMemberValueOf = memberValueOfType.InvokeMember(idx.ToString(), BindingFlags.GetProperty, null, memberValueOf, null);
                                    Type indexedMemberValueOfType = indexedMemberValueOf.GetType();
                                    object memberName = indexedMemberValueOfType.InvokeMember("name", BindingFlags.GetProperty, null, indexedMemberValueOf, new object[] { });
                                    object memberValue = indexedMemberValueOfType.InvokeMember("value", BindingFlags.GetProperty, null, indexedMemberValueOf, new object[] { });
                                    if (memberName != null)
                                    {
                                        sb.Append(memberName).Append('=');
                                    }
                                    if (memberValue != null)
                                    {
                                        sb.Append(Uri.EscapeDataString(memberValue.ToString()));
                                    }
                                    // Every element that gets this far is followed by '&', the
                                    // last included, so two elements give "a=1&b=2&".
                                    if (idx < iterationCount)
                                    {
                                        sb.Append('&');
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.LogException(ex, "HttpRuntime -> EPCM -> doNavigate... parsing postBodyObj parameter with IE9 approach fails");
                                }
                            }
                            postBody = sb.ToString();
                        }
                        else
                        {
                            // The enumerator is requested again because the probe's result was
                            // discarded. A null enumerator leaves postBody null.
                            object enumerator = postBodyObj.GetType().InvokeMember("[DispID=-4]", BindingFlags.InvokeMethod, null, postBodyObj, new object[] { });

                            if (enumerator != null)
                            {
                                object[] empty = new object[] { };
                                Type typeCollectionEnumerator = enumerator.GetType();
                                MethodInfo miGetCurrent = typeCollectionEnumerator.GetMethod("get_Current");
                                MethodInfo miMoveNext = typeCollectionEnumerator.GetMethod("MoveNext");
                                MethodInfo miReset = typeCollectionEnumerator.GetMethod("Reset");
                                // workaround to reset iterator position! (OPTIONAL)
                                miReset.Invoke(enumerator, empty);
                                StringBuilder sb = new StringBuilder();
                                object hasNext = miMoveNext.Invoke(enumerator, empty);
                                // Continues while MoveNext returns a boxed true. A null result
                                // ends the loop. A non-boolean makes CompareTo throw, which the
                                // outer catch logs, leaving postBody null.
                                while (hasNext != null && true.CompareTo(hasNext) == 0)
                                {
                                    // A null current element is skipped without a separator. A
                                    // failure reading its name or value logs and skips only that
                                    // element, and MoveNext is still called, so iteration goes on.
                                    object nameValuePair = miGetCurrent.Invoke(enumerator, empty);
                                    if (nameValuePair != null)
                                    {
                                        Type nameValuePairType = nameValuePair.GetType();
                                        try
                                        {
                                            object memberName = nameValuePairType.InvokeMember("name", BindingFlags.GetProperty, null, nameValuePair, empty);
                                            object memberValue = nameValuePairType.InvokeMember("value", BindingFlags.GetProperty, null, nameValuePair, empty);
                                            if (memberName != null)
                                            {
                                                sb.Append(memberName).Append('=');
                                            }
                                            if (memberValue != null)
                                            {
                                                sb.Append(Uri.EscapeDataString(memberValue.ToString()));
                                            }
                                            sb.Append('&');
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.LogException(ex, "HttpRuntime -> EPCM -> doNavigate... parsing postBodyObj parameter");
                                        }
                                    }
                                    hasNext = miMoveNext.Invoke(enumerator, empty);
                                }
                                postBody = sb.ToString();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure outside the per-element handlers, such as a length that is
                        // not a boxed int, ends here with postBody still null.
                        Log.LogException(ex, "HttpRuntime -> EPCM -> doNavigate... parsing postBodyObj parameter");
                    }

                }
                else // if postBodyObj string - we expect it already to be in expected format, so nothing to do.
                {
                    postBody = postBodyObj as string;
                }

                // JavaScript array serialization: each element provides a name and a value.
                if (postBodyObj is object[])
                {
                    // Dictionary elements are read by their "name" and "value" keys, and a missing
                    // key throws KeyNotFoundException, which faults the returned task. Other
                    // elements are read through the executor's get_name and get_value, awaited one
                    // after the other. A non-dictionary element with no executor contributes only
                    // '&'.
                    var objArray = postBodyObj as object[];
                    StringBuilder stringb = new StringBuilder();
                    foreach (var param in objArray)
                    {
                        object name = null;
                        object value = null;

                        if (param is Dictionary<string, object>)
                        {
                            var pairDictionary = param as Dictionary<string, object>;
                            name = pairDictionary["name"];
                            value = pairDictionary["value"];
                        }
                        else if (executor != null)
                        {
                            name = await executor.Invoke(param, "get_name", new object[] { }, null);
                            value = await executor.Invoke(param, "get_value", new object[] { }, null);
                        }
                        
                        if (name != null)
                        {
                            stringb.Append(name).Append('='); 
                        }
                        if (value != null)
                        {
                            stringb.Append(Uri.EscapeDataString(value.ToString()));
                        }
                        // The separator follows every element, so
                        // {name:a,value:1},{name:b,value:'x y'} gives "a=1&b=x%20y&".
                        stringb.Append('&');
                        name = null;
                    }
                    postBody = stringb.ToString();
                }
                // js array end

                if (isPortalConnection && postBody != null)
                {
                    // Appended only to a non-null body. Built bodies already end in '&', so "a=1&"
                    // becomes "a=1&&UsePost=true&RelativeNavBase=".
                    postBody += "&UsePost=true";
                    postBody += "&RelativeNavBase=";
                }
            }
            return new Postbody(postBody);
        }


        /// <summary>
        ///   general method to create an array
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        internal static object CreateJsArray(object[] ar, ScriptHandler scriptHandler)
        {
            // Null and empty input both give null before the handler is consulted.
            if (ar == null || ar.Length == 0) return null;

            // A null instance returns the input .NET array itself, so callers receive either a
            // script array or object[].
            object targetInstance = scriptHandler.Invoke();

            // in case we do not have a scriptHandler that can create an array -> return the object array :-)
            if (targetInstance == null) return ar;

            Type targetType = targetInstance.GetType();
            try
            {
                // The array is created by evaluating "new Array()" on the instance, then filled
                // with push in input order, so element i of ar lands at index i.
                object jsArrayObj = targetType.InvokeMember("eval", BindingFlags.InvokeMethod, null, targetInstance, new object[] { "new Array()" });

                foreach (object item in ar)
                {
                    jsArrayObj.GetType().InvokeMember("push", BindingFlags.InvokeMethod, null, jsArrayObj, new object[] { item });
                }
                return jsArrayObj;
            }
            catch (Exception ex)
            {
                // On any failure the partly filled array is dropped and null is returned after
                // logging.
                Log.Error("Creation of JSArray fails: ", ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns one entry per requested name, null where no value was found. For a JSON object
        /// string, extra keys are kept as well. Empty names give null. A null jsObject, or a value
        /// that is not a dictionary, marshal-by-ref COM object or string, gives an empty
        /// dictionary. A name listed twice makes Add throw ArgumentException, except where the
        /// parsed JSON object already holds it.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        internal static Dictionary<string, object> ParseJsObject(object jsObject, string[] names)
        {
            if (names.Length == 0) return null;
            Dictionary<string, object> ret = new Dictionary<string, object>();

            // Keys that were not requested are not copied, so names [a,b] over {a:1,c:2} give a:1
            // and b:null.
            var parsedNamesAndValues = jsObject as Dictionary<string, object>;
            if (parsedNamesAndValues != null)
            {
                foreach (var name in names)
                {
                    ret.Add(name, null);
                    if (parsedNamesAndValues.ContainsKey(name))
                    {
                        ret[name] = parsedNamesAndValues[name];
                    }
                }
            }
            else if (jsObject != null && !(jsObject is Dictionary<string, object>))
            {

                Type objType = jsObject.GetType();
                if (objType.IsCOMObject && objType.IsMarshalByRef)
                {

                    foreach (var name in names)
                    {
                        ret.Add(name, null);
                        try
                        {
                            ret[name] = objType.InvokeMember(name, BindingFlags.GetProperty, null, jsObject, new object[] { });
                        }
                        catch (System.Runtime.InteropServices.COMException cex)
                        {
                            // Failures with this one COM error code are skipped without logging,
                            // while any other error is logged. In every case the name keeps the
                            // null entry added before the read, and the loop moves on.
                            if (cex.ErrorCode != -2147352570)
                            {
                                Log.LogException(cex, "HttpRuntime -> ShellApi -> GetOptionalArgsFromJsObject -> try to invoke member with name: " + name);
                            }
                            continue;
                        }
                        catch (Exception eex)
                        {
                            Log.LogException(eex, "HttpRuntime -> ShellApi -> GetOptionalArgsFromJsObject -> try to invoke member with name: " + name);
                            continue;
                        }
                    }
                }
                else
                {
                    if (jsObject is string)
                    {
                        try
                        {
                            // For a JSON string, the parsed object is returned with all of its
                            // keys, plus null entries for requested names it lacks. Invalid JSON,
                            // or JSON that is not an object, gives every requested name as null.
                            var parsedOptArgs = new System.Web.Script.Serialization.JavaScriptSerializer().DeserializeObject(jsObject as string);
                            if (parsedOptArgs is Dictionary<string, object>)
                            {
                                ret = parsedOptArgs as Dictionary<string, object>;
                                foreach (var name in names)
                                {
                                    if (!ret.ContainsKey(name)) ret.Add(name, null);
                                }
                                return ret;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.LogException(ex, "HttpRuntime -> ShellApi -> GetOptionalArgsFromJsObject -> parse JSON string");
                        }
                        // Reached on a parse failure or JSON that is not an object. At this point
                        // ret is still the empty dictionary created above, so each requested name
                        // gets null.
                        foreach (var name in names)
                        {
                            ret.Add(name, null);
                        }
                    }
                }
            }
            return ret;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        internal static object CreateJsErrorObject(Exception exception, ScriptHandler scriptHandler)
        {
            // With no handler the caller receives a string, not a script object. The name field
            // carries the exception's full type name, and description carries its ToString text,
            // which includes the stack trace when present.
            if (scriptHandler == null)
            {
                // The three values are serialized as a JSON object.
                string obj = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(new Dictionary<string, string>
                {
                    { "message", exception.Message }, { "name", exception.GetType().ToString() },
                    { "description", exception.ToString() }
                });
                return obj;
            }

            object targetInstance = scriptHandler.Invoke();
            // A handler that gives no window yields null.
            if (targetInstance == null)
            {
                return null;
            }
            Type targetType = targetInstance.GetType();
            try
            {

                // The Error object is created by invoking Error on the instance with
                // CreateInstance. Message, description and name are then set with the same values
                // as the JSON path. Any failure is logged and null is returned.
                object errorObj = targetType.InvokeMember("Error", BindingFlags.InvokeMethod | BindingFlags.CreateInstance, null, targetInstance, new object[0]);
                errorObj.GetType().InvokeMember("message", BindingFlags.SetProperty, null, errorObj, new object[] { exception.Message });
                errorObj.GetType().InvokeMember("description", BindingFlags.SetProperty, null, errorObj, new object[] { exception.ToString() });
                errorObj.GetType().InvokeMember("name", BindingFlags.SetProperty, null, errorObj, new object[] { exception.GetType().ToString() });
                return errorObj;
            }
            catch (Exception ex)
            {
                Log.Error("Creation of JS Error object fails: ", ex.Message);
            }
            return null;
        }

    }
}
