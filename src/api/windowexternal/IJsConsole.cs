/*
 * A dual COM console whose logging methods mirror the browser console API for script; the
 * ConsoleWriteline and ClearConsole events let subscribers observe that output.
 */
using System;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IJsConsole
	{
		void assert(bool test, String message);
		void clear();
		void debug(String message);
		void error(String message);
		void info(String message);
		void log(String message);
		void warn(String message);

		bool EventsRegistered();

		event EventHandler<ConsoleWritelineEventArgs> ConsoleWriteline;
		event EventHandler<EventArgs> ClearConsole;
	}

	/// <summary>
	/// Includes Time and Trace, which have no matching method on IJsConsole; None is zero.
	/// </summary>
	public enum ConsoleLogLevel
	{
		None,
		Assert,
		Debug,
		Error,
		Info,
		Log,
		Time,
		Trace,
		Warn
	}
}
