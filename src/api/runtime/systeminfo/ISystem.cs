/*
 * Describes a backend system as a flat set of settable strings covering its identity, host
 * addressing, release levels and two path or URL values.
 */
using System;

namespace com.sap.nw.nwbc.model.api.runtime.systeminfo
{
	public interface ISystem
	{
		string type
		{
			get;
			set;
		}

		string repository
		{
			get;
			set;
		}

		String host
		{
			get;
			set;
		}

		String id
		{
			get;
			set;
		}

		String instance
		{
			get;
			set;
		}

		String service
		{
			get;
			set;
		}

		String release
		{
			get;
			set;
		}

		String release_basis
		{
			get;
			set;
		}

		String trouble_shooting_url
		{
			get;
			set;
		}

		String patch_level
		{
			get;
			set;
		}

		string webgui_path
		{
			get;
			set;
		}
	}
}
