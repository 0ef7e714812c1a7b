namespace com.sap.nw.nwbc.model.api
{
    /// <summary>
    ///     Identifies a canvas window uniquely.
    ///     Each call to new CanvasWindowId() returns a new one.
    /// </summary>
    public class CanvasWindowId
    {
        /// <summary>
        /// Ids start at 1. The counter is incremented without synchronisation, so the ids are
        /// unique only while instances are created on one thread.
        /// </summary>
        private static int __nextFreeId = 1;

        private readonly int _instanceNumber = __nextFreeId++;

        public override string ToString()
        {
            return "#cw" + _instanceNumber;
        }
    }
}
