// The host's part: builds the scenes from code as the engine would load them from its scene files
// (scene files themselves are not written). Each scene holds what its scripts look up and no more:
// their serialized fields, the children found by index or name, the prefabs they instantiate and
// the inspector wiring of the buttons. Objects and components are made in the order their Awake,
// OnEnable and Start are to run.
using System.Collections.Generic;
using CurvedUI;
using LorreNix;
using LorreNix.FPSCounter;
using LorreNix.Menu;
using LorreNix.Parameters;
using LorreNix.QLM;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using static SceneKit;

public static class Scenes
{
    private const string SoftwareName = "Piano";
    private const string SoftwareVersion = "1.0.0";
    private const string ProductID = "PIANO-0001";

    /// <summary>
    /// Scene 0 is "Menu", scene 1 is "Game".
    /// </summary>
    public static void Register()
    {
        Player.AddScene("Menu", BuildMenu);
        Player.AddScene("Game", BuildGame);
    }

    /// <summary>
    /// Scene 0: the licence gate, the main menu with its settings, shortcuts and buttons, and a
    /// preview of the piano.
    /// </summary>
    public static void BuildMenu()
    {
        AddVariables();

        QLMLicenseManager licence = Obj("QLMLicenseManager").AddComponent<QLMLicenseManager>();
        licence.SolviraLicenseChecker.QLMLicenseInformations.productName = SoftwareName;

        SoftwareInformations info = Obj("SoftwareInformations").AddComponent<SoftwareInformations>();
        info.softwareName_EN = SoftwareName;
        info.softwareName_FR = SoftwareName;
        info.softwareVersion = SoftwareVersion;
        info.softwareLogo_EN = new Sprite();
        info.softwareLogo_FR = new Sprite();
        info.productID = ProductID;

        GameObject canvas = Ui("MenuCanvas");
        canvas.AddComponent<Canvas>();
        MainMenu menu = canvas.AddComponent<MainMenu>();
        menu.softwareInformations = info;

        // Child 0: the logo, name, version and product texts.
        Transform header = Ui("Header", canvas.transform).transform;
        menu.sprite_logo = AddImage("Logo", header);
        menu.sprite_logo.gameObject.AddComponent<LogoIdleAnimation>();
        menu.text_softwareName = AddText("SoftwareName", header);
        menu.text_softwareVersion = AddText("SoftwareVersion", header);
        menu.text_productUID = AddText("ProductUID", header);

        // Child 1: the tab bar, every child a tab button. Child 2: the panels, which UI_LeftPanel
        // finds as its parent's child 2.
        GameObject tabs = Ui("LeftPanel", canvas.transform);
        tabs.AddComponent<UI_LeftPanel>();
        Transform content = Ui("Content", canvas.transform).transform;
        GameObject settingsTab = TabButton("Button_Settings", tabs.transform, "Settings", true);
        GameObject shortcutsTab = TabButton("Button_Shortcuts", tabs.transform, "Shortcuts", true);

        // Panel 0 stays shown at start, so the parameters container is active for UIManager.
        GameObject settings = AddImage("Panel_Settings", content).gameObject;
        Transform parameters = Ui("Parameters", settings.transform).transform;
        Transform results = Ui("Results", settings.transform).transform;

        GameObject shortcuts = AddImage("Panel_Shortcuts", content).gameObject;
        UI_Raccourcis pages = shortcuts.AddComponent<UI_Raccourcis>();
        pages.content = Ui("Pages", shortcuts.transform);
        for (int i = 1; i <= 3; i++)
        {
            Ui("Page" + i, pages.content.transform);
        }
        pages.leftArrow = AddButton("LeftArrow", shortcuts.transform, "<", pages.Previous).gameObject;
        pages.rightArrow = AddButton("RightArrow", shortcuts.transform, ">", pages.Next).gameObject;

        // The menus made from the templates, as MainMenu keeps them.
        menu.content_button = tabs.transform;
        menu.content_panel = content;
        menu.template_button = TabButton("Button", null, "", false);
        menu.template_panel = Prefab("Panel");
        menu.template_panel.AddComponent<Image>();
        menu.template_panelShotcuts = Prefab("PanelShortcuts");
        menu.template_panelShotcuts.AddComponent<Image>();
        Set(menu, "menus", new List<string> { "Settings", "Shortcuts" });
        Set(menu, "menus_buttons", new List<GameObject> { settingsTab, shortcutsTab });
        Set(menu, "menus_panels", new List<GameObject> { settings, shortcuts });

        Transform buttons = Ui("Buttons", canvas.transform).transform;
        Button start = AddButton("Start", buttons, "Start", () => menu.StartButton(1));
        AddButton("Quit", buttons, "Quit", menu.QuitButton);
        AddButton("Licence", buttons, "Licence", licence.OpenLicenseForm);

        GameObject notice = AddImage("UpdateNotification", canvas.transform).gameObject;
        PatientManager_AutoStart_Menu autoStart = AddImage("AutoStart", canvas.transform).gameObject.AddComponent<PatientManager_AutoStart_Menu>();
        autoStart.startButton = start;

        UpdateNotificationManager update = Obj("UpdateNotificationManager").AddComponent<UpdateNotificationManager>();
        update.NotificationPopUp = notice;
        update.softwareInformations = info;

        AddGenerator(parameters, results, true);
        Obj("UIManager").AddComponent<UIManager>();
        AddPiano(null);
        Obj("PreviewCamera").AddComponent<PreviewCamera>();
        AddFpsCounter();
    }

