// Stand-in for the shell's tracing assembly (~.util.trace and ~.util.trace.ambit): the calls the
// library makes, written out as one line each through System.Diagnostics.Trace.
using System;
using System.Diagnostics;
using System.Linq;

namespace com.sap.nw.nwbc.util.trace.ambit
{
    /// <summary>A tracing area; a subclass names the area that a log line belongs to.</summary>
    public class Ambit { }

    public class Verbose : Ambit { }

    public static class Ambits
    {
        public class Runtime : Ambit { }
        public class WebUtil : Ambit { }
    }
}

namespace com.sap.nw.nwbc.util.trace
{
    public static class LogInfrastructure
    {
        public static TraceLevel TraceLevel { get; set; } = TraceLevel.Warning;

        internal static void Write(string level, Type ambit, object[] args)
        {
            string text = string.Concat((args ?? new object[0]).Select(a => a is Exception e ? e.GetType().Name + ": " + e.Message : Convert.ToString(a)));
            Trace.WriteLine(level + " [" + (ambit?.Name ?? "-") + "] " + text);
        }
    }

    public static class Log
    {
        public static void Verbose(params object[] args) => LogInfrastructure.Write("VERBOSE", null, args);
        public static void Debug(params object[] args) => LogInfrastructure.Write("DEBUG", null, args);
        public static void Warn(params object[] args) => LogInfrastructure.Write("WARN", null, args);
        public static void Error(params object[] args) => LogInfrastructure.Write("ERROR", null, args);
        public static void LogException(params object[] args) => LogInfrastructure.Write("EXCEPTION", null, args);
    }

    public static class Log<TAmbit>
    {
        public static void Verbose(params object[] args) => LogInfrastructure.Write("VERBOSE", typeof(TAmbit), args);
        public static void Debug(params object[] args) => LogInfrastructure.Write("DEBUG", typeof(TAmbit), args);
        public static void Warn(params object[] args) => LogInfrastructure.Write("WARN", typeof(TAmbit), args);
        public static void Error(params object[] args) => LogInfrastructure.Write("ERROR", typeof(TAmbit), args);
        public static void LogException(params object[] args) => LogInfrastructure.Write("EXCEPTION", typeof(TAmbit), args);
    }

    /// <summary>Traces the entry and the exit (with the result) of a scope.</summary>
    public class Footprint : IDisposable
    {
        private readonly Type _ambit;
        private readonly string _scope;
        private object _result;

        public Footprint(params object[] args) : this(null, args) { }

        protected Footprint(Type ambit, object[] args)
        {
            _ambit = ambit;
            _scope = Scope.Current(2);
            LogInfrastructure.Write("ENTER", _ambit, new object[] { _scope, " " }.Concat(args ?? new object[0]).ToArray());
        }

        public void SetResult(object result) => _result = result;

        public void Dispose() => LogInfrastructure.Write("EXIT", _ambit, new object[] { _scope, " result=", _result });
    }

    public class Footprint<TAmbit> : Footprint
    {
        public Footprint(params object[] args) : base(typeof(TAmbit), args) { }
    }

    public static class Scope
    {
        /// <summary>The name of the method <paramref name="skipFrames"/> frames above the caller.</summary>
        public static string Current(int skipFrames)
        {
            var method = new StackFrame(skipFrames + 1, false).GetMethod();
            return method == null ? "?" : method.DeclaringType?.Name + "." + method.Name;
        }
    }

    public class ShellApiLog
    {
        public static ShellApiLog Instance { get; } = new ShellApiLog();

        public void LogMethodCall(string scope, string details) => LogInfrastructure.Write("API", null, new object[] { scope, " ", details });
    }
}
