/*
 * Sends each Escape key release, or a request set through frameEscape, to one registered
 * GameObject: the entry with the highest priority receives a SendMessage call with its registered
 * method name. The static register and unregister calls find or create a single manager object,
 * which survives scene loads. Registrations are kept sorted by descending priority, and each
 * priority is raised by the layer of the UIScreen that contains the object. If nothing is
 * registered and the top game state is "chrome", a confirm dialog is pushed instead, and answering
 * yes quits the application.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
[AddComponentMenu("FC/Framework/EscapeResponseManager")]
public class EscapeResponseManager : MonoBehaviour
{

	/// <summary>
	/// Set by OnEnable and OnDisable. While it is false, which includes before any instance exists,
	/// UnRegisterResponse returns without touching the list.
	/// </summary>
	static bool isActive_ = false;
	class Response
	{
		int priority_;
		public GameObject gameObject;
		public string functionName;
		public Response(int p)
		{
			priority_ = p;
		}

		public int priority { get { return priority_; } }
	}

	List<Response> responseList_ = new List<Response>();

	/// <summary>
	/// When set to true, the next Update acts as if Escape had been released, then clears it.
	/// During the FTE the flag is cleared and the press is dropped.
	/// </summary>
	public static bool frameEscape = false;

	private static EscapeResponseManager instance_ = null;

    public static void CreateInstance()
    {
        if( instance_ == null)
        {
            // An existing component in the scene is reused before a new "EscapeResponse" object is
            // created.
            instance_ = FindObjectOfType(typeof(EscapeResponseManager)) as EscapeResponseManager;    
            if( instance_ == null )
            {
                GameObject go = new GameObject( "EscapeResponse" );
                DontDestroyOnLoad( go );
                instance_ = go.AddComponent<EscapeResponseManager>();
            }
        }       
    }

	public void OnEnable()
	{
		isActive_ = true;
	}

	public void OnDisable()
	{
		isActive_ = false;
	}

	/// <summary>
	/// Registers the response.
	/// </summary>
	/// <param name="obj">Escape Action Object</param>
	/// <param name="fName">response Function Name</param>
	/// <param name="priority">Escape Action Priority</param>
	public static void RegisterResponse( GameObject obj, string fName, int priority = 0 )
	{
        CreateInstance();
		FC.UI.UIScreen screen = obj.GetComponentInParent<FC.UI.UIScreen>();
		if(screen != null)
		{
			// The screen layer lifts the given priority. For example, a button registered with 1
			// on a layer-3 screen gets 4, so it outranks buttons on lower layers.
			priority += screen.layer;
		}
		instance_.AddResponse( obj, fName, priority );
	}

	/// <summary>
	///  UnRegister Response Object
	/// </summary>
	/// <param name="obj">Object.</param>
	public static void UnRegisterResponse( GameObject obj )
	{
		if(isActive_ == false)
		{
			return;
		}
		CreateInstance();
		instance_.DelResponse( obj );
	}

	private void AddResponse( GameObject obj, string fName, int priority = 0 )
	{
		// A second registration of the same GameObject is ignored, so the first method name and
		// priority are kept.
		if(responseList_.Find( (e) => e.gameObject == obj ) != null)
		{
			FC.Debug.LogWarning("Repeate Register response to Escape");
			return;
		}

		Response response = new Response(priority);
		response.gameObject = obj;
		response.functionName = fName;

		responseList_.Add( response );
		// Sorts by descending priority, so index 0 is the response Update uses. List.Sort is not
		// stable, so entries with equal priority may change order.
		responseList_.Sort((x, y) =>{
			if(x.priority > y.priority)
				return -1;
			else if(x.priority < y.priority)
				return 1;
			return 0;
		});
	}
	
	private void DelResponse( GameObject obj)
	{
		// Removes every entry for obj, whatever its priority.
		responseList_.RemoveAll( (e) => e.gameObject == obj );
        responseList_.Sort((x, y) =>{
			if(x.priority > y.priority)
				return -1;
			else if(x.priority < y.priority)
				return 1;
			return 0;
        });    
	}

	// Update is called once per frame
	void Update () {
		if (GameStateFTE.IsInFte) {
			frameEscape = false;
			return;
        }
		if(Input.GetKeyUp(KeyCode.Escape) || frameEscape)
		{
			frameEscape = false;
			if(responseList_.Count > 0)
			{            
				
				// Only the first entry is messaged. A destroyed target is skipped but stays in the
				// list, and DontRequireReceiver means a missing method raises no error.
				Response response = responseList_[0];
				if(response != null && response.gameObject != null)
				{
					response.gameObject.SendMessage( response.functionName ,SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{                
				FC.State.GameStateManager stateManager = FC.Facade.Instance.stateManager;
				
				// This fallback runs only when no response is registered.
				if (stateManager != null && !string.IsNullOrEmpty(stateManager.GetTopStateName()) && stateManager.GetTopStateName().Equals("chrome"))
				{
					string desc = StringUtil.GetString("common.restartGame");

					ConfirmDialogeData data = new ConfirmDialogeData(desc,"Tip",ConfirmDialogeData.ButtonFlag.Both, (yes) => {
						if(yes)
						{
							Application.Quit();
						}
					});

					stateManager.PushState( "confirmDialoge", data );
				}
				else
				{
					FC.Debug.Log ("Detected no response back key!!!!!!!!!!!!!!!");
				}
			}
		}
	}
}
