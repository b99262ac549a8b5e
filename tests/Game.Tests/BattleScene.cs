// Test helper: the battle scene the battle tests build (an offline wave with its level, HUD, characters and missions).
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public abstract class BattleScene : EngineTest
	{
		protected LevelInfo level;
		protected UIGameManager ui;
		protected GameObject prefabs;

		// A wave scene, offline, as the level has it once its characters are made; or, given the scene to load, as the
		// level makes them itself from the shipped content (the player's gunner, the wave's spawners and missions).
		protected void Scene(string loadScene = null)
		{
			Global.IsNetWork = false;
			NetworkRequestUtils.UsingNetworkData = false;
			Global.SelectedWave = 1;
			Global.isJustWin = Global.isJustLose = false;
			LevelInfo.ClearGainGlod();
			// Prefabs: objects kept out of the live scene, cloned live by Instantiate.
			prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			new GameObject("DataTables").AddComponent<DataTables>();
			DataCache.LoadGameDataList();
			new GameObject("DataCache").AddComponent<DataCache>().LoadPlayerInfo();

			level = Scenes.Level();
			GameObject levelObject = level.gameObject;
			UILoading.LOAD_SCENE = loadScene ?? string.Empty;
			if (loadScene != null)
			{
				UICharacterSelect.SelectCharacterType = Global.CharIndex.Gunner;
				level.m_UserSelectChararcterNum = true;
				new GameObject("EnemyPool").AddComponent<EnemyPool>();
				// The level's ground, which the pathfinder's grid covers.
				new GameObject("AstarPath").AddComponent<AstarPath>().levelBounds = new Bounds(new Vector3(3, 0, 0), new Vector3(40, 2, 50));
			}
			levelObject.SetActive(true);
			if (loadScene == null)
			{
				LevelInfo.Active = level;
				LevelInfo.m_createDone = true;
			}

			// The HUD's views are not here: its Start stays off, the rest of it works.
			ui = new GameObject("UIGameManager").AddComponent<UIGameManager>();
			ui.enabled = false;
			UIGameManager.Active = ui;
			GameObject number = Prefab("DamageNumber");
			number.AddComponent<EZScreenPlacement>();
			new GameObject("Text").AddComponent<SpriteText>().transform.parent = number.transform;
			ui.m_criticalDamagePrefab = number;
			ui.EnableAllSkillAndItem();
			// Not a perfect wave: the wave-clear banner is one of the absent views.
			LevelInfo.SetPerfectLevelFailed();
		}

		protected GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = prefabs.transform;
			return go;
		}

		protected T Prefab<T>(string name) where T : Component
		{
			return Prefab(name).AddComponent<T>();
		}

		protected Actor Character(Vector3 pos)
		{
			GameObject go = new GameObject("Gunner");
			go.SetActive(false);
			go.tag = Global.CHARACTER_TAG;
			go.transform.position = pos;
			Actor actor = go.AddComponent<Actor>();
			actor.m_characterType = Global.CharIndex.Gunner;
			actor.m_hp = 100;
			actor.m_attackPower = 10;
			actor.m_meshPrefab = Prefab("GirlMesh");
			go.AddComponent<CapsuleCollider>();
			go.AddComponent<AIFollow>();
			// The player's AI stays off: these fights are dealt by hand, and the character stands.
			go.AddComponent<Gunner>().enabled = false;
			go.SetActive(true);
			actor.Hitpoint = actor.m_hp;
			level.m_currentCharObjects.Add(go);
			level.m_currentCharActors.Add(actor);
			level.m_myActor = actor;
			return actor;
		}

		protected MissionManager Missions(Mission.MissionType type, bool success, out Mission mission)
		{
			GameObject go = new GameObject("MissionManager");
			go.SetActive(false);
			MissionManager manager = go.AddComponent<MissionManager>();
			GameObject[] set = { new GameObject(type.ToString()) };
			mission = set[0].AddComponent<Mission>();
			mission.m_type = type;
			manager.m_successSet1 = success ? set : new GameObject[0];
			manager.m_loseSet1 = success ? new GameObject[0] : set;
			manager.m_successSet2 = manager.m_successSet3 = manager.m_loseSet2 = manager.m_loseSet3 = new GameObject[0];
			go.SetActive(true);
			return manager;
		}

		protected void NoScriptFailed()
		{
			Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Exception]"));
		}

		protected static T Child<T>(Transform parent, string path) where T : Component
		{
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			int cut = path.LastIndexOf('/');
			go.transform.parent = cut < 0 ? parent : parent.FindChild(path.Substring(0, cut));
			return go.AddComponent<T>();
		}
	}
}
