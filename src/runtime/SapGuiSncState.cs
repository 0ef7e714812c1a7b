/*
 * Encryption states; Undefined is the zero default, apart from the two others.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum SapGuiSncState
    {
        Undefined,
        NotEncrypted,
        Encrypted
    }
}
