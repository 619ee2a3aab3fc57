/*
 * Drives the bag screen inside a running game harness and checks both what it shows and what it
 * sends. Each test builds its own harness, opens the bag through the chrome button, clicks UI
 * nodes by path, and then compares label texts and the request bodies that the harness's server
 * recorded. Grid contents and sent bodies are turned into plain strings by two helpers, so the
 * expected values are short literals. Between steps, tests write to data stores such as playerinfo
 * or giftbox to force cases like a full bar or full card slots.
 */
using System.Collections.Generic;
using System.Linq;
using FC;
using FC.State;
using FC.UI;
using UnityEngine;
using UnityPlayer;
using Xunit;
using static Game.Tests.GameHarness;

namespace Game.Tests
{
	// The bag: items tab, use, chests, gift box, back.
	public class InventoryTests
	{
		static void OpenBag(GameHarness game)
		{
			game.Boot();
			// Forces the static loading progress to its end so that the boot can move on to the
			// chrome state. RunUntil then steps until the inventory button exists, because
			// clicking earlier would find no node.
			GameStateLoading.progress = 1;
			game.RunUntil(() => Player.Find("Chrome_Inventory") != null);
			game.Do("click Chrome_Inventory");
		}

		// What each cell of the grid shows: its count, or "-" when empty.
		static string Cells()
		{
			// The list's own Count serves as the next index, so the loop reads item[0], item[1]
			// and so on, and stops at the first index that has no node.
			var cells = new List<string>();
			for (GameObject go; (go = Player.Find("iv_item_root/item[" + cells.Count + "]")) != null; )
			{
				UINode count = go.GetComponent<UINode>().GetUINode("ItemCount");
				// A hidden ItemCount label stands for an empty cell. For example, seven stacks in
				// a 20-slot bag read "3,10,2,2,6,1,2" followed by thirteen "-".
				cells.Add(count.gameObject.activeSelf ? ((UILabel)count).text : "-");
			}
			return string.Join(",", cells);
		}

		static List<string> Sent(GameHarness game, string cmd)
		{
			// Each data object is written with Formatting.None so that it matches compact literals
			// such as {"itemId":"1"}. The list keeps the order in which bodies were sent, and it
			// is empty when the command never went out.
			return game.server.bodies.Where(b => (string)b["cmd"] == cmd).Select(b => b["data"].ToString(Newtonsoft.Json.Formatting.None)).ToList();
		}

		[Fact]
		public void ItemsTabAsksForTheBagAndShowsStacksGoldAndTheSelection()
		{
			using var game = new GameHarness();
			OpenBag(game);
			Assert.Contains("getPrivateInventory", game.server.requests);
			// Seven filled cells and thirteen empty ones make the twenty cells that the "7/20"
			// label counts.
			Assert.Equal("3,10,2,2,6,1,2" + string.Concat(Enumerable.Repeat(",-", 13)), Cells());
			Assert.Equal("7/20", Text("iv_info"));
			Assert.Equal("5000", Text("iv_info_gold"));
			// The selection panel is only built once a cell has been clicked.
			Assert.Null(Player.Find("iv_select_item"));
			game.Do("click iv_item_root/item[1]");
			Assert.Equal("AP Potion", Text("iv_select_name"));
			Assert.Equal("Refills your AP.", Text("iv_select_intro"));
			Assert.Equal("AP Potion", Text("iv_select_item/ItemName"));
		}

