/*
 * Shows a beginner offer popup over the main screen, with a reward list and a countdown to
 * GlobalInfoUtil.endTime. CheckBeginnerOffer pushes the state automatically at most three times
 * per calendar day, using a count kept in PlayerPrefs. The autoShowed flag gates the countdown.
 * HandleClick is called from SetContent on enter and from every OnUpdate. It refreshes the hour,
 * minute and second labels while the offer lasts and pops the state once it has ended.
 */
using System;
using FC;
using FC.State;
using FC.Net;
using Newtonsoft.Json.Linq;
using FC.UI;
using FC.DS;
using System.Text;

class GameStateBeginnerOffer : GameState
{
	public const string StateName = "BeginnerOffer";

	public const string BEGINNER_OFFER_INFO = "beginner_offer_info";			// 格式：[yearday|gotTimes]

	/// <summary>
	/// Maximum number of automatic displays per day, compared against beginnerOfferTodayCount.
	/// </summary>
	const int SHOWTIMES_ONE_DAY = 3;

	/// <summary>
	/// Set by CheckBeginnerOffer, ShowBeginnerOfferFreely and OnContinued, and cleared in OnLeave.
	/// While it is false, the countdown is not refreshed and the state does not close itself.
	/// </summary>
	bool autoShowed = false;

	UILabel rewardLabel;
    UILabel hourLabel;
    UILabel minuteLabel;
    UILabel secondLabel;

    UIScreen backMaskScreen;

	public override string id{ get{ return StateName; } }

	//这个界面是需要显示主界面的，所以这里返回false
	public override bool HidePrevious
	{
		get
		{
			return false;
		}
	}

	public override void Initialize()
	{
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}

	protected override void OnContinued(string prevID)
	{
		SetMenuAndBackground();
		autoShowed = true;
	}

    protected override void OnEnter(object data)
    {
		DataStore ds = GameState.GetDataStore("globalinfo");
		UIScreen screen = CreateScreen(GameStateBeginnerOffer.StateName);
		
        rewardLabel = screen.GetUINode("itemName") as UILabel;
        hourLabel = screen.GetUINode("HourValue") as UILabel;
        minuteLabel = screen.GetUINode("MinuteValue") as UILabel;
        secondLabel = screen.GetUINode("SecondValue") as UILabel;
        
        UINode closeBtn = screen.GetUINode("CloseBtn");
        UIEventListener listener = UIEventListener.Get(closeBtn.gameObject);
        listener.onClick = OnClickCloseBtn;
        
        UINode gemshopBtn = screen.GetUINode("GemShop");
        listener = UIEventListener.Get(gemshopBtn.gameObject);
        listener.onClick = OnClickGemShop;

		UILabel beginOffTip = screen.GetUINode("bo_Title") as UILabel;
		string title = StringUtil.GetString("bgo.Title");
		beginOffTip.SetData(title);

		UILabel content1Label = screen.GetUINode("bo_line1") as UILabel;
		string content = StringUtil.GetString("bgo.content.line1");
		content1Label.SetData(content);

		UILabel end = screen.GetUINode("bo_ends") as UILabel;
		string end1 = StringUtil.GetString("bgo.ends");
		end.SetData(end1);

		UILabel bogShop = screen.GetUINode("bo_gemshop") as UILabel;
		string gemShopTitle = StringUtil.GetString("bgo.GemShop");
		bogShop.SetData(gemShopTitle);

		UILabel content3Label = screen.GetUINode("bo_line3") as UILabel;
		string content3 = StringUtil.GetString("bgo.content.line3");
		content3Label.SetData(content3);

		UILabel gemsLabel = screen.GetUINode("GemsLabel") as UILabel;
		string gems = StringUtil.GetString("bgo.content.doubleGems");
		gemsLabel.SetData(gems);
		
		SetContent();
		
        SetMenuAndBackground();
        
        // The mask is pushed before the offer screen, and both go into group 17.
        ShowMask(true);
		
        PushScreen(screen, 17);
    }

	protected override void OnLeave()
	{
		ClearScreensCreated();
		// Resetting the flag lets CheckBeginnerOffer show the offer again later, still within the
		// daily limit.
		autoShowed = false;
	}

