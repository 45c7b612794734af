using System;
using System.Runtime.InteropServices;

namespace LorvaTor
{
    /// <summary>
    /// The URL security zone manager of Internet Explorer (urlmon). FormReports uses it to map the
    /// report server into the intranet zone. The methods before SetZoneMapping keep the COM
    /// vtable order.
    /// </summary>
    [ComImport]
    [Guid("79eac9ee-baf9-11ce-8c82-00aa004ba90b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInternetSecurityManager
    {
        [PreserveSig]
        int SetSecuritySite(IntPtr pSite);

        [PreserveSig]
        int GetSecuritySite(out IntPtr pSite);

        [PreserveSig]
        int MapUrlToZone([MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, out uint pdwZone, uint dwFlags);

        [PreserveSig]
        int GetSecurityId([MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, IntPtr pbSecurityId, ref uint pcbSecurityId, uint dwReserved);

        [PreserveSig]
        int ProcessUrlAction([MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, uint dwAction, IntPtr pPolicy, uint cbPolicy, IntPtr pContext, uint cbContext, uint dwFlags, uint dwReserved);

        [PreserveSig]
        int QueryCustomPolicy([MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, ref Guid guidKey, out IntPtr ppPolicy, out uint pcbPolicy, IntPtr pContext, uint cbContext, uint dwReserved);

        [PreserveSig]
        int SetZoneMapping(uint dwZone, [MarshalAs(UnmanagedType.LPWStr)] string lpszPattern, uint dwFlags);
    }
}
