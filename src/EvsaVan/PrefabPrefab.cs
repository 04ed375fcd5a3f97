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

            // AssetBundle.Contains needs the exact asset name given in meta.prefab.
            if (gameSystem.activeBundle.BundleResource.Contains(asset.meta.prefab))
            {
                GameObject prefab = gameSystem.activeBundle.BundleResource.LoadAsset<GameObject>(asset.meta.prefab);
                // LoadAsset returns the asset itself, not an instance in the scene. Here its
                // transform is parented directly and nothing is created with Instantiate.
                prefab.transform.parent = this.transform;

            }

        }

    }

}
