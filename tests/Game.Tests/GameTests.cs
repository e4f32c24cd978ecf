using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class GameTests {
	static readonly Vector3 Spot = new Vector3(900, 1, 1000);

	// The local soldier on the floor at Spot, looking north (+z).
	static goodyScript Stand(Play p, goodyScript g) {
		g.transform.position = Spot;
		g.rot = Vector3.zero;
		p.Frames(3);
		return g;
	}

	static int[] Ammo(goodyScript g, string which) { return (int[])Play.Field(g, which); }

	static void Fire(Play p, goodyScript g, System.Func<bool> done) {
		Host.Keys.Add("mouse 0");
		p.Until(done, "a shot");
		Host.Keys.Remove("mouse 0");
	}

	[Fact]
	public void JoiningShowsTheBarracksAndTheOtherPlayer() {
		using (Play p = new Play()) {
			Other o = p.Other();
			goodyScript g = p.Join();
			Assert.True(p.Shows("comrade bob"));
			Assert.True(p.Shows("HEALTH: 100") && p.Shows("Button \"ak47:     28 / 140\""));
			p.Until(() => o.Got(103) != null && o.Got(105) != null, "the local soldier's news");
			Assert.Equal("bob", o.Got(105)["name"]);
			baddyScript b = p.Baddy(o, new Vector3(1000, 1, 1100));
			Assert.Equal(new Vector3(1000, 1, 1100), b.transform.position);
			o.Where(new Vector3(1010, 1, 1100));
			p.Until(() => b.transform.position.x > 1000.5f, "the glide");
			Assert.True(b.transform.position.x < 1009.5f);
			p.Until(() => b.transform.position.x > 1009.9f, "the glide's end");
		}
	}

	[Fact]
	public void KeysAndMouseMoveTurnJumpAndStayInTheWorld() {
		using (Play p = new Play()) {
			goodyScript g = Stand(p, p.Join());
			for (int i = 0; i < 150; i++) {
				float dt = i % 3 == 0 ? 0.07f : 0.004f;
				Host.Frame(dt);
				System.Threading.Thread.Sleep((int)(dt * 1000));
			}
			Assert.InRange(g.transform.position.y, 0.99999f, 1.00001f);
			p.Press("w", 15);
			Assert.True(g.transform.position.z > Spot.z + 1);
			Host.MouseX = 10;
			p.Frames(1);
			Assert.Equal(30, g.rot.y, 2);
			p.Press("space", 4);
			Assert.True(g.transform.position.y > 2);
			g.transform.position = new Vector3(900, 1, 1450);
			p.Frames(1);
			Assert.True(g.transform.position.z <= 1420.01f);
		}
	}

	[Fact]
	public void DoorsOpenNearAPlayerAndForTheOthers() {
		using (Play p = new Play()) {
			Other o = p.Other();
			goodyScript g = p.Join();
			doorScript a = GameObject.Find("DoorA").GetComponent<doorScript>(), b = GameObject.Find("DoorB").GetComponent<doorScript>();
			g.transform.position = new Vector3(1027, 1, 1072.5f);
			p.Frames(2);
			Assert.Equal("opening", Play.Field(a, "pDoorState"));
			Assert.True(a.gameObject.GetComponentInChildren<Collider>().isTrigger);
			p.Until(() => o.Got(106) != null, "the door's news");
			Assert.Equal("DoorA", o.Got(106)["door"]);
			g.transform.position = Spot;
			Play.SetField(a, "pDoorTimer", 3.9f);
			p.Frames(5);
			Assert.Equal("closed", Play.Field(a, "pDoorState"));
			Assert.False(a.gameObject.GetComponentInChildren<Collider>().isTrigger);
			o.Send(106, "door", "DoorB");
			p.Until(() => (string)Play.Field(b, "pDoorState") == "opening", "the other's door");
		}
	}

	[Fact]
	public void WeaponsAreChosenReloadedAndAimed() {
		using (Play p = new Play()) {
			goodyScript g = Stand(p, p.Join());
			gunScript gun = (gunScript)Play.Field(g, "pGunScript");
			p.Press("1", 2);
			Assert.Equal(0, g.pWeapon);
			Assert.Equal("ppistolmesh", gun.GetComponent<MeshFilter>().mesh.name);
			Assert.Equal("pPistolNoise", gun.GetComponent<AudioSource>().clip.name);
			Assert.Contains("Sound pPistolSound from reloadsound", p.Out.ToString());
			Ammo(g, "pFulls")[0] = 2;
			p.Press("r", 1);
			Assert.Equal(8, Ammo(g, "pFulls")[0]);
			Assert.Equal(48, Ammo(g, "pLoaded")[0]);
			p.Press("3", 2);
			foreach (int i in new[] { 0, 2 }) Ammo(g, "pFulls")[i] = Ammo(g, "pLoaded")[i] = 0;
			Fire(p, g, () => g.pWeapon != 2);
			Assert.Equal(0, g.pWeapon);
			p.Click(Host.Drawn.First(d => d.Contains("\"dragunov:")).Split('"')[1]);
			Assert.Equal(5, g.pWeapon);
			p.Press("left shift", 10);
			Assert.True(p.Shows("Texture \"pSniperTex\""));
			Assert.True(goodyScript.gCam.GetComponent<Camera>().fieldOfView < 35);
			Ammo(g, "pFulls")[4] = 0;
			p.Press("5", 2);
			Assert.Equal(1, Ammo(g, "pFulls")[4]);
			Assert.Equal("pRPGSound", Play.All<reloadsoundscript>().Last().GetComponent<AudioSource>().clip.name);
			GameObject rocket = gun.transform.Find("muzzle").gameObject;
			Assert.True(rocket.active);
			Fire(p, g, () => p.Out.ToString().Contains("Sound pRPGNoise from gun"));
			p.Frames(10);
			Assert.False(rocket.active);
			p.Frames(15);
			Assert.True(rocket.active);
		}
	}

	[Fact]
	public void ShotsLeaveDecalsAndHurtTheOtherPlayer() {
		using (Play p = new Play()) {
			Other o = p.Other();
			goodyScript g = Stand(p, p.Join());
			baddyScript b = p.Baddy(o, Spot + new Vector3(0, 0, 10));
			Fire(p, g, () => (int)Play.Field(typeof(goodyScript), "pScore") > 0);
			Assert.Equal(10, (int)Play.Field(typeof(goodyScript), "pScore"));
			Assert.Contains(Play.All<decalScript>(), d => d.pWeapon == "blood");
			p.Until(() => o.Got(93) != null, "the shots");
			Assert.Equal(10, o.Got(93)["" + b.pID]);
			g.transform.position = new Vector3(1010, 1, 1072.5f);
			g.rot = new Vector3(0, -90, 0);
			p.Frames(1);
			int shots = Ammo(g, "pFulls")[2];
			Fire(p, g, () => Ammo(g, "pFulls")[2] < shots);
			Assert.Contains(Play.All<decalScript>(), d => d.pWeapon == "ak47" && d.transform.position.x > 1001.9f);
			for (int i = 0; i < 2; i++) {
				g.Hurt(0, b.pID);
				p.Frames(1);
			}
			Assert.True(p.Shows("HEALTH: 100"));
			o.Send(93, "shots", 1, "" + g.pID, 7);
			p.Until(() => p.Shows("HEALTH: 93"), "the other's hurt");
			Assert.Equal(0, b.pShots);
		}
	}

	[Fact]
	public void GrenadesFlyBounceAndBurst() {
		using (Play p = new Play()) {
			Other o = p.Other();
			goodyScript g = Stand(p, p.Join());
			p.Baddy(o, Spot + new Vector3(0, 0, 50));
			p.Press("4", 1);
			Fire(p, g, () => Play.All<RG6Script>().Length > 0);
			p.Frames(3);
			Assert.False(((gunScript)Play.Field(g, "pGunScript")).transform.Find("muzzle").gameObject.active);
			p.Until(() => o.Got(94) != null, "the grenade's news");
			o.Send(94, "px", "900", "py", "3", "pz", "1020", "rx", "90", "ry", "0", "rz", "0");
			p.Until(() => Play.All<RG6Script>().Any(r => r.pID == o.Actor && r.rigidbody.velocity.y > 0), "the bounce");
			p.Until(() => Play.All<NewExplosionScript>().Any(e => e.pID == o.Actor), "the burst");
			Assert.True(Play.All<ParticleScript>().Length >= 20);
		}
	}

	[Fact]
	public void RocketsFlyStraightAndBurstOnWhatTheyMeet() {
		using (Play p = new Play()) {
			Other o = p.Other();
			goodyScript g = Stand(p, p.Join());
			p.Baddy(o, Spot + new Vector3(0, 0, 50));
			for (int i = 0; i < 6; i++) o.Send(95, "px", "1010", "py", "3", "pz", "1072.5", "rx", "0", "ry", "-90", "rz", "0");
			p.Until(() => Play.All<projectorScript>().Length == 5 && Play.All<RPGScript>().Length == 0, "six bursts on the wall");
			Assert.True(Play.All<PuffScript>().Length > 0);
			Assert.True(Play.All<NewExplosionScript>().All(e => e.transform.position.x > 998 && e.transform.position.x < 1003));
			p.Press("5", 1);
			Fire(p, g, () => Play.All<RPGScript>().Any(r => r.pID == g.pID));
			p.Until(() => o.Got(95) != null, "the rocket's news");
		}
	}

	[Fact]
	public void ExplosionsHurtAndPushByDistance() {
		using (Play p = new Play()) {
			Other o = p.Other();
			goodyScript g = Stand(p, p.Join());
			baddyScript b = p.Baddy(o, Spot + new Vector3(0, 0, 5));
			GameObject e = (GameObject)Object.Instantiate(Resources.Load("explosion"), Spot + new Vector3(4, 0, 0), Quaternion.identity);
			e.GetComponent<NewExplosionScript>().pID = g.pID;
			p.Frames(1);
			Assert.True(p.Shows("HEALTH: 88"));
			Vector3 push = (Vector3)Play.Field(g, "pMom");
			Assert.True(push.x < 0.01f && push != Vector3.zero);
			Assert.True(e.GetComponent<Light>().enabled);
			Assert.Equal(1, (int)Play.Field(typeof(goodyScript), "pScore"));
			p.Frames(7);
			Assert.False(e.GetComponent<Light>().enabled);
			Assert.True(p.Shows("HEALTH: 88"));
		}
	}

	[Fact]
	public void ChatGoesToTheFeedAndStarredToTheOthers() {
		using (Play p = new Play()) {
			Other o = p.Other();
			p.Join();
			p.Until(() => ProfanityScript.CleanRudeness("damn") == "****", "the word list");
			p.Press("t", 1);
			Host.Typed = "you damn fool";
			p.Frames(1);
			p.Press("return", 1);
			Assert.Equal("bob: you damn fool", goodyScript.gFeedback[0]);
			p.Until(() => o.Got(100) != null, "the talk");
			Assert.Equal("bob: you **** fool", o.Got(100)["talk"]);
			p.Click("Chat");
			Host.Typed = "hi";
			p.Click("Send");
			Assert.Equal("bob: hi", goodyScript.gFeedback[0]);
			o.Send(100, "talk", "ivan: hello");
			p.Until(() => goodyScript.gFeedback[0] == "ivan: hello", "the other's talk");
		}
	}

	[Fact]
	public void NamesAreListedAndShownUnderTheCrosshair() {
		using (Play p = new Play()) {
			Other o = p.Other();
			Stand(p, p.Join());
			p.Baddy(o, Spot + new Vector3(0, 0, 10));
			p.Press("m", 2);
			Assert.Equal("ivan, bob", goodyScript.gFeedback[0]);
			Assert.True(p.Shows("Label \"ivan\""));
		}
	}

	[Fact]
	public void DeathShowsTheDeathCameraAndItsChoices() {
		using (Play p = new Play()) {
			Other o = p.Other();
			goodyScript g = Stand(p, p.Join());
			p.Baddy(o, Spot + new Vector3(0, 0, 10));
			o.Send(93, "shots", 1, "" + g.pID, 150);
			p.Until(() => p.Shows("Button \"Re-Play\""), "the death");
			Assert.True(p.Shows("Button \"Disconnect\"") && p.Shows("Button \"Submit\""));
			Assert.True(p.Shows("Label \"" + (int)(float)Play.Field(g, "pDeathCounter") + "\""));
			Assert.Contains(goodyScript.gFeedback, f => f != null && f.EndsWith("thanks to ivan"));
			p.Until(() => o.Got(101) != null, "the death's news");
			Assert.Equal(o.Actor, o.Got(101)["killerid"]);
			float y = goodyScript.gCam.transform.position.y;
			p.Frames(3);
			Assert.True(goodyScript.gCam.transform.position.y < y);
			p.Click("Re-Play");
			Assert.True(p.Shows("HEALTH: 100"));
			p.Press("escape", 2);
			Assert.True(p.Shows("Button \"Re-Play\""));
			Play.SetField(g, "pDeathCounter", 0.01f);
			p.Until(() => p.Shows("Button \"Play\""), "the title after the countdown");
		}
	}

	[Fact]
	public void AnotherPlayersDeathLeavesACorpseAndAPickUp() {
		using (Play p = new Play()) {
			Other o = p.Other();
			goodyScript g = Stand(p, p.Join());
			baddyScript b = p.Baddy(o, Spot + new Vector3(0, 0, 10));
			o.Send(101, "killerid", g.pID);
			p.Until(() => b == null, "the other's death");
			Assert.Equal("ivan is redder than ever, thanks to bob", goodyScript.gFeedback[0]);
			Assert.Single(Play.All<CorpseScript>());
			Assert.Single(Play.All<pickUpScript>());
			int loaded = Ammo(g, "pLoaded")[0];
			g.transform.position = Spot + new Vector3(0, 0, 6);
			p.Frames(2);
			Assert.Empty(Play.All<pickUpScript>());
			Assert.Contains("You've picked up pistol ammo", goodyScript.gFeedback);
			Assert.True(Ammo(g, "pLoaded")[0] + Ammo(g, "pFulls")[0] > loaded);
		}
	}

	[Fact]
	public void SubmitPostsTheScoreAndOpensTheHeroesPage() {
		using (Play p = new Play()) {
			goodyScript g = p.Join("hero");
			goodyScript.UpdateScore(40);
			p.Press("escape", 2);
			p.Click("Submit");
			p.Until(() => p.Out.ToString().Contains("/gameheroes.php?game="), "the heroes page");
			p.Until(() => p.Shows("Button \"Play\""), "the title");
			string url = p.Out.ToString().Split('\n').First(l => l.Contains("/gameheroes.php")).Trim();
			string page = new HttpClient().GetStringAsync("http://127.0.0.1:" + Play.WebPort + url.Substring(url.IndexOf("/gameheroes.php"))).Result;
			Assert.Contains("<li>hero 40</li>", page);
		}
	}

	[Fact]
	public void CheatChecksEndTheGame() {
		using (Play p = new Play()) {
			Other o = p.Other();
			goodyScript g = p.Join();
			o.Send(104, "cheatid", g.pID + 1);
			p.Frames(10);
			Assert.True(g != null);
			o.Send(104, "cheatid", g.pID);
			p.Until(() => p.Shows("Button \"Play\""), "the kick");
			g = p.Join();
			Play.SetField(typeof(goodyScript), "pLives", 500);
			p.Until(() => p.Shows("Button \"Play\""), "the health check");
			g = p.Join();
			for (int i = 0; i < 320; i++) Host.Frame(1 / 30f);
			p.Until(() => p.Shows("Button \"Play\""), "the server-time check");
		}
	}

	[Fact]
	public void LeavingReturnsToTheTitleAndTheOthersDropTheSoldier() {
		using (Play p = new Play()) {
			Other o = p.Other();
			goodyScript g = p.Join();
			baddyScript b = p.Baddy(o, Spot);
			o.Peer.OpLeave();
			p.Until(() => b == null, "the other's leaving");
			p.Press("escape", 2);
			p.Click("Disconnect");
			p.Until(() => p.Shows("Button \"Play\""), "the title");
			Assert.True(g == null);
		}
	}

	static void Touch(Play p, float x, float y, float dx, int frames) {
		for (int i = 0; i < frames; i++) {
			Host.Touches.Add(new Touch { position = new Vector2(x, y), deltaPosition = new Vector2(dx, 0) });
			p.Frames(1);
		}
	}

	[Fact]
	public void AndroidTouchesMoveLookFireJumpAndZoom() {
		using (Play p = new Play(android: true)) {
			goodyScript g = Stand(p, p.Join());
			Touch(p, 140, 230, 0, 15);
			Assert.True(g.transform.position.z > Spot.z + 1);
			Touch(p, 400, 300, 10, 1);
			Assert.Equal(10, g.rot.y, 2);
			Touch(p, 760, 270, 0, 1);
			Assert.True((bool)Play.Field(g, "pAimTog"));
			int shots = Ammo(g, "pFulls")[2];
			for (int i = 0; i < 60 && Ammo(g, "pFulls")[2] == shots; i++) Touch(p, 710, 90, 0, 1);
			Assert.True(Ammo(g, "pFulls")[2] < shots);
			Touch(p, 140, 140, 0, 4);
			Assert.True(g.transform.position.y > 2);
			int particles = Play.All<ParticleScript>().Length;
			GameObject e = (GameObject)Object.Instantiate(Resources.Load("explosion"), Spot + new Vector3(50, 0, 0), Quaternion.identity);
			p.Frames(2);
			Assert.Equal(particles + 5, Play.All<ParticleScript>().Length);
			Assert.Null(e.GetComponent<Light>());
		}
	}

	[Fact]
	public void TheOlderExplosionHurtsByDistanceAndPutsOutItsLight() {
		using (Play p = new Play()) {
			Other o = p.Other();
			goodyScript g = Stand(p, p.Join());
			p.Baddy(o, Spot + new Vector3(0, 0, 10));
			GameObject e = new GameObject("boom");
			e.transform.position = Spot + new Vector3(9, 0, 0);
			explosionScript x = e.AddComponent<explosionScript>();
			x.pLight = e.AddComponent<Light>();
			x.pID = g.pID;
			p.Frames(1);
			Assert.True(p.Shows("HEALTH: 88"));
			Assert.Equal(1, (int)Play.Field(typeof(goodyScript), "pScore"));
			Assert.True(x.pLight.enabled);
			p.Frames(6);
			Assert.False(x.pLight.enabled);
			Assert.True(p.Shows("HEALTH: 88"));
			Assert.Equal(1, (int)Play.Field(typeof(goodyScript), "pScore"));
		}
	}

	[Fact]
	public void EffectsFadeSlowDownAndGo() {
		using (Play p = new Play()) {
			GameObject corpse = (GameObject)Object.Instantiate(Resources.Load("corpse"), new Vector3(0, 50, 0), Quaternion.identity);
			Rigidbody bone = (Rigidbody)corpse.GetComponentsInChildren(typeof(Rigidbody), true)[0];
			bone.velocity = new Vector3(10, 0, 0);
			Object.Instantiate(Resources.Load("explosion"), Vector3.zero, Quaternion.identity);
			Object.Instantiate(Resources.Load("puff"), Vector3.zero, Quaternion.identity);
			GameObject blood = (GameObject)Object.Instantiate(Resources.Load("decal"), Vector3.zero, Quaternion.identity);
			blood.GetComponent<decalScript>().pWeapon = "blood";
			pickUpScript.ResetPickUps();
			pickUpScript.NewPickUp(Vector3.zero, 1);
			p.Frames(2);
			Assert.InRange(bone.velocity.x, 9, 9.99f);
			Assert.Single(Play.All<TimedDestroyScript>());
			Material[] faded = Play.All<Renderer>().Where(r => r.GetComponent<pickUpScript>() == null && r.GetComponent<TimedDestroyScript>() == null).Select(r => r.sharedMaterial).ToArray();
			foreach (Material m in faded) Assert.True(m.GetColor("_Color").a < 1, m.name);
			for (int i = 0; i < 1800; i++) Host.Frame(1 / 30f);
			Assert.Empty(Play.All<Renderer>());
			Assert.All(faded, m => Assert.True(m == null));
			Assert.Single(Play.All<CorpseScript>());
		}
	}
}
