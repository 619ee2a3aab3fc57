/*
 * Awake must run before anything calls GetAppLang or GetAppUrl, because Instance and config stay
 * null until then. It registers all states with the Facade, which lets Start switch to loading and
 * then to login, passing the config's "account" value as the login's data. After that, Update
 * drives the Facade once per frame.
 */
using System;
using System.Linq;
using FC;
using FC.State;
using Newtonsoft.Json.Linq;
using UnityEngine;

// The component Unity starts: reads Resources/config.json, builds the Facade, registers every state and pumps it.
public class AppMgr : MonoBehaviour
{
	public static AppMgr Instance { get; private set; }
	public JObject config { get; private set; }

	public static string GetAppLang()
	{
		return Instance.config.Value<string>("language");
	}

	public string GetAppUrl()
	{
		return config.Value<string>("appUrl");
	}

	void Awake()
	{
		Instance = this;
		config = JObject.Parse(Resources.Load<TextAsset>("config").text);
		Facade facade = new Facade();
		facade.apiEndPoint.url = config.Value<string>("api");
		foreach (Type type in typeof(AppMgr).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(GameState)) && !t.IsAbstract))
		{
			// Passing true lets Activator call a non-public parameterless constructor, so a state
			// does not need a public one to be registered.
			facade.stateManager.RegisterState((GameState)Activator.CreateInstance(type, true));
		}
	}

	void Start()
	{
		EscapeResponseManager.CreateInstance();
		GameState.ActiveState(GameStateLoading.StateName);
		GameState.GotoState(GameStateLogin.StateName, config.Value<string>("account"));
	}

	void Update()
	{
		Facade.Instance.Update();
	}
}
