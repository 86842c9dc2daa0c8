extern alias game;
using System;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static game::TFE;

namespace TFE.Tests
{
    // Profiles and the main menu: new game, load, delete, PIN.
    public class MainMenuTests : EngineTest
    {
        // Builds the component inactive so its fields are set before it wakes.
        static T Panel<T>(Action<T> set) where T : Component
        {
            // Name the object after the component type.
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var c = go.AddComponent<T>();
            set(c);
            // Activation happens only after set has filled the fields.
            go.SetActive(true);
            return c;
        }

        /// <summary>
        /// An active object with one component, for UI parts whose start-up needs no prepared
        /// fields.
        /// </summary>
        static T Ui<T>() where T : Component { return new GameObject(typeof(T).Name).AddComponent<T>(); }

        // The Next button's FSM (DISABLE/ENABLE) or the panel's events FSM (states named after the last event).
        static PlayMakerFSM Fsm(bool button)
        {
            var fsm = Ui<PlayMakerFSM>();
            fsm.AddState(button ? "DISABLE" : "IDLE");
            if (button)
            {
                fsm.AddState("ENABLE");
                fsm.AddTransition("DISABLE", "ACTIVATE", "ENABLE");
                fsm.AddTransition("ENABLE", "DEACTIVATE", "DISABLE");
            }
            else
                foreach (var e in new[] { "ENABLE", "DISABLE", "NEXT" }) { fsm.AddState(e); fsm.AddGlobalTransition(e, e); }
            return fsm;
        }

        /// <summary>
        /// Builds the new-game panel and its difficulty and mode subpanels, each inactive until
        /// wired. The same button and events FSMs go to both the difficulty panel and the new-game
        /// panel, so either can move them.
        /// </summary>
        static TFEMainNewGameUI NewGamePanel()
        {
            var button = Fsm(true);
            var events = Fsm(false);
            var difficulty = Panel<TFEMainNewGameDifficultyUI>(d =>
            {
                d.noviceToggle = Ui<Toggle>(); d.advancedToggle = Ui<Toggle>(); d.aceToggle = Ui<Toggle>();
                d.difficultyText = Ui<TextMeshProUGUI>(); d.buttonFSM = button; d.eventsFSM = events;
            });
            var mode = Panel<TFEMainNewGameModeUI>(m => m.modeToggleGroup = Ui<ToggleGroup>());
            return Panel<TFEMainNewGameUI>(n =>
            {
                n.difficultyUI = difficulty; n.modeUI = mode; n.gameNameInput = Ui<TMP_InputField>();
                n.buttonFSM = button; n.eventsFSM = events;
            });
        }

        /// <summary>
        /// Makes a profile through the panel: enter the name, let choose set difficulty or mode,
        /// then call NewGame.
        /// </summary>
        static void Create(string name, Action<TFEMainNewGameUI> choose)
        {
            var panel = NewGamePanel();
            panel.gameNameInput.text = name;
            choose(panel);
            panel.NewGame();
        }

        [Fact]
        public void NewGamePanelEnablesNextOnlyForANewNameAndShowsWhyNot()
        {
            var panel = NewGamePanel();
            panel.gameNameInput.text = "Ann";
            // Typing a name that no profile has moves the Next button to ENABLE.
            Assert.Equal("ENABLE", panel.buttonFSM.ActiveStateName);
            panel.gameNameInput.onSubmit.Invoke("Ann");
            // Submitting a usable name sends NEXT to the events FSM, whose global transition lands
            // in the state of that name.
            Assert.Equal("NEXT", panel.eventsFSM.ActiveStateName);

            panel.difficultyUI.aceToggle.isOn = true;
            // Turning the checked toggle off by itself does not stick: the assert below finds Ace
            // still on.
            panel.difficultyUI.aceToggle.isOn = false;
            Assert.True(panel.difficultyUI.aceToggle.isOn);
            panel.difficultyUI.advancedToggle.isOn = true;
            // Checking Advanced clears Ace, so only one difficulty is ever on, and Advanced yields
            // Difficulty.Medium after NewGame.
            Assert.False(panel.difficultyUI.aceToggle.isOn);
            panel.modeUI.mode = Mode.EDU;
            panel.NewGame();
            Assert.Equal(("Ann", Difficulty.Medium, Mode.EDU), (player.Name, player.Difficulty, player.Mode));

            // Ann now exists, so the rest checks the refusals.
            panel.Reset();
            Assert.Equal("DISABLE", panel.buttonFSM.ActiveStateName);
            // An empty name is refused with a message and no NEXT.
            panel.gameNameInput.onSubmit.Invoke("");
            Assert.Equal("Enter game name!", UIStatusMessage.message);
            panel.gameNameInput.text = "Ann";
            // Typing an existing name keeps Next disabled.
            Assert.Equal("DISABLE", panel.buttonFSM.ActiveStateName);
            panel.gameNameInput.onSubmit.Invoke("Ann");
            Assert.Equal(("Game name exists!", UIStatusMessage.MessageEnum.Warning), (UIStatusMessage.message, UIStatusMessage.messageType));
        }

