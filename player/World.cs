// The host's part of the game's content: the scenes and prefabs that the scripts expect, built of the real classes, with
// blank placeholders for the art.
using System;
using System.Reflection;
using UnityEngine;

public static class World {
	public static void Build() {
		Screen.resolutions = new Resolution[] {
			new Resolution { width = 640, height = 480 }, new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 }
		};
		GameObject reload = new GameObject("reloadsound");
		// Art fills the new script's empty art fields with named blanks; the AudioSource beside it
		// gets no clip.
		Art(reload.AddComponent<reloadsoundscript>());
		reload.AddComponent<AudioSource>();
		GameObject splat = Blank("splat");
		splat.AddComponent<TimedDestroyScript>().gLifetime = 1;
		GameObject decal = Blank("decal");
		Art(decal.AddComponent<decalScript>()).pSplatPrefab = splat;
		GameObject fire = Blank("fire"), smoke = Blank("smoke"), puff = Blank("puff"), projector = new GameObject("scorch");
		fire.AddComponent<ParticleScript>();
		smoke.AddComponent<ParticleScript>();
		puff.AddComponent<PuffScript>();
		projector.AddComponent<projectorScript>();
		GameObject explosion = new GameObject("explosion");
		NewExplosionScript e = explosion.AddComponent<NewExplosionScript>();
		explosion.AddComponent<Light>().enabled = false;
		e.pFirePrefab = fire;
		e.pSmokePrefab = smoke;
		e.pFirePush = 8;
		e.pSmokePush = 4;
		e.pFireLife = 0.6f;
		e.pSmokeLife = 2;
		e.pFireGravity = -2;
		e.pSmokeGravity = -1;
		e.pFireAmount = 12;
		e.pSmokeAmount = 8;

		// The RG6 gets a solid box with a Rigidbody, while the RPG's larger box is a trigger with
		// none; both share the one explosion prefab.
		GameObject rg6 = new GameObject("RG6");
		rg6.AddComponent<RG6Script>().pExPrefab = explosion;
		rg6.AddComponent<Rigidbody>();
		rg6.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
		GameObject rpg = new GameObject("RPG");
		RPGScript r = rpg.AddComponent<RPGScript>();
		r.pExPrefab = explosion;
		r.pRocketSmokePrefab = puff;
		r.pBoomProjectPrefab = projector;
		BoxCollider rc = rpg.AddComponent<BoxCollider>();
		rc.size = Vector3.one * 0.5f;
		rc.isTrigger = true;
		GameObject pickUp = Blank("pickup");
		pickUp.AddComponent<MeshFilter>();
		Art(pickUp.AddComponent<pickUpScript>());

		GameObject goody = new GameObject("goody");
		goodyScript g = Art(goody.AddComponent<goodyScript>());
		g.pReloadPrefab = reload;
		g.pDecalPrefab = decal;
		Sound(goody, "scream");
		WorldLimitScript w = goody.AddComponent<WorldLimitScript>();
		w.pController = goody.AddComponent<CharacterController>();
		// These limits sit 5 inside the barracks floor. Its centre x 980 and width 800 span x 580
		// to 1380, and its centre z 1126 and depth 600 span z 826 to 1426.
		w.pNorth = 1420;
		w.pSouth = 830;
		w.pEast = 1375;
		w.pWest = 585;
		Gun(goody);

		GameObject corpse = new GameObject("corpse");
		corpse.AddComponent<CorpseScript>();
		// The corpse repeats the baddy's bone names under a Gi child, but each bone here sits at
		// the origin with its own Rigidbody and box.
		GameObject corpseGi = Child(corpse, "Gi", Vector3.zero);
		foreach (string bone in new string[] { "head", "back", "hand" }) {
			GameObject b = Child(corpseGi, bone, Vector3.zero);
			b.AddComponent<Rigidbody>();
			b.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
		}
		GameObject baddy = new GameObject("baddy");
		baddyScript s = baddy.AddComponent<baddyScript>();
		s.gCorpsePrefab = corpse;
		BoxCollider bc = baddy.AddComponent<BoxCollider>();
		// A centre at y 0.75 and a height of 3.5 make the box span y -1 to 2.5 relative to the
		// baddy.
		bc.center = new Vector3(0, 0.75f, 0);
		bc.size = new Vector3(1, 3.5f, 1);
		Sound(baddy, "scream");
		Gun(baddy);
		GameObject gi = Child(baddy, "Gi", Vector3.zero);
		Animation a = gi.AddComponent<Animation>();
		foreach (string clip in new string[] { "running", "idle", "shoot", "notshoot" }) a.AddClip(new AnimationClip(), clip);
		s.pHeadBone = Child(gi, "head", new Vector3(0, 1.5f, 0)).transform;
		s.pBackBone = Child(gi, "back", new Vector3(0, 0.8f, 0)).transform;
		s.pHandBone = Child(gi, "hand", new Vector3(0.4f, 1, 0.3f)).transform;

		// The effects are registered under their object names; the characters, the pickup and the
		// weapons are registered under the paths given below.
		foreach (GameObject p in new GameObject[] { reload, splat, decal, fire, smoke, puff, projector, explosion, corpse })
			Host.AddPrefab(p.name, p);
		Host.AddPrefab("Prefabs/goodyprefab", goody);
		Host.AddPrefab("Prefabs/Baddyprefab", baddy);
		Host.AddPrefab("Prefabs/PickUpPrefab", pickUp);
		Host.AddPrefab("prefabs/RG6Prefab", rg6);
		Host.AddPrefab("prefabs/RPGPrefab", rpg);

