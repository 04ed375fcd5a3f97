/*
 * The base component on every placed asset prefab. SetAsset stores the Asset, fires OnAssetLoad so
 * other components can read it, and applies the asset's local scale, position and Euler rotation.
 * Enabling the object calls ShowPrefab and disabling it calls HidePrefab. This happens whenever
 * the parent container is shown or hidden as its target is found or lost. These calls either call
 * VuforiaPause for takeover assets or call HideTrackingUI.
 */
using UnityEngine;
using UnityEngine.Events;


namespace EvsaVan
{
    public class Prefab : MonoBehaviour
    {
        [HideInInspector]
        public Asset asset;

        private bool loaded;

        [Header("OnAssetLoad")]
        public UnityEvent OnAssetLoad;

        private VuforiaCameraControl vuforiaController;
        public void Start()
        {
            init();
        }

        public void Awake()
        {
            // Instantiate runs Awake at once, so the camera reference is set before
            // ExperienceDatabase calls SetAsset. Start repeats the same lookup later.
            init();
        }

        public void init()
        {
            Debug.Log("loading");
            // Requires a scene object named exactly "ARCamera" with a VuforiaCameraControl
            // component.
            vuforiaController = GameObject.Find("ARCamera").GetComponent<VuforiaCameraControl>();
            loaded = true;
        }
        public void SetAsset(Asset _asset)
        {
            asset = _asset;
            // Listeners run before the transform values below are applied, so they see the prefab
            // at its instantiated placement.
            OnAssetLoad.Invoke();

            // A scale of 0 or less keeps the prefab's current scale. The unset default of 0
            // therefore leaves it unchanged.
            if (asset.meta.scale > 0)
            {
                transform.localScale = new Vector3(asset.meta.scale, asset.meta.scale, asset.meta.scale);
            }
            transform.localPosition = new Vector3(asset.meta.posX, asset.meta.posY, asset.meta.posZ);
            transform.localEulerAngles = new Vector3(asset.meta.rotX, asset.meta.rotY, asset.meta.rotZ);
        }


        public void HidePrefab()
        {
            // init already sets loaded to true, so this branch runs after Awake.
            if (loaded == true)
            {
                vuforiaController.VuforiaPause(false);
            }
            loaded = true;
        }

        public void ShowPrefab()
        {
            // Takeover assets call VuforiaPause(true). Other assets only call
            // HideTrackingUI(true).
            if (asset.meta.takeover)
            {
                if (loaded == true)
                {
                    vuforiaController.VuforiaPause(true);
                }
            }
            else
            {
                vuforiaController.HideTrackingUI(true);
            }
        }

        public void OnEnable()
        {
            ShowPrefab();
        }
        public void OnDisable()
        {
            HidePrefab();
        }
    }
}
