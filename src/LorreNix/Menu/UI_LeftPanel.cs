/*
 * Works as a tab bar: each direct child is a UI_Button, and the child of content at the same index
 * is its panel. Start collects both lists and opens startPanel. Update polls each button's click
 * flag, clears it and calls PressButton, which hides all panels and deactivates all buttons before
 * showing the chosen pair.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.Menu
{
    [ExecuteInEditMode]
    public class UI_LeftPanel : MonoBehaviour
    {
        List<UI_Button> _buttons = new List<UI_Button>();
        List<GameObject> _panels = new List<GameObject>();

        public GameObject content;
        public int startPanel;

        // Start is called before the first frame update
        void Start()
        {
            for(int i = 0; i < this.transform.childCount; ++i)
            {
                // A child with no UI_Button adds a null entry, which Update then calls into.
                _buttons.Add(this.transform.GetChild(i).GetComponent<UI_Button>());
            }

            if(content == null)
            {
                // When content is not assigned, the parent's third child is used, so the sibling
                // order under the parent matters.
                content = this.transform.parent.GetChild(2).gameObject;
            }
            if(content != null)
            {
                for (int i = 0; i < content.transform.childCount; ++i)
                {
                    _panels.Add(content.transform.GetChild(i).gameObject);
                }
            }

            PressButton(startPanel);
        }

        // Update is called once per frame
        void Update()
        {
            for(int i = 0; i < _buttons.Count; ++i)
            {
                if (_buttons[i].GetClick())
                {
                    _buttons[i].ResetClick();
                    PressButton(i);
                }
            }
        }

        public void PressButton(int index)
        {
            // An index at or beyond the panel count is ignored; the button list must be at least
            // as long as the panel list for the accepted indexes.
            if (_panels != null && index < _panels.Count)
            {
                foreach(GameObject p in _panels)
                {
                    p.SetActive(false);
                }
                foreach (UI_Button b in _buttons)
                {
                    b.setActive(false);
                }

                _panels[index].SetActive(true);
                _buttons[index].setActive(true);
            }
        }
    }
}
