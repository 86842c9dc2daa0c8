/*
 * Tests the game assembly's headquarters maps, medal screens, shop actions and purchase panel,
 * using its static TFE members such as player, gamePlay, NewGame and LoadGame. Each test sets that
 * shared pilot state first, then builds skeletons, labels and FSMs in code. Fields are wired while
 * the owner is inactive, so Awake and Start already see them. Spine tracks are read back by
 * number: ways play on 100 plus the mission, planets on 300 plus it, the UFO ship on 200, and
 * medal ships on the mission's own track.
 */
extern alias game;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using WelraNo.Purchasing;
using Xunit;
using static game::TFE;
using Animation = Spine.Animation;

namespace TFE.Tests
{
    // The headquarters maps and medals, the shop's prices and power-up colours, purchases and editions.
    public class HeadquartersShopTests : EngineTest
    {
        // Skeleton data holding every animation the maps and medal skeletons ask for.
        static SkeletonDataAsset Data(params string[] patterns)
        {
            // Every skeleton shares this data: one root bone, slots hull and wing in white at
            // alpha 0.5, four named skins, and the start animations every map asks for.
            var data = new SkeletonData();
            var root = new BoneData(0, "root");
            data.Bones.Add(root);
            foreach (var slot in new[] { "hull", "wing" })
                data.Slots.Add(new SlotData(data.Slots.Count, slot, root) { R = 1, G = 1, B = 1, A = 0.5f });
            foreach (var skin in new[] { "default", "gold_skin", "silver_skin", "bronze_skin" }) data.Skins.Add(new Skin(skin));
            data.DefaultSkin = data.Skins[0];
            var names = new HashSet<string> { "01_start", "02_start_loop", "gates/gate_1/active", "gates/gate_2/active", "gates/gate_3/active" };
            foreach (var pattern in patterns)
                for (int m = 0; m <= 24; m++) names.Add(string.Format(pattern, m));
            foreach (var name in names) data.Animations.Add(new Animation(name, 1f));
            var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            asset.InitializeWithData(data);
            return asset;
        }

        static T Skeleton<T>(string name, SkeletonDataAsset asset) where T : Component
        {
            var go = new GameObject(name, typeof(T));
            var c = go.GetComponent<T>();
            // Spine components get the asset and are initialised at once; any other component
            // comes back as it was added.
            if (c is SkeletonAnimation a) { a.skeletonDataAsset = asset; a.Initialize(false); }
            if (c is SkeletonGraphic g) { g.skeletonDataAsset = asset; g.Initialize(false); }
            return c;
        }

        static string Playing(IAnimationStateComponent asc, int track)
        {
            // Gives null when the track has no entry, and Spine's empty animation, named <empty>,
            // also reads as nothing playing.
            var name = asc.AnimationState.GetCurrent(track)?.Animation.Name;
            return name == "<empty>" ? null : name;
        }

        static void Pilot(int mission)
        {
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            // Setting both values to the same mission makes it both the current mission and the
            // furthest unlocked one.
            player.LastMission = mission;
            player.Mission = mission;
        }

