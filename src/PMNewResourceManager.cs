/*
 * Keeps a persistent catalogue of tagged resources, whose entries point at a Unity Resources path,
 * a file in a PMResources folder under persistent data, or a URL, and hands out loaded objects
 * with a reference count per tag. URL entries wait in a caching queue ordered by retry count. One
 * coroutine download runs at a time, and a downloaded texture is saved as a PNG file entry that
 * replaces its URL entry. TryGetLoadedResource answers at once, while LoadResource answers through
 * ResourceLoadedEvent or FailToLoadResourceEvent, possibly frames later. Each successful load
 * should be matched by ReleaseResource, which frees the object when its count reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using PM.Utils;

public class PMNewResourceManager : MonoBehaviour 
{
    /// <summary>
    /// Counted in frames by Update, not in time: at 60 frames per second the periodic caching nudge
    /// runs about every 333 seconds.
    /// </summary>
    private const int WAIT_BEFORE_NEXT_CACHE = 20000;

    /// <summary>
    /// Catalogue of every known tag with its path, type and place, plus the on-demand flag; read
    /// from and written to resourcesPath plus "/resourcesInfo".
    /// </summary>
    private PMResources.PMResourcesInfo resourcesInfo;
    /// <summary>
    /// Static because the Instance getter fills it while building the singleton; it has no trailing
    /// separator, so stored file paths begin with "/".
    /// </summary>
    private static string resourcesPath;
    /// <summary>
    /// Tags waiting to be downloaded, with index 0 going next; it stays null until a queue method
    /// first creates it, so readers check for null.
    /// </summary>
    private List<string> cachingQueue;
    /// <summary>
    /// Retry count per queued tag, created together with cachingQueue; AddToCachingQueue uses it to
    /// keep less-tried tags nearer the front.
    /// </summary>
    private Dictionary<string, int> numberOfTry;
    private int frameCounter = 0;
    /// <summary>
    /// Set and cleared by DownloadResource; while it is true DownloadNextResource starts nothing,
    /// so only one download runs at a time.
    /// </summary>
    private bool downloadingInProgress = false;
    /// <summary>
    /// Tag of the running download; IsResourceInUse treats it as free so the download can replace
    /// its own URL entry.
    /// </summary>
    private string downloadingResource = null;
    /// <summary>
    /// Objects currently handed out, by tag; keys are added and removed together with
    /// loadedResourcesSemafor, which holds how many loads are still unreleased.
    /// </summary>
    private Dictionary<string, Object> loadedResources;
    private Dictionary<string, int> loadedResourcesSemafor;
    /// <summary>
    /// Tags asked for through LoadResource while only a URL existed; their download keeps the
    /// texture in memory, reports the outcome by event, and sorts ahead of plain caching in the
    /// queue.
    /// </summary>
    private HashSet<string> loadingByDemand;

    #region ____________________Singleton____________________

    private static PMNewResourceManager instance;

    /// <summary>
    /// Builds the singleton on first use of any static member. The object is parented to a
    /// PluginManager if one exists, otherwise kept across scene loads. The dictionaries and
    /// resourcesPath are set before the catalogue is read, because deserializing and queueing use
    /// them.
    /// </summary>
    private static PMNewResourceManager Instance
    {
        get
        {
            if (instance == null) 
            {
                GameObject pmnewResourceManager = new GameObject("PMNewResourceManager");
                instance = pmnewResourceManager.AddComponent<PMNewResourceManager>();
                PluginManager plman = (PluginManager)FindObjectOfType(typeof(PluginManager));
                if (plman) {
                    pmnewResourceManager.transform.parent = plman.transform;
                } else {
                    DontDestroyOnLoad(pmnewResourceManager);
                }
                instance.loadedResources = new Dictionary<string, Object>();
                instance.loadedResourcesSemafor = new Dictionary<string, int>();
                resourcesPath = instance.GetResourcesDirectoryPath();
                instance.loadingByDemand = new HashSet<string>();

                if (File.Exists(resourcesPath + "/resourcesInfo")) 
                {
                    instance.DeserializeInfo();
                    // URL entries in a saved catalogue have not yet been turned into files, so
                    // they are queued again with zero tries; AddToCachingQueue refuses the
                    // non-texture ones.
                    foreach (var key in instance.resourcesInfo.resources.Keys)
                    {
                        if (instance.resourcesInfo.resources [key].place == PMNResourcePlace.url) 
                        {
                            instance.AddToCachingQueue (key);
                        }
                    }
                    if (!instance.resourcesInfo.cacheOnlyOnDemand)
                    {
                        instance.StartAutomaticCaching ();
                    }
                } 
                else 
                {
                    // With no saved catalogue the manager starts empty in on-demand mode; the
                    // queue is still null, so the caching call below starts nothing.
                    instance.resourcesInfo = new PMResources.PMResourcesInfo ();
                    instance.resourcesInfo.resources = new Dictionary<string,PMResources.PMResource> ();
                    instance.resourcesInfo.cacheOnlyOnDemand = true;
                    instance.StartAutomaticCaching ();
                }

            }
            return instance;
        }
    }

    #endregion

    #region ____________________API____________________

    /// <summary>
    /// Setting false also starts the next queued download at once. The flag lives in resourcesInfo
    /// but reaches disk only with the next add or delete.
    /// </summary>
    public static bool ChacheOnlyOnDemand 
    {
        get 
        {
            return Instance.resourcesInfo.cacheOnlyOnDemand;
        }

        set
        {
            Instance.resourcesInfo.cacheOnlyOnDemand = value;
            if (value) 
            {
                Instance.StopAutomaticCaching ();
            } 
            else 
            {
                Instance.StartAutomaticCaching ();
            }
        }
    }

    /// <summary>
    /// Static and shared by all callers; the tag argument is what lets a listener tell its own
    /// request from others.
    /// </summary>
    public static event PMNAction<Object, string> ResourceLoadedEvent;

    public static event PMNAction<string> FailToLoadResourceEvent;

    private static void OnResourceLoaded(Object obj, string tag)
    {
        if (ResourceLoadedEvent != null) 
        {
            ResourceLoadedEvent (obj, tag);
        }
    }

    private static void OnFailToLoadResource(string tag)
    {
        if (FailToLoadResourceEvent != null) 
        {
            FailToLoadResourceEvent (tag);
        }
    }

    /// <summary>
    /// resourcePath is what Resources.Load receives when the tag is later loaded; nothing is loaded
    /// now.
    /// </summary>
    public static void AddResourceFromUnity(PMNResourceType type, string tag, string resourcePath)
    {
        Instance.addResource (type, tag, resourcePath);
    }

    /// <summary>
    /// reloadIfExist matters only when the tag is already a downloaded file; any other existing
    /// entry is replaced.
    /// </summary>
    public static void AddResourceFromInternet(PMNResourceType type, string tag, string url, bool reloadIfExist)
    {
        Instance.addResource (type, tag, url, reloadIfExist);
    }

    /// <summary>
    /// Only a Texture2D is accepted; it is written to disk as a PNG file named after the tag.
    /// </summary>
    public static void AddResourceAsObject(PMNResourceType type, string tag, Object obj)
    {
        Instance.addResource (type, tag, obj);
    }

    public static bool IsReourceExist(string tag)
    {
        return Instance.isReourceExist (tag);
    }

    public static void DeleteResource(string tag)
    {
        Instance.deleteResource (tag);
    }

    public static void ReleaseResource(string tag)
    {
        Instance.releaseResource (tag);
    }

    public static bool IsResourceLoaded(string tag)
    {
        return Instance.isResourceLoaded (tag);
    }

    /// <summary>
    /// Succeeds only for tags already in memory or Unity resources; on success the tag's count goes
    /// up by one, so the caller must release it.
    /// </summary>
    public static bool TryGetLoadedResource(string tag, out Object obj)
    {
        return Instance.tryGetLoadedResource (tag, out obj);
    }

    /// <summary>
    /// For a URL tag, useFIFO true puts it behind earlier on-demand requests, and false puts it at
    /// the very front of the queue.
    /// </summary>
    public static void LoadResource(string tag, bool useFIFO = false)
    {
        Instance.loadResource (tag, useFIFO);
    }

    /// <summary>
    /// Each add path first refuses a tag that is loaded in memory; an unloaded old entry is deleted
    /// beforehand so Dictionary.Add meets no duplicate key.
    /// </summary>
    private void addResource(PMNResourceType type, string tag, string resourcePath)
    {
        if (isReourceExist (tag) && IsResourceInUse (tag)) 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log ("PMNewResourcesManager RESOURCE " + tag + " IS IN USE, ADDING RESOURCE IMPOSSIBLE");
            return;
        }
        PMResources.PMResource newResource = new PMResources.PMResource();
        newResource.path = resourcePath;
        newResource.type = type;
        newResource.place = PMNResourcePlace.unity_resource;

        if (isReourceExist (tag)) 
        {
            deleteResource (tag);
        }

        resourcesInfo.resources.Add (tag, newResource);
        SerializeInfo();
    }

    private void addResource(PMNResourceType type, string tag, string url, bool reloadIfExist)
    {
        if (isReourceExist (tag) && IsResourceInUse (tag)) 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log ("PMNewResourcesManager RESOURCE " + tag + " IS IN USE, ADDING RESOURCE IMPOSSIBLE");
            return;
        }

        if (isReourceExist (tag)) 
        {
            // A tag already saved as a file is kept unless reloadIfExist is set; an existing URL
            // or Unity entry under the tag is always replaced.
            if (resourcesInfo.resources [tag].place == PMNResourcePlace.normal_file && !reloadIfExist) 
            {
                if (PM.Utils.PMLogger.DEBUG)
                    PM.Utils.PMLogger.Log ("PMNewResourcesManager RESOURCE " + tag + " IS EXIST AND NO NEED TO DOWNLOAD HIM AGAIN");
                return;
            }
            deleteResource (tag);
        }

        PMResources.PMResource newResource = new PMResources.PMResource();
        newResource.path = url;
        newResource.type = type;
        newResource.place = PMNResourcePlace.url;
        resourcesInfo.resources.Add (tag, newResource);

        // New URL tags enter the queue with zero tries; DownloadNextResource does nothing if
        // another download is already running.
        AddToCachingQueue(tag);
        if (!resourcesInfo.cacheOnlyOnDemand)
            DownloadNextResource ();

        SerializeInfo ();
    }

    /// <summary>
    /// Also called by DownloadResource to turn a finished download into a file entry; the tag
    /// itself becomes the file name, with no extension, and the type comes from the caller.
    /// </summary>
    private void addResource(PMNResourceType type, string tag, Object obj)
    {
        if (isReourceExist (tag) && IsResourceInUse (tag)) 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log ("PMNewResourcesManager RESOURCE " + tag + " IS IN USE, ADDING RESOURCE IMPOSSIBLE");
            return;
        }

        if (obj is Texture2D) 
        {
            PMResources.PMResource newResource = new PMResources.PMResource();
            newResource.path = "/" + tag ;
            newResource.type = type;
            newResource.place = PMNResourcePlace.normal_file;

            if (isReourceExist (tag)) 
            {
                deleteResource (tag);
            }

            Texture2D tex = obj as Texture2D;

            SaveTexToFile (tex, resourcesPath + newResource.path);
                
            resourcesInfo.resources.Add (tag, newResource);
            SerializeInfo ();
        } 
        else 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log ("PMNewResourcesManager RESOURCE " + tag + " HAVE TYPE THAT IS NOT RECOGINZED, PM WILL NOT ADD THIS RESOURCE");
        }
    }

    /// <summary>
    /// Stores raw bytes under the tag as a .pvr file typed texture; an empty array is refused with
    /// the same log as an unknown type.
    /// </summary>
    private void addResourcePVR(string tag, byte[] bytes)
    {
        if (isReourceExist (tag) && IsResourceInUse (tag)) 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log ("PMNewResourcesManager RESOURCE " + tag + " IS IN USE, ADDING RESOURCE IMPOSSIBLE");
            return;
        }

        if (bytes.Length > 0) 
        {
            PMResources.PMResource newResource = new PMResources.PMResource();
            newResource.path = "/" + tag + ".pvr" ;
            newResource.type = PMNResourceType.texture;
            newResource.place = PMNResourcePlace.normal_file;

            if (isReourceExist (tag)) 
            {
                deleteResource (tag);
            }

            File.WriteAllBytes (resourcesPath + newResource.path, bytes);

            resourcesInfo.resources.Add (tag, newResource);
            SerializeInfo ();
        } 
        else 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log ("PMNewResourcesManager RESOURCE " + tag + " HAVE TYPE THAT IS NOT RECOGINZED, PM WILL NOT ADD THIS RESOURCE");
        }
    }

    private bool isReourceExist(string tag)
    {
        return resourcesInfo.resources.ContainsKey (tag);
    }

    /// <summary>
    /// Refuses missing or loaded tags. A file entry also loses its file, a URL entry leaves the
    /// queue, and a Unity entry is only dropped from the catalogue.
    /// </summary>
    private void deleteResource(string tag)
    {
        if (!isReourceExist (tag)) 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log ("PMNewResourcesManager RESOURCE " + tag + " IS NOT EXIST, DELETING RESOURCE IMPOSSIBLE");
            return;
        }
        if (IsResourceInUse (tag)) 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log ("PMNewResourcesManager RESOURCE " + tag + " IS IN USE, DELETING RESOURCE IMPOSSIBLE");
            return;
        }
        if (resourcesInfo.resources [tag].place == PMNResourcePlace.normal_file) 
        {
            File.Delete (resourcesPath + resourcesInfo.resources [tag].path);
        } 
        else if (resourcesInfo.resources [tag].place == PMNResourcePlace.url) 
        {
            RemoveFromCachingQueue (tag);
        }
        resourcesInfo.resources.Remove (tag);
        SerializeInfo ();
    }

    /// <summary>
    /// Unknown or already freed tags are ignored. Each call takes one from the count: two loads
    /// then two releases go 2, 1, 0, and only the second release frees the object.
    /// </summary>
    private void releaseResource(string tag)
    {
        if (!loadedResources.ContainsKey (tag))
        {
            return;
        }
        loadedResourcesSemafor [tag]--;
        if (loadedResourcesSemafor [tag] <= 0) 
        {
            // Unity assets are unloaded through Resources; textures read from files or downloads
            // were created here, so they are destroyed.
            if (resourcesInfo.resources [tag].place == PMNResourcePlace.unity_resource) 
            {
                Resources.UnloadAsset (loadedResources [tag]);
            } 
            else 
            {
                Destroy (loadedResources [tag]);
            }
            loadedResources.Remove (tag);
            loadedResourcesSemafor.Remove (tag);
        }
    }

    private bool isResourceLoaded(string tag)
    {
        return loadedResources.ContainsKey (tag);
    }

    /// <summary>
    /// Unlike loadResource this never starts a file read or download and raises no event.
    /// </summary>
    private bool tryGetLoadedResource(string tag, out Object obj)
    {
        obj = null;
        if (!resourcesInfo.resources.ContainsKey (tag)) 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log ("PMNewResourcesManager DON'T HAVE RESOURCE " + tag);
            return false;
        }

        if (loadedResources.ContainsKey (tag)) 
        {
            loadedResourcesSemafor [tag]++;
            obj = loadedResources [tag];
            return true;
        }
        if (resourcesInfo.resources [tag].place == PMNResourcePlace.unity_resource) 
        {
            obj = Resources.Load (resourcesInfo.resources [tag].path);
            if (obj != null) 
            {
                loadedResources.Add (tag, obj);
                loadedResourcesSemafor.Add (tag, 1);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Chooses by where the tag lives: unknown tags fail at once, loaded ones are handed out again
    /// with a higher count, Unity resources load in this call, texture files load in a coroutine,
    /// and URL tags are queued and downloaded.
    /// </summary>
    private void loadResource(string tag, bool useFIFO)
    {
        if (PM.Utils.PMLogger.DEBUG)
            PMLogger.Log ("LoadResource: " + tag, this);

        if (!resourcesInfo.resources.ContainsKey (tag)) 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PMLogger.Log ("DON'T HAVE RESOURCE: " + tag, this);
            OnFailToLoadResource (tag);
        } 
        else if (loadedResources.ContainsKey (tag)) 
        {
            loadedResourcesSemafor [tag]++;
            OnResourceLoaded (loadedResources [tag], tag);
        }
        else if (resourcesInfo.resources [tag].place == PMNResourcePlace.unity_resource) 
        {
            Object obj = Resources.Load (resourcesInfo.resources [tag].path);
            if (obj != null) 
            {
                loadedResourcesSemafor.Add (tag, 1);
                loadedResources.Add (tag, obj);
                OnResourceLoaded (obj, tag);
            } 
            else 
            {
                OnFailToLoadResource (tag);
            }

        }
        else if (resourcesInfo.resources [tag].place == PMNResourcePlace.normal_file && resourcesInfo.resources [tag].type == PMNResourceType.texture) 
        {
            // Started by name so the file read can span frames; its result arrives only through
            // the events.
            StartCoroutine ("LoadTextureFromFile", tag);
        } 
        else if (resourcesInfo.resources [tag].place == PMNResourcePlace.url) 
        {
            if (useFIFO) 
            {
                AddToCachingQueueAsDemandResource (tag);
            } 
            else 
            {
                MoveToStartOfCachingQueue (tag);
            }

            // The mark is a set entry, so two requests before the download ends give one event and
            // a count of one.
            if (!loadingByDemand.Contains (tag)) 
            {
                loadingByDemand.Add (tag);
            }
            // Starts the download now even in on-demand mode; if another download is running,
            // ResourceDownloadComplete continues afterwards because the queue head is then a
            // demanded tag.
            DownloadNextResource ();
        } 
        else 
        {
            // Non-texture file entries and any other place end here.
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log ("PMNewResourceManager CAN'T LOAD RESOURCE " + tag);
            OnFailToLoadResource (tag);
        }
    }

    private IEnumerator LoadTextureFromFile(string tag)
    {
        // A tag deleted before this runs has no path, and fails below.
        string path = resourcesInfo.resources.ContainsKey(tag) ? GetCorrectResourcesPath(resourcesPath + resourcesInfo.resources [tag].path) : null;
        if (PM.Utils.PMLogger.DEBUG)
            PMLogger.Log ("file://" + path, this);

        if (resourcesInfo.resources.ContainsKey(tag) && File.Exists (path)) 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PMLogger.Log ("file://" + path, PMLogLevel.LOW, this);
            WWW www = new WWW ("file://" + path);
            yield return www;

            // Converted the same way as downloads; the clamp wrap mode is set before the texture
            // is stored or handed out.
            Texture2D texture = LoadWwwTextureIgnoreHalfRes (www);
            texture.wrapMode = TextureWrapMode.Clamp;
            // If the same file was loaded twice at once, the earlier texture is kept and handed
            // out again, the later one is freed, and the count still goes up.
            if (loadedResources.ContainsKey (tag)) 
            {
                loadedResourcesSemafor [tag]++;
                Destroy (texture);
                texture = (Texture2D)loadedResources [tag];
            } 
            else 
            {
                loadedResourcesSemafor.Add (tag, 1);
                loadedResources.Add (tag, texture);
            }
            OnResourceLoaded (texture, tag);
        } 
        else 
        {
            OnFailToLoadResource (tag);
        }
    }

    #endregion

    #region ____________________Loader____________________

    /// <summary>
    /// Runs one queued download. The busy flags are cleared before the completion or failure
    /// handler, because those handlers call DownloadNextResource, which starts nothing while a
    /// download is marked running.
    /// </summary>
    private IEnumerator DownloadResource(PMDownloadedResource res)
    {
        downloadingInProgress = true;
        downloadingResource = res.tag;
        WWW www = new WWW (res.url);

        if (PM.Utils.PMLogger.DEBUG)
            PM.Utils.PMLogger.Log ("PMNewResourcesManager START DOWNLOAD RESOURCE " + res.tag);

        yield return www;

        // A network error or an unfinished request counts as failure and sends the tag back to the
        // queue with one more try.
        if (www.isDone && string.IsNullOrEmpty (www.error)) 
        {
            if (res.type == PMNResourceType.texture) 
            {
                Texture2D tex = LoadWwwTextureIgnoreHalfRes (www);

                if (tex != null) 
                {
                    // downloadingResource still names this tag, so IsResourceInUse lets
                    // addResource delete the URL entry and save the texture as a file entry.
                    addResource (res.type, res.tag, tex);

                    // For an on-demand request the same texture object becomes the loaded resource
                    // with count one; otherwise it is already on disk and is freed.
                    if (loadingByDemand.Contains (res.tag)) 
                    {
                        loadedResources.Add (res.tag, tex);
                        loadedResourcesSemafor.Add (res.tag, 1);
                    } 
                    else 
                    {
                        Destroy (tex);
                    }

                    downloadingInProgress = false;
                    downloadingResource = null;

                    ResourceDownloadComplete (res);
                } 
                else 
                {
                    downloadingInProgress = false;
                    downloadingResource = null;

                    ResourceDownloadFail (res);
                }
            } 
            else 
            {
                // Only textures are kept; the download of another type ends here, so the queue
                // goes on and an on-demand request hears that it failed.
                downloadingInProgress = false;
                downloadingResource = null;

                ResourceDownloadComplete (res);
            }
        }
        else 
        {
            downloadingInProgress = false;
            downloadingResource = null;
            if (PM.Utils.PMLogger.DEBUG) 
            {
                Debug.LogWarning ("PMNewResourcesManager WARNING DOWNLOAD RESOURCE " + res.tag);
            }
            ResourceDownloadFail (res);
        }
    }

    /// <summary>
    /// Copies the downloaded image into a new ETC2_RGB texture without mipmaps, sized from a first
    /// decode of the data.
    /// </summary>
    private Texture2D LoadWwwTextureIgnoreHalfRes(WWW www)
    {
        // Each read of www.texture makes a new texture, so it is read once and freed here.
        Texture2D wwwTexture = www.texture;
        Texture2D texture = new Texture2D(wwwTexture.width, wwwTexture.height, TextureFormat.ETC2_RGB , false);
        www.LoadImageIntoTexture(texture);
        Destroy (wwwTexture);
        return texture;
    }

    /// <summary>
    /// Reports the outcome to an on-demand requester, then keeps the queue moving: always in
    /// automatic mode, and in on-demand mode only while the new head is itself a demanded tag, so
    /// plain caching entries wait.
    /// </summary>
    private void ResourceDownloadComplete(PMDownloadedResource res)
    {
        if (PM.Utils.PMLogger.DEBUG)
            PMLogger.Log ("ResourceDownloadComplete: " + res.tag + " - " + res.url, this);

        if (loadingByDemand.Contains (res.tag)) 
        {
            loadingByDemand.Remove (res.tag);

            if (loadedResources.ContainsKey (res.tag)) 
            {
                // DownloadResource has already counted this load.
                OnResourceLoaded (loadedResources [res.tag], res.tag);
            }
            else 
            {
                OnFailToLoadResource (res.tag);
            }
        }
        if(!resourcesInfo.cacheOnlyOnDemand)
            DownloadNextResource ();
        else if (cachingQueue.Count > 0 && loadingByDemand.Contains(cachingQueue[0]))
            DownloadNextResource ();
    }

    /// <summary>
    /// Failed tags are requeued whether or not anyone asked for them, with the try count raised by
    /// one, so they sink behind less-tried tags.
    /// </summary>
    private void ResourceDownloadFail(PMDownloadedResource res)
    {
        if (loadingByDemand.Contains (res.tag)) 
        {
            loadingByDemand.Remove (res.tag);
            OnFailToLoadResource (res.tag);
        }
        AddToCachingQueue (res.tag, res.tryCount + 1);
        if(!resourcesInfo.cacheOnlyOnDemand)
            DownloadNextResource ();
        else if (cachingQueue.Count > 0 && loadingByDemand.Contains(cachingQueue[0]))
            DownloadNextResource ();
    }

    /// <summary>
    /// Snapshot taken when a tag leaves the queue, carrying its type, URL and try count into the
    /// coroutine and back for a requeue.
    /// </summary>
    private struct PMDownloadedResource
    {
        public string tag;
        public PMNResourceType type;
        public string url;
        public int tryCount;
    }

    /// <summary>
    /// The tag must still be in the catalogue; the URL is the stored path of its entry.
    /// </summary>
    private PMDownloadedResource PrepareResource(string tag, int tryCount)
    {
        PMDownloadedResource res = new PMDownloadedResource();
        res.tag = tag;
        res.type = resourcesInfo.resources [res.tag].type;
        res.url = resourcesInfo.resources [res.tag].path;
        res.tryCount = tryCount;
        return res;
    }

    /// <summary>
    /// Starts only the first download; later ones are chained from the completion and failure
    /// handlers, which read cacheOnlyOnDemand each time.
    /// </summary>
    private void StartAutomaticCaching()
    {
        DownloadNextResource ();
    }

    private void StopAutomaticCaching()
    {

    }

    /// <summary>
    /// Restarts the chain from Update in automatic mode; a remote PMNRM_AUTOMATIC_CACHE value of
    /// false, in any letter case, turns this off.
    /// </summary>
    private void CanTryNextCache()
    {
        if (!resourcesInfo.cacheOnlyOnDemand) 
        {
            if (PluginManager.GetRemoteParameter ("PMNRM_AUTOMATIC_CACHE").ToUpper () != "FALSE") 
            {
                DownloadNextResource ();
            }
        }
    }

    /// <summary>
    /// Pops the head and its try count, which travels on in the struct; nothing happens when the
    /// queue is empty or a download is marked running.
    /// </summary>
    private void DownloadNextResource()
    {
        if (cachingQueue != null && cachingQueue.Count > 0 && !downloadingInProgress) 
        {
            PMDownloadedResource res = PrepareResource (cachingQueue [0], numberOfTry [cachingQueue [0]]);
            cachingQueue.RemoveAt (0);
            numberOfTry.Remove (res.tag);
            StartCoroutine ("DownloadResource", res);
        }
    }
    #endregion

    #region ____________________QueueControl____________________

    /// <summary>
    /// List.Remove drops only the first occurrence of the tag.
    /// </summary>
    private void RemoveFromCachingQueue(string tag)
    {
        if (cachingQueue != null) 
        {
            cachingQueue.Remove (tag);
            numberOfTry.Remove (tag);
        }
    }

    /// <summary>
    /// Moving a tag to the front also resets its retry count to zero.
    /// </summary>
    private void MoveToStartOfCachingQueue(string tag)
    {
        if (cachingQueue == null) 
        {
            cachingQueue = new List<string> ();
            numberOfTry = new Dictionary<string, int> ();
        }
        if (cachingQueue.Contains (tag)) 
        {
            cachingQueue.Remove (tag);
        }
        cachingQueue.Insert (0, tag);
        if (numberOfTry.ContainsKey (tag)) 
        {
            numberOfTry [tag] = 0;
        } 
        else 
        {
            numberOfTry.Add (tag, 0);
        }
    }

    /// <summary>
    /// Puts the tag just before the first entry that is not an on-demand request, so demanded tags
    /// form a block at the front in request order. Example: [x, y, a] with x and y demanded plus t
    /// gives [x, y, t, a]. With no such entry the tag is appended.
    /// </summary>
    private void AddToCachingQueueAsDemandResource(string tag)
    {
        if (cachingQueue == null) 
        {
            cachingQueue = new List<string> ();
            numberOfTry = new Dictionary<string, int> ();
        }
        if (cachingQueue.Contains (tag)) 
        {
            cachingQueue.Remove (tag);
        }
        int lastDemandPosition = -1;
        for (int i = 0; i != cachingQueue.Count; i++) 
        {
            if (!loadingByDemand.Contains (cachingQueue [i])) 
            {
                lastDemandPosition = i;
                break;
            }
        }
        if (lastDemandPosition == -1) 
        {
            cachingQueue.Add (tag);
        } 
        else 
        {
            cachingQueue.Insert (lastDemandPosition, tag);
        }
        if (numberOfTry.ContainsKey (tag)) 
        {
            numberOfTry [tag] = 0;
        } 
        else 
        {
            numberOfTry.Add (tag, 0);
        }
    }

    private void AddToCachingQueue(string tag)
    {
        AddToCachingQueue (tag, 0);
    }

    /// <summary>
    /// Keeps the queue ordered by try count: scanning from the end, the tag goes right after the
    /// first entry whose count is at most tryCount, or at the front if none is. Example: [a:0, b:1,
    /// c:2] plus d with 1 gives [a, b, d, c]. Entries lacking a count get 0; non-texture tags are
    /// not queued.
    /// </summary>
    private void AddToCachingQueue(string tag, int tryCount)
    {
        if (cachingQueue == null) 
        {
            cachingQueue = new List<string> ();
            numberOfTry = new Dictionary<string, int> ();
        }
        if (resourcesInfo.resources [tag].type == PMNResourceType.texture) 
        {
            bool inRes = false;
            for (int i = cachingQueue.Count - 1; i >= 0; i--) 
            {
                if (!numberOfTry.ContainsKey (cachingQueue[i])) 
                {
                    numberOfTry.Add (cachingQueue [i], 0);
                }
                if (numberOfTry [cachingQueue[i]] <= tryCount) 
                {
                    cachingQueue.Insert (i + 1, tag);
                    if (numberOfTry.ContainsKey (tag)) 
                    {
                        numberOfTry [tag] = tryCount;
                    } 
                    else 
                    {
                        numberOfTry.Add (tag, tryCount);
                    }
                    inRes = true;
                    break;
                }
            }
            if (!inRes) 
            {
                cachingQueue.Insert (0, tag);
                if (numberOfTry.ContainsKey (tag)) 
                {
                    numberOfTry [tag] = tryCount;
                } 
                else 
                {
                    numberOfTry.Add (tag, tryCount);
                }
            }
        } 
        else 
        {
            if (PM.Utils.PMLogger.DEBUG)
                PM.Utils.PMLogger.Log ("PMNewResourcesManager RESOURCE " + tag + " HAVE TYPE NOT SUPPORTED TO DOWNLOAD");
        }
    }

    #endregion

    #region ____________________UnusedResources____________________

    /// <summary>
    /// A tag is in use only while loaded in memory, and never while it is the tag being downloaded.
    /// </summary>
    private bool IsResourceInUse(string tag)
    {
        if (downloadingResource == tag) 
        {
            return false;
        }
        if (loadedResources.ContainsKey (tag)) 
        {
            return true;
        }
        return false;
    }
    #endregion

    #region ____________________ImageUtils____________________

    private void SaveTexToFile(Texture2D tex, string fileName)
    {
        byte[] val = tex.EncodeToPNG ();
        File.WriteAllBytes (fileName, val);
    }

    #endregion

    #region ____________________FileUtils____________________

    /// <summary>
    /// Rewrites the whole catalogue; a failed write is only logged and the in-memory catalogue
    /// stays as it is.
    /// </summary>
    private void SerializeInfo()
    {
        if (resourcesInfo != null) {
            if (!resourcesInfo.Serialize (resourcesPath + "/resourcesInfo")) 
            {
                PM.Utils.PMLogger.Log ("ERROR WHILE RESOURCES SERIALIZATION");
            }
        }
    }

    /// <summary>
    /// A missing or unreadable file gives an empty catalogue in automatic mode; the queue is still
    /// null here, so the caching call starts nothing.
    /// </summary>
    private void DeserializeInfo()
    {
        resourcesInfo = new PMResources.PMResourcesInfo ();
        if (!File.Exists (resourcesPath + "/resourcesInfo") || !resourcesInfo.DeserializeAndLoad (resourcesPath + "/resourcesInfo")) 
        {
            resourcesInfo = new PMResources.PMResourcesInfo ();
            instance.resourcesInfo.resources = new Dictionary<string,PMResources.PMResource> ();
            instance.resourcesInfo.cacheOnlyOnDemand = false;
            instance.StartAutomaticCaching ();
        }
    }

    private string GetCorrectResourcesPath(string path)
    {
        return path;
    }

    /// <summary>
    /// Creates the PMResources directory under the persistent data path when it is absent.
    /// </summary>
    private string GetResourcesDirectoryPath()
    {
        string directoryPath = PMUtils.PersistentDataPath + PMUtils.DirSeparator + "PMResources";
        if (!Directory.Exists (directoryPath)) 
        {
            Directory.CreateDirectory (directoryPath);
        }
        return directoryPath;
    }

    #endregion

    #region ____________________GameLogic____________________

    /// <summary>
    /// The counter must pass the limit before resetting, so CanTryNextCache runs once every
    /// WAIT_BEFORE_NEXT_CACHE + 1 frames.
    /// </summary>
    void Update () 
    {
        frameCounter++;

        if (frameCounter > WAIT_BEFORE_NEXT_CACHE) 
        {
            CanTryNextCache ();
            frameCounter = 0;
        }
    }

    #endregion
}

/// <summary>
/// Mutable pair whose key and value can both be reassigned after construction.
/// </summary>
public class PMPair<T,K> 
{
    private T key;
    private K value;

    public PMPair(T key, K value) 
    {
        this.key = key;
        this.value = value;
    }

    public T Key 
    {
        get 
        {
            return key;
        }
        set 
        {
            key = value;
        }
    }

    public K Value 
    {
        get 
        {
            return value;
        }
        set 
        {
            this.value = value;
        }
    }
}
