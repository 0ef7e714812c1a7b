/*
 * SNC states: Undefined as the zero default, then NotEncrypted and Encrypted.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public enum SapGuiSncState
	{
		Undefined,
		NotEncrypted,
		Encrypted
	}
}