    /// <summary>
    /// Scene 1: the session, with the VR rig and sticks, the piano, the settings and results, and
    /// the play buttons.
    /// </summary>
    public static void BuildGame()
    {
        AddVariables();

        // The VR rig: the head, the two sticks and the trackers' container.
        GameObject rig = Obj("[CameraRig]");
        Transform head = Obj("Camera", rig.transform).transform;
        head.localPosition = new Vector3(0f, 1.2f, 0f);
        AddStick(rig.transform, "Controller (left)", SteamVR_Input_Sources.LeftHand, new Vector3(-0.2f, 1f, 0.3f));
        AddStick(rig.transform, "Controller (right)", SteamVR_Input_Sources.RightHand, new Vector3(0.2f, 1f, 0.3f));
        Transform trackers = Obj("Trackers", rig.transform).transform;

        ResetView resetView = Obj("ResetView").AddComponent<ResetView>();
        resetView.FinalPositionPoint = Obj("FinalPositionPoint").transform;
        Set(resetView, "steamCamera", head);
        Set(resetView, "steamController", rig.transform);

        QuitManager quit = Obj("QuitManager").AddComponent<QuitManager>();
        quit.menuSceneIndex = 0;

        GameObject winFx = Obj("WinFX");
        winFx.SetActive(false);
        GameObject notDisplayed = AddText("NotDisplayed", null, "Notes not displayed").gameObject;
        notDisplayed.SetActive(false);

        AppManager app = Obj("AppManager").AddComponent<AppManager>();
        Set(app, "WinFX", winFx);
        Set(app, "NotDisplayed", notDisplayed);
        Set(app, "quitManager", quit);
        Set(app, "colorFail", Color.red);
        Set(app, "colorGood", Color.green);
        Set(app, "colorPreview", new Color(0f, 0.5f, 1f, 1f));

        (Image sheetScore, Text sheetScoreText, Image progress, List<Image> milestones) = AddPiano(notDisplayed);

        // The settings canvas, held in front of the player.
        GameObject canvas = Ui("GameCanvas");
        canvas.AddComponent<Canvas>();
        canvas.transform.localPosition = new Vector3(0f, 1.3f, 0.6f);
        canvas.transform.localScale = Vector3.one * 0.001f;
        ForcePosition hold = canvas.AddComponent<ForcePosition>();
        hold.localPosition = canvas.transform.localPosition;
        hold.localScale = canvas.transform.localScale;
        Transform left = Ui("Left", canvas.transform).transform;
        Transform parameters = Ui("Parameters", left).transform;
        Transform right = Ui("Right", canvas.transform).transform;
        Transform results = Ui("Results", right).transform;

        Button start = AddButton("Start", canvas.transform, "Start");
        UIEnabler startEnabler = start.gameObject.AddComponent<UIEnabler>();
        startEnabler.selectables.Add(start);
        startEnabler.fillImages.Add(start.GetComponent<Image>());
        startEnabler.texts.Add(start.GetComponentInChildren<Text>());
        Button pause = AddButton("Pause", canvas.transform, "Pause");
        pause.gameObject.SetActive(false);
        Text scoreIG = AddText("ScoreIG", canvas.transform, "0");
        Button details = AddButton("Details", canvas.transform, "Details");

        GameObject detailsPanel = Ui("DetailsScore");
        detailsPanel.SetActive(false);
        detailsPanel.AddComponent<Canvas>();
        Image detailsBackground = detailsPanel.AddComponent<Image>();
        DetailsScore detailsScore = detailsPanel.AddComponent<DetailsScore>();
        Set(detailsScore, "textScorePrecision", AddText("Precision", detailsPanel.transform, "0"));
        Set(detailsScore, "textScoreRhythm", AddText("Rhythm", detailsPanel.transform, "0"));
        Set(detailsScore, "background", detailsBackground);
        Set(detailsScore, "rt", detailsPanel.transform);

        GameObject countdown = Ui("CountdownCanvas");
        countdown.AddComponent<Canvas>();
        Text countdownText = AddText("Time", countdown.transform);
        Image countdownClock = AddImage("Clock", countdown.transform);

        AddGenerator(parameters, results, false);

        TrackerManagerV2 trackerManager = Obj("TrackerManagerV2").AddComponent<TrackerManagerV2>();
        GameObject trackerPrefab = Prefab("Tracker", false);
        Obj("Models", trackerPrefab.transform);
        Set(trackerManager, "_trackerContainer", trackers);
        Set(trackerManager, "_trackerPrefab", trackerPrefab);

        // The sheet's score display is the one UIManager animates.
        UIManager ui = Obj("UIManager").AddComponent<UIManager>();
        Set(ui, "buttonStart", start);
        Set(ui, "buttonPause", pause);
        Set(ui, "scoreIG", scoreIG);
        Set(ui, "buttonStartUIEnabler", startEnabler);
        Set(ui, "leftContainer", left);
        Set(ui, "rightContainer", right);
        Set(ui, "trackerManager", trackerManager);
        Set(ui, "notesScore", new List<Image>(milestones));
        Set(ui, "SheetScore", sheetScore);
        Set(ui, "TextScore", sheetScoreText);
        Set(ui, "progressScoreImage", progress);
        Set(ui, "progressScore", progress.rectTransform);
        Set(ui, "progressColor", new Color(0f, 0.91f, 0.91f, 1f));

        start.onClick.AddListener(ui.OnStartClick);
        start.onClick.AddListener(() => pause.gameObject.SetActive(true));
        pause.onClick.AddListener(ui.OnPauseClick);
        details.onClick.AddListener(() => detailsPanel.SetActive(true));

        PatientManager_AutoStart_Exercice autoStart = Obj("PatientManager_AutoStart_Exercice").AddComponent<PatientManager_AutoStart_Exercice>();
        autoStart.AutoStartEnabled = true;
        autoStart.startButton = start;
        autoStart.canvas = countdown;
        autoStart.timeBeforeStartText = countdownText;
        autoStart.timerClockwise = countdownClock;

        AddFpsCounter();
    }

