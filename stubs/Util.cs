// Stand-in for the shell's utility assembly (~.util): the helpers the library calls, doing the
// same work over the .NET Framework.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace com.sap.nw.nwbc.util
{
    public static class StringExtensions
    {
        public static bool IsSet(this string value) => !string.IsNullOrWhiteSpace(value);

        public static bool IsSet(this SecureString value) => value != null && value.Length > 0;

        /// <summary>SHA-512 of the UTF-8 text, as lower-case hex.</summary>
        public static string Sha512(this string value)
        {
            using (var sha = SHA512.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(value ?? "")).Select(b => b.ToString("x2")));
            }
        }

        public static string StripTrailingSlashes(this string value) => value?.TrimEnd('/');

        public static string Replace(this string value, string oldValue, string newValue, StringComparison comparison)
        {
            if (value == null || string.IsNullOrEmpty(oldValue))
                return value;
            var result = new StringBuilder();
            int start = 0, index;
            while ((index = value.IndexOf(oldValue, start, comparison)) >= 0)
            {
                result.Append(value, start, index - start).Append(newValue);
                start = index + oldValue.Length;
            }
            return result.Append(value, start, value.Length - start).ToString();
        }
    }

    public class NwbcException : Exception
    {
        public NwbcException(string message) : base(message) { }
    }

    public static class DebugUtil
    {
        /// <summary>Records an exception that the caller handles by going on.</summary>
        public static void IgnoreException(Exception e, string reason) => trace.Log.Debug("ignored ", e, ": ", reason);
    }

    public static class HttpRequestMethods
    {
        public const string GET = "GET";
        public const string POST = "POST";
        public const string PUT = "PUT";
        public const string HEAD = "HEAD";
    }

    public static class ConvertUtils
    {
        /// <summary>
        /// An absolute URI of the text, with the dots that end a path segment escaped so that they
        /// are kept; null when the text is no absolute URI.
        /// </summary>
        public static Uri CreateUriAndDotEscape(this string url)
        {
            if (!url.IsSet() || !Uri.TryCreate(url.Trim(), UriKind.Absolute, out Uri uri))
                return null;
            if (uri.IsFile || !uri.OriginalString.Contains("."))
                return uri;
            string text = uri.OriginalString.Trim();
            int end = text.IndexOfAny(new[] { '?', '#' });
            string path = end < 0 ? text : text.Substring(0, end);
            int pathStart = path.IndexOf('/', path.IndexOf("//", StringComparison.Ordinal) + 2);
            if (pathStart < 0)
                return uri;
            string escaped = path.Substring(0, pathStart) + string.Join("/", path.Substring(pathStart).Split('/')
                .Select(s => s.EndsWith(".") && s.Trim('.').Length > 0 ? s.Substring(0, s.Length - 1) + "%2E" : s));
            return Uri.TryCreate(escaped + (end < 0 ? "" : text.Substring(end)), UriKind.Absolute, out Uri result) ? result : uri;
        }

        public static NameValueCollection ParseQueryString(string query, bool decode)
        {
            var result = new NameValueCollection();
            foreach (string pair in (query ?? "").TrimStart('?').Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                result.Add(decode ? UrlDecode(name) : name, decode ? UrlDecode(value) : value);
            }
            return result;
        }

        public static string UrlDecode(string value) => value == null ? null : HttpUtility.UrlDecode(value);

        public static string UrlEncode(string value) => value == null ? null : Uri.EscapeDataString(value);
    }

    public static class SystemUtil
    {
        /// <summary>Writes the text to the file, creating the folder first.</summary>
        public static void SaveString(string content, string fileName, string directory)
        {
            if (directory.IsSet())
                Directory.CreateDirectory(directory);
            File.WriteAllText(fileName, content ?? "");
        }
    }

    /// <summary>String values of one registry hive.</summary>
    public class Registry
    {
        private readonly Microsoft.Win32.RegistryKey _root;
        private readonly bool _writable;

        public Registry(Microsoft.Win32.RegistryKey root, bool writable, string view = null)
        {
            _root = root;
            _writable = writable;
        }

        public string GetString(string keyPath, string valueName)
        {
            try
            {
                using (var key = _root.OpenSubKey(keyPath, false))
                    return key?.GetValue(valueName)?.ToString();
            }
            catch (Exception e) when (e is SecurityException || e is IOException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        public void SetString(string keyPath, string valueName, string value)
        {
            if (!_writable)
                throw new InvalidOperationException("registry opened read-only");
            using (var key = _root.CreateSubKey(keyPath))
                key.SetValue(valueName, value);
        }
    }

    /// <summary>A registry of services, keyed by the type they are registered under.</summary>
    public static class ServiceContainerBase
    {
        private static readonly ConcurrentDictionary<Type, object> Services = new ConcurrentDictionary<Type, object>();
        private static readonly ConcurrentDictionary<Type, Lazy<object>> LazyServices = new ConcurrentDictionary<Type, Lazy<object>>();

        public static TService Register<TService>(object service)
        {
            LazyServices.TryRemove(typeof(TService), out _);
            Services[typeof(TService)] = service;
            return (TService)service;
        }

        /// <summary>Registers <typeparamref name="TService"/> to be created when it is first asked for.</summary>
        public static void RegisterLazy<TService>()
        {
            LazyServices[typeof(TService)] = new Lazy<object>(() => Activator.CreateInstance(typeof(TService), true));
        }

        public static TService Get<TService>()
        {
            if (Services.TryGetValue(typeof(TService), out object service))
                return (TService)service;
            if (LazyServices.TryGetValue(typeof(TService), out Lazy<object> lazy))
                return (TService)Services.GetOrAdd(typeof(TService), lazy.Value);
            return default(TService);
        }

        public static void Dispose<TService>()
        {
            LazyServices.TryRemove(typeof(TService), out _);
            if (Services.TryRemove(typeof(TService), out object service))
                (service as IDisposable)?.Dispose();
        }

        /// <summary>Creates the lazily registered service now; true when the service is there.</summary>
        public static bool ResolveDependencies<TService>() => Get<TService>() != null;

        public static void ResolveDependencies()
        {
            foreach (var entry in LazyServices.ToArray())
                Services.GetOrAdd(entry.Key, entry.Value.Value);
        }
    }
}
