/*
 * A conditional button that shows one of several child objects as its visual variant.
 * SetVariantEnable activates the chosen child, hides the rest, hands that child's
 * GameObjectAnimation to the button and stores its index. SaveVariant and LoadVariant keep that
 * index in PlayerPrefs under the object name joined with the scene type. A press logs an analytics
 * event naming the shown variant before the base press handling runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class Variants : ConditionalButton
{
    public GameObject []ButtonVariants;
    public string VariantType;
    public SceneType sceneType;
    
    private int index;

    
    public void SetVariantEnable(int VariantIndex, SceneType type)
    {
        // An index past the end is clamped to the last variant, so 5 with three variants shows
        // variant 2; a negative index matches no child, hides them all and leaves the stored index
        // unchanged.
        if (VariantIndex >= ButtonVariants.Length)
        {
            VariantIndex = ButtonVariants.Length - 1;
        }
        for (int i = 0; i < ButtonVariants.Length; i++)
        {
            if (VariantIndex == i)
            {
                ButtonVariants[i].SetActive(true);
                if (ButtonVariants[i].GetComponent<GameObjectAnimation>() != null)
                {
                    if (this.GetComponent<ConditionalButton>().isActiveAndEnabled == false)
                    {
                        gameObjectAnimation = ButtonVariants[i].GetComponent<GameObjectAnimation>();
                    }
                    else
                    {
                        this.GetComponent<ConditionalButton>().gameObjectAnimation = ButtonVariants[i].GetComponent<GameObjectAnimation>();
                    }

                }
                else
                {
                    gameObjectAnimation = ButtonVariants[i].GetComponent<GameObjectAnimation>();
                }

                this.SendData(i);
            }
            else ButtonVariants[i].SetActive(false);
        }

        sceneType = type;
    }

    public void SendData(int variantIndex)
    {
        index = variantIndex;
    }

    public void SaveVariant(SceneType type)
    {
        PlayerPrefs.SetInt(this.gameObject.name + type.ToString(), index);
    }

    public void LoadVariant(SceneType type)
    {
        // A key that was never saved reads back as 0, so the first variant is shown.
        index = PlayerPrefs.GetInt(this.gameObject.name + type.ToString());
        SetVariantEnable(index, type);
    }

    protected override void OnButtonDown()
    {
        SendVariantDataToServer(sceneType, this.gameObject.name, index);
        base.OnButtonDown();
    }

    /// <summary>
    /// The event name is VariantType followed by a fixed suffix, and the variant index is sent as a
    /// string.
    /// </summary>
    public void SendVariantDataToServer(SceneType type,string expName,int varInt)
    {
        Debug.LogError("Sended");
        string eventName = VariantType+ "_VARIANT_BUTTON_CLICKED";
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Button_Name",expName);
        parameters.Add("Scene",type.ToString());
        parameters.Add("Variant_Number",varInt.ToString());
        PluginManager.LogEvent(eventName, parameters);
    }

}
