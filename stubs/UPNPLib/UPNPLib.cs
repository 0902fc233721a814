// Stand-in for the interop assembly (UPNPLib) of the Windows UPnP COM library (upnp.dll), which
// is made from the Windows type library and is not served by the package registries. It declares
// the COM interfaces that UpnpMonitor uses (the Windows discovery path), with their Windows IDs
// and their methods in table order up to the last one used; the COM objects are Windows' own.
using System.Runtime.InteropServices;

namespace UPNPLib
{
    /// <summary>
    /// IUPnPDeviceFinder, the interface of the UPnPDeviceFinder object (CLSID
    /// E2085F28-FEB7-404A-B8E7-E659BDEAAA02).
    /// </summary>
    [ComImport, Guid("ADDA3D55-6F72-4319-BFF9-18600A539B10"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface UPnPDeviceFinder
    {
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object FindByType([MarshalAs(UnmanagedType.BStr)] string bstrTypeURI, int dwFlags);

        int CreateAsyncFind([MarshalAs(UnmanagedType.BStr)] string bstrTypeURI, int dwFlags, [MarshalAs(UnmanagedType.IUnknown)] object pUnkDeviceFinderCallback);

        void StartAsyncFind(int lFindData);

        void CancelAsyncFind(int lFindData);
    }

    /// <summary>
    /// IUPnPDevice: a device found by a UPnPDeviceFinder.
    /// </summary>
    [ComImport, Guid("3D44D0D1-98C9-4889-ACD1-F9D674BF2221"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface UPnPDevice
    {
        bool IsRootDevice { get; }
        UPnPDevice RootDevice { get; }
        UPnPDevice ParentDevice { get; }
        bool HasChildren { get; }
        object Children { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        string UniqueDeviceName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string FriendlyName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string Type { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string PresentationURL { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string ManufacturerName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string ManufacturerURL { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string ModelName { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// Implemented by the receiver of a UPnPDeviceFinder's asynchronous search.
    /// </summary>
    [ComImport, Guid("415A984A-88B3-49F3-92AF-0508BEDF0D6C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUPnPDeviceFinderCallback
    {
        void DeviceAdded(int lFindData, [MarshalAs(UnmanagedType.Interface)] UPnPDevice pDevice);

        void DeviceRemoved(int lFindData, [MarshalAs(UnmanagedType.BStr)] string bstrUDN);

        void SearchComplete(int lFindData);
    }

    /// <summary>
    /// Chooses the address family (1 IPv4, 2 IPv6) that a UPnPDeviceFinder searches.
    /// </summary>
    [ComImport, Guid("E3BF6178-694E-459F-A5A6-191EA0FFA1C7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUPnPAddressFamilyControl
    {
        void SetAddressFamily(int dwFlags);
    }

    /// <summary>
    /// Gives the address of a device's description document.
    /// </summary>
    [ComImport, Guid("E7772804-3287-418E-9072-CF2B47238981"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUPnPDeviceDocumentAccess
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDocumentURL();
    }
}