    /// <summary>
    /// The session settings, the same in both scenes: the defaults of the menu's settings. The
    /// fields not written here keep the script's values, which are those defaults too.
    /// </summary>
    private static void AddVariables()
    {
        Variables variables = Obj("Variables").AddComponent<Variables>();
        Set(variables, "music", Variables.Song.HymneALaJoie);
        Set(variables, "mode", Variables.GameMode.StepByStep);
        Set(variables, "displayNotes", true);
        Set(variables, "nbrMaxNotes", 10);
        Set(variables, "distance", 0.9f);
        Set(variables, "curvatureAngle", 120);
        Set(variables, "trackerLength", 70);
    }

    /// <summary>
    /// A piano: PianoManager with its keys' container, the curved sheet canvas (shared with
    /// SheetManager) holding the indicators, and under it SheetManager with the sheet's parts.
    /// Gives the sheet's score image and text, its progress bar and its milestone images.
    /// </summary>
    private static (Image, Text, Image, List<Image>) AddPiano(GameObject notDisplayed)
    {
        GameObject root = Obj("Piano");
        PianoManager piano = root.AddComponent<PianoManager>();
        Transform notes = Obj("Notes", root.transform).transform;

        GameObject sheetObject = Obj("Sheet", root.transform);
        SheetManager sheet = sheetObject.AddComponent<SheetManager>();
        GameObject sheetCanvas = Ui("SheetCanvas", sheetObject.transform);
        sheetCanvas.transform.localScale = Vector3.one * 0.0001f;
        sheetCanvas.AddComponent<Canvas>();
        CurvedUISettings curved = sheetCanvas.AddComponent<CurvedUISettings>();
        MeshCollider curvedCollider = sheetCanvas.AddComponent<MeshCollider>();
        Image background = AddImage("Background", sheetCanvas.transform);
        Transform indicators = Ui("Indicators", sheetCanvas.transform).transform;
        Transform sheetNotes = Ui("SheetNotes", sheetCanvas.transform).transform;
        Transform sheetNotesScores = Ui("SheetNotesScores", sheetCanvas.transform).transform;
        Image bottom = AddImage("Bottom", sheetCanvas.transform);

        Image sheetScore = AddImage("SheetScore", sheetCanvas.transform);
        Text scoreLabel = AddText("ScoreLabel", sheetScore.transform, "Score");
        Text score = AddText("Score", sheetScore.transform, "0");
        Image progress = AddImage("Progress", sheetScore.transform);
        progress.gameObject.SetActive(false);
        List<Image> milestones = new List<Image>();
        for (int i = 1; i <= 4; i++)
        {
            milestones.Add(AddImage("Milestone" + i, sheetScore.transform));
        }

        GameObject key = Prefab("PianoNote", false);
        PianoNote pianoNote = key.AddComponent<PianoNote>();
        AudioSource source = key.AddComponent<AudioSource>();
        GameObject keyMesh = Obj("Mesh", key.transform);
        MeshFilter meshFilter = keyMesh.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = keyMesh.AddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = new Material((Material)null);
        Set(pianoNote, "source", source);
        Set(pianoNote, "sound", new AudioClip { name = "Piano" });
        Set(pianoNote, "mesh", meshFilter);
        Set(pianoNote, "render", meshRenderer);
        Set(pianoNote, "meshContainer", keyMesh.transform);
        Set(pianoNote, "soundNote", Melody.Note.Do);
        Set(pianoNote, "soundOctave", Melody.Octave.Octave_4);

        GameObject indicator = Prefab("Indicator");
        indicator.AddComponent<Image>();

        Set(piano, "notesContainer", notes);
        Set(piano, "curvedUI", curved);
        Set(piano, "curvedCollider", curvedCollider);
        Set(piano, "pianoNotePrefab", key);
        Set(piano, "center", Vector3.zero);
        Set(piano, "sheetIndicators", indicators);
        Set(piano, "prefabIndicator", indicator);
        Set(piano, "rainbowGradient", new Gradient
        {
            colorKeys = new[]
            {
                new GradientColorKey(Color.red, 0f),
                new GradientColorKey(new Color(1f, 0.5f, 0f), 0.2f),
                new GradientColorKey(new Color(1f, 1f, 0f), 0.4f),
                new GradientColorKey(Color.green, 0.6f),
                new GradientColorKey(new Color(0f, 0.5f, 1f), 0.8f),
                new GradientColorKey(new Color(0.5f, 0f, 1f), 1f),
            },
        });

        // The sheet note: children 0 and 1 SpriteRenderers, 2 and 3 the border and fill Images.
        GameObject sheetNote = Prefab("SheetNote");
        SheetNote sheetNoteScript = sheetNote.AddComponent<SheetNote>();
        Obj("SpriteBorder", sheetNote.transform).AddComponent<SpriteRenderer>();
        Obj("Sprite", sheetNote.transform).AddComponent<SpriteRenderer>();
        Set(sheetNoteScript, "imgBorder", AddImage("ImageBorder", sheetNote.transform));
        Set(sheetNoteScript, "img", AddImage("Image", sheetNote.transform));

        GameObject sheetNoteScore = Prefab("SheetNoteScore");
        sheetNoteScore.AddComponent<Canvas>();
        sheetNoteScore.AddComponent<Text>();

        Set(sheet, "sheetCanv", sheetCanvas.transform);
        Set(sheet, "background", background.transform);
        Set(sheet, "sheetNotes", sheetNotes);
        Set(sheet, "sheetNotesScores", sheetNotesScores);
        Set(sheet, "bottom", bottom.transform);
        Set(sheet, "sheetScore", sheetScore.transform);
        Set(sheet, "textScore", score);
        Set(sheet, "textScoreLabel", scoreLabel);
        Set(sheet, "NotDisplayed", notDisplayed);
        Set(sheet, "notesScore", milestones);
        Set(sheet, "curvedUI", curved);
        Set(sheet, "sheetNotePrefab", sheetNote);
        Set(sheet, "sheetNoteScorePrefab", sheetNoteScore);
        return (sheetScore, score, progress, milestones);
    }

