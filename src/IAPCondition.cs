/*
 * Gates a button on an in-app item being owned: the condition is met when the store reports the
 * item or its dependencies as purchased. Fulfilling either opens the currency menu for the item or
 * starts a store purchase. The store's success and fail events are subscribed only for that
 * purchase attempt. Either event unsubscribes and reports the outcome to the base class, and
 * destroying the object also unsubscribes.
 */
using ParkingGame;
using IAP;
using UnityEngine;
using System.Collections;

public class IAPCondition : ButtonConditionAsync
{
    public IAPItemID itemID;
    public bool informIfAlreadyPurchuased = false;

    private void OnDestroy()
    {
        ChangeStoreHandlersAttachment(false);
    }

    public override bool IsFullfiled()
    {
        return StoreManager.Instance.ItemOrDependenciesPurchaseCheck(itemID);
    }

    private bool CanOpenCurrencyMenu()
    {
        if (CurrencyIAPMenu.Instance != null)
        {
            var menuWindow = MenuManager.Instance.GetMenu(CurrencyIAPMenu.Instance.name);

            // Needs currency purchase to be allowed for the item, the menu to be registered with
            // MenuManager, and that menu not to be open already.
            return StoreManager.Instance.CanPurchaseWithCurrency(itemID) && menuWindow != null &&
                   !(menuWindow.CurrentMenuState == MenuWindow.MenuState.Open);
        }
        
        return false;
    }

    public override void TryFulfilling()
    {
        // Nothing is bought here; the work runs only when this stored callback is invoked.
        MFADManager.ShowVideo = () =>
        {
            if (CanOpenCurrencyMenu())
            {
                CurrencyIAPMenu.Instance.OpenMenu(itemID);
                return;
            }

            // Subscribing before TryPurchuase lets a result raised during that call still reach
            // the handlers.
            ChangeStoreHandlersAttachment(true);
            StoreManager.Instance.TryPurchuase(itemID, informIfAlreadyPurchuased);
        };
    }

    private void ChangeStoreHandlersAttachment(bool state)
    {
        if (state)
        {
            StoreManager.Instance.InAppPurchuaseSuccess += HandleStoreManagerInstanceInAppPurchuaseSuccess;
            StoreManager.Instance.InAppPurchuaseFail += HandleStoreManagerInstanceInAppPurchuaseFail;
        }
        else
        {
            StoreManager.Instance.InAppPurchuaseSuccess -= HandleStoreManagerInstanceInAppPurchuaseSuccess;
            StoreManager.Instance.InAppPurchuaseFail -= HandleStoreManagerInstanceInAppPurchuaseFail;
        }
    }

    private void HandleStoreManagerInstanceInAppPurchuaseFail(string obj)
    {
        // The handlers ignore the string argument, so any store result ends this attempt.
        ChangeStoreHandlersAttachment(false);

        OnConditionFailedEvent();
    }

    private void HandleStoreManagerInstanceInAppPurchuaseSuccess(string obj)
    {
        ChangeStoreHandlersAttachment(false);

        // Unity cannot start coroutines on an inactive object, so the result is reported at once
        // in that case.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine("WaitAndCallFullfilled");
        }
        else
        {
            OnConditionFullfilled();
        }
    }

    private IEnumerator WaitAndCallFullfilled()
    {
        // Reporting is delayed by two frames.
        yield return StartCoroutine(ParkingGame.Util.WaitForFrames(2));
        
        OnConditionFullfilled();
    }
}
