// The start's scenes and prefabs: each scene is built the way its scene file would be, from the game's
// real classes. Serialized fields are filled by rule: a controller the scene holds gets that instance, a
// component on the same object gets that component, another component field gets a child object named
// after the field carrying that component, and a prefab field gets the prefab of that name. Art is blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GAF.Core;
using PathologicalGames;
using UnityEngine;

public static class Scenes
{
	// Fields the scripts fill at run time: left empty.
	static readonly HashSet<string> Runtime = new HashSet<string> {
		"Tile.swf", "Tile.lavaParticle", "GameController.playerDead", "GameController.loadOverlay", "buttonPress.buttonParticles",
		"Unit.SWF", "Unit.bombBurnParticle", "DrawRope.hookUnit",
	};
	// Children a list or array field gets; three where not named.
	static readonly Dictionary<string, int> Counts = new Dictionary<string, int> {
		{ "units", 11 }, { "unitTexts", 11 }, { "unitDesc", 11 }, { "holderChains", 2 },
	};
	// Game components that a scene or prefab holds as a child of their owner rather than as a controller.
	static readonly Type[] ChildParts = { typeof(SortingLayerExposed), typeof(ResultItemController) };

	// The prefab of each prefab field, by the field's name: its root components.
	static readonly Dictionary<string, Type[]> PrefabFields = new Dictionary<string, Type[]> {
		{ "ContinuePrefab", new[] { typeof(ContinueMenuController) } },
		{ "SettingsMenuPrefab", new[] { typeof(SettingsMenuController) } },
		{ "LoginMenuPrefab", new[] { typeof(LoginMenuController) } },
		{ "UnlockMenuPrefab", new[] { typeof(UnlockMenuController) } },
		{ "UsernameMenuPrefab", new[] { typeof(UsernameMenuController) } },
		{ "dailyResultMenuPrefab", new[] { typeof(DailyResultMenuController) } },
		{ "ErrorMenuPrefab", new[] { typeof(DailyErrorController) } },
		{ "resultItemPrefab", new[] { typeof(ResultItemController) } },
		{ "MenuParticlePrefab", new[] { typeof(ParticleSystem), typeof(SortingLayerExposed), typeof(ButtonParticleController) } },
		{ "buttonParticlesPrefab", new[] { typeof(ParticleSystem), typeof(SortingLayerExposed), typeof(ButtonParticleController) } },
		{ "OverlayPrefab", new[] { typeof(MeshRenderer), typeof(tk2dSlicedSprite) } },
		{ "overlayPrefab", new[] { typeof(MeshRenderer), typeof(tk2dSlicedSprite) } },
		{ "retryMenuPrefab", new[] { typeof(RetryMenuController) } },
		{ "resultMenuPrefab", new[] { typeof(ResultMenuController) } },
		{ "LoginRequestMenuPrefab", new[] { typeof(LoginRequestMenuController) } },
		{ "OdyseeMenuPrafab", new[] { typeof(OdyseeMenuController) } },
	};

	static readonly Type[] Particle = { typeof(ParticleSystem), typeof(SortingLayerExposed), typeof(DespawnParticleAfterTime) };
	static readonly Type[] Clip = { typeof(GAFMovieClip) };
	// The pool "Pool" of GameScene: name, root components, named children carrying a GAF clip.
	static readonly (string name, Type[] root, string[] clips)[] PoolEntries = {
		("Tile", new[] { typeof(Tile) }, null),
		("Unit", new[] { typeof(Unit) }, null),
		("player", Clip, new[] { "_ANIM_clip" }),
		("meleeAnim", Clip, new[] { "anim_clip" }), ("rangedAnim", Clip, new[] { "anim_clip" }), ("bombAnim", Clip, new[] { "anim_clip" }),
		("pushAnim", Clip, new[] { "anim_clip" }), ("flyingAnim", Clip, new[] { "anim_clip" }), ("hookAnim", Clip, new[] { "anim_clip" }),
		("blockerAnim", Clip, new[] { "anim_clip" }), ("leaperAnim", Clip, new[] { "anim_clip" }), ("wallerAnim", Clip, new[] { "anim_clip" }),
		("obstructorAnim", Clip, new[] { "anim_clip" }),
		("mimicAnimation", Clip, new[] { "anim_clip", "flyingAbility_clip", "abilityInactive_clip", "activeAbility_clip", "headAbility_clip", "shieldAbility_clip" }),
		("lava", Clip, null),
		("drown", Clip, new[] { "Drown_Anim_clip", "arm_clip" }),
		("lavaParticle", new[] { typeof(ParticleSystem), typeof(SortingLayerExposed) }, null),
		("bombBurnParticle", new[] { typeof(ParticleSystem), typeof(SortingLayerExposed) }, null),
		("leapParticle", Particle, null), ("stunParticle", Particle, null), ("bloodParticle", Particle, null), ("bombParticle", Particle, null),
		("runeParticle", Particle, null), ("teleportParticle", Particle, null), ("moveParticleup", Particle, null),
		("moveParticledown", Particle, null), ("moveParticleleft", Particle, null), ("moveParticleright", Particle, null),
		("chest", new[] { typeof(MeshRenderer), typeof(tk2dSprite) }, null),
		("playerDead", new[] { typeof(MeshRenderer), typeof(tk2dSprite) }, null),
		("Floater", new[] { typeof(Floater) }, null),
		("bloodFloater", new[] { typeof(BloodFloaterController) }, null),
		("ChainScoreFloater", new[] { typeof(ChainScoreFloaterController) }, null),
		("ButtonParticles", new[] { typeof(ParticleSystem), typeof(SortingLayerExposed) }, null),
		("MenuParticles", new[] { typeof(ParticleSystem), typeof(SortingLayerExposed), typeof(MenuParticleController) }, null),
		("PauseMenu", new[] { typeof(PauseMenuController) }, null),
		("TextBubble", new[] { typeof(TextBubble) }, null),
		("TutorialArrow", new[] { typeof(TutorialArrow) }, null),
		("Rope", new[] { typeof(DrawRope) }, null),
	};

