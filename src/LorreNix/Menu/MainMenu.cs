/*
 * Runs the main menu. It fills the title, version, product identifier and logo from a
 * SoftwareInformations object according to the current I2 language, and keeps a list of menus,
 * each owning one button and one panel made from templates. The lists menus, menus_buttons and
 * menus_panels are parallel, so one index refers to a menu's name, button and panel, and each add
 * or remove must change all three together. Because the component runs in edit mode, Update also
 * refreshes the header texts in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorreNix.Menu
{
    [System.Serializable]
    [ExecuteInEditMode]
    public class MainMenu : MonoBehaviour
    {
        [SerializeField]
        public SoftwareInformations softwareInformations;
        
        [Header("Links")]
        [SerializeField]
        public Image sprite_logo;
        [SerializeField]
        public Text text_softwareName;
        [SerializeField]
        public Text text_softwareVersion;
        [SerializeField]
        public Text text_productUID;
        [SerializeField]
        public Transform content_button;
        [SerializeField]
        public Transform content_panel;
        [SerializeField]
        public GameObject template_button;
        [SerializeField]
        public GameObject template_panel;
        [SerializeField]
        public GameObject template_panelShotcuts;
        [SerializeField]
        List<string> menus;
        [SerializeField]
        List<GameObject> menus_buttons;
        [SerializeField]
        List<GameObject> menus_panels;

        // Start is called before the first frame update
        void Start()
        {
            // Looks up an instance in the scene when none is assigned; the lines below need one to
            // exist.
            if (softwareInformations == null)
                softwareInformations = FindObjectOfType<SoftwareInformations>();

            // Creating any missing lists here lets AddNewMenu and RemoveMenu assume they are
            // non-null.
            if (menus == null)
                menus = new List<string>();

            if (menus_buttons == null)
                menus_buttons = new List<GameObject>();

            if (menus_panels == null)
                menus_panels = new List<GameObject>();

            // Only the exact language name "French" selects the French name and logo; every other
            // language uses the English ones.
            text_softwareName.text = I2.Loc.LocalizationManager.CurrentLanguage == "French" ? softwareInformations.softwareName_FR : softwareInformations.softwareName_EN;
            text_softwareVersion.text = "Version " + softwareInformations.softwareVersion;
            sprite_logo.sprite = I2.Loc.LocalizationManager.CurrentLanguage == "French" ? softwareInformations.softwareLogo_FR : softwareInformations.softwareLogo_EN;
        }

        // Update is called once per frame
        void Update()
        {
            if (softwareInformations == null)
                softwareInformations = FindObjectOfType<SoftwareInformations>();

            text_softwareName.text = I2.Loc.LocalizationManager.CurrentLanguage == "French" ? softwareInformations.softwareName_FR : softwareInformations.softwareName_EN;
            text_softwareVersion.text = "Version " + softwareInformations.softwareVersion;
            sprite_logo.sprite = I2.Loc.LocalizationManager.CurrentLanguage == "French" ? softwareInformations.softwareLogo_FR : softwareInformations.softwareLogo_EN;
            // The identifier label is set only here, not in Start, and its prefix follows the
            // language, giving "UDI : <productID> - v<softwareVersion>" outside French.
            text_productUID.text = (I2.Loc.LocalizationManager.CurrentLanguage == "French" ? "IUD : " : "UDI : ") + softwareInformations.productID + " - v" + softwareInformations.softwareVersion;
        }

        #region Menus / Panels
        /// <summary>
        /// Returns the live list, so a caller that changes it puts it out of step with the button
        /// and panel lists.
        /// </summary>
        public List<string> GetMenus()
        {
            return menus;
        }

        /// <summary>
        /// The template button's first child must carry a Text, which receives the menu name as its
        /// label; the new objects are named Button_&lt;menu&gt; and Panel_&lt;menu&gt;.
        /// </summary>
        public void AddNewMenu(string menu)
        {
            menus.Add(menu);
            GameObject newButton = Instantiate(template_button, content_button);
            GameObject newPanel = Instantiate(template_panel, content_panel);
            newButton.name = "Button_" + menu;
            newPanel.name = "Panel_" + menu;
            newButton.transform.GetChild(0).GetComponent<Text>().text = menu;
            menus_buttons.Add(newButton);
            menus_panels.Add(newPanel);
        }

        /// <summary>
        /// Works like AddNewMenu, except that the panel comes from the shortcuts template.
        /// </summary>
        public void AddNewShortcuts(string menu)
        {
            menus.Add(menu);
            GameObject newButton = Instantiate(template_button, content_button);
            GameObject newPanel = Instantiate(template_panelShotcuts, content_panel);
            newButton.name = "Button_" + menu;
            newPanel.name = "Panel_" + menu;
            newButton.transform.GetChild(0).GetComponent<Text>().text = menu;
            menus_buttons.Add(newButton);
            menus_panels.Add(newPanel);
        }

        public void RemoveMenu(string menu)
        {
            // Only the first entry with this name is removed; a name not in the list gives -1, and
            // the list access below then throws ArgumentOutOfRangeException.
            int index = menus.IndexOf(menu);
            // The objects are destroyed while the index still points at them, before the list
            // entries are removed; DestroyImmediate also works in edit mode, where Destroy is not
            // allowed.
            DestroyImmediate(menus_buttons[index]);
            DestroyImmediate(menus_panels[index]);
            menus.RemoveAt(index);
            menus_buttons.RemoveAt(index);
            menus_panels.RemoveAt(index);
        }
        #endregion

        public void StartButton(string sceneName)
        {
            // Loads the named scene in place of the current one.
            SceneManager.LoadScene(sceneName);
        }

        public void StartButton(int sceneIndex)
        {
            SceneManager.LoadScene(sceneIndex);
        }
        
        public void QuitButton()
        {
            Application.Quit();
        }
    }
}