		[Theory]
		[InlineData("{\"type\":1,\"subType\":2,\"count\":25}", 5, "10,10,5,-,-", "3/5")]
		[InlineData("{\"type\":1,\"subType\":2,\"count\":10},{\"type\":1,\"subType\":12,\"count\":4}", 2, "10,-", "1/2")]
		[InlineData("{\"type\":1,\"subType\":77,\"count\":150}", 1, "150", "1/1")]
		public void CountsSplitIntoStacksOfTheGdsTableAndPadToTheSlotCount(string assets, int slots, string cells, string bag)
		{
			// Each case's slot count and asset list are placed into the reply that the harness
			// gives for getPrivateInventory. Case one: 25 of subType 2 in 5 slots show as 10,10,5
			// and two empty cells, so 3 of 5 slots are used. Case two: only the 10 of subType 2
			// get a cell, and the subType 12 entry adds no cell and no count. Case three: all 150
			// of subType 77 fit in one cell.
			using var game = new GameHarness("getPrivateInventory",
				"{\"events\":[{\"id\":\"getPrivateInventory\",\"data\":{\"slotDetail\":[{\"slotNum\":" + slots + "}],\"assets\":[" + assets + "]}}]}");
			OpenBag(game);
			Assert.Equal(cells, Cells());
			Assert.Equal(bag, Text("iv_info"));
		}

		[Fact]
		public void UsedSlotsCountEachFullStackAndTheRest()
		{
			using var game = new GameHarness();
			game.Boot();
			// Assets are written straight into the store, with no screen open, so that only the
			// counting is tested.
			GameState.GetDataStore("inventory").SetValue("assets", Newtonsoft.Json.Linq.JArray.Parse("[{\"subType\":2,\"count\":25},{\"subType\":3,\"count\":2}]"));
			// Using the stacks of 10 seen above, 25 of subType 2 fill two full stacks plus a stack
			// of 5, which is 3 slots, and 2 of subType 3 take 1 more, for a total of 4.
			Assert.Equal(4, ItemUtil.GetUsedSlotCount());
		}

		[Fact]
		public void UsingAPotionSendsTheRequestAndAFullBarGivesTheDialog()
		{
			using var game = new GameHarness();
			OpenBag(game);
			game.Do("click iv_item_root/item[0]");
			game.Do("click iv_use_button");
			// The first use sends the first cell's itemId and lowers that cell's count from 3 to
			// 2.
			Assert.Equal(new[] { "{\"itemId\":\"1\"}" }, Sent(game, "inventoryUse"));
			Assert.StartsWith("2,", Cells());
			game.Do("click iv_use_button");
			// The second use sends nothing new, since the list still holds only the first body,
			// and a dialog takes the place of the request.
			Assert.Single(Sent(game, "inventoryUse"));
			Assert.Equal("Your BP is already full.", Text("confirmDialoge/ConfirmDialoge_Desc"));
		}

		[Theory]
		[InlineData(0, false, true)]
		[InlineData(1, true, false)]
		[InlineData(3, false, false)]
		[InlineData(4, false, false)]
		[InlineData(6, false, true)]
		public void OnlyUsableItemsAreSent(int cell, bool apFull, bool sends)
		{
			using var game = new GameHarness();
			OpenBag(game);
			// curAP is set to 20 only for the case where cell 1 should be refused because the bar
			// is full.
			if (apFull) GameState.GetDataStore("playerinfo").SetValue("curAP", 20);
			game.Do("click iv_item_root/item[" + cell + "]");
			game.Do("click iv_use_button");
			// Cells 0 and 6 send a request. Cell 1 sends nothing when AP is full. Cells 3 and 4
			// never send, and they show no dialog either.
			Assert.Equal(sends, Sent(game, "inventoryUse").Count == 1);
			Assert.Equal(apFull, Player.Find("confirmDialoge") != null);
		}

