using System.Linq;
using UnityEngine;
using Valve.VR;
using Xunit;

public class TrackerTests
{
    private static GameObject Representation(uint index) => TrackerManagerV2.Instance.Trackers[index].Representation;

    /// <summary>
    /// A rotated tracker has the inverted representation, its Models child, and a parent turned 180
    /// degrees about z.
    /// </summary>
    private static bool Rotated(uint index) => Representation(index).name == "invertedTrackerTransform"
        && Representation(index).transform.Find("Models") != null
        && Vector3.Distance(Representation(index).transform.parent.localEulerAngles, new Vector3(0f, 0f, 180f)) < 0.01f;

    [Fact]
    public void TrackersAreFoundShownHiddenAndShownAgainWithTheirSettings()
    {
        Host.Load(1, () => OpenVR.Plug(1, "LHR-1", "vr_tracker_vive_3_0", ETrackedDeviceClass.GenericTracker, "product_rev 2.1.0"));
        Player.Run(0.1f);
        Assert.True(Rotated(1));
        Assert.True(Representation(1).activeInHierarchy);
        GameObject[] settings = LorreNix.SolviraGenerator.Instance.Ui.UiGroups[2].ToArray();
        Assert.NotEmpty(settings);
        // Tracker settings, UI group 2, show under the "Right" panel once a tracker is present.
        Assert.All(settings, s => Assert.True(s.activeInHierarchy && s.transform.parent.name == "Right"));

        // A tracker model reported with the controller class is still taken as a tracker, and it
        // stays unrotated at revision 1.5.0.
        OpenVR.Plug(3, "LHR-3", "{htc}vr_tracker_vive_1_0", ETrackedDeviceClass.Controller, "product_rev 1.5.0");
        Assert.False(Rotated(3));
        Assert.True(Representation(3).activeSelf);

        OpenVR.Unplug(1);
        // Unplugging hides the representation. Plugging the same serial at the same index shows it
        // again without adding an entry.
        Assert.False(Representation(1).activeInHierarchy);
        OpenVR.Plug(1, "LHR-1", "vr_tracker_vive_3_0", ETrackedDeviceClass.GenericTracker, "product_rev 2.1.0");
        Assert.True(Representation(1).activeInHierarchy);
        Assert.Equal(2, TrackerManagerV2.Instance.Trackers.Count);
    }

    [Fact]
    public void TrackerSettingsHideWithoutTrackersAndOtherDevicesAreIgnored()
    {
        Host.Load(1);
        Player.Run(0.1f);
        Assert.All(LorreNix.SolviraGenerator.Instance.Ui.UiGroups[2], s => Assert.False(s.activeSelf));
        // A controller model and an invalid device class are both left out of Trackers, and
        // unplugging one adds nothing.
        OpenVR.Plug(2, "CTRL-2", "vr_controller_vive_1_5", ETrackedDeviceClass.Controller, "product_rev 2.1.0");
        OpenVR.Plug(4, "LHR-4", "vr_tracker_vive_1_0", ETrackedDeviceClass.Invalid, "product_rev 2.1.0");
        OpenVR.Unplug(2);
        Assert.Empty(TrackerManagerV2.Instance.Trackers);
    }

    [Fact]
    public void TheRevisionRuleRotatesNewAndUnreadableRevisionsAndAKnownSerialReconnects()
    {
        Host.Load(1);
        OpenVR.Plug(5, "A", "vr_tracker_vive_3_0", ETrackedDeviceClass.GenericTracker, "ultimateTracker_rev1");
        OpenVR.Plug(6, "B", "vr_tracker_vive_3_0", ETrackedDeviceClass.GenericTracker, null);
        OpenVR.Plug(7, "C", "vr_tracker_vive_3_0", ETrackedDeviceClass.GenericTracker, "product_rev 2.0.9");
        OpenVR.Plug(8, "D", "vr_tracker_vive_3_0", ETrackedDeviceClass.GenericTracker, "no revision");
        // The ultimateTracker revision and a missing revision rotate. "product_rev 2.0.9" and "no
        // revision" stay upright, while 2.1.0 above rotates.
        Assert.True(Rotated(5));
        Assert.True(Rotated(6));
        Assert.False(Rotated(7));
        Assert.False(Rotated(8));

        GameObject shown = Representation(7);
        OpenVR.Unplug(7);
        OpenVR.Plug(9, "C", "vr_tracker_vive_3_0", ETrackedDeviceClass.GenericTracker, "product_rev 2.0.9");
        Assert.False(TrackerManagerV2.Instance.Trackers.ContainsKey(7));
        // A known serial on a new index keeps its representation and drops the old index.
        Assert.Same(shown, Representation(9));
        Assert.True(shown.activeSelf);
        Assert.Equal(9u, TrackerManagerV2.Instance.SerialNumberToIndex("C"));

        // Another tracker at the index of an unplugged one takes that index.
        OpenVR.Unplug(8);
        OpenVR.Plug(8, "E", "vr_tracker_vive_3_0", ETrackedDeviceClass.GenericTracker, "product_rev 1.5.0");
        Assert.Equal(8u, TrackerManagerV2.Instance.SerialNumberToIndex("E"));
        Assert.True(Representation(8).activeSelf);
    }
}
