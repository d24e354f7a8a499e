using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valve.VR;
using UnityEngine;
using UnityEngine.Events;

public class TrackerManagerV2 : Singleton<TrackerManagerV2>
{
    // Used to describe different versions of the tracker and compare them
    [Serializable]
    public class Version
    {
        public int major = 0;
        public int minor = 0;
        public int fix = 0;

        public Version(int major = 0, int minor = 0, int fix = 0)
        {
            this.major = major;
            this.minor = minor;
            this.fix = fix;
        }

        // Use to parse a string representing a version
        public static Version Parse(string version)
        {
            try
            {
                // Any part that is not an integer, or fewer than three parts, throws and falls to
                // the catch below; extra parts after the third are ignored. "2.1.3" gives (2, 1,
                // 3).
                var intList = version.Split('.').ToList().Select(x => Int32.Parse(x)).ToList();
                return new Version(intList[0], intList[1], intList[2]);
            }
            catch (Exception e)
            {
                Debug.Log("Can't parse " + version + " as version number");
                // A failed parse never throws to the caller; it yields 0.0.0, which compares lower
                // than every real version.
                return new Version(0, 0, 0);
            }
        }

        // All comparisons operators HERE
        static public bool operator >(Version v1, Version v2)
        {
            return Compare(v1, v2) > 0;
        }
        static public bool operator <(Version v1, Version v2)
        {
            return Compare(v1, v2) < 0;
        }
        static public bool operator >=(Version v1, Version v2)
        {
            return Compare(v1, v2) >= 0;
        }
        static public bool operator <=(Version v1, Version v2)
        {
            return Compare(v1, v2) <= 0;
        }
        /// <summary>
        /// Equality is by value through Compare, so a null operand throws instead of returning
        /// false.
        /// </summary>
        static public bool operator ==(Version v1, Version v2)
        {
            return Compare(v1, v2) == 0;
        }
        static public bool operator !=(Version v1, Version v2)
        {
            return Compare(v1, v2) != 0;
        }

        /// <summary>
        /// Compares major, then minor, then fix, so 1.9.9 is less than 2.0.0. Both arguments must
        /// be non-null, since fields are read directly.
        /// </summary>
        public static int Compare(Version v1, Version v2)
        {
            if (v1.major > v2.major)
                return 1;
            if (v1.major < v2.major)
                return -1;
            if (v1.minor > v2.minor)
                return 1;
            if (v1.minor < v2.minor)
                return -1;
            if (v1.fix > v2.fix)
                return 1;
            if (v1.fix < v2.fix)
                return -1;

            return 0;
        }
    }

    // For event
    [Serializable]
    public class UnityEventGameObject : UnityEvent<GameObject> { }

    // Events to trigger when a (re)connection is found
    public UnityEventGameObject NewTrackerConnected = new UnityEventGameObject();
    public UnityEventGameObject TrackerReconnected = new UnityEventGameObject();

    // Events to trigger when a deconnection is found
    public UnityEventGameObject TrackerDisconnected = new UnityEventGameObject();

    // The Tracker structure. Use to describe all necessary informations of a tracker
    public struct TrackerInfo
    {
        // Is the tracker actually connected?
        public bool Connected;

        // The tracker serial number
        public string SerialNumber;

        // The representation of the tracker. Can be used to disable devices or modify it's appareance
        public GameObject Representation;

        public SteamVR_TrackedObject TrackedObjectComponent;
    }

    // The objects in which the newly created object will be added.
    [Tooltip("The objects in which the newly created object will be added.")]
    [SerializeField]
    private Transform _trackerContainer;

    // The tracker prefab which will be instantiated when a new tracker is connected(containing for example the model of the tracker).
    [Tooltip("The tracker prefab which will be instantiated when a new tracker is connected(containing for example the model of the tracker).")]
    [SerializeField]
    private GameObject _trackerPrefab;

    // All the trackers that are connected or were connected but are not any more
    // OpenvR index -> TrackerInfo
    private Dictionary<uint, TrackerInfo> _trackers = new Dictionary<uint, TrackerInfo>();
    // Tracker SerialNumber -> OpenVR index
    private Dictionary<string, uint> _serialNumberToIndex = new Dictionary<string, uint>();

