/*
 * Declares the COM types through which managed code reaches the Windows Firewall
 * authorized-applications list. An INetFwMgr object yields the local policy, the policy yields the
 * current profile, and the profile yields the collection that adds, removes, looks up and
 * enumerates INetFwAuthorizedApplication entries. Every accessor and method is an InternalCall
 * stub, so the runtime forwards each call to the COM object behind it. TypeIdentifier marks the
 * types as embedded interop types, which the runtime treats as equivalent to other embedded copies
 * of the same types. The enums carry the numeric values for IP version, profile and scope.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
	[TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_VERSION_")]
	public enum NET_FW_IP_VERSION_
	{
		/// <summary>
		/// Members take the values 0 to 3 in order, so NET_FW_IP_VERSION_ANY goes over COM as the
		/// integer 2.
		/// </summary>
		NET_FW_IP_VERSION_V4,
		NET_FW_IP_VERSION_V6,
		NET_FW_IP_VERSION_ANY,
		/// <summary>
		/// MAX is 3, one past the members above it.
		/// </summary>
		NET_FW_IP_VERSION_MAX
	}

	[TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_PROFILE_TYPE_")]
	public enum NET_FW_PROFILE_TYPE_
	{
		/// <summary>
		/// DOMAIN is 0, STANDARD is 1 and CURRENT is 2; INetFwProfile.Type returns a value of this
		/// enum.
		/// </summary>
		NET_FW_PROFILE_DOMAIN,
		NET_FW_PROFILE_STANDARD,
		NET_FW_PROFILE_CURRENT,
		NET_FW_PROFILE_TYPE_MAX
	}

	[TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_SCOPE_")]
	public enum NET_FW_SCOPE_
	{
		/// <summary>
		/// ALL is 0, LOCAL_SUBNET is 1 and CUSTOM is 2; the Scope property of an application reads
		/// and writes these values.
		/// </summary>
		NET_FW_SCOPE_ALL,
		NET_FW_SCOPE_LOCAL_SUBNET,
		NET_FW_SCOPE_CUSTOM,
		NET_FW_SCOPE_MAX
	}

	/// <summary>
	/// COM interop declarations for the Windows Firewall authorized-applications API. The GUIDs and
	/// DispIds must match the type library.
	/// </summary>
	[ComImport]
	[Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050")]
	[TypeIdentifier]
	public interface INetFwAuthorizedApplication
	{
		/// <summary>
		/// Strings cross as BSTRs in both directions. On the setters, In means the value is
		/// marshaled to the COM object only and is not copied back.
		/// </summary>
		[DispId(1)]
		string Name
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		[DispId(2)]
		string ProcessImageFileName
		{
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		[DispId(3)]
		NET_FW_IP_VERSION_ IpVersion
		{
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(4)]
		NET_FW_SCOPE_ Scope
		{
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		/// <summary>
		/// The interface is dual, so calls go by vtable slot: RemoteAddresses is declared before
		/// Enabled, in the order of the COM interface.
		/// </summary>
		[DispId(5)]
		string RemoteAddresses
		{
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		/// <summary>
		/// With no MarshalAs, this bool crosses as a VARIANT_BOOL, the default for COM interface
		/// signatures.
		/// </summary>
		[DispId(6)]
		bool Enabled
		{
			[DispId(6)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(6)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}
	}

	[Guid("644EFD52-CCF9-486C-97A2-39F352570B30")]
	[ComImport]
	[TypeIdentifier]
	public interface INetFwAuthorizedApplications : IEnumerable
	{
		/// <summary>
		/// The interface is dual, so calls go by vtable slot: every member up to the last one used
		/// is declared in the order of the COM interface.
		/// </summary>
		[DispId(1)]
		int Count
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Add passes the application as an interface pointer, while Remove and Item find an entry
		/// by its image file name string.
		/// </summary>
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Add([In][MarshalAs(UnmanagedType.Interface)] INetFwAuthorizedApplication app);

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Remove([In][MarshalAs(UnmanagedType.BStr)] string imageFileName);

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		INetFwAuthorizedApplication Item([In][MarshalAs(UnmanagedType.BStr)] string imageFileName);

		/// <summary>
		/// DispId -4 is the standard COM enumerator; the marshaler exposes the enum variant as
		/// IEnumerator.
		/// </summary>
		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}

	/// <summary>
	/// Only LocalPolicy is declared, so it is the one slot that calls through this interface reach;
	/// it starts the chain that leads to the profile.
	/// </summary>
	[ComImport]
	[Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
	[TypeIdentifier]
	public interface INetFwMgr
	{
		[DispId(1)]
		INetFwPolicy LocalPolicy
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}

	/// <summary>
	/// Only CurrentProfile is declared here as well; the profile it returns gives access to the
	/// settings and the application list.
	/// </summary>
	[Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
	[ComImport]
	[TypeIdentifier]
	public interface INetFwPolicy
	{
		[DispId(1)]
		INetFwProfile CurrentProfile
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}

	[TypeIdentifier]
	[Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
	[ComImport]
	public interface INetFwProfile
	{
		/// <summary>
		/// The interface is dual, so calls go by vtable slot: the members before
		/// AuthorizedApplications are declared in the order of the COM interface.
		/// </summary>
		[DispId(1)]
		NET_FW_PROFILE_TYPE_ Type
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(2)]
		bool FirewallEnabled
		{
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(3)]
		bool ExceptionsNotAllowed
		{
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(4)]
		bool NotificationsDisabled
		{
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(5)]
		bool UnicastResponsesToMulticastBroadcastDisabled
		{
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		/// <summary>
		/// These four getters return interface pointers as plain object, so callers get an untyped
		/// wrapper. They are declared so that AuthorizedApplications keeps its slot.
		/// </summary>
		[DispId(6)]
		object RemoteAdminSettings
		{
			[DispId(6)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(7)]
		object IcmpSettings
		{
			[DispId(7)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(8)]
		object GloballyOpenPorts
		{
			[DispId(8)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(9)]
		object Services
		{
			[DispId(9)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// The collection returned here is where callers list, add or remove authorized
		/// applications for the current profile.
		/// </summary>
		[DispId(10)]
		INetFwAuthorizedApplications AuthorizedApplications
		{
			[DispId(10)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
