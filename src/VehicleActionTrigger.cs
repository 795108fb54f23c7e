using ParkingGame.Gameplay;
using UnityEngine;

/// <summary>
/// Base for zones that change something while a Vehicle-layer collider is inside and reset their
/// state on game restart.
/// </summary>
public abstract class VehicleActionTrigger : MonoBehaviour
{
    #region Fields

    private int vehicleLayer;

    #endregion Fields

    #region Monobehaviours

    private void Awake()
    {
        // Subscribing to restart needs GameManager.Instance. If it does not exist yet, the
        // subscription waits for InstanceInit.
        vehicleLayer = LayerMask.NameToLayer("Vehicle");
        
        // wait for "GameManager.Instance" to be initialized
        if(GameManager.Instance == null)
        {
            GameManager.InstanceInit += HandleInstanceInit;
        }
        // operate immediately since GameManager should already be initialized
        else
        {
            AttachEventHandlers();
        }
    }
    
    private void OnDestroy()
    {
        // Both removals run because it is not known which path Awake took. Removing a handler that
        // was never added does nothing.
        GameManager.InstanceInit -= HandleInstanceInit;
        DetachEventHandlers();
    }

    protected virtual void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == vehicleLayer)
        {
            VehicleEnteredTrigger(collider);
        }
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.layer == vehicleLayer)
        {
            VehicleExitedTrigger(collider);
        }
    }

    #endregion Monobehaviours

    #region Methods

    private void AttachEventHandlers()
    {
        GameManager.Instance.GameRestart += HandleGameRestart;
    }
    
    private void HandleInstanceInit()
    {
        // Unsubscribes itself so the attach happens only once.
        GameManager.InstanceInit -= HandleInstanceInit;
        AttachEventHandlers();
    }

    private void DetachEventHandlers()
    {
        if(GameManager.Instance != null)
        {
            GameManager.Instance.GameRestart -= HandleGameRestart;
        }
    }

    private void HandleGameRestart()
    {
        // Unity's overloaded null check makes a destroyed component equal null, so a restart after
        // destruction does nothing here.
        if (this != null)
        {
            ResetTriggerState();
        }
    }
    
    /// <summary> Resets the state of the trigger on game restart. Must not depend on other triggers. </summary>
    protected abstract void ResetTriggerState();
    
    #endregion Methods

    #region Abstract methods

    /// <summary>
    /// A vehicle has entered the trigger. Change something.
    /// </summary>
    /// <param name="collider">Collider.</param>
    protected abstract void VehicleEnteredTrigger(Collider collider);

    /// <summary>
    /// A vehicle has exited the trigger. Revert changes.
    /// </summary>
    /// <param name="collider">Collider.</param>
    protected abstract void VehicleExitedTrigger(Collider collider);

    #endregion Abstract methods
}
