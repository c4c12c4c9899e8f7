using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using System;
using System.IO;
using System.Linq;
using Firebase.Storage;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class AssetsManager : MonoBehaviour {
    #region Singleton
    public static AssetsManager instance;
    #endregion

    #region Public Fields
    StorageReference storage_ref;
    public static FirebaseStorage storage;
    private string Storage_Path = "gs://game-assets.example/";

    public string versionRef;

    private int FileCount;
    private string folderRef;
    #endregion

    #region Private Fields
    private List<string> CategoriesNames;
    List<UnityEngine.Object> PreloadedAssets;
    Dictionary<string, AssetBundle> PreloadedBundles;
    Dictionary<string, JSONObject> BundleDict;
    #endregion
    //=====================================================================================

    private void Awake() {
        if (instance != null && instance != this) {
            DestroyImmediate(this);
        }
        else {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    private void OnDestroy() {
        if (instance == this) {
            instance = null;
            UnloadAllPreloaded();
        }
    }

    private void Start()
    {
        instance = this;
    }

    //this is the procces entry point
    public void GetVersion(Action callback)
    {
        StopAllCoroutines();
        MVCApplication.instance.scenesManager.loadingOverlay.m_subLoadingText.Activate();
        if(PreloadedBundles != null)
        {
            UnloadAllPreloaded();
        }
        if (VersionManager.CurrentServerType == VersionManager.ServerType.Live) {
            folderRef = "Release/";
        }
        else
        {
            folderRef = "Develop/";
        }
        storage = FirebaseStorage.DefaultInstance;
        BundlesVersionDB.GetJson(delegate (string json)
        {
            //Get the current version reference, versionRef
            var bundlesJson = JSONObject.Create(json);
            var versionList = JMng._JMng.GetJSONObject("bundles", bundlesJson);
            var versionRefList = JMng._JMng.GetStringList("versions", bundlesJson);

            BundleDict = new Dictionary<string, JSONObject>();
            FileCount = 0;
            //Set the preloaded bundles container
            PreloadedBundles = new Dictionary<string, AssetBundle>();
            PreloadedAssets = new List<UnityEngine.Object>();

            CategoriesNames = new List<string>();

            GetVersionReference(versionRefList);

            for (int i = 0; i < versionList.list.Count; i++)
            {
                var category = versionList.list[i];
                for (int j = 0; j < category.keys.Count; j++)
                {
                    var bundleKey = category.keys[j];
                    var bundle = category.GetField(bundleKey);
                    int bundleVersion = (int)bundle.GetField("version").n;

                    if (!CheckBundleCache(bundleKey) || !CheckAndLoadLastVersion(bundleKey, bundleVersion)) {
                        BundleDict.Add(bundleKey, bundle);
                        CategoriesNames.Add(versionList.keys[i]);
                    }
                    
                }
            }
            if (BundleDict.Count > 0)
            {
                //check connection
                if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                {
                    MVCApplication.instance.scenesManager.loadingOverlay.m_downloadPopup.ShowDownloadPopup(Localization.Instance.GetText("network_downloadWarning_upper"), Localization.Instance.GetText("network_downloadWarning_lower"),
                        delegate
                        {
                            StartCoroutine(UpdateBundles(callback));
                        });
                }
                else
                {
                    StartCoroutine(UpdateBundles(callback));
                }
                
            }
            else
            {
                Debug.LogWarning("All bundles up to date.");
                callback();
            }
        }, null);
    }

    private void GetVersionReference(List<string> versionList)
    {
        for (int i = 0; i < versionList.Count; i++)
        {
            if (VersionManager.StringVersionCheck(versionList[i]))
            {
                versionRef = versionList[i] ;
            }
        }
    }

    IEnumerator UpdateBundles(Action callback)
    {
        Debug.LogWarning("Starting Update of "+BundleDict.Count+ " bundles.");
        for (int i = 0; i < BundleDict.Count; i++)
        {
            DownloadVersion(BundleDict.Keys.ElementAt(i), CategoriesNames[i]);
            yield return null;
        }

        while (FileCount < BundleDict.Count)
        {
            yield return null;
        }

        Debug.LogWarning("Finished updating.");

        callback();
    }

    IEnumerator PreloadBundle(string bundle) {
        string preloadString = PlayerPrefs.GetString("bundle_preload_" + bundle);
        if (preloadString != string.Empty) {
            yield return StartCoroutine(BundleLoader(preloadString, delegate (AssetBundle loadedBundle) {
                if (loadedBundle) {
                    PreloadedBundles.Add(bundle, loadedBundle);
                    UnityEngine.Object[] preloadedAssets = loadedBundle.LoadAllAssets();
                    for (int i = 0; i < preloadedAssets.Length; i++)
                    {
                        PreloadedAssets.Add(preloadedAssets[i]);
                    }
                }

            }));
        }
    }

    bool CheckIfPreloaded(string bundleName) {
        if (PlayerPrefs.GetString("bundle_preload_" + bundleName) != string.Empty) {
            return true;
        }
        return false;
    }

    #region SetAssetsToIsland
    public void AssignIsland(int islandNumber, Action<Island> callback)
    {
        StartCoroutine(GetFileFromBundle<GameObject>("world" + islandNumber, "Island", delegate (UnityEngine.Object prefab){
            GameObject newPrefab = null;
            if (prefab != null)
            {
                newPrefab = prefab as GameObject;
                callback(newPrefab.GetComponent<Island>());
            }
            else
            {
                if (islandNumber > 0)
                {
                    AssignIsland(islandNumber - 1, callback);
                }
                else
                {
                    callback(MVCApplication.instance.model.IslandsModel.PlayerIsland);
                }
            }
        }));
    }
    #endregion

    #region SFX Functions
    public void AssignLocution(Action<SFXData> callback) {
        StartCoroutine(GetFileFromBundle<SFXData>("petsounds", "PetSFXDataObject", delegate (UnityEngine.Object sfxData) {
            SFXData locData = sfxData as SFXData;
            callback(locData);
        }));
    }
    #endregion

    #region SetAssetsToImage
    public void AssignImage(Image imgComponent, string bundleName, string imgName, Action assignCB) {
        StartCoroutine(GetFileFromBundle<Texture2D>(bundleName, imgName, delegate (UnityEngine.Object bundleObj) {
            Image img = imgComponent;
            Texture2D texture = bundleObj as Texture2D;
            Sprite newSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            img.sprite = newSprite;
            assignCB();
        }));
    }

    public void GetSprites(string bundleName, string[] imgName, Action<List<Sprite>> spritesCB) {
        StartCoroutine(GetFilesFromBundle<Texture2D>(bundleName, imgName, delegate (List<Texture2D> bundleObjs) {
            List<Sprite> newSprites = new List<Sprite>();
            for (int i = 0; i < bundleObjs.Count; i++)
            {
                Texture2D texture = bundleObjs[i];
                Sprite newSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                newSprite.name = texture.name;
                newSprites.Add(newSprite);
            }
            spritesCB(newSprites);
        }));
    }

    public void AssignDownloadImage(Image imgComponent, string imgName, Action downloadCB) {
        
        Debug.Log("AssignDownloadImage : " + gameObject.activeInHierarchy);
        
        StartCoroutine(CheckImageCache(imgName, imgComponent, delegate (bool hasCache) {
            if (!hasCache) {
                StorageReference islandRef = storage.GetReferenceFromUrl(Storage_Path + folderRef + "Images/" + imgName);
                Task urlTask = islandRef.GetDownloadUrlAsync().ContinueWith((result) => {
                    if (!result.IsFaulted && !result.IsCanceled) {
                        StartCoroutine(DownloadImage(result.Result.ToString(), imgName, delegate (Sprite sprite) {
                            imgComponent.overrideSprite = sprite;
                            if (downloadCB != null)
                                downloadCB();
                        }));
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else {
                if (downloadCB != null)
                    downloadCB();
            }
        }));
    }
    #endregion
    //=====================================================================================


    #region Get Bundle Assets Functions
    bool CheckBundleCache(string bundleName) {
        return File.Exists(Application.persistentDataPath + "/" + bundleName);
    }

    IEnumerator CheckImageCache(string imgName, Image imgComponent, Action<bool> hasCache) {
        string pathToIcon = Path.Combine(Application.persistentDataPath, imgName);
        if (File.Exists(pathToIcon)) {
            WWW localWWW = new WWW("file:///" + Application.persistentDataPath + "/" + imgName);
            yield return localWWW;
            if (localWWW.bytes.Length > 0) {
                Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                texture.LoadImage(localWWW.bytes);
                imgComponent.overrideSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                hasCache(true);
            }
            else {
                hasCache(false);
            }
        }
        else {
            hasCache(false);
        }
    }

    IEnumerator DownloadImage(string url, string imgName, Action<Sprite> callback) {
        WWW www = new WWW(url);
        yield return www;
        if(www.bytes.Length > 0) {
            File.WriteAllBytes(Application.persistentDataPath + "/" + imgName, www.bytes);
        }
        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
        texture.LoadImage(www.bytes);
        callback(Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
    }

    #region AssignPet
    public void AssignPet(PetType petType, SkeletonAnimation skeletonAnimation, string skinName, Action petCB = null) {
        StartCoroutine(GetAllFilesFromBundle("pets", delegate (UnityEngine.Object[] list) {
            GetSkeletonFromBundle(list, petType.ToString(), skinName, delegate (SkeletonDataAsset skeletonData) {
                skeletonAnimation.SwitchPetDataAssetAndReset(skeletonData, skinName, petType);
                if (petCB != null) {
                    petCB();
                }
            });
        }));
    }

    public void AssignChest(PetType petType, SkeletonAnimation skeletonAnimation, string skinName, Action chestCB = null) {
        StartCoroutine(GetAllFilesFromBundle("petchests", delegate (UnityEngine.Object[] list) {
            GetSkeletonFromBundle(list, petType.ToString() + "Chest_SkeletonData", skinName, delegate (SkeletonDataAsset skeletonData) {
                skeletonAnimation.SwitchPetDataAssetAndReset(skeletonData, skinName, petType);
                if (chestCB != null) {
                    chestCB();
                }
            });
        }));
    }

    public void AssignEmoji(PetType petType, SkeletonAnimation skeletonAnimation, string skinName, Action emojiCB = null) {
        StartCoroutine(GetAllFilesFromBundle("petemoji", delegate (UnityEngine.Object[] list) {
            GetSkeletonFromBundle(list, petType.ToString()+ "Emoji_SkeletonData",skinName, delegate (SkeletonDataAsset skeletonData) {
                skeletonAnimation.SwitchPetDataAssetAndReset(skeletonData, skinName, petType);
                if(emojiCB != null) {
                    emojiCB();
                }
            });
        }));
    }

    private void GetSkeletonFromBundle(UnityEngine.Object[] list, string assetName, string skinName, Action<SkeletonDataAsset> skeletonDataCB) {
        List<SkeletonDataAsset> dataList = new List<SkeletonDataAsset>();
        for (int i = 0; i < list.Length; i++) {
            if (list[i].name.Contains("SkeletonData")) {
                dataList.Add(list[i] as SkeletonDataAsset);
            }
        }
        for (int i = 0; i < dataList.Count; i++) {
            if (dataList[i]) {
                SkeletonDataAsset newSkeletonData = dataList[i];
                if (newSkeletonData.name.ToLower().Contains(assetName.ToLower())) {
                    skeletonDataCB(newSkeletonData);
                }
            }
        }
    }

    private void EditorSpineFix(SkeletonAnimation skeletonAnimation) {
        var renderers = skeletonAnimation.GetComponentsInChildren<Renderer>();
        foreach (var renderer in renderers)
        {
            var originalMaterials = renderer.sharedMaterials;
            var originalShaders = new string[originalMaterials.Length];
            for (int i = 0; i < originalMaterials.Length; i++)
                originalShaders[i] = originalMaterials[i].shader.name;

            for (int i = 0; i < originalMaterials.Length; i++)
                originalMaterials[i].shader = Shader.Find(originalShaders[i]);
        }
    }
    #endregion
    #endregion
    //=====================================================================================




    //=====================================================================================
    #region Download File from Storage
    void DownloadVersion(string bundleName, string categoryName)
    {
        float perc = ((float)FileCount / (float)BundleDict.Count) * 100;

        storage_ref = storage.GetReferenceFromUrl(Storage_Path + folderRef + versionRef + "/Android/" + bundleName);
        string localFile = Application.persistentDataPath + "/" + bundleName;
        var task = storage_ref.GetFileAsync(localFile, new StorageProgress<DownloadState>((DownloadState state) => {
        }), CancellationToken.None);

        task.ContinueWith((resultTask) => {
            if (resultTask.IsFaulted) {
                //show alert message
                MVCApplication.instance.scenesManager.loadingOverlay.m_downloadPopup.ShowDownloadPopup(Localization.Instance.GetText("network_downloadFaulted_upper"), Localization.Instance.GetText("network_downloadFaulted_lower"),
                    delegate
                    {
                        //restart download process
                        RestartLoading();
                    });
            }
            else if (resultTask.IsCanceled) {
                //show alert message
                MVCApplication.instance.scenesManager.loadingOverlay.m_downloadPopup.ShowDownloadPopup(Localization.Instance.GetText("network_downloadCanceled_upper"), Localization.Instance.GetText("network_downloadCanceled_lower"),
                    delegate
                    {
                        //restart download process
                        RestartLoading();
                    });
            }
            else {
                FileCount++;

                //decay of %50 to the percent of entry point loading
                perc = ((float)FileCount / (float)BundleDict.Count) * 50;

                MVCApplication.instance.scenesManager.loadingOverlay.SetLoadingPercentage((int)perc);
                
                SetBundleVersion(bundleName, BundleDict[bundleName]);
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }
    #endregion
    
    #region Bundle Loaders
    public IEnumerator GetFileFromBundle<T>(string bundleName, string fileName, Action<UnityEngine.Object> callback) {
        if (CheckIfPreloaded(bundleName)) {
            UnityEngine.Object foundObject = PreloadedAssets.Find((item) => item is T && item.name == fileName);
            callback(foundObject);
        }
        else {
            yield return StartCoroutine(BundleLoader(bundleName, delegate (AssetBundle bundle) {
                UnityEngine.Object loadedAsset = null;
                if (bundle != null) {
                    loadedAsset = bundle.LoadAsset<UnityEngine.Object>(fileName);
                }
                callback(loadedAsset);
            }));
        }
    }

    public IEnumerator GetFilesFromBundle<T>(string bundleName, string[] fileNames, Action<List<T>> callback) where T : UnityEngine.Object {
        if (CheckIfPreloaded(bundleName)) {
            List<UnityEngine.Object> foundObjects = PreloadedAssets.FindAll((item) => item is T && fileNames.Contains(item.name));
            callback(foundObjects.ConvertAll(o => (o as T)));
        }else {
            yield return StartCoroutine(BundleLoader(bundleName, delegate (AssetBundle bundle) {
                List<T> loadedAssets = bundle.LoadAllAssets<T>().ToList();
                List<T> foundObjects = loadedAssets.FindAll((item) => {
                    return fileNames.Contains(item.name);
                });
                callback(foundObjects);
            }));
        }
    }

    public IEnumerator GetAllFilesFromBundle(string bundleName, Action<UnityEngine.Object[]> callback) {
        yield return StartCoroutine(BundleLoader(bundleName, delegate (AssetBundle bundle) {
            UnityEngine.Object[] loadedAssets = null;
            if (bundle) {
                loadedAssets = bundle.LoadAllAssets<UnityEngine.Object>();
            }
            callback(loadedAssets);
        }));
    }

    public IEnumerator GetAllSpritesFromBundle(string bundleName, Action<Sprite[]> callback) {
        yield return StartCoroutine(BundleLoader(bundleName, delegate (AssetBundle bundle) {
            Sprite[] loadedAssets = bundle.LoadAllAssets<Sprite>();
            callback(loadedAssets);
        }));
    }

    public List<string> m_bundlesLoadingQueue = new List<string>();
    IEnumerator BundleLoader(string bundleName, Action<AssetBundle> callback) {
        while (m_bundlesLoadingQueue.Contains(bundleName)) {
            yield return new WaitForEndOfFrame();
        }

        m_bundlesLoadingQueue.Add(bundleName);

        AssetBundle bundle = null;
        foreach (AssetBundle assetBundle in AssetBundle.GetAllLoadedAssetBundles()) {
            if (assetBundle.name.Equals(bundleName)) {
                bundle = assetBundle;
                m_bundlesLoadingQueue.Remove(bundle.name);
                break;
            }
        }

        if (!bundle && CheckBundleCache(bundleName)) {
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(Application.persistentDataPath + "/" + bundleName);
            yield return request;
            bundle = request.assetBundle;
            m_bundlesLoadingQueue.Remove(bundleName);
            callback(bundle);
        }
        else {
            m_bundlesLoadingQueue.Remove(bundleName);
            callback(bundle);
        }
    }
    #endregion

    #region UnLoaders
    public void BundleUnloader() {
        Resources.UnloadUnusedAssets();
    }

    void UnloadAllPreloaded() {
        if(PreloadedBundles != null)
        {
            for (var i = 0; i < PreloadedBundles.Count; i++)
            {
                PreloadedBundles.ElementAt(i).Value.Unload(true);
            }

            PreloadedBundles.Clear();
        }
    }
    #endregion
    //=====================================================================================

    #region Set Data locally 
    void SetBundleVersion(string bundleName, JSONObject bundleJson) {
        PlayerPrefs.SetInt("bundle_" + bundleName, (int)bundleJson.GetField("version").n);

        if (bundleJson.GetField("preload").b) {
            PlayerPrefs.SetString("bundle_preload_" + bundleName, bundleName);
            StartCoroutine(PreloadBundle(bundleName));
        }
    }

    bool CheckAndLoadLastVersion(string bundle, int version)
    {
        int localBundleVersion = PlayerPrefs.GetInt("bundle_" + bundle);
        //set the type of bundle preload
        if (localBundleVersion == version && PlayerPrefs.GetString("ProjectVersion", "1.0.43") == versionRef)
        {
            StartCoroutine(PreloadBundle(bundle));
            return true;
        }
        return false;
    }


    void RestartLoading()
    {
        StopAllCoroutines();
        Loading.StartLoading();

        //unload all asset bundles
        UnloadAllPreloaded();
    }
    #endregion
    //=====================================================================================
}
