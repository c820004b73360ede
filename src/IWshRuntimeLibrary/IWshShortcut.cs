/*
 * Declares a COM interop view of a Windows Script Host shortcut object with its full name, target
 * path, working directory and Save method. The DispId and BStr marshalling attributes send each
 * member to the COM object's dispatch IDs. TypeIdentifier marks the interface as an embedded
 * interop type, matched to the COM type by its GUID.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary {
	[Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), DefaultMember("FullName"), ComImport, TypeIdentifier]
	public interface IWshShortcut {
		[DispId(0)]
		string FullName {
			[DispId(0), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// TargetPath and WorkingDirectory can be read and written, while FullName is read-only.
		/// </summary>
		[DispId(0x3ed)]
		string TargetPath {
			[DispId(0x3ed), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(0x3ed), MethodImpl(MethodImplOptions.InternalCall)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(0x3ef)]
		string WorkingDirectory {
			[DispId(0x3ef), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(0x3ef), MethodImpl(MethodImplOptions.InternalCall)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(0x7d1), MethodImpl(MethodImplOptions.InternalCall)]
		void Save();
	}
}
