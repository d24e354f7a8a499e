using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using I2.Loc;
using LorreNix;
using LorreNix.Menu;
using LorreNix.QLM;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu scene that example/ builds, behind the licence gate.
/// </summary>
public class MenuTests
{
    private static MainMenu Menu() => Host.Find<MainMenu>();

    private static void Click(string path) => Menu().transform.Find(path).GetComponent<Button>().onClick.Invoke();

    private static SolviraGeneratorUI Settings() => SolviraGenerator.Instance.Ui;

    [Fact]
    public void TheLicenceButtonShowsTheFormAgainAndNothingUnlocks()
    {
        // The manager is kept but disabled before the first frame, so its check never runs.
        Player.Reset();
        // Scenes take build indexes in the order they are added: Menu is 0, Game is 1.
        Player.AddScene("Menu", () =>
        {
            Scenes.BuildMenu();
            Host.Find<QLMLicenseManager>().enabled = false;
        });
        Player.AddScene("Game", Scenes.BuildGame);
        SceneManager.LoadScene(0);
        // Captures everything logged during the frames, so the licence flow can be checked from
        // its messages.
        string log = Host.Output(() =>
        {
            Player.Frame();
            Click("Buttons/Licence");
            Player.Run(0.1f);
        });
        Assert.Contains("[QLM] Licence form shown for product \"Piano\"; closed with no key.", log);
        Assert.DoesNotContain("key found", log);
        Assert.False(Host.Find<QLMLicenseManager>().SolviraLicenseChecker.CheckForLicense());
        // Closing the form with no key neither quits nor leaves the menu scene.
        Assert.False(Player.HasQuit);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void TheMainMenuShowsNameVersionLogoAndUdiInEnglishAndFrench()
    {
        Host.Load(0);
        MainMenu menu = Menu();
        SoftwareInformations info = Host.Find<SoftwareInformations>();
        Assert.Equal(info.softwareName_EN, menu.text_softwareName.text);
        Assert.Equal("Version 1.0.0", menu.text_softwareVersion.text);
        Assert.Same(info.softwareLogo_EN, menu.sprite_logo.sprite);
        Assert.Equal("UDI : PIANO-0001 - v1.0.0", menu.text_productUID.text);

        // The French name is set before the switch, and the next frame picks it up.
        info.softwareName_FR = "Piano (FR)";
        LocalizationManager.CurrentLanguage = "French";
        Player.Frame();
        Assert.Equal("Piano (FR)", menu.text_softwareName.text);
        Assert.Same(info.softwareLogo_FR, menu.sprite_logo.sprite);
        Assert.NotSame(info.softwareLogo_EN, menu.sprite_logo.sprite);
        // The UDI label is localized as well as the name and logo.
        Assert.Equal("IUD : PIANO-0001 - v1.0.0", menu.text_productUID.text);
    }

    [Fact]
    public void TheMainMenuAddsMenusAndShortcutsFromItsTemplatesAndRemovesOneByName()
    {
        Host.Load(0);
        MainMenu menu = Menu();
        menu.AddNewMenu("Extra");
        menu.AddNewShortcuts("Keys");
        // Added menus and shortcuts go after the template ones, in call order.
        Assert.Equal(new[] { "Settings", "Shortcuts", "Extra", "Keys" }, menu.GetMenus());
        foreach (string name in new[] { "Extra", "Keys" })
        {
            Transform button = menu.content_button.Find("Button_" + name);
            Assert.Equal(name, button.GetChild(0).GetComponent<Text>().text);
            Assert.NotNull(button.GetComponent<UI_Button>());
            Assert.NotNull(menu.content_panel.Find("Panel_" + name).GetComponent<Image>());
        }

        menu.RemoveMenu("Extra");
        Assert.Equal(new[] { "Settings", "Shortcuts", "Keys" }, menu.GetMenus());
        Assert.Null(menu.content_button.Find("Button_Extra"));
        Assert.Null(menu.content_panel.Find("Panel_Extra"));
        // Removing one entry keeps the order of the buttons and panels that remain.
        Assert.Equal(new[] { "Button_Settings", "Button_Shortcuts", "Button_Keys" }, menu.content_button.Cast<Transform>().Select(t => t.name));
        Assert.Equal(new[] { "Panel_Settings", "Panel_Shortcuts", "Panel_Keys" }, menu.content_panel.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void ATabClickShowsItsPanelHidesTheOthersAndTheTabsTakeTheirColours()
    {
        Host.Load(0);
        Transform panels = Menu().content_panel;
        UI_Button settings = Menu().content_button.GetChild(0).GetComponent<UI_Button>();
        UI_Button shortcuts = Menu().content_button.GetChild(1).GetComponent<UI_Button>();
        Color Shown(UI_Button b) => b.GetComponent<Image>().color;
        Assert.True(panels.Find("Panel_Settings").gameObject.activeSelf);
        Assert.False(panels.Find("Panel_Shortcuts").gameObject.activeSelf);

        shortcuts.GetComponent<Button>().onClick.Invoke();
        Player.Frame();
        Assert.False(panels.Find("Panel_Settings").gameObject.activeSelf);
        Assert.True(panels.Find("Panel_Shortcuts").gameObject.activeSelf);
        Assert.Equal(shortcuts.colorActive, Shown(shortcuts));
        Assert.Equal(settings.color, Shown(settings));

        settings.OnPointerEnter(null);
        shortcuts.OnPointerEnter(null);
        Player.Frame();
        Assert.Equal(settings.colorHover, Shown(settings));
        // The active tab keeps its active colour while hovered.
        Assert.Equal(shortcuts.colorActive, Shown(shortcuts));
        settings.OnPointerExit(null);
        Player.Frame();
        Assert.Equal(settings.color, Shown(settings));

        settings.GetComponent<Button>().onClick.Invoke();
        Player.Frame();
        Assert.True(panels.Find("Panel_Settings").gameObject.activeSelf);
        Assert.False(panels.Find("Panel_Shortcuts").gameObject.activeSelf);
        Assert.Equal(settings.colorActive, Shown(settings));
        // The shortcuts tab was never exited, so once inactive it shows its hover colour.
        Assert.Equal(shortcuts.colorHover, Shown(shortcuts));
    }

    [Fact]
    public void TheShortcutArrowsPageThroughThePagesAndHideAtEitherEnd()
    {
        Host.Load(0);
        Click("LeftPanel/Button_Shortcuts");
        Player.Run(0.04f);
        UI_Raccourcis pages = Host.Find<UI_Raccourcis>();
        // One mark per page, x when shown, then each arrow that is visible.
        string Shown() => string.Concat(pages.content.transform.Cast<Transform>().Select(p => p.gameObject.activeSelf ? "x" : "-"))
            + (pages.leftArrow.activeSelf ? " <" : "") + (pages.rightArrow.activeSelf ? " >" : "");
        Assert.Equal("x-- >", Shown());
        // Clicking past either end leaves the page where it is. Only the outer pages hide an
        // arrow.
        string[] afterEachClick = { "-x- < >", "--x <", "--x <", "-x- < >", "x-- >", "x-- >" };
        string[] arrows = { "RightArrow", "RightArrow", "RightArrow", "LeftArrow", "LeftArrow", "LeftArrow" };
        for (int i = 0; i < arrows.Length; i++)
        {
            pages.transform.Find(arrows[i]).GetComponent<Button>().onClick.Invoke();
            Player.Frame();
            Assert.Equal(afterEachClick[i], Shown());
        }
    }

    [Fact]
    public void TheUpdateNoticeShowsOnTheFirstRunOfAVersionOnly()
    {
        // The lock file is named after the version and removed before and after, so the first load
        // counts as a first run.
        string lockFile = Application.dataPath + "/../1.0.0.lock";
        File.Delete(lockFile);
        try
        {
            Host.Load(0);
            Assert.True(Host.Find<UpdateNotificationManager>().NotificationPopUp.activeSelf);
            Assert.True(File.Exists(lockFile));
            Host.Load(0);
            Assert.False(Host.Find<UpdateNotificationManager>().NotificationPopUp.activeSelf);
        }
        finally
        {
            File.Delete(lockFile);
        }
    }

    [Fact]
    public void TheLogoGrowsFromNothingOver3SecondsThenPulsesBetween095And1()
    {
        Host.Load(0);
        LogoIdleAnimation logo = Host.Find<LogoIdleAnimation>();
        Assert.True(logo.transform.localScale.x < 0.1f);
        // The animation runs on wall-clock time: its stopwatch is set to the time to show.
        FieldInfo watch = typeof(LogoIdleAnimation).GetField("_stopwatch", BindingFlags.Instance | BindingFlags.NonPublic);
        float ScaleAt(double seconds)
        {
            Stopwatch stopped = new Stopwatch();
            // The stopwatch is never started, so the elapsed time written into its private field
            // stays fixed. Stopwatch.Frequency converts seconds into its ticks.
            typeof(Stopwatch).GetField("_elapsed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stopped, (long)(seconds * Stopwatch.Frequency));
            watch.SetValue(logo, stopped);
            Player.Frame();
            Assert.Equal(logo.transform.localScale.x, logo.transform.localScale.y);
            return logo.transform.localScale.x;
        }
        Assert.True(ScaleAt(0) < 0.001f);
        Assert.Equal(0.5f, ScaleAt(1.5), 4);
        // The growth is strictly increasing through the 3 s.
        Assert.True(ScaleAt(1) < ScaleAt(2) && ScaleAt(2) < ScaleAt(2.9));
        Assert.Equal(1f, ScaleAt(3), 3);
        Assert.Equal(0.95f, ScaleAt(3 + Math.PI), 4);
        // Sampled every 0.7 s over 9 s, the pulse stays within 0.95 to 1, with a margin for float
        // rounding.
        for (double t = 3; t < 12; t += 0.7)
        {
            Assert.InRange(ScaleAt(t), 0.95f - 1e-4f, 1f + 1e-4f);
        }
    }

    [Fact]
    public void Gpv3PressesStartAfterThreeFramesAndTheGameLoads()
    {
        Host.WithArgs(new[] { "Piano", "--gpv3" }, () =>
        {
            Host.Load(0);
            Player.Run(0.04f);
            // Start has not been pressed yet after the first run, so the menu is still active.
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Player.Run(0.04f);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.NotNull(Host.Find<AppManager>());
        });
    }

    [Fact]
    public void TheGeneratedSettingsWriteIntoVariablesAndUnlockAsTheirTogglesSay()
    {
        Host.Load(0);
        SolviraGeneratorUI ui = Settings();
        Variables v = Variables.Instance;
        // Each song option shows its name and its note count.
        Assert.Equal("Ode to Joy - 30 ♪", ui.Dropdowns["Music"].options[0].text);
        Assert.Equal("Brother John - 32 ♪", ui.Dropdowns["Music"].options[(int)Variables.Song.FrereJacques].text);
        UIEnabler duration = ui.Sliders["Session duration"].GetComponent<UIEnabler>();
        UIEnabler[] advanced = { ui.Sliders["Offset angle"].GetComponent<UIEnabler>(), ui.Sliders["Size notes"].GetComponent<UIEnabler>() };
        Player.Frame();
        // The duration and advanced sliders stay locked until their toggles are on.
        Assert.False(duration.Interactable);
        Assert.All(advanced, e => Assert.False(e.Interactable));
        // The note size opens on its stored value, within 50 to 100.
        Assert.Equal((100, 50f, 100f), (v.SizeNotes, ui.Sliders["Size notes"].Min, ui.Sliders["Size notes"].Max));
        // Without a slider prefab a slider item is skipped, whether its label is new or taken.
        SolviraGenerator.Instance.SliderPrefab = null;
        foreach (string name in new[] { "Width", "Distance" })
        {
            LorreNix.DataModel.LocalizedString label = new LorreNix.DataModel.LocalizedString(name);
            ui.GenerateUIItem(new SolviraGeneratorItem(label, SolviraGenerator.Instance.Model.CreateSliderParameter(label, 1, 0, 2, 1, "F0", ""), 5),
                SolviraGenerator.Instance.ParametersContainer, SolviraGenerator.ItemType.Parameter, false);
        }
        // No group is made for id 5.
        Assert.False(ui.UiGroups.ContainsKey(5));

        ui.Dropdowns["Mode"].value = 1;
        ui.Dropdowns["Music"].value = (int)Variables.Song.Kalinka;
        ui.Toggles["Display notes"].isOn = false;
        ui.Toggles["Pause between songs"].isOn = true;
        ui.Toggles["Limited duration"].isOn = true;
        ui.Toggles["Advanced settings"].isOn = true;
        float[] values = { 83, 20, 600, 180, 1.33f, 1.5f, -30, 80, 90, 45 };
        string[] sliders = { "Beats per minute", "Max number of notes", "Session duration", "Curvature angle", "Distance", "Height", "Offset angle", "Size notes", "Stick length", "Stick tilt" };
        for (int i = 0; i < sliders.Length; i++)
        {
            ui.Sliders[sliders[i]].RawValue = values[i];
        }
        // Gives the controls time to write their values into Variables.
        Player.Run(0.1f);

        Assert.Equal(Variables.GameMode.Legacy, v.Mode);
        Assert.Equal(Variables.Song.Kalinka, v.Music);
        Assert.False(v.DisplayNotes);
        Assert.True(v.PauseBetweenSongs);
        Assert.True(v.LimitedDuration);
        Assert.True(v.AdvancedSettings);
        // Some sliders round what they are given: 83 beats per minute is stored as 85 and a 1.33
        // distance as 1.35. The other values are kept as set.
        Assert.Equal(new float[] { 85, 20, 600, 180, 1.35f, 1.5f, -30, 80, 90, 45 },
            new float[] { v.BeatsPerMinute, v.NbrMaxNotes, v.SessionDuration, v.CurvatureAngle, v.Distance, v.Height, v.OffsetAngle, v.SizeNotes, v.TrackerLength, v.TrackerTilt });
        Assert.True(duration.Interactable);
        Assert.All(advanced, e => Assert.True(e.Interactable));

        ui.Toggles["Limited duration"].isOn = false;
        ui.Toggles["Advanced settings"].isOn = false;
        Player.Frame();
        Assert.False(duration.Interactable);
        Assert.All(advanced, e => Assert.False(e.Interactable));
    }

    /// <summary>
    /// The menu regenerates its piano all the time; frames run until the keys are laid out.
    /// </summary>
    private static PianoNote[] LaidOutKeys()
    {
        // A key without a collider is not laid out yet. The frames are capped at 8, so the test
        // fails instead of hanging.
        for (int i = 0; i < 8 && Host.Keys().Any(k => k.Coll == null); i++)
        {
            Player.Frame();
        }
        return Host.Keys();
    }

    /// <summary>
    /// The keys run over every semitone from the lowest to the highest note the chosen song plays.
    /// </summary>
    private static void AssertKeysOfTheSong(PianoNote[] keys)
    {
        Melody melody = new Melody();
        melody.LoadMelodyFromFile("Melodies/" + Variables.Instance.Music);
        melody.CalculateMinMaxNotes(out Melody.Note minNote, out Melody.Octave minOctave, out Melody.Note maxNote, out Melody.Octave maxOctave);
        Assert.Equal((minNote, minOctave), (keys[0].KeyNote, keys[0].KeyOctave));
        Assert.Equal((maxNote, maxOctave), (keys.Last().KeyNote, keys.Last().KeyOctave));
        Assert.Equal((int)maxOctave * 12 + (int)maxNote - (int)minOctave * 12 - (int)minNote + 1, keys.Length);
    }

    /// <summary>
    /// Degrees around the vertical axis, measured from +z toward +x. A key at x = 1, z = 1 gives
    /// 45.
    /// </summary>
    private static float Bearing(PianoNote key) => (float)(Math.Atan2(key.transform.position.x, key.transform.position.z) * 180 / Math.PI);

    /// <summary>
    /// Horizontal distance from the origin; height is ignored.
    /// </summary>
    private static float Radius(PianoNote key) => new Vector3(key.transform.position.x, 0f, key.transform.position.z).magnitude;

    [Fact]
    public void ThePreviewPianoFollowsSongAndLayoutAndPreviewCameraFollowsTheSettings()
    {
        Host.Load(0);
        Player.Run(0.1f);
        PianoNote[] keys = LaidOutKeys();
        AssertKeysOfTheSong(keys);
        Assert.All(keys, k => Assert.Equal(LayerMask.NameToLayer("PianoPreview"), k.gameObject.layer));
        // The arc is symmetric about the z axis.
        Assert.Equal(-Bearing(keys[0]), Bearing(keys.Last()), 2);
        float span = Bearing(keys.Last()) - Bearing(keys[0]);
        float radius = Radius(keys[0]);
        Assert.InRange(radius, 0.5f, 0.9f);

        SolviraGeneratorUI ui = Settings();
        ui.Sliders["Curvature angle"].RawValue = 200;
        ui.Sliders["Distance"].RawValue = 1.5f;
        ui.Sliders["Height"].RawValue = 1.6f;
        ui.Dropdowns["Music"].value = (int)Variables.Song.FrereJacques;
        Player.Run(0.2f);
        keys = LaidOutKeys();
        AssertKeysOfTheSong(keys);
        // A larger curvature widens the arc by more than 60 degrees.
        Assert.True(Bearing(keys.Last()) - Bearing(keys[0]) > span + 60f);
        Assert.InRange(Radius(keys[0]), radius + 0.3f, 1.5f);
        // Keys sit at the Height setting plus VerticalSize.
        Assert.All(keys, k => Assert.Equal(1.6f + Variables.Instance.VerticalSize, k.transform.position.y, 3));

        ui.Sliders["Max number of notes"].RawValue = 30;
        Player.Run(0.2f);
        AssertKeysOfTheSong(LaidOutKeys());

        Transform camera = Host.Find<PreviewCamera>().transform;
        // Unity's Vector3 == allows a tiny difference, so the float sum need not match exactly.
        Assert.True(camera.localPosition == new Vector3(0f, 0.8f, -0.5f - 0.4f + 90f / 200f));
        Assert.Equal(6.4f, camera.localRotation.eulerAngles.x, 3);
    }
}
