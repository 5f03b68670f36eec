/*
 * Declares the COM IObjectSafety interface by its GUID as an IUnknown-based interface for a hosted
 * control to implement.
 */
using System;
using System.Runtime.InteropServices;

namespace xzwj
{
    /// <summary>
    /// COM 接口 IObjectSafety：浏览器据此认定控件可安全地由脚本调用和初始化
    /// </summary>
    [ComImport]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig makes both methods return their HRESULT as an int instead of raising
        /// exceptions.
        /// </summary>
        [PreserveSig]
        int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions);

        [PreserveSig]
        int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions);
    }
}
