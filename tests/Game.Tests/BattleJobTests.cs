// Battle jobs: Spawner sends its enemies (pooled, new, looping); Enemy targets, dies, is counted, drops coins, fades
// and goes; CollectAi brings the coins in; Mission + MissionManager win (all killed) and lose (all characters dead);
// the Buff family (Buff.AddBuff via Actor.AddBuff, stun and its expiry, boss immunity, absorb shield, poison); Item use;
// wave 1 and the endless run from the shipped battle content of Resources/.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test calls Scene() first, which sets up the offline level, the HUD and the inactive
	/// Prefabs holder that the helpers below fill; frames are stepped at 30 a second, as FightFor's
	/// seconds * 30 shows.
	/// </summary>
	public class BattleJobTests : BattleScene
	{
		/// <summary>
		/// Builds an enemy template under the inactive Prefabs object, so it stays out of play
		/// until a spawner clones it; hp and drop vary per test, and boss switches the name, the
		/// character type and m_isBoss together.
		/// </summary>
		GameObject EnemyPrefab(int hp, int drop, bool boss = false)
		{
			GameObject go = Prefab(boss ? "PanzerBoss" : "Panzer");
			go.tag = Global.ENEMY_TAG;
			Actor actor = go.AddComponent<Actor>();
			actor.m_characterType = boss ? Global.CharIndex.RocketLauncherBoss : Global.CharIndex.LaserLauncher;
			actor.m_hp = hp;
			actor.m_moveSpeed = 2;
			actor.m_rotationSpeed = 10;
			actor.m_attackRadius = 3;
			actor.m_defence = 0;
			// One second of fade-out: the first test still sees FadeOut 10 frames after the kill
			// and then waits up to 30 frames for the object to go.
			actor.m_fadeOutTime = 1;
			actor.m_meshPrefab = Prefab("PanzerMesh");
			go.AddComponent<CapsuleCollider>();
			go.AddComponent<AIFollow>();
			GunPanzer ai = go.AddComponent<GunPanzer>();
			ai.m_drop = drop;
			ai.m_isBoss = boss;
			ai.m_moveDamageProportion = 1;
			return go;
		}

		/// <summary>
		/// enemies and numbers are parallel: numbers[i] enemies of enemies[i]. The object stays
		/// inactive while its fields are set, because Unity defers a component's Awake on an
		/// inactive object until it is activated.
		/// </summary>
		Spawner SpawnerOf(GameObject[] enemies, int[] numbers, bool loop, float startDelay = 0.5f)
		{
			GameObject go = new GameObject("Spawner");
			go.SetActive(false);
			go.tag = Global.SPAWNER_TAG;
			Spawner spawner = go.AddComponent<Spawner>();
			spawner.m_enemyPrefabs = enemies;
			spawner.m_enemyNumber = numbers;
			spawner.m_loop = loop;
			spawner.m_startDelay = startDelay;
			// One second between enemies: in the first test the second enemy comes neither within
			// the 20 frames after the first, nor later than 15 frames after that.
			spawner.m_spawnInterval = 1;
			go.SetActive(true);
			return spawner;
		}

		[Fact]
		public void PooledEnemiesComeOneAnIntervalWalkInAndTheirKillsCoinsAndCountWinTheWave()
		{
			Scene();
			Actor gunner = Character(new Vector3(12, 0, 0));
			Spawner spawner = SpawnerOf(new GameObject[] { EnemyPrefab(50, 3) }, new int[] { 2 }, false);
			// The pool is made after the spawner, and the one Step below runs before the pool is
			// read.
			new GameObject("EnemyPool").AddComponent<EnemyPool>();
			GameObject pack = new GameObject("UserPack");
			pack.AddComponent<UserPack>().m_coinPrefab = Prefab<CollectAi>("Coin").gameObject;
			ui.InitProgressBar();
			Mission killAll;
			Missions(Mission.MissionType.KILL_ALL_ENEMY, true, out killAll);

			EngineHost.Step();
			// A snapshot of the pooled objects for enemy slot 0, in order, so later changes to the
			// pool's own list cannot shift the expected order.
			List<GameObject> pool = new List<GameObject>(EnemyPool.Active.EnemyInPool[spawner][0]);
			// With the default 0.5 s start delay, the first enemy is due after about 15 frames,
			// inside the 30 allowed.
			Assert.True(EngineHost.RunUntil(() => level.m_currentEnemyObjects.Count == 1, 30));
			GameObject first = level.m_currentEnemyObjects[0];
			Actor firstActor = first.GetComponent<Actor>();
			Assert.Same(pool[0], first);
			Assert.True(first.activeSelf);
			Assert.Same(firstActor, level.m_currentEnemyActors[0]);
			// This distance is the baseline. After 30 more frames at m_moveSpeed 2, the enemy must
			// have closed by more than 1.5 units.
			float distance = (gunner.transform.position - first.transform.position).magnitude;

			EngineHost.Step(20);
			Assert.Single(level.m_currentEnemyObjects);
			Assert.True(EngineHost.RunUntil(() => level.m_currentEnemyObjects.Count == 2, 15));
			Assert.Same(pool[1], level.m_currentEnemyObjects[1]);
			EngineHost.Step(30);
			Assert.True((gunner.transform.position - first.transform.position).magnitude < distance - 1.5f);

			// 1000 is far above the 50 hp. The death is applied within this call: the state, both
			// kill counters and the removal from the live lists are all checked before any frame
			// runs.
			firstActor.OnApplyDamage(1000);
			Assert.Equal(Actor.State.Die, firstActor.ActorState);
			Assert.Equal(1, level.EnemyKillNum);
			Assert.Equal(1, ui.killedEnemyNum);
			Assert.DoesNotContain(first, level.m_currentEnemyObjects);
			Assert.DoesNotContain(firstActor, level.m_currentEnemyActors);
			// A self-exploding enemy is told to die again by its weapon: not counted twice.
			first.GetComponent<Enemy>().Die();
			Assert.Equal(1, level.EnemyKillNum);
			// A drop of 3 gives one collectable, not three: the gold check below expects 3 from
			// this single coin.
			Assert.Single(level.m_currentCollectableObjects);
			GameObject coin = level.m_currentCollectableObjects[0];
			Vector3 dropped = coin.transform.position;

			// The enemy fades out for m_fadeOutTime (1 s) and goes; the coin lies for 0.5 s.
			EngineHost.Step(10);
			// Unity's overloaded == makes a destroyed object compare equal to null, so this checks
			// the enemy still exists during its fade.
			Assert.True(first != null);
			Assert.Equal(Actor.State.FadeOut, firstActor.ActorState);
			Assert.Equal(dropped, coin.transform.position);
			Assert.True(EngineHost.RunUntil(() => first == null, 30));
			// Then the coin flies to the player's character and credits its gold.
			Assert.True(EngineHost.RunUntil(() => coin == null, 60));
			Assert.Equal(3, LevelInfo.GetGainGold());
			Assert.Empty(level.m_currentCollectableObjects);
			// The second pooled enemy is still alive, so the kill-all mission is not yet done.
			Assert.Equal(Mission.MissionState.InProgress, killAll.State);

			// The first enemy was removed from the lists, so the second is now at index 0.
			level.m_currentEnemyActors[0].OnApplyDamage(1000);
			Assert.Equal(2, level.EnemyKillNum);
			// The mission state is checked only after a frame; the kill alone is not asserted to
			// change it.
			EngineHost.Step();
			Assert.Equal(Mission.MissionState.Accomplished, killAll.State);
			// The win flag may lag a frame or two, and winning is expected to pause the game.
			Assert.True(EngineHost.RunUntil(() => Global.isJustWin, 2));
			Assert.True(LevelInfo.GAME_PAUSE);
			NoScriptFailed();
		}

		[Fact]
		public void LoopingSpawnerMakesNewEnemiesAndSendsTheNextRoundOnlyWhenTheLastIsDead()
		{
			Scene();
			Character(new Vector3(20, 0, 0));
			// No EnemyPool: every enemy is made from its prefab. The empty slot is passed over.
			SpawnerOf(new GameObject[] { null, EnemyPrefab(50, 0) }, new int[] { 3, 2 }, true, 0);

			// With no start delay and a 1 s interval, the two enemies come at frames 0 and about
			// 30, inside the 40 allowed.
			Assert.True(EngineHost.RunUntil(() => level.m_currentEnemyObjects.Count == 2, 40));
			List<GameObject> round = new List<GameObject>(level.m_currentEnemyObjects);
			foreach (GameObject enemy in round)
			{
				Assert.True(enemy.activeInHierarchy);
				Assert.NotNull(enemy.transform.FindChild(Global.MESH_CHILD_NAME));
			}
			// Two seconds more with both alive: the looping spawner must not send another round
			// while the last one lives.
			EngineHost.Step(60);
			Assert.Equal(2, level.m_currentEnemyObjects.Count);

			round[0].GetComponent<Actor>().OnApplyDamage(1000);
			EngineHost.Step(60);
			// One survivor still holds back the next round.
			Assert.Single(level.m_currentEnemyObjects);

			round[1].GetComponent<Actor>().OnApplyDamage(1000);
			Assert.True(EngineHost.RunUntil(() => level.m_currentEnemyObjects.Count == 2, 80));
			// The new round's objects are not the dead ones reused; they are fresh clones from the
			// prefab.
			Assert.DoesNotContain(level.m_currentEnemyObjects[0], round);
			NoScriptFailed();
		}

		[Fact]
		public void BuffsStunUntilTheirTimeShieldsAbsorbTheirPoolAndPoisonTicks()
		{
			Scene();
			Character(new Vector3(30, 0, 0));
			// One of each, so the spawn order puts the grunt at index 0 and the boss at index 1.
			SpawnerOf(new GameObject[] { EnemyPrefab(1000, 0), EnemyPrefab(1000, 0, true) }, new int[] { 1, 1 }, false, 0);
			Assert.True(EngineHost.RunUntil(() => level.m_currentEnemyObjects.Count == 2, 40));
			Actor grunt = level.m_currentEnemyActors[0];
			Actor boss = level.m_currentEnemyActors[1];
			EngineHost.Step(10);

			Buff stunPrefab = Prefab<Buff>("Stun");
			stunPrefab.m_buffCare = Buff.BuffCareEnum.DIZZY;
			// A one-second stun, that is 30 frames.
			stunPrefab.BuffTime = 1;
			GameObject go = null;
			float[] param = new float[Global.CARE_PARAM_NUM];
			// A null caster is accepted. The returned instance is the one BuffCare then reports
			// for DIZZY; go and param are only outputs of that query.
			Buff stun = Buff.AddBuff(stunPrefab.gameObject, null, grunt.gameObject);
			Assert.Same(stun, grunt.BuffCare(Buff.BuffCareEnum.DIZZY, ref go, ref param));
			// A boss holds the stun but pays it no heed.
			Assert.NotNull(Buff.AddBuff(stunPrefab.gameObject, null, boss.gameObject));
			EngineHost.Step();
			Vector3 gruntAt = grunt.transform.position, bossAt = boss.transform.position;
			// 1 + 19 = 20 frames, still inside the 30-frame stun: the grunt has not moved, while
			// the immune boss has.
			EngineHost.Step(19);
			Assert.Equal(gruntAt, grunt.transform.position);
			Assert.NotEqual(bossAt, boss.transform.position);
			Assert.NotNull(grunt.BuffCare(Buff.BuffCareEnum.DIZZY, ref go, ref param));
			// 20 + 11 = 31 frames, past the one-second stun: the buff no longer answers and its
			// object is destroyed.
			EngineHost.Step(11);
			Assert.Null(grunt.BuffCare(Buff.BuffCareEnum.DIZZY, ref go, ref param));
			Assert.True(stun == null);
			// An actor that cannot be stunned refuses the buff.
			grunt.m_canDizzy = false;
			Assert.Null(Buff.AddBuff(stunPrefab.gameObject, null, grunt.gameObject));

			// A 30 shield takes 20 of a first hit of 20, the last 10 of the second, and then is gone.
			AbsorbDamageBuff shieldPrefab = Prefab<AbsorbDamageBuff>("Shield");
			shieldPrefab.SetMaxAbsorbDamage(30);
			// The grunt is both caster and target of its own shield.
			Buff shield = Buff.AddBuff(shieldPrefab.gameObject, grunt.gameObject, grunt.gameObject);
			grunt.OnApplyDamage(20);
			Assert.Equal(1000, grunt.Hitpoint);
			grunt.OnApplyDamage(20);
			Assert.Equal(990, grunt.Hitpoint);
			// The emptied shield's object is only gone after a frame, as Unity's Destroy takes
			// effect at the frame's end.
			EngineHost.Step();
			Assert.True(shield == null);
			// With the shield gone, the full 20 lands: 990 to 970.
			grunt.OnApplyDamage(20);
			Assert.Equal(970, grunt.Hitpoint);

			// Poison: 10% of 100 every 0.5 s for 1.6 s.
			ChangeAttrIntervalPoisonBuff poisonPrefab = Prefab<ChangeAttrIntervalPoisonBuff>("Poison");
			poisonPrefab.m_actorAtkPow = 100;
			poisonPrefab.m_damagePercent = 10;
			poisonPrefab.m_damageInterval = 0.5f;
			poisonPrefab.BuffTime = 1.6f;
			Buff poison = Buff.AddBuff(poisonPrefab.gameObject, null, grunt.gameObject);
			// 16 frames is just past 0.5 s: one tick of 10, 970 to 960.
			EngineHost.Step(16);
			Assert.Equal(960, grunt.Hitpoint);
			// After 76 frames there are three ticks in all (970 to 940), consistent with ticks at
			// 0.5, 1.0 and 1.5 s inside the 1.6 s buff; then the poison object is gone.
			EngineHost.Step(60);
			Assert.Equal(940, grunt.Hitpoint);
			Assert.True(poison == null);
			NoScriptFailed();
		}

		[Fact]
		public void UsingAnItemSpendsOneAndPutsItsBuffOnTheCharacterOrHealsIt()
		{
			Scene();
			Actor gunner = Character(Vector3.zero);
			AttributeBuff rage = Prefab<AttributeBuff>("Rage");
			// Half again of the gunner's base attack of 10: the test expects 15 once the buff is
			// on.
			rage.m_AttackPercentFix = 0.5f;
			Item adrenaline = Prefab<Item>("Adrenaline");
			adrenaline.m_type = Item.ItemType.ADRENALINE;
			adrenaline.UI_NAME = "ItemAdrenaline";
			adrenaline.m_num = 2;
			adrenaline.m_buffPrefab = rage.gameObject;
			Item magnet = Prefab<Item>("Magnet");
			magnet.m_type = Item.ItemType.AUTO_PICKUP;
			magnet.UI_NAME = "ItemMagnet";
			magnet.m_num = 1;
			magnet.m_isPassive = true;
			magnet.m_careParam = 5;
			Item kit = Prefab<Item>("MediKit");
			kit.m_type = Item.ItemType.MEDI_KIT;
			kit.UI_NAME = "ItemMediKit";
			kit.m_num = 1;
			GameObject pack = new GameObject("UserPack");
			// The pack is filled while inactive and then activated. Its item list is indexed by
			// the ItemType value cast to int, with room for 9 types.
			pack.SetActive(false);
			UserPack userPack = pack.AddComponent<UserPack>();
			userPack.m_ItemListPerfab = new GameObject[9];
			userPack.m_ItemListPerfab[(int)Item.ItemType.ADRENALINE] = adrenaline.gameObject;
			userPack.m_ItemListPerfab[(int)Item.ItemType.AUTO_PICKUP] = magnet.gameObject;
			userPack.m_ItemListPerfab[(int)Item.ItemType.MEDI_KIT] = kit.gameObject;
			pack.SetActive(true);
			EngineHost.Step();
			Assert.Equal(10, gunner.GetActorAttr(Attribute.AttributeEnum.AttackPower));

			// Items are used by their UI_NAME; each use takes one from m_num.
			ui.UseItem("ItemAdrenaline");
			Assert.Equal(1, UserPack.GetItem("ItemAdrenaline").GetItemNum());
			Assert.Equal(15, gunner.GetActorAttr(Attribute.AttributeEnum.AttackPower));
			ui.UseItem("ItemAdrenaline");
			// With none left, UserItem reports false and the count stays at 0.
			Assert.False(UserPack.UserItem(Item.ItemType.ADRENALINE, gunner.gameObject));
			Assert.Equal(0, UserPack.GetItem("ItemAdrenaline").GetItemNum());

			// A medical kit heals by its table row.
			gunner.Hitpoint = 20;
			ui.UseItem("ItemMediKit");
			// 20 to 70: the kit heals 50 here.
			Assert.Equal(70, gunner.Hitpoint);

			// A passive item is never used up; it answers its care while held.
			ui.UseItem("ItemMagnet");
			Assert.False(UserPack.UserItem(Item.ItemType.AUTO_PICKUP, gunner.gameObject));
			Assert.Equal(1, UserPack.GetItem("ItemMagnet").GetItemNum());
			float[] param = new float[1];
			Assert.True(UserPack.IsItemCare(Item.ItemCareEnum.AUTO_PICKUP, ref param));
			// The one-slot array receives the magnet's m_careParam of 5.
			Assert.Equal(5, param[0]);
			NoScriptFailed();
		}

		[Fact]
		public void EnemiesGoForTheNearestLivingCharacterAndTheWaveIsLostWhenNoneIsLeft()
		{
			Scene();
			// With m_createDone false and no characters yet, an empty character list must not
			// count as all dead.
			LevelInfo.m_createDone = false;
			Mission allDead;
			Missions(Mission.MissionType.ALL_CHARACTER_DIE, false, out allDead);
			EngineHost.Step();
			// Before the characters are made the list is empty too: no loss yet.
			Assert.Equal(Mission.MissionState.InProgress, allDead.State);

			// Enemies start near the origin, where the spawner stands: the near character is 10
			// units away along x, the far one 14 along z.
			Actor near = Character(new Vector3(10, 0, 0));
			Actor far = Character(new Vector3(0, 0, 14));
			LevelInfo.m_createDone = true;
			SpawnerOf(new GameObject[] { EnemyPrefab(50, 0) }, new int[] { 1 }, false, 0);
			Assert.True(EngineHost.RunUntil(() => level.m_currentEnemyObjects.Count == 1, 40));
			Actor enemy = level.m_currentEnemyActors[0];
			EngineHost.Step(10);
			// x > 8 means the enemy is heading for the near character.
			Assert.True(enemy.TargetMovePosition.x > 8);

			near.OnApplyDamage(1000);
			// A dead character leaves the level's list at once, and the next target becomes the
			// far one (z > 12).
			Assert.DoesNotContain(near.gameObject, level.m_currentCharObjects);
			EngineHost.Step(10);
			Assert.True(enemy.TargetMovePosition.z > 12);
			Assert.Equal(Mission.MissionState.InProgress, allDead.State);

			far.OnApplyDamage(1000);
			EngineHost.Step();
			// The loss is checked after a frame, and its flag within two more.
			Assert.Equal(Mission.MissionState.Failed, allDead.State);
			Assert.True(EngineHost.RunUntil(() => Global.isJustLose, 2));
			NoScriptFailed();
		}

		[Fact]
		public void InANetworkGameAnEnemyDownedWithNoAttackerRecordedDies()
		{
			Scene();
			Character(new Vector3(12, 0, 0));
			SpawnerOf(new GameObject[] { EnemyPrefab(50, 0) }, new int[] { 1 }, false, 0);
			Assert.True(EngineHost.RunUntil(() => level.m_currentEnemyObjects.Count == 1, 40));
			Actor enemy = level.m_currentEnemyActors[0];
			EngineHost.Step();

			// A blow no character is recorded for, on a networked game's host.
			Global.IsNetWork = true;
			enemy.OnApplyDamage(1000);
			// The flag is put back straight after the hit; Scene also clears it for the next test.
			Global.IsNetWork = false;
			Assert.Equal(Actor.State.Die, enemy.ActorState);
			NoScriptFailed();
		}

		[Fact]
		public void MissionWonInTheFrameItTimesOutEndsAsAWin()
		{
			Scene();
			Character(new Vector3(12, 0, 0));
			GameObject go = new GameObject("MissionManager");
			go.SetActive(false);
			MissionManager manager = go.AddComponent<MissionManager>();
			Mission survive = new GameObject("Survive").AddComponent<Mission>();
			survive.m_type = Mission.MissionType.SURVIVE_TIME;
			Mission timeOut = new GameObject("TimeOut").AddComponent<Mission>();
			timeOut.m_type = Mission.MissionType.TIME_OUT;
			// Survive and time-out both run one second, so both end in the same frame.
			survive.m_time = timeOut.m_time = 1;
			manager.m_successSet1 = new GameObject[] { survive.gameObject };
			manager.m_loseSet1 = new GameObject[] { timeOut.gameObject };
			manager.m_successSet2 = manager.m_successSet3 = manager.m_loseSet2 = manager.m_loseSet3 = new GameObject[0];
			go.SetActive(true);

			// Allows up to 90 frames. The 3 extra frames check that the win stays and that no loss
			// is set afterwards.
			Assert.True(EngineHost.RunUntil(() => Global.isJustWin || Global.isJustLose, 90));
			EngineHost.Step(3);
			Assert.True(Global.isJustWin);
			Assert.False(Global.isJustLose);
			NoScriptFailed();
		}

		// The player steers the hero to the nearest enemy, as the joystick does, and lets the hero's AI fight.
		void FightFor(Actor hero, Func<bool> done, int seconds)
		{
			CharacterAi ai = hero.GetComponent<CharacterAi>();
			// The loop stops after seconds * 30 frames, once done() holds, or when the hero is
			// destroyed (Unity's bool conversion of a dead object is false).
			for (int frame = 0; frame < seconds * 30 && hero && !done(); frame++)
			{
				Vector3 way = Vector3.zero;
				foreach (Actor enemy in level.m_currentEnemyActors)
				{
					Vector3 to = enemy.transform.position - hero.transform.position;
					// Enemies below y -100 are skipped. A zero vector means nothing has been
					// picked yet; otherwise the smaller squared distance wins.
					if (enemy.transform.position.y > -100 && (way == Vector3.zero || to.sqrMagnitude < way.sqrMagnitude))
					{
						way = to;
					}
				}
				way.y = 0;
				// Within 4 units of the enemy the steering stops and the AI fights. Otherwise each
				// frame asks for one frame's worth of MoveSpeed along the flat direction.
				way = way.magnitude > 4 ? way.normalized * Time.deltaTime * hero.GetActorAttr(Attribute.AttributeEnum.MoveSpeed) : Vector3.zero;
				// The world direction (x, z) is written into the AI's speed as (-z, x).
				ai.m_speed = new Vector2(-way.z, way.x);
				EngineHost.Step();
			}
		}

		[Fact]
		public void WaveOneFromTheShippedContentMakesTheHeroFromItsTemplateSpawnsItsEnemiesAndIsWonByFighting()
		{
			Scene(Global.WaveName);
			// Three frames let the loaded level make its hero and spawners from the shipped
			// content.
			EngineHost.Step(3);
			Actor hero = Assert.Single(level.m_currentCharActors);
			Assert.Equal(Global.CharIndex.Gunner, hero.m_characterType);
			Assert.Equal("girl_A_Rifle_1", hero.GetEquip(Actor.EquipEnum.Weapon).name);
			Assert.NotNull(hero.transform.FindChild(Global.MESH_CHILD_NAME));
			Assert.NotNull(MissionManager.Active);
			ui.InitProgressBar();
			// Wave 1 is expected to hold five enemies; the win below needs all five killed.
			Assert.Equal(5, ui.totalEnemyNum);
			float full = hero.Hitpoint;

			FightFor(hero, () => Global.isJustWin || Global.isJustLose, 60);
			Assert.True(Global.isJustWin);
			Assert.Equal(5, level.EnemyKillNum);
			Assert.True(hero.Hitpoint < full);
			NoScriptFailed();
		}

		[Fact]
		public void EndlessRunSendsTheNextShippedWaveOnceTheLastIsFoughtOff()
		{
			Scene("Scene2");
			EndlessLevel endless = new GameObject("EndlessLevel").AddComponent<EndlessLevel>();
			EngineHost.Step(3);
			Actor hero = Assert.Single(level.m_currentCharActors);
			Assert.Equal(1, endless.CurrentWave);
			// CurrentWave starts at 1, with the first wave's spawner cloned from its shipped
			// template.
			Assert.Equal("wave1(Clone)", endless.m_currentSpawner.name);

			FightFor(hero, () => endless.CurrentWave == 2, 60);
			Assert.Equal(2, endless.CurrentWave);
			Assert.Equal("wave2(Clone)", endless.m_currentSpawner.name);
			// The endless kill count is kept on the hero's CharacterAi, and the next wave's
			// enemies must arrive within 90 frames.
			Assert.Equal(5, hero.GetComponent<CharacterAi>().Endless_EnemyKilledNumber);
			Assert.True(EngineHost.RunUntil(() => level.m_currentEnemyObjects.Count > 0, 90));
			NoScriptFailed();
		}

		[Fact]
		public void MissionResultScreenMarksTheMissionBanksTheGoldAndQuitsToTheShop()
		{
			Scene();
			// Mission index 2 is the one the result screen must mark done for the selected
			// character.
			UIShop.SELECT_MISSION_INDEX = 2;
			new GameObject("MissionLevel").AddComponent<MissionLevel>();
			GameObject screen = new GameObject("WaveEnd");
			// Child finds its parent by the path before the last slash, so each board is made
			// before its own children.
			Child<SpriteText>(screen.transform, "Text_Result");
			Child<SpriteText>(screen.transform, "Text_Gold");
			foreach (string board in new[] { "Player1", "Player2" })
			{
				Child<Transform>(screen.transform, board);
				Child<SpriteText>(screen.transform, board + "/Text_Money");
				Child<SpriteText>(screen.transform, board + "/Text_Combo");
				Child<Transform>(screen.transform, board + "/Perfect");
			}
			Child<Transform>(screen.transform, "Blueprint");
			Child<SpriteText>(screen.transform, "Blueprint/Text_Name");
			Child<UIButton>(screen.transform, "RestartButton");
			MissionLevelEnd end = screen.AddComponent<MissionLevelEnd>();
			UIButton quit = Child<UIButton>(screen.transform, "QuitButton");
			quit.scriptWithMethodToInvoke = end;
			quit.methodToInvoke = "TapQuit";
			// Adding MissionLevelEnd is expected to hide the screen at once.
			Assert.False(screen.activeSelf);
			EngineHost.Step();

			int gold = DataCache.CurrentPlayerInfo.GetRealGold();
			// 40 gold is gained in the level. Activate must bank it on top of the recorded total
			// and reset the level's gain to 0.
			LevelInfo.AddGainGlod(40);
			end.Activate(true);
			Assert.True(screen.activeSelf);
			// A one-player mission hides the second board.
			Assert.False(screen.transform.FindChild("Player2").gameObject.activeSelf);
			Assert.Equal("40", screen.transform.FindChild("Text_Gold").GetComponent<SpriteText>().Text);
			Assert.Equal(gold + 40, DataCache.CurrentPlayerInfo.GetRealGold());
			Assert.Equal(0, LevelInfo.GetGainGold());
			Assert.True(DataCache.CurrentPlayerInfo.GetMissionStatus(UICharacterSelect.SelectCharacterType, 2));

			// Quit loads the loading scene with the shop as the scene to load next.
			Assert.True(quit.Click());
			EngineHost.Step();
			Assert.Equal(Global.LoadSceneName, Application.loadedLevelName);
			Assert.Equal(Global.ShopSceneName, UILoading.LOAD_SCENE);
			NoScriptFailed();
		}
	}
}
