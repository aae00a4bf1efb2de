/*
 * Registers a window for Windows device-interface change notifications through User32's
 * RegisterDeviceNotification, filtered to the USB device interface class GUID. EnableNotifications
 * fills a DEV_BROADCAST_DEVICEINTERFACE filter and returns the registration handle, or IntPtr.Zero
 * if setup throws. The window then receives WM_DEVICECHANGE with DBT_DEVICEARRIVAL or
 * DBT_DEVICEREMOVECOMPLETE codes, which MessageForm handles.
 */
using System;
using System.Runtime.InteropServices;

namespace USBListener
{
    public class USBNotification
    {
        //Windows消息和常量定义
        public const uint WM_DEVICECHANGE = 0x0219;
        public const uint DBT_DEVICEARRIVAL = 0x8000;
        public const uint DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private static string GUID_DEVINTERFACE_USB_DEVICE = "A5DCBF10-6530-11D2-901F-00C04FB951ED";
        private static string GUID_USB_WD_11 = "2fba0441-e808-11d5-84ab-00000050bcaa";
        private static string GUID_USB_FT_15 = "4d1e55b2-f16f-11cf-88cb-001111000030";

        private static string GUID_USB_MH_10 = "c0cf0646-4d57-4445-5630-00c0dfe4c1f3";


        private static uint DBT_DEVTYP_DEVICEINTERFACE = 5;
        private static uint DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;
        private static uint DEVICE_NOTIFY_SERVICE_HANDLE = 0x00000001;
        private static uint DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 0x00000004;


        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, DEV_BROADCAST_DEVICEINTERFACE NotificationFilter, uint Flags);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern uint UnregisterDeviceNotification(IntPtr hHandle);

        public static IntPtr EnableNotifications(IntPtr hHandle)
        {
            try
            {
                Guid guid = new Guid(GUID_DEVINTERFACE_USB_DEVICE);

                DEV_BROADCAST_DEVICEINTERFACE DevBroadcastDeviceInterface = new DEV_BROADCAST_DEVICEINTERFACE();

                // The API reads the filter using dbcc_size, so it is set to the marshalled size of
                // this class, including the trailing name bytes.
                DevBroadcastDeviceInterface.dbcc_size = Marshal.SizeOf(DevBroadcastDeviceInterface);
                DevBroadcastDeviceInterface.dbcc_reserved = 0;
                DevBroadcastDeviceInterface.dbcc_classguid = guid;
                DevBroadcastDeviceInterface.dbcc_devicetype = (int)DBT_DEVTYP_DEVICEINTERFACE;

                // Flag 0 means hHandle is a window handle, so notifications arrive as window
                // messages rather than service control events.
                return RegisterDeviceNotification(hHandle, DevBroadcastDeviceInterface, DEVICE_NOTIFY_WINDOW_HANDLE);
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Expects the handle returned by EnableNotifications, not the window handle.
        /// </summary>
        public static uint DisableNotifications(IntPtr hHandle)
        {
            return UnregisterDeviceNotification(hHandle);
        }

        /// <summary>
        /// Sequential layout follows the native structure; because it is a class, passing it by
        /// value to the API marshals a pointer to it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public byte dbcc_name;
            public byte dbcc_name1;
        }
    }
}
