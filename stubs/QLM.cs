// Stand-in for the QLM licence library (LorreNix.QLM), its key store and its licence form: there is
// no key store and the form offers no key, so no licence ever passes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.QLM
{
    /// <summary>
    /// The product a licence is looked for.
    /// </summary>
    [Serializable]
    public class QLMLicenseInformations
    {
        public string productName;
    }

    /// <summary>
    /// A licensed feature.
    /// </summary>
    [Serializable]
    public class QLMFeature
    {
        public string ID;
    }

    /// <summary>
    /// Looks for a key of its product in the key store.
    /// </summary>
    [Serializable]
    public class QLMLicenseChecker
    {
        public QLMLicenseInformations QLMLicenseInformations = new QLMLicenseInformations();

        /// <summary>
        /// Always false: there is no key store here, so no key is ever found.
        /// </summary>
        public bool CheckForLicense(List<QLMFeature> features = null, bool verbose = false)
        {
            return false;
        }
    }

    public static class QLMFeatures
    {
        /// <summary>
        /// Every feature the library knows: none, so a new empty list.
        /// </summary>
        public static List<QLMFeature> GetAllFeaturesList()
        {
            return new List<QLMFeature>();
        }
    }

    public static class QLMInternal
    {
        /// <summary>
        /// Shows the licence form for the product. It offers no key, so it is closed with none:
        /// logs that and returns 4, "closed".
        /// </summary>
        public static int DisplayLicenseForm(QLMLicenseInformations info)
        {
            string product = info == null ? null : info.productName;
            Debug.Log("[QLM] Licence form shown for product \"" + product + "\"; closed with no key.");
            return 4;
        }
    }
}
