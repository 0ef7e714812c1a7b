/*
 * Checks for exactly one argument naming an existing file, parses that file's whole text with
 * SystemInfo.Parse, and prints five system parameters and each whitelist pattern. Exit code 2
 * means bad usage, 1 means Parse returned null for the document, and 0 means success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.sap.nw.nwbc.model.runtime;
using com.sap.nw.nwbc.model.security;

/// <summary>
/// Reads a system-info document as a back end sends it and prints what the library parsed.
/// Usage: Example system-info.xml
/// </summary>
static class Example
{
    static int Main(string[] args)
    {
        if (args.Length != 1 || !File.Exists(args[0]))
        {
            Console.Error.WriteLine("usage: Example <system-info.xml>");
            return 2;
        }
        SystemInfo info = SystemInfo.Parse(File.ReadAllText(args[0]));
        if (info == null)
        {
            Console.Error.WriteLine("error: " + args[0] + " is not a valid system-info document");
            return 1;
        }
        Console.WriteLine("system id: " + info.GetValue(SystemInfoParamT.SIP_SYSTEM_ID));
        Console.WriteLine("full host: " + info.GetValue(SystemInfoParamT.SIP_FUll_HOST));
        Console.WriteLine("client:    " + info.GetValue(SystemInfoParamT.SIP_CLIENT));
        Console.WriteLine("user:      " + info.GetValue(SystemInfoParamT.SIP_USER));
        Console.WriteLine("language:  " + info.GetValue(SystemInfoParamT.SIP_LANGUAGE));
        // A null WhiteListEntries is swapped for an empty list, so no whitelist lines print and
        // the loop does not throw.
        foreach (WhiteList entry in info.WhiteListEntries ?? new List<WhiteList>())
        {
            Console.WriteLine("whitelist: " + SecurityUtil.FormatWhiteListPattern(entry));
        }
        return 0;
    }
}