	static Dictionary<Type, Component> held;
	static Dictionary<string, GameObject> prefabs;

	public static void Register()
	{
		Engine.RegisterScene("Splash", () => Build(Cam(), Obj("AndroidBackButtonController", typeof(AndroidBackButtonController)),
			Obj("SaveStateManager", typeof(SaveStateManager)), Obj("HighscoreAchievementManager", typeof(HighscoreAchievementManager)),
			Obj("PurchaseManager", typeof(PurchaseManager)), Obj("SplashController", typeof(SplashController))));
		Engine.RegisterScene("MainScene", () => {
			GameObject main = Obj("MainController", typeof(MainController));
			Build(() => {
				foreach (tk2dUIItem button in main.GetComponentsInChildren<tk2dUIItem>(true))
				{
					button.gameObject.tag = "button";
					button.gameObject.AddComponent<MeshRenderer>();
					Wire(button.gameObject.AddComponent<buttonPress>());
				}
			}, Cam(), Obj("OverlayController", typeof(OverlayController)), Obj("StartAnimationController", typeof(StartAnimationController)),
				Obj("DailyController", typeof(DailyController)), main);
		});
		Engine.RegisterScene("HelpScene", () => Build(Cam(), Obj("OverlayController", typeof(OverlayController)), Obj("HelpController", typeof(HelpController))));
		Engine.RegisterScene("TrophyScene", () => Build(Cam(), Obj("OverlayController", typeof(OverlayController)),
			Obj("TrophyController", typeof(TrophyController), typeof(AndroidHighscoreManager))));
		Engine.RegisterScene("GameScene", () => {
			GameObject pool = Obj("Pool", typeof(SpawnPool));
			GameObject ui = Obj("UIController", typeof(UIController));
			Build(() => {
				// The HUD's layout: the pause button at the top, the action buttons in a row at the bottom (dash off screen until the shield is thrown).
				string[] row = { "restartButton", "shieldButton", "hookButton", "throwButton", "leapButton" };
				for (int i = 0; i < row.Length; i++)
					ui.transform.Find(row[i]).localPosition = i == 0 ? new Vector3(500, 1000, 0) : new Vector3(-640 + 256 * i, -1000, 0);
				ui.transform.Find("dashButton").localPosition = new Vector3(-3000, -1000, 0);
				foreach (tk2dUIItem button in ui.GetComponentsInChildren<tk2dUIItem>(true)) button.gameObject.tag = "button";
				SpawnPool spawnPool = pool.GetComponent<SpawnPool>();
				spawnPool.poolName = "Pool";
				foreach (var entry in PoolEntries)
				{
					GameObject prefab = Prefab(entry.name, entry.root);
					foreach (string clip in entry.clips ?? new string[0]) Child(prefab, clip, typeof(GAFMovieClip));
					// The last floor's chest carries its particle (LevelController, GameStateCreator look it up).
					if (entry.name == "chest") Child(prefab, "chestParticle", typeof(SortingLayerExposed));
					// A tile's collider is off until a leap offers the tile (Tile.ToggleSelectionSprite).
					if (entry.name == "Tile") prefab.GetComponent<Tile>().boxCollider.enabled = false;
					spawnPool.AddPrefab(prefab.transform);
				}
			}, Cam(), Obj("GameController", typeof(GameController), typeof(GameStateCreator)),
				Obj("LevelController", typeof(LevelController), typeof(LevelParts)), Obj("SpawnController", typeof(SpawnController)),
				ui, Obj("InteractionController", typeof(InteractionController)),
				Obj("MovePreviewController", typeof(MovePreviewController)), Obj("LayerManager", typeof(LayerManager)),
				Obj("OverlayController", typeof(OverlayController)), Obj("TutorialController", typeof(TutorialController)), pool);
		});
	}

