/*
 * Tints the Image on the same object each frame from three colors chosen by state, and holds a
 * click flag that another component polls and clears. Active takes priority over hover, and hover
 * over the base color. The component also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorreNix.Menu
{
    [ExecuteInEditMode]
    public class UI_Button : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Color color;
        public Color colorHover;
        public Color colorActive;

        Image _buttonImage;
        bool _isHover;
        bool _isActive;
        bool _isClicked;

        // Start is called before the first frame update
        void Start()
        {
            // Requires an Image on this object, since Update writes to it every frame.
            _buttonImage = GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {
            // The base color is written first and then overwritten, so the last state that applies
            // wins; for example, a hovered active button shows colorActive.
            _buttonImage.color = color;

            if (_isHover)
                _buttonImage.color = colorHover;

            if (_isActive)
                _buttonImage.color = colorActive;
        }

        public void setActive(bool active)
        {
            _isActive = active;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isHover = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isHover = false;
        }

        /// <summary>
        /// The flag stays set until ResetClick is called, so UI_LeftPanel.Update clears it after
        /// handling it to act on each click once.
        /// </summary>
        public void SetClick()
        {
            _isClicked = true;
        }

        public bool GetClick()
        {
            return _isClicked;
        }

        public void ResetClick()
        {
            _isClicked = false;
        }
    }
}