        // Both maps as the headquarters scene holds them, built inactive so their fields are set before Awake.
        static (TFEHeadquarterDroidsMap, TFEHeadquarterUFOsMap) Maps()
        {
            // The droid map's animations carry a missions/ prefix, while the UFO map's way, ship
            // and planets animations do not.
            var asset = Data("missions/way/{0:00}/01_start", "missions/way/{0:00}/02_start_loop", "missions/way/{0:00}/03_current",
                "missions/way/{0:00}/04_completed", "missions/way/{0:00}/05_back", "missions/ship/{0:00}/01_start", "missions/ship/{0:00}/02_start_loop",
                "missions/ship/{0:00}/03_back", "missions/planets/{0:00}/00_off_loop", "missions/planets/{0:00}/01_start",
                "missions/planets/{0:00}/02_start_loop", "missions/planets/{0:00}/03_completed_loop",
                "way/{0:00}/start", "way/{0:00}/loop", "ship/{0:00}/start_loop", "planets/{0:00}/loop");
            var droidsGo = new GameObject("Droids"); droidsGo.SetActive(false);
            var ufosGo = new GameObject("UFOs"); ufosGo.SetActive(false);
            var droids = droidsGo.AddComponent<TFEHeadquarterDroidsMap>();
            var ufos = ufosGo.AddComponent<TFEHeadquarterUFOsMap>();
            // Each map holds the other, so it can hide itself and show its partner when the
            // mission crosses between them.
            droids.ufos = ufos; ufos.droids = droids;
            droids.map = Skeleton<SkeletonAnimation>("DroidsMap", asset); droids.ui = Skeleton<SkeletonGraphic>("DroidsUI", asset);
            ufos.map = Skeleton<SkeletonAnimation>("UFOsMap", asset); ufos.ui = Skeleton<SkeletonGraphic>("UFOsUI", asset);
            droids.missionNumberText = new GameObject("DN").AddComponent<TextMeshProUGUI>(); droids.missionText = new GameObject("DT").AddComponent<TextMeshProUGUI>();
            ufos.missionNumberText = new GameObject("UN").AddComponent<TextMeshProUGUI>(); ufos.missionText = new GameObject("UT").AddComponent<TextMeshProUGUI>();
            // Activation runs Awake on both with every field set, and the frames let them pick the
            // visible map and start its animations.
            droidsGo.SetActive(true); ufosGo.SetActive(true);
            Frames(3);
            return (droids, ufos);
        }

        [Fact]
        public void DroidMapShowsMissionFiveAndHandsOverPastTwelve()
        {
            Pilot(5);
            var (droids, ufos) = Maps();
            var map = droids.map.GetComponent<SkeletonAnimation>();

            Assert.True(droids.gameObject.activeSelf);
            Assert.False(ufos.gameObject.activeSelf);
            Assert.Equal("5", droids.missionNumberText.text);
            // For mission 5, its way starts on track 105, the earlier way 3 shows completed,
            // planet 4 loops completed and planet 6 stays off.
            Assert.Equal("missions/way/05/01_start", Playing(map, 105));
            Assert.Equal("missions/way/03/04_completed", Playing(map, 103));
            Assert.Equal("missions/planets/04/03_completed_loop", Playing(map, 304));
            Assert.Equal("missions/planets/06/00_off_loop", Playing(map, 306));
            Frames(70);
            Assert.True(map.AnimationState.GetCurrent(105).Loop); // the way's start gave way to its loop

            droids.NextMission();
            Assert.Equal(5, player.Mission); // can't pass the furthest unlocked mission

            // At mission 12 with 13 unlocked, moving on crosses to the UFO map, which hides the
            // droids and shows 13.
            player.LastMission = 13;
            player.Mission = 12;
            droids.NextMission();
            Assert.Equal(13, player.Mission);
            Assert.False(droids.gameObject.activeSelf);
            Assert.True(ufos.gameObject.activeSelf);
            Assert.Equal("13", ufos.missionNumberText.text);
        }

        [Fact]
        public void UfoMapShowsMissionFifteenAndHandsBackAtTwelve()
        {
            Pilot(15);
            var (droids, ufos) = Maps();
            var map = ufos.map.GetComponent<SkeletonAnimation>();

            Assert.False(droids.gameObject.activeSelf);
            Assert.True(ufos.gameObject.activeSelf);
            // The UFO map counts from mission 12, so mission 15 is its third. That puts ship 03 on
            // track 200, way 02 looping, way 03 starting, planet 02 looping and planet 03 not yet
            // shown.
            Assert.Equal("ship/03/start_loop", Playing(map, 200));
            Assert.Equal("way/02/loop", Playing(map, 102));
            Assert.Equal("way/03/start", Playing(map, 103)); // the newest way starts, then loops
            Assert.Equal("planets/02/loop", Playing(map, 302));
            Assert.Null(Playing(map, 303));

            // Three steps back go 15, 14, 13, 12, and reaching 12 hands control back to the droid
            // map.
            ufos.PreviousMission(); ufos.PreviousMission(); ufos.PreviousMission();
            Assert.Equal(12, player.Mission);
            Assert.True(droids.gameObject.activeSelf);
            Assert.False(ufos.gameObject.activeSelf);
        }

