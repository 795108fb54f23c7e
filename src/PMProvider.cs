using System;

/// <summary>
/// PMAdProvider - serializable class representing each provider that used by PM.
/// All properties are passed via inspector.
/// </summary>
[Serializable]
public class PMProvider
{
    /// <summary>
    /// Ad provider system tag
    /// </summary>
    public string tag;

    /// <summary>
    /// Official ad provider name (used as plugin name when call provider methods via reflection)
    /// </summary>
    public string providerName;

    /// <summary>
    /// Provider class name including namespace (used for call provider methods via reflection)
    /// </summary>
    public string className;

    /// <summary>
    /// Ad provider priority 
    /// </summary>
    public PMProviderPriority priority;

    /// <summary>
    /// Ad Provider platform type
    /// </summary>
    public PMProviderType type;

    /// <summary>
    /// Identifiers passed to the providers to init
    /// </summary>
    public string[] keys;

    /// <summary>
    /// If provider cannot show ads for some reason we can try to show ads using
    /// alternative provider with tag specified in this field  
    /// </summary>
    public string[] alternativeTag;

    /// <summary>
    /// Will this provider present AD interface?
    /// </summary>
    public bool enableAds;

    /// <summary>
    /// Will this provider use for video playing?
    /// </summary>
    public bool enableVideo;

    /// <summary>
    /// Will this provider use for show banners?
    /// </summary>
    public bool enableBanners;
    
    /// <summary>
    /// Should PM wait for initialization of this provider?
    /// </summary>
    public bool waitForInit;

    /// <summary>
    /// Defaults leave all three names empty, so HaveAllFields is false until tag, providerName and
    /// className are set.
    /// </summary>
    public PMProvider()
    {
        tag = string.Empty;
        providerName = string.Empty;
        className = string.Empty;
        priority = PMProviderPriority.on_idle;
        type = PMProviderType.ad;
        keys = new string[0];
        alternativeTag = new string[0];
        waitForInit = false;
        enableAds = true;
        enableVideo = true;
        enableBanners = true;
    }

    /// <summary>
    /// Validates required fields
    /// </summary>
    public bool HaveAllFields()
    {
        // Because of how the ternary operators and && group, an empty tag returns false, and
        // otherwise the result depends on providerName alone. className and the arrays only matter
        // when providerName is empty.
        return (string.IsNullOrEmpty(tag)) ? false : true && (string.IsNullOrEmpty(providerName)) ? false : true &&
            (string.IsNullOrEmpty(className)) ? false : true && keys != null && alternativeTag != null;
    }
} // end of class
