/*
 * Records the state of the PortScriptAnimations on the same object at fixed intervals and plays it
 * back during rewinds. Setup waits until GameStateRecorder exists and happens only when recording
 * is enabled, so with recording off the base recorder is never initialised. During playback
 * SetObjectState pushes the recorded values into the animation, and StopRewind lets the animation
 * resume from them.
 */
using UnityEngine;
using System.Collections;

public class PortScriptAnimationStateRecorder : IntervalFrameRecorder<PortScriptAnimationRecord>
{
    // for saving and restoring animation states
    private PortScriptAnimationState portScriptAnimationState;
    private PortCustoms.PortScriptAnimations recordedAnimation;


    private float startingValue;
    private float currentValue;
    private float desiredValue;
    private bool isAnimating;
    private bool isPlayingCloseAnimation;

    private float nextStartingValue;
    private float nextCurValue;
    private float nextDesiredValue;
    private bool nextIsAnimating;
    private bool nextIsPlayingCloseAnimation;
    #region IFrameRecorder members

    public override IObjectState ObjectState
    {
        get
        {
            return portScriptAnimationState;
        }
    }

    public override PortScriptAnimationRecord[] Records
    {
        get
        {
            return portScriptAnimationState.records;
        }
    }

    #endregion

    protected override void Awake()
    {
        // Defers the base Awake, which runs later in GameManager_Instance_LevelLoaded.
        StartCoroutine("WaitForGameManager");
    }

    IEnumerator WaitForGameManager()
    {
        while (GameStateRecorder.Instance == null)
        {
            // Checks once per frame until the recorder singleton exists.
            yield return new WaitForEndOfFrame();
        }

        GameManager_Instance_LevelLoaded();
    }

    void GameManager_Instance_LevelLoaded()
    {
        if (GameStateRecorder.Instance != null)
        {
            if (GameStateRecorder.Instance.RecordingEnabled)
            {
                recordedAnimation = GetComponent<PortCustoms.PortScriptAnimations>();
                base.Awake();
            }
        }
    }

    public override void InitObject(float bufferLengthSeconds)
    {
        base.InitObject(bufferLengthSeconds);
        // One record per interval: 10 seconds at an interval of 0.3 give 33.3, rounded up to 34
        // slots.
        portScriptAnimationState = new PortScriptAnimationState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval));
    }

    public override void RecordFrame(float time)
    {
        // Skips recording when setup did not find the animation, as happens with recording
        // disabled.
        if (recordedAnimation != null)
        {
            base.RecordFrame(time);
        }
    }

    public override void StartRewind(float time)
    {
        base.StartRewind(time);
    }

    public override void StopRewind(float time)
    {
        // Resumes opening, closing or random waiting from the flags restored by the last
        // SetObjectState.
        recordedAnimation.PlayAnimationAfterRewind();
    }

    protected override void SetObjectState(PortScriptAnimationRecord record, PortScriptAnimationRecord recordNext, float interpolationProgress)
    {
        startingValue = record.startingValue;
        currentValue = record.currentValue;
        desiredValue = record.desiredValue;
        isAnimating = record.isAnimating;
        isPlayingCloseAnimation = record.isPlayingCloseAnimation;
        // With a following record, the current value is interpolated between both records; on the
        // last record, only the recorded value and the present value are blended.
        if (recordNext != null)
        {
            nextStartingValue = recordNext.startingValue;
            nextCurValue = recordNext.currentValue;
            nextDesiredValue = recordNext.desiredValue;
            nextIsAnimating = recordNext.isAnimating;
            nextIsPlayingCloseAnimation = recordNext.isPlayingCloseAnimation;
            recordedAnimation.SetValues(startingValue, currentValue, desiredValue, recordNext.startingValue, recordNext.currentValue, recordNext.desiredValue, isAnimating, isPlayingCloseAnimation, interpolationProgress);
        }
        else
        {
            recordedAnimation.SetValues(startingValue, currentValue, desiredValue, isAnimating, isPlayingCloseAnimation, interpolationProgress);
        }
    }

    protected override void SetRecordValue(float time, ref PortScriptAnimationRecord record)
    {
        // Refills the existing record in place from the animation's public fields.
        record.SetRecordValue(time, recordedAnimation);
    }
}
