// Jobs that run on the engine stand-in through the game's own scripts: frame loop, components, destruction.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EngineJobTests : EngineTest
	{
		[Fact]
		public void DropFliesToItsTargetThenRemovesItself()
		{
			GameObject target = new GameObject("Player");
			// The target is 5 units from the drop at the origin. At speed 10 and 30 frames a
			// second, each frame moves 10/30, so the first Step covers about 0.333.
			target.transform.position = new Vector3(3, 0, 4);
			GameObject drop = new GameObject("HpDrop");
			DropHpAi ai = drop.AddComponent<DropHpAi>();
			ai.Target = target;
			ai.m_speed = 10f;

			EngineHost.Step();
			Assert.Equal(10f / 30f, drop.transform.position.magnitude, 3);

			// 5 units at 0.333 a frame takes about 15 frames, inside the 30 allowed. On arrival
			// the drop gets an EffectAutoDestruct, and it must be within one frame's step of the
			// target.
			Assert.True(EngineHost.RunUntil(() => drop.GetComponent<EffectAutoDestruct>() != null, 30));
			Assert.True((target.transform.position - drop.transform.position).magnitude <= 10f / 30f);
			Assert.True(EngineHost.RunUntil(() => drop == null, 10));
			// Removing the drop must leave its target alive.
			Assert.True(target != null);
		}

		[Fact]
		public void DropWhoseTargetIsGoneFadesAway()
		{
			GameObject target = new GameObject("Player");
			GameObject drop = new GameObject("HpDrop");
			drop.AddComponent<DropHpAi>().Target = target;
			// The target is destroyed before the drop's first frame; the drop must still remove
			// itself within 10 frames.
			Object.Destroy(target);
			EngineHost.Step();
			Assert.True(target == null);
			Assert.True(EngineHost.RunUntil(() => drop == null, 10));
		}
	
		[Fact]
		public void OneAudioPlayerCarriesMusicAcrossScenesAndMutesEffects()
		{
			new GameObject("Sound").AddComponent<AudioManager>();
			GameObject second = new GameObject("Sound2");
			second.AddComponent<AudioManager>();
			EngineHost.Step(2);
			// Of two AudioManagers, the later one is destroyed within two frames.
			Assert.True(second == null);
			// The object that plays is found by the name AudioManager, not by either scene
			// object's name.
			GameObject player = GameObject.Find("AudioManager");
			AudioSource source = player.GetComponent<AudioSource>();

			AudioClip music = AudioClip.Create("theme", 44100 * 60, 1, 44100, false, false);
			AudioManager.PlayMusic(null, music, 0.5f);
			// A scene load must not stop the music: it keeps playing, looping, at the 0.5 volume
			// it was started with.
			Application.LoadLevel("ShopScene");
			EngineHost.Step();
			Assert.Equal("ShopScene", Application.loadedLevelName);
			Assert.True(source != null && source.isPlaying && source.loop);
			Assert.Equal(0.5f, source.volume);

			source.Stop();
			AudioClip shot = AudioClip.Create("shot", 4410, 1, 44100, false, false);
			// With the listener volume at 0, a sound effect does not start the source; at 1 it
			// does.
			AudioListener.volume = 0;
			AudioManager.PlaySfx(null, shot);
			Assert.False(source.isPlaying);
			AudioListener.volume = 1;
			AudioManager.PlaySfx(null, shot);
			Assert.True(source.isPlaying);
		}
	}
}
