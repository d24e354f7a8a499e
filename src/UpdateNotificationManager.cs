/*
 * Shows the update notification once per software version. A "<version>.lock" file in the folder
 * above Application.dataPath records that the popup was shown, and if that file already exists the
 * popup stays hidden.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class UpdateNotificationManager : MonoBehaviour
{

    public GameObject NotificationPopUp;
    public SoftwareInformations softwareInformations;
    private string NotificationLockPath;

    // Start is called before the first frame update
    void Start()
    {
        // Without SoftwareInformations no lock file name can be built, so the popup is simply
        // hidden.
        if (softwareInformations == null)
        {
            Debug.LogError("MainMenu GameObject was not linked", this.gameObject);
            NotificationPopUp.SetActive(false);
            return;
        }

        NotificationLockPath = Application.dataPath + "/../" + softwareInformations.softwareVersion + ".lock";
        if (File.Exists(NotificationLockPath))
        {
            NotificationPopUp.SetActive(false);
            return;
        }
        NotificationPopUp.SetActive(true);
        File.WriteAllText(NotificationLockPath, "");
    }

}
