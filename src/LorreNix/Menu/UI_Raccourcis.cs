/*
 * Pages through the children of content one at a time, with previous and next arrows. Start
 * gathers the pages. Both Start and Update hide every page except the one at currentIndex, and
 * show each arrow only when there is a page in its direction. Previous and Next only move the
 * index, clamped to the page range, and the next Update applies it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.Menu
{
    public class UI_Raccourcis : MonoBehaviour
    {
        List<GameObject> _panels = new List<GameObject>();
        public GameObject content;
        public GameObject leftArrow;
        public GameObject rightArrow;
        private int currentIndex = 0;

        // Start is called before the first frame update
        void Start()
        {
            if (content != null)
            {
                for (int i = 0; i < content.transform.childCount; ++i)
                {
                    _panels.Add(content.transform.GetChild(i).gameObject);
                }
            }

            // _panels is set when it is declared, so this block always runs; with no pages,
            // reading page 0 throws.
            if (_panels != null)
            {
                leftArrow.SetActive(currentIndex != 0);
                rightArrow.SetActive(currentIndex != _panels.Count - 1);

                foreach (GameObject p in _panels)
                {
                    p.SetActive(false);
                }

                _panels[currentIndex].SetActive(true);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (_panels != null)
            {
                leftArrow.SetActive(currentIndex != 0);
                rightArrow.SetActive(currentIndex != _panels.Count - 1);

                foreach (GameObject p in _panels)
                {
                    p.SetActive(false);
                }

                _panels[currentIndex].SetActive(true);
            }
        }

        public void Previous()
        {
            if (_panels != null)
            {
                // With 5 pages at index 0, Previous computes Clamp(-1, 0, 4) = 0 and the index
                // stays put; in the same way, Next from 4 stays at 4.
                currentIndex = Mathf.Clamp(currentIndex - 1, 0, _panels.Count - 1);
            }
        }

        public void Next()
        {
            if (_panels != null)
            {
                currentIndex = Mathf.Clamp(currentIndex + 1, 0, _panels.Count - 1);
            }
        }
    }
}
