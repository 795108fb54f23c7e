/*
 * Measures frame rate on a first run and lowers the device quality class when it is too low. Start
 * waits for AndroidQualityChangeManager, then Initialize acts on the stored first-run state. Low
 * RAM forces a class up front, a test that was set up but never finished drops the device to slow,
 * and a pending test hooks scene loading. The menu scene triggers a menu FPS test and the first
 * vehicle load triggers a game test. Both tests wait two real seconds, sample for one second
 * through Update and the FPS coroutine, and compare the average with the manager's thresholds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Gameplay;

namespace AndroidTools
{
    public class FPSQualityChanger : MonoBehaviour
    {
        float averageFPS;
        float minFPS;
        float maxFPS;
        /// <summary>
        /// Seconds of real time between averaging samples in FPS. At zero or less it samples every
        /// frame.
        /// </summary>
        float frequency = 0.5f;

        float fps;
        float tempDeltaTime;
        float lastAverageFPS;

        int secondsCounter;

		Vector2 offset;

        float accum;
        int frames;

        bool showFPS;

        /// <summary>
        /// Gates both the per-frame accumulation in Update and the FPS coroutine loop; clearing it
        /// ends the coroutine.
        /// </summary>
        bool mesureFPS = true;

        AndroidQualityChangeManager qualityChangeManager;
        public string qualityChangeMenuName;

        [HideInInspector]
        public int currentQuality;

        [HideInInspector]
        public string TempState = string.Empty;

        public float AverageFPS { get { return averageFPS; } }
        public float MinFPS { get { return minFPS; } }
        public float MaxFPS { get { return maxFPS; } }
        /// <summary>
        /// Mean of the frames counted since the last sample. It is NaN when no frame has been
        /// counted.
        /// </summary>
        public float Fps { get { return accum / frames; } }

        void Start()
        {
            TempState = "+++++++++++++++++++++ START +++++++++++++++++++";

            qualityChangeManager = AndroidQualityChangeManager.Instance;
			qualityChangeManager.Init();

            offset = new Vector2(0.4f, 0.7f);

            if(qualityChangeManager.isInitialized)
                Initialize();
            else
                qualityChangeManager.IsInitializedEvent += Initialize;

        }

        void Initialize()
        {
            FirstRunState testState = AndroidQualityChangeManager.Instance.GetFirstRunState();

            qualityChangeManager.IsInitializedEvent -= Initialize;

            TempState = "+++++++++++++++++++++ Initialize - No Run +++++++++++++++++++" + qualityChangeManager.RunFPSMesurement().ToString();

            // NoRun decides from installed RAM alone: below the slow limit (1400 by default) picks
            // slow, and below the medium limit (2200) picks medium.
            if(testState == FirstRunState.NoRun)
            {
                if (ParkingGame.Util.IsLoMemory(qualityChangeManager.RAM_MemoryToSlowPerformance))
                {
                    SetSlowDevice();
                }
                else if (ParkingGame.Util.IsLoMemory(qualityChangeManager.RAM_MemoryToMediumPerformance))
                {
                    SetMediumDevice();
                }
            }

            // Seen only when a previous launch stored this state before testing and neither a
            // finished game test nor OnDestroy replaced it. Such a device is set to slow.
            if (testState == FirstRunState.FirstRunNotInGame)
            {
                TempState = "+++++++++++++++++++++ FirstRunNotInGame +++++++++++++++++++";
				SetSlowDevice();
                qualityChangeManager.ChangeFirstRunState(FirstRunState.FirstRunDone);
            }
            else if (qualityChangeManager.RunFPSMesurement() && !Performance.DevicePerformance.Instance.ClassSlowerEqual((Performance.DevicePerformanceClass)qualityChangeManager.slowQualityName))
            {
                TempState = "+++++++++++++++++++++ qualityChangeManager.RunFPSMesurement() +++++++++++++++++++";
                qualityChangeManager.ChangeFirstRunState(FirstRunState.FirstRunNotInGame);
                UnitySceneManager.LoadSceneFinished += HandleLoadSceneFinished;
            }
        }

		void HandleLoadSceneFinished (string sceneName)
		{
			if(sceneName == UnitySceneManager.MenuSceneName)
				CoroutineHost.HostCoroutine(StartMemuTest());
			
			// Stays subscribed across scene loads until a GameManager exists, then waits for that
			// manager's first vehicle instead.
			if(GameManager.Instance!=null)
			{
				UnitySceneManager.LoadSceneFinished -= HandleLoadSceneFinished;
				GameManager.Instance.VehicleLoaded += HandleGameStarted;
			}
        }

		void HandleGameStarted ()
		{
			CoroutineHost.HostCoroutine(StartGameTest());
			if(GameManager.Instance!=null)
			{
				GameManager.Instance.VehicleLoaded -= HandleGameStarted;
			}
		}

		void OnDestroy()
		{
			if(qualityChangeManager!=null)
			{
				qualityChangeManager.IsInitializedEvent -= Initialize;
				// An unfinished test is marked FirstRun so that the next launch measures again.
				if(qualityChangeManager.GetFirstRunState() != FirstRunState.FirstRunDone)
				{
					qualityChangeManager.ChangeFirstRunState(FirstRunState.FirstRun);
				}
			}

			UnitySceneManager.LoadSceneFinished -= HandleLoadSceneFinished;

			if(GameManager.Instance!=null)
			{
				GameManager.Instance.VehicleLoaded -= HandleGameStarted;
			}
        }

        private IEnumerator StartGameTest()
        {
            mesureFPS = true;

            // The two-second wait lets the scene settle before sampling. With frequency 0.5, the
            // one-second window yields about two samples.
            yield return StartCoroutine(WaitForSecondsRealTime(2));

            ResetCount();
            StartCoroutine(FPS());

            yield return StartCoroutine(WaitForSecondsRealTime(1));

            mesureFPS = false;

            // The thresholds apply only when the current class value is at least
            // maxPerformanceLevel.
            if (qualityChangeManager.maxPerformanceLevel <= (int)Performance.DevicePerformance.Instance.PerformanceClass)
            {
                // Below minFPSToChangeQuality (35 by default), the named menu opens or, without
                // one, the device goes to slow. Between that and minFPSToMediumQuality (45) it
                // goes to medium unless it is already medium or slow.
                if (averageFPS < qualityChangeManager.minFPSToChangeQuality && qualityChangeManager.slowQualityName != (int)Performance.DevicePerformance.Instance.PerformanceClass)
                {
                    if (qualityChangeMenuName != null && qualityChangeMenuName != string.Empty)
                    {
                        MenuManager.Instance.OpenMenu(qualityChangeMenuName, true);
                    }
                    else
                    {
                        SetSlowDevice();
                    }
                }
                else if (averageFPS < qualityChangeManager.minFPSToMediumQuality && qualityChangeManager.mediumQualityName != (int)Performance.DevicePerformance.Instance.PerformanceClass && qualityChangeManager.slowQualityName != (int)Performance.DevicePerformance.Instance.PerformanceClass)
                {
                    if (qualityChangeMenuName == null || qualityChangeMenuName == string.Empty)
                    {
                        SetMediumDevice();
                    }
                    else
                    {
                        MenuManager.Instance.OpenMenu(qualityChangeMenuName, true);
                    }
                }

                ResetCount();
            }

            // Reached even when the thresholds are skipped, so the test does not repeat.
            qualityChangeManager.ChangeFirstRunState(FirstRunState.FirstRunDone);
        }

        private IEnumerator StartMemuTest()
        {
            yield return StartCoroutine(WaitForSecondsRealTime(2));

            mesureFPS = true;
            ResetCount();

            StartCoroutine(FPS());

            yield return StartCoroutine(WaitForSecondsRealTime(1));

            mesureFPS = false;

            // Menu thresholds default to 30 for slow and 45 for medium. This test never raises the
            // class.
            if (averageFPS < qualityChangeManager.minFPSInMenuToSlowQuality)
            {
                SetSlowDevice();
            }
            else if (averageFPS < qualityChangeManager.minFPSInMenuToMediumQuality)
            {
                SetMediumDevice();
            }

            ResetCount();
        }


        void SetHighDevice()
        {
            Performance.DevicePerformance.Instance.SetPerformanceClass(Performance.DevicePerformanceClass.Fast);
        }

        void SetMediumDevice()
        {
            Performance.DevicePerformance.Instance.SetPerformanceClass((Performance.DevicePerformanceClass)qualityChangeManager.mediumQualityName);
        }

        void SetSlowDevice()
        {
            Performance.DevicePerformance.Instance.SetPerformanceClass((Performance.DevicePerformanceClass)qualityChangeManager.slowQualityName);
        }


        private IEnumerator FPS()
        {
            while (mesureFPS)
            {
                if (frames > 0)
                {
                    // Running mean over samples. Example: samples of 60 then 40 give an average of
                    // 60, then (60 * 1 + 40) / 2 = 50. minFPS uses 0 to mean not yet set.
                    fps = accum / frames;
                    accum = 0;
                    frames = 0;

                    secondsCounter++;

                    if (secondsCounter < 0)
                    {
                        secondsCounter = 0;
                        averageFPS = 0;
                    }
                    else if (fps != 0 && secondsCounter != 0)
                    {
                        averageFPS = (averageFPS * (secondsCounter - 1) + fps) / (secondsCounter);

                        if (minFPS > fps || minFPS == 0)
                            minFPS = fps;
                        if (maxFPS < fps)
                            maxFPS = fps;
                    }
                }

                if (frequency > 0)
                {
                    yield return StartCoroutine(WaitForSecondsRealTime(frequency));
                }
                else
                {
                    yield return null;
                }
            }
        }

        void ResetCount()
        {
            accum = 0;
            frames = 0;
            minFPS = 0;
            maxFPS = 0;
            fps = 0;
            averageFPS = 0;
            secondsCounter = 0;
        }


        void Update()
        {
            if (mesureFPS)
            {
                // Adds the instantaneous FPS of this frame using unscaled time, so a paused or
                // slowed timeScale does not distort it.
                accum += 1 / Time.unscaledDeltaTime;
                frames++;
            }
        }


        /// <summary>
        /// Counts real time, unaffected by Time.timeScale, checking once per frame.
        /// </summary>
        public static IEnumerator WaitForSecondsRealTime(float waitSeconds)
        {
            float time = Time.realtimeSinceStartup;

            while (Time.realtimeSinceStartup - time < waitSeconds)
            {
                yield return null;
            }
        }
    }
}
