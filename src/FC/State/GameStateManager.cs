/*
 * Holds registered states and runs them as a stack, plus side states that run alongside it. Push
 * pauses the shown states when the new one hides previous ones. Pop resumes those visible beneath
 * the new top, and Goto unwinds the stack first. Every entry emits "EventStateActive".
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using FC.Net;

namespace FC.State
{
	public class GameStateManager
	{
		Dictionary<string, GameState> states_ = new Dictionary<string, GameState>();
		List<GameState> registered_ = new List<GameState>();
		List<GameState> stack_ = new List<GameState>();
		List<GameState> side_ = new List<GameState>();

		public EventEmitter emitter { get; private set; }

		public GameStateManager()
		{
			emitter = new EventEmitter();
		}

		public void RegisterState(GameState state)
		{
			// A state registered again under the same id replaces the old one in both collections,
			// and the new one is initialized.
			if (states_.ContainsKey(state.id)) registered_.Remove(states_[state.id]);
			states_[state.id] = state;
			registered_.Add(state);
			state.Initialize();
		}

		public GameState GetState(string id)
		{
			return id != null && states_.TryGetValue(id, out GameState s) ? s : null;
		}

		public string GetTopStateName()
		{
			return stack_.Count > 0 ? stack_[stack_.Count - 1].id : string.Empty;
		}

		public void PushState(string id, object data = null)
		{
			GameState state = Find(id);
			if (state == null) return;
			if (state.HidePrevious)
			{
				for (int i = stack_.Count - 1; i >= 0; i--)
				{
					if (stack_[i].isShow) stack_[i].Pause();
				}
			}
			stack_.Add(state);
			Enter(state, data);
		}

		public void PopState()
		{
			if (stack_.Count == 0) return;
			GameState top = stack_[stack_.Count - 1];
			stack_.RemoveAt(stack_.Count - 1);
			top.Leave();
			// Walks down to the nearest state that hides previous ones, or to the bottom. Example:
			// after popping C from A, B, C, where B does not hide previous, first ends at 0, so A
			// and then B continue.
			int first = stack_.Count - 1;
			while (first > 0 && !stack_[first].HidePrevious) first--;
			for (int i = first; i >= 0 && i < stack_.Count; i++)
			{
				stack_[i].Continue(top.id);
				emitter.Emit<string>("EventStateActive", stack_[i].id);
			}
		}

		public void GotoState(string id, object data = null, bool clearState = true)
		{
			if (Find(id) == null) return;
			while (stack_.Count > 0)
			{
				GameState top = stack_[stack_.Count - 1];
				stack_.RemoveAt(stack_.Count - 1);
				top.Leave();
				if (!clearState) break;
			}
			PushState(id, data);
		}

		public void ActiveState(string id, object data = null)
		{
			GameState state = Find(id);
			if (state == null) return;
			// A state that is already active is left and entered again, which moves it to the end.
			if (side_.Remove(state)) state.Leave();
			side_.Add(state);
			Enter(state, data);
		}

		public void DisableState(string id)
		{
			GameState state = Find(id);
			if (state != null && side_.Remove(state)) state.Leave();
		}

		public void Update()
		{
			// A snapshot, so states pushed or popped during OnUpdate do not disturb the loop;
			// removed states are skipped.
			List<GameState> active = new List<GameState>(stack_);
			active.AddRange(side_);
			foreach (GameState s in active)
			{
				if (stack_.Contains(s) || side_.Contains(s)) s.OnUpdate();
			}
		}

		internal void OnNetEvent(ResponseHead head, JToken data)
		{
			// Order: the stack from the top down, then the side states, then the other registered
			// states; the first to return true ends delivery.
			List<GameState> order = new List<GameState>(stack_);
			order.Reverse();
			order.AddRange(side_);
			foreach (GameState s in registered_)
			{
				if (!order.Contains(s)) order.Add(s);
			}
			foreach (GameState s in order)
			{
				if (s.OnNetEvent(head.id, data)) return;
			}
		}

		GameState Find(string id)
		{
			GameState state = GetState(id);
			if (state == null) Debug.LogError("GameState not registered: " + id);
			return state;
		}

		void Enter(GameState state, object data)
		{
			state.Enter(data);
			emitter.Emit<string>("EventStateActive", state.id);
		}
	}
}
