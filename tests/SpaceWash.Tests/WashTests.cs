// Washing dirt, serving an order, the money and reputation counters, the hard landing on a docked ship, and their rules.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SpaceWash.Dirt;
using SpaceWash.Example;
using SpaceWash.Ships;
using SpaceWash.UI;
using UnityEngine;
using Xunit;

namespace SpaceWash.Tests
{
    /// <summary>
    /// Each test drives SampleScene with the text commands of Play.Do and checks the returned
    /// screen dump with regular expressions, or reads game components and GameManager.MANAGER
    /// directly.
    /// </summary>
    public class WashTests
    {
        /// <summary>Starts SampleScene seeded, plays day 1's tutorial and lets the first ship dock; the player stands at the start, looking level.</summary>
        internal static string StartShift()
        {
            Play.Start("SampleScene");
            // The seed is set after the scene starts, so the tutorial and the first ship follow
            // the same random picks on every run.
            UnityEngine.Random.InitState(1);
            DayTests.PlayDayOneTutorial();
            // The returned screen is the one after the wait, so callers can assert on the docked
            // ship's order card straight away.
            return Play.Do("wait 7");
        }

        /// <summary>
        /// Invariant formatting keeps a dot as the decimal point on any machine culture; the two
        /// values are turns relative to the current view, as Wash's bookkeeping shows.
        /// </summary>
        private static string Look(float x, float y) => FormattableString.Invariant($"look {x} {y}\n");

        /// <summary>Moves the mouse so that the crosshair rests on the named UI object.</summary>
        internal static string Aim(string name, int index = 0)
        {
            // The index chooses among several active objects of the same name, such as the second
            // card's SendButton; with fewer matches ElementAt throws.
            GameObject go = Engine.SceneObjects.Where(o => o.name == name && o.activeInHierarchy).ElementAt(index);
            var c = new Vector3[4];
            ((RectTransform)go.transform).GetWorldCorners(c);
            Transform cam = Camera.main.transform;
            Vector3 d = (c[0] + c[2]) / 2f - cam.position, e = cam.eulerAngles;
            // Yaw is measured from +z towards +x and pitch is the elevation above the horizontal;
            // for example d = (1, 0, 1) gives yaw 45 and pitch 0.
            float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, pitch = Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
            // The yaw difference is wrapped into [-180, 180): target 10 with e.y 350 gives (10 -
            // 350 + 540) % 360 - 180 = 20. Unity's eulerAngles.x grows when looking down, so e.x
            // 350 means 10° up, and a target pitch of 15 becomes a turn of 5.
            return Look((yaw - e.y + 540f) % 360f - 180f, pitch - (e.x > 180f ? 360f - e.x : -e.x));
        }

        /// <summary>Sweeps the jet row by row over the docked ship's front and deck, then looks level again and lands.</summary>
        internal static string Wash()
        {
            // The left button stays held through all three rows and is released only once, after
            // the last step.
            var s = new StringBuilder("press mouse-left\n");
            // These hold the view's total offset from where the sweep began, so each Look sends
            // only the change since the previous step.
            float yaw = 0f, pitch = 0f;
            // Each row fixes a pitch and runs the yaw from a to b; the rows alternate direction,
            // so the jet snakes down without a jump back between rows.
            foreach ((float p, float a, float b) in new[] { (-1.5f, -12f, 10f), (-5.4f, 10f, -12f), (-8f, -12f, 10f) })
                for (int i = 0; i <= 44; i++)
                {
                    // With 44 intervals, step 22 of the first row gives -12 + 22 × 22 / 44 = -1.
                    float y = a + (b - a) * i / 44f;
                    s.Append(Look(y - yaw, p - pitch)).Append("wait 0.03\n");
                    (yaw, pitch) = (y, p);
                }
            // Turning by minus the totals brings the view back to where it started, which is level
            // after StartShift.
            return s.Append("release mouse-left\n").Append(Look(-yaw, -pitch)).Append("wait 1").ToString();
        }

        /// <summary>
        /// The card index picks which SendButton is aimed at. The returned screen is taken 0.1 s
        /// after the click.
        /// </summary>
        internal static string Send(int card = 0) => Play.Do(Aim("SendButton", card) + "tap mouse-left\nwait 0.1");

