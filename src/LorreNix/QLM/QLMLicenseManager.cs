/*
 * At startup, checks that a licensing library matches a stored MD5 hash and that a valid license
 * exists, and quits the application otherwise. The instance is kept in a static field: Awake
 * claims it if the field is free, and GetSingleton finds or creates one on demand. Start verifies
 * the library hash first. It then asks the primary checker, with the enabled features, and when
 * enabled each older checker in turn, stopping at the first valid one. With no valid license it
 * shows a license form and quits if the form returns 4 or a second check still fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;

namespace LorreNix.QLM
{
    public class QLMLicenseManager : MonoBehaviour
    {
        private static QLMLicenseManager instance = null;

        /// <summary>
        /// Primary product
        /// </summary>
        public QLMLicenseChecker SolviraLicenseChecker;
        public List<QLMLicenseChecker> OldLicenseCheckers;
        public bool enableOldLicenseValidation = false;
        public List<string> enabledFeatures = new List<string>();
        public bool verbose = true;

        /// <summary>
        /// Expected hash of the library as lowercase hex without dashes; it must match the DLL file
        /// exactly, so any change to that file changes the value needed here.
        /// </summary>
        public static string QLM_MD5 = "8c4e7aadffff3da1830e6ca311cdb4cc";

        void Awake()
        {
            // A second manager whose Awake runs later leaves the static reference unchanged and is
            // not destroyed.
            if (instance == null || instance == this)
            {
                instance = this;
            }
        }

        /// <summary>
        /// When no manager exists in the scene, a new GameObject carrying one is created, so the
        /// caller always gets a non-null instance.
        /// </summary>
        public static QLMLicenseManager GetSingleton()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<QLMLicenseManager>();

                if (instance == null)
                {
                    GameObject go = new GameObject("generated_QLMLicenseManager");
                    instance = go.AddComponent<QLMLicenseManager>();
                }
            }

            return instance;
        }

        void Start()
        {
            if (verbose)
                Debug.Log("<b><color=#00ffff>" + "[QLM]" + "</color></b> " + "Check for license key" + "..."); ;
            
            if (!MD5_CheckSum())
            {
                if (verbose)
                    Debug.Log("<b><color=#00ffff>" + "[QLM]" + "</color></b> " + "Invalid QLM file detected!");

                Application.Quit();
            }
            
            bool isValidFound = IsAnyLicenseValid();

            if (!isValidFound)
            {
                if (verbose)
                    Debug.Log("<b><color=#00ffff>" + "[QLM]" + "</color></b><color=#ff0000>" + " There is no valid key found on this computer!" + "</color>");

                // The form's result is compared to 4, and the license check runs again after the
                // form call returns; if either test fails, the application quits.
                if (QLMInternal.DisplayLicenseForm(SolviraLicenseChecker.QLMLicenseInformations) == 4 || !IsAnyLicenseValid())
                {
                    Application.Quit();
                    return;
                }
            }
            else
            {
                if (verbose)
                    Debug.Log("<b><color=#00ffff>" + "[QLM]" + "</color></b><color=#00ff00>" + " Valid key was found." + "</color>");
            }
        }

        bool IsAnyLicenseValid()
        {
            try
            {
                if (verbose)
                    Debug.Log("<b><color=#00ffff>" + "[QLM]" + "</color></b>" + " Looking for primary key " + SolviraLicenseChecker.QLMLicenseInformations.productName + " :");

                // Only features from the full list whose ID appears in enabledFeatures are passed,
                // so an empty enabledFeatures list passes an empty list.
                bool isValid = SolviraLicenseChecker.CheckForLicense(QLMFeatures.GetAllFeaturesList().FindAll(x => enabledFeatures.Contains(x.ID)), verbose);

                if (isValid)
                {
                    // The success and failure messages are logged even when verbose is false.
                    Debug.Log("<b><color=#00ffff>" + "[QLM]" + "</color></b><color=#00ff00>" + " Primary key found on the computer!" + "</color>");
                    return true;
                }

                // Older checkers are asked only when enableOldLicenseValidation is set, and they
                // are called without a feature list.
                if (enableOldLicenseValidation)
                {
                    foreach (var item in OldLicenseCheckers)
                    {
                        if (verbose)
                            Debug.Log("<b><color=#00ffff>" + "[QLM]" + "</color></b>" + " Looking for secondary key " + item.QLMLicenseInformations.productName + " :");

                        if (item.CheckForLicense())
                        {
                            Debug.Log("<b><color=#00ffff>" + "[QLM]" + "</color></b><color=#00ff00>" + " Secondary key found on the computer!" + "</color>");
                            return true;
                        }
                    }
                }

                Debug.Log("<b><color=#00ffff>" + "[QLM]" + "</color></b><color=#ff0000>" + " Can't find any valid key on this computer!" + "</color>");
                return false;
            }
            catch (Exception)
            {
                // Any exception during checking, such as one from an unassigned checker, counts as
                // no valid license.
                return false;
            }
        }

        bool MD5_CheckSum()
        {
            // The path is built from Application.dataPath; if the file is missing there, GetMD5
            // returns an empty string, which differs from the stored hash.
            string _MD5CHECKSUM = GetMD5(Application.dataPath + "/Managed/QlmLicenseLib.dll");

            if (_MD5CHECKSUM != QLM_MD5)
            {
                return false;
            }

            return true;
        }

        string GetMD5(string filePath)
        {
            if (File.Exists(filePath))
            {
                using (MD5 md5 = MD5.Create())
                {
                    using (FileStream stream = File.OpenRead(filePath))
                    {
                        // Hash bytes become lowercase hex without dashes, in the same 32-character
                        // form as QLM_MD5, so bytes 0A-FF become "0aff" and the strings compare
                        // directly.
                        return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                    }
                }
            }

            //file not found. trigger default behavior by returning empty string.
            return "";
        }

        /// <summary>
        /// Shows the license form on demand and ignores its result, so no recheck or quit follows.
        /// </summary>
        public void OpenLicenseForm()
        {
            QLMInternal.DisplayLicenseForm(SolviraLicenseChecker.QLMLicenseInformations);
        }
    }
}
