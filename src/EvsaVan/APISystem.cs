/*
 * Stores a service endpoint, builds form dictionaries from user and device data, and reads bundle
 * and experience lists from JSON text assets under Resources/EvsaVan. Authenticate, Register and
 * GetViewer all return null. GetViewer gives up early when the user has no token. GetBundles reads
 * one fixed file and falls back to an empty list. GetExperiences reads a file named by the guid it
 * is given and returns null when there is none. Both readers fill wrapper objects so JsonUtility
 * can parse a JSON object holding the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvsaVan
{
    [System.Serializable]
    public class APISystem
    {
        public string endpoint;
        // ==========

        public APISystem(string _endpoint)
        {
            endpoint = _endpoint;
        }

        // ==========
        public AuthToken Authenticate(User _user)
        {

            Dictionary<string, string> postData = new Dictionary<string, string>
            {
                {"email", _user.email},
                {"first_name", _user.nameFirst},
                {"last_name", _user.nameLast},
                {"password", _user.password},
                {"username", _user.username},
            };

            return null;

        }

        // ==========
        public AuthToken Register(User _user)
        {

            return null;

        }

        public Viewer GetViewer(User _user, Device _device, App app)
        {
            // A user without a token gets null before any device field is read.
            if (_user.authToken == null) { return null; }
            // ============================================================================
            Dictionary<string, string> postData = new Dictionary<string, string>
            {
                {"appname", app.name},
                {"OS", _device.operatingSystem},
                {"OS_family", _device.operatingSystemFamily},
                {"device_id", _device.guid},
                {"memory_size", _device.memorySize},
                {"model", _device.model},
                {"name", _device.name}
            };

            return null;
        }

        public List<Bundle> GetBundles()
        {
            // Loads "EvsaVan/bundlelist" from a Resources folder. Resources.Load takes the path
            // without a file extension.
            TextAsset data = Resources.Load<TextAsset>("EvsaVan/bundlelist");

            if (data == null)
            {
                Debug.Log("Load Remote Bundles");
                // Returns an empty list rather than null, so a caller can loop over the result
                // without a null check.
                return new List<Bundle>();
            }

            var bundleList = new BundleList();
            // FromJsonOverwrite fills the existing wrapper in place. Only JSON keys that match
            // field names, here bundles, are written.
            JsonUtility.FromJsonOverwrite(data.text, bundleList);
            return bundleList.bundles;
        }

        /// <summary>
        /// The guid is used directly as a Resources path under "EvsaVan/". Returns null when there
        /// is no matching file.
        /// </summary>
        public List<Experience> GetExperiences(string guid)
        {
            TextAsset data = Resources.Load<TextAsset>("EvsaVan/" + guid);
            if (data == null)
            {
                Debug.Log("Load Remote Experience");
                return null;
            }

            var experienceList = new ExperienceList();
            // Same pattern as GetBundles, except the JSON key must be experiences.
            JsonUtility.FromJsonOverwrite(data.text, experienceList);
            return experienceList.experiences;
        }



    }

}
