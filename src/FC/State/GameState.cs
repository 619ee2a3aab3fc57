/*
 * Base class for a game state. Subclasses override the lifecycle hooks, and the manager drives
 * them through Enter, Leave, Pause and Continue. It tracks the screens it creates, so that pausing
 * hides and continuing reshows only those, and PopScreen and RemoveScreen touch only its own
 * screens. The static members forward to the managers on Facade.Instance, so a Facade must exist
 * before they are used.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using FC.DS;
using FC.Net;
using FC.Scene;
using FC.UI;

namespace FC.State
{
	public abstract class GameState
	{
		/// <summary>
		/// Holds only screens made through CreateScreen; entries read as null once Unity destroys
		/// their objects.
		/// </summary>
		List<UIScreen> screens_ = new List<UIScreen>();

		public abstract string id { get; }
		public virtual bool IsStatic { get { return false; } }
		public virtual bool HidePrevious { get { return true; } }
		public bool isShow { get; internal set; }

		public virtual void Initialize() { }
		public virtual void Dispose() { }
		protected virtual void OnEnter(object data) { }
		protected virtual void OnLeave() { }
		protected virtual void OnPaused() { }
		protected virtual void OnContinued(string prevID) { }
		protected virtual void OnShow() { }
		public virtual void OnUpdate() { }
		/// <summary>
		/// Return true to stop the event from reaching later states.
		/// </summary>
		public virtual bool OnNetEvent(string id, JToken data) { return false; }

		/// <summary>
		/// Hook order: Enter runs OnEnter then OnShow, while Continue shows the screens first, then
		/// runs OnContinued, then OnShow.
		/// </summary>
		internal void Enter(object data) { isShow = true; OnEnter(data); OnShow(); }
		internal void Leave() { isShow = false; OnLeave(); }
		/// <summary>
		/// Pausing hides this state's shown screens without destroying them.
		/// </summary>
		internal void Pause() { isShow = false; OnPaused(); ShowScreens(false); }
		internal void Continue(string prevID) { isShow = true; ShowScreens(true); OnContinued(prevID); OnShow(); }

		static GameStateManager manager { get { return Facade.Instance.stateManager; } }
		static ScreensManager screens { get { return Facade.Instance.screensManager; } }

		public static void PushState(string id, object data = null) { manager.PushState(id, data); }
		public static void GotoState(string id, object data = null, bool clearState = true) { manager.GotoState(id, data, clearState); }
		public static void ActiveState(string id, object data = null) { manager.ActiveState(id, data); }
		public static void DisableState(string id) { manager.DisableState(id); }
		public static GameState GetState(string id) { return manager.GetState(id); }
		public static DataStore GetDataStore(string id) { return Facade.Instance.dataStoreManager.GetDataStore(id); }
		public static Request GetRequest(string cmd) { return Facade.Instance.GetRequest(cmd); }
		public static void SendRequest(Request request, Action<Response> callback = null) { Facade.Instance.SendRequest(request, callback); }

		public void PopState() { manager.PopState(); }
		public string GetTopStateName() { return manager.GetTopStateName(); }
		public bool isMyInTop() { return manager.GetTopStateName() == id; }

		public UIScreen CreateScreen(string name)
		{
			UIScreen screen = screens.CreateScreen(name);
			screens_.Add(screen);
			return screen;
		}

		public void PushScreen(UIScreen screen, int group = UIGroup.Screen) { screens.PushScreen(screen, group); }

		public void PopScreen(int group = UIGroup.Screen)
		{
			// Removes this state's topmost shown screen in the group; with none, DestroyScreen
			// gets null and does nothing.
			screens.DestroyScreen(OwnScreen(group, null));
		}

		public void RemoveScreen(string name, int group = UIGroup.Screen)
		{
			screens.DestroyScreen(OwnScreen(group, name));
		}

		public void ClearScreenGroup(int group) { screens.ClearScreenGroup(group); }

		public void ClearScreensCreated()
		{
			// Destroys every screen this state created, whether shown or not.
			foreach (UIScreen s in screens_) screens.DestroyScreen(s);
			screens_.Clear();
		}

		public DataStoreJson CreateDataStoreJson(string id) { return Facade.Instance.dataStoreManager.CreateDataStoreJson(id); }
		public DataStoreClass<T> CreateDataStoreClass<T>(string id) where T : class, new() { return Facade.Instance.dataStoreManager.CreateDataStoreClass<T>(id); }
		public void DeleteDataStore(string id) { Facade.Instance.dataStoreManager.DeleteDataStore(id); }
		public void SendEvent(string evt, object arg) { Facade.Instance.emitter.Emit<object>(evt, arg); }
		public IEnumerator LoadScene(string name, Action<SceneController> onStart) { return SceneController.Load(name, onStart); }
		public void UnloadScene(string name) { SceneController.Unload(name); }

		UIScreen OwnScreen(int group, string name)
		{
			UIScreen found = null;
			foreach (UIScreen s in screens.shown)
			{
				// Later matches overwrite earlier ones, so the result is the last matching entry
				// in the shown list, which is the topmost in that group.
				if (s.layer == group && (name == null || s.name == name) && screens_.Contains(s)) found = s;
			}
			return found;
		}

		void ShowScreens(bool show)
		{
			// Drops references to screens already destroyed before walking the list.
			screens_.RemoveAll(s => s == null);
			foreach (UIScreen s in screens_)
			{
				// Screens that were created but never pushed stay hidden.
				if (screens.shown.Contains(s)) s.gameObject.SetActive(show);
			}
		}
	}
}
