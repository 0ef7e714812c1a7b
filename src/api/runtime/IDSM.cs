using System;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// 对应C++代码里的这么一块:
	/// 
	///  // Interface IDSM  
	///       interface IDSM : IDispatch
	///      {
	///          [id(DISPID_IDSM_REGISTER_ALL_BY_REF), helpstring("")]
	///          HRESULT registerAll (
	///              [in]      BSTR ViewId,
	///              [in]      BSTR key,
	///              [in, optional]  BSTR time_string = NULL);
	///  
	///       [id(DISPID_IDSM_REGISTER_FULL_KEY), helpstring("register full key with timestamp")]
	///       HRESULT registerFullKey(BSTR key, [in, optional] VARIANT time_string);
	///  
	///  
	///       [id(DISPID_IDSM_TERMINATE_ALL), helpstring("Terminate with command or value 0/1")]
	///       HRESULT terminateAll([in, optional]  VARIANT cmdOrBool);
	///  
	///       [id(DISPID_IDSM_TERMINATE_BY_GUSID), helpstring("Terminate with command or value 0/1")]
	///       HRESULT terminateByGUSID([in, optional] VARIANT GUSID, [in, optional]  VARIANT cmdOrBool);
	///  
	///       [id(DISPID_IDSM_TERMINATE_BY_KEY), helpstring("Terminate with command or value 0/1, key argument")]
	///       HRESULT terminateByKey([in, optional] VARIANT skey, [in, optional]  VARIANT cmdOrBool);
	///  
	///       [id(DISPID_IDSM_TERMINATE_BY_ATT_KEY), helpstring("Terminate with command or value 0/1,attribute key argument")]
	///       HRESULT terminateByAttrKey([in, optional] VARIANT akey, [in, optional]  VARIANT cmdOrBool);
	///  
	///  
	///       [id(DISPID_IDSM_TERMINATOR_URL), helpstring("get attribute")]
	///       HRESULT get_terminatorURL (  [out, retval]   BSTR* pVal);
	///  
	///       [id(DISPID_IDSM_ATTRIBUTE_KEY), helpstring("get attribute")]
	///       HRESULT get_attributekey (  [out, retval ] BSTR* pVal);
	///  
	///       [id(DISPID_IDSM_PROCESS_SESSION), helpstring("Processes a new session")]
	///       HRESULT processSession([in, optional]  VARIANT Si, [in, optional]  VARIANT frameRef);
	///  };
	///  
	/// 
	/// </summary>
	public interface IDSM
	{

		/// <summary>
		/// Has no DispId, unlike the other methods here, and gets the default dispatch id.
		/// </summary>
		void registerAll([In] String ViewId, [In] String key,
																 [In, Optional, DefaultParameterValue(null)] String timestamp);

		/// <summary>
		/// The timestamp may be omitted and then arrives as null.
		/// </summary>
		[DispId(1)]
		void registerFullKey([In]String key, [In, Optional, DefaultParameterValue(null)] String timestamp);


		/// <summary>
		/// The terminate methods share ids 20 to 23; cmdOrBool carries a command or a 0/1 value.
		/// </summary>
		[DispId(20)]
		void terminateAll([In, Optional, DefaultParameterValue(null)] Object cmdOrBool);

		[DispId(21)]
		void terminateByGUSID([In, Optional, DefaultParameterValue(null)] Object GUSID,
																		[In, Optional, DefaultParameterValue(null)] Object cmdOrBool);

		[DispId(22)]
		void terminateByKey([In, Optional, DefaultParameterValue(null)] Object skey,
																	[In, Optional, DefaultParameterValue(null)] Object cmdOrBool);

		[DispId(23)]
		void terminateByAttrKey([In, Optional, DefaultParameterValue(null)] Object akey,
																			[In, Optional, DefaultParameterValue(null)] Object cmdOrBool);


		/// <summary>
		/// TerminatorURL and AttributeKey have no DispId.
		/// </summary>
		String TerminatorURL { get; }

		String AttributeKey { get; }

		/// <summary>
		/// processSession has DispId 30, with both arguments optional.
		/// </summary>
		[DispId(30)]
		void processSession([In, Optional, DefaultParameterValue(null)] Object si,
																[In, Optional, DefaultParameterValue(null)] Object frameRef);

		/// <summary>
		/// Raised when AttributeKey takes a new value.
		/// </summary>
		event EventHandler<EventArgs> AttributeKeyChanged;

	}
}