        [Fact]
        public void CompletedMissionsKeepTheirMedalShips()
        {
            Pilot(1);
            // Each completion records the medal at the current mission and moves on, so gold lands
            // on 1, bronze on 2, and 3 becomes the last mission.
            foreach (var medal in new[] { Medails.Medail.Gold, Medails.Medail.Bronze })
            {
                gamePlay.medail = medal;
                gamePlay.MissionCompleted();
            }
            Assert.Equal(3, player.LastMission);
            Assert.Equal(Medails.Medail.Gold, player.Medails[1]);
            Assert.Equal(Medails.Medail.Bronze, player.Medails[2]);

            var asset = Data("missions/droids/{0:00}/loop", "missions/droids/{0:00}/loop_start", "missions/droids/{0:00}/start");
            var go = new GameObject("Medals"); go.SetActive(false);
            var ui = go.AddComponent<TFEUIMedailsMissions>();
            ui.giveSkeleton = Skeleton<SkeletonGraphic>("Give", asset);
            ui.goldSkeleton = Skeleton<SkeletonGraphic>("Gold", asset);
            ui.silverSkeleton = Skeleton<SkeletonGraphic>("Silver", asset);
            ui.bronzeSkeleton = Skeleton<SkeletonGraphic>("Bronze", asset);
            // Activation with all four skeletons set lets the panel draw the saved ships straight
            // away, each on its mission's track.
            go.SetActive(true);
            Frames(2);

            // Gold holds mission 1, so its ship loops on track 1, while silver has no mission and
            // shows nothing.
            Assert.Equal("missions/droids/01/loop", Playing(ui.goldSkeleton, 1));
            Assert.Null(Playing(ui.silverSkeleton, 1));
            Assert.Null(Playing(ui.bronzeSkeleton, 2)); // the newest ship waits to be given

            // The scene's FSM gives the finished mission's ship, then shows the saved ones.
            var fsm = new GameObject("MedalsFsm").AddComponent<PlayMakerFSM>();
            // Add and then On each fire FINISHED, so seventy frames carry the machine to Done.
            fsm.AddState("Give", new TFEUIMedailsMissionsAction { command = TFEUIMedailsMissionsAction.Command.Add });
            fsm.AddState("Show", new TFEUIMedailsMissionsAction { command = TFEUIMedailsMissionsAction.Command.On });
            fsm.AddState("Done");
            fsm.AddTransition("Give", "FINISHED", "Show"); fsm.AddTransition("Show", "FINISHED", "Done");
            Frames(70);
            Assert.Equal("Done", fsm.ActiveStateName);
            // Afterwards the give skeleton is hidden and mission 2's ship appears with loop_start
            // on the bronze skeleton, while gold keeps only mission 1.
            Assert.Equal("missions/droids/01/loop", Playing(ui.goldSkeleton, 1));
            Assert.False(ui.giveSkeleton.gameObject.activeSelf);
            Assert.Equal("missions/droids/02/loop_start", Playing(ui.bronzeSkeleton, 2));
            Assert.Null(Playing(ui.goldSkeleton, 2));
        }