    /// <summary>
    /// SolviraGenerator with SolviraDataBinding, the containers, and a prefab for each kind of item
    /// that UIManager adds: the widgets carry their control, their named Texts and a UIEnabler.
    /// </summary>
    private static void AddGenerator(Transform parameters, Transform results, bool isMenu)
    {
        GameObject go = Obj("SolviraGenerator");
        SolviraGenerator generator = go.AddComponent<SolviraGenerator>();
        go.AddComponent<SolviraDataBinding>();
        generator.IsMenu = isMenu;
        generator.ParametersContainer = parameters;
        generator.ResultsContainer = results;

        generator.TitlePrefab = Prefab("Title");
        generator.TitlePrefab.AddComponent<Text>();
        generator.SeparatorPrefab = Prefab("Separator");
        generator.SeparatorPrefab.AddComponent<Image>();
        generator.SpacePrefab = Prefab("Space");

        generator.SliderPrefab = Widget<SliderBlockV2>("Slider", "Label", "Value");
        generator.SliderPrefab.GetComponent<SliderBlockV2>().Text_Value = generator.SliderPrefab.transform.Find("Value").GetComponent<Text>();
        generator.TogglePrefab = Widget<Toggle>("Toggle", "Label");
        generator.DropdownPrefab = Widget<Dropdown>("Dropdown", "Label");
        generator.InputfieldPrefab = Widget<InputField>("InputField", "Label", "Unit");

        generator.TextPrefab = Prefab("Text");
        AddText("Label", generator.TextPrefab.transform);
        AddText("Value", generator.TextPrefab.transform);
        AddText("Unit", generator.TextPrefab.transform);
    }

