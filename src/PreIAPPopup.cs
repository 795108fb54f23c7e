/*
 * Shows a confirmation popup before an in-app purchase, driven by remote parameters.
 * USE_PRE_IAP_POPUP switches it on when it reads TRUE in any letter case, and two further
 * parameters supply the title and text templates. Configuration is read once the plugin manager is
 * ready and again each time the platform configuration changes. Button clicks are forwarded as
 * BuyInappEvent or CancelBuyInappEvent, carrying the product id passed to the last ShowPopup.
 */
using System;
using PluginAgents;
using UnityEngine;

public class PreIAPPopup : PMPopup
{
    bool shouldBeUsed;
    string inapp;
    public AdActionString BuyInappEvent;
    public AdActionString CancelBuyInappEvent;

    string title;
    string text;

    public bool ShouldBeUsed { get { return shouldBeUsed; } }

    public override void Initialize(Transform parent)
    {
        base.Initialize(parent);

        if (PluginManager.IsPluginManagerReady)
        {
            SetConfiguration();
        }
        PlatformPluginManager.ConfigurationWasChangedEvent += SetConfiguration;
    }

    void SetConfiguration()
    {

        if (PluginManager.GetRemoteParameter("USE_PRE_IAP_POPUP").ToUpper() == "TRUE")
        {
            title = PluginManager.GetRemoteParameter("PRE_IAP_POPUP_TITLE");
            text = PluginManager.GetRemoteParameter("PRE_IAP_POPUP_TEXT");

            // Subscribes the click handler only on a switch from off to on, so repeated
            // configurations while on do not add it twice.
            if (!shouldBeUsed)
            {
                ClickButtonEvent += delegate (string button)
                {
                    // Any other button, including the decline button, counts as a cancel.
                    if (button == "Buy")
                    {
                        if (BuyInappEvent != null)
                        {
                            BuyInappEvent(inapp);
                        }
                    }
                    else
                    {
                        if (CancelBuyInappEvent != null)
                        {
                            CancelBuyInappEvent(inapp);
                        }
                    }
                };

            }
            shouldBeUsed = true;
        }
        else
        {
            shouldBeUsed = false;
        }
    }

    /// <summary>
    /// Fills [NAME], [DESCRIPTION] and [PRICE] in both templates, so a title "Get [NAME]" with the
    /// name "Coins" gives "Get Coins". The popup must have been enabled by a configuration first,
    /// since title and text are only set then.
    /// </summary>
    public void ShowPopup(string inapp, string iapName, string iapDescription, string iapPrice)
    {
        this.inapp = inapp;
        string t = title;
        string te = text;
        t = t.Replace("[NAME]", iapName);
        te = te.Replace("[NAME]", iapName);
        t = t.Replace("[DESCRIPTION]", iapDescription);
        te = te.Replace("[DESCRIPTION]", iapDescription);
        t = t.Replace("[PRICE]", iapPrice);
        te = te.Replace("[PRICE]", iapPrice);

        StartPMPopup(t, te, new string[2] { "Buy", "No, thanks" });
    }
}
