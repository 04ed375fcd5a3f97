/*
 * Adds a bundle-supplied prefab under this one. PopulatePrefab reads the asset from the Prefab
 * component on the same object. It then instantiates the bundle prefab named in meta.prefab as a
 * child, if the active bundle contains it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EvsaVan
{
    [RequireComponent(typeof(Prefab))]
    public class PrefabPrefab : MonoBehaviour
    {

        public Asset asset;
        public GameSystem gameSystem;
        // ==========
        private void Awake()
        {
            gameSystem = GameSystem.instance;
        }

        public void PopulatePrefab()
        {
            asset = this.GetComponent<Prefab>().asset;

            // The name in meta.prefab must match an asset in the active bundle. When it does not,
            // nothing is added and no error is logged.
            if (gameSystem.activeBundle.BundleResource.Contains(asset.meta.prefab))
            {
                GameObject prefab = gameSystem.activeBundle.BundleResource.LoadAsset<GameObject>(asset.meta.prefab);
                // LoadAsset returns the asset itself, so an instance of it is placed under this one.
                Instantiate(prefab, this.transform);

            }

        }

    }

}