		[Fact]
		public void AChestOpensTheOverlayThatRevealsEachItemOneTapAtATime()
		{
			// The reply to the chest's inventoryUse carries an openChest event with two assets,
			// and the overlay reveals these in that order.
			using var game = new GameHarness("inventoryUse", "{\"events\":[{\"id\":\"openChest\",\"data\":{\"assets\":["
				+ "{\"type\":1,\"subType\":4,\"count\":2},{\"type\":2,\"subType\":12001,\"count\":1}]}}]}");
			OpenBag(game);
			game.Do("click iv_item_root/item[6]");
			game.Do("click iv_use_button");
			Assert.Equal("inventoryeffect", Facade.Instance.stateManager.GetTopStateName());
			Assert.Null(Player.Find("itemroot"));
			Assert.Null(Player.Find("menu"));
			// The box's opening clip is stood in for by sending OnAnimationEnd to boxroot. Until
			// this message arrives, no item is shown.
			game.Do("send boxroot OnAnimationEnd open");
			Assert.Equal("Summon Stone", Text("itemroot/ItemName"));
			Assert.Equal("x2", Text("itemroot/ItemCount"));
			// A tap right after a reveal leaves the same item in place. Only after the 1.1-second
			// wait does the next tap move to the next asset.
			game.Do("click itempanel");
			Assert.Equal("Summon Stone", Text("itemroot/ItemName"));
			Player.Wait(1.1f);
			game.Do("click itempanel");
			Assert.Equal("Cleric", Text("itemroot/ItemName"));
			Player.Wait(1.1f);
			// The tap after the last asset closes the overlay, bringing back the bag grid and the
			// menu.
			game.Do("click itempanel");
			Assert.Equal("inventory", Facade.Instance.stateManager.GetTopStateName());
			Assert.NotNull(Player.Find("iv_item_root"));
			Assert.NotNull(Player.Find("menu/back"));
		}

		[Fact]
		public void GiftBoxShowsTheCountdownAndCollectsOneOrAll()
		{
			using var game = new GameHarness();
			OpenBag(game);
			// The first gift's getTime is set to 3570 seconds before now. After the 1.1-second
			// wait, the countdown reads 167h and 00m.
			GameState.GetDataStore("giftbox").SetValue("gifts[0].getTime", FC.Time.Now - 3600 + 30);
			game.Do("click card_tab_btn");
			// The gift tab has 30 cells, and only the first two are filled at the start.
			Assert.Equal(30, Cells().Split(',').Length);
			Assert.StartsWith("1,1,-", Cells());
			Assert.Equal("Collect", Text("iv_use_text"));
			game.Do("click iv_item_root/item[0]");
			Assert.Equal("Cleric", Text("iv_select_name"));
			Player.Wait(1.1f);
			Assert.Equal("167h", Text("HourValue"));
			Assert.Equal("00m", Text("MinuteValue"));
			game.Do("click iv_use_button");
			// Collecting the selected gift sends its giftGid and empties one of the two filled
			// cells.
			Assert.Equal(new[] { "{\"giftGid\":\"101\"}" }, Sent(game, "receiveGift"));
			Assert.StartsWith("1,-", Cells());
			// On this tab, menu/recent sends receiveAllGifts, which leaves the whole grid empty.
			game.Do("click menu/recent");
			Assert.Contains("receiveAllGifts", game.server.requests);
			Assert.StartsWith("-,-", Cells());
		}

		[Fact]
		public void FullCardSlotsGiveTheDialogInsteadOfCollecting()
		{
			using var game = new GameHarness();
			OpenBag(game);
			// With curCard at 999, collecting one gift (then closing its dialog with OK) and
			// collecting all gifts both send nothing. The full-slots dialog is what is left on
			// screen.
			GameState.GetDataStore("playerinfo").SetValue("curCard", 999);
			game.Do("click card_tab_btn");
			game.Do("click iv_item_root/item[0]");
			game.Do("click iv_use_button");
			game.Do("click ButtonOK");
			game.Do("click menu/recent");
			Assert.DoesNotContain("receiveGift", game.server.requests);
			Assert.DoesNotContain("receiveAllGifts", game.server.requests);
			Assert.Equal("Your card slots are full.", Text("confirmDialoge/ConfirmDialoge_Desc"));
		}

		[Theory]
		[InlineData("menu/back")]
		[InlineData("iv_home")]
		public void BackReturnsHome(string button)
		{
			using var game = new GameHarness();
			OpenBag(game);
			// Both buttons lead to the same result: chrome is the top state, the inventory node is
			// removed, and the chrome's bag button is back.
			game.Do("click " + button);
			Assert.Equal("chrome", Facade.Instance.stateManager.GetTopStateName());
			Assert.Null(Player.Find("inventory"));
			Assert.NotNull(Player.Find("Chrome_Inventory"));
		}
	}
}
