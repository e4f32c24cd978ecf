/*
 * Drives the title menu and lobby through the Play harness and checks them only through what the
 * game draws, writes to the console, stores in PlayerPrefs or leaves in static fields. Each test
 * opens its own Play, clicks or types, runs frames, then asserts. Tests that share a data folder
 * across two Play instances check what survives a restart.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests {
	[Fact]
	public void TitleGoesToInstructionsAndBack() {
		using (Play p = new Play()) {
			p.Click("Instructions");
			// Clicking Instructions shows that text, and clicking Back returns to the screen with
			// the Play button.
			Assert.True(p.Shows("Shoot peoples."));
			p.Click("Back");
			Assert.True(p.Shows("Button \"Play\""));
		}
	}

	[Fact]
	public void TitleShowsVersionButtonsAndTheGamesPage() {
		using (Play p = new Play()) {
			Assert.True(p.Shows("Label \"RA 1.4.6\""));
			foreach (string b in new string[] { "Play", "Instructions", "Options", "More games" }) Assert.True(p.Shows("Button \"" + b + "\""));
			Assert.Contains("OpenURL http://www.melvatro.example/games.php", p.Out.ToString());
			p.Click("More games");
			// Splitting on "games.php" and subtracting one counts its occurrences, so two means
			// one OpenURL when the title loaded and a second from the click.
			Assert.Equal(2, p.Out.ToString().Split("games.php").Length - 1);
		}
	}

	[Fact]
	public void AndroidTitleHasSettingsAndTheBackKey() {
		using (Play p = new Play(android: true)) {
			Assert.True(p.Shows("Label \"RA Droid 1.0.1\""));
			Assert.True(p.Shows("Button \"Settings\""));
			// On Android the Options button is replaced by Settings, and the games page is never
			// opened.
			Assert.False(p.Shows("Options"));
			Assert.DoesNotContain("games.php", p.Out.ToString());
			p.Click("Instructions");
			// Escape held for two frames leaves Instructions for the splash state without
			// quitting; after one frame with no key held, a fresh press on the title quits.
			p.Press("escape", 2);
			// Passing a Type makes Field read a static field.
			Assert.Equal("Splash", Play.Field(typeof(titleMenuScript), "pMenuState"));
			Assert.False(Host.Quitting);
			p.Frames(1);
			p.Press("escape", 1);
			Assert.True(Host.Quitting);
		}
	}

	[Fact]
	public void SensitivityIsSavedOnBackAndReadAtTheNextStart() {
		string data = Directory.CreateTempSubdirectory().FullName;
		using (Play p = new Play(data: data)) {
			p.Click("Options");
			p.Click("Settings");
			Host.Slide = 0.8f;
			p.Click("Back");
			Assert.True(p.Shows("Button \"Play\""));
		}
		using (Play p = new Play(data: data)) {
			// A second start on the same data folder loads the sensitivity the first run saved.
			Assert.Equal(0.8f, titleMenuScript.gMouseSensitivity, 3);
			// The value "7" is written here, and the next start is expected to read 0.5 in its
			// place.
			PlayerPrefs.SetString("RussiasArmySensitivity", "7");
		}
		using (Play p = new Play(data: data)) Assert.Equal(0.5f, titleMenuScript.gMouseSensitivity);
	}

	[Fact]
	public void ResolutionListsWhatTheScreenOffers() {
		using (Play p = new Play()) {
			p.Click("Options");
			// Six duplicate 640x480 entries are appended, and Assert.Single below expects the list
			// to show that size once.
			Screen.resolutions = Screen.resolutions.Concat(Enumerable.Repeat(new Resolution { width = 640, height = 480 }, 6)).ToArray();
			p.Click("Resolution");
			Assert.Single(Host.Drawn, d => d.Contains("Button \"640x480\""));
			Assert.True(p.Shows("Button \"1024x768\""));
			// Only sizes in Screen.resolutions are listed.
			Assert.False(p.Shows("1200x720"));
			p.Click("1024x768");
			Assert.Equal(1024, Screen.width);
			Assert.True(p.Shows("Button \"Quality\""));
		}
	}

	[Fact]
	public void QualityOffersSixLevels() {
		using (Play p = new Play()) {
			p.Click("Options");
			p.Click("Quality");
			// Each QualityLevel name must be drawn as a button.
			foreach (string q in Enum.GetNames(typeof(QualityLevel))) Assert.True(p.Shows("Button \"" + q + "\""));
			p.Click("Fastest");
			Assert.Equal(QualityLevel.Fastest, QualitySettings.currentLevel);
		}
	}

	[Fact]
	public void LogInCleansTheNicknameAndKeepsIt() {
		string data = Directory.CreateTempSubdirectory().FullName;
		using (Play p = new Play(data: data)) {
			// The word list loads in the background, so frames run until it cleans a sample
			// sentence.
			p.Until(() => ProfanityScript.CleanRudeness("A damn day") == "a **** day", "the word list");
			p.Click("Play");
			Host.Typed = "abcdefghijklmnopq";
			p.Frames(2);
			// Seventeen typed letters show in the field as the first fifteen.
			Assert.True(p.Shows("TextField \"abcdefghijklmno\""));
			// Each of these names is rejected, and the nickname prompt stays on screen.
			foreach (string name in new string[] { "xAdmin1", "a" }) {
				Host.Typed = name;
				p.Click("Log in");
				Assert.True(p.Shows("Give youself a nickname"));
			}
			Host.Typed = "Bob dAMN!";
			p.Click("Log in");
			// "Bob dAMN!" is stored as "bob****": lowercase, with the space and "!" dropped and
			// the rude word starred.
			Assert.Equal("bob****", PlayerPrefs.GetString("RussiasArmyName"));
			p.Until(() => p.Shows("russiasarmy1..."), "the lobby");
		}
		using (Play p = new Play(data: data)) {
			p.Click("Play");
			p.Frames(1);
			// At the next start the field shows "bob", not the stored "bob****".
			Assert.True(p.Shows("TextField \"bob\""));
		}
	}

	[Fact]
	public void AFailedConnectionIsLoggedAndStopReturnsToTheTitle() {
		using (Play p = new Play()) {
			// Set after the constructor, so this login goes to a loopback port that was free when
			// checked instead of the lobby server.
			Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + Play.FreePort());
			p.Click("Play");
			Host.Typed = "bob";
			p.Click("Log in");
			Assert.True(p.Shows("Please wait, connecting..."));
			p.Until(() => p.Out.ToString().Contains("Connection failed"), "the failure");
			p.Click("Stop");
			Assert.True(p.Shows("Button \"Play\""));
		}
	}

	[Fact]
	public void LobbyListsRoomsWithLiveCounts() {
		using (Play p = new Play()) {
			p.Click("Play");
			Host.Typed = "bob";
			p.Click("Log in");
			p.Until(() => p.Shows("Loading rooms"), "loading");
			p.Until(() => p.Shows("Button \"russiasarmy1...0/15\""), "the rooms");
			// A second player joins the first room, so its count goes from 0/15 to 1/15.
			p.Other();
			p.Until(() => p.Shows("Button \"russiasarmy1...1/15\""), "the live count");
			// A room list with a room at 15 players is passed straight in, and that room is drawn
			// as a locked FULL label.
			usePhoton.gThis.RoomsToLists(new System.Collections.Hashtable { { "russiasarmy2", 15 } });
			p.Frames(1);
			Assert.True(p.Shows("Label[LockedButton] \"russiasarmy2...FULL\""));
			p.Click("Back");
			p.Until(() => p.Shows("Button \"Play\""), "the title");
		}
	}

	[Fact]
	public void ATouchSavesAScreenshot() {
		using (Play p = new Play()) {
			Host.Touches.Add(new Touch());
			p.Frames(1);
			byte[] png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "russiasarmy.png"));
			// Compares the file's first four bytes and bytes 16 to 23 with fixed values.
			Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 0, 3, 32, 0, 0, 2, 88 }, new byte[] { png[0], png[1], png[2], png[3], png[16], png[17], png[18], png[19], png[20], png[21], png[22], png[23] });
			Assert.Equal("Click " + Application.persistentDataPath, goodyScript.gFeedback[0]);
			Assert.DoesNotContain("ReadPixels", p.Out.ToString());
		}
	}

	[Fact]
	public void TheGlobeTurns() {
		using (Play p = new Play()) {
			float y = GameObject.Find("Globe").transform.eulerAngles.y;
			p.Frames(30);
			// Thirty frames turn the globe 315 degrees, 10.5 per frame, compared at zero decimal
			// places.
			Assert.Equal((y + 315) % 360, GameObject.Find("Globe").transform.eulerAngles.y, 0);
		}
	}
}
