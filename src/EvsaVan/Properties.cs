/*
 * Settings asset, made from the EvsaVan/Properties menu, that GameSystem loads from Resources for
 * user tracking, the default user, app identity, the API endpoint and the target frame rate.
 */
using UnityEngine;

namespace EvsaVan
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "EvsaVan/Properties")]
    public class Properties : ScriptableObject
    {
        public bool userTracking;
        public bool userRequired;
        public DefaultUser defaultUser;

        public string appName;
        public string appGUID;
        public string apiEndpoint;

        public int frameRate = 60;

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