		// Each entry maps a level name to the code that builds it. start, which Program loads
		// first, holds only the Photon object.
		Host.Scenes["start"] = () => new GameObject("Photon").AddComponent<usePhoton>();
		Host.Scenes["menu"] = Menu;
		Host.Scenes["barracks"] = Barracks;
	}

	static void Menu() {
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<ScreenshotScript>();
		GameObject menu = new GameObject("Menu");
		Art(menu.AddComponent<titleMenuScript>());
		menu.AddComponent<ProfanityScript>();
		new GameObject("Globe").AddComponent<GlobeScript>();
	}

	// A floor under the nine spawn points, two walls and two doors near the first spawn point.
	static void Barracks() {
		new GameObject("Main Camera").AddComponent<Camera>();
		// The centre at y -5 and the height of 10 put the floor's top at y 0, where the doors
		// stand.
		Box("Floor", new Vector3(980, -5, 1126), new Vector3(800, 10, 600));
		// The first wall runs along z from 1062.5 to 1082.5 at x 1000. The second runs along x
		// from 1011.5 to 1031.5 at z 1095.
		Box("Wall", new Vector3(1000, 2, 1072.5f), new Vector3(4, 4, 20));
		Box("Wall", new Vector3(1021.5f, 2, 1095), new Vector3(20, 4, 4));
		Door("DoorA", new Vector3(1030, 0, 1072.5f));
		Door("DoorB", new Vector3(1030, 0, 1060));
	}

	static void Door(string name, Vector3 position) {
		GameObject door = new GameObject(name);
		door.transform.position = position;
		doorScript d = door.AddComponent<doorScript>();
		d.gCloseEnough = 5;
		d.gOffsetPos = new Vector3(0, 0, 1);
		d.gOffsetRot = new Vector3(0, 90, 0);
		d.gDoorNoise = Sound(door, "door");
		// The panel's offset is half its size in x and y, so it spans local x 0 to 2 and y 0 to 4.
		// One edge is at the door's origin and its base is on the floor.
		BoxCollider c = Child(door, "panel", new Vector3(1, 2, 0)).AddComponent<BoxCollider>();
		c.size = new Vector3(2, 4, 0.5f);
	}

	static GameObject Box(string name, Vector3 position, Vector3 size) {
		GameObject g = new GameObject(name);
		g.transform.position = position;
		g.AddComponent<BoxCollider>().size = size;
		return g;
	}

	static void Gun(GameObject holder) {
		GameObject gun = Child(holder, "gun", Vector3.zero);
		Art(gun.AddComponent<gunScript>());
		gun.AddComponent<MeshFilter>();
		Art(gun.AddComponent<Renderer>());
		Sound(gun, "gun");
		GameObject muzzle = Child(gun, "muzzle", Vector3.zero);
		muzzle.AddComponent<MeshFilter>();
		Art(muzzle.AddComponent<Renderer>());
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition) {
		GameObject g = new GameObject(name);
		// The parent is set first, so localPosition is taken relative to it. Parenting afterwards
		// would keep the world position and change the local one.
		g.transform.parent = parent.transform;
		g.transform.localPosition = localPosition;
		return g;
	}

	static GameObject Blank(string name) {
		GameObject g = new GameObject(name);
		Art(g.AddComponent<Renderer>());
		return g;
	}

	static AudioSource Sound(GameObject g, string clip) {
		AudioSource a = g.AddComponent<AudioSource>();
		a.clip = new AudioClip { name = clip };
		return a;
	}

	// Gives every empty public art field (meshes, materials, textures, clips, skins, and arrays of six of them) a blank
	// placeholder named after the field.
	static T Art<T>(T c) where T : Component {
		// typeof(T) gives the public fields of the type as passed, inherited ones included. For a
		// Renderer that is sharedMaterial, which gets a Material named "sharedMaterial"; material
		// is a property and is not touched.
		foreach (FieldInfo f in typeof(T).GetFields()) {
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			// Fields already set, non-Unity types, and links to GameObjects or Components are
			// skipped; such links, like the prefabs above, are set by hand.
			if (f.GetValue(c) != null || !t.IsSubclassOf(typeof(UnityEngine.Object)) || t == typeof(GameObject) || t.IsSubclassOf(typeof(Component))) continue;
			Func<string, UnityEngine.Object> blank = n => {
				// Texture2D is built 1 by 1 through its sized constructor; every other type is
				// made with its parameterless constructor.
				UnityEngine.Object o = t == typeof(Texture2D) ? new Texture2D(1, 1, TextureFormat.RGB24, false) : (UnityEngine.Object)Activator.CreateInstance(t);
				o.name = n;
				return o;
			};
			if (!f.FieldType.IsArray) {
				f.SetValue(c, blank(f.Name));
				continue;
			}
			// Arrays always get six items named with their index, so a field x gets x0 to x5.
			Array items = Array.CreateInstance(t, 6);
			for (int i = 0; i < 6; i++) items.SetValue(blank(f.Name + i), i);
			f.SetValue(c, items);
		}
		return c;
	}
}
