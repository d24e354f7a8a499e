// Stand-in for the SteamVR plug-in and the OpenVR runtime (Valve.VR): a table of tracked devices that
// the host plugs and unplugs, the property reads TrackerManagerV2 makes, and the connection event.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

namespace Valve.VR
{
    public enum ETrackedDeviceClass
    {
        Invalid = 0,
        Controller = 2,
        GenericTracker = 3,
    }

    public enum ETrackedDeviceProperty
    {
        Prop_SerialNumber_String = 1002,
        Prop_RenderModelName_String = 1003,
        Prop_HardwareRevision_String = 1017,
    }

    public enum ETrackedPropertyError
    {
        TrackedProp_Success = 0,
        TrackedProp_BufferTooSmall = 3,
        TrackedProp_UnknownProperty = 4,
        TrackedProp_InvalidDevice = 5,
        TrackedProp_InvalidOperation = 11,
    }

    public enum SteamVR_Input_Sources
    {
        Any = 0,
        LeftHand = 1,
        RightHand = 2,
    }

    /// <summary>
    /// The runtime's device table. Host side: Plug and Unplug.
    /// </summary>
    public static class OpenVR
    {
        // Device indices run from 0 to 63, as in the runtime.
        public const uint k_unMaxTrackedDeviceCount = 64;

        private static readonly CVRSystem system = new CVRSystem();
        private static readonly Dictionary<uint, TrackedDevice> devices = new Dictionary<uint, TrackedDevice>();

        /// <summary>
        /// The VR system; never null here.
        /// </summary>
        public static CVRSystem System
        {
            get { return system; }
        }

