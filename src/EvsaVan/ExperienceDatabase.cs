/*
 * Builds the scene content for the active bundle and connects it to Vuforia image targets. At
 * Start, LoadBundleExperiences creates one container per active experience, named by the
 * experience guid, and fills it with a prefab per asset. It then registers LoadVuforiaDatabase to
 * run once Vuforia has started. That method writes the bundle's dataset files to persistent
 * storage unless an override pair already exists there, loads and activates the dataset, and
 * re-parents each container found by trackable name under its trackable. The container is hidden
 * until ARTargetEvents shows it. Experience guids must therefore equal the trackable names in the
 * dataset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia;

namespace EvsaVan
{

    public class ExperienceDatabase : MonoBehaviour
    {
        public GameObject experienceContainer;
        public GameObject missingPrefab;
        public string guiMessage;

        private GameSystem gameSystem;
        private Bundle activeBundle;
        private ObjectTracker vuforiaObjectTracker;
        private DataSet vuforiaDataSet;
        public UIDebug debugUI;
        public void Start()
        {
            // Both the game system and its active bundle are read here, so GameSystem.instance
            // must be set up with a bundle before this component starts.
            gameSystem = GameSystem.instance;
            activeBundle = gameSystem.activeBundle;

            // The containers must exist before the Vuforia callback runs, because
            // LoadVuforiaDatabase finds them by name.
            LoadBundleExperiences();
            VuforiaARController.Instance.RegisterVuforiaStartedCallback(LoadVuforiaDatabase);
        }
        // ==================================
        public void LoadBundleExperiences()
        {
            var bundle = GameSystem.instance.activeBundle;

            // Expects a non-null experiences list. An empty list creates no containers.
            if (bundle.experiences.Count > 0)
            {
                // Load the bundle assets
                foreach (Experience exp in bundle.experiences)
                {
                    if (exp.active == true)
                    {

                        // The container's name is the experience guid, which LoadVuforiaDatabase
                        // later passes to GameObject.Find as a trackable name.
                        GameObject assetContainer = new GameObject(exp.guid);
                        assetContainer.transform.parent = experienceContainer.transform;

                        GameObject prefab = null;
                        foreach (var asset in exp.assets)
                        {
                            // Lower-casing makes "Prefab" and "PREFAB" both select the bundle
                            // branch, and turns any other type into a lower-case Resources path.
                            var assetType = asset.type.ToLower();
                            if (assetType == "prefab")
                            {
                                try
                                {
                                    // The wrapper prefab is created first. If the custom prefab
                                    // then fails to load, the MissingPrefab takes the wrapper's
                                    // place.
                                    prefab = Instantiate(Resources.Load("EvsaVan/Prefabs/BundlePrefab") as GameObject, assetContainer.transform);

                                    // this is a custom prefab
                                    Instantiate(bundle.BundleResource.LoadAsset<GameObject>(asset.meta.prefab), prefab.transform);
                                }
                                catch (Exception)
                                {
                                    // missing prefab from bundle, Display GUI showing missing prefab
                                    Destroy(prefab);
                                    // Replaces the destroyed wrapper, so a failed custom prefab
                                    // still leaves one visible placeholder under the container.
                                    prefab = Instantiate(Resources.Load("EvsaVan/Prefabs/MissingPrefab") as GameObject, assetContainer.transform);
                                    Debug.Log("missing custom prefab: " + asset.meta.prefab);
                                }
                                // SetAsset runs after Instantiate, so the component's Awake has
                                // already run.
                                prefab.GetComponent<Prefab>().SetAsset(asset);
                            }
                            else
                            {
                                try
                                {
                                    // Resources.Load returns null for an unknown type, and
                                    // Instantiate then throws, which sends control to the catch
                                    // block. For example, type "Video" loads
                                    // EvsaVan/Prefabs/video.
                                    prefab = Instantiate(Resources.Load("EvsaVan/Prefabs/" + assetType) as GameObject, assetContainer.transform);
                                }
                                catch (Exception)
                                {
                                    prefab = Instantiate(Resources.Load("EvsaVan/Prefabs/MissingPrefab") as GameObject, assetContainer.transform);
                                    Debug.Log("missing default prefab: " + assetType);
                                }
                                prefab.GetComponent<Prefab>().SetAsset(asset);
                            }
                            // Whichever prefab was created, the normal one or the missing
                            // placeholder, is named after the asset guid.
                            prefab.name = asset.guid;
                        }
                    }
                }
            }
        }

        public void LoadVuforiaDatabase()
        {
            // For a bundle code "ABC" this gives persistentDataPath/abc/. The override case
            // appends override/ to it.
            var fileFolder = Application.persistentDataPath + "/" + activeBundle.code.ToLower() + "/";
            GameSystem.instance.Log("Loading Vuforia");
            //Are we overriding the database for this bundle?
            //Look in our persistent data first
            if (CheckForOverrideDatabase(activeBundle.code.ToLower()) == true)
            {
                fileFolder += "override/";
                Debug.Log("Override Database");
                debugUI.OverrideDatabaseFlag();
            }
            else
            {
                CreateLocalVuforiaDatabase(fileFolder);
            }

            vuforiaObjectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            vuforiaDataSet = vuforiaObjectTracker.CreateDataSet();

            // The absolute storage type makes Vuforia use the full persistent-data path as given.
            // Vuforia reads the matching .dat file next to the .xml.
            if (vuforiaDataSet.Load(fileFolder + "dataset.xml", Vuforia.VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
            {
                // Vuforia datasets are activated while the object tracker is stopped, so it is
                // stopped before activation and started again afterwards.
                TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
                // Activate the DataSets
                if (!vuforiaObjectTracker.ActivateDataSet(vuforiaDataSet))
                {
                    Debug.Log("<color=yellow>Failed to Activate DataSet</color>");
                }
                if (!vuforiaObjectTracker.Start())
                {
                    Debug.Log("<color=yellow>Tracker Failed to Start.</color>");
                }

                // Lists the trackables the state manager knows about, including those created from
                // the dataset just activated.
                IEnumerable<Vuforia.TrackableBehaviour> tbehaviours = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();

                foreach (TrackableBehaviour tb in tbehaviours)
                {
                    var assetContainer = GameObject.Find(tb.TrackableName); //find the asset container

                    if (assetContainer != null)
                    {
                        // Only behaviours still carrying the default name get the handler,
                        // renderer and new name, so a trackable is set up once.
                        if (tb.name == "New Game Object")
                        {

                            tb.gameObject.AddComponent<ARTargetEvents>();
                            tb.gameObject.AddComponent<Vuforia.TurnOffBehaviour>();
                            tb.gameObject.AddComponent<MeshRenderer>();
                            tb.gameObject.name = tb.TrackableName + "_AR";
                        }

                        assetContainer.transform.parent = tb.gameObject.transform;
                        // After the rename, a later Find for the guid no longer matches this
                        // container.
                        assetContainer.name = "assets";
                        // Hidden until ARTargetEvents sees the target. This also raises OnDisable
                        // on the prefabs inside it.
                        assetContainer.gameObject.SetActive(false);

                        // Every matched trackable needs an ARTargetEvents component here. Only
                        // renamed ones get one added above.
                        tb.gameObject.GetComponent<ARTargetEvents>().arTarget = assetContainer.gameObject;

                    }
                    else
                    {
                        gameSystem.Log("Cant find: " + tb.TrackableName);
                    }
                }
            }
            else
            {
                Debug.LogError("<color=yellow>Failed to load dataset: " + fileFolder + "dataset.xml</color>");
            }

            // Runs whether or not the dataset loaded, so the tracker is started in both outcomes.
            TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
        }

        public void UnloadDatabase()
        {
            // Removes the started callback so a destroyed database object is not called when
            // Vuforia starts later.
            VuforiaARController.Instance.UnregisterVuforiaStartedCallback(LoadVuforiaDatabase);
        }

        public void OnDestroy()
        {
            UnloadDatabase();
        }

        // Check to see if these bundles needs to be overidden
        public bool CheckForOverrideDatabase(string bundleCode)
        {
            var fileOverride = Application.persistentDataPath + "/" + bundleCode + "/override/dataset.dat";
            var fileOverrideXML = Application.persistentDataPath + "/" + bundleCode + "/override/dataset.xml";

            if (File.Exists(fileOverride) && File.Exists(fileOverrideXML))
            {
                return true;
            }
            return false;


        }

        public void CreateLocalVuforiaDatabase(string dataDirectory)
        {
            //loadFile dataset from AssetBundle
            if (!Directory.Exists(dataDirectory))
            {
                // Creates the folder (and any parents) so the WriteAllBytes calls below have a
                // place to write.
                Directory.CreateDirectory(dataDirectory);
            }
            //Create the local vuforia database in PersistentData\{bundlecode}\
            var datFile = activeBundle.BundleResource.LoadAsset(activeBundle.code.ToLower() + ".dat.bytes") as TextAsset;

            if (datFile == null)
            {
                Debug.Log("Missing Dat File");
                // Returns without writing the XML either, so the Load call afterwards fails unless
                // earlier files remain in the folder.
                return;
            }
            File.WriteAllBytes(dataDirectory + "dataset.dat", datFile.bytes);
            var xmlFile = activeBundle.BundleResource.LoadAsset(activeBundle.code.ToLower() + ".xml.bytes") as TextAsset;
            if (xmlFile == null)
            {
                return;
            }
            File.WriteAllBytes(dataDirectory + "dataset.xml", xmlFile.bytes);

        }

        }

    
}
