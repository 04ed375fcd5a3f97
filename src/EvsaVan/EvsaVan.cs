/*
 * Defines the serializable records shared across the app. Device reads its identity from
 * SystemInfo. App carries a name and guid. User holds credentials and an auth token. Bundle and
 * Experience records are read from JSON. A Bundle holds its experiences and the loaded AssetBundle
 * its content comes from, and each Experience holds the Asset entries that ExperienceDatabase
 * turns into prefabs. BundleList and ExperienceList wrap those lists so JsonUtility can fill them
 * from an object with a bundles or experiences key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

namespace EvsaVan
{
    // ====================================
    [Serializable]
    public class Device
    {
        // any info that identifies what device this is 
        public string operatingSystem;
        public string operatingSystemFamily;
        public string guid;
        public string memorySize;
        public string model;
        public string name;


        // ==========
        // loads data from the device
        // ==========
        public void LoadDevice()
        {
            // Every field is a string, so the enum family and the integer memory size are
            // converted with ToString. systemMemorySize is reported in megabytes.
            this.name = SystemInfo.deviceName;
            this.model = SystemInfo.deviceModel;
            // This identifier is what APISystem sends as device_id and what analytics events
            // record as the device.
            this.guid = SystemInfo.deviceUniqueIdentifier;
            this.operatingSystem = SystemInfo.operatingSystem;
            this.operatingSystemFamily = SystemInfo.operatingSystemFamily.ToString();
            this.memorySize = SystemInfo.systemMemorySize.ToString();
        }
    }

    // ====================================
    [Serializable]
    public class App
    {
        public string name;
        public string guid;

        // ==========
        public App(string _name, string _guid)
        {
            name = _name;
            guid = _guid;
        }
    }


    // ====================================
    [Serializable]
    public class User
    {
        // any info that identifies who this user is 
        public string username;
        public string nameFirst;
        public string nameLast;
        public string password;

        // result of a successful authentication
        public AuthToken authToken;
        public string guid;
        public string email;
    }

    /// <summary>
    /// A plain wrapper around the token string. DefaultUser and APISystem only test whether the
    /// reference is null.
    /// </summary>
    [Serializable]
    public class AuthToken
    {
        public string token;
        public AuthToken(string _token)
        {
            token = _token;
        }
    }

    public class Viewer
    {
        public App app;
        public Device device;
        public string name;
    }

}






[System.Serializable]
public class Bundle
{
    public string guid;
    public string title;
    public string subtitle;
    public string description;
    public string code;
    public bool active;
    public string image;
    /// <summary>
    /// The loaded AssetBundle that ExperienceDatabase and the prefab components load prefabs,
    /// textures, audio and the Vuforia dataset files from.
    /// </summary>
    public AssetBundle BundleResource;

    public List<Experience> experiences;
}

public class BundleList
{
    //Used to read the bundlelist.json file
    public List<Bundle> bundles;
}

//============================================
[System.Serializable]
public class Experience
{

    public string guid;
    public string title;
    public string subtitle;
    public string description;
    public string image;
    public string meta;
    /// <summary>
    /// Defaults to true. ExperienceDatabase skips any experience whose flag is false.
    /// </summary>
    public bool active = true;
    public List<Asset> assets;
    public GameObject prefab;

}

public class ExperienceList
{
    //============================================
    public List<Experience> experiences;
}
