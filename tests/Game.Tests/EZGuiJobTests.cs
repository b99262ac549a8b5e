// Jobs of the game's EZ GUI scripts on the EZ GUI replacement.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EZGuiJobTests : EngineTest
	{
		/// <summary>
		/// The panel's Bg sprite and Text child are in place before MessageManger is added, and one
		/// Step lets it start.
		/// </summary>
		static GameObject MessageBar()
		{
			GameObject bar = new GameObject("MessageBar");
			bar.AddComponent<UIPanel>();
			GameObject bg = new GameObject("Bg");
			bg.AddComponent<PackedSprite>();
			bg.transform.parent = bar.transform;
			GameObject text = new GameObject("Text");
			text.AddComponent<SpriteText>();
			text.transform.parent = bar.transform;
			bar.AddComponent<MessageManger>();
			EngineHost.Step();
			return bar;
		}

		[Fact]
		public void MessageBarShowsEachMessageInTurnForFourSeconds()
		{
			GameObject bar = MessageBar();
			// The background is stretched to the full screen width and 50 high.
			Assert.Equal(new Vector2(Screen.width, 50), bar.transform.FindChild("Bg").GetComponent<PackedSprite>().PixelSize);
			UIPanel panel = bar.GetComponent<UIPanel>();
			SpriteText text = bar.transform.FindChild("Text").GetComponent<SpriteText>();

			MessageManger.AddNewInfo("first");
			// The empty message is skipped: "second" follows "first" directly.
			MessageManger.AddNewInfo("");
			MessageManger.AddNewInfo("second");
			EngineHost.Step();
			Assert.Equal("first", text.Text);
			Assert.True(panel.IsShowing);

			// 90 frames is 3 s, still within the first message's four seconds. "second" must show
			// within 3 s more, and the panel then hides within 6 s.
			EngineHost.Step(30 * 3);
			Assert.Equal("first", text.Text);
			Assert.True(EngineHost.RunUntil(() => text.Text == "second", 30 * 3));
			Assert.True(EngineHost.RunUntil(() => !panel.IsShowing && !panel.IsTransitioning, 30 * 6));
			EngineHost.Step(30);
			// Hiding leaves the last text in place.
			Assert.Equal("second", text.Text);
		}

		[Fact]
		public void OnlyTheFirstMessageBarTakesMessages()
		{
			GameObject first = MessageBar();
			MessageBar();
			Assert.Same(first.GetComponent<MessageManger>(), MessageManger.Active);
			Object.Destroy(first);
			EngineHost.Step();
			// Destroying the active bar clears Active, and a message sent after that must not
			// throw.
			Assert.True(MessageManger.Active == null);
			MessageManger.AddNewInfo("dropped");
		}
	}
}
