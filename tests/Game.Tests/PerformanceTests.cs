/*
 * Starts the application on a chosen device with chosen remote parameters, then checks how the
 * Performance components turn what they learn into settings. Their inputs are the device's
 * performance class, its device entry and the remote settings. Their outputs are camera distance,
 * fog, lighting, quality level, shaders, materials and particles. Tests that need a class call
 * StartUp first. It sets the device, writes the remote parameters to a fresh temp file, points
 * RemoteConfiguration at that file and runs ApplicationInitialization. Tests that start up more
 * than once call StandIn.Reset in between, and Dispose restores the shipped parameters path. The
 * remaining tests cover the parsers for remote settings and smaller helpers for textures, grid
 * placement, lightmaps and prerendering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidTools;
using ParkingGame.Gameplay;
using Performance;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PerformanceTests : GameTest
    {
        /// <summary>
        /// Path of the temp parameters file written by StartUp. It stays null if StartUp never ran,
        /// and then Dispose skips the delete.
        /// </summary>
        string remote;

        // The device and the remote parameters, then the application started up as the game starts it.
        void StartUp(string model, string remoteParameters = "", int memoryMB = 4096)
        {
            StandIn.SetDevice(model, memoryMB, "OpenGL ES 3.0");
            // A new Guid on each call keeps repeated start-ups from sharing one parameters file.
            remote = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid() + ".txt");
            File.WriteAllText(remote, remoteParameters);
            RemoteConfiguration.FilePath = remote;
            ApplicationInitialization.InitInstance();
            // Two frames pass before IsInitialized is asserted.
            StandIn.Frames(2);
            Assert.True(ApplicationInitialization.IsInitialized);
        }

        public override void Dispose()
        {
            base.Dispose();
            RemoteConfiguration.FilePath = Path.Combine(AppContext.BaseDirectory, "Resources", "PluginManager", "remoteParameters.txt");
            if (remote != null) File.Delete(remote);
        }

        [Fact]
        public void TheDeviceGetsItsClassFromTheLocalListOrTheRemoteOne()
        {
            // iPhone4,1 is Slow according to the local list, and its identifier drops the part
            // after the comma.
            StartUp("iPhone4,1");
            Assert.Equal(DevicePerformanceClass.Slow, DevicePerformance.Instance.PerformanceClass);
            Assert.Equal("iPhone4", DevicePerformance.Instance.GetCurrentStringIdentifier());
            StandIn.Reset();
            // Remote PERFORMANCE_CLASSES entries take the form Class=device and are joined by |.
            // The remote Medium_Slow entry for iPhone4,1 overrides the local Slow.
            StartUp("iPhone4,1", "PERFORMANCE_CLASSES=Medium_Slow=iPhone4,1|Fast=iPad2");
            Assert.Equal(DevicePerformanceClass.Medium_Slow, DevicePerformance.Instance.PerformanceClass);
            StandIn.Reset();
            // Pixel 3 comes out Fast and keeps its full model name as its identifier.
            StartUp("Pixel 3");
            Assert.Equal(DevicePerformanceClass.Fast, DevicePerformance.Instance.PerformanceClass);
            Assert.Equal("Pixel 3", DevicePerformance.Instance.GetCurrentStringIdentifier());
            // ClassSlowerEqual(x) is true when the current class is x or a slower one: for a Fast
            // device, Fast passes and Medium_Slow does not.
            Assert.True(DevicePerformance.Instance.ClassSlowerEqual(DevicePerformanceClass.Fast));
            Assert.False(DevicePerformance.Instance.ClassSlowerEqual(DevicePerformanceClass.Medium_Slow));
        }

        /// <summary>
        /// The camera is built inactive with a Slow class entry of 150 and an iPad2 device entry of
        /// 220, then enabled, so the component reads both when it starts.
        /// </summary>
        static ChangeCameraParamsOnTargetPerformance CameraParams()
        {
            var go = new GameObject("Camera");
            go.SetActive(false);
            go.AddComponent<Camera>();
            var change = go.AddComponent<ChangeCameraParamsOnTargetPerformance>();
            change.cameraClassParameters = new[] { new ChangeCameraParamsOnTargetPerformance.CameraClassParameters { devicePerformance = DevicePerformanceClass.Slow, distance = 150f } };
            change.cameraDeviceParameters = new[] { new ChangeCameraParamsOnTargetPerformance.CameraDeviceParameters { deviceType = iOSDeviceType.iPad2, distance = 220f } };
            go.SetActive(true);
            return change;
        }

        [Fact]
        public void CameraFarClipFollowsTheClassTheDeviceEntryAndTheRemoteSettingsInThatOrder()
        {
            StartUp("iPhone4,1");
            Assert.Equal(150f, CameraParams().GetComponent<Camera>().farClipPlane);
            StandIn.Reset();
            // iPad2,5 falls under the iPad2 device entry, which beats its class entry.
            StartUp("iPad2,5");
            Assert.Equal(220f, CameraParams().GetComponent<Camera>().farClipPlane);
            StandIn.Reset();
            // The remote iPad2 device distance of 300 beats the local entries. A later class
            // change leaves it in place.
            StartUp("iPad2,5", "CAMERA_SETTINGS=classes=Slow@distance:90|devices=iPad2@distance:300");
            Camera cam = CameraParams().GetComponent<Camera>();
            Assert.Equal(300f, cam.farClipPlane);
            DevicePerformance.Instance.SetPerformanceClass(DevicePerformanceClass.Fast);
            Assert.Equal(300f, cam.farClipPlane);
            StandIn.Reset();
            // With only a remote Slow class entry, iPhone4,1 gets 90, and switching to Fast leaves
            // the distance unchanged.
            StartUp("iPhone4,1", "CAMERA_SETTINGS=classes=Slow@distance:90");
            cam = CameraParams().GetComponent<Camera>();
            Assert.Equal(90f, cam.farClipPlane);
            DevicePerformance.Instance.SetPerformanceClass(DevicePerformanceClass.Fast);
            Assert.Equal(90f, cam.farClipPlane);
        }

        [Fact]
        public void FogLightingQualityParticlesAndMaterialFollowTheClass()
        {
            StartUp("iPhone4,1");
            // Fog stays inactive while every component is added and configured, so they all start
            // together on SetActive(true) with their fields already set.
            var fog = new GameObject("Fog");
            fog.SetActive(false);
            fog.AddComponent<ChangeFogParamsOnTargetPerformance>().cameraClassParameters = new[]
                { new ChangeFogParamsOnTargetPerformance.FogClassParameters { devicePerformance = DevicePerformanceClass.Slow, minDistance = 20f, maxDistance = 80f } };
            var baked = new GameObject("Baked");
            var realtime = new GameObject("Realtime");
            var lighting = fog.AddComponent<ChangeLightingOnTargetPerformance>();
            lighting.functionality = PerformanceFunctionality.LIGHTING;
            lighting.perClassParams.Add(new PerClassLighting { devicePerformanceClass = DevicePerformanceClass.Slow, lightingType = LightingType.Baked });
            lighting.lightingObjects.Add(new ChangeLightingOnTargetPerformance.LightingHelperClass { lightingType = LightingType.Baked, lightingObject = baked });
            lighting.lightingObjects.Add(new ChangeLightingOnTargetPerformance.LightingHelperClass { lightingType = LightingType.Realtime, lightingObject = realtime });
            fog.AddComponent<ChangeQualitySettings>().qualityClass = new[] { new ChangeQualitySettings.QualityClassChange { devicePerformance = DevicePerformanceClass.Slow, qualitySettingName = "Fast" } };
            var renderer = fog.AddComponent<MeshRenderer>();
            var material = fog.AddComponent<ChangeMaterialBasedOnDevicePerformance>();
            // This material entry is for Medium_Slow, yet the shader is still swapped on this Slow
            // device.
            material.performance = DevicePerformanceClass.Medium_Slow;
            material.mRenderer = renderer;
            material.SetTo = new Material(Shader.Find("Mobile/Diffuse"));
            fog.AddComponent<ParticleSystem>();
            // The Slow entry holds -1 and the Medium_Slow entry holds 40. The result is 40, so the
            // -1 entry does not set the count on this Slow device.
            fog.AddComponent<ChangeParticleOnSpecifiedDevices>().particleSystemClassParameters = new[]
            {
                new ChangeParticleOnSpecifiedDevices.ParticleSystemClassParameters { devicePerformance = DevicePerformanceClass.Slow, maxParticles = -1 },
                new ChangeParticleOnSpecifiedDevices.ParticleSystemClassParameters { devicePerformance = DevicePerformanceClass.Medium_Slow, maxParticles = 40 }
            };
            fog.SetActive(true);
            // One frame after enabling, every Slow-class setting is in place, including a target
            // frame rate of 60.
            StandIn.Frame();
            Assert.Equal(20f, RenderSettings.fogStartDistance);
            Assert.Equal(80f, RenderSettings.fogEndDistance);
            Assert.True(baked.activeSelf);
            Assert.False(realtime.activeSelf);
            Assert.Equal("Fast", QualitySettings.names[QualitySettings.GetQualityLevel()]);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal("Mobile/Diffuse", renderer.sharedMaterial.shader.name);
            Assert.Equal(40, fog.GetComponent<ParticleSystem>().maxParticles);
        }

        [Fact]
        public void ShadersOnTheMenusMaterialsAreSwappedForTheDeviceBeforeTheClass()
        {
            StartUp("iPhone4,1");
            Material standard = null;
            // Garage is built when the menu scene loads, in the same inactive-then-enable order.
            StandIn.RegisterScene(UnitySceneManager.MenuSceneName, () =>
            {
                var go = new GameObject("Garage");
                go.SetActive(false);
                standard = new Material(Shader.Find("Standard"));
                // The change entry is limited to Standard materials in Cutout mode, and a _Mode of
                // 1 puts this material in that mode.
                standard.SetFloat("_Mode", 1f);
                go.AddComponent<MeshRenderer>().sharedMaterial = standard;
                var change = go.AddComponent<ChangeShadersOnTargetPerformance>();
                // Both the Slow class pair and the iPhone4 device pair match this device, and the
                // device pair's shader is the one applied.
                change.shaderQualityChange = new[] { new ChangeShadersOnTargetPerformance.ShaderQualityCahnge
                {
                    baseShader = Shader.Find("Standard"), mode = ChangeShadersOnTargetPerformance.StandardShaderMode.Cutout,
                    shaderQualityPair = new[] { new ChangeShadersOnTargetPerformance.ShaderQualityPair { devicePerformance = DevicePerformanceClass.Slow, changeToShader = Shader.Find("Mobile/Diffuse") } },
                    shaderDeviceTypePair = new[] { new ChangeShadersOnTargetPerformance.ShaderDeviceTypePair { deviceType = iOSDeviceType.iPhone4, changeToShader = Shader.Find("Transparent/Diffuse") } }
                } };
                go.SetActive(true);
            });
            UnitySceneManager.LoadUnityScene(UnitySceneManager.MenuSceneName);
            StandIn.Frame();
            Assert.Equal("Transparent/Diffuse", standard.shader.name);
            // Once the component is destroyed, resetting the shader and setting the class again
            // leaves Standard in place, so the destroyed component no longer reacts to class
            // changes.
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<ChangeShadersOnTargetPerformance>());
            StandIn.Frame();
            standard.shader = Shader.Find("Standard");
            DevicePerformance.Instance.SetPerformanceClass(DevicePerformanceClass.Slow);
            Assert.Equal("Standard", standard.shader.name);
        }

        [Fact]
        public void TheStoredClassIsPutBackAtTheNextStart()
        {
            // A stored QualitySelected of 3 turns the Pixel 3, which is Fast on its own, into
            // Medium_Slow once the quality manager initialises. Setting Slow afterwards stores 0.
            PlayerPrefs.SetInt("QualitySelected", 3);
            StartUp("Pixel 3");
            AndroidQualityChangeManager.Instance.Init();
            Assert.True(AndroidQualityChangeManager.Instance.isInitialized);
            Assert.Equal(DevicePerformanceClass.Medium_Slow, DevicePerformance.Instance.PerformanceClass);
            DevicePerformance.Instance.SetPerformanceClass(DevicePerformanceClass.Slow);
            Assert.Equal(0, PlayerPrefs.GetInt("QualitySelected"));
        }

        [Fact]
        public void DrawDistanceFollowsTheMeasuredFrameRate()
        {
            StartUp("Pixel 3");
            Scenes.RegisterGame(() =>
            {
                var rig = new GameObject("Rig");
                var cam = new GameObject("Camera").AddComponent<Camera>();
                cam.transform.parent = rig.transform;
                cam.farClipPlane = 400f;
                var realtime = rig.AddComponent<ChangeCameraDistanceRealtime>();
                realtime.MinFPSThreshold = 30f; realtime.MaxFPSThreshold = 50f;
                realtime.MinDistance = 100f; realtime.MaxDistance = 600f; realtime.SpeedFactor = 10f;
            });
            GameManager game = Scenes.PlayLevel();
            Camera camera = UnityEngine.Object.FindObjectOfType<Camera>();
            // A step of 1/20 s means 20 fps, which is below the 30 fps threshold. After 6 seconds
            // the far clip has come down from 400 but not below the 100 minimum. The finally block
            // restores the 60 fps step even if the run throws.
            StandIn.DefaultDeltaTime = 1f / 20f;
            try { StandIn.RunFor(6f); }
            finally { StandIn.DefaultDeltaTime = 1f / 60f; }
            Assert.InRange(camera.farClipPlane, 100f, 399f);
            // Back at 60 fps, which is above the 50 fps threshold, 6 seconds are enough to reach
            // the 600 maximum.
            StandIn.RunFor(6f);
            Assert.Equal(600f, camera.farClipPlane);
        }

        [Fact]
        public void AlphaTexturesAreLoadedForClippingMaterials()
        {
            var main = new Texture2D(2, 2) { name = "cars" };
            var alpha = new Texture2D(2, 2);
            // The alpha texture is registered under a path built from the main texture's name,
            // "cars".
            StandIn.RegisterAsset("2D/Atlases/cars/cars_alpha", alpha);
            var mat = new Material(Shader.Find("ex2D/Alpha Blended (Clipping)")) { mainTexture = main };
            mat.SetFloat("_HasAlphaChannel", 1f);
            new GameObject("Sprite").AddComponent<MeshRenderer>().sharedMaterial = mat;
            var handler = new GameObject("Handler").AddComponent<ExClippingShaderHandler>();
            // After three frames the handler has put the registered texture into _AlphaTex and
            // cleared _HasAlphaChannel.
            StandIn.Frames(3);
            Assert.Same(alpha, mat.GetTexture("_AlphaTex"));
            Assert.Equal(0f, mat.GetFloat("_HasAlphaChannel"));
            var withLoader = new GameObject("Loaded");
            // With a TextureQualityLoader on the same object, GetAlphaTexturePath returns the
            // alpha path of the entry whose no-alpha path matches the name, or an empty string
            // when no entry does.
            withLoader.AddComponent<TextureQualityLoader>().materialData.Add(new TextureQualityLoader.MaterialData { pathHiResAndroid_no_alpha = "Atlases/cars", pathHiResAndroid_alpha = "Atlases/cars_a" });
            handler = withLoader.AddComponent<ExClippingShaderHandler>();
            Assert.Equal("Atlases/cars_a", handler.GetAlphaTexturePath("cars"));
            Assert.Equal("", handler.GetAlphaTexturePath("trucks"));
        }

        [Fact]
        public void BoundsObjectsArePlacedOnGridCells()
        {
            var root = new GameObject("Garage");
            root.SetActive(false);
            var place = root.AddComponent<PlaceBoundsObjectsOnGrid>();
            // The bounds span x from -2 to 2 and z from -1 to 1. The first object lands at (-1.5,
            // 0, -0.5), the centre of the one-unit corner cell.
            place.bounds = new Bounds(Vector3.zero, new Vector3(4f, 1f, 2f));
            place.boundsObjects = Enumerable.Range(0, 3).Select(i => new GameObject("Car" + i).AddComponent<BoundsObject>()).ToArray();
            // The inactive second object is skipped and stays at the origin, so the third takes
            // the next cell at x = -0.5.
            place.boundsObjects[1].gameObject.SetActive(false);
            root.SetActive(true);
            StandIn.Frame();
            Assert.Equal(new Vector3(-1.5f, 0f, -0.5f), place.boundsObjects[0].transform.position);
            Assert.Equal(new Vector3(-0.5f, 0f, -0.5f), place.boundsObjects[2].transform.position);
            Assert.Equal(Vector3.zero, place.boundsObjects[1].transform.position);
        }

        [Fact]
        public void ExposeMirrorsCopyLightmapAndBoundsBothWays()
        {
            var go = new GameObject("Rock");
            go.transform.position = new Vector3(1f, 2f, 3f);
            var r = go.AddComponent<MeshRenderer>();
            r.lightmapIndex = 2;
            var lightmap = go.AddComponent<ExposeLightmapIndex>();
            var bounds = go.AddComponent<ExposeRendererBounds>();
            // On the first frame the component reads the renderer's lightmap index.
            StandIn.Frame();
            Assert.Equal(2, lightmap.lightmapIndex);
            // Values changed on the component reach the renderer on the next frame. Renderer
            // changes are read back on the frame after that, so the copy goes both ways.
            lightmap.lightmapIndex = 5;
            lightmap.lightmapOffset = new Vector4(0.5f, 0.5f, 0f, 0f);
            StandIn.Frame();
            Assert.Equal(5, r.lightmapIndex);
            Assert.Equal(new Vector4(0.5f, 0.5f, 0f, 0f), r.lightmapScaleOffset);
            r.lightmapIndex = 7;
            r.lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
            StandIn.Frame();
            Assert.Equal(7, lightmap.lightmapIndex);
            Assert.Equal(new Vector4(1f, 1f, 0f, 0f), lightmap.lightmapOffset);
            // The exposed bounds are centred on the object's position.
            Assert.Equal(new Vector3(1f, 2f, 3f), bounds.bounds.center);
        }

        [Fact]
        public void PrerenderCameraRendersOnceAndRemovesItself()
        {
            var rendered = new List<Camera>();
            // Records every camera that finishes rendering.
            Camera.onPostRender += c => rendered.Add(c);
            var go = new GameObject("Prerender");
            var cam = go.AddComponent<Camera>();
            go.AddComponent<PrerenderCamera>();
            // Over two frames the camera renders exactly once and its GameObject is destroyed.
            // Unity's == treats a destroyed object as null.
            StandIn.Frames(2);
            Assert.Equal(new[] { cam }, rendered);
            Assert.True(go == null);
        }

        [Fact]
        public void RemoteSettingsParseClassesDevicesAndClearingAndDropBadInput()
        {
            // Sections are split on | and entries on ;, with spaces allowed around them, and each
            // entry is a name followed by @key:value parameters. Bogus is not a class and is
            // dropped, b has no value and is dropped, and Fast has no parameters, which leaves
            // null.
            var p = DisabledFunctionalityParams.ParseFromString("classes = Slow@a:1@b ; Bogus@a:2 ; Fast | devices=iPad2@d:4;iPhone3,1;Nokia@f:6");
            Assert.Equal(new[] { DevicePerformanceClass.Slow, DevicePerformanceClass.Fast }, p.classParams.Select(c => c.performanceClass));
            Assert.Equal(new Dictionary<string, string> { { "a", "1" } }, p.classParams[0].parameters);
            Assert.Null(p.classParams[1].parameters);
            // Nokia is dropped from the devices, while iPhone3,1 keeps an entry with no
            // parameters. GetParam returns null for an unknown key.
            Assert.Equal(new[] { "iPad2", "iPhone3,1" }, p.deviceParams.Select(d => d.deviceIdentifier));
            Assert.Equal("4", p.deviceParams[0].GetParam("d"));
            Assert.Null(p.deviceParams[1].GetParam("e"));
            // devices=clear counts as defining devices without defining classes.
            Assert.True(DisabledFunctionalityParams.ParseFromString("devices=clear").DevicesDefined);
            Assert.False(DisabledFunctionalityParams.ParseFromString("devices=clear").ClassDefined);
            // Input with no valid sections, input with only unknown classes, and null input all
            // give null instead of an empty result.
            Assert.Null(DisabledFunctionalityParams.ParseFromString("||"));
            Assert.Null(DisabledFunctionalityParams.ParseFromString("classes=Bogus@a:1"));
            Assert.Null(DisabledFunctionalityParams.ParseFromString(null));
            // Each class definition takes the form Class=device;device, and definitions are joined
            // by |. Foo is dropped as a device, and both Fast with no devices and the unknown
            // Bogus class are dropped, which leaves one Slow definition.
            var config = PerformanceClassConfig.ParseFromString("Slow=iPhone3;Foo;iPad2,1|Fast|Bogus=iPhone4");
            Assert.Single(config.performanceClassDefinition);
            Assert.Equal(new[] { "iPhone3", "iPad2,1" }, config.performanceClassDefinition[0].deviceTypes);
            // A config whose only definition has no devices parses to null as a whole.
            Assert.Null(PerformanceClassConfig.ParseFromString("Fast"));
        }
    }
}