    /// <summary>
    /// A settings widget prefab: the control on its root, a child Text per name, and a UIEnabler
    /// over the control and the texts.
    /// </summary>
    private static GameObject Widget<T>(string name, params string[] texts) where T : Component
    {
        GameObject go = Prefab(name);
        T control = go.AddComponent<T>();
        UIEnabler enabler = go.AddComponent<UIEnabler>();
        if (control is Selectable selectable)
        {
            enabler.selectables.Add(selectable);
        }
        foreach (string text in texts)
        {
            enabler.texts.Add(AddText(text, go.transform));
        }
        return go;
    }

    /// <summary>
    /// A tab button (Image, Button, UI_Button, child 0 its label); in the scene its click calls
    /// SetClick, and with no parent it is the prefab that MainMenu's template is.
    /// </summary>
    private static GameObject TabButton(string name, Transform parent, string label, bool wire)
    {
        GameObject go = parent == null ? Prefab(name) : Ui(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        UI_Button tab = go.AddComponent<UI_Button>();
        tab.color = new Color(0.2f, 0.2f, 0.2f, 1f);
        tab.colorHover = new Color(0.35f, 0.35f, 0.35f, 1f);
        tab.colorActive = new Color(0f, 0.91f, 0.91f, 1f);
        AddText("Text", go.transform, label);
        if (wire)
        {
            button.onClick.AddListener(tab.SetClick);
        }
        return go;
    }

    /// <summary>
    /// A stick: Controller (SteamVR_Behaviour_Pose of the hand) / a / b / Stick, the Stick with a
    /// BoxCollider, a Rigidbody and the ViveControllerCollider that sweeps it.
    /// </summary>
    private static void AddStick(Transform rig, string name, SteamVR_Input_Sources hand, Vector3 position)
    {
        GameObject controller = Obj(name, rig);
        controller.transform.localPosition = position;
        controller.AddComponent<SteamVR_Behaviour_Pose>().inputSource = hand;
        Transform a = Obj("a", controller.transform).transform;
        Transform b = Obj("b", a).transform;
        GameObject stick = Obj("Stick", b);
        BoxCollider collider = stick.AddComponent<BoxCollider>();
        collider.size = Vector3.one * 0.02f;
        Rigidbody body = stick.AddComponent<Rigidbody>();
        ViveControllerCollider sweep = stick.AddComponent<ViveControllerCollider>();
        Set(sweep, "rb", body);
        Set(sweep, "coll", collider);
    }

    /// <summary>
    /// The FPS counter, kept across scenes by DontDestroyOnLoad (a later copy removes itself).
    /// </summary>
    private static void AddFpsCounter()
    {
        GameObject go = Ui("FPSCounter");
        go.AddComponent<Canvas>();
        FPSCounterPanel panel = go.AddComponent<FPSCounterPanel>();
        go.AddComponent<LorreNix.DontDestroyOnLoad>();
        panel.TextValue = AddText("Value", go.transform);
    }
}
