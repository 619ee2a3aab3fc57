// Third-party account binding; the tutorial tells it when the player has finished stage 1.
public class ThirdLoginMgr
{
	static ThirdLoginMgr instance_;

	public static ThirdLoginMgr Instance
	{
		get { return instance_ ?? (instance_ = new ThirdLoginMgr()); }
	}

	public bool fteFinished { get; private set; }

	public void OnFinishFTE()
	{
		fteFinished = true;
		FC.Debug.Log("FTE finished: third-party binding may be offered");
	}
}