    // Accessor for trackers variable
    public Dictionary<uint, TrackerInfo> Trackers
    {
        get
        {
            return _trackers;
        }
        set
        {
            _trackers = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _trackers = new Dictionary<uint, TrackerInfo>();
        _serialNumberToIndex = new Dictionary<string, uint>();

        // Configure a method to be triggered whenever the steamVR runtime triggers a deviceConnected event.
        SteamVR_Events.DeviceConnected.Listen(OnDeviceConnected);
    }

    private void OnDestroy()
    {
        SteamVR_Events.DeviceConnected.Remove(OnDeviceConnected);
    }

    // For each OpenVR device check if it's a tracker and if it is call the OnDeviceConnected method.
    public void Start()
    {
        // Every device index is scanned at start.
        for (uint i = 0; i < OpenVR.k_unMaxTrackedDeviceCount; i++)
        {
            var (serialNumber, err) = GetSerialNumber(i);
            if (err == ETrackedPropertyError.TrackedProp_Success)
            {
                var (isTracker, e) = IsTracker(i);
                // A serial number already in the map means the connection event got there first;
                // calling again would try to add the same index and serial twice.
                if (isTracker && !_serialNumberToIndex.ContainsKey(serialNumber)) // Skip if we detect a tracker to avoid endless loop with disconnect/reconnect
                {
                    OnDeviceConnected((int)i, IsDeviceConnected(i));
                }
            }
        }
    }

    // A device can be connected whitout being tracked!
    private static bool IsDeviceConnected(uint openVRIndex)
    {
        return OpenVR.System.IsTrackedDeviceConnected(openVRIndex);
    }

    // Called each time a device is connected/deconnected. Nice way to detect newly connected device and make necessary actions.
    private void OnDeviceConnected(int steamVRIndex, bool connected)
    {
        var system = OpenVR.System;
        if (system == null)
        {
            Debug.LogError("OpenVR system not found but needed.", this);
            return;
        }

        // The event index and the OpenVR index are the same number here, only the type differs.
        uint openVRIndex = (uint)steamVRIndex;

        if (connected) // If the device was connected
        {
            var (isTracker, e) = IsTracker(openVRIndex);
            if (!isTracker)
            {
                return;
            }
            Debug.Log("Tracker got connected at index:" + openVRIndex, this);

            // Get the hardware serial number to estimate if the tracker connected is a new one or a known one
            var (serialNumber, errGetTrackerSerialNumber) = GetSerialNumber(openVRIndex);
            if (errGetTrackerSerialNumber != ETrackedPropertyError.TrackedProp_Success)
            {
                Debug.LogError(String.Format("Cannot get informations about connected tracker. Reason: {0}", errGetTrackerSerialNumber), this);
                return;
            }

            // Retrieve the hardware version of the tracker. rev1 and above have an accelerometer
            var (hardwareRevision, errGetHardwareRevision) = GetProperty(openVRIndex, ETrackedDeviceProperty.Prop_HardwareRevision_String);
            if (errGetHardwareRevision != ETrackedPropertyError.TrackedProp_Success)
            {
                Debug.LogWarning("Cannot get hardwareRevision of connected tracker. Set 'ultimateTracker_rev1'. Reason: " + errGetHardwareRevision);
                // Without a readable revision the tracker is treated as rev1, which takes the
                // rotated-model branch below.
                hardwareRevision = "ultimateTracker_rev1";
            }

            TrackerInfo infos = new TrackerInfo();
            UnityEventGameObject eventToInvoke;

            // If this serial number has already been in history
            if (_serialNumberToIndex.TryGetValue(serialNumber, out uint previousIndex))
            {
                // Load it from history
                infos = _trackers[previousIndex];

                // Re-activate it
                infos.Representation.SetActive(true);

                // Remove placeholder for OpenVR device index and SerialNumber
                _trackers.Remove(_serialNumberToIndex[serialNumber]);
                _serialNumberToIndex.Remove(serialNumber);
                eventToInvoke = TrackerReconnected;
            }
            else
            {
                // Else, create a fresh new tracker. Fill it's informations and create the representation gameObject
                infos.SerialNumber = serialNumber;
                infos.Representation = Instantiate(_trackerPrefab, _trackerContainer);
                infos.Representation.name = _trackerPrefab.name + "_" + serialNumber;
                infos.TrackedObjectComponent = infos.Representation.AddComponent<SteamVR_TrackedObject>();

                //toggle the event that suits as the tracker is new
                eventToInvoke = NewTrackerConnected;

                // Change rotation and layout of the tracker according to hardware version
                Transform models = infos.Representation.transform.Find("Models");

                // Minor flaw with this way of doing : we need to update and know the added rotation since the firmware v2.1
                // This also revert any model patching and use the original one. can be removed in later update, unless the models are changed

                // Parse firmware version
                Version version = new Version(0, 0, 0);
                try
                {
                    // Takes the five characters starting four past "rev", spaces removed; a
                    // revision without "rev", or too short, throws and leaves the version at
                    // 0.0.0.
                    version = Version.Parse(hardwareRevision.Substring(hardwareRevision.IndexOf("rev") + 4, 5).Replace(" ", ""));
                }
                catch (Exception e2) { }

                // The rev1 string is checked by name because it holds no parsable version and
                // would otherwise compare as 0.0.0.
                if (version >= new Version(2, 1, 0) || hardwareRevision == "ultimateTracker_rev1")
                {
                    // Rotate the whole Gameobject
                    GameObject invertedTrackerTransformPivot = new GameObject("invertedTrackerTransform_Pivot");
                    invertedTrackerTransformPivot.transform.SetParent(infos.Representation.transform);
                    invertedTrackerTransformPivot.transform.localPosition = Vector3.zero;
                    // The pivot flips the model half a turn around Z, and the models are put back
                    // under it with their own rotation so the tracker shows the right way up.
                    invertedTrackerTransformPivot.transform.localEulerAngles = new Vector3(0, 0, 180);
                    invertedTrackerTransformPivot.transform.localScale = Vector3.one;

                    GameObject invertedTrackerTransform = new GameObject("invertedTrackerTransform");
                    invertedTrackerTransform.transform.SetParent(invertedTrackerTransformPivot.transform);
                    invertedTrackerTransform.transform.localPosition = Vector3.zero;
                    invertedTrackerTransform.transform.localRotation = Quaternion.identity;
                    invertedTrackerTransform.transform.localScale = Vector3.one;
                    // From here on Representation is the inner child, not the prefab root, so
                    // later SetActive calls and the events act on that child.
                    infos.Representation = invertedTrackerTransform;

                    // Restore needed roation at the beginning of the hierarchy
                    if (models)
                    {
                        models.SetParent(invertedTrackerTransform.transform);
                        models.localPosition = Vector3.zero;
                        models.localEulerAngles = new Vector3(-90, 0, 180);
                    }
                }
            }

            // Do the final tweaks nadd save the new tracker device
            infos.TrackedObjectComponent.SetDeviceIndex(steamVRIndex);
            infos.Connected = true;
            infos.Representation.SetActive(true);

            // A new tracker may take the index of a disconnected one, whose serial is then
            // forgotten.
            if (_trackers.TryGetValue(openVRIndex, out TrackerInfo staleInfos))
                _serialNumberToIndex.Remove(staleInfos.SerialNumber);
            _trackers[openVRIndex] = infos;
            _serialNumberToIndex.Add(infos.SerialNumber, openVRIndex);
            eventToInvoke.Invoke(infos.Representation);
        }
        else
        {
            // The device was disconnected
            Debug.Log("Tracker got disconnected at index:" + openVRIndex, this);
            // Make all the necessary to patch the gameObject for this device
            // Such as disable the tracker gameObject and mark it as disconnected
            if (_trackers.TryGetValue(openVRIndex, out TrackerInfo infos))
            {
                infos.Representation.SetActive(false);
                infos.Connected = false;
                // TrackerInfo is a struct, so the changed copy must be written back into the
                // dictionary.
                _trackers[openVRIndex] = infos;
                TrackerDisconnected.Invoke(infos.Representation);
            }
        }
    }

    // Get the serial number of the specified device
    public static (string serialNumber, ETrackedPropertyError err) GetSerialNumber(uint openVRIndex)
    {
        StringBuilder sb = new StringBuilder(64);
        ETrackedPropertyError err = 0;
        OpenVR.System.GetStringTrackedDeviceProperty(openVRIndex, ETrackedDeviceProperty.Prop_SerialNumber_String, sb, 64, ref err);
        // Returns null as the serial when the property read fails; callers must check err first.
        // Serials longer than the 64-char buffer fail with an error.
        return (err == 0 ? sb.ToString() : null, err);
    }

    // Get the model name of the device
    public static (string, ETrackedPropertyError err) GetRenderModelName(uint openVRIndex)
    {
        ETrackedPropertyError err = 0;
        StringBuilder modelName = new StringBuilder(64);
        OpenVR.System.GetStringTrackedDeviceProperty(openVRIndex, ETrackedDeviceProperty.Prop_RenderModelName_String, modelName, 64, ref err);
        return (err == 0 ? modelName.ToString() : null, err);
    }

    // Detect if the device is a tracker (is it on a the right device class and does it contains the keyword tracker in it's model name)
    public static (bool, ETrackedPropertyError err) IsTracker(uint openVRIndex)
    {
        var trackedDeviceClass = OpenVR.System.GetTrackedDeviceClass(openVRIndex);
        var (deviceModelName, err) = GetRenderModelName(openVRIndex);
        if (err != ETrackedPropertyError.TrackedProp_Success)
        {
            return (false, err);
        }
        // Both the model name and the device class must match; a Controller-class device counts
        // only if its model name contains "tracker".
        return (deviceModelName.Contains("tracker") && (trackedDeviceClass == ETrackedDeviceClass.GenericTracker || trackedDeviceClass == ETrackedDeviceClass.Controller), ETrackedPropertyError.TrackedProp_Success);
    }

    // A bit more convenient way to access a devices OpenVR device index from his serialNumber
    public uint SerialNumberToIndex(string serialNumber)
    {
        // Throws KeyNotFoundException for a serial number that was never connected.
        return _serialNumberToIndex[serialNumber];
    }

    // Little method to collect a device property by catching any possible exception thrown by property getter
    private static (string value, ETrackedPropertyError err) GetProperty(uint openVRIndex, ETrackedDeviceProperty property)
    {
        try
        {
            StringBuilder sb = new StringBuilder(64);
            ETrackedPropertyError err = 0;
            OpenVR.System.GetStringTrackedDeviceProperty(openVRIndex, property, sb, 64, ref err);
            return (err == 0 ? sb.ToString() : null, err);
        }
        catch (Exception e)
        {
            // Any exception from the runtime, including a missing OpenVR system, is reported as
            // InvalidOperation instead of being thrown.
            return (null, ETrackedPropertyError.TrackedProp_InvalidOperation);
        }
    }
}
