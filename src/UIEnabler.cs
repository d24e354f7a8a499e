/*
 * Switches a group of UI elements between an enabled and a disabled look. Setting Interactable
 * toggles each Selectable's interactable flag and recolors the listed images and texts with the
 * normal or disabled color. OnValidate reapplies the current state whenever the component is
 * edited in the Inspector, and null entries in any list are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEnabler : MonoBehaviour
{

    #region  Variable(s)
    [SerializeField]
    [Tooltip("Should the elements be interactable?")]
    private bool _interactable = true;
    public bool Interactable { get => _interactable; set {
            // Assigning the current value again does nothing, so the lists are only walked when
            // the state really changes.
            if (_interactable == value)
                return;
            _interactable = value;
            InteractableChanged();
        }
    }
    [SerializeField]
    [Tooltip("The Selectables to enable/disable")]
    public List<Selectable> selectables = new List<Selectable>();

    [SerializeField]
    [Tooltip("Image used to do the fill")]
    public List<Image> fillImages = new List<Image>();

    [SerializeField]
    [Tooltip("The normal fill color")]
    public Color fillColor = new Color32(0, 232, 232, 255);

    [SerializeField]
    [Tooltip("The non-interactable fill color")]
    public Color fillColorDisabled = new Color32(156, 156, 156, 255);

    [SerializeField]
    [Tooltip("Texts elements to disable")]
    public List<Text> texts = new List<Text>();

    [SerializeField]
    [Tooltip("The normal text color")]
    public Color textColor = Color.white;

    [SerializeField]
    [Tooltip("The non-interactable text color")]
    public Color textColorDisabled = new Color32(225, 225, 225, 255);
    #endregion

    #region  Methods
    /// <summary>
    /// Reads the Interactable property rather than taking a parameter, so it must run after
    /// _interactable is updated, as the setter does.
    /// </summary>
    private void InteractableChanged()
    {
        if (Interactable)
        {
            foreach (var item in selectables)
            {
                if (item == null) continue;
                item.interactable = true;
            }
            foreach (var item in fillImages)
            {
                if (item == null) continue;
                item.color = fillColor;
            }
            foreach (var item in texts)
            {
                if (item == null) continue;
                item.color = textColor;
            }
        }
        else
        {
            foreach (var item in selectables)
            {
                if (item == null) continue;
                item.interactable = false;
            }
            foreach (var item in fillImages)
            {
                if (item == null) continue;
                item.color = fillColorDisabled;
            }
            foreach (var item in texts)
            {
                if (item == null) continue;
                item.color = textColorDisabled;
            }
        }
    }

    /// <summary>
    /// Editing _interactable in the Inspector bypasses the property setter, so the state is pushed
    /// to the elements here instead.
    /// </summary>
    private void OnValidate()
    {
        InteractableChanged();
    }
    #endregion
}