        private static GameManager Game => GameManager.MANAGER;

        /// <summary>
        /// The pattern is a regex, so callers escape their own brackets. If it is not on screen,
        /// the empty group makes float.Parse throw and the test fails.
        /// </summary>
        private static float Number(string screen, string pattern) =>
            float.Parse(Regex.Match(screen, pattern + @" ([-\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);

        /// <summary>
        /// The pattern consumes the position's first component and its comma, so the number parsed
        /// is the second one, the height.
        /// </summary>
        private static float Height(string screen) => Number(screen, @"camera: position \([-\d.]+,");

        /// <summary>
        /// Yields each order card's RGB text in screen order, compared as exact strings.
        /// </summary>
        private static string[] Cards(string screen) =>
            Regex.Matches(screen, @"image OrderCard\(Clone\): color \(([\d.]+, [\d.]+, [\d.]+)").Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void SprayingTheDockedShipCleansItsDirtAndRaisesTheCardsCleanliness()
        {
            // The card starts at 0.0% cleanliness before any spraying.
            Assert.Contains("text CleanLevelText: Чистота: 0.0%", StartShift());
            var film = Play.Find<DirtCleaner>();
            // The mask texture is taken before the wash, and its pixels are read again afterwards.
            var mask = (Texture2D)film.GetComponent<Renderer>().material.GetTexture("_CleaningMask");
            Assert.InRange(Number(Play.Do(Wash()), "CleanLevelText: Чистота:"), 60f, 100f);
            // GetComponentsInChildren with true includes inactive objects; it is needed because
            // the washed stain is switched off.
            Assert.False(Play.Find<ShipController>().GetComponentsInChildren<IdleDirt>(true).First(d => d.name == "MudStain").gameObject.activeSelf);
            Assert.InRange(film.washDone, 0.3f, 1f);
            // Counting pixels with a full red channel and dividing by 65536 treats the mask as 256
            // by 256 pixels; washDone must equal that fraction to four places.
            Assert.Equal(film.washDone, mask.GetPixels32().Count(p => p.r == 255) / 65536f, 4);
            // The hull cleaner ends only slightly washed, between 1% and 20%.
            Assert.InRange(Play.Find<HullDirtCleaner>().washDone, 0.01f, 0.2f);
        }

        [Fact]
        public void ASentWashedShipPaysAndLeavesAndTheNextUnwashedOneFails()
        {
            string screen = StartShift();
            // The customer's name from the card's order text must also appear in the Name text.
            Assert.Contains("text Name: " + Regex.Match(screen, @"Заказчик: (\S+)").Groups[1].Value, screen);
            Assert.Contains("sound MessageAudio: NeutralSpeech", screen);
            Assert.Contains("Транспорт: Шаттл «Комета»", screen);
            Assert.Contains("Осталось времени: ", screen);
            Play.Do(Wash());
            // The Send label is a raycast target, as a text is in Unity by default: the click passes on to the button.
            Play.Find<SpaceShipOrderPlacer>().GetComponentsInChildren<TMPro.TextMeshProUGUI>().First(t => t.name == "SendButtonText").raycastTarget = true;
            // The ship was washed above the minimum, so it should be accepted.
            screen = Send();
            Assert.Contains("image DirectionArrow", screen);
            Assert.Matches("text Text: (Спасибо|Сойдёт|Блестит|Вот это)", screen);
            Assert.True(Game.Money >= 100);
            // Right after sending there is one card, shown green, and it is gone within the next
            // 2.5 s.
            Assert.Equal(new[] { "0.00, 1.00, 0.00" }, Cards(screen));
            Assert.Empty(Cards(Play.Do("wait 2.5")));
            Play.Do("wait 6.5");
            // After another 6.5 s the served ship no longer exists.
            Assert.Null(Play.Find<ShipController>());
            Assert.Contains("TimeLeftText: Прибытие клиента", Play.Do("wait 3"));
            // Seven more seconds let the next ship dock; it is sent unwashed, so its card turns
            // red.
            Play.Do("wait 7");
            float reputation = Game.Reputation;
            screen = Send();
            Assert.Equal(new[] { "1.00, 0.00, 0.00" }, Cards(screen));
            Assert.Matches("text Text: (Это, по-вашему|Я потерял)", screen);
            // Failing costs exactly 5 reputation, and the notice shows the same -5.
            Assert.Equal(reputation - 5f, Game.Reputation);
            Assert.Contains("ReputationNotice(Clone): -5", screen);
        }

        [Fact]
        public void ACardGivenAShipWhoseOrderIsNotAssignedYetStaysIdle()
        {
            Play.Start("SampleScene");
            // Console.Error is redirected so that any exception text written during the half
            // second can be searched afterwards.
            var errors = new System.IO.StringWriter();
            System.IO.TextWriter stderr = Console.Error;
            Console.SetError(errors);
            try
            {
                // The ship has no order assigned, so the card must cope without one.
                new GameObject("Card").AddComponent<SpaceShipOrderPlacer>().Initialize(new GameObject("Ship").AddComponent<ShipController>());
                Play.Do("wait 0.5");
            }
            finally { Console.SetError(stderr); }
            Assert.DoesNotContain("NullReferenceException", errors.ToString());
        }

        [Fact]
        public void APaymentShowsItsPopupThenTheCounterRollsToTheNewValue()
        {
            StartShift();
            Play.Do(Wash());
            string screen = Send();
            // The popups show the full new totals at once, while the counter text still reads 0.
            Assert.Contains($"MoneyNotice(Clone): +{Game.Money}", screen);
            Assert.Contains($"ReputationNotice(Clone): +{Game.Reputation}", screen);
            Assert.Contains("text MoneyText: 0", screen);
            // 120 samples 0.02 s apart cover 2.4 s of the counter.
            float[] shown = Enumerable.Range(0, 120).Select(_ => Number(Play.Do("wait 0.02"), "MoneyText:")).ToArray();
            // At least one sample lies strictly between 0 and the final amount, so the counter
            // rolls through values rather than jumping.
            Assert.Contains(shown, v => v > 0f && v < Game.Money);
            Assert.Equal(Game.Money, shown[^1]);
            // By the end of the sampling the money popup has left the screen.
            Assert.DoesNotContain("MoneyNotice", Play.Screen());
        }

        [Fact]
        public void FallingHardOntoTheDockedShipPlaysTheLandingSoundAndAJumpOnItDoesNot()
        {
            StartShift();
            // Walks forward, looks 80° down, holds the spray for 5 s, then walks forward again.
            // The landing sound is then expected within the next ten 0.1 s frames.
            Play.Do("press w\nwait 1.2\nrelease w\nlook 0 -80\npress mouse-left\nwait 5\nrelease mouse-left\npress w\nwait 0.3\nrelease w");
            string[] fall = Enumerable.Range(0, 10).Select(_ => Play.Do("wait 0.1")).ToArray();
            Assert.Contains(fall, screen => screen.Contains("sound Player: Landing"));
            // The camera must come to rest between heights 2.05 and 2.2.
            Assert.InRange(Height(fall[^1]), 2.05f, 2.2f);
            // Prepend puts the screen from the tap first, followed by fifteen 0.1 s frames.
            string[] jump = Enumerable.Range(0, 15).Select(_ => Play.Do("wait 0.1")).Prepend(Play.Do("tap space")).ToArray();
            Assert.Contains(jump, screen => Height(screen) > 3f);
            // The jump rises above height 3 and comes back to the same resting height, with no
            // landing sound in any of its frames.
            Assert.DoesNotContain(jump, screen => screen.Contains("Landing"));
            Assert.InRange(Height(jump[^1]), 2.05f, 2.2f);
        }

        [Fact]
        public void AboveItsReputationTheExtraDockOpensAndEachCardSendsItsOwnShip()
        {
            StartShift();
            // At the start of the shift exactly one ship exists.
            Assert.Single(UnityEngine.Object.FindObjectsByType<ShipController>(FindObjectsSortMode.None));
            // Reputation 20 opens the extra dock, and a second ship docks there after seven
            // seconds.
            Game.Reputation = 20f;
            Play.Do("wait 7");
            Assert.Contains(UnityEngine.Object.FindObjectsByType<ShipController>(FindObjectsSortMode.None), s => s.transform.position == new Vector3(6f, 0.2f, 9f));
            // Sending from the second card turns only that card red. The first keeps its colour
            // until it is sent too, on the next line.
            Assert.Equal(new[] { "0.15, 0.20, 0.28", "1.00, 0.00, 0.00" }, Cards(Send(1)));
            Assert.Equal(new[] { "1.00, 0.00, 0.00", "1.00, 0.00, 0.00" }, Cards(Send(0)));
        }

        /// <summary>
        /// The object is created inactive so that the fields given by name through Set are in place
        /// before the component's Awake and OnEnable run on activation. A null parent leaves it at
        /// the scene root.
        /// </summary>
        private static T Add<T>(string name, Transform parent = null, params (string, object)[] fields) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            T component = go.AddComponent<T>().Set(fields);
            go.SetActive(true);
            return component;
        }

        [Fact]
        public void EachDirtKindCountsItsProgressAndTheCollectorAveragesThemAll()
        {
            Play.Start("SampleScene");
            var collector = Add<WashProgressCollector>("Dirt");
            collector.UpdateProgress();
            // A collector with no dirt children reports 0.
            Assert.Equal(0f, collector.TotalWashProgress);
            var idle = Add<IdleDirt>("Idle", collector.transform);
            idle.Wash(100f);
            // A total of 100 still leaves the spot active; one more unit switches it off.
            Assert.True(idle.gameObject.activeSelf);
            idle.Wash(1f);
            Assert.False(idle.gameObject.activeSelf);
            Transform blob = new GameObject("Blob").transform;
            Add<ScalbleDirt>("Grime", collector.transform, ("_scallableObject", blob)).Wash(50f);
            // Washing 50 halves the grime's target scale.
            Assert.Equal(0.5f, blob.localScale.x, 4);
            collector.UpdateProgress();
            // The collector reports 75 from its two children, so the spot that was switched off
            // still counts.
            Assert.Equal(75f, collector.TotalWashProgress);

            var film = Add<DirtCleaner>("Film", null, ("_targetRenderer", new GameObject("R").AddComponent<MeshRenderer>()));
            // One frame lets the film set up its mask before painting.
            Play.Do("wait 0.02");
            film.Paint(new Vector2(0.5f, 0.5f), 0.05f);
            float once = film.washDone;
            film.Paint(new Vector2(0.5f, 0.5f), 0.05f);
            // One dab marks between 0.5% and 1% of the mask. This is consistent with a circle of
            // radius 0.05 in UV space, with area π × 0.05² ≈ 0.0079. Painting the same spot again
            // adds nothing.
            Assert.InRange(once, 0.005f, 0.01f);
            Assert.Equal(once, film.washDone);

            // An all-red 4×4 mask counts as fully dirty. The quad below faces -z, and its UVs span
            // the whole texture.
            var mask = new Texture2D(4, 4);
            mask.SetPixels32(Enumerable.Repeat(new Color32(255, 0, 0, 255), 16).ToArray());
            var hull = new GameObject("Hull");
            hull.SetActive(false);
            hull.AddComponent<MeshFilter>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) },
                normals = Enumerable.Repeat(Vector3.back, 4).ToArray(),
                uv = new[] { Vector2.zero, Vector2.right, Vector2.one, Vector2.up },
                triangles = new[] { 0, 2, 1, 0, 3, 2 }
            };
            // The mask and resolution are set while the object is inactive, before the cleaner
            // starts.
            var cleaner = hull.AddComponent<HullDirtCleaner>().Set(("initialDirtMask", mask), ("resolution", 128));
            hull.SetActive(true);
            // A spray along +z leaves washDone at 0. Along -z, strength 0.9 brings it to 0.9, and
            // a further 0.06 brings it to exactly 1.
            cleaner.PaintSurface(Vector3.zero, Vector3.forward * 5f, 2f, 1f);
            Assert.Equal(0f, cleaner.washDone);
            cleaner.PaintSurface(Vector3.zero, Vector3.back * 5f, 2f, 0.9f);
            Assert.Equal(0.9f, cleaner.washDone, 3);
            cleaner.PaintSurface(Vector3.zero, Vector3.back * 5f, 2f, 0.06f);
            Assert.Equal(1f, cleaner.washDone);
        }

        /// <summary>A started order on a ship with two dirt spots, the first `washed` of them clean; money 0, reputation 50.</summary>
        private static ShipOrder Order(int washed, float minimum, int tip, float lifetime, Action<bool> finished = null)
        {
            Play.Start("SampleScene");
            Game.Reputation = 50f;
            var order = Add<ShipOrder>("Ship");
            var collector = Add<WashProgressCollector>("Dirt", order.transform);
            // The first `washed` spots get 100 and the rest get 0, so washed 1 makes the ship 50%
            // clean and washed 2 makes it 100%.
            for (int i = 0; i < 2; i++) Add<IdleDirt>("Spot", collector.transform).Wash(i < washed ? 100f : 0f);
            var data = ScriptableObject.CreateInstance<OrderData>();
            (data.MinimumCleanliness, data.TipReward, data.TipCleanliness, data.MaximumRewardTime, data.MaximumLifetime) = (minimum, tip, 90f, 0.5f, lifetime);
            order.Begin(data, finished ?? (_ => { }));
            return order;
        }

        [Theory]
        [InlineData(1, 50f, 50, 0f, OrderOutcome.Success, 100, 2)]
        [InlineData(1, 50.5f, 50, 0f, OrderOutcome.Failed, 0, -5)]
        [InlineData(2, 50f, 50, 0f, OrderOutcome.Perfect, 150, 7)]
        [InlineData(2, 50f, 50, 1f, OrderOutcome.Success, 100, 5)]
        [InlineData(2, 50f, 0, 0f, OrderOutcome.Success, 100, 7)]
        public void SendingJudgesCleanlinessAgainstTheMinimumAndTipsOnlyFastCleanAndPositive(int washed, float minimum, int tip, float wait,
            OrderOutcome outcome, int money, int reputation)
        {
            // Traced rows: 50% against a minimum of 50 succeeds with 100 money and +2. Against
            // 50.5 it fails with 0 and -5. At 100% sent at once it is Perfect, paying 100 plus the
            // 50 tip with +7. Waiting 1 s drops the tip and gives +5. A 0 tip keeps Success and
            // +7.
            ShipOrder order = Order(washed, minimum, tip, 10f);
            Play.Do(FormattableString.Invariant($"wait {wait}"));
            order.CheckOrder();
            Assert.Equal((outcome, money, 50f + reputation), (order.Outcome, Game.Money, Game.Reputation));
        }

        [Fact]
        public void AnOrderFinishesOnceAndFailsByItselfAtItsLifetime()
        {
            var results = new List<bool>();
            ShipOrder order = Order(2, 50f, 50, 0.5f, results.Add);
            // The second check must not pay again: the totals stay at 150 and 57 after the
            // lifetime passes.
            order.CheckOrder();
            order.CheckOrder();
            Play.Do("wait 1");
            Assert.Equal((150, 57f), (Game.Money, Game.Reputation));
            // Order restarts the scene. The results list survives, so the first entry is still the
            // true from the first order.
            Order(2, 50f, 50, 0.5f, results.Add);
            Play.Do("wait 0.4");
            // At 0.4 s the new order has not ended, so only the first result is there.
            Assert.Single(results);
            Play.Do("wait 0.2");
            // Past the 0.5 s lifetime the order fails by itself, reporting false and leaving
            // reputation at 50 - 5 = 45.
            Assert.Equal(new[] { true, false }, results);
            Assert.Equal(45f, Game.Reputation);
        }

        private static TransportData Transport(bool complete)
        {
            GameObject prefab = Engine.CreatePrefab("Ship");
            // Without ShipMovement the prefab counts as incomplete; ShipOrder and ShipController
            // are always added.
            if (complete) prefab.AddComponent<ShipMovement>();
            prefab.AddComponent<ShipOrder>().gameObject.AddComponent<ShipController>();
            var transport = ScriptableObject.CreateInstance<TransportData>();
            transport.Prefab = prefab;
            return transport;
        }

        [Fact]
        public void TheDayPicksByRelativeWeightAmongUsableEntriesAndNeverAPresentUniqueOrder()
        {
            Play.Start("SampleScene");
            TransportData a = Transport(true), b = Transport(true);
            var day = new DayDefinition
            {
                AvailableShips = new[] { new AvailableShip { Transport = Transport(false) }, new AvailableShip { Transport = a, SpawnPercentage = 75f },
                    new AvailableShip { Transport = Transport(true), SpawnPercentage = 0f }, new AvailableShip(), null,
                    new AvailableShip { Transport = Transport(true), SpawnPercentage = 150f }, new AvailableShip { Transport = b, SpawnPercentage = 25f } }
            };
            // Only a (75) and b (25) are picked. The incomplete, zero, empty, null and 150%
            // entries are skipped, so the cut falls at 0.75: 0.74 picks a and 0.76 picks b.
            Assert.Equal(new[] { a, a, b, b }, new[] { 0f, 0.74f, 0.76f, 1f }.Select(day.PickTransport));
            // With no quests set yet, the day is not valid; adding them below makes it valid.
            Assert.False(day.IsValid);

            OrderData unique = ScriptableObject.CreateInstance<OrderData>(), plain = ScriptableObject.CreateInstance<OrderData>();
            unique.IsUnique = true;
            day.AvailableQuests = new[] { new AvailableQuest { Order = unique, SpawnPercentage = 40f }, new AvailableQuest { Order = plain, SpawnPercentage = 101f },
                new AvailableQuest { Order = plain, SpawnPercentage = 60f }, new AvailableQuest() };
            Assert.True(day.IsValid);
            // As with ships, 101% is skipped, leaving weights 40 and 60 and a cut at 0.4.
            Assert.Equal(new[] { unique, plain }, new[] { 0.39f, 0.41f }.Select(v => day.PickOrder(v, ShipController.IsOrderAvailable)));

            var ship = Add<ShipMovement>("Ship").gameObject.AddComponent<ShipController>();
            Transform far = new GameObject("Far").transform;
            far.position = Vector3.forward * 100f;
            // While a ship carries the unique order, a roll of 0 that would pick it yields the
            // plain order instead.
            ship.Initialize(null, unique, "Тест", far, far, null);
            Assert.Equal(plain, day.PickOrder(0f, ShipController.IsOrderAvailable));
            UnityEngine.Object.Destroy(ship.gameObject);
            // Destroy takes effect at the end of the frame, so a frame is waited before the unique
            // order can be picked again.
            Play.Do("wait 0.02");
            Assert.Equal(unique, day.PickOrder(0f, ShipController.IsOrderAvailable));
        }

        [Fact]
        public void PhrasesAndAvatarsArePickedAmongTheNonBlankOnly()
        {
            Play.Start("SampleScene");
            var order = ScriptableObject.CreateInstance<OrderData>();
            // Thirty picks from a list with blank, whitespace and null entries return only "а" and
            // "б", and both appear.
            string[] picks = Enumerable.Range(0, 30).Select(_ => order.PickPhrase(new[] { "", "а", " ", null, "б" })).ToArray();
            Assert.Equal(new[] { "а", "б" }, picks.Distinct().OrderBy(p => p));
            // With no usable phrase the pick is null.
            Assert.Null(order.PickPhrase(new[] { "", " ", null }));
            Sprite avatar = Art.Sprite("Avatar");
            // Spawning on start is turned off, so the spawner only serves avatar picks here. Null
            // avatars are skipped, and a list of only nulls gives null.
            var spawner = Add<ShipSpawner>("Spawner", null, ("_customerAvatars", new[] { null, avatar, null }), ("_spawnOnStart", false));
            Assert.All(Enumerable.Range(0, 10), _ => Assert.Same(avatar, spawner.PickCustomerAvatar()));
            Assert.Null(spawner.Set(("_customerAvatars", new Sprite[] { null })).PickCustomerAvatar());
        }
    }
}
