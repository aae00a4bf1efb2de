/*
 * Registers a window with Windows so that it receives WM_DEVICECHANGE device-interface
 * notifications for one device interface class, and removes that registration again.
 * EnableNotifications builds a DEV_BROADCAST_DEVICEINTERFACE filter holding the class GUID and
 * passes it, with the window handle, to the native RegisterDeviceNotification. The handle it
 * returns is what DisableNotifications later hands to UnregisterDeviceNotification. The public
 * constants are the message code and the arrival and removal event codes that such a registration
 * delivers to the window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalbeDor
{
    /// <summary>
    /// USB盘监控
    /// </summary>
    public class USBNotification
    {

        /// <summary>
        /// 定义系统消息
        /// </summary>
        public const UInt32 WM_DEVICECHANGE = 0x0219;// we are interested in all msgs

        /// <summary>
        /// USB设备插入事件
        /// </summary>
        public const UInt32 DBT_DEVICEARRIVAL = 0x8000;

        /// <summary>
        /// USB设备拔出事件
        /// </summary>
        public const UInt32 DBT_DEVICEREMOVECOMPLETE = 0x8004;// system detected a physical disconnection

        /// <summary>
        /// Parsed into a Guid in EnableNotifications; a string Guid cannot parse throws
        /// FormatException there, which the catch turns into IntPtr.Zero.
        /// </summary>
        private static string GUID_DEVINTERFACE_USB_DEVICE = "{A5DCBF10-6530-11D2-901F-00C04FB951ED}";

        private static string GUID_USB_WD_11 = "{25dbce51-6c8f-4a72-8a6d-b54c2b4fc835}";

        private static string GUID_USB_FT_15 = "{53f56307-b6bf-11d0-94f2-00a0c91efb8b}";

        private static string GUID_USB_MH_10 = "{53f5630b-b6bf-11d0-94f2-00a0c91efb8b}";

        /// <summary>
        /// Written into dbcc_devicetype so that the filter is read as a device-interface filter,
        /// which makes dbcc_classguid the class being watched.
        /// </summary>
        private static uint DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;// device interface class

        /// <summary>
        /// Flag 0 tells RegisterDeviceNotification that hRecipient is a window handle, so
        /// notifications arrive as WM_DEVICECHANGE messages in that window's message loop.
        /// </summary>
        private static uint DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;// set for RegisterDeviceNotification() function

        private static uint DEVICE_NOTIFY_SERVICE_HANDLE = 0x00000001;// set for RegisterDeviceNotification() function

        /// <summary>
        /// With this flag Windows ignores the filter's class GUID and reports every device
        /// interface class.
        /// </summary>
        private static uint DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 0x00000004;

        /// <summary>
        /// 该结构包含于WM_DEVICECHANGE消息和WM_POWERBROADCAST中应用程序的信息。
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        class DEV_BROADCAST_DEVICEINTERFACE
        {
            /// <summary>
            /// 结构长度
            /// </summary>
            public Int32 dbcc_size;

            /// <summary>
            /// 设备类型
            /// </summary>
            public Int32 dbcc_devicetype;

            /// <summary>
            /// 保留区：Int32 dbcc_reserved;
            /// </summary>
            public Int32 dbcc_reserved;

            /// <summary>
            /// GUID
            /// </summary>
            public Guid dbcc_classguid;

            /// <summary>
            /// 设备名
            /// </summary>
            public Byte dbcc_name;

            /// <summary>
            /// 设备名预留
            /// </summary>
            public Byte dbcc_name1;
        }

        /// <summary>
        /// DEV_BROADCAST_DEVICEINTERFACE_1：此结构用来注册特定设备，如只有注册了此种设备时响应设备变化消息
        /// 声明其调用的是user32.dll下的RegisterDeviceNotification方法
        /// </summary>
        /// <param name="hRecipient"></param>
        /// <param name="NotificationFilter"></param>
        /// <param name="Flags"></param>
        /// <returns></returns>
        #region
        [DllImport(@"user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern IntPtr RegisterDeviceNotification(
                                                        IntPtr hRecipient,
                                                        DEV_BROADCAST_DEVICEINTERFACE NotificationFilter,
                                                        UInt32 Flags
                                                       );
        #endregion

        /// <summary>
        /// 声明其调用的是user32.dll下的UnregisterDeviceNotification方法
        /// </summary>
        /// <param name="hHandle"></param>
        /// <returns></returns>
        #region
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern uint UnregisterDeviceNotification(
                                                        IntPtr hHandle
                                                       );
        #endregion

        /// <summary>
        /// 开启监听
        /// </summary>
        /// <param name="hHandle"></param>
        /// <returns></returns>
        #region Start monitor the USB disk
        public static IntPtr EnableNotifications(IntPtr hHandle)
        {
            try
            {
                IntPtr DevNotfHandle = IntPtr.Zero;
                Guid myGuid = new Guid(GUID_DEVINTERFACE_USB_DEVICE);

                DEV_BROADCAST_DEVICEINTERFACE dp = new DEV_BROADCAST_DEVICEINTERFACE();
                // dbcc_size must equal the marshalled size of the filter, trailing name bytes
                // included: 4+4+4+16+1+1 = 30 bytes of fields before any alignment padding.
                dp.dbcc_size = Marshal.SizeOf(dp);
                dp.dbcc_reserved = 0;
                dp.dbcc_classguid = myGuid;
                dp.dbcc_devicetype = (Int32)DBT_DEVTYP_DEVICEINTERFACE;

                // The filter is a class, so it is marshalled by reference and arrives as the
                // pointer the native function expects. Keep the returned handle:
                // DisableNotifications needs it, not the window handle. Zero means registration
                // failed.
                DevNotfHandle = RegisterDeviceNotification(hHandle, dp, DEVICE_NOTIFY_WINDOW_HANDLE);

                return DevNotfHandle;
            }
            catch (System.Exception ex)
            {
                string result = ex.Message;
                // Any managed exception, such as a GUID that will not parse, gives IntPtr.Zero,
                // the same value a failed native call returns, so callers check one value.
                return IntPtr.Zero;
            }
        }
        #endregion

        /// <summary>
        /// 关闭监听
        /// </summary>
        /// <param name="hHandle"></param>
        /// <returns></returns>
        public static UInt32 DisableNotifications(IntPtr hHandle)
        {
            // Takes the handle that EnableNotifications returned. Windows reports success with a
            // nonzero value and failure with zero.
            return UnregisterDeviceNotification(hHandle);
        }
    }
}