	void SetMenuAndBackground()
	{

	}

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
			// Only an empty event id is claimed; every other event returns false.
			case "":
				return true;
		}
		return false;
	}

	public override void OnUpdate()
	{
		HandleClick();
	}
    
    void ShowMask(bool show)
    {
        if (show)
        {
            backMaskScreen = CreateScreen("ScreenMask");
            PushScreen(backMaskScreen, 17);
        }
        else
        {
            RemoveScreen("ScreenMask", 17);
        }
    }
    
    void OnClickCloseBtn(UnityEngine.GameObject obj)
    {
        PopState();
    }
    
    void OnClickGemShop(UnityEngine.GameObject obj)
    {
        // The popup closes before the payouts request is sent.
        PopState();
        Request req = GetRequest("payouts");
        SendRequest(req);

		// 音效
        SoundHelper.PlaySFX("UI/BuyGem");
    }
    
    public int beginnerOfferTodayCount
    {
		get
		{
            // Year Y and day D give the key Y*1000+D, so day 45 always ends in 045 and keys from
            // different years never match.
            string yearDay = (DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear).ToString();
			
            string defaultStr = yearDay + "|0";
            // With nothing saved, the default reads as today with 0 displays.
            string infoStr = UnityEngine.PlayerPrefs.GetString(BEGINNER_OFFER_INFO, defaultStr);
			
            string[] strArr = infoStr.Split('|');
            // A key from an earlier day counts as zero, so the count resets daily without clearing
            // the pref.
            if (strArr[0] != yearDay)			// 今天还未显示
            {
                return 0;
            }
			else
			{
				return int.Parse(strArr[1]);		// 分别取出返回
			}
        }
		
		set
		{
            // The setter always stamps today's key, so storing a count also moves the record to
            // today.
            string yearDay = (DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear).ToString();
			
            string infoStr = yearDay + "|" + value.ToString();
			
            UnityEngine.PlayerPrefs.SetString(BEGINNER_OFFER_INFO, infoStr);
		}
    }
    
    public void CheckBeginnerOffer()
    {
		if (autoShowed)
		{
			return;
		}
		
		int beginnerOfferTimes = beginnerOfferTodayCount;
		// Auto display needs the offer still running and fewer than three displays today. A stored
		// count of 2 becomes 3, and later calls that day stop here.
		if ((GlobalInfoUtil.endTime > Time.Now) && (beginnerOfferTimes < SHOWTIMES_ONE_DAY))
        {
            beginnerOfferTodayCount = (beginnerOfferTimes + 1);
			
            autoShowed = true;
            PushState(GameStateBeginnerOffer.StateName);
        }
    }
    
    void SetContent()
    {
        SetUIContent();
        HandleClick();
    }
    
    void SetUIContent()
    {
        if (rewardLabel == null)
        {
            return;
        }
        // Only rewards with a positive amount get a numbered line, so with no gems but a card, the
        // card is item 1.
        string line = "\n";
        string temp = string.Empty;
		int index = 1;
		string dot = ".  ";
		if (GlobalInfoUtil.beginnerOfferGems > 0)
		{
			temp += index.ToString() + dot + GlobalInfoUtil.beginnerOfferGems + " " + StringUtil.GetString("common.gems") + line;
			++index;
		}
		if (GlobalInfoUtil.beginnerOfferCardCount > 0)
		{
			string cardId = GlobalInfoUtil.beginnerOfferCardID.ToString();
			temp += index.ToString() + dot + StringUtil.GetString("card.name." + cardId) + " x " + GlobalInfoUtil.beginnerOfferCardCount + line;
			++index;
		}
		if (GlobalInfoUtil.beginnerOfferTicket > 0)
		{
			temp += index.ToString() + dot + StringUtil.GetString("common.ticket") + " x " + GlobalInfoUtil.beginnerOfferTicket + line;
			++index;
		}
		if (GlobalInfoUtil.beginnerOfferAP > 0)
		{
			temp += index.ToString() + dot + StringUtil.GetString("common.UP_AP") + " x " + GlobalInfoUtil.beginnerOfferAP + line;
			++index;
		}
		if (GlobalInfoUtil.beginnerOfferBP > 0)
		{
			temp += index.ToString() + dot + StringUtil.GetString("common.UP_BP") + " x " + GlobalInfoUtil.beginnerOfferBP + line;
			++index;
		}
		
        rewardLabel.SetData(temp);
    }
    
    /// <summary>
    /// Runs on enter and on every OnUpdate. With time left it shows the remaining time in the
    /// labels; otherwise it closes the state.
    /// </summary>
    void HandleClick()
    {
        if (!autoShowed)
        {
            return ;
        }
		
		if (GlobalInfoUtil.endTime > Time.Now)
        {
            SetDownCounting(GlobalInfoUtil.endTime - Time.Now);
            return ;
        }
		else
		{
			PopState();
		}
    }
    
    public void ShowBeginnerOfferFreely()
    {
		// Marks the offer as shown without changing the daily count, so the countdown runs when
		// the state is entered by other means.
		autoShowed = true;
    }

	void SetDownCounting(int timeLeft)
	{
		string timeStr = GlobalInfoUtil.ts2HSMWithUnit(timeLeft);
		// Expects a comma-separated hour, minute and second string. With fewer than three parts,
		// the labels keep their previous text.
		string[] temp = timeStr.Split(new char[] { ',' });
		if (temp.Length >= 3)
		{
			hourLabel.SetData(temp[0]);
			minuteLabel.SetData(temp[1]);
			secondLabel.SetData(temp[2]);
		}
	}
}
