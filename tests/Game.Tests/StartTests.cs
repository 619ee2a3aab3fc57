/*
 * Boots against the harness server and checks the first screens: the login request and the stores
 * filled from its reply, the loading screen counting up to 100 and closing, and the connecting
 * overlay while a request is pending.
 */
using System.Collections.Generic;
using System.Linq;
using FC;
using FC.UI;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	// Start, loading and connecting.
	public class StartTests
	{
		[Fact]
		public void StartLogsInFillsTheStoresAndShowsLoading()
		{
			using var game = new GameHarness();
			game.Boot();
			Assert.Equal("player1", (string)game.server.bodies[0]["data"]["account"]);
			Assert.Equal("1", GameStateLogin.world);
			Assert.Equal(5, PlayerInfoUtil.level);
			Assert.Equal("Gems", StringUtil.GetString("common.gems"));
			Assert.Equal("en", Player.Find("loading/language_id").GetComponent<UILabel>().text);
			Assert.NotNull(Player.Find("loading/ID_Progress"));
		}

		[Fact]
		public void LoadingRisesToFullAndCloses()
		{
			using var game = new GameHarness();
			game.Boot();
			UILabel text = Player.Find("loading/ID_ProgressText").GetComponent<UILabel>();
			GameStateLoading.progress = 1;
			var shown = new List<int>();
			game.RunUntil(() =>
			{
				// Samples the percent label each frame; the samples must never fall and must end
				// at 100.
				shown.Add(int.Parse(text.text.TrimEnd('%')));
				return Player.Find("loading") == null;
			});
			Assert.Equal(100, shown.Last());
			Assert.Equal(shown.OrderBy(n => n), shown);
			Assert.False(GameStateLoading.isLoadingShow);
		}

		[Fact]
		public void ConnectingShowsWhileARequestIsUnderWay()
		{
			using var game = new GameHarness();
			game.Boot();
			Facade.Instance.SendRequest(Facade.Instance.GetRequest("ping"));
			// The overlay appears as soon as the request is sent, before any frame runs.
			Assert.NotNull(Player.Find("connecting"));
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			Assert.Null(Player.Find("connecting"));
			Assert.Contains("ping", game.server.requests);
		}
	}
}
