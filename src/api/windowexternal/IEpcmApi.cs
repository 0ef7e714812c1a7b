/*
 * Declares the EPCM API that IWindowExternal.epcm hands to script: version and user-agent queries,
 * event subscription and raising, namespaced client data storage, dirty flags, three navigation
 * entry points, and session registration and termination members that the interface itself marks
 * as private. Most optional parameters are objects marshalled as COM VARIANTs with null defaults,
 * so script callers may omit trailing arguments. The dsm property returns an IDSM, and the
 * WindowExternal property, hidden from COM, links back to the owning window external.
 */
using com.sap.nw.nwbc.model.api.runtime;
using System;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
	public interface IEpcmApi : IDisposable, ICloneable
	{
		String getNwbcFeatureBits();

		int getVersion();

		int getLevel();

		int getUAType();

		int getUAVersion();

		int getUAPlatform();

		string getInstanceId();

		string getUniqueWindowId();

		void relaxDocumentDomain();

		object getGlobalHistory();

		/*
		 * EPCM Eventing
		 */

		object subscribeEvent(
			string nameSpace,
			string name,
			[MarshalAs(UnmanagedType.Struct)]
			object parA = null,
			[MarshalAs(UnmanagedType.Struct)]
			object parB = null,
			[MarshalAs(UnmanagedType.Struct)]
			object parC = null);

		/// <summary>
		/// The result is marshalled as a VARIANT; unlike subscribeEvent, namespace and name are
		/// optional objects too, so every argument may be omitted.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		object subscribeEventReliable(
			[MarshalAs(UnmanagedType.Struct)]
			object nameSpace = null,
			[MarshalAs(UnmanagedType.Struct)]
			object name = null,
			[MarshalAs(UnmanagedType.Struct)]
			object parA = null,
			[MarshalAs(UnmanagedType.Struct)]
			object parB = null,
			[MarshalAs(UnmanagedType.Struct)]
			object parC = null);
		/**
		 * Raise epcm event
		 */
		void raiseEvent(string nameSpace,
						string name,
						[Optional, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct)]  object parameters,
						[Optional, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct)]  object sourceId,
						[Optional, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct)]  object bReturnResult,
						[Optional, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct)]  ref object pReturnResult);

		/// <summary>
		/// Takes only namespace and name, with no payload, source or result arguments.
		/// </summary>
		void RaiseHistoricalEvent(
			string nameSpace,
			string name);
		/**
		 * Raise epcm event with result
		 */
		void raiseEventLocal(string nameSpace,
							 string name,
							 [Optional, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct)] object parameters,
							 [Optional, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct)] object sourceId,
							 [Optional, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct)] ref object pReturnResult);

		/// <summary>
		/// Every argument is an optional VARIANT defaulting to null, so a call may pass only a
		/// namespace, or nothing at all.
		/// </summary>
		void unsubscribeEvent(
			[MarshalAs(UnmanagedType.Struct)]
			object nameSpace = null,
			[MarshalAs(UnmanagedType.Struct)]
			object name = null,
			[MarshalAs(UnmanagedType.Struct)]
			object eventListenerId = null);

		/// <summary>
		/// The payload is required here; only sourceId defaults to null.
		/// </summary>
		void raiseOpenerEvent(string nameSpace,
							  string name,
							  object parameters,
							  object sourceId = null);

		/// <summary>
		/// Takes namespace, name and payload, with no source id and no result argument.
		/// </summary>
		void receiveEvent(string nameSpace,
						  string name,
						  object parameters);

		/// <summary>
		/// Same signature as raiseOpenerEvent; this and the original-opener variant below differ
		/// only by name in this interface.
		/// </summary>
		void receiveOpenerEvent(string nameSpace,
								string name,
								object parameters,
								object sourceId = null);

		void receiveOriginalOpenerEvent(string nameSpace,
										string name,
										object parameters,
										object sourceId = null);

		/*
		 * Client Browser Data Storage
		 */

		void storeClientData(
			[MarshalAs(UnmanagedType.BStr)]
			string nameSpace,
			[MarshalAs(UnmanagedType.BStr)]
			string name,
			[MarshalAs(UnmanagedType.BStr)]
			string value);

		/// <summary>
		/// Takes the same namespace and name pair as storeClientData and returns a string
		/// marshalled as a BSTR.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		string loadClientData(
			[MarshalAs(UnmanagedType.BStr)]
			string nameSpace,
			[MarshalAs(UnmanagedType.BStr)]
			string name);

		/// <summary>
		/// Uses the same namespace and name key as storeClientData and loadClientData, with no
		/// value argument.
		/// </summary>
		void deleteClientData(
			[MarshalAs(UnmanagedType.BStr)]
			string nameSpace,
			[MarshalAs(UnmanagedType.BStr)]
			string name);

		/// <summary>
		/// One setter but three getters follow: plain, local and global dirty reads.
		/// </summary>
		void setDirty(bool dirty);

		bool getDirty();

		bool getLocalDirty();
		bool getGlobalDirty();

		bool isWorkProtectDirtyInquiry();

		/// <summary>
		/// Only target is required; mode, window features, window name, history, title, context and
		/// post body are optional VARIANTs defaulting to null.
		/// </summary>
		bool doNavigate(
				string target,
				[MarshalAs(UnmanagedType.Struct)]
				object mode = null,
				[MarshalAs(UnmanagedType.Struct)]
				object winFeatures = null,
				[MarshalAs(UnmanagedType.Struct)]
				object winName = null,
				[MarshalAs(UnmanagedType.Struct)]
				object history = null,
				[MarshalAs(UnmanagedType.Struct)]
				object targetTitle = null,
				[MarshalAs(UnmanagedType.Struct)]
				object context = null,
				[MarshalAs(UnmanagedType.Struct)]
				object postBodyObj = null);

		/// <summary>
		/// Unlike doNavigate, all eleven arguments are optional VARIANTs, the base node name
		/// included.
		/// </summary>
		bool doRelativeNavigate(
				[MarshalAs(UnmanagedType.Struct)]
				object basenodename = null,
				[MarshalAs(UnmanagedType.Struct)]
				object levelsUp = null,
				[MarshalAs(UnmanagedType.Struct)]
				object pnameslist = null,
				[MarshalAs(UnmanagedType.Struct)]
				object mode = null,
				[MarshalAs(UnmanagedType.Struct)]
				object winFeat = null,
				[MarshalAs(UnmanagedType.Struct)]
				object winName = null,
				[MarshalAs(UnmanagedType.Struct)]
				object history = null,
				[MarshalAs(UnmanagedType.Struct)]
				object addParams = null,
				[MarshalAs(UnmanagedType.Struct)]
				object targetTitle = null,
				[MarshalAs(UnmanagedType.Struct)]
				object context = null,
				[MarshalAs(UnmanagedType.Struct)]
				object postBodyObj = null);

		/// <summary>
		/// All six arguments are optional VARIANTs; there is no target string, only system alias,
		/// object name, method name and parameters, plus post body and resolving mode.
		/// </summary>
		bool doObjBasedNavigate(
				[MarshalAs(UnmanagedType.Struct)]
				object systemAlias = null,
				[MarshalAs(UnmanagedType.Struct)]
				object objectName = null,
				[MarshalAs(UnmanagedType.Struct)]
				object obnParms = null,
				[MarshalAs(UnmanagedType.Struct)]
				object methodName = null,
				[MarshalAs(UnmanagedType.Struct)]
				object postBodyObj = null,
				[MarshalAs(UnmanagedType.Struct)]
				object resolvingMode = null);


		/*
		 * PRIVATE METHODS : NOT PART OF PUBLIC INTERFACE 
		 */

		void init(string url);

		/// <summary>
		/// frameRef may be omitted, but sessInfo must be passed even though it is an untyped
		/// VARIANT.
		/// </summary>
		void processSession(
					[MarshalAs(UnmanagedType.Struct)]
					object sessInfo,
					[MarshalAs(UnmanagedType.Struct)]
					object frameRef = null);

		void notifyMonitor(
					[MarshalAs(UnmanagedType.Struct)]
					object sessInfo);

		void registerSession(
					[MarshalAs(UnmanagedType.Struct)]
					object sessInfo);

		/// <summary>
		/// Takes a plain string GUSID, whereas IDSM.terminateByGUSID takes optional objects.
		/// </summary>
		void removeSessionByGUSID(String gusid);

		// on click on system in index page system list!!
		void terminateByGUSID(String gusid);

		/// <summary>
		/// Takes no arguments, whereas IDSM.terminateAll accepts an optional command or flag.
		/// </summary>
		void terminateAll();

		/// <summary>
		/// These three getters return untyped objects, getSize included, leaving conversion to the
		/// caller.
		/// </summary>
		object getAllToArray();

		object getSize();

		object getSAPTop();

		void registerFullKey(string key,
			[Optional, DefaultParameterValue(null), MarshalAs(UnmanagedType.Struct)]
			object tstamp);

		void registerSessionKey(string key);

		void registerAttrKey(string key);

		/// <summary>
		/// Width and height are VARIANTs, so script may pass numbers or strings, as with
		/// IWindowExternal.resizeNwbcPopup.
		/// </summary>
		void nwbcSetPopupSize(
				[MarshalAs(UnmanagedType.Struct)]
				object width,
				[MarshalAs(UnmanagedType.Struct)]
				object height);

		string dalNameSpace
		{
			get;
		}

		object dal
		{
			get;
		}

		/// <summary>
		/// Exposes an IDSM, whose register and terminate methods overlap those above but take
		/// object-typed optional arguments.
		/// </summary>
		IDSM dsm
		{
			get;
		}
		/// <summary>
		/// These get-only integers are named after browser and device families; their values come
		/// from the implementation.
		/// </summary>
		int OTHER
		{
			get;
		}
		int MSIE
		{
			get;
		}
		int NETSCAPE
		{
			get;
		}
		int MOZILLA
		{
			get;
		}
		int OPERA
		{
			get;
		}
		int NOKIA
		{
			get;
		}
		int UP
		{
			get;
		}
		int ERICSSON
		{
			get;
		}
		int MSPIE
		{
			get;
		}
		int PALM
		{
			get;
		}

		/// <summary>
		/// Returns the object that has given rise to this window external instance. This is mainly
		/// relevant for internal purposes.
		/// 
		/// @since NWBC 1.1
		/// @internaluse Not part of the public API.
		/// </summary>
		[ComVisible(false)]
		WindowExternalAbstract WindowExternal { get; set; }
	}
}
