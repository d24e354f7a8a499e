using UnityEngine;

/// <summary>
/// The software's names, version, logos and product ID, as the menu and the update notice show them.
/// </summary>
public class SoftwareInformations : MonoBehaviour
{
    public string softwareName_EN = "";
    public string softwareName_FR = "";
    public string softwareVersion = "";
    public Sprite softwareLogo_EN;
    public Sprite softwareLogo_FR;
    public string productID = "";
}