        /// <summary>
        /// Host side, not a runtime API: connects a device at this index and sends
        /// DeviceConnected(index, true). A null string is a property that can't be read. The index
        /// must not hold a connected device.
        /// </summary>
        public static void Plug(uint index, string serialNumber, string modelName, ETrackedDeviceClass deviceClass, string hardwareRevision)
        {
            if (index >= k_unMaxTrackedDeviceCount)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "A device index runs from 0 to " + (k_unMaxTrackedDeviceCount - 1) + ".");
            }
            if (IsConnected(index))
            {
                throw new InvalidOperationException("A device is already connected at index " + index + ".");
            }
            TrackedDevice device = new TrackedDevice(deviceClass);
            device.Properties[ETrackedDeviceProperty.Prop_SerialNumber_String] = serialNumber;
            device.Properties[ETrackedDeviceProperty.Prop_RenderModelName_String] = modelName;
            device.Properties[ETrackedDeviceProperty.Prop_HardwareRevision_String] = hardwareRevision;
            device.Connected = true;
            devices[index] = device;
            SteamVR_Events.DeviceConnected.Send((int)index, true);
        }

        /// <summary>
        /// Host side, not a runtime API: disconnects the device at this index and sends
        /// DeviceConnected(index, false). Its properties and class stay readable, as the runtime
        /// keeps them for the index. The index must hold a connected device.
        /// </summary>
        public static void Unplug(uint index)
        {
            if (!IsConnected(index))
            {
                throw new InvalidOperationException("No device is connected at index " + index + ".");
            }
            devices[index].Connected = false;
            SteamVR_Events.DeviceConnected.Send((int)index, false);
        }

        // The device that was plugged at this index (connected or not), or null.
        internal static TrackedDevice GetDevice(uint index)
        {
            devices.TryGetValue(index, out TrackedDevice device);
            return device;
        }

        private static bool IsConnected(uint index)
        {
            TrackedDevice device = GetDevice(index);
            return device != null && device.Connected;
        }

        internal static void ResetStatics()
        {
            devices.Clear();
        }
    }

    // One device that has been plugged at an index.
    internal sealed class TrackedDevice
    {
        internal readonly ETrackedDeviceClass DeviceClass;
        internal readonly Dictionary<ETrackedDeviceProperty, string> Properties = new Dictionary<ETrackedDeviceProperty, string>();
        internal bool Connected;

        internal TrackedDevice(ETrackedDeviceClass deviceClass)
        {
            DeviceClass = deviceClass;
        }
    }

    /// <summary>
    /// The VR system's queries on the device table.
    /// </summary>
    public class CVRSystem
    {
        internal CVRSystem()
        {
        }

        public bool IsTrackedDeviceConnected(uint unDeviceIndex)
        {
            TrackedDevice device = OpenVR.GetDevice(unDeviceIndex);
            return device != null && device.Connected;
        }

        /// <summary>
        /// Writes the property's value into pchValue. Returns the buffer size the value needs,
        /// counting the trailing null as the runtime does (its length + 1), or 0 when there is no
        /// value. Errors: no device at the index gives InvalidDevice; a property with no value gives
        /// UnknownProperty; a value whose size is over unBufferSize gives BufferTooSmall and leaves
        /// pchValue as it was.
        /// </summary>
        public uint GetStringTrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, StringBuilder pchValue, uint unBufferSize, ref ETrackedPropertyError pError)
        {
            TrackedDevice device = OpenVR.GetDevice(unDeviceIndex);
            if (device == null)
            {
                pError = ETrackedPropertyError.TrackedProp_InvalidDevice;
                return 0;
            }
            if (!device.Properties.TryGetValue(prop, out string value) || value == null)
            {
                pError = ETrackedPropertyError.TrackedProp_UnknownProperty;
                return 0;
            }
            uint size = (uint)value.Length + 1;
            if (size > unBufferSize)
            {
                pError = ETrackedPropertyError.TrackedProp_BufferTooSmall;
                return size;
            }
            if (pchValue == null)
            {
                throw new ArgumentNullException(nameof(pchValue));
            }
            pchValue.Clear();
            pchValue.Append(value);
            pError = ETrackedPropertyError.TrackedProp_Success;
            return size;
        }

        /// <summary>
        /// The class of the device plugged at the index, or Invalid when none was.
        /// </summary>
        public ETrackedDeviceClass GetTrackedDeviceClass(uint unDeviceIndex)
        {
            TrackedDevice device = OpenVR.GetDevice(unDeviceIndex);
            return device == null ? ETrackedDeviceClass.Invalid : device.DeviceClass;
        }
    }

    public static class SteamVR_Events
    {
        /// <summary>
        /// An event with two arguments: Listen adds a listener, Remove takes it away, Send calls
        /// them all.
        /// </summary>
        public class Event<T0, T1> : UnityEvent<T0, T1>
        {
            public void Listen(UnityAction<T0, T1> action)
            {
                AddListener(action);
            }

            public void Remove(UnityAction<T0, T1> action)
            {
                listeners.Remove(action);
            }

            public void Send(T0 arg0, T1 arg1)
            {
                Invoke(arg0, arg1);
            }
        }

        /// <summary>
        /// Sent with (device index, connected) when a device connects or disconnects.
        /// </summary>
        public static Event<int, bool> DeviceConnected = new Event<int, bool>();

        internal static void ResetStatics()
        {
            DeviceConnected = new Event<int, bool>();
        }
    }

    /// <summary>
    /// Moves its object with a tracked device; here it only keeps the device index.
    /// </summary>
    public class SteamVR_TrackedObject : MonoBehaviour
    {
        public int index;

        public void SetDeviceIndex(int index)
        {
            this.index = index;
        }
    }

    /// <summary>
    /// Moves its object with a hand's pose; here it only keeps which hand.
    /// </summary>
    public class SteamVR_Behaviour_Pose : MonoBehaviour
    {
        public SteamVR_Input_Sources inputSource;
    }
}

namespace Valve.VR.Extras
{
    // Placeholder so that `using Valve.VR.Extras;` compiles: src uses no type from this namespace.
    internal static class ExtrasPlaceholder
    {
    }
}
