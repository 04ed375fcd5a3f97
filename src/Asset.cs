using System;
using System.Collections.Generic;
using UnityEngine;
//============================================

[Serializable]
public class Asset
{
    //============================================
    public string guid;
    //============================================
    public string title;
    /// <summary>
    /// Compared in lower case to choose the prefab. "prefab" means a custom bundle prefab; any
    /// other value is a Resources path under EvsaVan/Prefabs.
    /// </summary>
    public string type;
    public string subtitle;
    public string description;
    public string image;
    public AssetMeta meta;

}


[Serializable]
public class AssetList
{
    //============================================
    public List<Asset> assets;

}

[Serializable]
public class AssetMeta
{
    //============================================
    public string movie;
    public string audio;
    public string gallery;
    /// <summary>
    /// Held as a string, not a bool. PrefabInfoBox turns on autoplay only for the exact text
    /// "true".
    /// </summary>
    public string autoplay; //In the Django admin the CheckBoxField does not work with the api
    public string question;
    public string choice;
    public string answer;
    public string prefix;
    public string description; //Unused
    /// <summary>
    /// Name of the asset inside the bundle's AssetBundle, used for "prefab" type assets.
    /// </summary>
    public string prefab;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float posX;
    public float posY;
    public float posZ;
    /// <summary>
    /// SetAsset applies this only when it is greater than 0, so 0 keeps the prefab's own scale.
    /// </summary>
    public float scale;
    /// <summary>
    /// When true, showing the prefab pauses Vuforia instead of only hiding the tracking UI.
    /// </summary>
    public bool takeover;
}