        [Fact]
        public void MedalScreenShowsMissionMedalsThenCountsUp()
        {
            Pilot(1);
            // This gives silver on 1, gold on 2 and bronze on 3, so mission 3 is the newest.
            foreach (var medal in new[] { Medails.Medail.Silver, Medails.Medail.Gold, Medails.Medail.Bronze })
            {
                gamePlay.medail = medal;
                gamePlay.MissionCompleted();
            }
            var medals = new Dictionary<string, PlayMakerFSM>();
            foreach (var kind in new[] { "Gold", "Silver", "Bronze" })
            {
                // Each medal FSM needs only the three states and the two global events the show
                // action sends.
                var m = medals[kind] = new GameObject(kind).AddComponent<PlayMakerFSM>();
                m.AddState("Off"); m.AddState("Appears"); m.AddState("On");
                m.AddGlobalTransition("APPEARS", "Appears"); m.AddGlobalTransition("ON", "On");
            }
            var show = new TFEUIMissionMedalsAction { goldMedalFSM = medals["Gold"], silverMedalFSM = medals["Silver"],
                bronzeMedalFSM = medals["Bronze"], appearsEvent = "APPEARS", onEvent = "ON" };
            var label = new GameObject("Score").AddComponent<TextMeshProUGUI>();
            var count = Made<TFEUIMedailsCounterAction>();
            // Counts from 50, adding 100 over 2 s in 0.1 s steps, which is twenty steps of 5 each,
            // writing the label, storing the total and firing COUNTED.
            count.tmp = label; count.fromInt = 50; count.addInt = 100; count.countTime = 2f; count.countTimeSteps = 0.1f; count.finished = new FsmEvent("COUNTED");
            var screen = new GameObject("MedalScreen").AddComponent<PlayMakerFSM>();
            // Binds the counter's result to the screen FSM's score variable, which is checked when
            // the count ends.
            count.storeValue = screen.FsmVariables.GetFsmInt("score");
            screen.AddState("Medals", show); screen.AddState("Count", count); screen.AddState("Done");
            screen.AddTransition("Medals", "FINISHED", "Count"); screen.AddTransition("Count", "COUNTED", "Done");
            Frames(3);
            Assert.Equal("Appears", medals["Bronze"].ActiveStateName); // the finished mission 3's bronze appears first
            Assert.Equal(3, medals["Bronze"].FsmVariables.GetFsmInt("missionNumber").Value);
            Assert.Equal("Off", medals["Gold"].ActiveStateName);

            // Marking the newest medal ready lets the action turn on the older missions' medals.
            show.currentMedalReady = true;
            Frames(2);
            Assert.Equal((2, "On"), (medals["Gold"].FsmVariables.GetFsmInt("missionNumber").Value, medals["Gold"].ActiveStateName));
            Assert.Equal((1, "On"), (medals["Silver"].FsmVariables.GetFsmInt("missionNumber").Value, medals["Silver"].ActiveStateName));
            Assert.Equal("Appears", medals["Bronze"].ActiveStateName); // mission 3 is not turned on again

            Frames(63); // 1.05 s of a 2 s count
            // Ten 0.1 s steps of 5 have run by 1.05 s, so the label reads 50 + 50 = 100.
            Assert.Equal("100", label.text);
            Frames(60);
            // Past 2 s all twenty steps are in, giving 150, and COUNTED moves the screen to Done.
            Assert.Equal("150", label.text);
            Assert.Equal(150, screen.FsmVariables.GetFsmInt("score").Value);
            Assert.Equal("Done", screen.ActiveStateName);
        }

        [Fact]
        public void ShopReadsLevelPricesAndTintsPowerUpSlots()
        {
            Pilot(1);
            // The read below asks for level Two's price and colour, and the buy writes level
            // Three.
            player.PowerUps[PowerUpTypes.Laser].level = PowerUpLevel.Two;
            var fsm = new GameObject("Shop").AddComponent<PlayMakerFSM>();
            var read = Made<TFEPlayerVarsAction>();
            read.powerUp = new FsmEnum { Value = PowerUpTypes.Laser };
            read.powerUpLevel = new FsmEnum { Value = PowerUpLevel.Two };
            read.powerUpLevelCrystalCost = new FsmInt();
            read.powerUpColor = new FsmColor();
            var buy = Made<TFEPlayerVarsAction>();
            buy.write = true;
            buy.powerUp = new FsmEnum { Value = PowerUpTypes.Laser };
            buy.powerUpLevel = new FsmEnum { Value = PowerUpLevel.Three };
            fsm.AddState("Read", read);
            fsm.AddState("Buy", buy);
            Frames(1);
            Assert.Equal(10, read.powerUpLevelCrystalCost.Value);
            fsm.SendEvent("FINISHED");
            fsm.AddTransition("Read", "BUY", "Buy");
            fsm.SendEvent("BUY");
            Frames(1);
            // Reloading the saved pilot shows the write was stored, not only set in memory.
            LoadGame("Pilot");
            Assert.Equal(PowerUpLevel.Three, player.PowerUps[PowerUpTypes.Laser].level);
            // The level goes back to Two so the tint below uses level Two's colour.
            player.PowerUps[PowerUpTypes.Laser].level = PowerUpLevel.Two;

            var asset = Data();
            var tinted = new GameObject("Tinted"); tinted.SetActive(false);
            var skeleton = tinted.AddComponent<SkeletonAnimation>();
            skeleton.skeletonDataAsset = asset; skeleton.Initialize(false);
            var colors = tinted.AddComponent<ShopPowerUpsColors>();
            // The second slot name is absent from the skeleton, so only hull can be tinted, and
            // the component must get past the missing one.
            colors.powerUpsSlots = new[] { new ShopPowerUpsColors.PowerUpSlots { powerUp = PowerUpTypes.Laser, slotName1 = "hull", slotName2 = "missing" } };
            tinted.SetActive(true);
            Frames(70);
            var hull = skeleton.Skeleton.FindSlot("hull").GetColor();
            // Only red and green are compared with the level colour, and alpha is checked on its
            // own.
            var expected = PowerUpLevel.Two.ToColor();
            Assert.Equal(expected.r, hull.r); Assert.Equal(expected.g, hull.g);
            Assert.Equal(0.5f, hull.a); // the slot keeps its own alpha
        }

