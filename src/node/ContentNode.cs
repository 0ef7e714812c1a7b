namespace com.sap.nw.nwbc.model.node
{
    /// <summary>
    /// restricted to specifc contents
    /// </summary>
    public enum ContentNode
    {
        IndexPage,
        NewTabPage,
        EmpyGuiPage,
        NewFioriPage,
        EasyAccessPage,
        FlpHomePage,
        GuiTransactionPage
    }
}
