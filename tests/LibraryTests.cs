using System.Collections.Generic;
using System.Reflection;
using I2.Loc;
using LorreNix.DataModel;
using LorreNix.Parameters;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// Only an English translation is given, since the dropdown options are read in English.
    /// </summary>
    private static TranslatedTermList Term(string english)
    {
        TranslatedTermList term = new TranslatedTermList();
        term.translations.Add(new TranslatedTermList.Translation { language = "English", text = english });
        return term;
    }

    [Fact]
    public void ParametersManagerFillsAndSyncsADropdownAndValuesGoToAndFromJson()
    {
        Player.Reset();
        ParametersManager manager = new GameObject("Parameters").AddComponent<ParametersManager>();
        DropdownParameter choice = new DropdownParameter();
        choice.dropdownElements.Add(Term("Slow"));
        choice.dropdownElements.Add(Term("Fast"));
        choice.value = 1;
        // valueInt is kept apart from the dropdown's own value: GetParameter<int> still gives 3
        // below while the dropdown goes 1, 0, 1.
        manager.parameters.Add(new Parameter { parameterID = "speed", valueDropdown = choice, valueInt = 3 });
        GameObject go = new GameObject("Dropdown");
        Dropdown dropdown = go.AddComponent<Dropdown>();
        DropdownBlock block = go.AddComponent<DropdownBlock>();
        block.controlledByParameterManager = true;
        block.parameterName = "speed";
        block.Dropdown_AttachedDropdown = dropdown;
        List<int> announced = new List<int>();
        // Records every value the block announces, whichever side the change came from.
        block.OnValueChanged.AddListener(announced.Add);

        // The first frame fills the options from the terms and takes the selection from the
        // parameter.
        Player.Frame();
        Assert.Equal(new[] { "Slow", "Fast" }, dropdown.options.ConvertAll(o => o.text));
        Assert.Equal(1, dropdown.value);
        Assert.Equal(1, ParametersManager.GetParameter_Dropdown("speed").value);
        dropdown.value = 0;
        Player.Frame();
        Assert.Equal(0, ParametersManager.GetParameter_Dropdown("speed").value);
        ParametersManager.GetParameter_Dropdown("speed").value = 1;
        Player.Frame();
        Assert.Equal(1, dropdown.value);
        // One announcement per change: the initial fill (1), the UI change (0) and the parameter
        // change (1).
        Assert.Equal(new[] { 1, 0, 1 }, announced);

        Assert.Equal(3, (int)ParametersManager.GetParameter<int>("speed"));
        // An unknown id never throws: Exists is false, the int getter gives 0, the slider getter
        // null, and a set is ignored.
        Assert.False(ParametersManager.Exists("unknown"));
        Assert.Equal(0, ParametersManager.GetParameter_Int("unknown"));
        Assert.Null(ParametersManager.GetParameter_Slider("unknown"));
        ParametersManager.SetParameter("unknown", 5);

        DropdownParameter back = DropdownParameter.FromSerialiezedObject(choice.ToSerialiezedObject());
        Assert.Equal("Fast", back.GetDropdownOptions("English")[1]);
        SliderParameter slider = SliderParameter.FromSerialiezedObject("{\"Value\":0.5}");
        // A slider saved with only its Value keeps the default MaxValue of 1.
        Assert.Equal(1f, slider.MaxValue);
        Assert.Equal(0.5f, SliderParameter.FromSerialiezedObject(slider.ToSerialiezedObject()).Value);
        // Malformed JSON gives null rather than an exception.
        Assert.Null(SliderParameter.FromSerialiezedObject("{not json"));
        Assert.Null(DropdownParameter.FromSerialiezedObject("[1,"));
    }

    [Fact]
    public void ClonesKeepIdentityCopiesDoNotAndAClonesParametersAreItsOwn()
    {
        AParameter p = new AParameter(new Dictionary<string, string> { { "en", "Speed" } }, 3);
        // Clone keeps identity and equality, while the copy constructor makes a distinct object
        // that still carries the name.
        Assert.True(p.Clone() == p);
        Assert.False(new AParameter(p) == p);
        Assert.Equal("Speed", new AParameter(p).Name["en"]);

        ASubmodule module = new ASubmodule("Piano");
        module.AddParameter("speed", p);
        ASubmodule clone = module.Clone();
        Assert.True(clone == module);
        HashSet<ASubmodule> modules = new HashSet<ASubmodule> { module };
        // A clone counts as the same element in a hash set.
        Assert.Contains(clone, modules);
        module.Name = "Keys";
        // Renaming leaves the hash unchanged, so the module is still found in the set.
        Assert.Contains(module, modules);
        Assert.False(new ASubmodule(module) == module);
        clone.AddParameter("other", new AParameter());
        // A clone owns its parameter list: additions to it do not reach the source.
        Assert.False(module.ParameterManager.Parameters.ContainsKey("other"));
        Assert.NotSame(p, clone.ParameterManager.Parameters["speed"]);
        // The clone's parameter is a new object but compares equal to the one it came from.
        Assert.True(clone.ParameterManager.Parameters["speed"] == p);

        AStep step = new AStep(module.ParameterManager);
        Assert.True(step.Clone() == step);
        Assert.Contains(step.Clone(), new HashSet<AStep> { step });
        Assert.False(new AStep(step) == step);
        // A step built on a manager does not share that manager.
        Assert.NotSame(module.ParameterManager, step.ParameterManager);
    }

    [Fact]
    public void CommandLineArgsMatchWithoutDashesAndCase()
    {
        Assert.False(CommandLineArgs.Contains("extraoption"));
        CommandLineArgs.Add("--Extra-Option");
        // Stored arguments are matched with their dashes removed, so "ExtraOption" finds
        // "--Extra-Option".
        Assert.True(CommandLineArgs.Contains("ExtraOption"));
        // The query itself is not stripped: a query that keeps its dashes finds nothing.
        Assert.False(CommandLineArgs.Contains("--extraoption"));
        // Args keeps the argument as it was added.
        Assert.Contains("--Extra-Option", CommandLineArgs.Args);
    }

    private static void SetField(object target, System.Type declaring, string field, object value)
    {
        // GetField on a derived type does not return private fields of its bases, so the declaring
        // type is passed in.
        declaring.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    [Fact]
    public void SerializableDictionariesKeepTheirEntriesAndRefuseMismatchedArrays()
    {
        StringColorArrayDictionary colors = new StringColorArrayDictionary();
        colors["warm"] = new[] { Color.red };
        // A round trip through the serialization arrays rebuilds the entries after the dictionary
        // is emptied.
        colors.OnBeforeSerialize();
        colors.Clear();
        colors.OnAfterDeserialize();
        Assert.Equal(Color.red, colors["warm"][0]);

        StringStringDictionary names = new StringStringDictionary { { "a", "b" } };
        SetField(names, typeof(SerializableDictionaryBase<string, string, string>), "m_keys", new[] { "x", "y" });
        SetField(names, typeof(SerializableDictionaryBase<string, string, string>), "m_values", new[] { "z" });
        // With two keys for one value the arrays are refused and the entries already there stay.
        names.OnAfterDeserialize();
        Assert.Equal("b", names["a"]);

        var plain = new Assets.LorreNix.Solvira_GP_Integration.Scripts.SerializableDictionary<string, int> { { "one", 1 } };
        plain.OnBeforeSerialize();
        plain.Clear();
        plain.OnAfterDeserialize();
        Assert.Equal(1, plain["one"]);
        SetField(plain, plain.GetType(), "values", new List<int>());
        // This dictionary throws instead when keys and values differ in count. Assert.Throws needs
        // the exact type System.Exception.
        Assert.Throws<System.Exception>(() => plain.OnAfterDeserialize());
    }

    [Fact]
    public void LocalizedStringGivesTheCurrentLanguageOrTheKey()
    {
        Player.Reset();
        LocalizationManager.AddTermTranslation("Music", "French", "Musique");
        LocalizedString music = new LocalizedString("Music");
        // Before a language is picked, the key itself is given back.
        Assert.Equal("Music", (string)music);
        LocalizationManager.CurrentLanguage = "French";
        Assert.Equal("Musique", music.ToString());
        LocalizationManager.CurrentLanguage = "German";
        // A language with no translation gives an empty string from this call.
        Assert.Equal("", music.GetFromCurrentI2Language());
        // Resets again so the language chosen here does not carry into other tests.
        Player.Reset();
    }

    [Fact]
    public void TrackerVersionsParseAndOrder()
    {
        TrackerManagerV2.Version v = TrackerManagerV2.Version.Parse("2.1.3");
        Assert.Equal(3, v.fix);
        Assert.True(v > new TrackerManagerV2.Version(2, 1, 0));
        Assert.True(new TrackerManagerV2.Version(1, 9, 9) < new TrackerManagerV2.Version(2, 0, 0));
        // A part that is not a number makes Parse return the default version.
        Assert.True(TrackerManagerV2.Version.Parse("2.x") == new TrackerManagerV2.Version());
        // A two-part version does not parse to anything above the default.
        Assert.True(TrackerManagerV2.Version.Parse("2.1") <= new TrackerManagerV2.Version());
    }
}
