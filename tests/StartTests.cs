/*
 * Covers the first and later launches, the main menu's buttons and music, the settings toggles and
 * their persistence, the help scene, German texts, the back key and the press feedback of a menu
 * button. Play.Launch() gives each test a new data folder, so the first launch always meets the
 * tutorial. Launch(false) restarts in the same folder, which is how these tests check what a later
 * launch keeps.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// The launch, main menu, settings, help, language and the menu's back key and button feedback.
public class StartTests
{
	[Fact]
	public void LaunchGoesToTheTutorialFirstThenToTheMenu()
	{
		Play.Launch();
		Assert.Equal("GameScene", Play.Scene);
		Assert.Equal("tutorial", ObscuredPrefs.GetString("gameMode"));
		// A new player starts with both sound and music switched on.
		Assert.True(ObscuredPrefs.GetBool("sound") && ObscuredPrefs.GetBool("music"));
		string menu = Play.Launch(false);
		Assert.Equal("MainScene", Play.Scene);
		Assert.Contains("normalButtonText: Normal", menu);
		Assert.Contains("buttons: normalButton expertButton dailyButton odyseeButton trophyButton androidLogin settingsButton", menu);
		Assert.True(AudioController.IsPlaying("menuMusic"));
		Assert.Equal(0.5f, AudioController.GetCategoryVolume("Music"));
	}

	[Fact]
	public void GermanSystemsGetGermanTexts()
	{
		Play.Launch();
		// The language is taken from LANG at launch, so it has to be set on this second launch,
		// not after.
		string menu = Play.Launch(false, "de_DE.UTF-8");
		Assert.Contains("expertButtonText: Experte", menu);
		Assert.Contains("unitDesc", Play.Do("tap settingsButton", "tap helpButton", "wait 2", "show"));
	}

	[Fact]
	public void SettingsToggleSoundAndMusicAndKeepThem()
	{
		Play.ToMenu();
		string settings = Play.Do("tap settingsButton", "tap soundButton", "tap musicButton", "show");
		Assert.Contains("soundButtonText: Sound off", settings);
		Assert.Contains("musicButtonText: Music off", settings);
		Assert.False(ObscuredPrefs.GetBool("sound"));
		// Turning sound off drops the Sound category volume to 0, and turning music off stops the
		// menu music.
		Assert.Equal(0f, AudioController.GetCategoryVolume("Sound"));
		Assert.False(AudioController.IsPlaying("menuMusic"));
		Assert.Contains("buttons: normalButton", Play.Do("tap closeButton", "show"));
		Play.Launch(false);
		// After a relaunch in the same folder, music is still off.
		Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
		// Sound is restored as off: one tap turns it on and the second turns it back off.
		Assert.Contains("soundButtonText: Sound off", Play.Do("tap settingsButton", "tap soundButton", "tap soundButton", "show"));
	}

	[Fact]
	public void HelpListsTheElevenUnitsAndCloses()
	{
		Play.ToMenu();
		string help = Play.Do("tap settingsButton", "tap helpButton", "wait 2", "show");
		Assert.Equal("HelpScene", Play.Scene);
		// Lines of the show output for child objects are indented by two spaces, so each of the
		// eleven units is counted once per text field.
		Assert.Equal(11, help.Split('\n').Count(l => l.StartsWith("  unitTexts")));
		Assert.Equal(11, help.Split('\n').Count(l => l.StartsWith("  unitDesc")));
		Play.Do("tap closeButton", "wait 2");
		Assert.Equal("MainScene", Play.Scene);
	}

	[Fact]
	public void BackOnTheMenuQuits()
	{
		Play.ToMenu();
		Play.Do("back");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void AButtonStaysPressedUntilReleased()
	{
		Play.ToMenu();
		GameObject button = GameObject.Find("expertButton");
		AudioController.Stop("buttonSound");
		// Pressing plays the button sound and shrinks the button to 0.98 while it is held; release
		// brings it back to 1 (checked to three decimals).
		button.SendMessage("OnMouseDown");
		Engine.Run(1);
		Assert.True(AudioController.IsPlaying("buttonSound"));
		Assert.Equal(0.98f, button.transform.localScale.x, 3);
		Engine.ReleaseMouse();
		Engine.Run(1);
		Assert.Equal(1f, button.transform.localScale.x, 3);
	}
}
