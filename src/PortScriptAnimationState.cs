/*
 * Holds rewind data for PortScriptAnimations. A record snapshots the five animation fields
 * together with the time they were taken. A state owns a fixed-size array of records created up
 * front. Records start with FrameTime -1 and are refilled in place by SetRecordValue.
 */
using System.Xml.Serialization;
using UnityEngine;

// for holding changing values

public class PortScriptAnimationRecord : IFrameRecord
{
    public float startingValue;
    public float currentValue;
    public float desiredValue;
    public bool isAnimating;
    public bool isPlayingCloseAnimation;

    public PortScriptAnimationRecord()
    {
        FrameTime = -1;
    }

    /// <summary>
    /// Chains to the parameterless constructor, then fills every field from the given animation.
    /// </summary>
    public PortScriptAnimationRecord(float frameTime, PortCustoms.PortScriptAnimations recordedAnimation)
        : this()
    {
        SetRecordValue(frameTime, recordedAnimation);
    }

    #region IFrameRecord members

    public float FrameTime
    {
        get;
        set;
    }

    #endregion

    public void SetRecordValue(float frameTime, PortCustoms.PortScriptAnimations recordedAnimation)
    {
        FrameTime = frameTime;
        startingValue = recordedAnimation.startingValue;
        currentValue = recordedAnimation.currentValue;
        desiredValue = recordedAnimation.desiredValue;
        isAnimating = recordedAnimation.isAnimating;
        isPlayingCloseAnimation = recordedAnimation.isPlayingCloseAnimation;
    }
}

[System.Serializable]
// for holding recordings data

public class PortScriptAnimationState : IObjectState
{
    public PortScriptAnimationRecord[] records;

    /// <summary>
    /// Every slot gets an empty record, so the recorder can refill the records without allocating;
    /// a size of 0 gives an empty array.
    /// </summary>
    public PortScriptAnimationState(int recordsBufferSize)
    {
        records = new PortScriptAnimationRecord[recordsBufferSize];
        for (int i = 0; i < recordsBufferSize; i++)
        {
            records[i] = new PortScriptAnimationRecord();
        }
    }
}
