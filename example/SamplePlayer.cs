// The host's part: SampleScene's managers, player, water column, hose, ground and sky.
using SpaceWash.Environment;
using SpaceWash.Movement;
using SpaceWash.Weapon;
using UnityEngine;
using UnityEngine.Splines;

namespace SpaceWash.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Set here and read by BuildSampleHud, so the player is built first.
        /// </summary>
        private static GameManager _manager;

        private static void BuildSamplePlayer()
        {
            _manager = new GameObject("GameManager").AddComponent<GameManager>();

            // One source per child object, so each gets its own settings channel by its name.
            var soundManager = new GameObject("SoundManager").AddComponent<SoundManager>();
            AudioSource Source(string name, bool loop = false)
            {
                var go = new GameObject(name);
                // false keeps the child's local transform values rather than its world ones.
                go.transform.SetParent(soundManager.transform, false);
                var source = go.AddComponent<AudioSource>();
                source.loop = loop;
                return source;
            }
            soundManager.Set(
                ("sfxAudioSource", Source("SfxAudio")),
                ("WaterJetAudioSource", Source("WaterJetAudio", true)),
                ("playerAudioSource", Source("PlayerAudio")),
                ("messageAudioSource", Source("MessageAudio")),
                ("walkSound", Art.Clip("Walk", 0.5f)),
                ("waterStreamSound", Art.Clip("WaterStream")),
                ("spaceshipFlightSound", Art.Clip("SpaceshipFlight")),
                ("endOfWorkdaySound", Art.Clip("EndOfWorkday", 2f)),
                ("purchaseSound", Art.Clip("Purchase", 0.5f)),
                ("insufficientFundsSound", Art.Clip("InsufficientFunds", 0.5f)),
                ("completeOrderSound", Art.Clip("CompleteOrder")),
                ("orderFailedSound", Art.Clip("OrderFailed")),
                ("spaceshipArrivalSound", Art.Clip("SpaceshipArrival")),
                ("landingSound", Art.Clip("Landing", 0.5f)),
                ("neutralSpeechSound", Art.Clip("NeutralSpeech")),
                ("kindSpeechSound", Art.Clip("KindSpeech")),
                ("angrySpeechSound", Art.Clip("AngrySpeech")));
            // The scene's background music, kept with the sound manager across scene loads.
            AudioSource music = Source("BackgroundMusic", true);
            music.clip = Art.Clip("Music", 60f);
            music.volume = 0.5f;
            music.Play();

            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            // A 200 x 200 m slab whose top face lies at y 0, under the player's feet.
            ground.center = new Vector3(0f, -0.5f, 0f);
            ground.size = new Vector3(200f, 1f, 200f);

            // The player stands at the origin, facing the dock along +z.
            var player = new GameObject("Player");
            var body = player.AddComponent<Rigidbody>();
            var box = player.AddComponent<BoxCollider>();
            // Centre 0.9 and height 1.8: the body spans y 0 to 1.8 above the player's origin.
            box.center = new Vector3(0f, 0.9f, 0f);
            box.size = new Vector3(0.6f, 1.8f, 0.6f);
            var playerAudio = player.AddComponent<AudioSource>();
            Transform Child(string name, Transform parent, Vector3 position)
            {
                var t = new GameObject(name).transform;
                t.SetParent(parent, false);
                t.localPosition = position;
                return t;
            }
            // 10 cm above the feet.
            Transform groundCheck = Child("GroundCheck", player.transform, new Vector3(0f, 0.1f, 0f));
            Transform hoseAttach = Child("HoseAttach", player.transform, new Vector3(0f, 1f, 0f));

            // Eye height is 1.6 m. The MainCamera tag makes this camera Camera.main.
            Transform cameraTransform = Child("Main Camera", player.transform, new Vector3(0f, 1.6f, 0f));
            cameraTransform.gameObject.tag = "MainCamera";
            _camera = cameraTransform.gameObject.AddComponent<Camera>();
            cameraTransform.gameObject.AddComponent<AudioListener>();
            var fov = cameraTransform.gameObject.AddComponent<WaterJetCameraFov>();
            _manager.Set(("_playerCamera", _camera));

            // A child of the camera, so the jet turns with the view.
            Transform jetTransform = Child("WaterJet", cameraTransform, Vector3.zero);
            _jet = jetTransform.gameObject.AddComponent<WaterJet>();
            Transform firePoint = Child("FirePoint", jetTransform, new Vector3(0.2f, -0.2f, 0.6f));
            var stream = Child("WaterStream", firePoint, Vector3.zero).gameObject.AddComponent<ParticleSystem>();
            var splash = Child("WaterSplash", stream.transform, Vector3.zero).gameObject.AddComponent<ParticleSystem>();
            // Each stream particle that collides starts the splash system at that point.
            stream.subEmitters.AddSubEmitter(splash, ParticleSystemSubEmitterType.Collision, ParticleSystemSubEmitterProperties.InheritNothing);
            _jet.Set(("firePoint", firePoint), ("playerRigidbody", body));
            jetTransform.gameObject.AddComponent<WaterJetVisual>().Set(("_jet", _jet), ("_stream", stream), ("_splash", splash));
            fov.Set(("waterJet", _jet), ("playerRigidbody", body));

            _player = player.AddComponent<PlayerController>().Set(
                ("rb", body),
                ("cameraTransform", cameraTransform),
                ("groundCheckPoint", groundCheck),
                ("groundLayer", (LayerMask)~(1 << 2)),
                ("playerAudioSource", playerAudio));

            _input = new GameObject("InputProvider").AddComponent<InputProvider>();

            // The column stands a few metres to the right of the start, well within the hose's length.
            var column = new GameObject("WaterColumn");
            // The outlet below ends up at world position (3, 1, 1).
            column.transform.position = new Vector3(3f, 0f, 1f);
            var columnBox = column.AddComponent<BoxCollider>();
            columnBox.center = new Vector3(0f, 1f, 0f);
            columnBox.size = new Vector3(0.8f, 2f, 0.8f);
            _column = column.AddComponent<WaterColumn>();
            Transform outlet = Child("HoseOutlet", column.transform, new Vector3(0f, 1f, 0f));

            var hose = new GameObject("Hose");
            var spline = hose.AddComponent<SplineContainer>();
            // Eight knots evenly spaced from the outlet to the player's attach point. i / 7 runs
            // from 0 to 1, so the first and last knots land on the two ends. The positions are
            // taken in world space while the player stands at the origin.
            for (int i = 0; i < 8; i++)
                spline.Spline.Add(new BezierKnot { Position = Vector3.Lerp(outlet.position, hoseAttach.position, i / 7f) });
            _hose = hose.AddComponent<HoseController>().Set(
                ("columnTransform", outlet),
                ("endTransform", hoseAttach),
                ("playerRigidbody", body),
                ("splineContainer", spline));

            new GameObject("Bootstrap").AddComponent<Bootstrap>().Set(
                ("soundManager", soundManager),
                ("player", _player),
                ("inputProvider", _input),
                ("waterJet", _jet),
                ("hoseController", _hose),
                ("waterColumn", _column));

            Material sky = Art.Material("Skybox");
            // _Rotation is the skybox shader's angle in degrees. It starts at 0 whatever value the
            // material held.
            sky.SetFloat("_Rotation", 0f);
            RenderSettings.skybox = sky;
            new GameObject("SkyboxRotator").AddComponent<SkyboxRotator>();
        }
    }
}
