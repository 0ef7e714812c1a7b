/*
 * Kinds a tab can have; Normal is the zero default value.
 */
using System;

namespace com.sap.nw.nwbc.model.runtime
{
    [Flags]
    public enum TabType
    {
        Normal = 0,
        IndexPage = 1,
        PlusPage = 2,
        ServiceMap = 3,
        FioriHome = 4,
        Wpf = 5
    }
}