        [Fact]
        public void UnpaidPurchaseFailsAndSteamLicenceIsRefused()
        {
            var panel = new GameObject("InApp").AddComponent<TFEInAppUI>();
            // Without a purchase, neither buying nor restoring closes the panel; only exit does.
            panel.OnBuyClick();
            panel.OnRestoreClick();
            Assert.True(panel.gameObject.activeSelf); // unpaid: the panel stays
            Assert.False(Purchased());
            panel.OnExitClick();
            Assert.False(panel.gameObject.activeSelf);

            var fsm = new GameObject("Edition").AddComponent<PlayMakerFSM>();
            // The edition machine branches on the operating system, then on the publishing
            // platform, then on the Steam licence check, each step firing its own event or
            // FINISHED to move on.
            var os = new GetPlatformAction(); os.win = new FsmEvent("WIN"); os.osx = new FsmEvent("OSX");
            fsm.AddState("OS", os); fsm.AddState("Mac");
            var platform = new PublishingPlatformAction(); platform.steam = new FsmEvent("STEAM");
            var steam = new SteamValidAction(); steam.valid = new FsmEvent("VALID"); steam.invalid = new FsmEvent("INVALID");
            fsm.AddState("Platform", platform);
            fsm.AddState("Check", steam);
            fsm.AddState("Valid"); fsm.AddState("Invalid"); fsm.AddState("Steam");
            fsm.AddTransition("OS", "WIN", "Platform"); fsm.AddTransition("OS", "OSX", "Mac");
            fsm.AddTransition("Platform", "FINISHED", "Check");
            fsm.AddTransition("Platform", "STEAM", "Steam");
            fsm.AddTransition("Check", "VALID", "Valid");
            fsm.AddTransition("Check", "INVALID", "Invalid");
            Frames(3);
            Assert.Equal("Invalid", fsm.ActiveStateName); // this machine is not a Mac: win

            EngineHost.SetPlatform(RuntimePlatform.OSXPlayer);
            fsm.enabled = false; fsm.enabled = true; // starts over from the platform check
            Frames(1);
            Assert.Equal("Mac", fsm.ActiveStateName);
        }

        [Fact]
        public void PaidPurchaseIsRecognised()
        {
            // The purchase flag lives in shared billing state, so the finally block clears it for
            // the other tests.
            Billing.BillingService.SetPurchased("unlock", true);
            try
            {
                var panel = new GameObject("InApp").AddComponent<TFEInAppUI>();
                panel.OnBuyClick();
                // Once paid, buying closes the panel and Purchased reports the unlock.
                Assert.False(panel.gameObject.activeSelf);
                Assert.True(Purchased());
            }
            finally { Billing.BillingService.SetPurchased("unlock", false); }
        }
    }
}
