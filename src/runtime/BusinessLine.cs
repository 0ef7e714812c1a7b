namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// For some types of information the application /BC will detect the business line 
    /// </summary>
    public enum BusinessLine
    {
        /// <summary>
        /// Undetected
        /// </summary>
        BL_NONE = 0,
        /// <summary>
        /// Business Suite
        /// </summary>
        BL_BUSINESS_SUITE = 1,
        /// <summary>
        /// Business All in One
        /// </summary>
        BL_BUSINESS_ALL_IN_ONE = 2,
        /// <summary>
        /// BP_SAP
        /// </summary>
        BL_SAP = 3,
        /// <summary>
        /// BP_CLOUD_BB = 99 (cloud for midsize companies 'Business ByDesign')
        /// </summary>
        BL_BUSINESS_BYDESIGN = 99,
        /// <summary>
        /// BP_OTHER= 100
        /// </summary>
        BL_OTHER = 100
    }
}
