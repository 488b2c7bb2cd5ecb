// The host's part: SampleScene's shifts and ships: the day manager, the spawner with its points, orders and transports, the ship prefab with every kind of dirt, the customer's speech bubble.
using System.Collections.Generic;
using SpaceWash.Dirt;
using SpaceWash.Messages;
using SpaceWash.Ships;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceWash.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// This must run before BuildSampleTerminal and BuildSampleTutorial, because both read
        /// _days and the ShipSpawner placed on the same object here. It also reads _hud,
        /// _newDayPanel and _reportPanel at its end.
        /// </summary>
        private static void BuildSampleShips()
        {
            var managerObject = new GameObject("DayManager");
            // ShipSpawner and DayManager share one GameObject, and BuildSampleTerminal finds the
            // spawner through _days.GetComponent<ShipSpawner>(). Moving either component to
            // another object breaks that lookup.
            var spawner = managerObject.AddComponent<ShipSpawner>();
            _days = managerObject.AddComponent<DayManager>();
            // The result of Set is stored as the ShiftStatistics itself, so the statistics are
            // created and linked to the day manager in one expression.
            _statistics = managerObject.AddComponent<ShiftStatistics>().Set(("_days", _days));

            // The dock is 9 m ahead of the player's start; a second dock opens with reputation.
            Transform Point(string name, Vector3 position)
            {
                var t = new GameObject(name).transform;
                t.position = position;
                return t;
            }
            // The spawn point is 6 m up and 31 m beyond the dock. The exit point is 40 m to the
            // side at the dock's depth, also 6 m up.
            Transform spawnPoint = Point("ShipSpawnPoint", new Vector3(0f, 6f, 40f));
            Transform dockPoint = Point("DockPoint", new Vector3(0f, 0.2f, 9f));
            // The extra dock sits 6 m to the right of the first at the same height and depth. It
            // is reached only through the reputation group set on the spawner below.
            Transform extraDock = Point("ExtraDockPoint", new Vector3(6f, 0.2f, 9f));
            Transform exitPoint = Point("ShipExitPoint", new Vector3(40f, 6f, 9f));

            // One prefab is built and shared by every transport, so the shuttle and the freighter
            // differ only in name and icon.
            GameObject ship = BuildShipPrefab();
            TransportData Transport(string name)
            {
                var transport = ScriptableObject.CreateInstance<TransportData>();
                // The asset name and the shown TransportName are the same string, and the icon is
                // looked up by that string with "Icon" appended.
                transport.name = transport.TransportName = name;
                transport.Icon = Art.Sprite(name + "Icon");
                transport.Prefab = ship;
                return transport;
            }
            TransportData shuttle = Transport("Шаттл «Комета»"), freighter = Transport("Грузовик «Орион»");

            // The arguments follow ShipOrderAsset's order. For the express wash that is minimum
            // cleanliness 50, tip cleanliness 80, base reward 100, tip 50, lifetime 45 s and
            // reward time 25 s, then the arrival tone and the arrival, failure, success and
            // perfect phrases.
            OrderData express = ShipOrderAsset("Экспресс-мойка", false, 50f, 80f, 100, 50, 45f, 25f, SpeechTone.Neutral,
                new[] { "Нужна быстрая мойка, я спешу.", "Сполосните корабль, пожалуйста, и я полетел." },
                new[] { "Это, по-вашему, чисто? Больше не прилечу!", "Я потерял время зря." },
                new[] { "Спасибо, теперь можно лететь.", "Сойдёт, благодарю." },
                new[] { "Блестит как новый! Держите на чай.", "Вот это скорость! Чаевые ваши." });
            OrderData full = ShipOrderAsset("Полная мойка", false, 70f, 90f, 160, 80, 55f, 35f, SpeechTone.Kind,
                new[] { "Добрый день! Мне бы полную мойку, не торопитесь.", "Здравствуйте! Отмойте всё как следует." },
                new[] { "Я просил полную мойку, а не это.", "Грязь осталась повсюду. Разочарован." },
                new[] { "Хорошая работа, спасибо!", "Чисто и аккуратно, благодарю." },
                new[] { "Идеально! Вы лучшие на всей станции.", "Ни пятнышка! Примите благодарность." });
            OrderData urgent = ShipOrderAsset("Срочный заказ", false, 50f, 85f, 130, 70, 35f, 20f, SpeechTone.Angry,
                new[] { "Опять пыль с пояса астероидов! Отмойте, и побыстрее!", "У меня нет времени, мойте живее!" },
                new[] { "Так я и знал. Бездельники!", "Время вышло, а корабль грязный!" },
                new[] { "Ладно, уложились.", "Хм, неплохо." },
                new[] { "Ого, и быстро, и чисто. Держите.", "Признаю, вы мастера." });
            // The admiral's order is the only one marked unique and has the highest rewards, 250
            // base and 120 tip. It appears only in the fourth day's list.
            OrderData admiral = ShipOrderAsset("Заказ адмирала", true, 60f, 85f, 250, 120, 50f, 30f, SpeechTone.Neutral,
                new[] { "Адмиральский флагман. Надеюсь, вы знаете своё дело." },
                new[] { "Флот этого не забудет." },
                new[] { "Приемлемо. Флот доволен." },
                new[] { "Безупречно. Я расскажу о вас всему флоту." });

            // Turns the (asset, chance) tuples into the day's AvailableShip and AvailableQuest
            // arrays, with one entry per tuple in the given order.
            DayDefinition Day(float seconds, (TransportData transport, float chance)[] ships, (OrderData order, float chance)[] orders)
            {
                var day = new DayDefinition { DayLengthSeconds = seconds };
                day.AvailableShips = System.Array.ConvertAll(ships, s => new AvailableShip { Transport = s.transport, SpawnPercentage = s.chance });
                day.AvailableQuests = System.Array.ConvertAll(orders, o => new AvailableQuest { Order = o.order, SpawnPercentage = o.chance });
                return day;
            }
            // Four days run from 45 s to 60 s in 5 s steps. On each day the ship chances sum to
            // 100 and so do the order chances; day 4, for example, gives 30, 30, 20 and 20 across
            // its four orders.
            _days.Set(
                ("_spawner", spawner),
                ("_waitForReportConfirmation", true),
                ("_days", new[]
                {
                    Day(45f, new[] { (shuttle, 100f) }, new[] { (express, 100f) }),
                    Day(50f, new[] { (shuttle, 70f), (freighter, 30f) }, new[] { (express, 60f), (full, 40f) }),
                    Day(55f, new[] { (shuttle, 50f), (freighter, 50f) }, new[] { (express, 40f), (full, 30f), (urgent, 30f) }),
                    Day(60f, new[] { (shuttle, 40f), (freighter, 60f) }, new[] { (express, 30f), (full, 30f), (urgent, 20f), (admiral, 20f) }),
                }));
            // _clientsPlaceHolder and _order (the terminal's card place and card prefab): set in BuildSampleTerminal.
            spawner.Set(
                ("_customerAvatars", new[] { Art.Sprite("CustomerAvatar1"), Art.Sprite("CustomerAvatar2"), Art.Sprite("CustomerAvatar3") }),
                ("_customerMessagePrefab", BuildMessagePrefab<IdleMessage>("CustomerMessage", false)),
                ("_spawnPoint", spawnPoint),
                ("_dockPoint", dockPoint),
                ("_exitPoint", exitPoint),
                ("_reputationSpawnGroups", new[] { new ReputationSpawnGroup { RewardPointsNeeded = 10f, AdditionalPoints = new[] { extraDock } } }));

            // _hud, _newDayPanel and _reportPanel are not assigned in this builder, so an earlier
            // step in BuildSampleScene must already have set them. The report panel gets both the
            // days and the statistics made above.
            _hud.Set(("_days", _days));
            _newDayPanel.Set(("_days", _days));
            _reportPanel.Set(("_days", _days), ("_statistics", _statistics));
        }

        /// <summary>
        /// Each parameter is stored under its field name. minimum becomes MinimumCleanliness,
        /// reward becomes BaseReward, tip becomes TipReward, lifetime becomes MaximumLifetime and
        /// rewardTime becomes MaximumRewardTime. The icon is the sprite named after the order with
        /// "Icon" appended.
        /// </summary>
        private static OrderData ShipOrderAsset(string name, bool unique, float minimum, float tipCleanliness, int reward, int tip,
            float lifetime, float rewardTime, SpeechTone arrivalTone, string[] arrival, string[] failure, string[] success, string[] perfect)
        {
            var order = ScriptableObject.CreateInstance<OrderData>();
            order.name = name;
            return order.Set(
                ("Icon", Art.Sprite(name + "Icon")), ("IsUnique", unique),
                ("MaximumLifetime", lifetime), ("MaximumRewardTime", rewardTime),
                ("MinimumCleanliness", minimum), ("TipCleanliness", tipCleanliness), ("BaseReward", reward), ("TipReward", tip),
                ("arrivalPhrases", arrival), ("arrivalTone", arrivalTone),
                ("failurePhrases", failure), ("successPhrases", success), ("perfectPhrases", perfect));
        }

        /// <summary>A customer ship: a hull washed texel by texel, a low deck with scattered dirt, and stains on the hull's front (-z, toward the player).</summary>
        private static GameObject BuildShipPrefab()
        {
            GameObject ship = Engine.CreatePrefab("Ship");
            // The root, the hull and the deck carry the "Ship" tag; the stains, film, spots and
            // puddles do not.
            ship.tag = "Ship";
            GameObject Part(string name, Transform parent, Vector3 position)
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                go.transform.localPosition = position;
                return go;
            }
            // One flat 1 x 1 quad facing -z is shared by every stain visual, the oil film and the
            // puddle visual. Each one scales its own transform instead of getting a mesh of its
            // own size.
            Mesh quad = ShipMesh(new Vector3(1f, 1f, 0f), true);
            Material dirtMaterial = Art.Material("Dirt");
            // A stain: a collider the jet hits, a flat visual facing -z, and a small amount of dirt.
            MeshRenderer Visual(GameObject go)
            {
                go.AddComponent<MeshFilter>().sharedMesh = quad;
                var renderer = go.AddComponent<MeshRenderer>();
                renderer.material = dirtMaterial;
                return renderer;
            }
            void Stain(GameObject go, Vector3 size, Vector3 scale)
            {
                // The collider and the visual share this GameObject, so the scale set next scales
                // the collider too. For the mud stain, size 1 x 1 x 0.1 under scale 0.4 x 0.4 x 1
                // gives a 0.4 x 0.4 x 0.1 m box.
                go.AddComponent<BoxCollider>().size = size;
                Visual(go).transform.localScale = scale;
                go.AddComponent<IdleDirt>().Set(("_dirtinessMaxValue", 1f));
            }

            var audio = ship.AddComponent<AudioSource>();
            var movement = ship.AddComponent<ShipMovement>().Set(("_audioSource", audio));
            var order = ship.AddComponent<ShipOrder>();
            // ShipController receives the movement and order components of the same ship, so both
            // are added before it is configured.
            ship.AddComponent<ShipController>().Set(("_movement", movement), ("_order", order));
            // The speech bubble is anchored 3 m above the ship's origin. The line to the speaker
            // starts at the cockpit point, 1.4 m up and 0.3 m toward the front.
            ship.AddComponent<ShipCustomerMessages>().Set(
                ("_messagePoint", Part("MessagePoint", ship.transform, new Vector3(0f, 3f, 0f)).transform),
                ("_lineSource", Part("Cockpit", ship.transform, new Vector3(0f, 1.4f, -0.3f)).transform));

            // The hull, stains, oil film, dirty spots and spawned dirt all sit under Dirt, which
            // holds the WashProgressCollector handed to the order.
            GameObject dirt = Part("Dirt", ship.transform, Vector3.zero);
            var collector = dirt.AddComponent<WashProgressCollector>();
            order.Set(("_progressCollector", collector));

            // The hull: a 3 x 1.2 x 2 m box whose surface starts dirty but for its underside (-y, UV cell 1,1:
            // texels 21-42 of rows 32-63), which sits just above the ground where no jet can face it.
            GameObject hull = Part("Hull", dirt.transform, new Vector3(0f, 0.8f, 0.5f));
            // The hull is at 0.8 m up and 0.5 m back, so its 1.2 x 2 m box spans 0.2 to 1.4 m in
            // height and -0.5 to 1.5 m in depth. Its front face is at z = -0.5.
            hull.tag = "Ship";
            Mesh hullMesh = ShipMesh(new Vector3(3f, 1.2f, 2f), false);
            // The mask's 64 x 64 texels cover ShipMesh's whole UV atlas, three cells across and
            // two up.
            var mask = new Texture2D(64, 64) { name = "HullDirtMask" };
            var red = new Color32[64 * 64];
            System.Array.Fill(red, new Color32(255, 0, 0, 255));
            // The underside is face 4, whose cell spans u 1/3 to 2/3 and v 0.5 to 1. With the 0.05
            // margin its island runs u 0.35 to 0.65, which is texels 22.4 to 41.6, so columns 21
            // to 42 (start 21, count 22) in rows 32 to 63 cover it.
            for (int row = 32; row < 64; row++) System.Array.Fill(red, new Color32(0, 0, 0, 255), row * 64 + 21, 22);
            mask.SetPixels32(red);
            // Apply uploads the filled pixels to the GPU. Without it the texture keeps its initial
            // contents when it is rendered.
            mask.Apply();
            var hullCleaner = hull.AddComponent<HullDirtCleaner>();
            // No MeshFilter, MeshRenderer or MeshCollider is added to the hull here. These lookups
            // rely on the components being present once HullDirtCleaner is added, so the cleaner
            // must be added first.
            hull.GetComponent<MeshFilter>().sharedMesh = hullMesh;
            hull.GetComponent<MeshRenderer>().material = Art.Material("ShipHull");
            hull.GetComponent<MeshCollider>().sharedMesh = hullMesh;
            // The filter, the collider and the cleaner all get the same hull mesh. The cleaner's
            // resolution is 128, while the initial mask is 64 texels wide.
            hullCleaner.Set(("resolution", 128), ("initialDirtMask", mask), ("sourceMesh", hullMesh));

            // The low deck before the hull, where the spawner scatters dirt within the player's view.
            GameObject deck = Part("Deck", ship.transform, new Vector3(0f, 0.15f, -1.25f));
            deck.tag = "Ship";
            var deckCollider = deck.AddComponent<BoxCollider>();
            // The deck is 3 x 0.3 x 1.5 m, placed 0.15 m up and 1.25 m forward, so it spans 0 to
            // 0.3 m high and -2 to -0.5 m deep, ending at the hull's front face. Its mesh is built
            // from the collider's size, so the two match.
            deckCollider.size = new Vector3(3f, 0.3f, 1.5f);
            deck.AddComponent<MeshFilter>().sharedMesh = ShipMesh(deckCollider.size, false);
            deck.AddComponent<MeshRenderer>().material = Art.Material("ShipDeck");

            // The stains sit 3 cm in front of the hull's front face at z = -0.5, so they are not
            // in the same plane as it.
            const float front = -0.53f;
            Stain(Part("MudStain", dirt.transform, new Vector3(-1f, 1f, front)), new Vector3(1f, 1f, 0.1f), new Vector3(0.4f, 0.4f, 1f));
            GameObject grime = Part("GrimeBlob", dirt.transform, new Vector3(1f, 1f, front));
            // The collider stays on GrimeBlob while the visual is on its child Blob. Scaling the
            // Blob transform handed to ScalbleDirt therefore leaves the 0.5 x 0.5 x 0.1 m collider
            // unchanged.
            grime.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);
            GameObject blob = Part("Blob", grime.transform, Vector3.zero);
            blob.transform.localScale = new Vector3(0.5f, 0.5f, 0.1f);
            Visual(blob);
            grime.AddComponent<ScalbleDirt>().Set(("_dirtinessMaxValue", 1f), ("_scallableObject", blob.transform));

            // An oil film painted clean through its mask, across the hull's front.
            GameObject film = Part("OilFilm", dirt.transform, new Vector3(0f, 0.8f, front));
            // The film is 1.2 x 0.6 m and centred at the hull's mid-height of 0.8 m. Unlike the
            // stains, its collider is a MeshCollider built on the same quad.
            film.transform.localScale = new Vector3(1.2f, 0.6f, 1f);
            film.AddComponent<MeshFilter>().sharedMesh = quad;
            var filmRenderer = film.AddComponent<MeshRenderer>();
            filmRenderer.material = Art.Material("OilFilm");
            film.AddComponent<MeshCollider>().sharedMesh = quad;
            film.AddComponent<DirtCleaner>().Set(("_targetRenderer", filmRenderer));

            // Spots that may or may not show: shown ones stay under the collector, hidden ones go outside it.
            Transform dirtySpots = Part("DirtySpots", dirt.transform, Vector3.zero).transform;
            Transform cleanSpots = Part("CleanSpots", ship.transform, Vector3.zero).transform;
            Material[] spotMaterials = { Art.Material("DirtSpotA"), Art.Material("DirtSpotB") };
            // There are two spots, at (-0.9, 0.45) and (0.3, 1.27) on the front plane, each 0.3 x
            // 0.3 m after scaling. They share one material array and the same pair of parents.
            foreach (Vector3 at in new[] { new Vector3(-0.9f, 0.45f, front), new Vector3(0.3f, 1.27f, front) })
            {
                GameObject spot = Part("DirtSpot", dirtySpots, at);
                Stain(spot, new Vector3(1f, 1f, 0.1f), new Vector3(0.3f, 0.3f, 1f));
                // GetComponent finds the MeshRenderer that Stain has just added, so Stain must run
                // before this line.
                spot.AddComponent<DirtInitializer>().Set(
                    ("_dirtyPoint", dirtySpots), ("_cleanPoint", cleanSpots),
                    ("_targetRenderer", spot.GetComponent<MeshRenderer>()), ("_dirtMaterials", spotMaterials));
            }

            // Dirt scattered on the deck at the ship's arrival; few tries so a ship washes in seconds.
            GameObject puddle = Engine.CreatePrefab("DirtPuddle");
            // The puddle is a prefab of its own, not a child of the ship, and is referenced only
            // by the DirtSpawner below.
            puddle.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.05f, 0.4f);
            GameObject puddleVisual = Part("Visual", puddle.transform, Vector3.zero);
            // Rotating the quad 90° about x turns its -z face upward, so the puddle lies flat on
            // the deck. Its 0.4 x 0.4 m visual matches the collider's footprint, which is 5 cm
            // thick.
            puddleVisual.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            puddleVisual.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
            Visual(puddleVisual);
            puddle.AddComponent<IdleDirt>().Set(("_dirtinessMaxValue", 1f));
            // Copies are scattered over the deck's collider and parented under SpawnedDirt, which
            // sits inside Dirt and so under the collector.
            dirt.AddComponent<DirtSpawner>().Set(
                ("_spawnSurface", deckCollider),
                ("_dirtParent", Part("SpawnedDirt", dirt.transform, Vector3.zero).transform),
                ("_dirtPrefabs", new[] { puddle }),
                ("_spawnCount", 6));
            return ship;
        }

        /// <summary>A readable box mesh (or its -z face alone, as a quad), each face with its own UV island.</summary>
        private static Mesh ShipMesh(Vector3 size, bool quad)
        {
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            // With quad set, f starts at 5, so only the last face is built. Faces 0 to 2 are +x,
            // +y and +z, and faces 3 to 5 are -x, -y and -z, because axis is f % 3 and the sign
            // flips at 3.
            for (int f = quad ? 5 : 0; f < 6; f++)
            {
                int axis = f % 3;
                float sign = f < 3 ? 1f : -1f;
                Vector3 n = Vector3.zero, u = Vector3.zero, w = Vector3.zero;
                // n is the outward normal, u runs along the next axis and w along the one after
                // it, with w taking n's sign. For f = 5 this gives n = -z, u = +x and w = -y.
                n[axis] = sign;
                u[(axis + 1) % 3] = 1f;
                w[(axis + 2) % 3] = sign;
                // On a box, face f gets cell (f % 3, f / 3) of a 3 x 2 atlas, scaled by (1/3,
                // 1/2). A quad uses the whole 0 to 1 UV square with no margin.
                Vector2 cell = quad ? Vector2.zero : new Vector2(f % 3, f / 3), scale = quad ? Vector2.one : new Vector2(1f / 3f, 0.5f);
                // The 0.05 margin keeps each island 5% of a cell in from its edges, so sampling
                // one face does not reach a neighbouring island's texels.
                float margin = quad ? 0f : 0.05f;
                int first = vertices.Count;
                for (int k = 0; k < 4; k++)
                {
                    // The corners go (-1,-1), (+1,-1), (+1,+1), (-1,+1) in (u, w), in turn around
                    // the face, which the two triangles below rely on.
                    float du = k == 1 || k == 2 ? 1f : -1f, dw = k >= 2 ? 1f : -1f;
                    // Each corner is n ± u ± w scaled by half the size. For the quad, size (1, 1,
                    // 0) puts every corner at z = 0, for example corner 0 at (-0.5, 0.5, 0).
                    vertices.Add(Vector3.Scale(n + u * du + w * dw, size * 0.5f));
                    normals.Add(n);
                    // Within its cell a corner maps to margin or 1 - margin; with margin 0.05, du
                    // = -1 gives 0.05 and du = +1 gives 0.95, before the cell offset and scale
                    // apply.
                    uvs.Add((cell + new Vector2(margin + (1f - 2f * margin) * (du + 1f) * 0.5f, margin + (1f - 2f * margin) * (dw + 1f) * 0.5f)) * scale);
                }
                // Each face gets two triangles, 0-1-2 and 0-2-3, over its own four vertices. Faces
                // share no vertices, so each keeps its own normal and UVs.
                triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
            }
            return new Mesh
            {
                name = quad ? "Quad" : "Box",
                vertices = vertices.ToArray(),
                normals = normals.ToArray(),
                uv = uvs.ToArray(),
                triangles = triangles.ToArray()
            };
        }

        /// <summary>A speech bubble prefab: the world bubble (a world-space canvas), its screen-edge copy (a prefab of its own) and the line to the speaker.</summary>
        private static T BuildMessagePrefab<T>(string name, bool continueHint) where T : IdleMessage
        {
            GameObject root = Engine.CreatePrefab(name);
            GameObject world = Ui.Object("WorldView", root.transform, default, new Vector2(480f, 180f));
            world.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            // The world bubble is 480 x 180 canvas units scaled by 0.005, which is 2.4 x 0.9 m in
            // the scene.
            world.transform.localScale = Vector3.one * 0.005f;
            // The screen copy is a separate prefab, not a child of root, and is the only layout
            // built with the arrow.
            GameObject screen = Engine.CreatePrefab(name + "ScreenView");
            screen.AddComponent<RectTransform>().sizeDelta = new Vector2(480f, 180f);
            // continueHint goes to both layouts, so the world and screen bubbles either both have
            // a hint or neither does. The customer bubble passes false and the tutorial bubble
            // passes true.
            return root.AddComponent<T>().Set(
                ("_worldView", MessageLayout(world, continueHint, false)),
                ("_screenTemplate", MessageLayout(screen, continueHint, true)),
                ("_line", root.AddComponent<LineRenderer>()));
        }

        private static MessageView MessageLayout(GameObject go, bool continueHint, bool arrow)
        {
            GameObject content = Ui.Panel("Content", go.transform, false);
            // Background is the first child of Content, so everything made after it draws over it,
            // including Text, which is created inside the Set call below.
            Image background = Ui.Panel("Background", content.transform).GetComponent<Image>();
            background.sprite = Art.Sprite("MessageBackground");
            background.raycastTarget = false;
            TextMeshProUGUI speaker = Ui.Text("Name", content.transform);
            // The name stretches along the top edge. The avatar is pinned to the top-left corner,
            // centred 50 units in from both edges.
            speaker.rectTransform.anchorMin = new Vector2(0f, 1f);
            speaker.rectTransform.anchorMax = Vector2.one;
            Image avatar = Ui.Image("Avatar", content.transform, default, new Vector2(64f, 64f));
            avatar.rectTransform.anchorMin = avatar.rectTransform.anchorMax = new Vector2(0f, 1f);
            avatar.rectTransform.anchoredPosition = new Vector2(50f, -50f);
            avatar.raycastTarget = false;
            TextMeshProUGUI hint = null;
            if (continueHint)
            {
                hint = Ui.Text("ContinueHint", content.transform);
                // The hint stretches along the bottom edge, inset 18 units on each side, in the
                // band from 6 to 34 units up.
                hint.rectTransform.anchorMin = Vector2.zero;
                hint.rectTransform.anchorMax = Vector2.right;
                hint.rectTransform.offsetMin = new Vector2(18f, 6f);
                hint.rectTransform.offsetMax = new Vector2(-18f, 34f);
            }
            Image pointer = null;
            if (arrow)
            {
                pointer = Ui.Image("DirectionArrow", content.transform, default, new Vector2(40f, 20f));
                pointer.raycastTarget = false;
            }
            // _continueHint and _directionArrow are null when their option is off, so a customer's
            // world bubble has neither.
            return go.AddComponent<MessageView>().Set(
                ("_content", content),
                ("_background", background),
                ("_text", Ui.Text("Text", content.transform)),
                ("_name", speaker),
                ("_avatar", avatar),
                ("_continueHint", hint),
                ("_directionArrow", pointer != null ? pointer.rectTransform : null));
        }
    }
}
