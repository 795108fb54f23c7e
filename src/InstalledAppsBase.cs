using System.Linq;

using System;
using System.Collections.Generic;


using UnityEngine;

/// <summary>
/// Tracks which promoted apps are missing so only those are shown.
/// </summary>
public class InstalledAppsBase
{
    private static InstalledAppsBase instance;
    //List of ids of apps that are not installed on the device
    //ie: to show the images of these apps
    private string[] notInstalledIDs = new string[] 
    { "705114110","732814357","750902893","696583035","732804730", "722231117", "664619960"};
    //these are app id's
    //for apps that we want to check if they are installed or not
    private string[] idsToCheck = new string[] { "705114110", "732814357",
        "750902893","696583035", "732804730", "722231117", "664619960"};

    public InstalledAppsBase() { }

    public string[] NotInstalledIDs
    {
        get { return notInstalledIDs; }
    }

    public static InstalledAppsBase Instance
    {
        get
        {
            if (instance == null) instance = new InstalledAppsBase();

            return instance;
        }
    }

    public void InitIDList()
    {
        //Unity android plugin for checking if apps are installed
        PluginManager.CheckAppsInstalledEvent += HandleCheckAppsInstalledEvent;
        // The handler unsubscribes itself after the first reply, so each call gets a single
        // answer.
        PluginManager.CheckThatAppsAreInstalled(idsToCheck);
    }

    private void HandleCheckAppsInstalledEvent(string[] value)
    {
        try
        {
            string str = "!!!!!!!!!!!!!!!!!!!!!!!!!!!!!received values:\n";
            for (int i = 0; i < value.Length; i++)
                str += value[i] + "\n";

            Debug.Log(str);

            // Sized as checked minus reported installed; a reported id outside idsToCheck or a
            // duplicate leaves the array too small and throws into the catch.
            this.notInstalledIDs = new string[this.idsToCheck.Length - value.Length];

            int k = 0;
            for (int i = 0; i < this.idsToCheck.Length; i++)
            {

                if (!value.Contains(this.idsToCheck[i]))
                {
                    this.notInstalledIDs[k] = this.idsToCheck[i];
                    k++;
                }
            }
            if (this.notInstalledIDs.Length == 0)
            {
                Debug.Log("NOT INSTALLED EMPTY");
            }

            str = "processed values:\n";
            for (int i = 0; i < this.notInstalledIDs.Length; i++)
                str += this.notInstalledIDs[i] + "\n";

            Debug.Log(str);
        }
        catch (Exception exc)
        {
            Debug.Log("[ InstAppBase ] >>> : " + exc.Message);
        }
        finally
        {
            //unsubscribe
            PluginManager.CheckAppsInstalledEvent -= HandleCheckAppsInstalledEvent;
        }
    }

    //It checks if a certain app is installed
    public bool IsAppInstalled(string appID)
    {
        // Any id not in the missing list counts as installed, including ids never checked.
        for (int i = 0; i < notInstalledIDs.Length; i++)
        {
            if (notInstalledIDs[i] == appID)
                return false;
        }
        return true;
    }
}