	static GameObject Cam() { return Obj("Main Camera", typeof(Camera), typeof(tk2dCamera), typeof(cameraResize)); }

	/// A scene object, inactive until the whole scene is wired, so that no Awake runs early.
	static GameObject Obj(string name, params Type[] components)
	{
		GameObject o = new GameObject(name);
		o.SetActive(false);
		foreach (Type t in components) o.AddComponent(t);
		return o;
	}

	static void Build(params GameObject[] roots) { Build(null, roots); }

	static void Build(Action extra, params GameObject[] roots)
	{
		held = new Dictionary<Type, Component>();
		prefabs = new Dictionary<string, GameObject>();
		foreach (Component c in roots.SelectMany(r => r.GetComponents<Component>()).Where(c => !(c is Transform)))
			for (Type t = c.GetType(); t != typeof(Component) && !held.ContainsKey(t); t = t.BaseType) held[t] = c;
		foreach (Component c in roots.SelectMany(r => r.GetComponents<Component>())) Wire(c);
		extra?.Invoke();
		foreach (GameObject r in roots) r.SetActive(true);
	}

	static GameObject Prefab(string name, Type[] components)
	{
		GameObject o = Engine.CreatePrefab(name);
		foreach (Type t in components) o.AddComponent(t);
		foreach (Component c in o.GetComponents<Component>()) Wire(c);
		return o;
	}

	static GameObject Child(GameObject owner, string name, Type t)
	{
		GameObject o = new GameObject(name);
		o.transform.SetParent(owner.transform, false);
		if (typeof(tk2dBaseSprite).IsAssignableFrom(t) || t == typeof(tk2dTextMesh)) o.AddComponent<MeshRenderer>();
		if (t == typeof(tk2dUIItem) || t == typeof(tk2dUIScrollableArea)) o.AddComponent<BoxCollider>();
		if (t != typeof(Transform)) Wire(o.AddComponent(t));
		return o;
	}

	/// Fills the serialized fields of a game component that nothing has set.
	static void Wire(Component c)
	{
		Type type = c.GetType();
		if (type.Assembly != typeof(GameController).Assembly) return;
		// Buttons first: a field named after a button (okButtonText, shieldButtonSprite) is a child of it.
		foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(f => f.FieldType != typeof(tk2dUIItem)))
		{
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
			if (Runtime.Contains(type.Name + "." + f.Name)) continue;
			object now = f.GetValue(c);
			if (now is UnityEngine.Object u ? u != null : now != null && !(now is IList l && l.Count == 0)) continue;
			Type ft = f.FieldType;
			Type element = ft.IsArray && ft.GetArrayRank() == 1 ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
			if (ft == typeof(GameObject))
			{
				if (PrefabFields.TryGetValue(f.Name, out Type[] roots))
				{
					if (!prefabs.TryGetValue(f.Name, out GameObject p)) p = prefabs[f.Name] = Prefab(f.Name, roots);
					f.SetValue(c, p);
				}
			}
			else if (typeof(Component).IsAssignableFrom(ft))
			{
				Component button = type.GetFields().Where(b => b.FieldType == typeof(tk2dUIItem) && b.Name != f.Name && f.Name.StartsWith(b.Name))
					.Select(b => (Component)b.GetValue(c)).FirstOrDefault(b => b != null);
				f.SetValue(c, Part(button ?? c, f.Name, ft));
			}
			else if (element != null)
			{
				// As Unity deserializes it, a list is never null; lists of art get their children.
				bool art = typeof(Component).IsAssignableFrom(element) && !held.ContainsKey(element) && (element.Assembly != type.Assembly || ChildParts.Contains(element));
				int n = !art ? 0 : Counts.TryGetValue(f.Name, out int k) ? k : 3;
				Array parts = Array.CreateInstance(element, n);
				for (int i = 0; i < n; i++) parts.SetValue(Part(c, f.Name + i, element), i);
				if (ft.IsArray) f.SetValue(c, parts);
				else f.SetValue(c, Activator.CreateInstance(ft, parts));
			}
		}
	}

	static Component Part(Component owner, string name, Type t)
	{
		if (held.TryGetValue(t, out Component c)) return c;
		// A scroll list's content is a child holding the rows (DailyResultMenuController hides it on close).
		Component own = t == typeof(Transform) && name == "content" ? null : owner.GetComponent(t);
		if (own != null) return own;
		if (t.Assembly == typeof(GameController).Assembly && !ChildParts.Contains(t)) return null;
		GameObject child = Child(owner.gameObject, name, t);
		return t == typeof(Transform) ? child.transform : child.GetComponent(t);
	}
}
