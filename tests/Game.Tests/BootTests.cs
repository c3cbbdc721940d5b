/*
 * Drives the game from its first start through the same typed commands the host accepts, and
 * checks the main menu, the first-user window, the profile list, the options, promo codes, the
 * exit window and the reading of an older save. Most tests first create the user Anna, then call
 * Restart, which clears process state but keeps the save folder. The second boot therefore reads
 * what the first one saved. The save is checked by decompressing the string stored under
 * Consts.APP_NAME and parsing it as StandaloneSavedData.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BootTests : EngineTest
    {
        // Types a name into the forced new-user window and confirms it (the window opens by itself).
        void CreateFirstUser(string name)
        {
            Boot();
            // The six seconds let the change to VillageScene finish, so callers find the named
            // user current and the save already written.
            Run("type InputField " + name, "click NewUserButtonOkForce", "wait 6");
        }

        [Fact]
        public void StartBootsToTheMainMenuWithADefaultProfileAndAsksForANewUser()
        {
            // With an empty save folder the boot ends on the main menu with a profile named
            // default, and the save key exists before any name is typed.
            Boot();
            Assert.Contains("scene: MainMenu", Run("scene"));
            Assert.Contains("ButtonPlay", Run("show main_menu"));
            Assert.Equal("default", Game.Player.Name);
            Assert.True(PlayerPrefs.HasKey(Consts.APP_NAME));
            Assert.Contains("NewUserButtonOkForce", Run("show new_user_window"));
        }

        [Fact]
        public void NewUserBecomesCurrentReplacesDefaultIsSavedAndGoesToTheVillage()
        {
            CreateFirstUser("Anna");
            Assert.Equal("Anna", Game.Player.Name);
            // Naming the first user replaces the default profile rather than adding a second one
            // beside it.
            Assert.False(Game.Settings.Users.ContainsKey("default"));
            Assert.Contains("scene: VillageScene", Run("scene"));
            // The save is StandaloneSavedData as JSON, compressed by GZipHelper and kept as one
            // string; CurrentUser names the profile the next start loads.
            var saved = JsonUtility.FromJson<StandaloneSavedData>(GZipHelper.Decompress(PlayerPrefs.GetString(Consts.APP_NAME)));
            Assert.Equal("Anna", saved.CurrentUser);
        }

        [Fact]
        public void NewUserNamesThatAreEmptyDefaultTakenOrTooLongAreRefused()
        {
            CreateFirstUser("Anna");
            Restart();
            // On a later run ButtonExit opens the user selection, and ButtonAddNew opens the
            // ordinary new-user window, whose OK is NewUserButtonOk, not the forced one; with the
            // field still empty it is disabled.
            Run("click ButtonExit", "wait 1", "click ButtonAddNew", "wait 1");
            Assert.Contains("[button disabled]", Run("show NewUserButtonOk"));
            Run("type InputField default");
            Assert.Contains("[button disabled]", Run("show NewUserButtonOk"));
            Run("type InputField Anna");
            Assert.Contains("[button disabled]", Run("show NewUserButtonOk"));
            Assert.Contains("already taken", Run("show NotAvailableText"));
            Run("type InputField Bartholomew");
            // The field itself cuts long names, so the eleven letters of Bartholomew come back as
            // the nine of Bartholom.
            Assert.Equal("Bartholom", Find<TMPro.TMP_InputField>("InputField").text);
        }

        [Fact]
        public void ProfilesListSwitchesAddsAndDeletesUsers()
        {
            CreateFirstUser("Anna");
            Restart();
            // An added user becomes current at once and is the one loaded after the restart.
            Run("click ButtonExit", "wait 1", "click ButtonAddNew", "wait 1", "type InputField Bob", "click NewUserButtonOk", "wait 6");
            Assert.Equal("Bob", Game.Player.Name);
            Restart();
            Assert.Equal("Bob", Game.Player.Name);
            var list = Run("click ButtonExit", "wait 1", "show user_selection_window");
            Assert.Contains("text=\"Anna\"", list);
            Assert.Contains("text=\"Bob\"", list);
            Run("click Item_1", "click ButtonClose", "wait 1"); // Item_0 is the current user, Bob
            Assert.Equal("Anna", Game.Player.Name);
            // ButtonDelete acts on the current user, now Anna, and only asks; the profile goes
            // once ButtonYes is clicked, and Bob stays.
            Run("click ButtonExit", "wait 1", "click ButtonDelete", "wait 1");
            Assert.Contains("ButtonYes", Run("show confirm_window"));
            Run("click ButtonYes", "wait 1");
            Assert.False(Game.Settings.Users.ContainsKey("Anna"));
            Assert.True(Game.Settings.Users.ContainsKey("Bob"));
        }

        [Fact]
        public void OptionsChangeSettingsHelpPagesAndCreditsReturnToTheMenu()
        {
            CreateFirstUser("Anna");
            Restart();
            Run("click ButtonOptions", "wait 1");
            bool auto = Game.Player.AutoDialogs, tutorials = Game.Player.Tutorials;
            Run("click CheckBox_AutoDialogs", "click CheckBox_Tutorials");
            Assert.NotEqual(auto, Game.Player.AutoDialogs);
            Assert.NotEqual(tutorials, Game.Player.Tutorials);
            // Setting the value fires the scroll bar's change callback, which must reach both the
            // player's setting and the looping music source that is playing.
            Find<Scrollbar>("ScrollBar_Music").value = 0.2f;
            Assert.Equal(0.2f, Game.Player.MusicVolume, 3);
            var music = GameObject.Find("MusicManager").GetComponentsInChildren<AudioSource>();
            Assert.Contains(music, source => source.isPlaying && source.loop && Mathf.Approximately(source.volume, 0.2f));

            Assert.Contains("text=\"1/7\"", Run("click ButtonHelp", "wait 1", "show PageNumber"));
            Assert.Contains("text=\"2/7\"", Run("click ButtonNext", "show PageNumber"));
            Run("click ButtonClose", "wait 1", "click ButtonCredits", "wait 5");
            Assert.Contains("scene: CreditsScene", Run("scene"));
            // A press and release anywhere on the credits ends them and returns to the main menu.
            Run("wait 1", "press 900 500", "release 900 500", "wait 5");
            Assert.Contains("scene: MainMenu", Run("scene"));
        }

        [Fact]
        public void RedeemRefusesUnknownCodesAndGrantsTheShippedCodeOnce()
        {
            CreateFirstUser("Anna");
            Restart();
            int gems = Game.Player.Gem;
            Run("click ButtonOptions", "wait 1", "type PromoInputField nonsense", "click ButtonRedeem", "wait 4");
            Assert.Contains("not valid", Run("show CaptionText"));
            Assert.Equal(gems, Game.Player.Gem);
            Run("click ButtonOk", "wait 1", "type PromoInputField welcome50", "click ButtonRedeem", "wait 4");
            Assert.Equal(gems + 50, Game.Player.Gem);
            // A second redeem of the same code is refused with an already caption, so the total
            // stays at gems + 50.
            Run("click ButtonOk", "wait 1", "type PromoInputField welcome50", "click ButtonRedeem", "wait 4");
            Assert.Contains("already", Run("show CaptionText"));
            Assert.Equal(gems + 50, Game.Player.Gem);
        }

        [Fact]
        public void ExitWindowNoClosesItAndYesSavesAndQuits()
        {
            CreateFirstUser("Anna");
            Restart();
            Run("key Escape", "wait 1", "click ButtonNo", "wait 1");
            Assert.Contains("no active object", Run("show exit_game_window"));
            // The gems change only in memory, so finding 77 in the save proves that ButtonYes
            // saved before asking to quit.
            Game.Player.Gem = 77;
            Run("key Escape", "wait 1", "click ButtonYes", "wait 1");
            Assert.True(EngineLoop.QuitRequested);
            // The save file is read again, so the check sees what reached the disk and not only
            // what PlayerPrefs holds in memory.
            PlayerPrefsReload();
            var saved = JsonUtility.FromJson<StandaloneSavedData>(GZipHelper.Decompress(PlayerPrefs.GetString(Consts.APP_NAME)));
            Assert.Equal(77, saved.Users["Anna"].Gem);
        }

        [Fact]
        public void SecondStartLoadsTheSavedUserWithoutAskingForANewOne()
        {
            CreateFirstUser("Anna");
            Restart();
            Assert.Equal("Anna", Game.Player.Name);
            // With a saved current user the start shows no new-user window and greets that user on
            // UserButton.
            Assert.Contains("no active object", Run("show new_user_window"));
            Assert.Contains("Welcome", Run("show UserButton"));

            // a save of structure version 84 at level 8, no level in progress: the level moves up two
            var saved = JsonUtility.FromJson<StandaloneSavedData>(GZipHelper.Decompress(PlayerPrefs.GetString(Consts.APP_NAME)));
            saved.StructureVersion = 84;
            saved.Users["Anna"].CurrentLevelNumber = 8;
            // Written back in the same compressed JSON form the boot reads, so Restart loads this
            // older structure version in place of the one just saved; 8 + 2 gives the 10 checked
            // below.
            PlayerPrefs.SetString(Consts.APP_NAME, GZipHelper.Compress(JsonUtility.ToJson(saved)));
            Restart();
            Assert.Equal(10, Game.Player.CurrentLevelNumber);
            Assert.Equal(-1, Game.Player.SavedLevel);
        }

        [Fact]
        public void MoreGamesOpensAndClosesAndResetSettingsStaysHidden()
        {
            CreateFirstUser("Anna");
            Restart();
            Assert.Contains("MoreGamesFon", Run("click ButtonMoreGames", "wait 1", "show more_games"));
            Assert.Contains("no active object", Run("click ButtonClose", "wait 1", "show more_games"));
            Assert.Contains("no active object", Run("show ButtonResetSettings"));
        }
    }
}
