/*
 * Three integer constants naming history-tracking choices, numbered 0 to 2.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
    public class HistoryMode
    {
        public const int Track = 0;
        public const int TrackNoDuplicates = 1;
        public const int DontTrack = 2;
    }
}