        [Fact]
        public void SavedGamesLoadAfterARestartAndDeleteRemovesThem()
        {
            // Ace gives Difficulty.Hard and Novice gives Difficulty.Easy; the mode, never set,
            // comes back as ARC.
            Create("Ann", p => p.difficultyUI.aceToggle.isOn = true);
            Create("Bob", p => p.difficultyUI.noviceToggle.isOn = true);
            // Bob was made last and is the current player, so the mission is saved on Bob.
            player.Mission = 3;
            // A restart, so the load panel must read both profiles back from storage.
            EngineHost.Reset();

            var prefab = EngineHost.Prefab(() =>
            {
                var go = new GameObject("GameButton");
                var b = go.AddComponent<TFEMainLoadGameButtonUI>();
                b.toggle = go.AddComponent<Toggle>();
                b.text = go.AddComponent<TextMeshProUGUI>();
                return go;
            });
            // Building the panel fills content with one button per saved profile, named in the
            // order the assert expects.
            var load = Panel<TFEMainLoadGameUI>(l =>
            {
                l.buttonPrefab = prefab.GetComponent<TFEMainLoadGameButtonUI>();
                l.content = new GameObject("Content").transform;
                l.selectedText = Ui<TextMeshProUGUI>();
            });
            var buttons = load.content.GetComponentsInChildren<TFEMainLoadGameButtonUI>();
            Assert.Equal(new[] { "Ann", "Bob" }, Array.ConvertAll(buttons, b => b.text.text));

            // Checking a button loads that profile; Bob's stored mission shows as LastMission 3.
            buttons[1].toggle.isOn = true;
            Assert.Equal(("Bob", Difficulty.Easy, Mode.ARC, 3), (player.Name, player.Difficulty, player.Mode, player.LastMission));
            // Checking Ann clears Bob, so one profile is selected at a time.
            buttons[0].toggle.isOn = true;
            Assert.False(buttons[1].toggle.isOn);
            Assert.Equal(("Ann", Difficulty.Hard), (player.Name, player.Difficulty));

            // The delete panel acts on the load panel's selection, which is Ann.
            var delete = Panel<TFEMainDeleteGameUI>(d => { d.loadPanel = load; d.tmp = load.selectedText; });
            delete.DeleteGame();
            Assert.False(PlayerManager.PlayerNameExists("Ann"));
            // The profile is gone at once, but the list shows one button only after a frame.
            Frames(1);
            Assert.Single(load.content.GetComponentsInChildren<TFEMainLoadGameButtonUI>());
        }

        [Fact]
        public void PinIsAskedTwiceThenChecked()
        {
            Create("Ann", p => { });
            var input = Ui<TMP_InputField>();
            var pin = Panel<UIPin>(u => u.pinInput = input);
            Panel<TFEMainPinUI>(p => p.uiPin = pin);

            // Each pair is a submitted PIN and the message expected. The first PIN asks for itself
            // again, a mismatch restarts the pair, two equal PINs save it, and after that every
            // entry is checked against the saved 1234.
            foreach (var (typed, shown) in new[] { ("1234", "Enter PIN again!"), ("9999", "PINs not match! Try again."),
                ("1234", "Enter PIN again!"), ("1234", "PIN saved."), ("1111", "PIN is not correct! Try again."), ("1234", "PIN is correct.") })
            {
                input.onSubmit.Invoke(typed);
                Assert.Equal(shown, UIStatusMessage.message);
            }
        }
    

