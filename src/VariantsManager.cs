/*
 * Chooses which variant each listed button shows for one scene type and keeps that choice between
 * runs. On the first start for the scene type, a variant is picked for every button and saved
 * through the button; on later starts, each button loads its saved index. The pick is random per
 * button when the ENABLE_VARIANTS remote flag is on, and otherwise comes from a remote index array
 * for the scene type. Without initialization or a network connection, GetVariants(0) gives every
 * button variant 0 instead.
 */
using UnityEngine;

public class VariantsManager : MonoBehaviour
{
    public Variants[] ExperimentsTable;
    public SceneType type;
    /// <summary>
    /// Remote index array for this scene type, filled only by the parameterless GetVariants; it
    /// keeps its earlier value when the remote parameter returns null.
    /// </summary>
    private int []variants;
    /// <summary>
    /// Can be set in the inspector. Start clears it once the saved flag shows this scene type has
    /// already chosen, and each GetVariants clears it after a first pick.
    /// </summary>
    public bool isFirstTime = true;
    const string VariantsChosenKey = "VariantsChosen";
    
    void Start()
    {
        // Variants chosen and saved on an earlier start for this scene type are restored.
        isFirstTime = isFirstTime && PlayerPrefs.GetInt(VariantsChosenKey + type) == 0;
        // Only an initialized application with network access takes the remote path; in every
        // other case a first start falls back to variant 0.
        if (ApplicationInitialization.IsInitialized)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable) HandlePluginManagerIsReady();
            else GetVariants(0);
        }
        else
        {
            GetVariants(0);
        }
        // Set after the choice is made, so the next start for this scene type loads saved indices
        // instead of choosing again. The key is the constant joined with the scene type, so menu
        // and game scenes keep separate flags.
        PlayerPrefs.SetInt(VariantsChosenKey + type, 1);
    }

    private void HandlePluginManagerIsReady()
    {
        GetVariants();
    }

    /// <summary>
    /// Makes the same decision as the parameterless overload, but on a first start every button
    /// gets variant 0 whether the remote flag is on or off; later starts load saved indices.
    /// </summary>
    void GetVariants(int defaultVariant)
    {
        
        if (PluginManagerUtil.GetRemoteParamBool(RemoteParamName.ENABLE_VARIANTS)) 
        {
            Debug.LogError("enable variants is true");
            if (isFirstTime)
            {
                for (int i = 0; i < ExperimentsTable.Length; i++)
                {
                    if (ExperimentsTable != null && ExperimentsTable[i] != null)
                    {
                        int b = 0;
                        
                        ExperimentsTable[i].SetVariantEnable(b, type);
                        ExperimentsTable[i].SaveVariant(type);
                    }
                }
                isFirstTime = false;
            }
            else
            {
                for (int i = 0; i < ExperimentsTable.Length; i++)
                {
                    if (ExperimentsTable != null && ExperimentsTable[i] != null)
                    {
                        ExperimentsTable[i].LoadVariant(type);
                    }
                }
            }
            
        }
        else
        {
            if(isFirstTime)
            {
                if (ExperimentsTable.Length > 0)
                {
                    for (int i = 0; i < ExperimentsTable.Length; i++)
                    {
                        if (ExperimentsTable != null)
                        {
                            if (variants != null)
                            {
                                ExperimentsTable[i].SetVariantEnable(0, type);
                                ExperimentsTable[i].SaveVariant(type);
                            }
                            else
                            {
                                ExperimentsTable[i].SetVariantEnable(0, type);
                                ExperimentsTable[i].SaveVariant(type);
                            }

                        }
                    }

                }

                isFirstTime = false;
            }
            else
            {
                if(ExperimentsTable.Length>0)
                for (int i = 0; i < ExperimentsTable.Length; i++)
                {
                    if (ExperimentsTable[i] != null)
                    {
                        ExperimentsTable[i].LoadVariant(type);
                    }
                }
            }

        }
        
       
    }
    
    /// <summary>
    /// Remote-driven choice: reads the ENABLE_VARIANTS flag and, on a first start, picks randomly
    /// or from the scene's remote index array; on later starts every non-null button loads its
    /// saved index.
    /// </summary>
    void GetVariants()//Default getvariants without parameters.
    {
        if (PluginManagerUtil.GetRemoteParamBool(RemoteParamName.ENABLE_VARIANTS))
        {
            Debug.LogError("enable variants is true");
            if (isFirstTime)
            {
                for (int i = 0; i < ExperimentsTable.Length; i++)
                {
                    if (ExperimentsTable != null && ExperimentsTable[i] != null)
                        {
                                // Random.Range with int bounds excludes the maximum, so three
                                // variants give 0, 1 or 2 with equal odds.
                                int b = Random.Range(0, ExperimentsTable[i].ButtonVariants.Length);
                                ExperimentsTable[i].SetVariantEnable(b,type);
                                ExperimentsTable[i].SaveVariant(type);
                         }
                    }
                isFirstTime = false;
                }
            else
            {
                for (int i = 0; i < ExperimentsTable.Length; i++)
                {
                    if (ExperimentsTable != null && ExperimentsTable[i] != null)
                    {
                        ExperimentsTable[i].LoadVariant(type);
                    }
                }
            }
            
        }
        else
        {
            if(isFirstTime)
            {
                if (ExperimentsTable.Length > 0)
                {
                    // Menu and game scenes each read their own array, and any other scene type
                    // reads the common array.
                    if(type == SceneType.menu)
                    {
                        if (PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.SET_MENU_VARIANT) != null)
                        {
                            variants = PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.SET_MENU_VARIANT);
                        }
                    }
                    else if(type == SceneType.game)
                    {
                        if (PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.SET_GAME_VARIANT) != null)
                        {
                            variants = PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.SET_GAME_VARIANT);
                        }
                    }
                    else
                    {
                        if (PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.SET_COMMON_VARIANT) != null)
                        {
                            variants = PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.SET_COMMON_VARIANT);
                        }
                    }
                    
                    for (int i = 0; i < ExperimentsTable.Length; i++)
                    {
                        if (ExperimentsTable[i] != null)
                        {
                            if(variants != null && i < variants.Length)
                            {
                                // Entry i of the remote array belongs to ExperimentsTable[i]. The
                                // array follows the table order; buttons past its end get 0.
                                // Values above the last variant are clamped by SetVariantEnable.
                                ExperimentsTable[i].SetVariantEnable(variants[i], type);
                                ExperimentsTable[i].SaveVariant(type);
                            }
                            else
                            {
                                ExperimentsTable[i].SetVariantEnable(0, type);
                                ExperimentsTable[i].SaveVariant(type);
                            }
                         }
                    }
                    
                }

                isFirstTime = false;
            }
            else
            {
                // Later starts ignore the remote array and restore what the first start saved.
                if(ExperimentsTable.Length>0)
                for (int i = 0; i < ExperimentsTable.Length; i++)
                {
                    if (ExperimentsTable[i] != null)
                    {
                        ExperimentsTable[i].LoadVariant(type);
                    }
                }
            }

        }
        
       
    }

 
}
