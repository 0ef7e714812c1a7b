/*
 * Exception that marks a runtime path with no implementation yet. Constructing it records the
 * caller's scope and a details string through ShellApiLog, and in debug builds it also writes an
 * error to the log.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.info;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime {
    [Serializable]
    public class RuntimeTodoException : Exception {
        /// <summary>
        /// NoInlining keeps the constructor from being merged into its caller, so the scope lookup
        /// below sees a stable call stack.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RuntimeTodoException() {
            string scopeCurrent = Scope.Current(1);
            string details = "RuntimeTodoException";

            ShellApiLog.Instance.LogMethodCall(scopeCurrent, details);

            if (BasicSystemInformation.IsDebugBuild)
                Log.Error("\r\n+++ *** RUNTIME TODO!! *** +++\r\n" + scopeCurrent);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RuntimeTodoException(string details) {
            string scopeCurrent = Scope.Current(1);
            // The given details get a fixed prefix. Example: "missing mode" is logged as
            // "RuntimeTodoException, missing mode".
            details = "RuntimeTodoException, " + details;

            ShellApiLog.Instance.LogMethodCall(scopeCurrent, details);

            if (BasicSystemInformation.IsDebugBuild)
                Log.Error("\r\n+++ *** RUNTIME TODO!! *** +++ - " + details + "\r\n" + scopeCurrent);
        }
    }
}