        [Fact]
        public void SettingsPanelShowsTheStoredSettingsAndStoresItsChanges()
        {
            // Only SFX is stored beforehand; the other sliders and the dropdown start at the
            // values the assert below names.
            WelraNo.PlayerPrefs.SetFloat("SFX", 0.25f);
            var ui = Panel<TFESettingsUI>(s =>
            {
                s.sfxSlider = Ui<Slider>(); s.musicSlider = Ui<Slider>(); s.voiceSlider = Ui<Slider>(); s.uiSlider = Ui<Slider>();
                s.qualityDropdown = Ui<TMP_Dropdown>();
            });
            // One frame so the panel reads the stored settings into its controls.
            Frames(1);
            Assert.Equal((0.25f, 1f, 1), (ui.sfxSlider.value, ui.musicSlider.value, ui.qualityDropdown.value));

            ui.musicSlider.value = 0.1f;
            ui.qualityDropdown.value = 2;
            // Changing the controls stores each value at once and applies it to the mixer and the
            // quality level.
            Assert.True(TFESettings.instance.audioMixer.GetFloat("MUSIC", out float db));
            // The mixer gets -20 dB for a slider at 0.1, which is 20·log10(0.1), checked to three
            // places.
            Assert.Equal(-20f, db, 3);
            Assert.Equal((0.1f, 2, 2), (WelraNo.PlayerPrefs.GetFloat("MUSIC"), WelraNo.PlayerPrefs.GetInt("QUALITY"), QualitySettings.GetQualityLevel()));
        }

        [Fact]
        public void PlayerActionsReportTheLoginAndWriteAndReadTheGame()
        {
            NewGame("Ann", Difficulty.Easy, Mode.ARC);
            // The gameplay crystal count, which the read step with minusGamePlay takes off the
            // stored value.
            gamePlay.data.crystals = 12;
            player.data.Mines = 7;
            var fsm = Ui<PlayMakerFSM>();
            var v = fsm.FsmVariables;
            var mode = new FsmEnum();
            // Check stores the login state and sends IN only when a player is logged in, which
            // starts the chain.
            fsm.AddState("Check", Made<TFEPlayerAction>(a => { a.loggedIn = v.GetFsmBool("in"); a.logInEvent = new FsmEvent("IN"); }));
            // Writes mode, mission and crystals to the profile; fields it does not set are left
            // unchanged, as the last assert shows.
            fsm.AddState("Write", Made<TFEPlayerVarsAction>(a => { a.write = true; a.mode = new FsmEnum { Value = Mode.EDU }; a.mission = 4; a.crystals = 50; }));
            // Reads name, mode and crystals back, the crystals less the gameplay count: 50 written
            // minus 12 gives the 38 asserted.
            fsm.AddState("Read", Made<TFEPlayerVarsAction>(a => { a.minusGamePlay = true; a.name = v.GetFsmString("name"); a.mode = mode; a.crystals = v.GetFsmInt("crystals"); }),
                Made<TFESettingsVarAction>(a => a.randomAsteroidColor = v.GetFsmColor("color")));
            // login false logs the player out and sends OUT.
            fsm.AddState("Logout", Made<TFEPlayerAction>(a => { a.login = false; a.logOutEvent = new FsmEvent("OUT"); }));
            fsm.AddState("Out");
            fsm.AddTransition("Check", "IN", "Write");
            fsm.AddTransition("Write", "FINISHED", "Read");
            fsm.AddTransition("Read", "FINISHED", "Logout");
            fsm.AddTransition("Logout", "OUT", "Out");
            Frames(2);
            gamePlay.data.crystals = 0;

            // The chain reached Out and the player is logged out, while the stored flag shows the
            // login seen at Check.
            Assert.Equal(("Out", false), (fsm.ActiveStateName, loggedIn));
            Assert.True(v.GetFsmBool("in").Value);
            Assert.Equal(("Ann", Mode.EDU, 38), (v.GetFsmString("name").Value, (Mode)mode.Value, v.GetFsmInt("crystals").Value));
            // The colour read is one of the configured asteroid colours.
            Assert.Contains(v.GetFsmColor("color").Value, TFESettings.instance.asteroidsColors);
            // Reload the profile to see what the write step stored.
            LoadGame("Ann");
            Assert.Equal((Mode.EDU, 4, 50), (player.Mode, player.Mission, player.data.Crystals));
            Assert.Equal((4, 7), (player.LastMission, player.data.Mines)); // the write left the values it does not name
        }

