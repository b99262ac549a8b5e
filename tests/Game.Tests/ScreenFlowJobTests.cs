// Screen jobs that need no view from another scene: the cheat menu behind its two-corner gate (Cheat), the ending
// credits played once from the wave end's button (Ending, UIButton), the profile select (UIDataSelect) and the warning dialog (WarningDialog).
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ScreenFlowJobTests : EngineTest, IDisposable
	{
		string m_loaded;

		public ScreenFlowJobTests()
		{
			EngineHost.SceneLoaded += OnSceneLoaded;
			NetworkRequestUtils.UsingNetworkData = false;
		}

		public new void Dispose()
		{
			EngineHost.SceneLoaded -= OnSceneLoaded;
			NetworkRequestUtils.UsingNetworkData = true;
			Global.isJustWin = false;
			base.Dispose();
		}

		void OnSceneLoaded(string name)
		{
			if (m_loaded == null) m_loaded = name;
		}

		static void Press(float x, float y)
		{
			EngineHost.SetTouches(new Touch { position = new Vector2(x, y), phase = TouchPhase.Began });
			EngineHost.Step();
			EngineHost.SetTouches();
		}

		static void Click(string button)
		{
			EngineHost.ClickGUIButton(button);
			EngineHost.Step();
		}

		[Fact]
		public void CheatMenuOpensAfterBothTopCornersArePressedAndItsButtonsChangeTheProfile()
		{
			PlayerInfo player = RulesJobTests.StartOffline();
			new GameObject("Cheat").AddComponent<Cheat>();
			Cheat.isCheat = false;
			int gold = player.GetRealGold();
			int gems = player.GetRealSilicon();
			int wave = player.GetWaveLevel();

			// One corner is not enough.
			Press(100, 100);
			Click("Add Asset");
			Assert.Equal(gold, player.GetRealGold());

			Press(Screen.width - 100, 100);
			Click("Add Asset");
			Assert.Equal(gold + 5000000, player.GetRealGold());
			Assert.Equal(gems + 50000, player.GetRealSilicon());
			Click("Unlock Level");
			Assert.Equal(70, player.GetWaveLevel());
			Click("Relock Level");
			Assert.Equal(wave, player.GetWaveLevel());

			// Both corners again close it.
			Press(Screen.width - 100, 100);
			Press(100, 100);
			Click("Clear Money");
			Assert.Equal(gold + 5000000, player.GetRealGold());
		}

		[Fact]
		public void EndingIsPlayedOnceFromTheWaveEndAfterTheLastWaveWithItsThreeCreditsThenGoesOnByTheTappedButton()
		{
			PlayerInfo player = RulesJobTests.StartOffline();
			player.SetWaveLevel(Global.MAX_LEVEL_DOUBLE);
			Global.SelectedWave = Global.MAX_LEVEL_DOUBLE;
			Global.isJustWin = true;
			Assert.True(Ending.NeedShowEnding());

			// The wave end's play-on button, as UIGameManager.StartWaveEnd types it: the ending is marked seen and loads
			// first.
			UIButton playOn = new GameObject("RetryButton").AddComponent<UIButton>();
			playOn.m_buttonType = UIButton.ButtonType.WAVE_END_NEXT;
			Assert.True(playOn.Click());
			Assert.False(Ending.NeedShowEnding());
			Assert.Equal(Global.EndingSceneName, UILoading.LOAD_SCENE);
			EngineHost.Step();
			m_loaded = null;

			// The ending scene's object and the children the script looks up.
			GameObject scene = new GameObject("Ending");
			GameObject endingText = new GameObject("EndingText");
			endingText.transform.parent = scene.transform;
			SpriteText text = endingText.AddComponent<SpriteText>();
			endingText.AddComponent<EZScreenPlacement>();
			GameObject logo = new GameObject("GameLogo");
			logo.transform.parent = scene.transform;
			logo.AddComponent<EZScreenPlacement>();
			scene.AddComponent<Ending>();

			// Eight seconds (240 frames) each, then the wave, as the button chose.
			foreach (int id in new[] { 282, 283, 116 })
			{
				string credit = DataTables.GetTextDataByID(id, Global.LanguageType);
				Assert.True(EngineHost.RunUntil(() => text.Text == credit, 30));
				EngineHost.Step(220);
				Assert.Equal(credit, text.Text);
			}
			Assert.Null(m_loaded);
			Assert.True(EngineHost.RunUntil(() => m_loaded != null, 30));
			Assert.Equal(Global.WaveName, UILoading.LOAD_SCENE);
			Assert.Equal(Global.MAX_LEVEL_DOUBLE, Global.SelectedWave);
		}

		[Fact]
		public void ProfileSelectClearsAllDataAndStartsANewProfileInTheStore()
		{
			new GameObject("DataTables").AddComponent<DataTables>();
			DataCache.SaveUuid("a1b2c3");
			new GameObject("UIDataSelect").AddComponent<UIDataSelect>();
			EngineHost.Step();

			Click("Clear All Data");
			DataCache.LoadUuid();
			Assert.Equal(string.Empty, DataCache.CurrentUuid);

			// Continue has no profile to list: only BACK answers.
			Click("Continue");
			Click("New Star");
			Click("Star");
			Assert.Null(m_loaded);
			Click("BACK");

			Click("New Star");
			Click("Star");
			EngineHost.Step();
			Assert.Equal(Global.ShopSceneName, m_loaded);
			Assert.Equal("NewGcUserName", DataCache.m_curGcUser);
		}

		// A script that the dialog's buttons call.
		class Receiver : MonoBehaviour
		{
			public readonly List<string> Calls = new List<string>();
			void Pressed(string param) { Calls.Add(param); }
			void Back() { Calls.Add("back"); }
		}

		[Fact]
		public void WarningDialogShowsType1AndType2AndItsButtonsCallTheirTargets()
		{
			new GameObject("UIManager").AddComponent<UIManager>();
			Receiver target = new GameObject("Target").AddComponent<Receiver>();
			WarningDialog dialog = WarningDialog.Active;
			Transform t = dialog.transform;
			UIButton button = t.FindChild("Button").GetComponent<UIButton>();

			// Type1: its text; the button calls the target with its parameter, the close button hides and calls back.
			dialog.ShowWarningDialogType1("first", target, "Pressed", "one", "Back");
			Assert.True(dialog.IsShowing);
			Assert.True(t.FindChild("Type1").gameObject.activeSelf);
			Assert.False(t.FindChild("Type2").gameObject.activeSelf);
			Assert.Equal("first", t.FindChild("Type1/Text_Description").GetComponent<SpriteText>().Text);
			button.Click();
			t.FindChild("ReturnButton").GetComponent<UIButton>().Click();
			Assert.False(dialog.IsShowing);
			EngineHost.Step();
			Assert.Equal(new[] { "one", "back" }, target.Calls);

			// With no method the button just closes it.
			dialog.ShowWarningDialogType1("second", target);
			button.Click();
			Assert.False(dialog.IsShowing);

			// Type2: title, name, description and an icon slot; hidden without the call back, the slot goes.
			dialog.ShowWarningDialogType2("title", WarningDialog.IconType.Currency, "Hard_6", "5", "name", "desc", target, "Pressed", "two", "Back");
			Assert.True(dialog.IsShowing);
			Assert.False(t.FindChild("Type1").gameObject.activeSelf);
			Assert.True(t.FindChild("Type2").gameObject.activeSelf);
			Assert.Equal("title", t.FindChild("Type2/Text_Title").GetComponent<SpriteText>().Text);
			Assert.Equal("name", t.FindChild("Type2/Text_Name").GetComponent<SpriteText>().Text);
			Assert.Equal("desc", t.FindChild("Type2/Text_Description").GetComponent<SpriteText>().Text);
			Assert.NotNull(t.FindChild("Type2/Icon(Clone)"));
			button.Click();
			dialog.HideWarningDialog(false);
			EngineHost.Step();
			Assert.False(dialog.IsShowing);
			Assert.Null(t.FindChild("Type2/Icon(Clone)"));
			Assert.Equal(new[] { "one", "back", "two" }, target.Calls);
		}
	}
}
