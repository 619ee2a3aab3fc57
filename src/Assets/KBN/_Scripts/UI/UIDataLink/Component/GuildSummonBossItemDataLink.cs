/*
 * Renders one boss entry in the summon list from its JSON, sends a click event carrying itself,
 * and counts down the preparation time each frame. OnDataChanged keeps the JSON in data for the
 * click handler to read, sets status text, chooses whether the blood bar or the status shows, and
 * starts the countdown; Update then lowers realLeftTime from startTime using real time.
 * SetItemSelectState toggles the arrow and highlight nodes that OnDataChanged finds, so it needs
 * OnDataChanged to have run first.
 */
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class GuildSummonBossItemDataLink : UIDataLink
{
	public const string Event_ItemClick = "Event_ItemClick";

	public JObject data;
	/// <summary>
	/// startTime is the real-time moment the countdown began; leftTime is the server's remaining
	/// seconds and is nonzero only in the preparing state, which is what makes Update count.
	/// </summary>
	private float startTime = -1;
	private UITimer status;
	private float realLeftTime = -1;
	private int leftTime;
	private UISprite arrow;
	private UISpriteSliced selectedBg;

	public GuildSummonBossItemDataLink() : base()
	{

	}

	public override void OnDataChanged (object dataChanged)
	{
		data = dataChanged as JObject;
		UINode node = GetComponent<UINode>();
		if (node == null) {
			return;
		}

		UIReference 	portraitRef		= node.GetUINode("BossSprite") as UIReference;
		UILabel 		nameLabel 		= node.GetUINode("BossName") as UILabel;
		status 			= node.GetUINode("BossStatus") as UITimer;
		UIProgressBar 	bloodBar		= node.GetUINode("BossBlood") as UIProgressBar;
		arrow			= node.GetUINode("Arrow") as UISprite;
		selectedBg		= node.GetUINode("Selected") as UISpriteSliced;
		UISpriteAtlas 	statusBg 		= node.GetUINode("StatusBg") as UISpriteAtlas;

		if (data != null) {
			// 设置boss头像，名称
			if (nameLabel != null && portraitRef != null) {
				int bossId = data.Value<int>("bossId");
				DeckItemVO card = GDSUtil.GetCard(bossId.ToString());

				if (card != null) {
					nameLabel.SetData(StringUtil.GetString("boss.name."+bossId));

					// 设置cardId，这将影响点击事件回传参数
					if (data.Property("cardId") == null) {
						data.Add("cardId", bossId);
					}
					else {
						data["cardId"] = bossId;
					}

					UIDataLinkPicture.Link(portraitRef.refObject, dataStoreID, dataPath);
					portraitRef.refObject.click = false;
				}
			}

			// 设置boss血量
			if (bloodBar != null) {
				bloodBar.SetData(data.Value<float>("blood"));
			}

			// 设置boss状态背景色
			if (statusBg != null) {
				// The raw status number picks the background, apart from the switch below.
				statusBg.SetData(data.Value<int>("status"));
			}

			// 设置boss状态及状态倒计时时间
			if (status != null) {
				GuildSummonBossStatus bs = (GuildSummonBossStatus)data.Value<int>("status");
				// Any status other than these three cases leaves leftTime and the node visibility
				// as they were.
				switch (bs) {
					case GuildSummonBossStatus.CAN_HUNT: 	// 可挑战
						status.SetData(StringUtil.GetString("guild.boss.state_1"));
						leftTime = 0;
						// 血量进度条隐藏，状态显示
						bloodBar.gameObject.SetActive(false);
						status.gameObject.SetActive(true);
					break;

					case GuildSummonBossStatus.IN_HUNT: // 正在挑战
						leftTime = 0;
						// 血量进度条显示，状态隐藏
						bloodBar.gameObject.SetActive(true);
						status.gameObject.SetActive(false);
					break;

					case GuildSummonBossStatus.IN_ROLL: 	// 正在准备
						status.SetData(StringUtil.GetString("guild.boss.state_2"));
						leftTime = data.Value<int>("leftTime");
						startTime = Time.realtimeSinceStartup;
						// 血量进度条隐藏，状态显示
						bloodBar.gameObject.SetActive(false);
						status.gameObject.SetActive(true);
					break;
				}

				// The countdown starts at the full leftTime, so the first Update takes the
				// subtraction branch whenever leftTime is at least 1.
				realLeftTime = leftTime;
			}
		}

		UIEventListener listener = UIEventListener.Get(gameObject);
		// Assigning onClick replaces the delegate, so repeated data changes don't stack click
		// handlers.
		listener.onClick = OnClickItem;
	}

	// boss选中事件
	private void OnClickItem(GameObject obj)
	{
		actions.Emit<GuildSummonBossItemDataLink>(Event_ItemClick, this);
	}

	// Update is called once per frame
	void Update () {
		// With leftTime 100 and 30 seconds passed the timer shows 70; at 99.5 seconds realLeftTime
		// is 0.5, so the next frame sets it to 0 and it stays there.
		if (leftTime != 0 && status != null) {
			if (realLeftTime >= 1f) {
				realLeftTime = Mathf.Max(0f, leftTime - (Time.realtimeSinceStartup - startTime));
			}
			else {
				realLeftTime = 0;
			}

			status.SetTimerText((int)realLeftTime);
		}
	}

	/// <summary>
	/// 设置boss在boss列表中的高亮
	/// </summary>
	public void SetItemSelectState(bool show)
	{
		arrow.gameObject.SetActive(show);
		selectedBg.gameObject.SetActive(show);
	}
}