        [Fact]
        public void PrefsActionsDeleteTypedKeysAndAllOfTheirScope()
        {
            NewGame("Ann", Difficulty.Hard, Mode.EDU);
            player.data.Mines = 7;
            // Bool and string under the same key name, to show that deletion goes by store type.
            WelraNo.PlayerPrefs.SetBool("SOUND", true);
            WelraNo.PlayerPrefs.SetString("SOUND", "on");

            // Deletes only the integer MINES in the player scope; after reload Mines is back to 1
            // and the difficulty is kept.
            Run(null, Made<ForieroPlayerPrefsDeleteKey>(a => { a.scopeEnum = ForieroPlayerPrefs.ScopeEnum.Player; a.storeTypeEnum = PlayerManager.GamePlayer.StoreTypeEnum.Integers; a.key = "MINES"; })); Frames(1);
            // No scope set: deletes the bool SOUND, and the string SOUND keeps "on".
            Run(null, Made<ForieroPlayerPrefsDeleteKey>(a => { a.storeTypeEnum = PlayerManager.GamePlayer.StoreTypeEnum.Bools; a.key = "SOUND"; })); Frames(1);
            LoadGame("Ann");
            Assert.Equal((1, Difficulty.Hard), (player.data.Mines, player.Difficulty));
            Assert.Equal((false, "on"), (WelraNo.PlayerPrefs.GetBool("SOUND"), WelraNo.PlayerPrefs.GetString("SOUND")));

            // Clears everything in the player scope: the difficulty falls back to Easy, while the
            // string SOUND outside that scope survives.
            Run(null, Made<ForieroPlayerPrefsDeleteAll>(a => a.scopeEnum = ForieroPlayerPrefs.ScopeEnum.Player)); Frames(1);
            LoadGame("Ann");
            Assert.Equal((Difficulty.Easy, "on"), (player.Difficulty, WelraNo.PlayerPrefs.GetString("SOUND")));
            // With no scope the delete-all also removes the profile itself.
            Run(null, Made<ForieroPlayerPrefsDeleteAll>()); Frames(1);
            Assert.False(PlayerManager.PlayerNameExists("Ann"));
        }

        [Fact]
        public void TheQuitDialogClosesOnNoAndQuitsOnYes()
        {
            var dialog = new GameObject("Quit", typeof(TFEMainQuitUI));
            var yes = Ui<Button>();
            var no = Ui<Button>();
            // Button clicks are wired to the dialog's handlers as the scene's buttons would be.
            yes.onClick.AddListener(dialog.GetComponent<TFEMainQuitUI>().OnYesClick);
            no.onClick.AddListener(dialog.GetComponent<TFEMainQuitUI>().OnNoClick);
            no.onClick.Invoke();
            Frames(1);
            Assert.False(Application.isQuitting);
            // No closes the dialog after a frame without quitting.
            Assert.False(dialog.activeSelf);
            yes.onClick.Invoke();
            Assert.True(Application.isQuitting);
        }

        // Ann is loaded; the new player Cid takes her place in TFE.player with his own values, and each profile reads back
        // after a restart what was saved under its keys.
        [Fact]
        public void TheNewPlayerActionStartsAndSavesTheNewPlayer()
        {
            NewGame("Ann", Difficulty.Hard, Mode.EDU);
            player.Mission = 4;
            player.data.Crystals = 50;
            player.data.Mines = 7;
            player.data.Rockets = 3;
            var fsm = Ui<PlayMakerFSM>();
            var action = Made<TFENewPlayerAction>();
            action.playerName = fsm.FsmVariables.GetFsmString("name");
            action.playerName.Value = "Cid";
            action.difficulty = Difficulty.Hard;
            action.mode = Mode.EDU;
            fsm.AddState("New", action);
            Frames(1);
            // Cid starts from zero mission and crystals, not Ann's values.
            Assert.Equal(("Cid", 0, 0), (player.Name, player.Mission, player.data.Crystals));
            // A restart, so both profiles below are read back from storage.
            EngineHost.Reset();
            LoadGame("Cid");
            Assert.Equal((Difficulty.Hard, Mode.EDU), (player.Difficulty, player.Mode));
            LoadGame("Ann");
            Assert.Equal(("Ann", Difficulty.Hard, Mode.EDU), (player.Name, player.Difficulty, player.Mode));
            // Ann's own values survive Cid's creation, with the saved mission showing as
            // LastMission.
            Assert.Equal((7, 3, 4, 50), (player.data.Mines, player.data.Rockets, player.LastMission, player.data.Crystals));
        }
    }
}
